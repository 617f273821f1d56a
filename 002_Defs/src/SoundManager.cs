using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SE, BGM Characterization
/// </summary>
public class SoundManager : SingletonMonoBehaviour, WWWOperationDelegate
{

    const string TAG = "SoundManager";
    /// <summary>
    /// BGM fade-out settings
    /// </summary>
    enum Fadeout
    {
        none = 0,   // fading none
        stop = 1, // BGM stop after fading
        pause = 2,  // Stop playback halfway after fading
    }

    static SoundManager instance = null;
    Fadeout fadeout;
    float fadeoutTime;
    float timer;
    float volume;
    float defaultVolume = 1.0f;

    readonly int plusListner;

    AudioSource seAudio;        // For sound effects
    AudioSource preferenceSeAudio;        // For sound effects

    /// <summary>
    /// Thorn
    /// </summary>
    AudioSource[] thornAudio;
    readonly int maxThornListner = 2;

    AudioSource[] comboAudio;
    readonly int maxListner = GameUtility.MaxComboUnit;
    [SerializeField]    AudioClip comboSE;
    [SerializeField]    AudioClip attackSE;

    Dictionary<string, bool> clipStab = new Dictionary<string, bool>(UnityUtility.StringComparer);
    Dictionary<int, AudioClip> musics = new Dictionary<int, AudioClip>(UnityUtility.IntComparer);
    Action loadAssetBundleEnd;

    int countingSemaphore = 0;

    // BGM is playing?
    public bool isPlaying { get { return GetComponent<AudioSource>().isPlaying || isMusicReady; } }

    /// <summary>
    /// Get the name of the sound.
    /// </summary>
    public string GetMusicName(int bgm)
    {
        return string.Format("so{0:D2}", bgm);
    }

    /// <summary>
    /// Get the instance of SoundManager.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GetManager<SoundManager>(false);
            }
            return instance;
        }
    }

    /// <summary>
    /// SE Sound effects are playing?
    /// </summary>
    public bool IsSePlaying
    {
        get
        {
            if (seAudio == null)
            {
                return false;
            }
            return seAudio.isPlaying;
        }
    }

    protected override void OnDestroy()
    {
        // Only the static reference is cleared, so the Instance getter looks the manager up again
        // next time.
        instance = null;
    }

    /// <summary>
    /// Stops the BGM and releases the clip.
    /// Please call it from the title back etc.
    /// </summary>
    public void Dispose()
    {
        StopMusic();
        GetComponent<AudioSource>().clip = null;
        instance = null;
    }

    void Start()
    {
        // The volume set on the main AudioSource in the scene becomes the 1.0 reference for
        // SetMusicVolume and for playback.
        defaultVolume = GetComponent<AudioSource>().volume;

        if (seAudio == null)
        {
            seAudio = gameObject.AddComponent<AudioSource>();
        }

        if (preferenceSeAudio == null)
        {
            preferenceSeAudio = gameObject.AddComponent<AudioSource>();
        }

        if (comboAudio == null)
        {
            // plusListner is readonly and never assigned here, so it stays 0 and the extra sources
            // are not created.
            comboAudio = new AudioSource[maxListner + plusListner];
            for (int i = 0; i < maxListner; ++i)
            {
                comboAudio[i] = gameObject.AddComponent<AudioSource>();
                // Each combo step raises the pitch by a tenth of an octave. Index 0 plays at pitch
                // 1.0 and index 10 plays at 2.0, one octave up.
                comboAudio[i].pitch = Mathf.Pow(2.0f, i / 10.0f);        // Higher pitch for each combo step
            }
            for (int i = 0; i < plusListner; ++i)
            {
                comboAudio[maxListner + i] = gameObject.AddComponent<AudioSource>();
                comboAudio[maxListner + i].pitch = Mathf.Pow(2.0f, maxListner / 10.0f);        // Same pitch as the highest combo step
            }
        }

        if (thornAudio == null)
        {
            thornAudio = new AudioSource[maxThornListner];
            for (int i = 0; i < maxThornListner; ++i)
            {
                thornAudio[i] = gameObject.AddComponent<AudioSource>();
            }
        }
    }

    /// <summary>
    /// Load the AssetBundle that is the source for the BGM.
    /// </summary>
    /// <param name="bgm">BGM number</param>
    /// <param name="mgrTarget">Delegate for WWW</param>
    /// <param name="callBack">AssetBundle callback when loading is completed</param>
    public void LoadAssetBundle(int bgm, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callBack, bool cacheClean = true)
    {
        if (cacheClean)
        {
            // Clearing drops every cached clip before loading, so only the bgms requested now stay
            // playable once loaded.
            ClearCache();
        }

        LoadAssetBundleExec(bgm, mgrTarget, callBack);
    }

    /// <summary>
    /// Load the AssetBundle that is the source for the BGM.
    /// </summary>
    /// <param name="bgms">BGM numbers</param>
    /// <param name="mgrTarget">Delegate for WWW</param>
    /// <param name="callBack">AssetBundle callback when loading is completed</param>
    public void LoadAssetBundle(IList<int> bgms, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callBack, bool cacheClean = true)
    {
        if (cacheClean)
        {
            ClearCache();
        }

        for (int i = 0; i < bgms.Count; ++i)
        {
            int bgm = bgms[i];
            LoadAssetBundleExec(bgm, mgrTarget, callBack);
        }
    }

    /// <summary>
    /// Delete cache
    /// </summary>
    void ClearCache()
    {
        musics.Clear();
    }

    void LoadAssetBundleExec(int bgm, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callBack)
    {
        int version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Sound, bgm);

        WWWManager mgr = WWWManager.Instance;
        WWWAssetBundleOperation op = WWWManager.GetOperation<WWWAssetBundleOperation>(this, mgrTarget);
        op.Id = bgm;
        op.Initialize(bgm, GameUtility.AssetBundleType.Sound, version, callBack);
        mgr.SetOperation(op);
    }

    /// <summary>
    /// returns www results
    /// </summary>
    public void WWWSuccess(WWWOperation op, Action whenEnd)
    {
        var assetOp = op as WWWAssetBundleOperation;
        var asset = op.GetVals<AssetBundle>();

        AssetBundleLoad(asset, assetOp.Id, new AssetBundleLoadCallBack((id, type) =>
        {
            if (assetOp.CallBack != null)
            {
                assetOp.CallBack(id, type);
            }

            if (whenEnd != null)
            {
                whenEnd();
            }
        }));
    }

    /// <summary>
    /// AssetBundle loading process from WWW results
    /// </summary>
    /// <param name="asset">AssetBundle</param>
    /// <param name="id">Requesting id (for asset identification)</param>
    /// <param name="callBack">End callback function</param>
    void AssetBundleLoad(AssetBundle asset, int id, AssetBundleLoadCallBack callBack)
    {
        AssetLoadHelper helper = gameObject.GetComponent<AssetLoadHelper>();
        if (helper == null)
        {
            helper = AssetLoadHelper.Create(gameObject);
        }

        // Asset names are zero-padded to two digits, for example 7 becomes "so07" and 123 becomes
        // "so123".
        string assetName = GetMusicName(id);

        // A bundle without the expected asset name never invokes the callback, so the whenEnd
        // passed to WWWSuccess is not called either.
        if (asset.Contains(assetName))
        {
            var loaderOp = helper.GetLoadOperation(() =>
            {
                // The bundle is unloaded with false only after every queued load has finished, so
                // the loaded AudioClip stays usable.
                asset.Unload(false);

                if (callBack != null)
                {
                    callBack(id, GameUtility.AssetBundleType.Sound);
                }
            });

            var req = asset.LoadAssetAsync<AudioClip>(assetName);
            loaderOp.AddOperation(req, () =>
            {
                var clip = req.asset as AudioClip;
                // Reloading the same bgm replaces the cached clip.
                if (!musics.ContainsKey(id))
                    musics.Add(id, clip);
                else
                    musics[id] = clip;
            });
        }
    }

    /// <summary>
    /// Nothing is done in case of failure
    /// </summary>
    public void WWWFailed(WWWOperation op)
    {
    }

    public void WWWCancel(WWWOperation op)
    {
    }

    void Update()
    {
        if (isMusicReady)
        {
            var source = GetComponent<AudioSource>();
            // isMusicReady defers Play until the clip data has finished loading, so a clip set by
            // PlayMusicExec starts on the first frame after its audio is loaded. While
            // isMusicReady is true, clip must be non-null.
            if (!source.isPlaying && source.clip.loadState == AudioDataLoadState.Loaded)
            {
                source.Play();
                isMusicReady = false;
            }
        }

        if (fadeout == Fadeout.none)
        {
            return;
        }

        timer += Time.deltaTime;

        if (timer < fadeoutTime)
        {
            // Quarter sine of elapsed/fadeoutTime (0..1) eases the fade in fast, then SmoothStep
            // from the volume captured at fade start down to 0. For example, at half of a 2 s
            // fade, t = sin(45°) ≈ 0.707 and the volume is about 0.21 of the start value.
            float t = Mathf.Sin(90 * timer / fadeoutTime * Mathf.Deg2Rad);
            float v = Mathf.SmoothStep(volume, 0, t);

            GetComponent<AudioSource>().volume = v;
        }
        else
        {
            // When the timer reaches fadeoutTime, the fade ends with a Stop or a Pause. The fade
            // is cleared last, so SetMusicVolume stays blocked for the whole fade.
            fadeoutTime = 0;
            if (fadeout == Fadeout.stop)
            {
                StopMusic();
            }
            else
            {
                PauseMusic();
            }
            fadeout = Fadeout.none;
        }
    }

    /// <summary>
    /// Restore sound settings.
    /// Use it at the end of the stage etc.
    /// </summary>
    public void ResetOption()
    {
        // Release sound mute setting
        isMuteSE = false;
        isMuteSound = false;
    }

    bool isMuteSE;
    /// <summary>
    /// SE playback on / off setting.
    /// </summary>
    /// <param name="on">Whether to turn off.</param>
    public void MuteSE(bool on)
    {
        isMuteSE = on;
    }

    public void PlayOneShot(AudioClip clip)
    {
        if (isMuteSE || clip == null)
        {
            return;
        }

        DoPlayOneShot(clip);
    }

    /// <summary>
    /// Used to assist audio sync when using animations and sound effects
    /// </summary>
    public void PlayOneShot(AudioClip clip, float delayTime)
    {
        if (isMuteSE || clip == null)
        {
            return;
        }

        StartCoroutine(AudioPlay(clip, delayTime));
    }

    IEnumerator AudioPlay(AudioClip clip, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        DoPlayOneShot(clip);
    }

    void DoPlayOneShot(AudioClip clip)
    {
        // Duplicate suppression: a clip name that was already played this frame is skipped, so
        // several requests for one effect in the same frame sound only once. The flag is cleared
        // at end of frame by DidPlayOneShot.
        if (clipStab.ContainsKey(clip.name) && clipStab[clip.name])
        {
            return;
        }
        // The key is the clip name, so two different clips that share a name also suppress each
        // other.
        clipStab[clip.name] = true;
        seAudio.PlayOneShot(clip);
        StartCoroutine(DidPlayOneShot(clip.name));
    }

    IEnumerator DidPlayOneShot(string clipName)
    {
        yield return new WaitForEndOfFrame();
        clipStab[clipName] = false;
    }

    /// <summary>
    /// Playback sound effects.
    /// Separate from normal sound effects to preview them.
    /// </summary>
    /// <param name="clip">AudioClip.</param>
    [System.Obsolete("Use PlayOneShot", true)]
    public void PlayPreferenceShot(AudioClip clip)
    {
        if (preferenceSeAudio.isPlaying || isMuteSE || clip == null)
        {
            return;
        }
        preferenceSeAudio.clip = clip;
        preferenceSeAudio.Play();
    }

    [SerializeField] AudioClip okSE;

    /// <summary>
    /// Plays pressing the OK button sound effect.
    /// </summary>
    public void PlayOK()
    {
        PlayOneShot(okSE);
    }


    [SerializeField] AudioClip cancelSE;

    /// <summary>
    /// Playback button cancel sound effect.
    /// </summary>
    public void PlayCancel()
    {
        PlayOneShot(cancelSE);
    }

    [SerializeField] AudioClip lvUpSE;

    /// <summary>
    /// Playback level up sound effect.
    /// </summary>
    public void PlayLvUp()
    {
        PlayOneShot(lvUpSE);
    }

    /// <summary>
    /// Move sound effect.
    /// </summary>
    [SerializeField] AudioClip moveSE;

    public void PlayMove()
    {
        PlayOneShot(moveSE);
    }

    /// <summary>
    /// Playback combo sound effect.
    /// </summary>
    public void PlayCombo(int index)
    {
        if (isMuteSE)
        {
            return;
        }
        if (index < 0)
        {
            index = 0;
        }
        // Combo indices are clamped to 0..maxListner-1. PlayCombo never uses the extra plusListner
        // sources.
        if (index >= maxListner)
        {
            index = maxListner - 1;
        }
        comboAudio[index].clip = comboSE;
        comboAudio[index].Play();
    }

    /// <summary>
    /// Play thorn sound effect.
    /// </summary>
    public void PlayThorn(AudioClip thornSE)
    {
        if (isMuteSE)
        {
            return;
        }
        // Thorn and spark use separate fixed sources (0 and 1), so each one restarts only itself
        // and the two can overlap.
        thornAudio[0].clip = thornSE;
        thornAudio[0].Play();
    }

    /// <summary>
    /// Playback thorn spark Sound effects.
    /// </summary>
    public void PlayThornSpark(AudioClip thornSparkSE)
    {
        if (isMuteSE)
        {
            return;
        }
        thornAudio[1].clip = thornSparkSE;
        thornAudio[1].Play();
    }


    // Attack sounds effect

    /// <summary>
    /// Attack sound effect.
    /// </summary>
    /// <param name="index">Combo number</param>
    public void PlayAttack(int index)
    {
        if (isMuteSE)
        {
            return;
        }

        PlayOneShot(attackSE);
    }

    public void PlayCountUp()
    {
        if (isCountUpSEPlaying)
        {
            return;
        }
        PlayOneShot(countUpSE);
        isCountUpSEPlaying = true;
        // Count-up sounds are rate-limited to one per 0.06 s, on top of the per-frame suppression
        // in DoPlayOneShot.
        Invoke("OffCountUpSEFlag", 0.06f);

    }

    void OffCountUpSEFlag()
    {
        isCountUpSEPlaying = false;
    }

    public void MuteSound(bool on)
    {
        isMuteSound = on;
        if (isMuteSound)
        {
            // Muting also cancels a pending deferred start, so Update does not start the music
            // afterwards.
            isMusicReady = false;

            if (!GetComponent<AudioSource>().isPlaying)
            {
                return;
            }

            GetComponent<AudioSource>().Stop();
        }
        else
        {
            if (GetComponent<AudioSource>().isPlaying)
            {
                return;
            }

            // On unmute, the remembered track restarts from the beginning, not from where it was.
            PlayMusic(currentMusic);
        }
    }

    bool isMuteSound;
    int currentMusic;

    /// <summary>
    /// Playback BGM.
    /// You can call it from anywhere.
    /// You should load with LoadAssetBundle beforehand.
    /// The last playing AudioClip is saved and played again when it is called without the argument bgm.
    /// </summary>
    /// <param name="bgm">Bgm number</param>
    public void PlayMusic(int bgm = 0)
    {
        // A bgm of 0 or less replays the remembered track. If nothing is remembered, nothing
        // happens. The number is remembered even while muted, so unmuting plays it.
        if (bgm > 0)
        {
            currentMusic = bgm;
            if (isMuteSound)
            {
                return;
            }
            PlayMusicExec(bgm);
        }
        else if (currentMusic > 0)
        {
            if (isMuteSound)
            {
                return;
            }
            PlayMusicExec(currentMusic);
        }
    }
    public void PlayMusic(AudioClip clip)
    {
        if (isMuteSound)
        {
            return;
        }
        PlayMusicExec(clip);
    }
    public void PlayCoopMapBgm()
    {
        // Avoid BGM playback when saved event is invalid
        try
        {
            // Only to playback the opponent's BGM if saved event ID exists and event Master specifies BGM
            int eventId = SaveManager.Instance.LoadMyJoinedEventId();
            MpEventDateMasterModel eventDateMaster = MasterManager.Instance.GetMp(eventId);
            if (eventDateMaster != null && eventDateMaster.HasBgm())
            {
                MenuManager.Instance.PlayMusic(eventDateMaster.bgm);
            }
            else
            {
                MenuManager.Instance.PlayMusic(Defs.Sound.Bgm.MenuCoop);
            }
        }
        catch (Exception)
        {
            MenuManager.Instance.PlayMusic(Defs.Sound.Bgm.MenuCoop);
        }
    }
    /// <summary>
    /// Exec play BGM.
    /// </summary>
    /// <param name="bgm">Bgm number</param>
    void PlayMusicExec(int bgm)
    {
        AudioClip clip = null;
        if (clip == null)
        {
            // A bgm that has not been loaded into musics yields null, and PlayMusicExec then
            // returns without changing the playback.
            clip = UnityUtility.GetValue(musics, bgm, null as AudioClip);
        }
        PlayMusicExec(clip);
    }

    void PlayMusicExec(AudioClip clip)
    {

        if (clip == null)
        {
            return;
        }

        if (GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Stop();
        }

        fadeout = Fadeout.none;
        GetComponent<AudioSource>().clip = clip;
        // Starting a track resets the volume to defaultVolume, dropping any scale set by
        // SetMusicVolume.
        GetComponent<AudioSource>().volume = defaultVolume;
        isMusicReady = true;
    }

    bool isMusicReady;

    /// <summary>
    /// Pause BGM.
    /// </summary>
    public void PauseMusic()
    {
        isMusicReady = false;

        if (GetComponent<AudioSource>() == null || !GetComponent<AudioSource>().isPlaying)
        {
            return;
        }
        // Pause keeps the clip and its position, unlike StopMusic, which also clears the clip.
        GetComponent<AudioSource>().Pause();
    }

    /// <summary>
    /// When BGM is played back and the fade-out option is set,
    /// The sound becomes smaller in the process time, and playback of BGM is paused after the end.
    /// </summary>
    /// <param name="fadeoutTime">Fade out time</param>
    public void PauseMusic(float fadeoutTime)
    {
        if (GetComponent<AudioSource>() == null || !GetComponent<AudioSource>().isPlaying)
        {
            return;
        }

        // The starting volume is captured here. Update fades from this value, not from
        // defaultVolume.
        this.fadeoutTime = fadeoutTime;
        this.volume = GetComponent<AudioSource>().volume;
        timer = 0.0f;

        fadeout = Fadeout.pause;
    }

    /// <summary>
    /// Stop BGM.
    /// </summary>
    public void StopMusic()
    {
        isMusicReady = false;

        if (GetComponent<AudioSource>() == null || !GetComponent<AudioSource>().isPlaying)
        {
            return;
        }
        // currentMusic is reset only when something was actually playing. A stop while nothing
        // plays keeps currentMusic, so a later PlayMusic() with no argument can resume it.
        currentMusic = 0;
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
    }

    /// <summary>
    /// When BGM is played back and the fade-out option is set,
    /// The sound becomes smaller in the process time, and play back of BGM is stopped after completion.
    /// </summary>
    /// <param name="fadeoutTime">Fade out time</param>
    public void StopMusic(float fadeoutTime)
    {
        isMusicReady = false;

        if (GetComponent<AudioSource>() == null || !GetComponent<AudioSource>().isPlaying)
        {
            return;
        }

        // currentMusic is cleared at the start of the fade, so PlayMusic() with no argument during
        // the fade does not restart this track.
        currentMusic = 0;
        this.fadeoutTime = fadeoutTime;
        this.volume = GetComponent<AudioSource>().volume;
        timer = 0.0f;

        fadeout = Fadeout.stop;
    }

    public void SetMusicVolume(float volume)
    {
        // Volume changes are ignored while a fade-out runs, because Update overwrites the volume
        // every frame during a fade.
        if (GetComponent<AudioSource>() == null || fadeout != Fadeout.none)
        {
            return;
        }
        GetComponent<AudioSource>().volume = defaultVolume * volume;
    }

    public void SetMusicVolume(float volume, float smoothStep)
    {
        if (GetComponent<AudioSource>() == null || fadeout != Fadeout.none)
        {
            return;
        }

        var nowVolume = GetComponent<AudioSource>().volume;
        var newVolume = defaultVolume * volume;
        // If the target volume already matches, no coroutine is started. Overlapping SmoothVolume
        // coroutines are not cancelled and would fight over the volume.
        if (Mathf.Approximately(nowVolume, newVolume))
        {
            return;
        }

        StartCoroutine(SmoothVolume(GetComponent<AudioSource>().volume, defaultVolume * volume, smoothStep));
    }

    IEnumerator SmoothVolume(float startVolume, float endVolume, float time)
    {
        float volumeTimer = 0.0f;
        // A time of 0 or less skips the loop and sets endVolume at once.
        while (volumeTimer < time)
        {
            GetComponent<AudioSource>().volume = Mathf.SmoothStep(startVolume, endVolume, volumeTimer / time);
            volumeTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The end volume is set exactly after the loop, because the last interpolated step stops
        // short of 1.
        GetComponent<AudioSource>().volume = endVolume;
    }

    [SerializeField] AudioClip countUpSE;
    bool isCountUpSEPlaying;
}

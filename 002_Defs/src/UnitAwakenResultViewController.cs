// バケモン覚醒演出の画面の制御
using System.Collections;
using UnityEngine;

/// <summary>
/// バケモン覚醒演出用のView
/// </summary>
public class UnitAwakenResultViewController : MonoBehaviour, IOverlayView, IAnimationReceiver
{
    private const string TAG = "UnitAwakenResultViewController";

    #region Inspecter上で登録するアタッチメント
    /*--------------------------------------------------------------------------------------------*/
    // Inspecter上で登録しておくもの

    [SerializeField, Header("最背面背景")]
    private GameObject awk01Prefab = null;

    [SerializeField, Header("魔法陣")]
    private GameObject awk02Prefab = null;

    [SerializeField, Header("ロゴ演出")]
    private GameObject awk03Prefab = null;

    [SerializeField, Header("光エフェクト※アニメーションが入っています")]
    private GameObject awkEff01Prefab = null;

    [SerializeField, Header("魔法陣割")]
    private GameObject awkEff02Prefab = null;

    // バケモン
    [SerializeField]
    private Shader unitShader = null;
    [SerializeField, Header("モンスターイラストが発行して消えていく時の音")]
    private AudioClip seMonsterAppear = null;
    /// <summary>
    /// Delay in seconds from Play until PlayMonsterAppear fires. Each *Time field sets the Invoke
    /// delay for the clip declared just above it. The defaults (0, 1, 0, 3, 5, 5.8) match the fixed
    /// effect times in Play.
    /// </summary>
    [SerializeField]
    private float seMonsterAppearTime = 0f;
    [SerializeField, Header("光の玉が画面上部に上がる")]
    private AudioClip seLightEff = null;
    [SerializeField]
    private float seLightEffTime = 1f;
    [SerializeField, Header("演出開始")]
    private AudioClip seBeginning = null;
    [SerializeField]
    private float seBeginningTime = 0f;
    [SerializeField, Header("魔法陣が回っている音")]
    private AudioClip seMagicCircle = null;
    [SerializeField]
    private float seMagicCircleTime = 3f;
    [SerializeField, Header("光の玉が魔法陣に衝突して魔法陣が砕ける")]
    private AudioClip seBreakEff = null;
    [SerializeField]
    private float seBreakEffTime = 5f;
    [SerializeField, Header("覚醒後のモンスターが登場する時のレアリティ表示音")]
    private AudioClip seMonsterGet = null;
    [SerializeField]
    private float seMonsterGetTime = 5.8f;
    /*--------------------------------------------------------------------------------------------*/
    #endregion

    // バケモン獲得演出表示時間
    private const float LightEffStartTime = 1.0f;
    /// <summary>
    /// This works out to 8.5 seconds after Play, so the cut-in starts about 0.1 seconds before
    /// UnitAnimation begins its final upward slide at 8.6 seconds.
    /// </summary>
    private const float UnitGetStartTime = LightEffStartTime + 7.5f;

    // カットイン演出
    private const float ResultUnitSlideOffsetY = 50f;

    // 1.からの背景オブジェクト
    private GameObject bgRoot;

    // 3.ロゴ演出用
    private GameObject logoRoot;
    private GameObject logoObj;

    // 2.魔法陣
    private GameObject magicCircleRoot;
    private GameObject magicCircleObj;

    // 4.光エフェクト
    private GameObject lightEffRoot;
    private GameObject lightEffObj;

    // 5.魔法陣割
    private GameObject breakEffRoot;
    private GameObject breakEffObj;

    // バケモンイラスト
    private GameObject unitObj;
    /// <summary>
    /// UpdateMaterial replaces its material, and UnitAnimation drives its alpha through
    /// SetMaterialColor.
    /// </summary>
    private MeshRenderer unitRenderer;

    // 最前面のバケモンイラストパネル
    private GameObject unitGetCutInViewAnchor;
    private UnitGetCutinViewController unitGetCutInView;

    /// <summary>
    /// Start fills this from MenuManager. Its units entry supplies the muid used both to look up
    /// the awakened unit and to start the cut-in.
    /// </summary>
    private AwakenResultModel result;

    private System.Action whenEnd;

    /// <summary>
    /// Start sets this flag, so a Play call made before Start has run takes the full animated path.
    /// </summary>
    private bool isSkip = false;

    #region 公開メソッド

    /// <summary>
    /// モンスター入手演出を再生する
    /// </summary>
    /// <param name="finish">コールバック</param>
    public void Play(System.Action finish)
    {
        // Finish calls this stored callback, and the cut-in view is given Finish as its completion
        // callback.
        whenEnd = finish;

        // On the skip path Start deploys none of the effect objects, so only the cut-in is shown,
        // with its own animation skipped.
        if (isSkip)
        {
            ShowUnitGetCutInView(true);
            return;
        }

        // Music is lowered to 0.3 for the sequence, and Finish sets it back to 1.
        SoundManager.Instance.SetMusicVolume(0.3f, 1);
        // UnitAnimation, started by name, runs the unit art timeline on its own clock of summed
        // frame time. The Invoke calls below schedule the effect objects on fixed delays counted
        // from this moment.
        StartCoroutine("UnitAnimation");
        Invoke("ActivateLightEff", LightEffStartTime);

        Invoke("ActivateMagicCircle", 3f);
        Invoke("ActivateBreakEff", 5f);
        Invoke("ActivateLogo", 5.8f);
        // Invoke can pass no arguments, so this reaches the parameterless ShowUnitGetCutInView
        // overload, which shows the cut-in with its animation.
        Invoke("ShowUnitGetCutInView", UnitGetStartTime);
        /* SE（awk01 → awk03 → awk02 → awkEff02 → 表示）の順に処理したいので、以下に記述。*/
        Invoke("PlayMonsterAppear", seMonsterAppearTime);
        Invoke("PlayLightEff", seLightEffTime);
        Invoke("PlayBeginning", seBeginningTime);
        Invoke("PlayMagicCircle", seMagicCircleTime);
        Invoke("PlayBreakEff", seBreakEffTime);
        Invoke("PlayMonsterGet", seMonsterGetTime);
    }

    #endregion

    #region IOverlayView 実装                                                                   

    public void Hided()
    {
    }
    #endregion

    #region IAnimationReceiver 実装

    /// <summary>
    /// Forwards an animation event tag to an AnimationEventHandler on the sending controller's
    /// object. When no handler is attached, the tag is dropped.
    /// </summary>
    public void ReceiveMessage(AnimationController ctrl, string tag)
    {
        AnimationEventHandler aeh = ctrl.gameObject.GetComponent<AnimationEventHandler>();
        if (aeh != null)
        {
            aeh.Dispatch(tag);
        }
    }

    #endregion

    #region ライフサイクル

    void Awake()
    {
        // Transform.Find returns null for a missing path, so a renamed child makes the .gameObject
        // access throw when the view wakes.
        bgRoot = transform.Find("Anchor/bgRoot").gameObject;
        logoRoot = transform.Find("Anchor/logoRoot").gameObject;
        magicCircleRoot = transform.Find("Anchor/EffAnchor/magicCircleRoot").gameObject;
        lightEffRoot = transform.Find("Anchor/EffAnchor/lightEffRoot").gameObject;
        breakEffRoot = transform.Find("Anchor/EffAnchor/breakEffRoot").gameObject;
        unitObj = transform.Find("Anchor/UnitAnchor/unit").gameObject;
        unitRenderer = unitObj.GetComponent<MeshRenderer>();
        unitGetCutInViewAnchor = transform.Find("UnitGetAnchor").gameObject;
    }

    void Start()
    {
        result = MenuManager.Instance.AwakenResult;

        // 1.から背景
        DeployPrefab(bgRoot, awk01Prefab, true);

        // バケモン詳細（新規バケモンかも）
        CreateNewUnitInfo();

        // 演出スキップ判定（図鑑に未登録バケモンなら演出表示する。）
        isSkip = SaveManager.Instance.LoadSkip() && (!result.units.IsNew);

        // When skipping, the awakened unit's art is set at once, because UnitAnimation, which
        // would swap it in later, never runs.
        if (isSkip == true)
        {
            // 覚醒後のバケモンを取得
            UnitModel unit = UserManager.Instance.User.GetUnit(result.units.muid);
            UnitMasterModel awk = MasterManager.Instance.GetAwakenUnit(unit.Id);
            // バケモン詳細をセット
            SetUnitDetail(awk.Id);
        }
        else
        {
            // 覚醒前のバケモンをベースにバケモン詳細をセット（この時点では、皺が出ていない状態とする）
            UnitModel awakenBaseMonster = MenuManager.Instance.AwakenBaseUnit;
            SetUnitDetail(awakenBaseMonster.Id);
            // The unit stays hidden until UnitAnimation reactivates it and fades it in. The four
            // effect prefabs below are deployed inactive, and the Invoke calls in Play switch them
            // on.
            unitObj.SetActive(false);
            // 3.ロゴ演出
            logoObj = DeployPrefab(logoRoot, awk03Prefab, false);
            // 2.魔法陣
            magicCircleObj = DeployPrefab(magicCircleRoot, awk02Prefab, false);
            // 4.光エフェクト
            lightEffObj = DeployPrefab(lightEffRoot, awkEff01Prefab, false);
            // 5.魔法陣割
            breakEffObj = DeployPrefab(breakEffRoot, awkEff02Prefab, false);
        }
    }
    #endregion

    #region プライベート
    /// <summary>
    /// 完了時のコールバックを呼び出す
    /// </summary>
    private void Finish()
    {
        // A null callback is skipped, but the music volume is still restored.
        if (whenEnd != null)
        {
            whenEnd();
        }

        // 音量を元に戻しておく
        SoundManager.Instance.SetMusicVolume(1, 1);
    }

    /// <summary>
    /// バケモン情報を新規かどうかで生成
    /// </summary>
    private void CreateNewUnitInfo()
    {
        // This runs in Start before the skip check, so the cut-in exists on both paths by the time
        // ShowUnitGetCutInView runs.
        GameObject uciObj = MenuFactory.Instance.CreateUnitGetCutin(true);

        uciObj.transform.parent = unitGetCutInViewAnchor.transform;
        uciObj.transform.localPosition = Vector3.zero;

        unitGetCutInView = uciObj.GetComponent<UnitGetCutinViewController>();
    }


    /// <summary>
    /// バケモンアニメ
    /// </summary>
    private IEnumerator UnitAnimation()
    {
        unitObj.SetActive(true);

        // それぞれの演出終了の時間
        float timeTotal = 0;

        // フェードイン
        float time = 0;
        // Fade-in: alpha rises linearly with elapsed time, so 0.25 seconds into the 0.5-second
        // window gives alpha 0.5. After the loop the colour is forced to opaque white, because the
        // last frame stops short of 1.
        float duration = 0.5f;
        Color col = Color.white;
        while (time < duration)
        {
            float val = time / duration;
            SetMaterialColor(unitRenderer.material, new Color(col.r, col.g, col.b, val));
            yield return null;
            time += Time.deltaTime;
        }
        unitObj.transform.localScale = Vector3.one;
        SetMaterialColor(unitRenderer.material, Color.white);
        // timeTotal carries elapsed time across phases, so each later wait is measured from the
        // start of the coroutine rather than from the end of the previous phase.
        timeTotal += time;

        // 飛び出すタイミング
        float baseUnitOutStartTime = 1.7f;

        // The full base unit stays on screen until 1.7 seconds have passed.
        while (timeTotal < baseUnitOutStartTime)
        {
            yield return null;
            timeTotal += Time.deltaTime;
        }

        // フェードアウト
        duration = 0.1f;
        // Over the next 0.1 seconds, x and y scale follow EaseInSine between 1 and 1.5 while alpha
        // falls as 1 minus progress. The art is then hidden until 5.4 seconds.
        while (timeTotal < (baseUnitOutStartTime + duration))
        {
            yield return null;

            time = timeTotal - baseUnitOutStartTime;
            float val = time / duration;

            float ease = EasingUtility.EaseInSine(1f, 1.5f, val);
            unitObj.transform.localScale = new Vector3(ease, ease);

            SetMaterialColor(unitRenderer.material, new Color(col.r, col.g, col.b, 1f - val));
            timeTotal += Time.deltaTime;
        }
        unitObj.SetActive(false);

        // バケモン飛び出し演出が終わるまで
        while (timeTotal < 5.4f)
        {
            yield return null;
            timeTotal += Time.deltaTime;
        }

        // At 5.4 seconds the art returns, now showing the awakened unit looked up from the user's
        // unit by muid.
        unitObj.SetActive(true);

        // 覚醒後のバケモンを取得
        UnitModel unit = UserManager.Instance.User.GetUnit(result.units.muid);
        UnitMasterModel awk = MasterManager.Instance.GetAwakenUnit(unit.Id);
        // バケモン詳細をセット
        SetUnitDetail(awk.Id);

        // 登場
        time = 0;
        duration = 0.15f;
        // Pop-in over 0.15 seconds: scale follows 1 + sin(pi * progress) * 0.05, peaking at 1.05
        // halfway and coming back near 1, while alpha rises to 1.
        while (time < duration)
        {
            float val = time / duration;
            float size = 1f + Mathf.Sin(Mathf.PI * val) * 0.05f;
            unitObj.transform.localScale = new Vector3(size, size);

            SetMaterialColor(unitRenderer.material, new Color(col.r, col.g, col.b, val));
            yield return null;
            time += Time.deltaTime;
        }
        unitObj.transform.localScale = Vector3.one;
        SetMaterialColor(unitRenderer.material, Color.white);
        timeTotal += time;

        // バケモン切替演出が終了してから、レアリティ演出再生するまで
        while (timeTotal < 8.6f)
        {
            yield return null;
            timeTotal += Time.deltaTime;
        }

        // バケモンが少し上昇する
        time = 0;
        duration = 0.2f;
        Vector3 fromPos = unitObj.transform.localPosition;
        // The offset is 50 / 1024 = 0.048828125 local units upward.
        Vector3 targetPos = fromPos + new Vector3(0, ResultUnitSlideOffsetY / 1024f);
        while (true)
        {
            yield return null;
            // Time is clamped to the duration, so the last step lands exactly on targetPos and
            // ends the loop.
            time = Mathf.Min(time + Time.deltaTime, duration);
            if (time >= duration)
            {
                unitObj.transform.localPosition = targetPos;
                break;
            }
            float v = time / duration;
            // Sine ease-out: halfway through, at 0.1 seconds, sin(pi/4) gives about 0.707 of the
            // distance.
            float val = Mathf.Sin(v * Mathf.PI / 2);
            unitObj.transform.localPosition = (fromPos * (1 - val)) + (targetPos * val);
        }
    }

    /// <summary>
    /// ロゴ演出を出す
    /// </summary>
    private void ActivateLogo()
    {
        // logoObj is deployed in Start only on the non-skip path, which is also the only path
        // where Play schedules this.
        logoObj.SetActive(true);
    }

    /// <summary>
    /// 魔法陣オブジェクト表示
    /// </summary>
    private void ActivateMagicCircle()
    {
        magicCircleObj.SetActive(true);

        // 魔法陣メッシュ追加
        SkinnedMeshRenderer smr = magicCircleObj.GetComponent<SkinnedMeshRenderer>();
        // Unity culls a SkinnedMeshRenderer by its local bounds, so this fixed 120 x 120 x 500 box
        // centred on the origin decides when the circle is drawn.
        smr.localBounds = new Bounds(Vector3.zero, new Vector3(120, 120, 500));
    }

    /// <summary>
    /// 光のオブジェクト表示
    /// </summary>
    private void ActivateLightEff()
    {
        lightEffObj.SetActive(true);
        // 光エフェクトはAnimatorが付けてあるのでアニメーションを指定する
        var anim = lightEffObj.GetComponent<Animator>();
        // Plays the Animator state by name, so the name must match a state in the prefab's
        // controller.
        anim.Play("New Animation");
    }

    /// <summary>
    /// 魔法陣が割れるオブジェクト表示
    /// </summary>
    private void ActivateBreakEff()
    {
        breakEffObj.SetActive(true);
    }


    /// <summary>
    /// バケモン詳細をセットする
    /// </summary>
    /// <param name="unitId">バケモンID</param>
    private void SetUnitDetail(int unitId)
    {
        Material[] unitMaterial = UnitFactory.Instance.GetUnitCutinMaterials(unitId);

        // With no materials for the id, the renderer keeps whatever material it had before.
        if (unitMaterial == null || unitMaterial.Length == 0)
        {
            return;
        }

        // Only the first material is used, and UpdateMaterial takes just its main texture.
        UpdateMaterial(unitRenderer, unitMaterial[0]);
    }

    /// <summary>
    /// プレハブをアンカー下に展開する
    /// </summary>
    private GameObject DeployPrefab(GameObject rootObj, GameObject prefab, bool isActive = true)
    {
        GameObject deployTarget = Instantiate(prefab) as GameObject;
        // The local transform is reset under the root, so the prefab sits exactly at the anchor
        // whatever transform the prefab itself was saved with.
        deployTarget.transform.parent = rootObj.transform;
        deployTarget.transform.localPosition = Vector3.zero;
        deployTarget.transform.localRotation = Quaternion.identity;
        deployTarget.transform.localScale = Vector3.one;
        // 展開したプレハブのレイヤーを変更する
        GameUtility.ChangeLayersRecursively(deployTarget, gameObject.layer);
        // Inactive instances are enabled later by the Activate methods.
        if (isActive == false) deployTarget.SetActive(false);

        return deployTarget;
    }


    /// <summary>
    /// バケモン獲得演出を表示する
    /// </summary>
    /// <param name="skipAnim">アニメーションをスキップするか</param>
    private void ShowUnitGetCutInView(bool skipAnim)
    {
        AddUnitModel add = result.units;
        // Finish is passed as the cut-in's completion callback, so the stored whenEnd and the
        // volume reset both run through it.
        unitGetCutInView.Play(add.muid, false, Finish, skipAnim);
    }

    /// <summary>
    /// バケモン獲得演出を表示する
    /// </summary>
    private void ShowUnitGetCutInView()
    {
        ShowUnitGetCutInView(false);
    }

    /// <summary>
    /// マテリアルの更新
    /// </summary>
    /// <param name="renderer">レンダラー</param>
    /// <param name="newMaterial">適用するマテリアル</param>
    private void UpdateMaterial(Renderer renderer, Material newMaterial)
    {
        // A fresh material on unitShader receives only the source texture, so colour changes from
        // SetMaterialColor affect this renderer's instance alone.
        renderer.material = new Material(unitShader);
        renderer.material.mainTexture = newMaterial.mainTexture;
    }

    /// <summary>
    /// マテリアルのカラーを設定
    /// </summary>
    /// <param name="mat">マテリアル</param>
    /// <param name="col">登場したバケモンのレアリティ属性色</param>
    private void SetMaterialColor(Material mat, Color col)
    {
        mat.color = col;
    }

    /// <summary>
    /// SE-バケモンが飛び出す音
    /// </summary>
    private void PlayMonsterAppear()
    {
        // Each Play* sound method is scheduled by name from Play with its matching *Time delay.
        SoundManager.Instance.PlayOneShot(seMonsterAppear);
    }
    /// <summary>
    /// SE-光の玉が上に上がる音
    /// </summary>
    private void PlayLightEff()
    {
        SoundManager.Instance.PlayOneShot(seLightEff);
    }
    /// <summary>
    /// SE-演出開始音
    /// </summary>
    private void PlayBeginning()
    {
        SoundManager.Instance.PlayOneShot(seBeginning);
    }
    /// <summary>
    /// SE-魔法陣が回る音
    /// </summary>
    private void PlayMagicCircle()
    {
        SoundManager.Instance.PlayOneShot(seMagicCircle);
    }
    /// <summary>
    /// SE-光の玉と魔法陣が当たる音
    /// </summary>
    private void PlayBreakEff()
    {
        SoundManager.Instance.PlayOneShot(seBreakEff);
    }
    /// <summary>
    /// SE-色表示音
    /// </summary>
    private void PlayMonsterGet()
    {
        SoundManager.Instance.PlayOneShot(seMonsterGet);
    }

    #endregion
}

/*
 * Plays a one-shot homing effect made of a motif sprite, an aura sprite and a row of flash
 * sprites. Setup stores the sprite-collection holder, the callbacks and the extra info, shows the
 * root, and schedules StartAnimation after a delay. StartAnimation resets the colors, picks
 * sprites from the collection and installs ShootAnimation as the per-frame action that Update
 * runs. ShootAnimation fades the motif and aura and pulses the flashes, all from one shared
 * elapsed timer. Dispose runs the finish callback and hides the root.
 */
using UnityEngine;

public class SkillCustmHomingController : MonoBehaviour
{
    private System.Action updateAction;

    public GameObject objRoot;

    public GameObject objMotif;
    private tk2dCustomSprite spMotif;

    public GameObject objAura;
    private tk2dCustomSprite spAura;

    /// <summary>
    /// Flashes are staggered by their index in ShootAnimation, so the order of this array sets
    /// which flash lights first.
    /// </summary>
    public GameObject[] objFlashes;
    private tk2dCustomSprite[] spFlashes;
    private float[] flashTimer;
    private bool isAnimation = false;
    private float totalTimer = 0;
    private float FlashFadeTime = 0.1f;
    /// <summary>
    /// This is negative, so the gap between flashes is FlashFadeTime + FlashDelayTime = 0.06 s,
    /// shorter than one flash's fade.
    /// </summary>
    private float FlashDelayTime = -0.04f;
    private float fHideAnimTimeWork = HideAnimTime;
    private static readonly float HideAnimTime = 0.32f;

    protected int type;
    protected System.Action actionCallback;
    protected System.Action finishCallback;
    protected int id;
    protected int aid;

    private GameObject objSpCollectAndSe;

    HomingController.AddInfo m_addInfo;

    //------------------------------------------------
    //  Monobehaviour
    //------------------------------------------------
    void Awake()
    {
        // Sprite components are cached here, and StartAnimation fetches them again if any is still
        // null.
        if (objMotif != null) { spMotif = objMotif.GetComponent<tk2dCustomSprite>(); }
        if (objAura != null) { spAura = objAura.GetComponent<tk2dCustomSprite>(); }
        if (objFlashes != null && objFlashes.Length > 0)
        {
            // flashTimer is allocated only here, sized to objFlashes.
            flashTimer = new float[objFlashes.Length];
            spFlashes = new tk2dCustomSprite[objFlashes.Length];
            for (int i = 0; i < spFlashes.Length; i++)
            {
                spFlashes[i] = objFlashes[i].GetComponent<tk2dCustomSprite>();
            }
        }
    }

    /// <summary>
    /// assetId and the action callback are only stored; indexid picks the motif variant, and a
    /// non-null addInfo selects the alternate wheel look.
    /// </summary>
    public void Setup(GameObject objSpCollectAndSe, int assetId, int indexid, float delayTime, System.Action action, System.Action finishedAction, HomingController.AddInfo addInfo = null)
    {
        this.objSpCollectAndSe = objSpCollectAndSe;
        this.aid = assetId;
        this.id = indexid;
        this.m_addInfo = addInfo;
        UnityUtility.Active(objRoot);
        finishCallback = finishedAction;
        actionCallback = action;

        // Invoke finds StartAnimation by name, so renaming that method breaks the delayed start.
        Invoke("StartAnimation", delayTime);
    }

    private void StartAnimation()
    {
        isAnimation = true;
        totalTimer = 0;
        // From here on, Update runs ShootAnimation every frame until Dispose clears it.
        updateAction = new System.Action(ShootAnimation);

        if (spMotif == null) { spMotif = objMotif.GetComponent<tk2dCustomSprite>(); }
        if (spAura == null) { spAura = objAura.GetComponent<tk2dCustomSprite>(); }
        if (spFlashes == null) { spFlashes = new tk2dCustomSprite[objFlashes.Length]; }
        for (int i = 0; i < objFlashes.Length; i++)
        {
            spFlashes[i] = objFlashes[i].GetComponent<tk2dCustomSprite>();
            // Flashes start invisible and the motif and aura start fully opaque, so each start
            // begins from the same state.
            spFlashes[i].color = new Color(1, 1, 1, 0);
            flashTimer[i] = 0;
        }
        spMotif.color = new Color(1, 1, 1, 1);
        spAura.color = new Color(0.682352948f, 0.341176480f, 1, 1);
        // Without a collection holder or collection data, the sprites keep their current images,
        // but the fade still runs because updateAction is already set.
        if (objSpCollectAndSe == null) { return; }
        tk2dSpriteCollectionData collectData = objSpCollectAndSe.GetComponent<tk2dSpriteCollectionData>();

        if (collectData == null) { return; }
        if (m_addInfo == null)
        {
            // id % 3 + 1 cycles through the three part sprites; for example, id 4 gives 4 % 3 + 1
            // = 2, which selects co007_het_parts02.
            spMotif.SetSprite(
            collectData,
            collectData.GetSpriteIdByName(string.Format("co007_het_parts0{0}", ((id % 3) + 1)))
            );

            spAura.SetSprite(
                collectData,
                collectData.GetSpriteIdByName("co007_het_light02"));

            for (int i = 0; i < spFlashes.Length; i++)
            {
                spFlashes[i].SetSprite(
                    collectData,
                    collectData.GetSpriteIdByName("co007_het_light01"));
            }
        }
        else
        {
            if (m_addInfo.IsCol013_Witch)
            {
                for (int i = 0; i < sprNameWheel.Length; i++)
                {
                    spMotif.SetSprite(collectData, sprNameWheel[i]);
                }

                for (int i = 0; i < sprNameWheelHadou.Length; i++)
                {
                    spAura.SetSprite(collectData, sprNameWheelHadou[i]);
                }

                // With int bounds, Range excludes 3, so _rand is 0, 1 or 2, and the same index
                // picks a matching wheel and wave sprite.
                int _rand = UnityEngine.Random.Range(0, 3); // 3パターン
                spMotif.spriteId = spMotif.GetSpriteIdByName(sprNameWheel[_rand]);
                spMotif.scale = UnityEngine.Vector3.one * UnityEngine.Random.Range(0.5f, 0.7f);

                spAura.spriteId = spAura.GetSpriteIdByName(sprNameWheelHadou[_rand]);
                // The wave is drawn at twice the wheel size; for example, a 0.6 wheel gives a 1.2
                // wave.
                spAura.scale = spMotif.scale * 2f;

                spAura.color = new Color(1, 1, 1, 1);  // 衝撃波の見栄え調整
                // With isAnimation false, ShootAnimation returns at once, so the wheel and wave
                // stay opaque and the flashes stay at alpha 0.
                isAnimation = false; // な～がいので再生しない
            }
        }
    }
	
	void Update ()
    {
        if (updateAction != null) { updateAction(); }
	}

    private static readonly string[] sprNameWheel = new string[]{
        "co013_wheel01",
        "co013_wheel02",
        "co013_wheel03",
    };
    private static readonly string[] sprNameWheelHadou = new string[]{
        "co013_wheel01a",
        "co013_wheel02a",
        "co013_wheel03a",
    };

    private void ShootAnimation()
    {
        if (!isAnimation) { return; }
        // This one timer drives both the fade and every flash.
        totalTimer += Time.deltaTime;

        // Alpha stays 1 for the first HOMING_TIME and then falls linearly to 0 at twice that time;
        // at 1.5 × HOMING_TIME it is (2 − 1.5) / 1 = 0.5.
        float remainingTime = ((HomingEmitter.HOMING_TIME * 2f) - totalTimer) / HomingEmitter.HOMING_TIME;
        if (remainingTime > 1) remainingTime = 1f;
        if (remainingTime < 0) remainingTime = 0;

        if (spMotif != null) { spMotif.color = new Color(1, 1, 1, remainingTime); }
        if (spAura != null) { spAura.color = new Color(0.682352948f, 0.341176480f, 1, remainingTime); }

        if (spFlashes != null)
        {
            for (int i = 0; i < spFlashes.Length; i++)
            {
                float flashValue = 0;
                // Each flash's time is recomputed from totalTimer every frame rather than
                // accumulated.
                flashTimer[i] = 0;
                // Flash i starts after 0.06 × i seconds, so flash 0 starts at once and flash 2
                // starts after 0.12 s.
                if (totalTimer > (FlashFadeTime + FlashDelayTime) * i)
                {
                    flashTimer[i] = totalTimer - ((FlashFadeTime + FlashDelayTime) * i);
                    // One FlashFadeTime covers half a cosine period: alpha is 1 when the flash
                    // starts and 0 after 0.05 s, and the cosine keeps cycling as time grows.
                    flashValue = Mathf.Cos(flashTimer[i] / FlashFadeTime * 180f * Mathf.Deg2Rad);
                    if (flashValue >= 1) { flashValue = 1f; }
                }
                spFlashes[i].color = new Color(1, 1, 1, flashValue);
            }
        }
    }

    void Dispose()
    {
        // The finish callback runs before the update stops and the root is hidden.
        if (finishCallback != null) { finishCallback(); }
        updateAction = null;
        objSpCollectAndSe = null;
        UnityUtility.Deactive(objRoot);
    }
}

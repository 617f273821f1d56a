/*
 * Moves one homing projectile along a path supplied by its emitter, showing the trail and head for
 * its HomingType, then reports a hit and, after a wait, a finish. Setup must run first: it copies
 * the path, chooses which trail and head are visible, and sets updateAction, which Update calls
 * every frame. Update_Anim runs until the hit callback, then Update_WaitDestroy waits
 * destroyWaitTime before the finish callback, and Dispose disables trails and returns the custom
 * head to its pool. The witch variant spawns a wheel head, delays its start by shot index,
 * schedules wheel sounds, and moves in a straight line.
 */
using UnityEngine;
using System;

public class HomingController : MonoBehaviour
{
    /// <summary>
    /// Both arrays are indexed by HomingType; only the entry matching the current type is shown.
    /// </summary>
    [SerializeField]
    private TrailRenderer[] trailRenderers = new TrailRenderer[(int)HomingType.TOTAL];
    public GameObject[] objHeadAnim = new GameObject[(int)HomingType.TOTAL];

    private float homingTime = 0.3f;
    private float destroyWaitTime = 0.8f;

    private HomingType type;
    private Vector2[] pathPoints;
    private float z;
    private float timer;

    private Action updateAction;
    private UnitController targetUnit;
    private Action<UnitController, GameObject, bool, AddInfo> cbHit;
    private Action<GameObject> cbFinish;

    private GameObject customHead;
    private GameObject customBoot;

    private GameObject objSpCollectAndSe;

    private GameUtility.CategoryId colId;

    public GameObject objHeads;

    bool isMeleeSkill;
    [SerializeField]
    AudioClip genericShootSe;

    public void Setup(int assetId, int shootIndex, HomingType type, Vector2[] vecs, float homingTime, float z, UnitController userUnit, UnitController targetUnit, Action<UnitController, GameObject, bool, AddInfo> whenHit, Action<GameObject> whenFinish, GameObject objSpCollectAndSe, bool _isMeleeSkill, AddInfo addInfo = null)
    {
        this.objSpCollectAndSe = objSpCollectAndSe;
        colId = userUnit.Model.Category;
        m_addInfo = addInfo;
        this.type = type;
        pathPoints = new Vector2[vecs.Length];
        this.z = z;
        this.homingTime = homingTime;
        this.targetUnit = targetUnit;
        isMeleeSkill = _isMeleeSkill;

        SkillCustmHomingController skillHoming = null;
        float delayWaitTime = 0f;
        // The witch wheel is used only for a positive assetId with witch AddInfo.
        if (assetId > 0 && addInfo != null && addInfo.IsCol013_Witch)
        {
            customHead = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co013SkillWitchWheel);
            if (customHead != null)
            {
                customHead.transform.parent = transform;
                customHead.transform.localPosition = new Vector3(0f, 0f, z - 1f);

                skillHoming = customHead.GetComponent<SkillCustmHomingController>();
                if (skillHoming != null)
                {
                    skillHoming.Setup(objSpCollectAndSe, assetId, shootIndex, 0f, null, null, addInfo);
                    // Staggers the wheels: shot index 3 starts moving 0.6 s after shot 0.
                    delayWaitTime = shootIndex * 0.2f;
                }
            }

            // Only the first shot schedules sounds, and it schedules them for the whole volley so
            // each wheel sound plays once.
            if (shootIndex == 0)
            {
                // 車輪SE
                float shotFirstTime = 1.0f / 60f;
                float shotInterval = 0f;

                // Sounds are timed in 60 fps frames. Shot 0 fires at frame 6 (0.1 s) and hits
                // flush[0] = 3 frames later (frame 9), and the next shot comes 2 frames after that
                // (frame 11). flush holds 13 gaps, one per shot.
                int totalFrame = 6;
                int[] flush = { 3, 5, 3, 3, 5, 3, 5, 3, 3, 5, 3, 5, 3 };

                for (int i = 0; i < addInfo.shotNum; ++i)
                {
                    Invoke("playShotWheelSE", shotFirstTime * totalFrame + shotInterval);
                    totalFrame += flush[i];
                    Invoke("playHitWheelSE", shotFirstTime * totalFrame + shotInterval);
                    totalFrame += 2; // ヒット2フレーム
                }
            }
        }

        if (trailRenderers != null && objHeadAnim != null)
        {
            for (int i = 0; i < trailRenderers.Length; i++)
            {
                if (trailRenderers[i] != null)
                {
                    // Enables only the trail whose index matches type.
                    trailRenderers[i].enabled = (i == (int)type);
                }

                if (trailRenderers[i] != null && trailRenderers[i].enabled)
                {
                    trailRenderers[i].Clear();
                }

                // For witch shots every trail is turned off and the shared objHeads hidden, since
                // the wheel head is drawn instead.
                if (assetId > 0 && addInfo != null && addInfo.IsCol013_Witch)
                {
                    if (trailRenderers[i] != null)
                    {
                        trailRenderers[i].enabled = false;
                    }
                    UnityUtility.Deactive(objHeads);
                }
                else if (customHead == null)
                {
                    // Otherwise only the head for type is activated, and activating it plays the
                    // generic shoot sound.
                    if (i < objHeadAnim.Length && objHeadAnim[i] != null)
                    {
                        if (i == (int)type)
                        {
                            UnityUtility.Active(objHeadAnim[i]);

                            if (genericShootSe != null)
                            {
                                SoundManager.Instance.PlayOneShot(genericShootSe);
                            }
                        }
                        else
                        {
                            UnityUtility.Deactive(objHeadAnim[i]);
                        }

                    }
                }
            }
        }

        for (int i = 0; i < pathPoints.Length; i++)
        {
            pathPoints[i].x = vecs[i].x;
            pathPoints[i].y = vecs[i].y;
        }
        timer = 0f;

        // Witch shots start moving only when delayWait fires; other shots start on the next
        // Update.
        if (addInfo != null && addInfo.IsCol013_Witch)
        {
            Invoke("delayWait", delayWaitTime);
        }
        else
        {
            updateAction = Update_Anim;
        }

        cbHit = whenHit;
        cbFinish = whenFinish;
    }

    void Start()
    {
    }

    void Update()
    {
        if (updateAction != null)
        {
            updateAction();
        }
    }

    AddInfo m_addInfo;
    void Update_Anim()
    {
        // rate is taken before the timer advances and imgRate after; the two path positions give
        // this frame's direction of travel for rotating the head.
        float rate = timer / homingTime;
        timer += Time.deltaTime;
        float imgRate = timer / homingTime;

        if (rate >= 1f)
        {
            rate = 0.95f;
        }

        // The hit callback fires in the first frame that passes homingTime. The timer then resets,
        // so destroyWaitTime is measured from the hit.
        if (imgRate >= 1f)
        {
            if (cbHit != null)
            {
                cbHit(targetUnit, gameObject, isMeleeSkill, m_addInfo);
            }

            imgRate = 1f;
            updateAction = Update_WaitDestroy;

            timer = 0f;
        }

        Vector3 posOrigin = BezierUtil.GetVec2(pathPoints, rate);
        Vector3 posNext = BezierUtil.GetVec2(pathPoints, imgRate);
        // Only projectiles without AddInfo follow the Bézier path and turn their head to face
        // along it.
        if (m_addInfo == null)
        {
            // Atan2 result converted to degrees, used as the z rotation.
            float moveRadian = Mathf.Atan2(posNext.y - posOrigin.y, posNext.x - posOrigin.x) * Mathf.Rad2Deg;
            posNext.z = z;
            if (customHead != null)
            {
                customHead.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, moveRadian));
            }
            else if (objHeadAnim != null && (int)type < objHeadAnim.Length && objHeadAnim[(int)type] != null && objHeadAnim[(int)type].activeSelf)
            {
                objHeadAnim[(int)type].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, moveRadian));
            }
            transform.localPosition = posNext;
        }
        else
        {
            if (m_addInfo.IsCol013_Witch && customHead != null)
            {
                // Wheel shots move in a straight line from pathPoints[0] to pathPoints[1] with no rotation. They
                // ignore the Bézier path.
                posNext = Vector3.Lerp(pathPoints[0], pathPoints[1], imgRate);
                customHead.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                transform.localPosition = posNext;
            }
        }
    }

    void Update_WaitDestroy()
    {
        timer += Time.deltaTime;
        float imgRate = timer / destroyWaitTime;

        if (imgRate >= 1f)
        {
            updateAction = null;

            if (cbFinish != null)
            {
                cbFinish(gameObject);
            }
        }
    }

    public void Dispose()
    {
        if (trailRenderers != null)
        {
            for (int i = 0; i < trailRenderers.Length; i++)
            {
                trailRenderers[i].enabled = false;
            }
        }

        if (customHead != null)
        {
            // Returns the custom head to the pool it was created from: the wheel pool for witch
            // shots, the Co007 head pool otherwise.
            if (m_addInfo != null && m_addInfo.IsCol013_Witch)
            {
                GameFactory.Instance.DestroySpriteEffect(customHead, SpriteEffectType.Co013SkillWitchWheel);
            }
            else
            {
                GameFactory.Instance.DestroySpriteEffect(customHead, SpriteEffectType.Co007SkillHead);
            }
            customHead = null;
        }

        if (customBoot != null)
        {
            GameFactory.Instance.DestroySpriteEffect(customBoot, SpriteEffectType.Co007SkillMagicSquare);
            customBoot = null;
        }

        updateAction = null;
    }

    void delayWait()
    {
        updateAction = Update_Anim;
    }

    /// <summary>
    /// Extra per-volley options. colSubId selects the witch behaviour, and the emitter fills
    /// shotNum before Setup schedules sounds from it.
    /// </summary>
    public class AddInfo
    {
        public GameUtility.ColSubId colSubId;
        public bool IsCol013_Witch
        {
            get { return colSubId == GameUtility.ColSubId.Col013_Witch; }
        }
        public FieldRootController fieldRoot;

        public int shotNum;
    }

    void playShotWheelSE()
    {
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.WheelShot));
    }

    void playHitWheelSE()
    {
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.WheelHit));
    }
}

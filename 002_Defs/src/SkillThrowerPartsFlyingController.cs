/*
 * Flies one thrown sprite in a straight line from a start point to a target and reports arrival
 * through callbacks. Setup clamps the flight time, faces the sprite toward the target, sizes it by
 * flight time and schedules StartAnimation after a delay. StartAnimation chooses images from the
 * asset's sprite collection and sets updateAction, which Update runs every frame. ShootAnimation
 * moves the sprite and pulses the flash; on arrival it calls the action callback, then the finish
 * callback, and switches to the empty Finished step.
 */
using System;

using UnityEngine;

public class SkillThrowerPartsFlyingController : MonoBehaviour {

    /// <summary>
    /// The current per-frame step; it is null until StartAnimation sets it, and null again after
    /// ToDestroyFade ends.
    /// </summary>
    private Action updateAction;

    /// <summary>
    /// minSpeed, middleSpeed and maxSpeed are flight durations in seconds: Setup clamps to 0.08–0.6
    /// and gives the shortest flight the largest scale.
    /// </summary>
    [SerializeField]
    public static readonly float minSpeed = 0.08f;
    private static readonly float minScale = 0.35f;

    [SerializeField]
    public static readonly float middleSpeed = 0.18f;
    private static readonly float middleScale = 1.1f;

    [SerializeField]
    public static readonly float maxSpeed = 0.6f;
    private static readonly float maxScale = 2.5f;


    /// <summary>
    /// Length in seconds of the alpha fade in ToDestroyFade.
    /// </summary>
    private static readonly float HideAnimTime = 0.32f;
    private float fHideAnimTimeWork = HideAnimTime;
    
    public GameObject objParts;
    private tk2dCustomSprite sp;

    public GameObject objAura;
    private tk2dCustomSprite spAura;

    public GameObject objFlash;
    private tk2dCustomSprite spFlash;

    bool isAnimation;
    float animationTimer;
    float FlyingTime = 0.4f;
    
    /// <summary>
    /// Random pause of 0.4–0.5 s, counted by AfterGlow before the fade starts.
    /// </summary>
    float afterglowTime;
    float afterglowTimer;
    float rot;

    [SerializeField]
    private Vector3 emitPos = new Vector3();

    [SerializeField]
    private Vector3 targetPos = new Vector3();

    private static readonly float Z = -1000f;

    protected int type;

    /// <summary>
    /// Called on arrival, before finishCallback; the emitter passes its hit-effect callback here.
    /// </summary>
    protected Action actionCallback;

    protected Action finishCallback;
    
    protected int id;

    protected int aid;

    protected bool type_a;

    /// <summary>
    /// objParts, objAura and objFlash must be assigned, or GetComponent here throws.
    /// </summary>
    void Awake()
    {
        sp = objParts.GetComponent<tk2dCustomSprite>();
        spAura = objAura.GetComponent<tk2dCustomSprite>();
        spFlash = objFlash.GetComponent<tk2dCustomSprite>();

    }

    public void Setup(int assetId, int indexid, Vector2 _emitPos, Vector2 _targetPos, float delayTime, float animTime , Action action, Action finishedAction , bool typeA)
    {

        int angle =0;
        // animTime is a duration clamped to [0.08, 0.6]; e.g. 0.7 becomes 0.6.
        FlyingTime = animTime;
        if( FlyingTime < minSpeed ){ FlyingTime = minSpeed; }
        else if( FlyingTime > maxSpeed ){ FlyingTime = maxSpeed; }

        aid = assetId;
        id = indexid;

        // Both points get z = FlyingTime - maxSpeed: 0 for the slowest flight and -0.52 for the
        // fastest.
        emitPos = new Vector3(_emitPos.x, _emitPos.y, FlyingTime - maxSpeed);
        targetPos = new Vector3(_targetPos.x, _targetPos.y, FlyingTime - maxSpeed);
        type_a = typeA;

        // ターゲット方向へ向ける
        UnityUtility.Active(objParts);
        // Heading in degrees, truncated to int; e.g. a target down and to the left at equal
        // distances gives -135.
        angle = (int)(Mathf.Atan2(targetPos.y - emitPos.y, targetPos.x - emitPos.x) * Mathf.Rad2Deg);

        transform.localPosition = emitPos;
        transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
        afterglowTime = UnityEngine.Random.Range(0.4f, 0.5f);
        finishCallback = finishedAction;
        actionCallback = action;

        // t is 1 at minSpeed and 0 at maxSpeed. Only those exact ends get maxScale 2.5 and
        // minScale 0.35; any other value, such as middleSpeed at t ≈ 0.81, gets middleScale 1.1.
        float t = (maxSpeed - FlyingTime) / (maxSpeed - minSpeed);
        var sc = (Mathf.Approximately(1.0f, t)) ? maxScale : (Mathf.Approximately(0.0f, t)) ? minScale : middleScale;
        transform.localScale = new Vector3(sc, sc, sc);
        // Until StartAnimation runs, updateAction stays null on a fresh object and Update does
        // nothing.
        Invoke("StartAnimation", delayTime);
    }

    void StartAnimation()
    {
        isAnimation = true;
        animationTimer = 0f;
        updateAction = new Action(ShootAnimation);

        //補修
        if (sp == null)
        {
            sp = objParts.GetComponent<tk2dCustomSprite>();
        }

        //補修
        if (spAura == null)
        {
            spAura = objAura.GetComponent<tk2dCustomSprite>();
        }

        //補修
        if (spFlash == null)
        {
            spFlash = objFlash.GetComponent<tk2dCustomSprite>();
        }

        //表示初期化
        sp.color = new Color(1f, 1f, 1f, 1f);
        spAura.color = new Color(1f, 1f, 1f, 1f);
        spFlash.color = new Color(1f, 1f, 1f, 0f);

        // If the asset has no collection, the sprites keep their current images but the flight
        // still runs, because updateAction is already set.
        tk2dSpriteCollectionData scd = UnitFactory.Instance.GetUnitSkillObject<tk2dSpriteCollectionData>(aid);
        if (scd == null)
        {
            return;
        }

        if (type_a)
        {
            // Type A cycles five weapon images by id (id 7 uses image 3); type B below cycles
            // three (id 7 uses image 2).
            sp.SetSprite(scd, scd.GetSpriteIdByName(string.Format("co011_a_weapon0{0}a", ((id % 5) + 1))));
            spAura.SetSprite(scd, scd.GetSpriteIdByName("co011_a_weapon_light01"));
            spFlash.SetSprite(scd, scd.GetSpriteIdByName("co011_a_weapon_light02"));
        }
        else
        {
            sp.SetSprite(scd, scd.GetSpriteIdByName(string.Format("co011_b_weapon0{0}a", ((id % 3) + 1))));
            spAura.SetSprite(scd, scd.GetSpriteIdByName("co011_b_weapon_light01"));
            spFlash.SetSprite(scd, scd.GetSpriteIdByName("co011_b_weapon_light02"));
        }
    }

    void Update()
    {
        if (updateAction != null) { updateAction(); }
    }

    private void ShootAnimation()
    {
        if( !isAnimation ){ return; }
        
        animationTimer += Time.deltaTime;

        if (animationTimer < FlyingTime)
        {
            // The flash alpha is |sin(πt)|: 0 at launch, 1 halfway, and back to 0 on arrival.
            float t = animationTimer / FlyingTime;

            transform.localPosition = Vector3.Lerp(emitPos, targetPos, t);
            // 光エフェクト演出
            spFlash.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(Mathf.PI * t)));
        }
        else
        {
            // 爆発演出へ
            if (actionCallback != null)
            {
                // The arrival callback runs first so the hit effect spawns before finishCallback,
                // which may destroy this object.
                actionCallback();
            }

            //表示初期化
            sp.color = new Color(1f, 1f, 1f, 1f);
            spFlash.color = new Color(1f, 1f, 1f, 0f);

            transform.localPosition = targetPos;
            animationTimer = 0f;
            isAnimation = false;
            afterglowTimer = 0f;
            updateAction = new Action(Finished);
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
    }

    private void Finished()
    {
    }

    /// <summary>
    /// Waits afterglowTime seconds, then switches to ToDestroyFade and zeroes animationTimer so the
    /// fade counts from the start.
    /// </summary>
    private void AfterGlow()
    {
        afterglowTimer += Time.deltaTime;
        if(afterglowTimer >= afterglowTime)
        {
            updateAction = new Action(ToDestroyFade);
            animationTimer = 0f;
        }
    }

    /// <summary>
    /// Fades the main sprite's alpha linearly over 0.32 s (0.5 at 0.16 s), then calls
    /// finishCallback and clears updateAction so Update stops.
    /// </summary>
    private void ToDestroyFade()
    {
        animationTimer += Time.deltaTime;

        if(animationTimer < fHideAnimTimeWork)
        {
            float t = animationTimer / fHideAnimTimeWork;
        
            sp.color = new Color(1f, 1f, 1f, 1f - t);
        }
        else
        {
            if (finishCallback != null)
            {
                finishCallback();
            }

            updateAction = null;
        }
    }
}

/*
 * Builds a skill animation object from the unit factory and keeps it hidden until a delayed Play,
 * which then plays repeated thorn and spark sounds and returns the object to the factory after a
 * fixed time. CreateEffect must run first, since it sets the object, its AnimationController and
 * the asset id that Dispose needs. PlayAfterDelay starts a chain of Invoke calls made by method
 * name, so Play, PlaySeSpawn, PlaySeSpark and Dispose must keep their names.
 */
using UnityEngine;

public class SkillEffRockEmitter : MonoBehaviour
{
    public static float TIME_DELAY_SPAWNSE_FIRST = (0.0f);
    public static float TIME_DELAY_THORNSE = (0.15f);
    public static float TIME_DELAY_SPARKSE = (0.05f);
    public static float TIME_DELAY_BOOT_EFF = (0.0f);

    /// <summary>
    /// Evaluates to (0.15 + 0.05) * 10 = 2.0 seconds after Play, which is well after the last sound
    /// pair.
    /// </summary>
    public static float TIME_DELAY_DESTROY_SELF =   (SkillEffRockEmitter.TIME_DELAY_THORNSE + SkillEffRockEmitter.TIME_DELAY_SPARKSE) * 10.0f;

    public static int MaxSePlayNum = 4;

    [SerializeField]
    private GameObject objAnim;

    private AnimationController actl;

    [SerializeField]
    private GameObject objEff;

    private EffectController ectl;

    [SerializeField]
    private bool isFlip;

    private int seCount;
    private int aid;

    [SerializeField]
    private AudioClip seThorn;

    [SerializeField]
    private AudioClip seSpark;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public GameObject CreateEffect(int assetid, GameUtility.UnitStand userStand)
    {
        // Units on the enemy side get a mirrored animation.
        this.isFlip = UnityUtility.isEnemy(userStand);
        this.objAnim = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetid);
        this.aid = assetid;
        if (this.objAnim != null)
        {
            GameUtility.ChangeLayersRecursively(this.objAnim, "Game");
            this.actl = this.objAnim.GetComponent<AnimationController>();
            if (this.actl != null)
            {
                this.actl.Flip = this.isFlip;
            }
            // Stops and hides the new object so nothing shows until Play runs.
            this.Prepare();
        }
        return this.objAnim;
    }

    private void Prepare()
    {
        if ((this.objAnim != null) && (this.actl != null))
        {
            this.actl.Stop();
            UnityUtility.Deactive(this.objAnim);
        }
    }

    public void PlayAfterDelay(float delayTime)
    {
        this.Prepare();
        base.Invoke("Play", delayTime);
    }

    private void Play()
    {
        if ((this.objAnim != null) && (this.actl != null))
        {
            UnityUtility.Active(this.objAnim);
            this.actl.Play(null, null);
        }
        this.seCount = 0;
        base.Invoke("PlaySeSpawn", TIME_DELAY_SPAWNSE_FIRST);

        base.Invoke("Dispose", TIME_DELAY_DESTROY_SELF);
    }

    private void PlaySeSpawn()
    {
        // Each pass plays a thorn sound and queues a spark sound 0.05 s later.
        if (this.seCount != MaxSePlayNum)
        {
            if (this.seThorn != null)
            {
                SoundManager.Instance.PlayThorn(this.seThorn);
            }
            base.Invoke("PlaySeSpark", TIME_DELAY_SPARKSE);
        }

        // Trace: seCount goes 0, 1, 2, 3, and the increment to 4 stops the loop. That gives four
        // thorn and spark pairs, with thorns at 0, 0.15, 0.30 and 0.45 s.
        if (++this.seCount < MaxSePlayNum)
        {
            base.Invoke("PlaySeSpawn", TIME_DELAY_THORNSE);
        }
    }

    private void PlaySeSpark()
    {
        if (this.seSpark != null)
        {
            SoundManager.Instance.PlayThornSpark(this.seSpark);
        }
    }

    public void Dispose()
    {
        // The object is returned only when the asset id is positive. Clearing the field afterwards
        // makes a second Dispose do nothing.
        if ((this.objAnim != null) && (this.aid > 0))
        {
            this.objAnim.transform.parent = null;
            UnitFactory.Instance.DestroySkillObject(this.aid, this.objAnim);
            this.objAnim = null;
        }
    }
}

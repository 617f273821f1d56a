/*
 * Builds a new root object that holds a skill animation and a side-specific effect. The animation
 * starts at once, the effect is shown after 0.6845 s, and everything is torn down at 1.8 s. The
 * user's stand chooses between the left effect at x -344 and the right effect at x +344 with a
 * mirrored animation. The caller receives the root, and Dispose removes both children and then the
 * root.
 */
using UnityEngine;

public class SkillEffWaveEmitter : MonoBehaviour
{
    private const float TIME_DELAY_BOOT_EFF = 0.6845f;
    private const float TIME_DELAY_DESTROY_SELF = 1.8f;
    [SerializeField]
    private GameObject objAnim;
    private AnimationController actl;
    [SerializeField]
    private GameObject objEff;
    private EffectController ectl;
    [SerializeField]
    private bool isFlip;
    private GameObject root;

    public GameObject CreateEffect(int assetid, GameUtility.UnitStand userStand)
    {
        // A fresh root is made on each call, and the children are parented to it, so their local
        // positions are relative to this root.
        this.root = new GameObject("SkillWaveEffect");
        this.isFlip = UnityUtility.isEnemy(userStand);
        this.objAnim = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetid);
        if (this.objAnim != null)
        {
            GameUtility.ChangeLayersRecursively(this.objAnim, "Game");
            this.objAnim.transform.parent = this.root.transform;
            this.actl = this.objAnim.GetComponent<AnimationController>();
        }
        if (!this.isFlip)
        {
            this.objEff = GameFactory.Instance.CreateEffect(GameEffect.Co011SEff_L);
            if (this.objEff != null)
            {
                this.objEff.transform.parent = this.root.transform;
                this.objEff.transform.localPosition = new Vector3(-344f, 106f, -10f);
            }
        }
        else
        {
            this.objEff = GameFactory.Instance.CreateEffect(GameEffect.Co011SEff_R);
            if (this.actl != null)
            {
                this.actl.Flip = true;
            }
            if (this.objEff != null)
            {
                this.objEff.transform.parent = this.root.transform;
                this.objEff.transform.localPosition = new Vector3(344f, 106f, -10f);
            }
        }

        // The animation plays only if the effect was created. The effect is hidden at once and is
        // revealed later only if it carries an EffectController.
        if (this.objEff != null)
        {
            if ((this.objAnim != null) && (this.actl != null))
            {
                this.actl.Play(null, null);
            }
            UnityUtility.Deactive(this.objEff);
            this.ectl = this.objEff.GetComponent<EffectController>();
            if (this.ectl != null)
            {
                base.Invoke("BootEffect", TIME_DELAY_BOOT_EFF);
            }
        }

        // Teardown is scheduled even if neither child was created, so the root is still destroyed.
        base.Invoke("Dispose", TIME_DELAY_DESTROY_SELF);


        return this.root;
    }

    public void BootEffect()
    {
        if (this.objEff != null)
        {
            UnityUtility.Active(this.objEff);
        }
    }

    public void Dispose()
    {
        if (this.objEff != null)
        {
            // The effect goes back through GameFactory, while the animation and the root are
            // destroyed directly and their fields cleared.
            GameFactory.Instance.DestroyEffect(this.objEff);
        }
        if (this.objAnim != null)
        {
            Object.Destroy(this.objAnim);
            this.objAnim = null;
        }
        if (this.root != null)
        {
            Object.Destroy(this.root);
            this.root = null;
        }
    }
}

/*
 * Fills one message panel that explains an ability, a badge or an awaken power. Each Setup method
 * shows the panel and turns on only the icon object that mode uses. It puts the title and
 * explanation back at the positions cached in Awake, writes the texts, turns every active sprite
 * and label white and sets the elastic offset. Awake has to run before any Setup, because Setup
 * uses the cached components and positions.
 */
using UnityEngine;

public class MenuMsgWithIconController : MonoBehaviour
{
    [SerializeField]
    private GameObject titleObj;
    private UIShadowTextController titleLabel;

    [SerializeField]
    private GameObject lvObj;
    private UIShadowTextController lvLabel;

    [SerializeField]
    private GameObject explainObj;
    private UIShadowTextController explainLabel;
    /// <summary>
    /// Explanation height that fits without growing the panel. Only text taller than this moves the
    /// explanation and stretches the panel in SetupBadge.
    /// </summary>
    private static readonly float ExplainDefaultHeight = 74f;

    [SerializeField]
    private GameObject badgeSlotObj;
    private UnitBadgeSlotController badgeSlot;

    [SerializeField]
    private GameObject abilityIconObj;
    private tk2dSprite abilityIcon;

    private UIElasticController elasticCtr;
    private float titleOriginalPosX;
    private float explainOriginalPosY;

    public void SetupAbility(int abid,int categoryId)
    {
        UnityUtility.Active(this.gameObject);
        UnityUtility.Active(abilityIconObj);
        UnityUtility.Deactive(badgeSlotObj);
        UnityUtility.Deactive(lvObj);

        var model = MasterManager.Instance.GetAbilitiyData(abid);
        // Positions are reset on each setup because SetupBadge and SetupAwakenId move the title or
        // explanation, and the panel is reused.
        titleObj.transform.SetLocalPositionX(titleOriginalPosX);
        // IsUseColName picks between the model's two name fields for particular ability and
        // category pairs.
        titleLabel.Text = IsUseColName(abid,categoryId) ? model.cname : model.name ;
        explainObj.transform.SetLocalPositionY(explainOriginalPosY);
        explainLabel.Text = model.com;
        abilityIcon.SetSprite(SpriteNameHelper.GetAbility(abid));

        SetShowColor();
        // A zero offset undoes any stretch left by an earlier SetupBadge.
        elasticCtr.SetOffsetY(0f);
    }

    public void SetupBadge(int id, int lv,bool isAwaken)
    {
        UnityUtility.Active(this.gameObject);
        UnityUtility.Active(badgeSlotObj);
        UnityUtility.Active(lvObj);
        UnityUtility.Deactive(abilityIconObj);

        badgeSlot.Build(true, false, false, Defs.Badge.BadgeSlotType.Normal, false);
        badgeSlot.SetBadge(id, lv, true);

        titleObj.transform.SetLocalPositionX(titleOriginalPosX);
        var model = new BadgeModel(id, lv, false);
        titleLabel.Text = model.Name;
        explainLabel.Text = BadgeUtility.GetExplain(model, true, isAwaken ? BadgeExplainType.AwakenOnly : BadgeExplainType.Normal);

        // Extra height beyond the default, never negative. For a mesh 100 tall: offset 26, the
        // explanation moves down 13 from its cached Y, and the elastic offset becomes 26.
        float offsetY = Mathf.Max(explainLabel.GetMeshDimensions.y - ExplainDefaultHeight, 0f);
        explainObj.transform.SetLocalPositionY(explainOriginalPosY - offsetY / 2f);

        // A badge at max level shows the StringUtility.NUMBER_MAX text. Any other badge shows its
        // current and max level.
        lvLabel.Text = model.IsMaxLv ?
            string.Format("^00Lv.^03{0}", StringUtility.NUMBER_MAX) :
            string.Format("^00Lv.{0}/{1}", lv.NumString(), model.MaxLv.NumString());
        SetShowColor();
        elasticCtr.SetOffsetY(offsetY);
    }

    public void SetupAwakenId(AwakenPowerMasterModel awakenPowerModel)
    {
        UnityUtility.Active(this.gameObject);
        UnityUtility.Deactive(badgeSlotObj);
        UnityUtility.Deactive(lvObj);
        UnityUtility.Deactive(abilityIconObj);

        // With no icon shown in this mode, the title sits 20 units left of its cached X.
        titleObj.transform.SetLocalPositionX(titleOriginalPosX - 20f);
        titleLabel.Text = awakenPowerModel.name;
        explainObj.transform.SetLocalPositionY(explainOriginalPosY);
        explainLabel.Text = awakenPowerModel.description;

        SetShowColor();
        elasticCtr.SetOffsetY(0f); 
    }

    private void Awake()
    {
        titleLabel = titleObj.GetComponent<UIShadowTextController>();
        lvLabel = lvObj.GetComponent<UIShadowTextController>();
        explainLabel = explainObj.GetComponent<UIShadowTextController>();
        badgeSlot = badgeSlotObj.GetComponent<UnitBadgeSlotController>();
        abilityIcon = abilityIconObj.GetComponent<tk2dSprite>();
        // Taken from this object, not from a serialized child.
        elasticCtr = base.gameObject.GetComponent<UIElasticController>();

        titleOriginalPosX = titleObj.transform.localPosition.x;
        explainOriginalPosY = explainObj.transform.localPosition.y;
    }

    /// <summary>
    /// Returns true only for the listed pairs, and false for any other ability id. For example,
    /// ability 7 with category 10 gives true (cname), and ability 7 with category 5 gives false
    /// (name).
    /// </summary>
    private bool IsUseColName(int abid, int categoryId)
    {
        if (abid == 23 || abid == 24) { return categoryId == 5; }
        if (abid == 7) { return categoryId == 10; }
        if (abid == 50 || abid == 51) { return categoryId == 9; }
        if (abid == 52 || abid == 53 || abid == 54 || abid == 55) { return categoryId == 14; }
        if (abid == 56) { return categoryId == 14; }
        if (abid == 62 || abid == 64 || abid == 65) { return categoryId == 18; }
        if (abid == 100) { return categoryId == 10; }

        return false;
    }

    private void SetShowColor()
    {
        // Passing false skips inactive children, so only the icon this mode activated is whitened.
        // For that reason the Setup methods call this after switching objects on and off.
        var sprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>(false);
        foreach (var sprite in sprites)
        {
            sprite.color = Color.white;
        }

        var labels = base.gameObject.GetComponentsInChildren<UIShadowTextController>(false);
        foreach (var label in labels)
        {
            label.color = Color.white;
        }
    }
}

/*
 * One row of a guild member list. Setup turns a GvmMemberModel into a UnitModel for the unit
 * display, and fills the attribute sprite, name, rank and crown marker. Awake caches the
 * components and finds the crown by the child path "NameAndRank/crown", so that child must exist
 * and Awake must run before Setup. Disabled is stored as the mask object's active state, and Setup
 * always clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildUnitListItemController : MonoBehaviour
{
    [SerializeField]
    GameObject unitObj;
    UnitPropertyController unit;

    GameObject unitAnimObj;
    [SerializeField]
    GameObject unitAnimRoot;

    [SerializeField]
    GameObject attrObj;
    tk2dSprite attr;

    [SerializeField]
    GameObject nameLabelObj;
    UIShadowTextController nameLabel;

    [SerializeField]
    GameObject rankLabelObj;
    UIShadowTextController rankLabel;

    GameObject crownObj;

    [SerializeField]
    GameObject maskObj;

    GvmMemberModel model;
    public GvmMemberModel Model
    {
        get { return model; }
    }

    UnitModel unitModel;
    public UnitModel UnitModel
    {
        get { return unitModel; }
    }

    [SerializeField]
    TextLabel textLabel;

    [System.Serializable]
    class TextLabel
    {
        [SerializeField]
        public UIShadowTextController rankTitle;

        public void Setup()
        {
            UnityUtility.SetText(rankTitle, StringUtility.RANK);
        }
    }

    public bool Disabled
    {
        get { return maskObj.activeSelf; }
        set { maskObj.SetActive(value); }
    }

    /// <summary>
    /// Holds an animation object that other code assigns; this class never creates it.
    /// </summary>
    public GameObject UnitAnim
    {
        get { return unitAnimObj; }
        set { unitAnimObj = value; }
    }

    public void Setup(GvmMemberModel member)
    {
        model = member;

        // Up to two attributes are taken from lMonAttr; a null or shorter array gives 0 for each
        // missing one.
        int attr1 = (member.lMonAttr != null && member.lMonAttr.Length > 0) ? member.lMonAttr[0] : 0;
        int attr2 = (member.lMonAttr != null && member.lMonAttr.Length > 1) ? member.lMonAttr[1] : 0;
        // member.lMonBadges is copied into a new List, so it must not be null.
        unitModel = global::UnitModel.GetUnitModel(member.lMid, member.uid, member.lMonLv, member.lMonSlv, 0, attr1, attr2,
            new List<BadgeModel>(member.lMonBadges), member.lMonEquipBadges,
            BadgeUtility.GetExtSlotNum(member.lMid, member.lMonEquipBadges), null, false);
        unit.SetupWithDetailBadge(unitModel, false, false);

        CoreUnitModel.SetAttr(attr, model.attr);
        nameLabel.Text = model.name;
        rankLabel.Text = UnityUtility.NumString(model.lv);

        // The crown shows when GameUtility.IsCrownRank accepts the member's rank.
        crownObj.SetActive(GameUtility.IsCrownRank(Model.lv));

        textLabel.Setup();

        Disabled = false;
    }

    void Awake()
    {
        crownObj = transform.Find("NameAndRank/crown").gameObject;

        unit = unitObj.GetComponent<UnitPropertyController>();
        attr = attrObj.GetComponent<tk2dSprite>();
        nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
        rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
    }
}

/*
 * Fills one row of a guild list from a GuildListModel: a unit icon, name, level, master, member
 * count, creation date, policy text, and the stance and auto-join markers. Rows with withGuildBuff
 * set also show three buff values. Awake caches the label components from their objects, so Setup
 * must follow Awake. Each Setup also refills the fixed title labels through the nested TextLabel.
 */
using UnityEngine;

public class GuildListItemController : MonoBehaviour
{
    public GameObject unitObj;
    UnitCellController unit;

    public GameObject nameLabelObj;
    UIShadowTextController nameLabel;

    public GameObject levelLabelObj;
    UIShadowTextController levelLabel;

    public GameObject guildMasterLabelObj;
    UIShadowTextController guildMasterLabel;

    public GameObject guildMemberLabelObj;
    UIShadowTextController guildMemberLabel;

    public GameObject createdAtLabelObj;
    UIShadowTextController createdAtLabel;

    public GameObject policyLabelObj;
    UIShadowTextController policyLabel;

    public GameObject stanceSpriteObj;
    tk2dSprite stanceSprite;

    public GameObject autoJoinSpriteObj;

    public bool withGuildBuff;

    public GameObject hpLabelObj;
    UIShadowTextController hpLabel;

    public GameObject atkLabelObj;
    UIShadowTextController atkLabel;

    public GameObject critLabelObj;
    UIShadowTextController critLabel;

    GuildListModel model;
    public GuildListModel Model
    {
        get { return model; }
    }

    [SerializeField]
    TextLabel textLabel;

    /// <summary>
    /// Serialized group of fixed title labels whose texts come from StringUtility constants, not
    /// from the model.
    /// </summary>
    [System.Serializable]
    class TextLabel
    {
        [SerializeField]
        public UIShadowTextController levelTitle;

        [SerializeField]
        public UIShadowTextController guildMasterTitle;

        [SerializeField]
        public UIShadowTextController guildMemberTitle;

        [SerializeField]
        public UIShadowTextController createdAtTitle;

        [SerializeField]
        public UIShadowTextController atkTitle;

        [SerializeField]
        public UIShadowTextController critTitle;

        public void Setup()
        {
            UnityUtility.SetText(levelTitle, StringUtility.GUILD_LEVEL_UNIT);
            UnityUtility.SetText(guildMasterTitle, StringUtility.GUILD_MASTER_TITLE);
            UnityUtility.SetText(guildMemberTitle, StringUtility.GUILD_MEMBER_TITLE);
            UnityUtility.SetText(createdAtTitle, StringUtility.GUILD_CREATE_AT_TITLE);
            UnityUtility.SetText(atkTitle, StringUtility.Menu.Parts.GuildListItemWithBuff.ATK_TITLE);
            UnityUtility.SetText(critTitle, StringUtility.Menu.Parts.GuildListItemWithBuff.CRIT_TITLE);
        }
    }

    void Awake()
    {
        unit = unitObj.GetComponent<UnitCellController>();
        nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
        levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
        guildMasterLabel = guildMasterLabelObj.GetComponent<UIShadowTextController>();
        guildMemberLabel = guildMemberLabelObj.GetComponent<UIShadowTextController>();
        createdAtLabel = createdAtLabelObj.GetComponent<UIShadowTextController>();
        policyLabel = policyLabelObj.GetComponent<UIShadowTextController>();
        stanceSprite = stanceSpriteObj.GetComponent<tk2dSprite>();
        // The buff label objects are read only when withGuildBuff is set, so rows without buffs
        // may leave them unassigned; the flag must be set before Awake.
        if (withGuildBuff)
        {
            hpLabel = hpLabelObj.GetComponent<UIShadowTextController>();
            atkLabel = atkLabelObj.GetComponent<UIShadowTextController>();
            critLabel = critLabelObj.GetComponent<UIShadowTextController>();
        }
    }

    public void Setup(GuildListModel _model)
    {
        model = _model;

        // The unit is looked up in master data by model.uLMid and shown from that master entry.
        UnitMasterModel umodel = MasterManager.Instance.GetUnit(model.uLMid);
        unit.SetupMaster(umodel);

        nameLabel.Text = model.gName;
        levelLabel.Text = UnityUtility.NumString(model.gLv);
        guildMasterLabel.Text = model.uName;

        // Shown as current over max; for example, 12 and 30 give "12/30".
        guildMemberLabel.Text = string.Format("{0}/{1}", model.gCnt, model.gMaxCnt);
        long remain_msec = model.gCreatedAt;
        createdAtLabel.Text = GameUtility.ToDateString(remain_msec);

        policyLabel.Text = GameUtility.MakeGuildMessage(_model.gPolicy);

        // A gDismissSt of 0 hides the stance sprite; any other value is cast to
        // GameUtility.GuildStance to choose the sprite name.
        if (_model.gDismissSt == 0)
        {
            stanceSpriteObj.SetActive(false);
        }
        else
        {
            stanceSpriteObj.SetActive(true);
            stanceSprite.spriteId = stanceSprite.GetSpriteIdByName(SpriteNameHelper.GetGuildStance((GameUtility.GuildStance)_model.gDismissSt));
        }

        // The auto-join marker shows only when gAutoFlg is exactly 1.
        autoJoinSpriteObj.SetActive(_model.gAutoFlg == 1);

        if (withGuildBuff)
        {
            // Each buff array is read at index 4, so a non-null array needs at least five entries;
            // a null array shows the buff string for 0.
            if (model.hp != null)
            {
                hpLabel.Text = GameUtility.GetHpBuffString(model.hp[4]);           
            }
            else
            {
                hpLabel.Text = GameUtility.GetHpBuffString(0);           
            }

            if (model.atk != null)
            {
                atkLabel.Text = GameUtility.GetAtkBuffString(model.atk[4]);           
            }
            else
            {
                atkLabel.Text = GameUtility.GetAtkBuffString(0);
            }

            if (model.critical != null)
            {
                critLabel.Text = GameUtility.GetCritBuffString(model.critical[4]);           
            }
            else
            {
                critLabel.Text = GameUtility.GetCritBuffString(0);           
            }
        }

        textLabel.Setup();
    }
}

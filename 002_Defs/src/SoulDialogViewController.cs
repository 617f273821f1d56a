/*
 * Fills and shows a badge detail dialog. Show activates the dialog and passes the badge to Setup,
 * which builds the badge slot, writes the name, a level line and an explanation, and commits the
 * text mesh. UpdateUniqueSoulHeight reads the slot's badge id and the comment's line count, so it
 * only gives a current result after Setup. It then resizes the background sprite to fit.
 */
using UnityEngine;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;

public class SoulDialogViewController : MonoBehaviour
{

    public GameObject titleObj;
    private UIShadowTextController titleLabel;

    public GameObject lvObj;
    private UIShadowTextController lvLabel;

    public GameObject badgeSlotObj;
    private UnitBadgeSlotController badgeSlot;

    public GameObject commentObject;
    private tk2dTextMesh comment;

    [SerializeField]
    private tk2dSlicedSprite baseSprite;

    private readonly string TAG = "SoulDialogViewController";

    void Awake()
    {
        titleLabel = titleObj.GetComponent<UIShadowTextController>();
        lvLabel = lvObj.GetComponent<UIShadowTextController>();
        badgeSlot = badgeSlotObj.GetComponent<UnitBadgeSlotController>();
        comment = commentObject.GetComponent<tk2dTextMesh>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// ダイアログを開く
    /// </summary>
    /// <param name="badge"></param>
    public void Show(BadgeModel badge)
    {
        // Does nothing if the dialog is already open or no badge is given, so an open dialog keeps
        // its current contents.
        if ((gameObject.activeSelf == true) || (badge == null))
        {
            return;
        }

        UnityUtility.Active(gameObject);
        Setup(badge);
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void Hide()
    {
        UnityUtility.Deactive(gameObject);
    }

    /// <summary>
    /// コンテンツのセットアップ
    /// </summary>
    /// <param name="badge"></param>
    public void Setup(BadgeModel badge)
    {
        UnityUtility.Active(badgeSlotObj);
        UnityUtility.Active(lvObj);

        bool isSkillCount = false;

        badgeSlot.Build(
            true, false, isSkillCount,
            Defs.Badge.BadgeSlotType.Normal,
            false



        );

        badgeSlot.SetBadge(badge.id, badge.lv, true);

        titleLabel.Text = badge.Name;
        // A maxed badge shows the NUMBER_MAX text after the level prefix. Any other badge shows
        // its current level over its maximum.
        lvLabel.Text = (badge.IsMaxLv == true) ?
            string.Format("^00Lv.^03{0}", StringUtility.NUMBER_MAX) :
            string.Format("^00Lv.{0}/{1}",
                    UnityUtility.NumString(badge.lv), badge.MaxLv
            );
        // Only maxed badges with the StunGuardUp effect use the fixed string. Every other badge
        // shows its own Explain text.
        comment.text = (badge.IsMaxLv == true && badge.HasEffectType(UnitSoulHelper.SoulType.StunGuardUp)) ?
            StringUtility.Game.Explain.Soul.LVMAX_STUNGUARD : badge.Explain;
        comment.Commit();


    }

    public float UpdateUniqueSoulHeight()
    {
        float defaultHeight = 120f;
        if (baseSprite != null)
        {
            BadgeMasterModel badge = MasterManager.Instance.GetBadge(badgeSlot.Id);
            if (badge != null && badge.IsUnique == true)
            {
                int count = comment.lineCount;
                // Unique badges grow by 30 units per extra line: 3 lines give 150, 4 or more give
                // 180, and fewer keep 120.
                if (count == 3)
                {
                    defaultHeight = 150f;
                }
                else if (count >= 4)
                {
                    defaultHeight = 180f;
                }
            }

            // Only the height changes and the width is kept. Without baseSprite, the default 120
            // is still returned.
            baseSprite.dimensions = new Vector2(baseSprite.dimensions.x, defaultHeight); ;
        }
        return defaultHeight;
    }
}

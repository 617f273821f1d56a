/*
 * Shows one slate reward row: the title, the slate count needed, the reward name and amount, and
 * whether the reward can be received, has been received or is not yet reached. Awake caches the
 * label and icon components from the serialized objects, so it must run before Setup. Setup fills
 * the labels from the reward model and picks one of three display states. It also stores a
 * callback that RecievedCellLongMessage later calls with a unit id. Receive switches the row to
 * the received state without re-reading the model.
 */
using UnityEngine;
using System;

// <summary>
// スレートアイテムコントローラ.
// </summary>
public class SlateListItemController : MonoBehaviour {
    /// <summary>
    /// ボーナス名ラベルオブジェクト.
    /// </summary>
    public GameObject titleLabelObj;

    /// <summary>
    /// ボーナス名ラベル.
    /// </summary>
    private UIShadowTextController titleLabel;

    /// <summary>
    /// ボーナス数ラベルオブジェクト.
    /// </summary>
    public GameObject numLabelObj;

    /// <summary>
    /// ボーナス数ラベル.
    /// </summary>
    private UIShadowTextController numLabel;

    /// <summary>
    /// 報酬タイトルラベルオブジェクト.
    /// </summary>
    public GameObject rewardTitleObj;

    /// <summary>
    /// 報酬タイトルラベル.
    /// </summary>
    private UIShadowTextController rewardTitle;

    /// <summary>
    /// 報酬個数ラベルオブジェクト.
    /// </summary>
    public GameObject rewardNumObj;

    /// <summary>
    /// 報酬個数ラベル.
    /// </summary>
    private UIShadowTextController rewardNum;

    /// <summary>
    /// 報酬アイコンオブジェクト.
    /// </summary>
    public GameObject bonusItemObj;

    /// <summary>
    /// 報酬アイコン.
    /// </summary>
    private LoginBonusItemController bonusItem;

    /// <summary>
    /// ボタンオブジェクト.
    /// </summary>
    public GameObject buttonObj;

    /// <summary>
    /// 受け取り済み表示オブジェクト.
    /// </summary>
    public GameObject receivedObj;

    /// <summary>
    /// 受け取り済み表示アイコンオブジェクト.
    /// </summary>
    public GameObject receivedIconObj;

    /// <summary>
    /// 未達成表示オブジェクト.
    /// </summary>
    public GameObject notAchievedObj;

    /// <summary>
    /// スレート報酬モデル.
    /// </summary>
    private SlateRewardMasterModel model;

    /// <summary>
    /// /// ユニット詳細ダイアログを表示するアクション
    /// </summary>
    private System.Action<int> whenUnitDetail;

    /// <summary>
    /// Prefixタグ.
    /// </summary>
    private readonly string TAG = "SlateListItemController";

    /// <summary>
    /// スレート報酬モデル.
    /// </summary>
    public SlateRewardMasterModel slateRewardMasterModel
    {
        get { return model; }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
        // Each serialized object must carry the component fetched here, because Setup and the
        // unitMasterModel property use these cached references without null checks.
        this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
        this.numLabel   = this.numLabelObj.GetComponent<UIShadowTextController>();
        this.rewardTitle  = this.rewardTitleObj.GetComponent<UIShadowTextController>();
        this.rewardNum    = this.rewardNumObj.GetComponent<UIShadowTextController>();
        this.bonusItem  = this.bonusItemObj.GetComponent<LoginBonusItemController>();
    }

    /// <summary>
    /// 報酬となるユニットの検索
    /// </summary>
    public UnitMasterModel unitMasterModel
    {
        get
        {
            // Returns whatever unit the reward icon resolved during its own Setup, so the value is
            // only meaningful after Setup has run bonusItem.Setup.
            return (bonusItem == null) ? null : bonusItem.unitMasterModel;
        }
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    /// <param name="_model">モデル.</param>
    /// <param name="ownedSlate">所持スレート数.</param>
    /// <param name="receivedSlates">受け取り済みスレート一覧.</param>
    /// <param name="_whenUnitDetail">タップ時のアクション</param>
    public void Setup(SlateRewardMasterModel _model, int ownedSlate, int[] receivedSlates, Action<int> _whenUnitDetail)
    {
        // The model is kept so that slateRewardMasterModel can return it; the rest of Setup reads
        // from it through this field.
        model = _model;
        titleLabel.Text = StringUtility.SLATE_LIST_ITEM_TITLE;
        numLabel.Text = this.model.sCnt + StringUtility.SLATE_UNIT;

        // This must run before the unitMasterModel check below, because that property reads the
        // unit from bonusItem and so depends on the reward type set here.
        this.bonusItem.Setup(this.model.reType);
        // A unit reward shows the unit's name and no amount. Any other reward type gets its name
        // and amount text from GameUtility, keyed by the reward type cast to LoginBonusType.
        if (unitMasterModel != null)
        {
            rewardTitle.Text = unitMasterModel.name;
            rewardNum.Text = string.Empty;
        }
        else
        {
            rewardTitle.Text = GameUtility.GetLoginBonusItemName((GameUtility.LoginBonusType)this.model.reType);
            rewardNum.Text = GameUtility.GetLoginBonusItemNumber((GameUtility.LoginBonusType)this.model.reType, this.model.reCnt);
        }

        // The receivable check comes first, so a row that passes it shows the button even if the
        // received check would also pass. The received-icon object is on in both the receivable
        // and the received states and off only in the not-achieved state.
        if (GameUtility.SlateReceivable(model, ownedSlate, receivedSlates))
        {
            buttonObj.SetActive(true);
            receivedObj.SetActive(false);
            receivedIconObj.SetActive(true);
            notAchievedObj.SetActive(false);
        }
        else if (GameUtility.HasSlateBeenReceived(model, receivedSlates))
        {
            buttonObj.SetActive(false);
            receivedObj.SetActive(true);
            receivedIconObj.SetActive(true);
            notAchievedObj.SetActive(false);
        }
        else
        {
            buttonObj.SetActive(false);
            receivedObj.SetActive(false);
            receivedIconObj.SetActive(false);
            notAchievedObj.SetActive(true);
        }

        // The callback is stored last and is replaced on every Setup. RecievedCellLongMessage does
        // nothing until it is set.
        whenUnitDetail = _whenUnitDetail;
    }

    // <summary>
    /// 受け取り実行時の処理.
    /// </summary>
    public void Receive()
    {
        // Sets the same four objects to the same values as Setup's received branch, so the row
        // looks as if Setup had found the slate already received.
        buttonObj.SetActive(false);
        receivedObj.SetActive(true);
        receivedIconObj.SetActive(true);
        notAchievedObj.SetActive(false);
    }

    /// <summary>
    /// 受け取ったユニットのタップ
    /// </summary>
    /// <param name="obj">Object.</param>
    private void RecievedCellLongMessage(GameObject obj)
    {
        // Each guard returns quietly: an object without a UnitCellController, a cell with no unit,
        // or a row whose Setup passed no callback. Only when all three are present is the unit's
        // id passed on.
        var c = obj.GetComponent<UnitCellController>();
        if (c == null)
        {
            return;
        }

        if (c.unitMasterModel == null)
        {
            return;
        }

        if (whenUnitDetail == null)
        {
            return;
        }

        whenUnitDetail(c.unitMasterModel.id);
    }
}

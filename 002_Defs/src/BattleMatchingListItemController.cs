using UnityEngine;


/// <summary>
/// Battle matching list item controller.
/// </summary>
public class BattleMatchingListItemController : MonoBehaviour
{
	/// <summary>
	/// User unit object.
	/// </summary>
	public GameObject unitObj;
	private UnitCellController unit;

	/// <summary>
	/// Unit attribute sprite object.
	/// </summary>
	public GameObject attrSpriteObj;
	private tk2dSprite attrSprite;

	/// <summary>
	/// Name label object.
	/// </summary>
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;

	/// <summary>
	/// Rank title object.
	/// </summary>
	public GameObject rankTitleObj;

	/// <summary>
	/// Rank label object.
	/// </summary>
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;

	/// <summary>
	/// Reward bp title object.
	/// </summary>
	public GameObject rewardBpTitleObj;
	/// <summary>
	/// Reward bp label object.
	/// </summary>
	public GameObject rewardBpLabelObj;
	private UIShadowTextController rewardBpLabel;

	/// <summary>
	/// Reward gp title object.
	/// </summary>
	public GameObject rewardGpTitleObj;
	/// <summary>
	/// Reward gp label object.
	/// </summary>
	public GameObject rewardGpLabelObj;
	private UIShadowTextController rewardGpLabel;

	/// <summary>
	/// Battle user model.
	/// </summary>
	private BattleUserModel model;
	/// <summary>
	/// Reading this before Setup has run dereferences a null model.
	/// </summary>
	public int Id {
		get { return model.id; }
	}
	public BattleUserModel Model {
		get { return model; }
	}
	/// <summary>
	/// Reward values as displayed: doubled by the fever multiplier while BP fever is on, else the
	/// raw model values.
	/// </summary>
	public int Bp {
		get {
			if (GameManager.Instance.IsBpFever) {
				return model.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return model.bPoint;
		}
	}
	public int Point {
		get {
			if (GameManager.Instance.IsBpFever) {
				return model.point * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return model.point;
		}
	}

	#region MonoBehaviour

	/// <summary>
	/// Every serialized object must be assigned in the prefab; a missing one throws here.
	/// </summary>
	void Awake() {
		unit = unitObj.GetComponent<UnitCellController>();
		attrSprite = attrSpriteObj.GetComponent<tk2dSprite>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		rewardBpLabel = rewardBpLabelObj.GetComponent<UIShadowTextController>();
		rewardGpLabel = rewardGpLabelObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// Labels are rewritten every frame so they switch colour and value as soon as BP fever starts
	/// or ends without a new Setup call. Until Setup assigns the model this dereferences null.
	/// </summary>
	void Update() {
		UpdatePointLabel();
	}

	#endregion
	#region Public

	/// <summary>
	/// The unit cell shows the leader's master data at level 1 only.
	/// </summary>
	public void Setup(BattleUserModel _model) {
		model = _model;
		UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(model.lMid);
		unit.SetupMaster(unitMaster, 1);
		CoreUnitModel.SetAttr(attrSprite, model.attr);
		nameLabel.Text = model.name;
		rankLabel.Text = model.lv.ToString();
		UpdatePointLabel();
	}

	/// <summary>
	/// Updates the point label.
	/// テキストを更新する.
	/// </summary>
	private void UpdatePointLabel() {
		// The caret codes select the label colour. Fever uses one shared code for both labels,
		// while the normal state uses separate codes for BP and points. Example: bPoint 30 with a
		// multiplier of 2 shows 60.
		if (GameManager.Instance.IsBpFever) {
			rewardBpLabel.Text = "^02" + (model.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE) + StringUtility.BP_UNIT;
			rewardGpLabel.Text = "^02" + (model.point * GameUtility.BP_FEVER_BONUS_MULTIPLE) + StringUtility.POINT_UNIT;
		}
		else {
			rewardBpLabel.Text = "^00" + model.bPoint + StringUtility.BP_UNIT;
			rewardGpLabel.Text = "^01" + model.point + StringUtility.POINT_UNIT;
		}
	}

	#endregion
}

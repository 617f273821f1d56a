using UnityEngine;
using System;

/// <summary>
/// Guild member item controller.
/// </summary>
public class GuildMemberItemController : MonoBehaviour
{
	/// <summary>
	/// Unit object.
	/// </summary>
	public GameObject unitObj;
	private UnitCellController unit;

	/// <summary>
	/// Attr object.
	/// </summary>
	public GameObject attrObj;
	private tk2dSprite attr;

	/// <summary>
	/// Name label object.
	/// </summary>
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;

	/// <summary>
	/// Rank label object.
	/// </summary>
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;

	/// <summary>
	/// Total bp title object.
	/// </summary>
	public GameObject totalBpTitleObj;
	private UIShadowTextController totalBpTitle;
	
	/// <summary>
	/// Total bp label object.
	/// </summary>
	public GameObject totalBpLabelObj;
	private UIShadowTextController totalBpLabel;
	
	/// <summary>
	/// Today bp label object.
	/// </summary>
	public GameObject todayBpLabelObj;
	private UIShadowTextController todayBpLabel;
	
	/// <summary>
	/// Accessed at label object.
	/// </summary>
	public GameObject accessedAtLabelObj;
	private tk2dTextMesh accessedAtLabel;

	/// <summary>
	/// Master mark object.
	/// </summary>
	public GameObject masterMarkObj;

	/// <summary>
	/// Mask object.
	/// </summary>
	public GameObject maskObj;
	
	/// <summary>
	/// Checked event.
	/// </summary>
	public Action<bool> checkedEvent;

	/// <summary>
	/// Guild member model.
	/// </summary>
	private GuildMemberModel model;
	/// <summary>
	/// Only the Setup method that was last called fills its own model; the other two keep any
	/// earlier value.
	/// </summary>
	public GuildMemberModel Model {
		get { return model; }
	}

	/// <summary>
	/// Guild simple member model.
	/// </summary>
	private GuildSimpleMemberListModel simpleModel;
	public GuildSimpleMemberListModel SimpleModel {
		get { return simpleModel; }
	}

	/// <summary>
	/// Guild request member model.
	/// </summary>
	private GuildRequestMemberModel requestModel;
	public GuildRequestMemberModel RequestModel {
		get { return requestModel; }
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="GuildMemberItemController"/> master mark.
	/// </summary>
	/// <value><c>true</c> if master mark; otherwise, <c>false</c>.</value>
	public bool MasterMark {
		get { return masterMarkObj.activeSelf; }
		set { masterMarkObj.SetActive(value); }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="GuildMemberItemController"/> is disabled.
	/// グレーアウトしてタッチできないようにするやつ.
	/// </summary>
	/// <value><c>true</c> if disabled; otherwise, <c>false</c>.</value>
	public bool Disabled {
		get {
			if (maskObj == null) {
				return false;
			}
			return maskObj.activeSelf;
		}
		set {
			if (maskObj == null) {
				return;
			}
			maskObj.SetActive(value);
		}
	}

	#region MonoBehaviour

	/// <summary>
	/// The accessed-at label is optional, and the other objects are required.
	/// </summary>
	void Awake() {
		unit = unitObj.GetComponent<UnitCellController>();
		attr = attrObj.GetComponent<tk2dSprite>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		totalBpTitle = totalBpTitleObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();
		if (accessedAtLabelObj != null) {
			accessedAtLabel = accessedAtLabelObj.GetComponent<tk2dTextMesh>();
		}
	}

	#endregion
	#region Public
	
	/// <summary>
	/// Setup with the specified member.
	/// </summary>
	/// <param name="member">Member.</param>
	public void Setup(GuildMemberModel member) {
		model = member;
		unit.SetupMaster(MasterManager.Instance.GetUnit(model.lMid), 1);
		CoreUnitModel.SetAttr(attr, member.attr);
		nameLabel.Text = model.name;
		rankLabel.Text = model.lv.ToString();
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		totalBpLabel.Text = model.rgeBPoint.ToString();
		todayBpLabel.Text = model.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(model.accessedAt);
			accessedAtLabel.Commit();
		}
		if (masterMarkObj != null) {
			MasterMark = model.IsMaster;
		}
		// Rows are reused, so a grey-out left over from earlier use is cleared.
		Disabled = false;
	}

	/// <summary>
	/// 簡易版の生成.
	/// </summary>
	/// <param name="member">Member.</param>
	public void SetupSimple(GuildSimpleMemberListModel member) {
		simpleModel = member;
		unit.SetupMaster(MasterManager.Instance.GetUnit(simpleModel.lMid), 1);
		CoreUnitModel.SetAttr(attr, simpleModel.attr);
		nameLabel.Text = simpleModel.name;
		rankLabel.Text = simpleModel.lv.ToString();
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		totalBpLabel.Text = simpleModel.rgeBPoint.ToString();
		todayBpLabel.Text = simpleModel.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(simpleModel.accessedAt);
			accessedAtLabel.Commit();
		}
		if (masterMarkObj != null) {
			MasterMark = false;
		}
		Disabled = false;
	}

	/// <summary>
	/// Setups the request member.
	/// 参加申請者用.
	/// </summary>
	/// <param name="member">Member.</param>
	public void SetupRequestMember(GuildRequestMemberModel member) {
		requestModel = member;
		unit.SetupMaster(MasterManager.Instance.GetUnit(requestModel.lMid), 1);
		CoreUnitModel.SetAttr(attr, requestModel.attr);
		nameLabel.Text = requestModel.name;
		rankLabel.Text = requestModel.lv.ToString();
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		totalBpLabel.Text = requestModel.rgeBPoint.ToString();
		todayBpLabel.Text = requestModel.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(requestModel.accessedAt);
			accessedAtLabel.Commit();
		}
		if (masterMarkObj != null) {
			MasterMark = false;
		}
		Disabled = false;
	}

	#endregion
}

/*
 * Shows a dialog for one login bonus reward with a title, an explanation and button text. Awake
 * caches components from the assigned objects. Setup writes the three strings and passes the item
 * type and count to the item controller, which chooses the icon and shows the count.
 */
using UnityEngine;

public class LoginBonusRewardDialogController : UIDialogViewController
{
	public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;
	public GameObject submitLabelObject;
	private tk2dTextMesh submitLabel;
	public GameObject rewardObject;
	private LoginBonusItemController rewardItem;

	void Awake()
	{
		this.titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		this.explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		this.submitLabel = submitLabelObject.GetComponent<tk2dTextMesh>();
		this.rewardItem = rewardObject.GetComponent<LoginBonusItemController>();
	}

	protected override void Start()
	{
		base.Start();
	}

	// セットアップ
	public void Setup(int itemType, int itemCount, string title, string explain, string button)
	{
		SetTitleText(title);
		SetExplainText(explain);
		SetButtonText(button);
		// The item controller's two-argument Setup needs its number object, because it writes the
		// count label directly.
		this.rewardItem.Setup(itemType, itemCount);
	}

	// タイトルテキストの設定
	private void SetTitleText(string title)
	{
		// The title goes through the shadow text controller's Text property, while the other
		// labels are committed directly.
		this.titleLabel.Text = title;
	}

	// 説明テキストの設定
	private void SetExplainText(string explain)
	{
		this.explainLabel.text = explain;
		this.explainLabel.Commit();
	}

	// 決定ボタンテキストの設定
	private void SetButtonText(string button)
	{
		this.submitLabel.text = button;
		this.submitLabel.Commit();
	}
}

/*
 * Confirms spending gacha points before a draw. Setup works out how many pulls the points allow
 * and fills the cost and balance labels. It then either offers both pull buttons or, when even one
 * pull is unaffordable, leaves a single centred back button. Awake must run before Setup, since
 * Setup writes through the label and button components that Awake fetches. A press only queues
 * work: ReceivedMessage attaches a HidEvent handler that passes the pull count to the Setup
 * callback, then lets the base dialog handle the press.
 */
using System;

using UnityEngine;

/// <summary>
/// Confirmation dialog for a points-paid draw. Button 0 goes back, button 1 pulls gachaCount times
/// and button 2 pulls once.
/// </summary>
public class GachaDialogController : UIDialogViewController {
	public GameObject titleLabelObj;
	UIShadowTextController titleLabel;
	public GameObject explainLabelObj;
	tk2dTextMesh explainLabel;
	public GameObject explainLabel2Obj;
	tk2dTextMesh explainLabel2;
	public GameObject infoTitle1Obj;
	UIShadowTextController infoTitle1;
	public GameObject infoTitle2Obj;
	UIShadowTextController infoTitle2;
	public GameObject infoTitle3Obj;
	UIShadowTextController infoTitle3;
	public GameObject infoLabel1Obj;
	UIShadowTextController infoLabel1;
	public GameObject infoLabel2Obj;
	UIShadowTextController infoLabel2;
	public GameObject infoLabel3Obj;
	UIShadowTextController infoLabel3;
	public GameObject[] buttonObjs;
	CommonDialogButtonController[] buttons;

	/// <summary>
	/// Set by Setup; it receives the number of pulls to perform, which is either gachaCount or 1.
	/// </summary>
	Action<int> whenGacha;
	int gachaCount;

	protected virtual void Awake() {
		buttons = new CommonDialogButtonController[buttonObjs.Length];
		for (int i = 0; i < buttonObjs.Length; ++i) {
			buttons[i] = buttonObjs[i].GetComponent<CommonDialogButtonController>();
		}
		titleLabel    = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel  = explainLabelObj.GetComponent<tk2dTextMesh>();
		explainLabel2  = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		infoTitle1    = infoTitle1Obj.GetComponent<UIShadowTextController>();
		infoTitle2    = infoTitle2Obj.GetComponent<UIShadowTextController>();
		infoTitle3    = infoTitle3Obj.GetComponent<UIShadowTextController>();
		infoLabel1    = infoLabel1Obj.GetComponent<UIShadowTextController>();
		infoLabel2    = infoLabel2Obj.GetComponent<UIShadowTextController>();
		infoLabel3    = infoLabel3Obj.GetComponent<UIShadowTextController>();
	}

	protected override void Start() {
		base.Start();
	}

	public void Setup(int gp, int gachaCost, Action<int> _whenGacha) {
		whenGacha = _whenGacha;
		// Affordable pulls are clamped to 1..10. For example, gp 350 at cost 100 gives 3, gp 2500
		// gives 10, and gp 50 gives 0, which is raised to 1 so the labels never show a batch of
		// zero.
		gachaCount = Math.Max(Math.Min(gp / gachaCost, 10), 1);

		SetTitleText(StringUtility.DIALOG_GACHA_TITLE);
		SetExplainText(StringUtility.DIALOG_GACHA_EXPLAIN);
		infoTitle1.Text = StringUtility.DIALOG_GACHA_ONCE;
		infoLabel1.Text = gachaCost + StringUtility.POINT_UNIT;
		infoTitle2.Text = gachaCount.ToString() + StringUtility.CONTINUOUS;
		infoLabel2.Text = (gachaCount * gachaCost).ToString() + StringUtility.POINT_UNIT;
		infoTitle3.Text = StringUtility.DIALOG_GACHA_OWNED_GP;
		// The balance shown is read from the current user's Point, not from the gp argument.
		infoLabel3.Text = UserManager.Instance.User.Point.ToString() + StringUtility.POINT_UNIT;

		// When one pull is unaffordable, only the back button remains, and it is moved to x = 0 so
		// it sits centred.
		if (gp < gachaCost) {
			SetExplain2Text(StringUtility.DIALOG_LACK_OF_GACHA_POINT);
			var pos = buttonObjs[0].transform.localPosition;
			pos.x = 0.0f;
			buttonObjs[0].transform.localPosition = pos;
			buttons[0].SetLabel(StringUtility.BACK);
			buttonObjs[1].SetActive(false);
			buttonObjs[2].SetActive(false);
		}
		else {
			SetExplain2Text(StringUtility.ARE_YOU_SURE);
			buttons[0].SetLabel(StringUtility.BACK);
			// Button 1 (RIGHT) pulls gachaCount times, button 2 (MIDDLE) once.
			buttons[1].SetLabel(gachaCount.ToString() + StringUtility.CONTINUOUS);
			buttons[2].SetLabel(StringUtility.GACHA_SUBMIT);
		}
	}

	private void SetTitleText(string title) {
		titleLabel.Text = title;
	}

	private void SetExplainText(string explain) {
		explainLabel.text = explain;
		explainLabel.Commit();
	}

	private void SetExplain2Text(string explain) {
		explainLabel2.text = explain;
		explainLabel2.Commit();
	}

	public override void ReceivedMessage(int index) {
		if(index == (int)CommonDialogButtonController.Index.RIGHT) {
			// The callback is attached to HidEvent before base.ReceivedMessage runs, so the pull
			// starts from HidEvent rather than at the moment of the press.
			HidEvent += delegate {
				// ガチャ確定
				if (whenGacha != null) {
					whenGacha(gachaCount);
				}
			};
		}
		else if (index == (int)CommonDialogButtonController.Index.MIDDLE) {
			HidEvent += delegate {
				if (whenGacha != null) {
					whenGacha(1);
				}
			};
		}
		base.ReceivedMessage(index);
	}
}

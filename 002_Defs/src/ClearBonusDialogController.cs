/*
 * Shows a single reward after a clear. Awake caches the label and item components. Setup fills in
 * the reward item and its message, and SetToBox either shows the box message and grows the window
 * or hides it. Start labels the box text and plays the opening sound. Setup relies on the
 * components cached in Awake.
 */
using System;
using UnityEngine;


public class ClearBonusDialogController : UIDialogViewController
{
	private const string TAG = "ClearBonusDialogController";

	/// <summary>ドロップアイテムのラベル </summary>
	public GameObject currentLabelObj;
	tk2dTextMesh currentLabel;

	/// <summary>ドロップアイテム </summary>
	public GameObject currentItemObj;
	RewardItemController currentItem;

	/// <summary>背景 </summary>
	public GameObject baseObj;
	public GameObject baseLineObj;

	public GameObject topObj;
	public GameObject bottomObj;

	public GameObject boxMessage;

	public AudioClip seOpen;

	[SerializeField]
	TextLabel textLabel = null;


	[Serializable]
	class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh	boxLabel;

		public void Setup()
		{
			UnityUtility.SetText(boxLabel, StringUtility.Dialogs.ClearBonusDialog.BOX_LABEL);
		}
	}


	/// <summary>
	/// The background and base line grow by 30, the top group moves up 15 and the bottom group
	/// moves down 15.
	/// </summary>
	float toBoxOffset = 30f;

	void Awake () {
		currentLabel = currentLabelObj.GetComponent<tk2dTextMesh>();
		currentItem = currentItemObj.GetComponent<RewardItemController>();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start ();
		this.textLabel.Setup();
		SoundManager.Instance.PlayOneShot(seOpen);
	}

	/// <summary>
	/// Rebuilds equipBadges when it is missing or shorter than badges. Example: 3 badges with a
	/// 2-element equipBadges array triggers a rebuild. Units with no badges are left alone.
	/// </summary>
	private void FixUnitEquipBadges(RewardModel rModel)
	{
		if(rModel != null && rModel.unit != null)
		{
			AddUnitModel unit = rModel.unit;
			if(unit.badges != null && unit.badges.Count > 0)
			{
				if(unit.equipBadges == null || unit.equipBadges.Length < unit.badges.Count)
				{
					unit.equipBadges = BadgeUtility.CreateEquipBadges(unit.badges);
				}
			}
		}
	}

	/// <summary>初期化 </summary>
	public void Setup(RewardModel rModel,bool toBox)
	{
		// ドロップアイテムの設定
		if (this.currentItem != null) {
			// Runs before currentItem.Setup so the item reads the filled equipBadges.
			FixUnitEquipBadges(rModel);
			this.currentItem.Setup( rModel );
		}

		// ドロップアイテムのラベルに文字を設定
		currentLabel.text = StringUtility.GetRewardGetMessage(rModel.type,rModel.cnt);
		currentLabel.Commit();

		SetToBox(toBox);
	}

	/// <summary>
	/// Takes a reward type and count directly, with no unit model, so there is no badge fix.
	/// </summary>
	public void Setup(GameUtility.RewardType type,int cnt,bool toBox)
	{
		// ドロップアイテムの設定
		if (this.currentItem != null) {
			this.currentItem.Setup( (int)type, cnt);
		}

		// ドロップアイテムのラベルに文字を設定
		currentLabel.text = StringUtility.GetRewardGetMessage(type,cnt);
		currentLabel.Commit();

		SetToBox(toBox);
	}

	/// <summary>
	/// The growth is cumulative: each call with true adds toBoxOffset again.
	/// </summary>
	private void SetToBox(bool toBox)
	{
		// レアだった場合表示を少し広げる。
		if(toBox)
		{
			tk2dSlicedSprite spriteBase = baseObj.GetComponent<tk2dSlicedSprite>();
			spriteBase.dimensions += new Vector2(0f, toBoxOffset);
			
			tk2dSlicedSprite spriteBaseLine = baseLineObj.GetComponent<tk2dSlicedSprite>();
			spriteBaseLine.dimensions += new Vector2(0f, toBoxOffset);

			topObj.transform.localPosition += new Vector3(0f, toBoxOffset/2, 0f);
			bottomObj.transform.localPosition += new Vector3(0f, -1 * toBoxOffset/2, 0f);
			
			UnityUtility.Active(boxMessage);
			
		}else
		{
			UnityUtility.Deactive(boxMessage);
		}
	}

}

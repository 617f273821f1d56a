/*
 * Shows the give-up confirmation sub-view: it slides in on Show and slides out on Hide, then hands
 * the chosen index once to the menu's handler. The comment text depends on whether the game is a
 * battle.
 */
using System;
using UnityEngine;

public class GiveUpViewController : GameMenuView
{
	public GameObject itemViewPrefab;
	public GameObject itemViewRoot;

	private UISlideAnimController slideAnim;
	private GameMenuViewController.GameMenuViewHandler hideCallBack;

	[SerializeField]
	private TextLabel textLabel;

	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh title;
		public tk2dTextMesh commentNormal;
        public tk2dTextMesh commenBattle;
        public tk2dTextMesh commentConfirm;
		public tk2dTextMesh buttonYes;
		public tk2dTextMesh buttonNo;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Game.Menu.GiveUpView.TITLE);
            // Only one of the two comment labels receives text, chosen by IsBattle.
            if (GamePlayManager.IsBattle)
			    UnityUtility.SetText(commenBattle, StringUtility.Game.Menu.BattleGiveUpView.COMMENT);
            else
			    UnityUtility.SetText(commentNormal, StringUtility.Game.Menu.GiveUpView.COMMENT);
			UnityUtility.SetText(commentConfirm, StringUtility.Game.Menu.GiveUpView.CONFIRM);
			UnityUtility.SetText(buttonYes, StringUtility.YES);
			UnityUtility.SetText(buttonNo, StringUtility.NO);
		}
	}

	void Awake()
	{
		if(itemViewPrefab != null)
		{
			var obj = UnityEngine.Object.Instantiate(itemViewPrefab);
			obj.transform.parent = itemViewRoot.transform;
			obj.transform.localPosition = UnityEngine.Vector3.zero;
		}
	}

	// Use this for initialization
	void Start () 
	{
		textLabel.Setup();
		// slideAnim is assigned only here, so Show and Hide depend on Start having run.
		this.slideAnim = this.gameObject.GetComponent<UISlideAnimController>();
		this.slideAnim.Hide(false, null);
	}

	public override void Show(GameMenuViewController.GameMenuViewHandler m)
	{
		if(slideAnim.Playing || showing)
		{
			return;
		}

		hideCallBack = m;

		// showing becomes true only when the slide-in ends, so Hide is refused until then.
		slideAnim.Show(true, () => 
			{
				showing = true;
			});
	}

	private void ReceiveMessage(int index)
	{
		Hide(index);
	}

	public override void Hide(int index)
	{
		if(slideAnim.Playing || !showing)
		{
			return;
		}

		// The handler is cleared after one call, so it cannot fire the menu's callback twice.
		slideAnim.Hide(true, () => 
			{
				showing = false;
				if(hideCallBack != null)
				{
					hideCallBack(index);
					hideCallBack = null;
				}
			});
	}
}

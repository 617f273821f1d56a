/*
 * Slide-in options panel that follows the same show and hide pattern as the other game menu views.
 * Awake finds the OptionController in its children, and Start sets every label and hides the panel
 * with no animation. Hide saves the options before starting the hide animation, and calls the
 * callback stored by Show when that animation ends.
 */
using UnityEngine;
using System;

public class GameMenuOptionViewController : GameMenuView {

	OptionController option;
	UISlideAnimController slideAnim;
	GameMenuViewController.GameMenuViewHandler hideCallBack;

	[SerializeField]
	private TextLabel				textLabel			= null;

	#region Awake

	protected void Awake() {

		// Awake runs before Start and any Show, so option is set before Hide can call Save; it
		// stays null if no OptionController is found.
		this.option = this.gameObject.GetComponentInChildren<OptionController>();
	}

	#endregion

	#region Start

	protected void Start() {

		// ラベル周辺のセットアップ
		textLabel.Setup();

		this.slideAnim = this.gameObject.GetComponent<UISlideAnimController>();

		// Starts hidden with no animation, so showing is false until Show finishes.
		this.slideAnim.Hide(false, null);

	}

	#endregion

	public override void Show(GameMenuViewController.GameMenuViewHandler m) {

		if (this.slideAnim.Playing || this.showing) {
			return;
		}

		this.hideCallBack = m;

		this.slideAnim.Show(
			true,
			() => {
				this.showing = true;
			}
		);
	}

    void ReceiveMessage(int index) {
        this.Hide(index);
    }

	public override void Hide(int index) {

		if (this.slideAnim.Playing || !this.showing) {
			return;
		}

		// Saves only when a hide really starts, not when the call is ignored, and before the
		// animation, so the callback sees saved options.
		option.Save();

		this.slideAnim.Hide(
			true,
			() => {
				this.showing = false;
				// Called with the index passed to Hide and cleared afterwards, so it fires once
				// for each Show.
				if (hideCallBack != null) {
					this.hideCallBack(index);
					this.hideCallBack = null;
				}
			}
	   );
	}

	#region テキスト

	/// <summary>
	/// Serialized so its labels can be set in the Inspector; Setup writes a caption into each one,
	/// including the back button.
	/// </summary>
	[Serializable]
	private class TextLabel {

		public tk2dTextMesh				title		= null;

		public UIShadowTextController	sound		= null;
		public UIShadowTextController	se			= null;
		public UIShadowTextController	type		= null;
		public UIShadowTextController	ability		= null;
		public UIShadowTextController	flash		= null;
		public UIShadowTextController	comboSkip	= null;
		public UIShadowTextController	simpleEffect= null;
		public UIShadowTextController	cutIn		= null;
		public UIShadowTextController	arrowAlpha	= null;
		public tk2dTextMesh				buttonYes	= null;

		// 中止確認禁止
public UIShadowTextController	btlSpeed	= null;
public tk2dTextMesh 			autoPlay	= null;

		// 自動スキル
		public UIShadowTextController	autoSkill	= null;

		// ボス戦ストップ
		public UIShadowTextController	bossStop	= null;
		public UIShadowTextController	hpPercent	= null;

		// 覚醒スキップ
		public UIShadowTextController	awakenSkip	= null;

		public void Setup() {

			UnityUtility.SetText(this.title,		StringUtility.Game.Menu.OptionView.TITLE);
			UnityUtility.SetText(this.sound,		StringUtility.Game.Menu.OptionView.SOUND);
			UnityUtility.SetText(this.se,			StringUtility.Game.Menu.OptionView.SE);
			UnityUtility.SetText(this.type,			StringUtility.Game.Menu.OptionView.TYPE);
			UnityUtility.SetText(this.ability,		StringUtility.Game.Menu.OptionView.ABILITY);
			UnityUtility.SetText(this.flash,		StringUtility.Game.Menu.OptionView.FLASH);
			UnityUtility.SetText(this.comboSkip,	StringUtility.Game.Menu.OptionView.COMBO_SKIP);
			UnityUtility.SetText(this.cutIn,		StringUtility.Game.Menu.OptionView.CUTIN);
			UnityUtility.SetText(this.arrowAlpha,	StringUtility.Game.Menu.OptionView.ARROW);
			UnityUtility.SetText(this.simpleEffect,	StringUtility.Game.Menu.OptionView.SIMPLE_EFFECT);
			UnityUtility.SetText(this.buttonYes,	StringUtility.BACK);

			// 中止確認禁止
UnityUtility.SetText(this.btlSpeed,		StringUtility.Game.Menu.OptionView.BTLSPEED);
UnityUtility.SetText(this.autoPlay,		StringUtility.Game.Menu.OptionView.AUTO_PLAY);

			// 自動スキル
			UnityUtility.SetText(this.autoSkill,	StringUtility.Game.Menu.OptionView.AUTO_SKILL);

			// ボス戦ストップ
			UnityUtility.SetText(this.bossStop,		StringUtility.Game.Menu.OptionView.BOSS_STOP);

			// 覚醒演出中断機能
			UnityUtility.SetText(this.awakenSkip,		StringUtility.Game.Menu.OptionView.AWAKEN_SKIP);

			//HP閾値表示
			UnityUtility.SetText(this.hpPercent,		StringUtility.Game.Menu.OptionView.HP_PERCENT);
		}
	}

	#endregion
}

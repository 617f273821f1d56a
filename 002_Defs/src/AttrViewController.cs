/*
 * Shows a menu panel that explains the current dungeon's attribute bonus and the current weather's
 * attribute damage ratios, sliding it in and out. TextLabel.Setup fills the text meshes once in
 * Start, and then the slide animation is put in its hidden state without animating. Show stores a
 * callback and slides the panel in. Hide, which ReceiveMessage also reaches, slides it out and
 * then passes the index to that callback once. The inherited showing flag and slideAnim.Playing
 * together drop any request that overlaps a running slide.
 */
using System;
using UnityEngine;

public class AttrViewController : GameMenuView
{
	[Serializable]
	private class TextLabel
	{
		public tk2dTextMesh title;

		public tk2dTextMesh dungeonAttr;

		public tk2dTextMesh dungeonAttrExplain;

		public tk2dTextMesh weatherAttr;

		public tk2dTextMesh weatherAttrExplain1;

		public tk2dTextMesh weatherAttrExplain2;

		public tk2dTextMesh buttonNo;

		public void Setup()
		{
			UnityUtility.SetText(this.title, StringUtility.Game.Menu.AttrView.TITLE);
			UnityUtility.SetText(this.dungeonAttr, StringUtility.Game.Menu.AttrView.DUNGEON_ATTR);
			int attr = GamePlayManager.Instance.DungeonModel.attr;
			int attr_lv = GamePlayManager.Instance.DungeonModel.attr_lv;
			// Only attributes 0 to 4 index the ATTR name table; any other value, such as -1, shows
			// ATTR_NONE instead.
			if (attr >= 0 && attr <= 4)
			{
				double dungeonAttrRate = MpUtility.GetDungeonAttrRate(attr_lv);
				UnityUtility.SetText(this.dungeonAttrExplain, string.Format(StringUtility.Game.Menu.AttrView.ATTR_EXPLAIN_FORMAT, StringUtility.Game.Menu.AttrView.ATTR[attr], dungeonAttrRate));
			}
			else
			{
				UnityUtility.SetText(this.dungeonAttrExplain, StringUtility.Game.Menu.AttrView.ATTR_NONE);
			}
			UnityUtility.SetText(this.weatherAttr, StringUtility.Game.Menu.AttrView.WEATHER_ATTR);
			MpWeatherMasterModel mpWeatherModel = MasterManager.Instance.GetMpWeatherModel(GamePlayManager.Instance.Weather);
			// When no weather model is found, both weather explanation labels are left as they
			// were.
			if (mpWeatherModel != null)
			{
				int shownCount = 0;
				// A weather slot is shown only if it has a target and its ratio is not 100; a
				// ratio of 150 is formatted as 1.5.
				if (mpWeatherModel.target_1 != 0 && mpWeatherModel.damage_ratio_1 != 100)
				{
					shownCount++;
					int attrIndex = (int)SkillController.ForceSkillIdToAttr(mpWeatherModel.target_1);
					float damageRatio = mpWeatherModel.damage_ratio_1 / 100f;
					UnityUtility.SetText(this.weatherAttrExplain1, string.Format(StringUtility.Game.Menu.AttrView.ATTR_EXPLAIN_FORMAT, StringUtility.Game.Menu.AttrView.ATTR[attrIndex], damageRatio));
				}
				if (mpWeatherModel.target_2 != 0 && mpWeatherModel.damage_ratio_2 != 100)
				{
					shownCount++;
					int attrIndex = (int)SkillController.ForceSkillIdToAttr(mpWeatherModel.target_2);
					float damageRatio = mpWeatherModel.damage_ratio_2 / 100f;
					// If slot 1 was skipped, slot 2 moves into the first label so no blank line
					// sits above it.
					if (shownCount == 1)
					{
						UnityUtility.SetText(this.weatherAttrExplain1, string.Format(StringUtility.Game.Menu.AttrView.ATTR_EXPLAIN_FORMAT, StringUtility.Game.Menu.AttrView.ATTR[attrIndex], damageRatio));
					}
					else
					{
						UnityUtility.SetText(this.weatherAttrExplain2, string.Format(StringUtility.Game.Menu.AttrView.ATTR_EXPLAIN_FORMAT, StringUtility.Game.Menu.AttrView.ATTR[attrIndex], damageRatio));
					}
				}
				// Any label not filled above is emptied, and with nothing to show the first label
				// reads ATTR_NONE.
				if (shownCount == 0)
				{
					UnityUtility.SetText(this.weatherAttrExplain1, StringUtility.Game.Menu.AttrView.ATTR_NONE);
					UnityUtility.SetText(this.weatherAttrExplain2, string.Empty);
				}
				else if (shownCount == 1)
				{
					UnityUtility.SetText(this.weatherAttrExplain2, string.Empty);
				}
			}
			UnityUtility.SetText(this.buttonNo, StringUtility.BACK);
		}
	}

	private UISlideAnimController slideAnim;

	private GameMenuViewController.GameMenuViewHandler hideCallBack;

	[SerializeField]
	private AttrViewController.TextLabel textLabel;

	private void Awake()
	{
	}

	private void Start()
	{
		this.textLabel.Setup();
		// Show and Hide use slideAnim, so Start must have run before either is called.
		this.slideAnim = base.gameObject.GetComponent<UISlideAnimController>();
		this.slideAnim.Hide(false, null);
	}

	public override void Show(GameMenuViewController.GameMenuViewHandler m)
	{
		// A Show is ignored during a slide or while the panel is already shown; showing becomes
		// true only once the slide-in ends.
		if (this.slideAnim.Playing || this.showing)
		{
			return;
		}
		this.hideCallBack = m;
		this.slideAnim.Show(true, delegate
		{
			this.showing = true;
		});
	}

	/// <summary>
	/// Forwards a message index to Hide, which hands it to the stored callback.
	/// </summary>
	private void ReceiveMessage(int index)
	{
		this.Hide(index);
	}

	public override void Hide(int index)
	{
		if (this.slideAnim.Playing || !this.showing)
		{
			return;
		}
		// The callback is cleared after its one call, so a later Hide without a new Show calls
		// nothing.
		this.slideAnim.Hide(true, delegate
		{
			this.showing = false;
			if (this.hideCallBack != null)
			{
				this.hideCallBack(index);
				this.hideCallBack = null;
			}
		});
	}
}

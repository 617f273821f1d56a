/*
 * Shows the skill dialog for a tapped battle unit. Show stores the unit, callbacks and counts and
 * then fills the texts for the chosen tab. ButtonMessage and TabMessage handle taps and ignore
 * them while no unit is set or the open timer is running. The awaken tab appears only when the
 * unit has an awaken skill, and the cancel button only when SkillReady is above zero.
 */
using System;
using Ext;
using UnityEngine;

/// <summary>
/// バトル中にユニットをタップすると出るスキルのダイアログ。タブ 0 がスキル、タブ 1 がアウェイクンスキル。
/// ボタン（ButtonMessage で届く）：発動、やめる（No）、準備したスキルの取り消し、覚醒。
/// </summary>
public class SkillDialogViewController : MonoBehaviour
{
	public const byte TAB_SKILL = 0;
	public const byte TAB_AWAKEN_SKILL = 1;

	public tk2dTextMesh skillName;
	public tk2dTextMesh skillComment;
	public tk2dTextMesh turnText;
	public tk2dTextMesh restUseText;
	public GameObject awakenTabObj;
	public GameObject cancelButtonObj;

	[SerializeField]
	private float animationTime = 0.2f;

	private GameMainController gmc;
	private GameUnitModel unit;
	private Action<bool> onFire;
	private Action onNo;
	private Action<byte> onCancel;
	private Action onAwaken;
	private Action<byte> onTabChanged;
	private int skillTurn;
	private int skillRestUseCount;
	private int aSkillRestUseCount;
	private byte tabIndex;
	private float animationTimer = 0f;

	/// <summary>
	/// 開く、閉じるの動きの間は true（その間はタップを受けない）
	/// </summary>
	public bool isAnimation
	{
		get { return animationTimer > 0f; }
	}

	public byte TabIndex
	{
		get { return tabIndex; }
	}

	public bool IsSelectedAwakenSkillPage(byte tab)
	{
		return tab == TAB_AWAKEN_SKILL;
	}

	public void SetGameController(GameMainController gmc)
	{
		this.gmc = gmc;
	}

	/// <summary>
	/// type のタブ（0 スキル、1 アウェイクンスキル）で開く。ユニットがいない、動きの途中なら開かずに false。
	/// </summary>
	public bool Show(byte type, GameUnitModel unit, Action<bool> onFire, Action onNo, Action<byte> onCancel, Action onAwaken, Action<byte> onTabChanged, int skillTurn, int skillRestUseCount, int aSkillRestUseCount, AudioClip se)
	{
		if (unit == null || isAnimation)
		{
			return false;
		}
		this.unit = unit;
		this.onFire = onFire;
		this.onNo = onNo;
		this.onCancel = onCancel;
		this.onAwaken = onAwaken;
		this.onTabChanged = onTabChanged;
		this.skillTurn = skillTurn;
		this.skillRestUseCount = skillRestUseCount;
		this.aSkillRestUseCount = aSkillRestUseCount;
		gameObject.SetActive(true);
		UnityUtility.Active(awakenTabObj, unit.HasAwakenSkill1());
		UnityUtility.Active(cancelButtonObj, unit.SkillReady > 0);
		// A request for the awaken tab falls back to the skill tab when the unit has no awaken
		// skill.
		SelectTab((type == TAB_AWAKEN_SKILL && unit.HasAwakenSkill1()) ? TAB_AWAKEN_SKILL : TAB_SKILL);
		// Starting the timer here blocks taps for animationTime seconds after opening, 0.2 s by
		// default.
		animationTimer = animationTime;
		return true;
	}

	private void Update()
	{
		if (0f < animationTimer)
		{
			animationTimer = Mathf.Max(0f, animationTimer - Time.deltaTime);
		}
	}

	private void SelectTab(byte tab)
	{
		tabIndex = tab;
		bool awaken = IsSelectedAwakenSkillPage(tab);
		SkillMasterModel skill = MasterManager.Instance.GetSkill(awaken ? unit.AwakenSkill1 : unit.Skill);
		UnityUtility.SetText(skillName, (skill != null) ? skill.name : string.Empty);
		UnityUtility.SetText(skillComment, (skill != null) ? skill.comment : string.Empty);
		// An awaken skill shows no turn count, only its remaining uses.
		UnityUtility.SetText(turnText, awaken ? string.Empty : UnityUtility.NumString(skillTurn));
		UnityUtility.SetText(restUseText, UnityUtility.NumString(awaken ? aSkillRestUseCount : skillRestUseCount));
	}

	private void ButtonMessage(int index)
	{
		if (unit == null || isAnimation)
		{
			return;
		}
		switch (index)
		{
		case 0:
			// Fire passes true when the awaken tab is open, telling the caller which skill to
			// fire.
			onFire.SafeInvoke(IsSelectedAwakenSkillPage(tabIndex));
			break;
		case 1:
			onNo.SafeInvoke();
			break;
		case 2:
			// Cancel passes the current tab index.
			onCancel.SafeInvoke(tabIndex);
			break;
		case 3:
			onAwaken.SafeInvoke();
			break;
		}
	}

	private void TabMessage(int index)
	{
		// Tapping the tab that is already open does nothing, and onTabChanged is not called.
		if (unit == null || isAnimation || index == tabIndex)
		{
			return;
		}
		SelectTab((byte)index);
		onTabChanged.SafeInvoke(tabIndex);
	}
}

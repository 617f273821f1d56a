/*
 * Declares interfaces and enums shared by menu UI: header messages, gacha panels, options,
 * overlays, recyclable objects, scroll entries, sortable units and show/hide animations.
 */
using System;

public interface IContentsHeaderView
{
	void ChangeMessage(int index);
	void TopMessage(bool page);
	void BottomMessage(bool page);
}

public interface IGachaPanelParts
{
	void StartAction(Action whenEnd);
	void Off();
}

public interface IOptionItem
{
	void Save();
}

public interface IOverlayView
{
	void Play(Action callback);
	void Hided();
}

public interface IRecyclable : IDisposable
{
	/// <summary>
	/// IRecyclable extends IDisposable, so it can be used in a using statement. Recycle returns an
	/// IRecyclable.
	/// </summary>
	IRecyclable Recycle();
}

/// <summary>
/// Lifecycle hooks (initialize, appear, update, disappear) are paired with queries for validity,
/// end state, message text, URL and ticker use.
/// </summary>
public interface IScrollInfo
{
	void OnInitialize();
	void OnAppear(bool isScroll);
	void OnUpdate();
	void OnDisappear();
	bool IsValid();
	bool IsEnd();
	string GetMsg();
	string GetUrl();
	bool IsTicker();
}

public interface ISortableUnit
{
	int GetAttr();
	/// <summary>
	/// These getters take isLvMax and isAwaken flags, so one unit can report a different figure for
	/// each flag combination.
	/// </summary>
	int GetAtk(bool isLvMax, bool isAwaken);
	int GetHp(bool isLvMax, bool isAwaken);
	int GetCos();
	int GetLv();
	int GetRar(bool isAwaken);
	int GetSortRarity();
	int GetMType(bool isAwaken);
	int GetSkillId(bool isAwaken);
	int GetCrystal();
	int GetNumber();
	/// <summary>
	/// Each filter method tests the unit against a single criterion of the SortModel.
	/// </summary>
	bool IsAttrFiltered(SortModel sort);
	bool IsBadgeFiltered(SortModel sort);
	bool IsTypeFiltered(SortModel sort);
	bool IsRarityFiltered(SortModel sort);
	bool IsAbilityFiltered(SortModel sort);
}

public interface UIAnimation
{
	void ShowAnimation(float normalizedTime);
	void HideAnimation(float normalizedTime);
}

public enum MenuEffect
{
	GachaTouch,
	GachaMS01,
	GachaMS02,
	GachaLight,
	NewLight,
	GachaExplosion,
	GachaCharge,
	GachaCircle,
	GachaExplosion2,
	GachaCircle2,
}

public enum TickerDir
{
	/// <summary>
	/// NoDisplay is 0, the default value of an unset TickerDir.
	/// </summary>
	NoDisplay,
	RtoL,
	BtoT,
}

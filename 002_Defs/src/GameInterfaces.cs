/*
 * Declares the contracts that parts of the game scene use to reach one another: the main game, its
 * module handler, overlays, boss warnings, friend buffs, skill handlers and turn displays. No
 * behaviour lives here. Many methods take Action or Action<T> parameters named as end or
 * completion callbacks (whenEnd, callback, endCallback), so an implementation can finish its work
 * later and then call back. Several methods declare optional parameters. When a method is called
 * through one of these interfaces, the default values come from the interface declaration, not
 * from the implementing class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IAnimationReceiver
{
	void ReceiveMessage(AnimationController subject, string tag);
}

public interface IBossWarning
{
	/// <summary>
	/// The caller passes an Action&lt;AudioClip&gt;, so the implementation can hand clips to the
	/// caller's player instead of playing them itself.
	/// </summary>
	void Show(Action callback, Action<AudioClip> playOneShot);
	bool Playing { get; }
	bool HasMask { get; }
}

public interface IFriendBuff
{
	/// <summary>
	/// Dead units are reported through an Action&lt;int&gt;. resume defaults to false.
	/// </summary>
	void AttachFriendBuff(List<FriendBuffModel> models, Action<int> deadCallback, bool resume = false);
	void DetachFriendBuff();
}

public interface IGameGuiShowAnimation
{
	void StartShowAnimation(bool animated);
	void UpdateShowAnimation(float alpha, float offsetY);
	void EndShowAnimation();
}

public interface IGameMain
{
	Vector2[,] FieldDefaultPos { get; }
	UnitRootController UnitRoot { get; }
	FieldRootController FieldRoot { get; }
	DropItemRootController DropItemRoot { get; }
	/// <summary>
	/// isSkipTurn defaults to false. A default is compiled into each call site, so changing it here
	/// affects only code that is recompiled.
	/// </summary>
	void ResumeSave(bool isSkipTurn = false);
	void ShowTargetSkillRange(int uid, bool isAwakenSkill);
	void HideTargetSkillRange(int uid);
	void ReadyUnitSkill(int uid, bool isAwakenSkill = false);
	bool CancelSkill(int uid, bool withSave = false);
	void ShowSkillRange(int uid, bool isAwakenSkill);
	void HideSkillRange();
	void ShowUnitCutIn(UnitController unit, Action<UnitController> callback, bool isAwakenSkill, bool isSecondSkill);
	void StartAreaMove();
	void StartSetUpAreaMove(bool boss, Action whenEnd);
	void StartSetUpAreaEscapeFromMist(Action whenEnd);
	void CloseMenu();
	void DidBuyMStone();
	void PlayUnitSkillAction();
	void HideOverlay();
	void GoToMenu();
	void PlayTargetMoveIcon();
	void DoFlash(Color color);
	void FadeIn(Action whenEnd, Color fadeColor, float fadeTime);
	void FadeOut(Action whenEnd, Color fadeColor, float fadeTime, bool stopMusic);
	/// <summary>
	/// Returns a two-dimensional grid of MoveRangeHelper.MoveAREA values for the unit with the
	/// given uid.
	/// </summary>
	MoveRangeHelper.MoveAREA[,] GetMoveRange(int uid);
	void DoAwaken(int uid, Action endCallback);
}

public interface IGameMainModuleHandler
{
	UnitRootController UnitRoot { get; }
	FieldRootController FieldRoot { get; }
	AbilityTrapReleaseController TrapRelCtl { get; }
	DropItemRootController DropItemRoot { get; }
	GimmickController GimmickCtl { get; }
	bool IsDoubleTap { get; }
	GameAIController EnemyAI { get; }
	GameAIController PlayerAI { get; }
	AbilityRangeHelper AbilityRange { get; }
	MoveRangeHelper MoveRange { get; }
	GameJudgeHelper JudgeHelper { get; }
	/// <summary>
	/// Like many members here, this takes an Action to continue with once it is done.
	/// </summary>
	void DropItemCheck(Action m);
	void SetAbilityBuff();
	void RemoveDeadUnits(bool forceRemove = false);
	void OnAutoPlay();
	void UnitSkillAction(UnitController unit, Action<UnitController> callback, bool isAwakenSkill);
	void UnitSkillUseWaitAction(Action doAction);
	void PlayLargeEnemySkill();
	void DoRevive(Action m, bool forcePlayer = false);
	void OnInputLock();
	void OffInputLock();
	void UnitStopSEPlay();
	void StopTargetMoveIcon();
	void StopTargetMoveIconComplete();
	void HideSkillRange();
	void ShowAttackTargetMark(GameUtility.UnitStand stand);
	float HideAttackTargetMark(bool animated);
	bool HasAttackTarget { get; }
	void RunCoroutine(IEnumerator routine);
	void UnitWaitToRun(Action runAction, bool useNewUnitPlayingCheck = false);
	/// <summary>
	/// saved defaults to true, unlike most optional flags in these interfaces, which default to
	/// false.
	/// </summary>
	GameMainModel.GameEndType IsGameEnd(bool saved = true);
	/// <summary>
	/// Modules are fetched by their System.Type, while CacheModule registers them by instance.
	/// </summary>
	GameMainModule GetModule(Type type);
	void CacheModule(GameMainModule module);
}

public interface IGameOverlayView
{
	bool AnimPlaying { get; }
	bool Cached { get; }
	/// <summary>
	/// Build receives the IGameMain helper and a cached flag, and the Cached property reports that
	/// state back to callers.
	/// </summary>
	void Build(IGameMain helper, bool cached);
	void Show(Action callback, bool animated, Action endCallback);
	void Hide(Action callback);
}

public interface ISkillHandler
{
	int AssetId { get; }
	bool IsUnit { get; }
	SkillKind SKind { get; }
	SkillKind SKind2 { get; }
	GameUtility.UnitStand Stand { get; }
	int Uid { get; }
	Dmg AtkWithLSkill { get; }
	int StunAtkWithoutAbility { get; }
	int StunAtk { get; }
	GameUtility.Attr Attr { get; }
	GameUtility.Attr Sub1Attr { get; }
	int Sub1AttrLv { get; }
	GameUtility.Attr Sub2Attr { get; }
	int Sub2AttrLv { get; }
	int Col { get; }
	int Row { get; }
	bool HasBadStatDmgUp { get; }
	bool HasForceSetTrapLSFS { get; }
	GameUtility.Size Size { get; }
	bool IsHandlerType(SkillHandlerType type);
	int GetSoulValue(UnitSoulHelper.SoulType stype);
	void FlashSoul(UnitSoulHelper.SoulType stype, bool onlyFlash = false);
	bool IsHit(GameUtility.UnitStand stomperStand, bool isAwaken = false);
	void PlaySkillAnimation(bool onEffect);
	void PlaySkillPreAnimation(bool onEffect, int targetAttr, int targetType, int pairCond, int typeCond, bool withAnimation, bool isMovingAttack, int colId = 0);
	void PlayLargeSkillAnimation(bool onEffect);
	/// <summary>
	/// addInfo is optional and defaults to null.
	/// </summary>
	void PlayHomingAnimation(int nShot, int assetId, GameUtility.Attr attr, int targetCol, int targetRow, UnitController targetUnit, bool isMeleeSkill, HomingController.AddInfo addInfo = null);
	void ShowHp();
	void HideHp();
	long GetPartyTotalHp(GameUtility.PartySkillType skillType, GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond);
	/// <summary>
	/// The two booleans reported through out parameters have the same shape as the pair that
	/// FlashLsFsIcon accepts, so they can be passed straight on to it.
	/// </summary>
	int GetSkillDmgUpRate(out bool isLSboot, out bool isFSboot);
	int GetPartyHpSkillDmgUpRate(out bool isLSboot, out bool isFSboot);
	void FlashLsFsIcon(bool isLSboot, bool isFSboot);
	/// <summary>
	/// Overloaded: one version takes a StDefData and a SkillMasterModel, the other takes a
	/// UnitController target.
	/// </summary>
	int GetTargetAtkRefLSFS(SkillController.StDefData defData, SkillMasterModel skillmodel);
	int GetTargetAtkRefLSFS(UnitController target);
	/// <summary>
	/// Overloaded for a single ability id and for a collection of ids. unitRoot defaults to null in
	/// both.
	/// </summary>
	bool HasUnitAbilityWithoutDeadCheck(int abid, UnitRootController unitRoot = null);
	bool HasUnitAbilityWithoutDeadCheck(ICollection<int> abids, UnitRootController unitRoot = null);
}

public interface IUnitChange
{
	void Show(Action whenShowed, Action<AudioClip> _playOneShot);
	void Hide(Action whenEnd);
}

public interface IZanTurn
{
	bool Left { get; }
	void Setup(int _warningTurn);
	/// <summary>
	/// forceUpdateUI defaults to false.
	/// </summary>
	void SetZanTurn(int _zanTurn, bool forceUpdateUI = false);
	void Pause(bool flag);
}

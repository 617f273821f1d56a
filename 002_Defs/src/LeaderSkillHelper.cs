/*
 * Applies leader and friend-leader skills from master data to battle units and keeps each skill's
 * turn countdowns. A side's skill is read from the first unit flagged Leader or Friend in a
 * PlayerModel.Units list; DoSetPlayer and DoSetEnemy pass it to DoSet, which tests every unit
 * against up to three buff slots in DoSetUnit, copies matching slots into the unit's leader or
 * friend status, and then applies BonusUp slots as fixed battle bonuses. Three counters per skill
 * are loaded from ivl1 to ivl3 at setup and counted down by PlayerTurn and EnemyTurn, which reload
 * a counter once it is at zero.
 */
using UnityEngine;

using System.Collections.Generic;


public class LeaderSkillHelper
{
	private static readonly string TAG = "LeaderSkillHelper";
	
	private LeaderSkillHelper(){}
	
	public static LeaderSkillHelper Build()
	{
		return new LeaderSkillHelper();
	}

	public void DoSetPlayer(bool isResume, bool isAwakenInit = false)
	{
		PlayerModel player = GamePlayManager.Instance.Player;
		List<GameUnitModel> units = player.Units(0, true);
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		LeaderSkillMasterModel flSkill = GetFriendLeaderSkill(units);

		// With neither skill present nothing is applied and the existing counters are left as they
		// are.
		if (lSkill == null && flSkill == null)
			return;

		// リーダースキルを更新
		DoSet(units, lSkill, flSkill, GameUtility.UnitStand.Player, isResume, isAwakenInit);
		
		// Counters are loaded only on a fresh start; on resume or awaken init the saved countdowns
		// are kept.
		if (!isAwakenInit && !isResume) {
			if(lSkill != null) {
				player.LeaderSkillInterval = lSkill.ivl1;
				player.LeaderSkillInterval2 = lSkill.ivl2;
				player.LeaderSkillInterval3 = lSkill.ivl3;
			}
			if(flSkill != null) {
				player.FriendLeaderSkillInterval = flSkill.ivl1;
				player.FriendLeaderSkillInterval2 = flSkill.ivl2;
				player.FriendLeaderSkillInterval3 = flSkill.ivl3;
			}
		}
	}

	public void DoSetEnemy(bool isResume, bool isAwakenInit = false)
	{
		PlayerModel enemy = GamePlayManager.Instance.Enemy;
		// Buffs are applied in every area, but the enemy has a single set of counters, loaded here
		// from area 0's leader; AreaReset reloads them from the area in AreaIndex.
		for (int area = 0; area < GamePlayManager.Instance.AreaNum; area++) {
			List<GameUnitModel> units = enemy.Units(area, true);
			LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		
			// リーダースキルを更新
			if (lSkill != null) {
				// Enemies get no friend skill, so only the leader half of DoSet does anything.
				DoSet(units, lSkill, null, GameUtility.UnitStand.Enemy, isResume, isAwakenInit);

				if (!isAwakenInit && !isResume && area == 0) {
					enemy.LeaderSkillInterval = lSkill.ivl1;
					enemy.LeaderSkillInterval2 = lSkill.ivl2;
					enemy.LeaderSkillInterval3 = lSkill.ivl3;
				}
			}
		}
	}
	
	// 現在エリア変更時の更新＆クリアしてるかを見る
	public void AreaReset()
	{
		PlayerModel enemy = GamePlayManager.Instance.Enemy;
		List<GameUnitModel> units = enemy.Units(GamePlayManager.Instance.AreaIndex, true);
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		// An area whose units have no leader skill keeps the previous counters.
		if(lSkill == null)
			return;

		enemy.LeaderSkillInterval = lSkill.ivl1;
		enemy.LeaderSkillInterval2 = lSkill.ivl2;
		enemy.LeaderSkillInterval3 = lSkill.ivl3;
	}

	// Playerのターン開始時のリーダースキル進行
	public void PlayerTurn()
	{
		PlayerModel player = GamePlayManager.Instance.Player;

		// Both skills are looked up again each turn from area 0 units, so the reload values follow
		// the current leader and friend.
		LeaderSkillMasterModel lSkill = GetPlayerLeaderSkill();
		LeaderSkillMasterModel flSkill = GetPlayerFriendLeaderSkill();

		// Each counter drops by one per turn and reloads from its interval once at zero: with ivl1
		// = 2 a counter set to 2 reads 1, 0, then 2 again over three turns. With no skill a zero
		// counter stays zero.
		if (player.LeaderSkillInterval > 0) {
			player.LeaderSkillInterval--;
		} else {
			if (lSkill != null)
				player.LeaderSkillInterval = lSkill.ivl1;
		}

		if (player.FriendLeaderSkillInterval > 0) {
			player.FriendLeaderSkillInterval--;
		} else {
			if (flSkill != null)
				player.FriendLeaderSkillInterval = flSkill.ivl1;
		}

		if (player.LeaderSkillInterval2 > 0) {
			player.LeaderSkillInterval2--;
		} else {
			if (lSkill != null)
				player.LeaderSkillInterval2 = lSkill.ivl2;
		}
		if (player.FriendLeaderSkillInterval2 > 0) {
			player.FriendLeaderSkillInterval2--;
		} else {
			if (flSkill != null)
				player.FriendLeaderSkillInterval2 = flSkill.ivl2;
		}
		if (player.LeaderSkillInterval3 > 0) {
			player.LeaderSkillInterval3--;
		} else {
			if (lSkill != null)
				player.LeaderSkillInterval3 = lSkill.ivl3;
		}
		if (player.FriendLeaderSkillInterval3 > 0) {
			player.FriendLeaderSkillInterval3--;
		} else {
			if (flSkill != null)
				player.FriendLeaderSkillInterval3 = flSkill.ivl3;
		}
	}
	
	// Enemyのターン開始時のリーダースキル進行
	public void EnemyTurn()
	{
		PlayerModel enemy = GamePlayManager.Instance.Enemy;
		// Unlike PlayerTurn, the enemy skill is read from the units of the current area.
		List<GameUnitModel> units = enemy.Units(GamePlayManager.Instance.AreaIndex, true);
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		
		if (enemy.LeaderSkillInterval > 0) {
			enemy.LeaderSkillInterval--;
		} else {
			if (lSkill != null)
				enemy.LeaderSkillInterval = lSkill.ivl1;
		}
		if (enemy.LeaderSkillInterval2 > 0) {
			enemy.LeaderSkillInterval2--;
		} else {
			if (lSkill != null)
				enemy.LeaderSkillInterval2 = lSkill.ivl2;
		}
		if (enemy.LeaderSkillInterval3 > 0) {
			enemy.LeaderSkillInterval3--;
		} else {
			if (lSkill != null)
				enemy.LeaderSkillInterval3 = lSkill.ivl3;
		}
	}

	/// <summary>
	/// Decides which of the skill's three slots apply to one unit and stores them as buffs. A null
	/// skill does nothing, and nothing is stored on resume or when sType is not 0.
	/// </summary>
	private void DoSetUnit(GameUnitModel gameUnitModel, LeaderSkillMasterModel lsfsmodel, GameUtility.UnitStand stand, bool isFS, bool isResume)
	{
		if(lsfsmodel != null)
		{
			int lCount = 0, trueCount = 0, applyBits = 0;
		
			LeaderSkillMasterModel lSkillData = lsfsmodel;
			int[] targets = new int[] { lSkillData.target1, lSkillData.target2, lSkillData.target3 };
			int[] targetTypes = new int[] { lSkillData.targetType1, lSkillData.targetType2, lSkillData.targetType3 };
			int[] targetRarities;
			// The unit holding this skill, the leader for a leader skill or the friend for a
			// friend skill, is tested with rarity 0 in every slot instead of the skill's rarity
			// values.
			if ((gameUnitModel.Leader && !isFS) || (gameUnitModel.Friend && isFS))
				targetRarities = new int[] { 0, 0, 0 };
			else
				targetRarities = new int[] { lSkillData.targetRarity1, lSkillData.targetRarity2, lSkillData.targetRarity3 };

			int[] pairConds = new int[] { lSkillData.pairCond1, lSkillData.pairCond2, lSkillData.pairCond3 };
			int[] typeConds = new int[] { lSkillData.typeCond1, lSkillData.typeCond2, lSkillData.typeCond3 };
			BuffType[] buffTypes = new BuffType[] { lSkillData.type1, lSkillData.type2, lSkillData.type3 };
		
			// Slots of type None are skipped and not counted. With cond 0 each matching slot sets
			// its own bit, slot 0 as 1 and slot 2 as 4; with cond 1 matches are only counted; any
			// other cond sets no bits.
			for (int i = 0; i < 3; i++) {
				bool isTarget = false;
				if(buffTypes[i] != BuffType.None)
				{
					lCount++;
					isTarget = GameUtility.IsTargetByTypeAttr(gameUnitModel, targetTypes[i], targets[i], targetRarities[i], (GameUtility.Condition)pairConds[i], (GameUtility.Condition)typeConds[i]);
					if(lSkillData.cond == 0)
					{
						if(isTarget)
							applyBits |= 1 << i;
					}
					else if(lSkillData.cond == 1)
					{
						if(isTarget)
							trueCount++;
					}
				}
			}

			// For cond 1 every non-None slot must match: with two slots defined and both matching,
			// lCount = trueCount = 2 and all three bits are set, the None slot being skipped by
			// the buff setters; one match of two leaves applyBits 0. The product check needs both
			// counts above zero.
			if(lSkillData.cond == 1)
				if(lCount * trueCount > 0)
					if(lCount == trueCount)
						applyBits = 7;	// 全部trueの場合、3ビット立てる

			if ((applyBits != 0) && lSkillData.sType == 0 && !isResume) {
				if (isFS) SetFriendBuff(gameUnitModel, lSkillData, applyBits);
				else SetBuff(gameUnitModel, lSkillData, applyBits);
			}
		}
	}

	// 現在リーダースキル
	private void DoSet(List<GameUnitModel> units, LeaderSkillMasterModel lSkill, LeaderSkillMasterModel flSkill, GameUtility.UnitStand stand, bool isResume, bool isAwakenInit)
	{
		// 引数は現在のリーダースキル
		for (int i = 0; i < units.Count; i++) {
			// Leader then friend skill for each unit; DoSetUnit returns at once for a null skill,
			// so either skill may be absent.
			DoSetUnit(units[i], lSkill, stand, false, isResume);		// リーダースキルステータス
			DoSetUnit(units[i], flSkill, stand, true, isResume);		// フレンドリーダースキルステータス
		}
		// フレンドバグ回避のため変更不可
		// 必要なら固定でリーダースキルを設定
		if (flSkill != null && !isAwakenInit) SetStaticFriendBuff(flSkill, stand, 7);
		// Both static calls use mask 7, so every BonusUp slot of the skill acts once per DoSet
		// whichever units matched; they are skipped on awaken init but not on resume.
		if (lSkill != null && !isAwakenInit) SetStaticBuff(lSkill, stand, 7);
	}

	public static LeaderSkillMasterModel GetPlayerLeaderSkill()
	{
		PlayerModel player = GamePlayManager.Instance.Player;
		List<GameUnitModel> units = player.Units(0, true);
		return GetLeaderSkill(units);
	}

	public static LeaderSkillMasterModel GetPlayerFriendLeaderSkill()
	{
		PlayerModel player = GamePlayManager.Instance.Player;
		List<GameUnitModel> units = player.Units(0, true);
		return GetFriendLeaderSkill(units);
	}

	public static LeaderSkillMasterModel GetEnemyLeaderSkill()
	{
		PlayerModel enemy = GamePlayManager.Instance.Enemy;
		List<GameUnitModel> units = enemy.Units(0, true);
		return GetLeaderSkill(units);
	}

	/// <summary>
	/// Only the first unit flagged Leader is considered; null when there is none or it has no
	/// leader skill.
	/// </summary>
	private static LeaderSkillMasterModel GetLeaderSkill(List<GameUnitModel> units)
	{
		GameUnitModel gameUnit = null;
		for (int i = 0; i < units.Count; i++) {
			GameUnitModel gum = units[i];
			if(gum.Leader) {
				gameUnit = gum;
				break;
			}
		}
		if(gameUnit == null || !gameUnit.HasLSkill())
			return null;
		
		return MasterManager.Instance.GetLeaderSkill(gameUnit.LSkill);
	}
	
	/// <summary>
	/// Same search for the first Friend unit; its skill is also read from LSkill.
	/// </summary>
	private static LeaderSkillMasterModel GetFriendLeaderSkill(List<GameUnitModel> units)
	{
		GameUnitModel gameUnit = null;
		for (int i = 0; i < units.Count; i++) {
			GameUnitModel gum = units[i];
			if(gum.Friend) {
				gameUnit = gum;
				break;
			}
		}
		if(gameUnit == null || !gameUnit.HasLSkill())
			return null;
		
		return MasterManager.Instance.GetLeaderSkill(gameUnit.LSkill);
	}

	/// <summary>
	/// True only when unitType is in typebits and the unit's Mtype also has that bit.
	/// </summary>
	private static bool IsTypeActive(int typebits, GameUnitModel unit, GameUtility.UnitType unitType)
	{
		if((typebits & (int)unitType) != 0) {
			return ((unit.Mtype & (int)unitType) != 0);
		}
		return false;
	}

	public static bool IsTarget(int targetAttr, GameUnitModel targetUnit)
	{
		// 0 matches every unit; otherwise bits 1, 2, 4, 8 and 16 each allow one attribute and one
		// match is enough, so 6 accepts water or wood units.
		if(targetAttr == 0)
			return true;

		if(((targetAttr & 1) != 0) && UnityUtility.isFire(targetUnit.Attr))
			return true;
		if(((targetAttr & 2) != 0) && UnityUtility.isWater(targetUnit.Attr))
			return true;
		if(((targetAttr & 4) != 0) && UnityUtility.isWood(targetUnit.Attr))
			return true;
		if(((targetAttr & 8) != 0) && UnityUtility.isHoly(targetUnit.Attr))
			return true;
		if(((targetAttr & 16) != 0) && UnityUtility.isDark(targetUnit.Attr))
			return true;

		return false;
	}

	/// <summary>
	/// Copies each slot whose bit is in maskbit into the leader status: the buff type is switched
	/// on and the slot's six values fill the row from GetBuffTypeIndex. A type already on is left
	/// untouched, so the first skill to set a type keeps its values. For AutoRevive, RevivalRemain
	/// starts from the third value.
	/// </summary>
	private void SetBuff(GameUnitModel unit, LeaderSkillMasterModel lSkill, int maskbit)
	{
		// バフ0
		if (lSkill.type1 != BuffType.None && (maskbit & 1) != 0 && !unit.LeaderStatus.IsEnable(lSkill.type1)) {
			unit.LeaderStatus.On(lSkill.type1);
			int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type1);
			unit.LeaderStatusVal[ttIndex, 0] = lSkill.val11;
			unit.LeaderStatusVal[ttIndex, 1] = lSkill.val12;
			unit.LeaderStatusVal[ttIndex, 2] = lSkill.val13;
			unit.LeaderStatusVal[ttIndex, 3] = lSkill.val14;
			unit.LeaderStatusVal[ttIndex, 4] = lSkill.val15;
			unit.LeaderStatusVal[ttIndex, 5] = lSkill.val16;
			if(lSkill.type1 == BuffType.AutoRevive) {
				unit.RevivalRemain = unit.LeaderStatusVal[ttIndex, 2];
			}
		}

		// バフ1
		if (lSkill.type2 != BuffType.None && (maskbit & 2) != 0 && !unit.LeaderStatus.IsEnable(lSkill.type2)) {
			unit.LeaderStatus.On(lSkill.type2);
            int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type2);
			unit.LeaderStatusVal[ttIndex, 0] = lSkill.val21;
			unit.LeaderStatusVal[ttIndex, 1] = lSkill.val22;
			unit.LeaderStatusVal[ttIndex, 2] = lSkill.val23;
			unit.LeaderStatusVal[ttIndex, 3] = lSkill.val24;
			unit.LeaderStatusVal[ttIndex, 4] = lSkill.val25;
			unit.LeaderStatusVal[ttIndex, 5] = lSkill.val26;
			if(lSkill.type2 == BuffType.AutoRevive) {
				unit.RevivalRemain = unit.LeaderStatusVal[ttIndex, 2];
			}
		}

		// バフ2
		if (lSkill.type3 != BuffType.None && (maskbit & 4) != 0 && !unit.LeaderStatus.IsEnable(lSkill.type3)) {
			unit.LeaderStatus.On(lSkill.type3);
			int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type3);
			unit.LeaderStatusVal[ttIndex, 0] = lSkill.val31;
			unit.LeaderStatusVal[ttIndex, 1] = lSkill.val32;
			unit.LeaderStatusVal[ttIndex, 2] = lSkill.val33;
			unit.LeaderStatusVal[ttIndex, 3] = lSkill.val34;
			unit.LeaderStatusVal[ttIndex, 4] = lSkill.val35;
			unit.LeaderStatusVal[ttIndex, 5] = lSkill.val36;
			if(lSkill.type3 == BuffType.AutoRevive) {
				unit.RevivalRemain = unit.LeaderStatusVal[ttIndex, 2];
			}
		}
	}

	/// <summary>
	/// Same as SetBuff but on the separate friend status and RevivalRemainF, so a leader buff and a
	/// friend buff of one type are kept apart.
	/// </summary>
	private void SetFriendBuff(GameUnitModel unit, LeaderSkillMasterModel lSkill, int maskbit)
	{
		if (lSkill.type1 != BuffType.None && (maskbit & 1) != 0 && !unit.FriendLeaderStatus.IsEnable(lSkill.type1)) {
			unit.FriendLeaderStatus.On(lSkill.type1);
			int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type1);
			unit.FriendLeaderStatusVal[ttIndex, 0] = lSkill.val11;
			unit.FriendLeaderStatusVal[ttIndex, 1] = lSkill.val12;
			unit.FriendLeaderStatusVal[ttIndex, 2] = lSkill.val13;
			unit.FriendLeaderStatusVal[ttIndex, 3] = lSkill.val14;
			unit.FriendLeaderStatusVal[ttIndex, 4] = lSkill.val15;
			unit.FriendLeaderStatusVal[ttIndex, 5] = lSkill.val16;
			if(lSkill.type1 == BuffType.AutoRevive) {
				unit.RevivalRemainF = unit.FriendLeaderStatusVal[ttIndex, 2];
			}
		}
		if (lSkill.type2 != BuffType.None && (maskbit & 2) != 0 && !unit.FriendLeaderStatus.IsEnable(lSkill.type2)) {
			unit.FriendLeaderStatus.On(lSkill.type2);
			int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type2);
			unit.FriendLeaderStatusVal[ttIndex, 0] = lSkill.val21;
			unit.FriendLeaderStatusVal[ttIndex, 1] = lSkill.val22;
			unit.FriendLeaderStatusVal[ttIndex, 2] = lSkill.val23;
			unit.FriendLeaderStatusVal[ttIndex, 3] = lSkill.val24;
			unit.FriendLeaderStatusVal[ttIndex, 4] = lSkill.val25;
			unit.FriendLeaderStatusVal[ttIndex, 5] = lSkill.val26;
			if(lSkill.type2 == BuffType.AutoRevive) {
				unit.RevivalRemainF = unit.FriendLeaderStatusVal[ttIndex, 2];
			}
		}
		if (lSkill.type3 != BuffType.None && (maskbit & 4) != 0 && !unit.FriendLeaderStatus.IsEnable(lSkill.type3)) {
			unit.FriendLeaderStatus.On(lSkill.type3);
			int ttIndex = GameUtility.GetBuffTypeIndex(lSkill.type3);
			unit.FriendLeaderStatusVal[ttIndex, 0] = lSkill.val31;
			unit.FriendLeaderStatusVal[ttIndex, 1] = lSkill.val32;
			unit.FriendLeaderStatusVal[ttIndex, 2] = lSkill.val33;
			unit.FriendLeaderStatusVal[ttIndex, 3] = lSkill.val34;
			unit.FriendLeaderStatusVal[ttIndex, 4] = lSkill.val35;
			unit.FriendLeaderStatusVal[ttIndex, 5] = lSkill.val36;
			if(lSkill.type3 == BuffType.AutoRevive) {
				unit.RevivalRemainF = unit.FriendLeaderStatusVal[ttIndex, 2];
			}
		}
	}

	//通常スキルで上書きできない固定スキル
	private void SetStaticBuff(LeaderSkillMasterModel lSkill, GameUtility.UnitStand stand, int bitmask)
	{
		if(lSkill == null)
			return;
	
		// The side's static flag is set only when at least one BonusUp slot acted, and is not
		// cleared here.
		bool isActivated = SetStaticBuffExec(lSkill, bitmask);
		if(isActivated) {
			if (UnityUtility.isPlayer(stand)) GamePlayManager.Instance.Player.IsStaticLeaderSkill = true;
			else GamePlayManager.Instance.Enemy.IsStaticLeaderSkill = true;
		}
	}
	
	//通常スキルで上書きできない固定スキル
	private void SetStaticFriendBuff(LeaderSkillMasterModel lSkill, GameUtility.UnitStand stand, int bitmask)
	{
		if(lSkill == null)
			return;
	
		// Same as SetStaticBuff but sets the friend flag.
		bool isActivated = SetStaticBuffExec(lSkill, bitmask);
		if(isActivated) {
			if (UnityUtility.isPlayer(stand)) GamePlayManager.Instance.Player.IsStaticFriendLeaderSkill = true;
			else GamePlayManager.Instance.Enemy.IsStaticFriendLeaderSkill = true;
		}
	}

	/// <summary>
	/// Only BonusUp slots act here: each selected one adds its first value as the amount with its
	/// second value as the reward kind, and the result tells whether any did.
	/// </summary>
	private bool SetStaticBuffExec(LeaderSkillMasterModel lSkill, int bitmask)
	{
		bool isActivated = false;
		if(lSkill == null)
			return false;

		if(lSkill.type1 == BuffType.BonusUp && (bitmask & 1) != 0) {
			AddBonusUpLeaderSkill(lSkill.val11, lSkill.val12);
			isActivated = true;
		}
		if(lSkill.type2 == BuffType.BonusUp && (bitmask & 2) != 0) {
			AddBonusUpLeaderSkill(lSkill.val21, lSkill.val22);
			isActivated = true;
		}
		if(lSkill.type3 == BuffType.BonusUp && (bitmask & 4) != 0) {
			AddBonusUpLeaderSkill(lSkill.val31, lSkill.val32);
			isActivated = true;
		}
		
		return isActivated;
	}
	
	private void AddBonusUpLeaderSkill(int amount, int rewardKind)
	{
		// rewardKind selects the reward kind: 1 coins, 2 tickets, 3 experience; any other value adds
		// nothing.
		switch(rewardKind) {
		case 1:
			GamePlayManager.Instance.AddLeaderSkillCoinBonus(amount);
			break;
		case 2:
			GamePlayManager.Instance.AddLeaderSkillTicketBonus(amount);
			break;
		case 3:
			GamePlayManager.Instance.AddLeaderSkillExpBonus(amount);
			break;
		}
	}

}

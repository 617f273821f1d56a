/*
 * Computes leader-skill and friend-leader-skill modifiers for one unit model: attack, combo,
 * critical, dodge, defense, drain, stun and regeneration factors. Build binds a GameUnitModel and
 * an optional FieldRootController, then snapshots the current status flags into the model's Before
 * fields; UpdateStatus refreshes that snapshot. Most queries go through IsEnable, which needs an
 * active slot in the player or enemy leader-skill master and the matching flag in the model's
 * status helper. They then read integer parameters from the model's two-dimensional value tables.
 * Most rates are hundredths returned divided by 100, with 1 as neutral; matches can raise the
 * model's skill-on flags.
 */
using System;
using UnityEngine;

public class UnitLeaderSkillHelper
{
	/// <summary>
	/// Every property and rate method reads or writes through this model, so it must be set before
	/// any other member is used.
	/// </summary>
	private GameUnitModel model;


	/// <summary>
	/// Read only by the trap-count section of GetAtkRate, which is skipped entirely when this is
	/// null.
	/// </summary>
	private FieldRootController fieldRoot;

	/// <summary>
	/// Private, so instances come only from Build, which assigns the model before the status
	/// snapshot is taken.
	/// </summary>
	private UnitLeaderSkillHelper()
	{

	}

	/// <summary>
	/// Replacing the model here does not refresh the Before snapshots; call UpdateStatus afterward
	/// if IsEnableBefore should answer for the new model.
	/// </summary>
	public GameUnitModel Model
	{
		get
		{
			return this.model;
		}
		set
		{
			this.model = value;
		}
	}

	/// <summary>
	/// _modelを対象にしたUnitLeaderSkillHelperを返す
	/// </summary>
	public static UnitLeaderSkillHelper Build(GameUnitModel _model, FieldRootController _fieldRoot)
	{
		UnitLeaderSkillHelper helper = new UnitLeaderSkillHelper ();
		// Must come before the next two lines, because Status, StatusBefore, FriendStatus and
		// FriendStatusBefore all dereference the model.
		helper.model = _model;
		// The leader snapshot is filled in place through CopyFrom, while the friend snapshot is
		// set by assignment through the FriendStatusBefore setter on the model.
		helper.StatusBefore.CopyFrom (helper.Status);
		helper.FriendStatusBefore = helper.FriendStatus;
		helper.fieldRoot = _fieldRoot;

		return helper;
	}

	/// <summary>
	/// Takes the same snapshot Build takes, so IsEnableBefore answers from the flags as they are
	/// now until the next call.
	/// </summary>
	public void UpdateStatus ()
	{
		// 加える度に更新
		StatusBefore.CopyFrom(Status);
		FriendStatusBefore = FriendStatus;
	}

	public BuffBitFlagHelper Status
	{
		get
		{
			return model.LeaderStatus;
		}
	}

	public BuffBitFlagHelper StatusBefore
	{
		get
		{
			return model.LeaderStatusBefore;
		}
	}

	/// <summary>
	/// Rows are chosen by GameUtility.GetBuffTypeIndex of a buff type; columns are per-buff
	/// parameter slots, of which this class reads indices 0 to 3.
	/// </summary>
	private int[,] StatusVal
	{
		get
		{
			return model.LeaderStatusVal;
		}
	}

	public BuffBitFlagHelper FriendStatus
	{
		get
		{
			return model.FriendLeaderStatus;
		}
	}

	public BuffBitFlagHelper FriendStatusBefore
	{
		get
		{
			return model.FriendLeaderStatusBefore;
		}
		set
		{
			model.FriendLeaderStatusBefore = value;
		}
	}

	/// <summary>
	/// Same layout as StatusVal, but holds the friend leader skill's parameters and is read through
	/// GetFValue.
	/// </summary>
	private int[,] FriendStatusVal
	{
		get
		{
			return model.FriendLeaderStatusVal;
		}
	}

	/// <summary>
	/// Picks the player or enemy leader-skill master by the model's Stand, then checks its three
	/// type slots in order. A slot counts only when it is not None, equals checkType and that
	/// side's matching interval counter is 0. Returns false when the master is null or no slot
	/// qualifies. Example: type1 matches with LeaderSkillInterval at 2 but type2 also matches with
	/// LeaderSkillInterval2 at 0, so the result is true.
	/// </summary>
	private bool EnableLeaderSkill(BuffType checkType)
	{
		if(UnityUtility.isPlayer(model.Stand))
		{
			LeaderSkillMasterModel leaderSkillModel = LeaderSkillHelper.GetPlayerLeaderSkill ();

			if (leaderSkillModel == null) {
				return false;
			}

			if (leaderSkillModel.type1 != BuffType.None && leaderSkillModel.type1 == checkType && GamePlayManager.Instance.Player.LeaderSkillInterval == 0)
			{
				return true;
			}

			if (leaderSkillModel.type2 != BuffType.None && leaderSkillModel.type2 == checkType && GamePlayManager.Instance.Player.LeaderSkillInterval2 == 0)
			{
				return true;
			}

			if (leaderSkillModel.type3 != BuffType.None && leaderSkillModel.type3 == checkType && GamePlayManager.Instance.Player.LeaderSkillInterval3 == 0)
			{
				return true;
			}
		}
		else
		{
			LeaderSkillMasterModel leaderSkillModel = LeaderSkillHelper.GetEnemyLeaderSkill ();

			if (leaderSkillModel == null) {
				return false;
			}

			if (leaderSkillModel.type1 != BuffType.None && leaderSkillModel.type1 == checkType && GamePlayManager.Instance.Enemy.LeaderSkillInterval == 0)
			{
				return true;
			}

			if (leaderSkillModel.type2 != BuffType.None && leaderSkillModel.type2 == checkType && GamePlayManager.Instance.Enemy.LeaderSkillInterval2 == 0)
			{
				return true;
			}

			if (leaderSkillModel.type3 != BuffType.None && leaderSkillModel.type3 == checkType && GamePlayManager.Instance.Enemy.LeaderSkillInterval3 == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same three-slot check as EnableLeaderSkill, run against the player's friend-leader master
	/// and the player's friend interval counters.
	/// </summary>
	private bool EnableFriendLeaderSkill(BuffType checkType)
	{
		// フレンドのリーダースキルは敵ユニットには効果なし
		if (UnityUtility.isPlayer (model.Stand)) {
			LeaderSkillMasterModel leaderSkillModel = LeaderSkillHelper.GetPlayerFriendLeaderSkill ();

			if (leaderSkillModel == null) {
				return false;
			}

			if (leaderSkillModel.type1 != BuffType.None && leaderSkillModel.type1 == checkType && GamePlayManager.Instance.Player.FriendLeaderSkillInterval == 0)
			{
				return true;
			}

			if (leaderSkillModel.type2 != BuffType.None && leaderSkillModel.type2 == checkType && GamePlayManager.Instance.Player.FriendLeaderSkillInterval2 == 0)
			{
				return true;
			}

			if (leaderSkillModel.type3 != BuffType.None && leaderSkillModel.type3 == checkType && GamePlayManager.Instance.Player.FriendLeaderSkillInterval3 == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Selects which side IsEnable and IsEnableBefore report; All returns true when either side
	/// qualifies.
	/// </summary>
	public enum Order
	{
		All,
		Leader,
		Friend,
	}

	/// <summary>
	/// A side qualifies only when its skill slot is active and its current status helper also has
	/// the flag set. Both sides are always evaluated, even when order asks for just one.
	/// </summary>
	public bool IsEnable(BuffType buffType,Order order = Order.All)
	{
		bool leader = EnableLeaderSkill(buffType) && Status.IsEnable (buffType);
		bool friend = EnableFriendLeaderSkill(buffType) && FriendStatus.IsEnable (buffType);
		switch (order) {
		case Order.Leader: return leader;
		case Order.Friend: return friend;
		}

		return leader || friend;
	}

	/// <summary>
	/// Same rule as IsEnable, but tests the flags of the snapshot from Build or UpdateStatus while
	/// still using the current interval counters.
	/// </summary>
	public bool IsEnableBefore(BuffType buffType,Order order = Order.All)
	{
		bool leader = EnableLeaderSkill(buffType) && StatusBefore.IsEnable (buffType);
		bool friend = EnableFriendLeaderSkill(buffType) && FriendStatusBefore.IsEnable (buffType);
		switch (order) {
		case Order.Leader: return leader;
		case Order.Friend: return friend;
		}

		return leader || friend;
	}

	/// <summary>
	/// Convert.ChangeType throws InvalidCastException when T cannot take an int and
	/// OverflowException when the value does not fit, e.g. 300 as byte. No enable check is made
	/// here; callers test IsEnable first.
	/// </summary>
	public T GetValue<T>(BuffType buffType, int index)
	{
		return (T)Convert.ChangeType(StatusVal [GameUtility.GetBuffTypeIndex(buffType), index], typeof(T));
	}

	/// <summary>
	/// Returns the raw table entry without any enable check.
	/// </summary>
	public int GetValue(BuffType buffType, int index)
	{
		return StatusVal [GameUtility.GetBuffTypeIndex(buffType), index];
	}

	public T GetFValue<T>(BuffType buffType, int index)
	{
		return (T)Convert.ChangeType(FriendStatusVal [GameUtility.GetBuffTypeIndex(buffType), index], typeof(T));
	}

	public int GetFValue(BuffType buffType, int index)
	{
		return FriendStatusVal [GameUtility.GetBuffTypeIndex(buffType), index];
	}

	/// <summary>
	/// Slot 0 of DrainByCombo for the chosen side, or 0 when that side is not enabled;
	/// GetDrainComboNum reads slot 1 the same way.
	/// </summary>
	public int GetDrainRate(bool isFriendLS) 
	{
		return isFriendLS ?
			(IsEnable (BuffType.DrainByCombo, Order.Friend) ? GetFValue (BuffType.DrainByCombo, 0) : 0) :
			(IsEnable (BuffType.DrainByCombo, Order.Leader) ? GetValue (BuffType.DrainByCombo, 0) : 0);
	}

	public int GetDrainComboNum(bool isFS)
	{
		return (isFS ?
			(IsEnable (BuffType.DrainByCombo, Order.Friend) ? GetFValue (BuffType.DrainByCombo, 1) : 0) :
			(IsEnable (BuffType.DrainByCombo, Order.Leader) ? GetValue (BuffType.DrainByCombo, 1) : 0));
	}

	/// <summary>
	/// Combines five groups of leader and friend conditions into one multiplier. AtkUp values from
	/// both sides are summed, and the trap section scales that sum. The HP, recovery-turn and
	/// status groups each sum their own percentages and are applied as separate factors at the end.
	/// Each step truncates to int.
	/// </summary>
	public double GetAtkRate(UnitController unit, bool onAnim = false)
	{
		int rate = 0;
		int upRateTotal = 0;
		#region 普通に攻撃UP
		if(IsEnable(BuffType.AtkUp, Order.Leader))
		{
			upRateTotal += GetValue (BuffType.AtkUp, 0);
			if (onAnim) {
				model.IsLeaderSkillOn = true;
			}
		}
		if (IsEnable (BuffType.AtkUp, Order.Friend))
		{
			upRateTotal += GetFValue (BuffType.AtkUp, 0);
			if (onAnim) {
				model.IsFriendLeaderSkillOn = true;
			}
		}
		#endregion

		#region HP条件
		// HpRemainDmgUp (IsHpAndOver) and HpRemainLowDmgUp (IsHpAndUnder) from both sides all add
		// into this one total, which becomes a single factor. Example: leader 150 plus friend 200
		// gives hpRate 350, so rate is multiplied by 3.5.
		int hpRate = 0;
		if (IsEnable (BuffType.HpRemainDmgUp, Order.Leader))
		{
			// For each side, the threshold in slot 3 with rate in slot 2 is tried first. Only when
			// that threshold is 0 or not met is the pair in slots 1 and 0 tried, so each side adds
			// at most one rate here.
			bool done = false;
			int hr = GetValue (BuffType.HpRemainDmgUp, 3);
			if (hr > 0) {
				if (SkillHelper.IsHpAndOver (unit.Hp, unit.MaxHp, hr)) {
					done = true;
					hpRate += GetValue (BuffType.HpRemainDmgUp, 2);
					if (onAnim) {
						model.IsLeaderSkillOn = true;
					}
				}
			}
			if (!done) {
				hr = GetValue (BuffType.HpRemainDmgUp, 1);
                if (hr > 0)
                {
                    if (SkillHelper.IsHpAndOver(unit.Hp, unit.MaxHp, hr))
                    {
                        hpRate += GetValue(BuffType.HpRemainDmgUp, 0);
                        if (onAnim)
                        {
                            model.IsLeaderSkillOn = true;
                        }
                    }
                }
			}
		}
		if (IsEnable (BuffType.HpRemainDmgUp, Order.Friend))
		{
			bool done = false;
			int hr = GetFValue (BuffType.HpRemainDmgUp, 3);
			if (hr > 0) {
				if (SkillHelper.IsHpAndOver (unit.Hp, unit.MaxHp, hr)) {
					done = true;
					hpRate += GetFValue (BuffType.HpRemainDmgUp, 2);
					if (onAnim) {
						model.IsFriendLeaderSkillOn = true;
					}
				}
			}
			if (!done) {
				hr = GetFValue (BuffType.HpRemainDmgUp, 1);
                if (hr > 0)
                {
                    if (SkillHelper.IsHpAndOver(unit.Hp, unit.MaxHp, hr))
                    {
                        hpRate += GetFValue (BuffType.HpRemainDmgUp, 0);
                        if (onAnim)
                        {
                            model.IsFriendLeaderSkillOn = true;
                        }
                    }
                }
			}
		}

		// The low-HP variant uses the same slot pairs and fallback order, but compares with
		// IsHpAndUnder.
		if (IsEnable (BuffType.HpRemainLowDmgUp, Order.Leader))
		{
			bool done = false;
			int hr = GetValue (BuffType.HpRemainLowDmgUp, 3);
			if (hr > 0) {
				if (SkillHelper.IsHpAndUnder (unit.Hp, unit.MaxHp, hr)) {
					done = true;
					hpRate += GetValue (BuffType.HpRemainLowDmgUp, 2);
					if (onAnim) {
						model.IsLeaderSkillOn = true;
					}
				}
			}
			if (!done) {
				hr = GetValue (BuffType.HpRemainLowDmgUp, 1);
                if (hr > 0)
                {
                    if (SkillHelper.IsHpAndUnder(unit.Hp, unit.MaxHp, hr))
                    {
                        hpRate += GetValue(BuffType.HpRemainLowDmgUp, 0);
                        if (onAnim)
                        {
                            model.IsLeaderSkillOn = true;
                        }
                    }
                }
			}
		}
		if (IsEnable (BuffType.HpRemainLowDmgUp, Order.Friend))
		{
			bool done = false;
			int hr = GetFValue (BuffType.HpRemainLowDmgUp, 3);
			if (hr > 0) {
				if (SkillHelper.IsHpAndUnder (unit.Hp, unit.MaxHp, hr)) {
					done = true;
					hpRate += GetFValue (BuffType.HpRemainLowDmgUp, 2);
					if (onAnim) {
						model.IsFriendLeaderSkillOn = true;
					}
				}
			}
			if (!done) {
				hr = GetFValue (BuffType.HpRemainLowDmgUp, 1);
                if (hr > 0)
                {
                    if (SkillHelper.IsHpAndUnder(unit.Hp, unit.MaxHp, hr))
                    {
                        hpRate += GetFValue(BuffType.HpRemainLowDmgUp, 0);
                        if (onAnim)
                        {
                            model.IsFriendLeaderSkillOn = true;
                        }
                    }
                }
			}
		}
		#endregion

		#region 回復ターン条件
		int hpTurnRate = 0;
		// Needs the model's leader-side turn counter above zero as well as the enabled skill; slot
		// 0 must be positive, and slot 1 is the percentage added.
		if (model.HpRecoveryAtkUpTurnLS > 0 && IsEnable (BuffType.HpRecoveryAtkUp, Order.Leader))
		{
			int turn = GetValue (BuffType.HpRecoveryAtkUp, 0);
			if (turn > 0) {
				hpTurnRate += GetValue (BuffType.HpRecoveryAtkUp, 1);
				if (onAnim) {
					model.IsLeaderSkillOn = true;
				}
			}
		}
		// The friend side is gated by its own counter, HpRecoveryAtkUpTurnFS, independently of the
		// leader side.
		if (model.HpRecoveryAtkUpTurnFS > 0 && IsEnable (BuffType.HpRecoveryAtkUp, Order.Friend))
		{
			int turn = GetFValue (BuffType.HpRecoveryAtkUp, 0);
			if (turn > 0) {
				hpTurnRate += GetFValue (BuffType.HpRecoveryAtkUp, 1);
				if (onAnim) {
					model.IsFriendLeaderSkillOn = true;
				}
			}
		}
		#endregion

		#region 状態異常条件
		int buffRate = 0;
		// Slot 1 is a bit mask over BuffType values 0 to 30, and slot 2 covers values 32 to 62
		// through i + 32. Slot 3 uses bit 0 for HasBind and bit 1 for SkillCharging. The first
		// match adds slot 0 once, and done stops further checks for this side. Example: slot 1 of
		// 0b100 with the unit holding BuffType 2 adds slot 0 and skips slots 2 and 3.
		if (IsEnable (BuffType.StatusAtkUp, Order.Leader))
		{
			// BuffType
			int bitFlag1 = GetValue (BuffType.StatusAtkUp, 1);
			bool done = false;
			if (bitFlag1 > 0) {
				for (int i = 0; i < 31; i++)
				{
					if ((bitFlag1 & (1 << i)) != 0 && unit.HasBuffFixed((BuffType)i))
					{
						done = true;
						buffRate += GetValue (BuffType.StatusAtkUp, 0);
						if (onAnim) {
							model.IsLeaderSkillOn = true;
						}
						break;
					}
				}
			}
			if (!done) {
				int bitFlag2 = GetValue (BuffType.StatusAtkUp, 2);
				if (bitFlag2 > 0) {
					for (int i = 0; i < 31; i++)
					{
						if ((bitFlag2 & (1 << i)) != 0 && unit.HasBuffFixed((BuffType)(i + 32)))
						{
							done = true;
							buffRate += GetValue (BuffType.StatusAtkUp, 0);
							if (onAnim) {
								model.IsLeaderSkillOn = true;
							}
							break;
						}
					}
				}
			}

            if (!done)
            {
                int bitFlag3 = GetValue(BuffType.StatusAtkUp, 3);
                if (bitFlag3 > 0)
                {
                    if ((bitFlag3 & 1) != 0 && unit.HasBind)
                    {
                        done = true;
                        buffRate += GetValue(BuffType.StatusAtkUp, 0);
                        if (onAnim)
                        {
                            model.IsLeaderSkillOn = true;
                        }
                    }
                    if (!done)
                    {
                        if (unit.SkillCharging && (bitFlag3 & 2) != 0)
                        {
                            done = true;
                            buffRate += GetValue(BuffType.StatusAtkUp, 0);
                            if (onAnim)
                            {
                                model.IsLeaderSkillOn = true;
                            }
                        }
                    }
                }

            }
        }
        // The friend side mirrors the leader checks through GetFValue and raises the friend flag
        // instead.
        if (IsEnable(BuffType.StatusAtkUp, Order.Friend))
		{
			// BuffType
			int bitFlag1 = GetFValue (BuffType.StatusAtkUp, 1);
			bool done = false;
			if (bitFlag1 > 0) {
				for (int i = 0; i < 31; i++)
				{
					if ((bitFlag1 & (1 << i)) != 0 && unit.HasBuffFixed((BuffType)i))
					{
						done = true;
						buffRate += GetFValue (BuffType.StatusAtkUp, 0);
						if (onAnim) {
							model.IsFriendLeaderSkillOn = true;
						}
						break;
					}
				}
			}
			if (!done) {
				int bitFlag2 = GetFValue (BuffType.StatusAtkUp, 2);
				if (bitFlag2 > 0) {
					for (int i = 0; i < 31; i++)
					{
						if ((bitFlag2 & (1 << i)) != 0 && unit.HasBuffFixed((BuffType)(i + 32)))
						{
							done = true;
							buffRate += GetFValue (BuffType.StatusAtkUp, 0);
							if (onAnim) {
								model.IsFriendLeaderSkillOn = true;
							}
							break;
						}
					}
				}
			}
            if (!done)
            {
                int bitFlag3 = GetFValue(BuffType.StatusAtkUp, 3);
                if (bitFlag3 > 0)
                {
                    if ((bitFlag3 & 1) != 0 && unit.HasBind)
                    {
                        done = true;
                        buffRate += GetFValue(BuffType.StatusAtkUp, 0);
                        if (onAnim)
                        {
                            model.IsFriendLeaderSkillOn = true;
                        }
                    }
                    if (!done)
                    {
                        if (unit.SkillCharging && (bitFlag3 & 2) != 0)
                        {
                            done = true;
                            buffRate += GetFValue(BuffType.StatusAtkUp, 0);
                            if (onAnim)
                            {
                                model.IsFriendLeaderSkillOn = true;
                            }
                        }
                    }
                }
            }
		}
		#endregion

		#region 設置トラップリーダースキル
		int trapCnt = 0;
		int lsType = 0, fsType = 0;	
		int fsNum = 0;
		// Runs only with a field root and either side enabled. It walks every cell of the F_COL by
		// F_ROW grid and considers countable field skills whose master record is found.
		if (fieldRoot != null && IsEnable (BuffType.TrapCountPower))
		{
			for (int col = 0; col < GamePlayManager.F_COL; col++) {
				for (int row = 0; row < GamePlayManager.F_ROW; row++) {
				    FieldSkillController controller = fieldRoot.GetFieldSkillController (col, row);
				    if (controller != null && controller.IsCountable) {
				        SkillMasterModel skillModel = MasterManager.Instance.GetSkill (controller.Id);
				        if (skillModel != null) {
				            // fid comes from the skill's initial attribute resolved against the
				            // unit's Attr and is used below as a bit position.
				            int fid = FieldSkillController.GetFid (
				                skillModel,
				                FieldSkillController.GetInitAttr (skillModel, controller.Attr, unit.Attr, false)
				            );
				            if (IsEnable (BuffType.TrapCountPower, Order.Leader)) {
				                lsType = GetValue (BuffType.TrapCountPower, 1);
				                // A type mask of 0 counts every trap; otherwise bit fid must be
				                // set. Example: lsType 0b0110 counts fid 1 and 2 but not fid 0.
				                // Leader and friend counts are kept in separate variables.
				                if (lsType == 0 || (lsType & (1 << fid)) > 0) {
				                    trapCnt++;
				                    if (onAnim) {
				                        model.IsLeaderSkillOn = true;
				                    }
				                }
				            }
				            if (IsEnable (BuffType.TrapCountPower, Order.Friend)) {
				                fsType = GetFValue (BuffType.TrapCountPower, 1);
				                if (fsType == 0 || (fsType & (1 << fid)) > 0) {
				                    fsNum++;
				                    if (onAnim) {
				                        model.IsFriendLeaderSkillOn = true;
				                    }
				                }
				            }
				        }
				    }
				}
			}
			if (trapCnt + fsNum > 0) {
				int trapLsRate = 0;
				int trapFsRate = 0;
				if (IsEnable (BuffType.TrapCountPower, Order.Leader)) {
					trapLsRate = GetValue (BuffType.TrapCountPower, 0);					
				}
				if (IsEnable (BuffType.TrapCountPower, Order.Friend)) {
					trapFsRate = GetFValue (BuffType.TrapCountPower, 0);
				}
				// Each counted trap adds its side's slot 0 to a base of 100, and the result scales
				// the AtkUp sum, or 100 when there is none. Example: no AtkUp and three leader
				// traps at 20 give trapRate 160, so upRateTotal becomes 160.
				int trapRate = 100 + trapCnt * trapLsRate + fsNum * trapFsRate;
				upRateTotal = (int)((upRateTotal == 0 ? 100 : upRateTotal) * ((float)trapRate / 100));
			}
		}
		#endregion

		// 100 is the neutral base when neither AtkUp nor traps contributed.
		rate = upRateTotal == 0 ? 100 : upRateTotal;

		if (hpRate > 0) {
			// Each factor truncates after the float multiply. Example: rate 180 with hpRate 150
			// gives 270, so the method returns 2.7.
			rate = (int)(rate * ((float)hpRate / 100));
		}

		if (hpTurnRate > 0) {
			rate = (int)(rate * ((float)hpTurnRate / 100));
		}

		if (buffRate > 0) {
			rate = (int)(rate * ((float)buffRate / 100));
		}
	
		// Totals under 100, e.g. 80 from a factor below 100, return 1 rather than 0.8, so the
		// result never drops below 1.
		return rate < 100 ? 1 : ((double)rate / 100);
	}

	/// <summary>
	/// Sums both sides' AddAtk slot 0. A sum of 0 returns 1, otherwise the sum over 100; no
	/// skill-on flags are set.
	/// </summary>
	public float GetAddAtkRate()
	{
		int rate = 0;

		if (IsEnable (BuffType.AddAtk,Order.Leader)) {
			rate += GetValue (BuffType.AddAtk, 0);
		}
		if (IsEnable (BuffType.AddAtk,Order.Friend)) {
			rate += GetFValue (BuffType.AddAtk, 0);
		}

		if (rate == 0) {
			return 1;
		}

		return (float)rate / 100;
	}

	/// <summary>
	/// With isCombo false, the rate is 1 regardless of any skill.
	/// </summary>
	public float GetComboRate(int combo, bool isCombo, bool onAnim = false)
	{
		if (!isCombo) {
			return 1;
		}

		int rate = 0;
		bool done = false;

		// For each side, OverCombo is checked first; when its combo requirement in slot 1 is met,
		// Combo is skipped. The two sides add. Example: combo 5, leader OverCombo needs 6 and
		// Combo needs 3 at 120, friend OverCombo needs 4 at 200, giving 320 and a return of 3.2.
		if (IsEnable (BuffType.OverCombo, Order.Leader)) {
			int needCombo = GetValue (BuffType.OverCombo, 1);
			if (combo >= needCombo) {
				rate += GetValue (BuffType.OverCombo, 0);
				done = true;
				if (onAnim) {
					model.IsLeaderSkillOn = true;
				}
			}
		}
		if (!done && IsEnable (BuffType.Combo, Order.Leader)) {
			int needCombo = GetValue (BuffType.Combo, 1);
			if (combo >= needCombo) {
				rate += GetValue (BuffType.Combo, 0);
				if (onAnim) {
					model.IsLeaderSkillOn = true;
				}
			}
		}

		// Reset so the friend side's Combo check does not depend on the leader's OverCombo result.
		done = false;
		if (IsEnable (BuffType.OverCombo, Order.Friend)) {
			int needCombo = GetFValue (BuffType.OverCombo, 1);
			if (combo >= needCombo) {
				rate += GetFValue (BuffType.OverCombo, 0);
				done = true;
				if (onAnim) {
					model.IsFriendLeaderSkillOn = true;
				}
			}
		}
		if (!done && IsEnable (BuffType.Combo, Order.Friend)) {
			int needCombo = GetFValue (BuffType.Combo, 1);
			if (combo >= needCombo) {
				rate += GetFValue (BuffType.Combo, 0);
				if (onAnim) {
					model.IsFriendLeaderSkillOn = true;
				}
			}
		}

		if (rate == 0) {
			return 1;
		}

		return (float)rate / 100;
	}

	/// <summary>
	/// 状態異常変換
	/// BadStatusTargetRate
	/// </summary>
	public int GetBadStatusTargetRate(UnitController defender, UnitController atkUnit, bool onAnim )
	{
		// Returns an integer percentage: 100 when nothing matched, otherwise the plain sum of the
		// matched slot 0 values with no base added. Each side is gated by the attacker's
		// HasBadStateAssalt or HasBadStateAssaltF rather than by IsEnable. It tests the defender's
		// state with the same slot 1, 2 and 3 layout as StatusAtkUp in GetAtkRate.
		int rate = 0;

		if (atkUnit.HasBadStateAssalt)
		{
			// BuffType
			int bitFlag1 = GetValue (BuffType.BadStatusAtkUp, 1);
			bool done = false;
			if (bitFlag1 > 0) {
				for (int i = 0; i < 31; i++)
				{
					if ((bitFlag1 & (1 << i)) != 0 && (defender.HasBuffFixed((BuffType)i)))
					{
						done = true;
						rate += GetValue (BuffType.BadStatusAtkUp, 0);
						if (onAnim) {
							model.IsLeaderSkillOn = true;
						}
						break;
					}
				}
			}
			if (!done) {
				int bitFlag2 = GetValue (BuffType.BadStatusAtkUp, 2);
				if (bitFlag2 > 0) {
					for (int i = 0; i < 31; i++)
					{
						if ((bitFlag2 & (1 << i)) != 0 && (defender.HasBuffFixed((BuffType)(i + 32))))
						{
							done = true;
							rate += GetValue (BuffType.BadStatusAtkUp, 0);
							if (onAnim) {
								model.IsLeaderSkillOn = true;
							}
							break;
						}
					}
				}
			}
			if (!done) {
				int bitFlag3 = GetValue (BuffType.BadStatusAtkUp, 3);
				if (bitFlag3 > 0) {
					if ((bitFlag3 & 1) != 0 && defender.HasBind)
					{
						done = true;
						rate += GetValue (BuffType.BadStatusAtkUp, 0);
						if (onAnim) {
							model.IsLeaderSkillOn = true;
						}
					}
					if (!done)
					{
						if (defender.SkillCharging && (bitFlag3 & 2) != 0)
						{
							done = true;
							rate += GetValue (BuffType.BadStatusAtkUp, 0);
							if (onAnim) {
								model.IsLeaderSkillOn = true;
							}
						}
					}
				}
			}
		}

		// The friend side uses the attacker's separate flag and GetFValue, and adds to the same
		// total.
		if (atkUnit.HasBadStateAssaltF)
		{
			// BuffType
			int bitFlag1 = GetFValue (BuffType.BadStatusAtkUp, 1);
			bool done = false;
			if (bitFlag1 > 0) {
				for (int i = 0; i < 31; i++)
				{
					if ((bitFlag1 & (1 << i)) != 0 && defender.HasBuffFixed((BuffType)i))
					{
						done = true;
						rate += GetFValue (BuffType.BadStatusAtkUp, 0);
						if (onAnim) {
							model.IsFriendLeaderSkillOn = true;
						}
						break;
					}
				}
			}
			if (!done) {
				int bitFlag2 = GetFValue (BuffType.BadStatusAtkUp, 2);
				if (bitFlag2 > 0) {
					for (int i = 0; i < 31; i++)
					{
						if ((bitFlag2 & (1 << i)) != 0 && defender.HasBuffFixed((BuffType)(i + 32)))
						{
							done = true;
							rate += GetFValue (BuffType.BadStatusAtkUp, 0);
							if (onAnim) {
								model.IsFriendLeaderSkillOn = true;
							}
							break;
						}
					}
				}
			}
			if (!done) {
				int bitFlag3 = GetFValue (BuffType.BadStatusAtkUp, 3);
				if (bitFlag3 > 0) {
					if ((bitFlag3 & 1) != 0 && defender.HasBind)
					{
						done = true;
						rate += GetFValue (BuffType.BadStatusAtkUp, 0);
						if (onAnim) {
							model.IsFriendLeaderSkillOn = true;
						}
					}
					if (!done)
					{
						if (defender.SkillCharging && (bitFlag3 & 2) != 0)
						{
							done = true;
							rate += GetFValue (BuffType.BadStatusAtkUp, 0);
							if (onAnim) {
								model.IsFriendLeaderSkillOn = true;
							}
						}
					}
				}
			}
		}


		if (rate == 0) {
			return 100;
		}

		return rate;
	}

	/// <summary>
	/// スタンしてる時のダメージ量
	/// </summary>
	public float GetStunTargetDmgRate(UnitController defender, bool onAnim = false)
	{
		// A null or non-stunned defender returns 1 before any skill lookup.
		if (defender == null || !defender.IsStun) {
			return 1;
		}

        int rate = 0;
        if (IsEnable(BuffType.StunningDmgUp, Order.Leader))
        {
            rate = GetValue(BuffType.StunningDmgUp, 0);
        }
        int friendRate = 0;
        if (IsEnable(BuffType.StunningDmgUp, Order.Friend))
        {
            friendRate = GetFValue(BuffType.StunningDmgUp, 0);
        }

        if (rate == 0 && friendRate == 0)
        {
            return 1;
        }

        // When both sides have a value they add, e.g. 150 and 50 give 2.0; a single side returns
        // its own value over 100.
        if (rate != 0 && friendRate != 0)
        {
            if (onAnim)
            {
                model.IsLeaderSkillOn = true;
                model.IsFriendLeaderSkillOn = true;
            }
            return (float)(rate + friendRate) / 100;
        }

        if (rate != 0)
        {
            if (onAnim)
            {
                model.IsLeaderSkillOn = true;
            }
            return (float)rate / 100;
        }

        if (friendRate != 0)
        {
            if (onAnim)
            {
                model.IsFriendLeaderSkillOn = true;
            }
            return (float)friendRate / 100;
        }

        return 1;
	}

	public float GetAttrComboRate(int attrs, bool isCombo, bool onAnim = false)
	{
		if (!isCombo) {
			return 1;
		}

		// For each side, the slot 1 mask must include the bit of the model's own Attr. Every one
		// of bits 0 to 4 set in the mask must also be set in attrs, or that side's rate becomes 0.
		// Example: mask 0b00101 with model Attr 2 keeps the rate for attrs 0b00111 but drops it
		// for attrs 0b00011.
		int rate = 0;
		// AttrCombo（属性指定）
		if (IsEnable (BuffType.AttrCombo, Order.Leader))
		{
			int bitFlag = GetValue (BuffType.AttrCombo, 1);
			if ((bitFlag & (1 << (int)model.Attr)) > 0) {
				rate = GetValue (BuffType.AttrCombo, 0);

				for (int i = 0; i < 5; i++) {
					int attr = 1 << i;
					if ((bitFlag & attr) > 0 && ((attrs & attr) <= 0)) {
						rate = 0;
						break;
					}
				}
			}
		}

		int friendRate = 0;
		// フレンド側
		if (IsEnable (BuffType.AttrCombo, Order.Friend))
		{
			int bitFlag = GetFValue (BuffType.AttrCombo, 1);
			if ((bitFlag & (1 << (int)model.Attr)) > 0) {
				friendRate = GetFValue (BuffType.AttrCombo, 0);

				for (int i = 0; i < 5; i++) {
					int attr = 1 << i;
					if ((bitFlag & attr) > 0 && ((attrs & attr) <= 0)) {
						friendRate = 0;
						break;
					}
				}
			}
		}

		// The sides combine by addition, with the same flag handling as GetStunTargetDmgRate.
		if (rate == 0 && friendRate == 0)
		{
			return 1;
		}

		if (rate != 0 && friendRate != 0)
		{
			if (onAnim)
			{
				model.IsLeaderSkillOn = true;
				model.IsFriendLeaderSkillOn = true;
			}
			return (float)(rate + friendRate) / 100;
		}

		if (rate != 0)
		{
			if (onAnim)
			{
				model.IsLeaderSkillOn = true;
			}
			return (float)rate / 100;
		}

		if (friendRate != 0)
		{
			if (onAnim)
			{
				model.IsFriendLeaderSkillOn = true;
			}
			return (float)friendRate / 100;
		}

        return 1;
	}

	/// <summary>
	/// Sums both sides' CriticalUp slot 0. A sum of 0 returns 1, otherwise the sum over 100; no
	/// flags are raised.
	/// </summary>
	public float GetCriticalUpRate()
	{
		int rate = 0;

		if (IsEnable (BuffType.CriticalUp, Order.Leader)) {
			rate += GetValue (BuffType.CriticalUp, 0);
		}
		if (IsEnable (BuffType.CriticalUp, Order.Friend)) {
			rate += GetFValue (BuffType.CriticalUp, 0);
		}

		if (rate == 0) {
			return 1;
		}

		return (float)rate / 100;
	}

	/// <summary>
	/// Unlike the other rates, this returns 0 rather than 1 when nothing is set. Values are summed
	/// either way, but flags are raised only when isCritical is true.
	/// </summary>
	public float GetCriticalRate(bool isCritical)
	{
		int rate = 0;

		if (IsEnable (BuffType.CriticalVal, Order.Leader)) {
			rate += GetValue (BuffType.CriticalVal, 0);
			if (isCritical) {
				model.IsLeaderSkillOn = true;
			}
		}
		if (IsEnable (BuffType.CriticalVal, Order.Friend)) {
			rate += GetFValue (BuffType.CriticalVal, 0);
			if (isCritical) {
				model.IsFriendLeaderSkillOn = true;
			}
		}

		if (rate > 0) {
			return (float)rate / 100;
		}

		return 0;
	}

	/// <summary>
	/// Each side defaults to 100 and is replaced by its slot 0 when isForceAllAttr is set or the
	/// attr bit is in slot 1. The two sides multiply: for example, 50 and 80 give 0.4. Flags are
	/// raised on any match, with no onAnim guard.
	/// </summary>
	public double GetDefAttrRate(GameUtility.Attr attr, bool isForceAllAttr = false)
	{
		int rate = 100;

		if (IsEnable (BuffType.DmgAttr, Order.Leader)) {
			if (isForceAllAttr || (1 << (int)attr & GetValue(BuffType.DmgAttr,1)) > 0) {
				rate = GetValue (BuffType.DmgAttr, 0);
				model.IsLeaderSkillOn = true;
			}
		}

		int friendRate = 100;

		if (IsEnable (BuffType.DmgAttr, Order.Friend)) {
			if (isForceAllAttr || (1 << (int)attr & GetFValue(BuffType.DmgAttr,1)) > 0) {
				friendRate = GetFValue (BuffType.DmgAttr, 0);
				model.IsFriendLeaderSkillOn = true;
			}
		}

		return ((float)rate / 100) * ((float)friendRate / 100);
	}

	/// <summary>
	/// Returns the raw slot 0 of only the chosen side, or 0 when it is disabled; GetDodgeDecValue
	/// works the same way for DodgeDec.
	/// </summary>
	public int GetDodgeIncValue(bool isFriend)
	{
		int rate = 0;

		if (!isFriend) {
			if (IsEnable (BuffType.DodgeInc, Order.Leader)) {
				rate += GetValue (BuffType.DodgeInc, 0);
			}
		}

		if (isFriend) {
			if (IsEnable (BuffType.DodgeInc, Order.Friend)) {
				rate += GetFValue (BuffType.DodgeInc, 0);
			}
		}

		return rate;
	}

	public int GetDodgeDecValue(bool isFriend)
	{
		int rate = 0;

		if (!isFriend) {
			if (IsEnable (BuffType.DodgeDec, Order.Leader)) {
				rate += GetValue (BuffType.DodgeDec, 0);
			}
		}
		if (isFriend) {
			if (IsEnable (BuffType.DodgeDec, Order.Friend)) {
				rate += GetFValue (BuffType.DodgeDec, 0);
			}
		}

		return rate;
	}

	/// <summary>
	/// Sums both sides' DodgeUp slot 0. A sum of 0 returns 1, otherwise the sum over 100.
	/// </summary>
	public float GetDodgeRate()
	{
		int rate = 0;

		if (IsEnable (BuffType.DodgeUp, Order.Leader)) {
			rate += GetValue (BuffType.DodgeUp, 0);
		}
		if (IsEnable (BuffType.DodgeUp, Order.Friend)) {
			rate += GetFValue (BuffType.DodgeUp, 0);
		}

		if (rate == 0) {
			return 1;
		}

		return (float)rate / 100;
	}

	// regene
	public Dmg GetRegeneA()
	{
		// Builds a Dmg from the long-cast slot 0 of each enabled side. Both regene methods raise
		// the skill-on flags whenever a side is enabled, regardless of animation.
		Dmg value = new Dmg(0);
		if (IsEnable (BuffType.RegeneA, Order.Leader)) {
			value += (long)GetValue (BuffType.RegeneA, 0);
			model.IsLeaderSkillOn = true;
		}
		if (IsEnable (BuffType.RegeneA, Order.Friend)) {
			value += (long)GetFValue (BuffType.RegeneA, 0);
			model.IsFriendLeaderSkillOn = true;
		}
		return value;
	}

	/// <summary>
	/// Same steps as GetRegeneA, reading RegeneB.
	/// </summary>
	public Dmg GetRegeneB()
	{
		Dmg value = new Dmg(0);
		if (IsEnable (BuffType.RegeneB, Order.Leader)) {
			value += (long)GetValue (BuffType.RegeneB, 0);
			model.IsLeaderSkillOn = true;
		}
		if (IsEnable (BuffType.RegeneB, Order.Friend)) {
			value += (long)GetFValue (BuffType.RegeneB, 0);
			model.IsFriendLeaderSkillOn = true;
		}
		return value;
	}
}

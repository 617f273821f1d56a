/*
 * Data carriers for a combat step. An AttackUnit records one attacker, its facing and its target
 * slots. An AddKnockBackUnit gathers such entries with damage, combo and attribute values, and
 * Attach builds each entry facing the reverse of the given direction. SkillReadyComparer sorts
 * units by SkillReady, highest first, with nulls last. StAttackData holds the defenders of an
 * attack and derives from them the list of TrampleTargets, giving each the damage direction of its
 * matching defender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct AttackUnit
{
	//攻撃ユニット
	public UnitController attacker;
	//攻撃ユニットの位置
	public GameUtility.MoveDir dir;
	//攻撃ユニットの位置
	public GameUtility.MoveDir fixedDir;
	//攻撃ユニット画像インデックス
	public int index;
	//攻撃対象
	public int targetIndex;
	//攻撃回数(ノックバック用)
	public int atkCnt;
	//いてつくはどう矢による攻撃或いは全方向攻撃か
	public bool isAwakenArrowAttack;
	//不意打ち
	public bool isSurprise;
	//防御対象がスタン状態か
	public bool isDefenderStunning;
	//いてつくはどうの上乗せダメージを与える
	public bool plus;
	//攻撃ダメージ方向
	public GameUtility.CmnDir dmgDir;

	/// <summary>
	/// Takes the surprise and stunned-defender flags from the caller; plus and isAwakenArrowAttack
	/// both come from _isAwakenArrow, and atkCnt always starts at 0.
	/// </summary>
	public AttackUnit(UnitController _unit, GameUtility.MoveDir _dir, GameUtility.MoveDir _fixedDir, int _index, int _targetIndex, bool _isSurprise, bool _isStanningTarget, GameUtility.CmnDir _dmgDir = GameUtility.CmnDir.None, bool _isAwakenArrow = false)
	{
		attacker = _unit;
		dir = _dir;
		index = _index;
		targetIndex = _targetIndex;
		atkCnt = 0;
		isSurprise = _isSurprise;
		isDefenderStunning = _isStanningTarget;

		plus = _isAwakenArrow;
		dmgDir = _dmgDir;
		fixedDir = _fixedDir;
		isAwakenArrowAttack = _isAwakenArrow;
	}

    /// <summary>
    /// Same as the other constructor, but isSurprise and isDefenderStunning are always false;
    /// callers set them on the copy afterwards if needed.
    /// </summary>
    public AttackUnit(
        UnitController _unit,
        GameUtility.MoveDir _dir,
        GameUtility.MoveDir _fixedDir,
        int _index,
        int _targetIndex,
        GameUtility.CmnDir _dmgDir = GameUtility.CmnDir.None,
        bool _isAwakenArrow = false)
	{
		attacker = _unit;
		dir = _dir;
		index = _index;
		targetIndex = _targetIndex;
		atkCnt = 0;
		isSurprise = false;
		isDefenderStunning = false;

		plus = _isAwakenArrow;
		dmgDir = _dmgDir;
		isAwakenArrowAttack = _isAwakenArrow;
		fixedDir = _fixedDir;
	}
}

public struct AddKnockBackUnit
{
	//コンボ確定(？)攻撃ユニットリスト
	public List<AttackUnit>			atkUnit;
	//ダメージ値
	public long						dmg;
	//通常攻撃回数
	public int						atkCnt;
	//ダンシングドッカン上乗せ回数
	public int						plusAtkCnt;
	//のこり回数
	public int						comboMax;
	//ダンシングドッカン上乗せ回数
	public int						plusComboMax;

	public int						buffComboMax;
	//継承スキルの有効属性1
	public GameUtility.Attr			attr;
	//継承スキルの有効属性2
	public GameUtility.Attr			sub1Attr;
	public int						sub1AttrLv;
	//継承スキルの折属性2
	public GameUtility.Attr			sub2Attr;
	public int						sub2AttrLv;

    public ISkillHandler handler;

	private static AddKnockBackUnit	empty_instance;

	private bool					empty;

	public AddKnockBackUnit(long _dmg, int _atkCnt, int _plusAtkCnt,
        int _comboMax, int _plusComboMax, int _buffComboMax,
        GameUtility.Attr _attr,
        GameUtility.Attr _sub1Attr, int _sub1AttrLv,
        GameUtility.Attr _sub2Attr, int _sub2AttrLv, ISkillHandler _handler = null)
	{
		// The list is a reference, so every copy of this struct adds to and reads the same list.
		atkUnit = new List<AttackUnit>(8);
		dmg = _dmg;
		atkCnt = _atkCnt;
		plusAtkCnt = _plusAtkCnt;
		comboMax = _comboMax;
		plusComboMax = _plusComboMax;
		buffComboMax = _buffComboMax;
		attr = _attr;
		sub1Attr = _sub1Attr;
		sub1AttrLv = _sub1AttrLv;
		sub2Attr = _sub2Attr;
		sub2AttrLv = _sub2AttrLv;
        handler = _handler;

		// A constructed value is never empty; only the Empty instance sets this flag.
		empty = false;
	}

	/// <summary>
	/// Stores the inverted direction in both dir and fixedDir, so an attacker given Up is recorded
	/// as facing Down.
	/// </summary>
	public void Attach(UnitController unit, GameUtility.MoveDir dir,
        int index, int targetIndex, bool isDefenderStunning = false)
	{
		//ノックバック攻撃力を作る
		GameUtility.MoveDir	mdir = GameUtility.GetInvertDir(dir);
		
		// The && skips IsAwakenArrow for units that are not awakened.
		bool				isAwakenArrow = unit.isAwaken && unit.IsAwakenArrow(mdir);
        AttackUnit          atkUnit = new AttackUnit(
            unit, mdir, mdir, index, targetIndex, 
            GameUtility.CmnDir.None, isAwakenArrow);
        // The constructor used here fixes this flag to false, so it is set on the value before it
        // is added.
        atkUnit.isDefenderStunning = isDefenderStunning;
		this.atkUnit.Add(atkUnit);
	}

	/// <summary>
	/// default(AddKnockBackUnit) has empty false, so the first read builds the zeroed instance and
	/// later reads return the cached one. buffComboMax and handler keep their defaults of 0 and
	/// null, and all callers share its list.
	/// </summary>
	public static AddKnockBackUnit Empty
	{
		get
		{
			if(!empty_instance.IsEmpty)
			{
				empty_instance = new AddKnockBackUnit()
				{
					atkUnit = new List<AttackUnit>(8),
					dmg = 0,
					atkCnt = 0,
					plusAtkCnt = 0,
					comboMax = 0,
					plusComboMax = 0,
					attr = GameUtility.Attr.None,
					sub1Attr = GameUtility.Attr.None,
					sub1AttrLv = 0,
					sub2Attr = GameUtility.Attr.None,
					sub2AttrLv = 0,
					empty = true,
				};
			}

			return empty_instance;
		}
	}

	public bool IsEmpty { get { return empty; } }
}

public class SkillReadyComparer : IComparer<UnitController>
{
	public int Compare(UnitController obj1, UnitController obj2)
	{
        if (obj1 == null && obj2 == null)
            return 0;
        if (obj1 == null)
            return 1;
        if (obj2 == null)
            return -1;
        // Operands are reversed for descending order: with SkillReady 3 for obj1 and 5 for obj2,
        // the result is positive, so obj2 sorts first.
        return obj2.SkillReady.CompareTo(obj1.SkillReady);
	}
}

public class TrampleTarget
{
	//現在の位置
	public int index;
	//被攻撃ユニット
	public UnitController unit;
	//忍耐のキザシを付与するためにUidの保持が必要
	public int defenderUid;
	//ダンシングドッカンの上乗せ回数
	public int plusAtkCnt;
	public bool isCritical;

	public bool isDodge;
	
	public bool isAwakenArrow;
	
	public int nAllCombos;
	
	public GameUtility.AttackType attackType;

	public GameUtility.CmnDir dmgDir;
	
	/// <summary>
	/// Counters and flags start cleared, attackType starts as Normal and dmgDir as None; only the
	/// unit, position, defender Uid and arrow flag come from the caller.
	/// </summary>
	public TrampleTarget(UnitController _unit, int _index, int _defenderUid, bool _isAwakenArrow)
	{
		unit = _unit;
		index = _index;
		defenderUid = _defenderUid;
		plusAtkCnt = 0;
		isCritical = false;
		isDodge = false;
		nAllCombos = 0;
		attackType = GameUtility.AttackType.Normal;
		dmgDir = GameUtility.CmnDir.None;
		isAwakenArrow = _isAwakenArrow;
	}
}

public struct StAttackData
{
	//誰をころがす。
	public List<TrampleTarget>trample1s
	{
		get
		{
			// A new list is built on every read.
			var trample1s = new List<TrampleTarget>(8);

			for(int i = 0; i < targets.Count; i++)
			{
				if(targets[i].trampleTarget != null)
				{
					trample1s.Add(targets[i].trampleTarget);
				}
			}
			// TrampleTarget is a class, so writing dmgDir here also changes the object held by the
			// defender. If several defenders share the Uid, the last one wins.
			for(int i = 0; i < trample1s.Count; i++)
			{
				for(int j = 0; j < targets.Count; j++)
				{
					// Each defender's unit must be non-null, since its Uid is read for every
					// comparison.
					if(trample1s[i].defenderUid == targets[j].unit.Uid)
					{
						trample1s[i].dmgDir = targets[j].dmgDir;
					}
				}
			}

			return trample1s;
		}
	}
	//誰を攻撃するか。
	public List<StDefender>targets;
	//自分がどっち方向を攻撃するか。

	public GameUtility.MoveDir dir;
}

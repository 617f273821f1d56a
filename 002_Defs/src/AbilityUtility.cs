/*
 * Stores unit abilities and buffs as bit flags, with a set of per-buff arrays alongside.
 * UnitAbilityHelper turns a unit's ability slots into set bits and can save or load its resume
 * words through ES2, one key per word in the form path_index. BuffBitFlagHelper adds BuffType
 * overloads over the integer bit operations of its base class. UnitBuffHelper keeps no buff data
 * of its own. It works on the flag set and the count, value, option, seal, unit and skill arrays
 * owned by a GameUnitModel: Attach writes every slot for a buff, and Detach clears every slot.
 * Buff durations are counted in half turns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ユニットの技を実現するヘルパークラス。
/// </summary>
public class UnitAbilityHelper : BitFlagHelper
{

    /// <summary>
    /// The word arrays hold needBits / nBit + 1 ints, so a partial last word still fits; when
    /// needBits is an exact multiple of nBit, the last word is spare.
    /// </summary>
    public UnitAbilityHelper(int needBits)
	{
        flags = new int[needBits / nBit + 1];
        resumeFlags = new int[needBits / nBit + 1];
	}

    /// <summary>
    /// ユニットのデータを取り、技フラグをを作成する
    /// </summary>
    public static UnitAbilityHelper Build(GameUnitModel model)
    {
        // The set is sized for passive skill ids up to SkillMax. A slot holding -1 is empty and
        // sets no bit, and two slots with the same id set the same single bit.
        UnitAbilityHelper abilities = new UnitAbilityHelper((int)GameWebAPI.PasSkillDataArray.SkillMax);
        if (model.Ability1 != -1)
            abilities.On(model.Ability1);
        if (model.Ability2 != -1)
            abilities.On(model.Ability2);
        if (model.Ability3 != -1)
            abilities.On(model.Ability3);
        return abilities;
    }

    /// <summary>
    /// Only resumeFlags is written, one int per key (path_0, path_1 and so on); flags is not saved.
    /// Nothing is written if either array is null.
    /// </summary>
    public void SaveDisk(string path)
    {
        if (flags == null || resumeFlags == null) return;
        for (int i = 0; i < resumeFlags.Length; i++)
        {
            ES2.Save(resumeFlags[i], string.Format("{0}_{1}", path, i));
        }
    }
    /// <summary>
    /// Reads SaveDisk's keys back into resumeFlags. Only word 0 decides the result: a missing or
    /// unreadable path_0 returns false before any word has changed. A missing or failing later key
    /// leaves that word as it was, and the method still returns true.
    /// </summary>
    public bool LoadDisk(string path)
    {
        if (flags == null || resumeFlags == null) return false;

        for (int i = 0; i < resumeFlags.Length; i++)
        {
            try
            {
                string url = path + "_" + i;
                if (ES2.Exists(url))
                {
                    resumeFlags[i] = (ES2.Load<int>(url));
                }
                else if (i == 0)
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                if (i == 0) return false;
            }
        }
        return true;
    }
}

/// <summary>
/// A flag set indexed by BuffType, with word arrays sized the same way as UnitAbilityHelper's.
/// </summary>
public class BuffBitFlagHelper : BitFlagHelper
{
    private static int[] allBitsArray;

    public BuffBitFlagHelper(int needBits)
    {
        flags = new int[needBits / nBit + 1];
        resumeFlags = new int[needBits / nBit + 1];
    }

    /// <summary>
    /// Builds one shared array holding 0 up to BuffType.End minus 1, which is every buff bit index,
    /// and caches it. Every caller gets that same instance after the first build.
    /// </summary>
    public static int[] AllBitsArray
    {
        get
        {
            if (allBitsArray == null || allBitsArray.Length == 0)
            {
                int buffTypeCount = (int)BuffType.End;
                allBitsArray = new int[buffTypeCount];

                for (int i = 0; i < buffTypeCount; i++)
                {
                    allBitsArray[i] = i;
                }
            }
            return allBitsArray;
        }
    }

    public void On(BuffType shiftBitBuffType)
    {
        base.On((int)shiftBitBuffType);
    }

    public void On(BuffType[] shiftBitsBuffType)
    {
        for (int i = 0; i < shiftBitsBuffType.Length; i++)
        {
            On(shiftBitsBuffType[i]);
        }
    }

    public bool IsEnable(BuffType shiftBit)
    {
        return base.IsEnable((int)shiftBit);
    }

    /// <summary>
    /// True only if every listed buff is on. A null or empty list gives false rather than true, and
    /// the first buff found off ends the scan.
    /// </summary>
    public bool IsEnableAnd(BuffType[] bitsShiftArray)
    {
        if (bitsShiftArray == null || bitsShiftArray.Length == 0) return false;
        for (int i = 0; i < bitsShiftArray.Length; i++)
        {
            if (!IsEnable(bitsShiftArray[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true at the first listed buff that is on; a null or empty list gives false.
    /// </summary>
    public bool IsEnableOr(BuffType[] bitsShiftArray)
    {
        if (bitsShiftArray == null || bitsShiftArray.Length == 0) return false;
        for (int i = 0; i < bitsShiftArray.Length; i++)
        {
            if (IsEnable(bitsShiftArray[i])) return true;
        }
        return false;
    }

    /// <summary>
    /// Looks at the live flags words only, not resumeFlags.
    /// </summary>
    public bool IsEnableSomething()
    {
        if (flags == null) return false;
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i] != 0) return true;
        }
        return false;
    }

    public void Off(BuffType shiftBit)
    {
        base.Off((int)shiftBit);
    }
    public void Off(BuffType[] bitsShiftArray)
    {
        for (int i = 0; i < bitsShiftArray.Length; i++)
        {
            Off(bitsShiftArray[i]);
        }
    }
    public void Off(List<BuffType> bitsShiftArray)
    {
        for (int i = 0; i < bitsShiftArray.Count; i++)
        {
            Off(bitsShiftArray[i]);
        }
    }
}

/// <summary>
/// A view over one GameUnitModel's buff state. Every member reads or writes the model's arrays, so
/// helpers built on the same model share one state.
/// </summary>
public class UnitBuffHelper
{
    /// <summary>
    /// A target-attack counter parameter is marked by values of 100000 or more, and its rate is the
    /// remainder: 100030 gives the counter with rate 30.
    /// </summary>
    public static readonly int TargetAttackRefCounterValue = 100000;
    /// <summary>
    /// Packs two rates as reflect * 1000 + guard: 25040 gives guard 40 and reflect 25. A guard part
    /// of 1000 or more spills into the reflect part.
    /// </summary>
    public static readonly int DmgSkillCounterSep = 1000;

    private GameUnitModel model;

    private UnitBuffHelper() { }

    public static UnitBuffHelper Build(GameUnitModel _model)
    {
        UnitBuffHelper h = new UnitBuffHelper();
        h.model = _model;
        return h;
    }

    /// <summary>
    /// ユニットのバフフラグの記録先.
    /// </summary>
    public GameUnitModel Model
    {
        get { return model; }
        set { model = value; }
    }

    public static bool IsTargetAtkRefCounter(int param)
    {
        return param >= TargetAttackRefCounterValue;
    }
    public static int GetTargetAtkRefCounterRate(int param)
    {
        return param % TargetAttackRefCounterValue;
    }

    /// <summary>
    /// スキルダメージのガードレート.
    /// </summary>
    public static int SkillDamageCounterGuardVal(int statval)
    {
        return statval % DmgSkillCounterSep;
    }
    /// <summary>
    /// スキルダメージの反射レート.
    /// </summary>
    public static int SkillDamageCounterReflectVal(int statval)
    {
        return statval / DmgSkillCounterSep;
    }

    public BuffBitFlagHelper Status
    {
        get { return this.model.Status; }
        set { this.model.Status = value; }
    }
    public int[] StatusCnt { get { return this.model.StatusCnt; } }
    public int[] StatusVal { get { return this.model.StatusVal; } }
    public int[] StatusOpt { get { return this.model.StatusOpt; } }
    public int[] StatusOpt2 { get { return this.model.StatusOpt2; } }
    public bool[] StatusIsSeal { get { return this.model.StatusIsSeal; } }
    public int[] StatusUnitId { get { return this.model.StatusUnitId; } }
    public int[] StatusSkillId { get { return this.model.StatusSkillId; } }

    /// <summary>
    /// バフフラグの登録.
    /// </summary>
    public void Attach(int unitId,int skillId, BuffType buff, int val, int turn, int opt = 0, int opt2 = 0, int addTurnOffset = 0, bool isSeal = false)
    {
        // Overwrites any earlier entry for this buff. The count is turn * 2 + addTurnOffset half
        // turns: 3 turns with offset 1 gives 7, so the seventh Dec() call removes the buff.
        this.Status.On(buff);

        int index = GameUtility.GetBuffTypeIndex(buff);

        this.StatusCnt[index] = (turn * 2) + addTurnOffset;
        this.StatusVal[index] = val;
        this.StatusOpt[index] = opt;
        this.StatusOpt2[index] = opt2;
        this.StatusUnitId[index] = unitId;
        this.StatusSkillId[index] = skillId;

        this.StatusIsSeal[index] = isSeal;
    }

    public void Detach(BuffType buff)
    {
        // If the flag is already off, the array slots are left as they are.
        if (!this.Status.IsEnable(buff)) return;

        int index = GameUtility.GetBuffTypeIndex(buff);
        this.Status.Off(buff);
        this.StatusCnt[index] = 0;
        this.StatusVal[index] = 0;
        this.StatusOpt[index] = 0;
        this.StatusOpt2[index] = 0;
        this.StatusIsSeal[index] = false;

        this.StatusUnitId[index] = 0;
        this.StatusSkillId[index] = 0;
    }

    public void LockClearForAutoSkills()
    {
        // -1 is below 1, so both Dec overloads skip this count and it never runs out until
        // FlagClearForAutoSkills sets it back to 0.
        this.StatusCnt[(int)BuffType.SkillClearForAutoSkills] = -1;
    }
    public void FlagClearForAutoSkills()
    {
        this.StatusCnt[(int)BuffType.SkillClearForAutoSkills] = 0;
    }

    /// <summary>
    /// ターン経過.ターン経過によりバフ解除.
    /// </summary>
    public void Dec()
    {
        // Each call is one half turn, so two calls make a full turn. Counts of 0 or less,
        // including the -1 lock, are skipped; a count that drops from 1 to 0 detaches its buff.
        int MAX = (int)BuffType.End;
        int i = 0;
        for (i = 0; i < MAX; ++i)
        {
            if (this.StatusCnt[i] < 1)continue;
            // ターン数の経過.
            this.StatusCnt[i] -= 1;
            if (this.StatusCnt[i] < 1)
            {
                this.Detach((BuffType)i);
            }
        }
    }

    /// <summary>
    /// Removes whole turns as turn * 2 half turns and stops at 0. From a count of 5, two turns
    /// leave 1; three turns would give -1, so the count becomes 0 and the buff is detached.
    /// </summary>
    public void Dec(BuffType type,int turn)
    {
        int i = (int)type;
        if (this.StatusCnt[i] < 1)return;

        // ターン数の経過.
        this.StatusCnt[i] -= (turn * 2);
        if (this.StatusCnt[i] < 1)
        {
            this.StatusCnt[i] = 0;
            this.Detach(type);
        }
    }

    /// <summary>
    /// IncOpt and SetOpt2 change options only while the buff is on, so a cleared slot gets no stray
    /// data.
    /// </summary>
    public void IncOpt(BuffType buff)
    {
        if (!this.Status.IsEnable(buff)) return;
        int index = GameUtility.GetBuffTypeIndex(buff);
        this.StatusOpt[index]++;
    }
    public void SetOpt2(BuffType buff, int val)
    {
        if (!this.Status.IsEnable(buff)) return;
        int index = GameUtility.GetBuffTypeIndex(buff);
        this.StatusOpt2[index] = val;
    }
    /// <summary>
    /// Gives whole turns, rounded up: a count of 7 gives 4, and 6 gives 3. Icon-only buffs and
    /// indices past BuffType.End give 0. The -1 lock also gives 0, since -1 / 2 is 0 and -1 % 2 is
    /// not positive.
    /// </summary>
    public int GetRefreshCount(BuffType buff, BuffTypeOnlyIcon onlyIconBuff)
    {
        if (onlyIconBuff != BuffTypeOnlyIcon.None) return 0;

        int index = GameUtility.GetBuffTypeIndex(buff);
        if (index >= (int)BuffType.End) return 0;

        int n = StatusCnt[index] / 2;
        if (StatusCnt[index] % 2 > 0) n = n + 1;
        return n;
    }

    // また新しいスキルのため、代わりに使ってください。
    public SkillMasterModel GetSkillMasterModel(BuffType buff)
    {
        // A skill id of 0 or less gives null. Otherwise the regular skill table is tried first,
        // and the large skill table only when that lookup returns null.
        int skillId = this.StatusSkillId[(int)buff];
        if (skillId > 0)
        {
            SkillMasterModel model = MasterManager.Instance.GetSkill(skillId);
            return model != null ? model : MasterManager.Instance.GetLargeSkill(skillId);
        }
        return null;
    }

    public bool IsBuffIgnore { get; set; }

    /// <summary>
    /// The Get helpers convert the stored int or bool with Convert.ChangeType, so T must be a type
    /// that value converts to, such as int, float or bool.
    /// </summary>
    public T GetValue<T>(BuffType buffType)
    {
        return (T)System.Convert.ChangeType(StatusVal[GameUtility.GetBuffTypeIndex(buffType)], typeof(T));
    }

    //　現在はカース中のみ足す
    public void AddCurseTurn(int turn)
    {
        // Adds turns only to an active, unsealed Curse, then caps the count at 1998 and keeps its
        // parity. 1995 plus two turns is 1999, which is odd, so it becomes 1997; an even overflow
        // becomes 1998. Keeping the parity keeps the half turn on which the buff ends.
        if (this.Status.IsEnable(BuffType.Curse) && !GetIsSeal<bool>(BuffType.Curse))
        {
            int index = GameUtility.GetBuffTypeIndex(BuffType.Curse);
            bool isOdd = ((StatusCnt[index] % 2) != 0);
            StatusCnt[index] += (turn * 2);

            if (StatusCnt[index] > 1998)
            {
                if (isOdd)
                {
                    StatusCnt[index] = 1997;
                }
                else
                {
                    StatusCnt[index] = 1998;
                }
            }
        }
    }

    /// <summary>
    /// Unlike AddCurseTurn, this neither checks that Counter is on nor caps the count.
    /// </summary>
    public void AddCounterTurn(int turn)
    {
        int index = GameUtility.GetBuffTypeIndex(BuffType.Counter);
        StatusCnt[index] += (turn * 2);
    }

    public T GetOpt<T>(BuffType buffType)
    {
        return (T)System.Convert.ChangeType(StatusOpt[GameUtility.GetBuffTypeIndex(buffType)], typeof(T));
    }
    public T GetOpt2<T>(BuffType buffType)
    {
        return (T)System.Convert.ChangeType(StatusOpt2[GameUtility.GetBuffTypeIndex(buffType)], typeof(T));
    }
    public T GetIsSeal<T>(BuffType buffType)
    {
        return (T)System.Convert.ChangeType(StatusIsSeal[GameUtility.GetBuffTypeIndex(buffType)], typeof(T));
    }
  
}

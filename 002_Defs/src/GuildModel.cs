using System;

/// <summary>
/// The player's guild, or the guild a pending join request goes to.
/// </summary>
/// <remarks>
/// hp, atk and critical hold the nurture state of each type: total exp, level, exp at the start
/// of the level, exp at the next level, buff and limit-break flag, in that order.
/// </remarks>
[Serializable]
public class GuildModel
{
    public long id;
    public string name;
    public int lv;
    public int mUid;
    public string mName;
    public int mLMid;
    public int mCnt;
    public int maxMCnt;
    public int bPoint;
    public int rank;
    public long createdAt;
    public int[] policy;
    public int dismissSt;
    public int auto;
    /// <summary>
    /// 1 when the mastership was handed to the player.
    /// </summary>
    public int cm;
    public int kickFlg;
    public int leaveFlg;
    public int nurtureFlg;
    public int[] hp = new int[NURTURE_NUM];
    public int[] atk = new int[NURTURE_NUM];
    public int[] critical = new int[NURTURE_NUM];

    private const int EXP = 0;
    private const int LV = 1;
    private const int EXP_OF_LV = 2;
    private const int EXP_OF_NEXT_LV = 3;
    private const int BUFF = 4;
    private const int LIMIT_BREAK = 5;
    private const int NURTURE_NUM = 6;

    public bool HasJoined
    {
        get { return id != 0; }
    }

    public GameUtility.GuildStance DismissSt
    {
        get { return (GameUtility.GuildStance)dismissSt; }
    }

    public bool Kickable
    {
        get { return kickFlg != 0; }
    }

    public bool Leavable
    {
        get { return leaveFlg != 0; }
    }

    public bool Nurturable
    {
        get { return nurtureFlg != 0; }
    }

    public bool IsMemberFull
    {
        get { return maxMCnt <= mCnt; }
    }

    private int[] Nurture(GameUtility.NurtureType type)
    {
        switch (type)
        {
        case GameUtility.NurtureType.HP:
            return hp;
        case GameUtility.NurtureType.Atk:
            return atk;
        default:
            return critical;
        }
    }

    public int GetLv(GameUtility.NurtureType type)
    {
        return Nurture(type)[LV];
    }

    public int GetBuff(GameUtility.NurtureType type)
    {
        return Nurture(type)[BUFF];
    }

    public bool IsLimitBreak(GameUtility.NurtureType type)
    {
        return Nurture(type)[LIMIT_BREAK] != 0;
    }

    /// <summary>
    /// BP still needed to reach the next level.
    /// </summary>
    public int GetExpLeft(GameUtility.NurtureType type)
    {
        int[] n = Nurture(type);
        return n[EXP_OF_NEXT_LV] - n[EXP];
    }

    /// <summary>
    /// True when the type has no next level.
    /// </summary>
    public bool IsLvMax(GameUtility.NurtureType type)
    {
        return GetExpLeft(type) <= 0;
    }

    /// <summary>
    /// How far the current level is done, from 0 to 1; 1 when the level has no next one.
    /// </summary>
    public float GetExpRemainderRatio(GameUtility.NurtureType type)
    {
        int[] n = Nurture(type);
        int span = n[EXP_OF_NEXT_LV] - n[EXP_OF_LV];
        if (span <= 0)
        {
            return 1f;
        }
        return (float)(n[EXP] - n[EXP_OF_LV]) / span;
    }

    public void SetExp(GameUtility.NurtureType type, int exp)
    {
        Nurture(type)[EXP] = exp;
    }

    public void SetLv(GameUtility.NurtureType type, int lv)
    {
        Nurture(type)[LV] = lv;
    }

    public void SetExpOfLv(GameUtility.NurtureType type, int exp)
    {
        Nurture(type)[EXP_OF_LV] = exp;
    }

    public void SetExpOfNextLv(GameUtility.NurtureType type, int exp)
    {
        Nurture(type)[EXP_OF_NEXT_LV] = exp;
    }

    public void SetBuff(GameUtility.NurtureType type, int buff)
    {
        Nurture(type)[BUFF] = buff;
    }

    public void SetLimitBreak(GameUtility.NurtureType type, int lbFlg)
    {
        Nurture(type)[LIMIT_BREAK] = lbFlg;
    }
}

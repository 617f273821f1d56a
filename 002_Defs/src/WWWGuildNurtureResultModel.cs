/*
 * Response wrapper for a guild nurture call, carrying the guild's resulting level, exp progress
 * and available battle points.
 */
using System;

[Serializable]
public class WWWGuildNurtureResultModel : WWWModel
{
    public GuildNurtureResultModel vals;
}

[Serializable]
public class GuildNurtureResultModel
{
    public int lv;
    public int buff;
    public int nLv;
    public int exp;
    public int nowExp;
    public int nextExp;
    public int lbFlg;
    public int avblBPoint;
}

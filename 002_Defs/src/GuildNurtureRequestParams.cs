/*
 * Serializable request parameters for a guild nurture call: the guild id, a type and a point
 * amount.
 */
using System;

[Serializable]
public class GuildNurtureRequestParams
{
    public long gid;
    public int type;
    public int point;
}

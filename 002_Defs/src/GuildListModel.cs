using System;

/// <summary>
/// One guild in a search result or invitation list.
/// </summary>
/// <remarks>
/// hp, atk and critical hold the nurture state of each type in the order of GuildModel's.
/// </remarks>
[Serializable]
public class GuildListModel
{
    public long gid;
    public string gName;
    public int gLv;
    public string uName;
    public int uLMid;
    public int gCnt;
    public int gMaxCnt;
    public long gCreatedAt;
    public int[] gPolicy;
    public int gDismissSt;
    public int gAutoFlg;
    public int[] hp;
    public int[] atk;
    public int[] critical;

    public bool IsMemberFull
    {
        get { return gMaxCnt <= gCnt; }
    }
}

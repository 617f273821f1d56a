/*
 * Serializable row of a guild ranking page, as carried in GuildGetRankingResultModel.ranking.
 */
using System;

[Serializable]
public class GuildRankingListModel
{
    public long id;
    public int lv;
    public int rank;
    public int uLMid;
    public string name;
    public int point;
    public int dPoint;
}

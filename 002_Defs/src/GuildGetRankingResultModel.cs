/*
 * Serializable page of guild ranking rows with paging counters, as sent by the server.
 */
using System;

[Serializable]
public class GuildGetRankingResultModel
{
    public int totFlg;

    public GuildRankingListModel[] ranking;

    public int per;
    public int total;
    public int sPage;

    /// <summary>
    /// False for a null ranking array and for an empty one.
    /// </summary>
    public bool HasData {
        get { return ranking != null && 0 < ranking.Length; }
    }
}

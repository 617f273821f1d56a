/*
 * Serializable request parameters for fetching one page of a guild's ranking.
 */
using System;

[Serializable]
public class GuildGetRankingRequestParams
{
    public long guildId;

    // ページ番号
    public int page;
}

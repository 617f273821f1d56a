/*
 * Response wrapper whose vals carry one page of a guild ranking.
 */
using System;

[Serializable]
public class WWWGuildGetRankingResultModel : WWWModel
{
    public GuildGetRankingResultModel vals;
}

/*
 * Response wrapper whose vals hold a guild search result.
 */
using System;

[Serializable]
public class WWWGuildSearchResultModel : WWWModel
{
    public GuildSearchResultModel vals;
}

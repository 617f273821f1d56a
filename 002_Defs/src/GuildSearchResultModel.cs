/*
 * Serializable list of the guilds returned by a guild search.
 */
using System;

[Serializable]
public class GuildSearchResultModel
{
    public GuildListModel[] guilds;
}

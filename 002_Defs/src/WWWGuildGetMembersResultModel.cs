using System;

/// <summary>
/// Response wrapper for a page of guild members.
/// </summary>
[Serializable]
public class WWWGuildGetMembersResultModel : WWWModel
{
    public GuildGetMembersResultModel vals;
}

[Serializable]
public class GuildGetMembersResultModel
{
    public GuildMemberModel[] users;
}

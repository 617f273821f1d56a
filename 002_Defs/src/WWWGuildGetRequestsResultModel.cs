using System;

/// <summary>
/// Response wrapper for the join requests the guild has received.
/// </summary>
[Serializable]
public class WWWGuildGetRequestsResultModel : WWWModel
{
    public GuildGetRequestsResultModel vals;
}

/// <summary>
/// Users asking to join, newest first.
/// </summary>
[Serializable]
public class GuildGetRequestsResultModel
{
    public GuildRequestMemberModel[] users;
}

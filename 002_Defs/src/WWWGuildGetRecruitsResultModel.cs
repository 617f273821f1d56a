using System;

/// <summary>
/// Response wrapper for the users the guild has invited.
/// </summary>
[Serializable]
public class WWWGuildGetRecruitsResultModel : WWWModel
{
    public GuildGetRecruitsResultModel vals;
}

[Serializable]
public class GuildGetRecruitsResultModel
{
    public GuildRequestMemberModel[] users;
}

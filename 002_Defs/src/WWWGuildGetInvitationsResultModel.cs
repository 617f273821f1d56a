using System;

/// <summary>
/// Response wrapper for the invitations the player has received.
/// </summary>
[Serializable]
public class WWWGuildGetInvitationsResultModel : WWWModel
{
    public GuildGetInvitationsResultModel vals;
}

/// <summary>
/// Guilds that invited the player, newest first.
/// </summary>
[Serializable]
public class GuildGetInvitationsResultModel
{
    public GuildListModel[] guilds;
}

using System;

/// <summary>
/// Request withdrawing an invitation sent to a user, with the mail that carried it.
/// </summary>
[Serializable]
public class GuildCancelInviteRequestParams
{
    public long gid;
    public int ruid;
    public long mailId;
}

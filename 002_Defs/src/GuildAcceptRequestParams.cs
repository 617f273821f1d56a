using System;

/// <summary>
/// Request accepting a user's join request, with the mail that carried it.
/// </summary>
[Serializable]
public class GuildAcceptRequestParams
{
    public long gid;
    public int ruid;
    public long mailId;
}

using System;

/// <summary>
/// Request withdrawing the join request of a user.
/// </summary>
[Serializable]
public class GuildCancelRequestRequestParams
{
    public int ruid;
}

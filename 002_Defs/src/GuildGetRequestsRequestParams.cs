using System;

/// <summary>
/// Request for the join requests a guild has received.
/// </summary>
[Serializable]
public class GuildGetRequestsRequestParams
{
    public long gid;
}

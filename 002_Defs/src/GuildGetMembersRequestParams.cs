using System;

/// <summary>
/// Request for a page of the guild's members.
/// </summary>
[Serializable]
public class GuildGetMembersRequestParams
{
    public int start;
    public int count;

    /// <summary>
    /// The path segments of the request: start/count.
    /// </summary>
    public override string ToString()
    {
        return start + "/" + count;
    }
}

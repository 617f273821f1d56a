using System;

/// <summary>
/// Request carrying only the guild id to dissolve.
/// </summary>
[Serializable]
public class GuildDissolveRequestParams
{
    public long gid;
}

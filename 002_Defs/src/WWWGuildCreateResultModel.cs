using System;

/// <summary>
/// Response wrapper for guild creation and the auto-accept setting.
/// </summary>
[Serializable]
public class WWWGuildCreateResultModel : WWWModel
{
    public GuildCreateResultModel vals;
}

[Serializable]
public class GuildCreateResultModel
{
    public long gid;
}

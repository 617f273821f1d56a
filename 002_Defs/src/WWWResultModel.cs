using System;

/// <summary>
/// Response wrapper for a cleared dungeon.
/// </summary>
[Serializable]
public class WWWResultModel : WWWModel
{
    public ResultModel vals;
}

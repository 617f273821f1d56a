using System;

/// <summary>
/// ユーザー実績情報モデル
/// </summary>
[Serializable]
public sealed class UserAchievementModel
{
    /// <summary>
    /// Raw achievement values, one per entry; each is shown through ConvertData of the matching
    /// master model.
    /// </summary>
    public long[] acvs;
}

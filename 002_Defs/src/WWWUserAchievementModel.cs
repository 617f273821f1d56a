/*
 * Response model that carries the user's achievement values in vals.
 */
using System;

/// <summary>
/// ユーザー実績情報通信モデル
/// </summary>
[Serializable]
public sealed class WWWUserAchievementModel : WWWModel
{
    public UserAchievementModel vals;
}

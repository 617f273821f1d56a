using System;

/// <summary>
/// ログインボーナススタミナ用WWWモデル
/// </summary>
[Serializable]
public sealed class WWWLoginBonusStaminaRecoverModel : WWWModel
{
    /// <summary>
    /// ログインボーナススタミナ
    /// </summary>
	public LoginBonusStaminaRecoverModel vals;
}

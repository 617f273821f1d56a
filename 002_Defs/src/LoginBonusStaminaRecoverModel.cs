using System;

/// <summary>
/// ログインボーナスのスタミナ回復用モデル
/// </summary>
[Serializable]
public sealed class LoginBonusStaminaRecoverModel
{
	/// <summary>
	/// enumで受け取ると値が狂うため数値で取る
	/// </summary>
	public int status;
	/// <summary>
	/// 回復量
	/// </summary>
	public int sta;
	/// <summary>
	/// 回復日時
	/// </summary>
	public string time;

	/// <summary>
	/// スタミナ回復報酬取得状態
	/// </summary>
	public LoginBonusStaminaRecoverStatus Status
	{
		// The raw int is cast without a range check, so an unknown server value becomes an unnamed
		// enum value.
		get { return (LoginBonusStaminaRecoverStatus)status; }
	}

	/// <summary>
	/// LocalNow時刻に設定する
	/// </summary>
	public DateTime Time
	{
		get
		{
			// A null or empty time maps to MinValue before any parsing.
			if (string.IsNullOrEmpty(time))
			{
				return DateTime.MinValue;
			}
			
			return GameUtility.ParseDate(time);
		}
	}
}

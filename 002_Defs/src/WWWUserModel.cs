using System;

/// <summary>
/// ユーザー状態情報通信モデル
/// </summary>
[Serializable]
public class WWWUserModel : WWWModel
{
	/// <summary>
	/// Payload carrying the full user state.
	/// </summary>
	public LoadUserModel vals;
}

using System;

/// <summary>
/// ユーザー情報に含まれるボーナスガチャモデル
/// </summary>
[Serializable]
public sealed class GachaBonusModel : GachaBonusBaseModel
{
	/// <summary>
	/// Type of the bonus gacha, as sent in the user data.
	/// </summary>
	public int gType;
}

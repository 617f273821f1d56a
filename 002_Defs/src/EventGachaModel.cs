using System;

/// <summary>
/// ユーザー情報に含まれるイベントガチャモデル
/// </summary>
[Serializable]
public class EventGachaModel : GachaBonusBaseModel
{
	/// <summary>
	/// Identifies which event gacha this entry is for.
	/// </summary>
	public int id;
}

/*
 * Bonus list for a gacha; HasBonus is false when it is null or empty.
 */
using System;

/// <summary>
/// ユーザー情報に含まれる超激レアガチャモデル
/// </summary>
[Serializable]
public sealed class RareGachaModel
{
	public GachaBonusModel[] bonuses;

	public bool HasBonus { get { return (this.bonuses != null && 0 < this.bonuses.Length); } }
}

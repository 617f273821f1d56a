/*
 * Gacha id with its bonus list; HasBonus is false for null or empty arrays.
 */
using System;

/// <summary>
/// ユーザー情報に含まれる有償ガチャモデル
/// </summary>
[Serializable]
public sealed class GpGachaModel
{
	public int id;
	public GachaBonusModel[] bonuses;

	public bool HasBonus { get { return (this.bonuses != null && 0 < this.bonuses.Length); } }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GET response from composition
/// </summary>
[System.Serializable]
public class WWWCompositeResultModel : WWWModel
{
	/// <summary>
	/// Composition payload, read from the response wrapper's vals field.
	/// </summary>
	public CompositeResultModel vals;
}

/// <summary>
/// base ユニットに加算されたexp
/// </summary>
[System.Serializable]
public class CompositeResultModel
{
	/// <summary>
	/// 経験値上昇
	/// </summary>
	public int upExp;
	/// <summary>
	/// レベル アップ
	/// </summary>
	public int upLv;
	/// <summary>
	/// サブ属性 アップ
	/// </summary>
	public int upSlv;
	/// <summary>
	/// targetが加算された HPの値
	/// </summary>
	public int[] bAttrExp;
	/// <summary>
	/// materialが加算され追加された 合算されたHPの値
	/// </summary>
	public int[] aAttrExp;
	/// <summary>
	/// 入手したバッジ
	/// </summary>
	public List<BadgeModel> badges;
	/// <summary>
	/// 装備したバッジ
	/// </summary>
	public int[] equipBadges;
	/// <summary>
	/// 入手したコア
	/// </summary>
	public List<JewelModel> jewels;
	/// <summary>
	/// 拡張された装備スロット
	/// </summary>
	public int extSlot;
	/// <summary>
	/// 実行後の金額
	/// </summary>
	public long coin;
	/// <summary>
	/// Bonus applied by the composition; its contents are defined by CompositeBonus.
	/// </summary>
	public CompositeBonus bonus;
}

using System;

/// <summary> (WWW)ガチャ取得モデル </summary>
[Serializable]
public class WWWGachaModel : WWWModel
{
	/// <summary>
	/// n_gacha and s_gacha arrive under vals. Either array may be null when the server sends none
	/// of that kind.
	/// </summary>
	public GachasModel vals;
} // class WWWGachaModel


/// <summary> 取得したガチャマスター群 </summary>
[Serializable]
public class GachasModel
{
	/// <summary> ノーマルガチャ </summary>
	public NormalGachaMasterModel[] n_gacha;
	/// <summary> スペシャルガチャ </summary>
	public SpecialGachaMasterModel[] s_gacha;

} // class GachasModel

/// <summary> ガチャマスターモデルマスター </summary>
[Serializable]
public class GachaMasterModel : MasterModel
{

	/// <summary> ガチャタイプ固有ID </summary>
	public int id;
	/// <summary> 1回あたりのコイン </summary>
	public int cost;

} // class GachaMasterModel

/// <summary> ノーマルガチャマスター </summary>
[Serializable]
public sealed class NormalGachaMasterModel : GachaMasterModel
{

} // class NormalGachaMasterModel

/// <summary> スペシャルガチャマスター </summary>
[Serializable]
public sealed class SpecialGachaMasterModel : GachaMasterModel
{

} // class SpecialGachaMasterModel

// **********************************************************************
// ファイル名      : BattleFightModel.cs
//
// バトル開始モデル
// **********************************************************************
using System;

/// <summary>
/// バトル開始モデル
/// </summary>
[Serializable]
public class BattleFightModel : GameModel
{
	public EnemyModel[] target;			// ターゲット
	public FieldItemModel[] onFieldItems;	// 場に置いたフィールドアイテムのモデル配列
	public FieldItemModel[] offFieldItems;	// 使っていないフィールドアイテムのモデル配列
	/// <summary>
	/// A single model, expected to be null when no intruder appears.
	/// </summary>
	public EnemyModel intruder;				// 乱入モンスターのモデル
}

// **********************************************************************
// ファイル名      : WWWBattleResultModel.cs
//
// バトル終了時モデル
// **********************************************************************
using System;

/// <summary>
/// バトル終了時モデル
/// </summary>
[Serializable]
public sealed class WWWBattleResultModel : WWWModel
{
	public BattleResultModel vals;
}

/// <summary>
/// バトル終了時モデル
/// </summary>
[Serializable]
public sealed class BattleResultModel
{
	/// <summary>
	/// A long, unlike the other IDs here, so a narrower type would truncate it.
	/// </summary>
	public long bGid;          // 戦闘ID
	public int bonusFlg;      // ボーナスフラグ
	public int upPoint;       // 平定数合計値
	public int upBPoint;      // 合計武功値
	public int upClv;         // 現在のクラスの合計点
	/// <summary>
	/// Counts and arrays follow the server field names, which must not be renamed.
	/// </summary>
	public int[] upBP;        // 獲得戦奏力
	public int point;         // 平定数
	public int avblBPoint;    // 引き換え可能な武功値
	public int rgeBPoint;     // 累積武功値
	public int bClass;        // 総合ランク
	public int coin;          // コイン
	public int bTicket;       // 報酬券
	public int staDrug;       // 体力回復ドリンク
	public int[] inBonuses;   // 通常の報酬
	public AddUnitModel[] units;     // 追加報酬の宝物リスト
	public int apDrug;		// 最大体力回復ドリンク
	public int useStone;      // 使用した召化石の数
}

using System;

/// <summary>
/// 受け取りのステータス更新でつかう
/// </summary>
[Serializable]
public class WWWBonusReceiveResultModel : WWWModel
{
	/// <summary>
	/// Receipt payload with one field per reward kind; units lists the monsters granted.
	/// </summary>
	public BonusReceiveResultModel vals;
}

[Serializable]
public class BonusReceiveResultModel
{
	//コイン
	public int coin;
	//スペシャルコイン
	public int scoin;
	//ポイント
	public int point;
	//魔法石
	public int mstone;
	//バトルチケット
	public int bTicket;
	//スタミナ回復ポーション
	public int staDrug;
	//AP回復ポーション
	public int apDrug;
	//モンスター限界数
	public int monMax;
	//追加可能なのBP量
	public int avblBPoint;

	//モンスター
	public AddUnitModel[] units;

	//宝箱･ルームの最後にプレイしたダンジョンID
	public int pDungId;
	
	//宝箱･ルームの最後に報酬を受け取ったダンジョンID
	public int rDungId;
}

using UnityEngine;
using System;

/// <summary> (WWW)マップクリア更新模型 </summary>
[Serializable]
public class WWWBreakDungeonModel : WWWModel
{
    /// <summary>
    /// The dungeon, boss and paths fields in vals may be null when the reply leaves them out.
    /// </summary>
    public BreakDungeonModel vals;
} // class WWWBreakDungeonModel

/// <summary> ミッションゲーム更新模型 </summary>
[Serializable]
public class BreakDungeonModel : GameModel
{
    /// <summary> ダンジョンボーナスタイプ(DungeonBonusTypeを参考に) </summary>
    public DungeonBonusType bType;
    //  DungeonType.Memory_Lv0_MultiLevelの場合は次のレベルボーナスの条件のモンスターレベル
    public int bArgs;

    /// <summary> スタミナ回復時間(JSTのタイムゾーン単位) </summary>
    public string staRecTime;
    /// <summary> スタミナ </summary>
    public int sta;

    /// <summary>突破ダンジョンミッションのクリア条件を満たしたかどうかのリスト</summary>
    public int[] misClear;

    /// <summary> 記憶DのランダムLvとレベルアップ回数</summary>
    public int[] memoryLS;

    /// <summary>
    /// 解いたダンジョンのダンジョンID（変化なし想定）
    /// </summary>
    public DungeonMasterModel dungeon;

    /// <summary>
    /// 天候
    /// </summary>
    public int weather;

    /// <summary>
    /// 砦 ボス情報
    /// </summary>
    public MpFortressBossModel boss;

    /// <summary>
    /// 突破路既に選んだパターン
    /// </summary>
    public MpBreakDungeonPathModel paths;

} // class BreakDungeonModel

/// <summary> 砦 ボス情報 </summary>
[Serializable]
public class MpFortressBossModel
{
    /// <summary>
    /// ボスのモンスターID
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mid;
    /// <summary>
    /// ボスのマップ
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt seq;

    /// <summary>
    /// ボスの攻撃力
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt atk;

    /// <summary>
    /// 最大hp
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong hpmax;

    /// <summary>
    /// ボスのHP
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong hp;
}

/// <summary>
/// 突破路 パターン
/// </summary>
[Serializable]
public class MpBreakDungeonPathModel
{
    /// <summary>
    /// 成功過去チャレンジ数
    /// </summary>
    public int succeeded = 0;

    /// <summary>
    /// 失敗過去チャレンジ数
    /// </summary>
    public int failed = 0;
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  UserRTData
/// </summary>
[System.Serializable]
public class UserRTDataRequestParams
{
  /// <summary>
  /// Time
  /// </summary>
  public System.DateTime time;

  /// <summary>
  /// GetTime
  /// </summary>
  public string GetTime()
  {
    // Converts the DateTime into the string form the request sends.
    return GameUtility.ParseDate(time);
  }
}

[System.Serializable]
public class WWWUserRTDataModel : WWWModel
{
  // 要素数0の配列はnull扱いになってしまうのでUserRTDataModel型にして破棄可能にしておく
  public UserRTDataModel vals;
}

/// <summary>
/// ユーザーデータ
/// </summary>
[System.Serializable]
public class UserRTDataModel
{
  // Mail
  public UserMailModel[] mails;
  // getcogGold
  public int[] cogs;
  /// <summary>
  /// Currency and drink counts for the venue, matching the slots of VCogs and VEmbs in UserModel.
  /// </summary>
  public int[] embs;
  /// <summary>ユーザのプレミアムガチャ情報</summary>
  public PremiumGachaModel[] pgachas;
  /// <summary>
  /// パックガチャ情報
  /// </summary>
  public int[] pckgachas;
  /// <summary>
  /// プレミアムガチャ時のガチャフラグ
  /// </summary>
  public int pgachaFlg;
  /// <summary>
  /// ログインガチャ情報
  /// </summary>
  public int[] lbgachas;
  /// <summary>紋章ガチャ情報</summary>
  public int[] gmgachas;
  /// <summary>デイリーパッケージ受取履歴</summary>
  public List<DailyPackageHistoriesModel> dailyPackageHistories;
  /// <summary>デイリーパッケージ受け取ったかどうか</summary>
  public int dailyPackageReceived;
  /// <summary>
  /// ポイント
  /// </summary>
  public int mstone;
}

/// <summary>
/// プレミアムガチャ情報
/// </summary>
[System.Serializable]
public class PremiumGachaModel
{
  /// <summary>プレミアムガチャID</summary>
  public int id;
  /// <summary>所持レベル</summary>
  public int lv;
  /// <summary>不足日数</summary>
  public int days;
}
[System.Serializable]
public sealed class DailyPackageHistoriesModel 
{
  public int id;
  public int receivedDays;
}

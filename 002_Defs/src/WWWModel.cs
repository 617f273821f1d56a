using System;
using UnityEngine;

/// <summary>
/// 汎用WWW Model.
/// </summary>
[System.Serializable]
public class WWWModel
{
  /// <summary>
  /// 正常リターン
  /// </summary>
  public WWW_ERROR_CODE code;
  /// <summary>
  /// 対チートチェックコード
  /// </summary>
  public string c;
  /// <summary>
  /// 凍結・非凍結日時
  /// </summary>
  public string frozeAt;
  public string unfreezedAt;
  /// <summary>
  /// Paymentの承認値
  /// </summary>
  public int rt;
}

/// <summary>
/// ユーザー登録
/// </summary>
[System.Serializable]
public class WWWRegistModel : WWWModel
{
  public int cc;
}

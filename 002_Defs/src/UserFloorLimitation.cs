using System;
using UnityEngine;

/// <summary>
/// ユーザーのフロア討伐タイム/リミテーション情報
/// </summary>
[System.Serializable]
public sealed class UserFloorLimitation
{
  /// <summary>Limitation Id </summary>
  public long limitation_id;

  /// <summary>
  /// ユーザーの討伐回数
  /// </summary>
  public int times;

  /// <summary>
  /// 討伐日時
  /// </summary>
  public string cleared_at;
    
  public DateTime ClearedAt
  {
    get
    {
      // Parsed on every read; the string is kept as the serialized form.
      return GameUtility.ParseDate(cleared_at);
    }
  }
}

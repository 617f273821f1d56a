using System;
using UnityEngine;

// ユーザ情報のモデル
[Serializable]
public abstract class UserInfoModel
{
	// プレイヤー名
	public string name = null;
	// レベル
	public int lv;
	// ユニットタイプ
	public GameUtility.Attr attr;
}

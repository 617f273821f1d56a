// **********************************************************************
// ファイル名      : WWWDungeonInfoModel.cs
//
// ダンジョン情報モデル
// **********************************************************************
using System;
using GameWebAPI;

/// <summary>
/// ダンジョン情報モデル
/// </summary>
[Serializable]
public class WWWDungeonInfoModel : WWWModel
{
	/// <summary>
	/// The payload sits under vals, as with the other WWW responses.
	/// </summary>
	public DungeonInfoModel vals;
}

/// <summary>
/// ダンジョン情報モデル
/// </summary>
[Serializable]
public class DungeonInfoModel
{
	/// <summary>
	/// The array names must match the server keys.
	/// </summary>
	public DungeonInfoMasterVersion versions;          //!< バージョン
	public FieldItemMasterModel[] fieldItems;			//!<フィールドアイテム
	public FieldGimmickMasterModel[] fieldGimmicks;	//!< フィールドギミック
}

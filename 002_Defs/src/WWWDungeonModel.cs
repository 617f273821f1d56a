// **********************************************************************
// ファイル名      : WWWDungeonModel.cs
//
// ダンジョンモデル
// **********************************************************************
using System;
using GameWebAPI;

/// <summary>
/// ダンジョンモデル
/// </summary>
[Serializable]
public class WWWDungeonModel : WWWModel
{
	/// <summary>
	/// The dungeon lists live in vals, and GetDungeons selects one of them by type.
	/// </summary>
	public DungeonsModel vals;
}

/// <summary>
/// ダンジョンモデル
/// </summary>
[Serializable]
public class DungeonsModel
{
	/// <summary>
	/// Each kind of dungeon has its own array, and only GetDungeons maps a DungeonType to one of
	/// them.
	/// </summary>
	public DungeonMasterVersion versions;          //!< バージョン
	public DungeonMasterModel[] t_dungeon;			//!< チュートリアルダンジョン
	public DungeonMasterModel[] n_dungeon;			//!< 通常ダンジョン
	public DungeonMasterModel[] s_dungeon;			//!< 特殊ダンジョン
	public DungeonMasterModel[] g_dungeon;			//!< ゲリラダンジョン
	public DungeonMasterModel[] tech_dungeon;		//!< テクニカルダンジョン
	public DungeonMasterModel[] c_dungeon;			//!< チャレンジダンジョン
	public DungeonMasterModel[] ex_dungeon;			//!< エクストラダンジョン
	public DungeonMasterModel[] p_dungeon;			//!< プロモーションダンジョン
	public DungeonMasterModel[] r_dungeon;			//!< 報酬交換所ダンジョン
	public DungeonMasterModel[] mp_dungeon;			//!< mpダンジョン
	/// <summary>
	/// floor_limitations cannot be reached through GetDungeons, so code must read it directly.
	/// </summary>
	public FloorLimitation[] floor_limitations;		//!< 階層制限

	/// <summary>
	/// ダンジョン情報を取得します
	/// </summary>
	/// <param name="_type">ダンジョンタイプ</param>
	/// <returns>ダンジョン情報</returns>
	public DungeonMasterModel[] GetDungeons(GameUtility.DungeonType _type)
	{
		// The chain compares _type against each of the ten types in turn; for example, Technical
		// returns tech_dungeon and Promo returns p_dungeon.
		if (_type == GameUtility.DungeonType.Normal)
		{
			// n_dungeon
			return n_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Tutorial)
		{
			// t_dungeon
			return t_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Special)
		{
			// s_dungeon
			return s_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Guerrilla)
		{
			// g_dungeon
			return g_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Technical)
		{
			// tech_dungeon
			return tech_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Challenge)
		{
			// c_dungeon
			return c_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Extra)
		{
			// ex_dungeon
			return ex_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Promo)
		{
			// p_dungeon
			return p_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Reward)
		{
			// r_dungeon
			return r_dungeon;
		}
		else if (_type == GameUtility.DungeonType.Mp)
		{
			// mp_dungeon
			return mp_dungeon;
		}
		else
		{
			// Any other type returns null, and a listed type also yields null when its array was
			// missing from the data, so callers must check for null before use.
			return null;
		}
	}
}

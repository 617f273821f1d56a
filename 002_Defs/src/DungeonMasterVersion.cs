/*
 * Keeps the six dungeon master versions, one per dungeon type, and builds their JSON version
 * string by hand. SetZero clears all six, and Copy returns a new instance with the same values.
 */
using System;
using System.Text;

/// <summary>
/// Versions of the dungeon masters, one per dungeon type; field names match the JSON keys.
/// </summary>
[Serializable]
public sealed class DungeonMasterVersion
{
	public int t_dungeon;
	public int n_dungeon;
	public int tech_dungeon;
	public int c_dungeon;
	public int ex_dungeon;
	public int mp_dungeon;

	/// <summary>
	/// One builder is reused on each call and emptied by setting Length to 0; ToString hands back a
	/// new string, so callers do not share the buffer.
	/// </summary>
	private static StringBuilder sb_GetLocalVersionString = new StringBuilder(128);

	public void SetZero()
	{
		t_dungeon = 0;
		n_dungeon = 0;
		tech_dungeon = 0;
		c_dungeon = 0;
		ex_dungeon = 0;
		mp_dungeon = 0;
	}

	public DungeonMasterVersion Copy()
	{
		return new DungeonMasterVersion {
			t_dungeon = this.t_dungeon,
			n_dungeon = this.n_dungeon,
			tech_dungeon = this.tech_dungeon,
			c_dungeon = this.c_dungeon,
			ex_dungeon = this.ex_dungeon,
			mp_dungeon = this.mp_dungeon
		};
	}

	/// <summary>
	/// ローカルバージョン規定の文字列.
	/// 例：{"t_dungeon":1,"n_dungeon":1,"tech_dungeon":1,"c_dungeon":1,"ex_dungeon":1,"mp_dungeon":1}
	/// </summary>
	public static string GetLocalVersionString(int tDungVer, int nDungVer, int techDungVer, int cDungVer, int exDungVer, int mpDungVer)
	{
		var sb = sb_GetLocalVersionString;
		sb.Length = 0;
		sb.Append("{");
		// Keys are written in this fixed order; with tDungVer 3 the string begins {"t_dungeon":3
		// and the others follow with a leading comma.
		sb.AppendFormat("\"t_dungeon\":{0}", tDungVer);
		sb.AppendFormat(",\"n_dungeon\":{0}", nDungVer);
		sb.AppendFormat(",\"tech_dungeon\":{0}", techDungVer);
		sb.AppendFormat(",\"c_dungeon\":{0}", cDungVer);
		sb.AppendFormat(",\"ex_dungeon\":{0}", exDungVer);
		sb.AppendFormat(",\"mp_dungeon\":{0}", mpDungVer);
		sb.Append("}");
		return sb.ToString();
	}
}

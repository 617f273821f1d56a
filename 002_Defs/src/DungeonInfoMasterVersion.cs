using System;
using System.Text;

/// <summary>
/// Versions of the field item and field gimmick masters; field names match the JSON keys.
/// </summary>
[Serializable]
public sealed class DungeonInfoMasterVersion
{
	public int fieldItems;
	public int fieldGimmicks;

	private static StringBuilder sb_GetLocalVersionString = new StringBuilder(64);

	public void SetZero()
	{
		fieldItems = 0;
		fieldGimmicks = 0;
	}

	public DungeonInfoMasterVersion Copy()
	{
		return new DungeonInfoMasterVersion {
			fieldItems = this.fieldItems,
			fieldGimmicks = this.fieldGimmicks
		};
	}

	/// <summary>
	/// ローカルバージョン規定の文字列.
	/// 例：{"fieldItems":1,"fieldGimmicks":1}
	/// </summary>
	public static string GetLocalVersionString(int fieldItemVer, int fieldGimmickVer)
	{
		var sb = sb_GetLocalVersionString;
		sb.Length = 0;
		sb.Append("{");
		sb.AppendFormat("\"fieldItems\":{0}", fieldItemVer);
		sb.AppendFormat(",\"fieldGimmicks\":{0}", fieldGimmickVer);
		sb.Append("}");
		return sb.ToString();
	}
}

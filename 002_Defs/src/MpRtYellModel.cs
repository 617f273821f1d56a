using System;

/// <summary>
/// A member's yell, tied to a map point.
/// </summary>
[Serializable]
public class MpRtYellModel
{
	//整数 声掛けID
	public int id;
	//整数 マスポイントID
	public int map_path_id;
	//文字列 声掛け時刻
	public string time;
}

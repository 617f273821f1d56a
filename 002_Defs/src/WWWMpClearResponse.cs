/*
 * Reply for a dungeon finish: a ResultModel extended with a points count.
 */
using System;

[Serializable]
public class WWWMpClearResponse : WWWModel
{
	public MpResultModel vals;
}

[Serializable]
public class MpResultModel : ResultModel
{
	public int points;
}

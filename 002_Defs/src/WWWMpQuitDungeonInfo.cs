/*
 * Reply for quitting a dungeon; its vals carries a misClear integer array.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class WWWMpQuitDungeonResponse : WWWModel
{
	public MpQuitDungeonResultModel vals;
}

[Serializable]
public class MpQuitDungeonResultModel
{
	public int[] misClear;
}

/*
 * Sealed response wrapper for a GVM result with AP, apPur, AP recovery time, HP and a misClear
 * array.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public sealed class  WWWGvmResultModel : WWWModel
{
	public GvmResultModel	vals;
}

[Serializable]
public sealed class GvmResultModel
{
	public int ap;
	public int apPur;
    public string apRecTime;
	public int hp;
    public int[] misClear;
}

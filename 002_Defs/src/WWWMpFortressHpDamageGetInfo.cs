/*
 * Reply holding the fortress HP damage as an ObscuredLong from the anti-cheat library.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class WWWMpFortressHpDamageGetResponse : WWWModel
{
	public MpFortressHpDamageGetModel vals;
}

[Serializable]
public class MpFortressHpDamageGetModel
{
	public ObscuredLong hp_damage;
}

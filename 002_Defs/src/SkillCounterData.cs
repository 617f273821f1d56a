/*
 * Serializable container for a skill counter's damage totals, attribute, option and effect level.
 */
using System;

[Serializable]
public class SkillCounterData
{
	public long totaldmg;
	public long totaldmgF;
	public GameUtility.Attr attr;
	public int option;
	public int effectLv;
	public bool isAwakenReflect;
	public static int IsEdgeArmorTargetAtk = 1;
	public static int IsEdgeArmorSelfAtk;
}

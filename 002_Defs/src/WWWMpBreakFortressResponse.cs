/*
 * Reply for the fortress-break request, carrying a BreakDungeonModel in vals.
 */
using System;

[Serializable]
public class WWWMpBreakFortressResponse : WWWModel
{
	public BreakDungeonModel vals;
}

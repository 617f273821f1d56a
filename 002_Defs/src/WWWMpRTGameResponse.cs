/*
 * Reply for the battle status poll, carrying an MpRTGameModel in vals.
 */
using System;

[Serializable]
public class WWWMpRTGameResponse : WWWModel
{
	public MpRTGameModel vals;
}

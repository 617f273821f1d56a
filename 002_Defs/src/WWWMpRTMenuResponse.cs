using System;

[Serializable]
public class WWWMpRTMenuResponse : WWWModel
{
	public MpRTMenuModel vals;
}

/*
 * Server response wrapper whose vals carry the multiplayer master model.
 */
using System;

[Serializable]
public class WWWMpResponse : WWWModel
{
	public MpMasterModel vals;
}

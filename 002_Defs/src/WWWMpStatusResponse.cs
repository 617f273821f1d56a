/*
 * Server response wrapper whose vals carry the multiplayer status model.
 */
using System;

[Serializable]
public class WWWMpStatusResponse : WWWModel
{
	public MpStatusModel vals;
}

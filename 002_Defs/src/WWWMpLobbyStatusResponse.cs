/*
 * Reply for the lobby status poll, carrying an MpLobbyStatusModel in vals.
 */
using System;

[Serializable]
public class WWWMpLobbyStatusResponse : WWWModel
{
	public MpLobbyStatusModel vals;
}

/*
 * Reply for entering a lobby; waitings starts at 0 before deserialization fills it.
 */
using System;

[Serializable]
public class WWWMpLobbyInResponse : WWWModel
{
	public WWWMpLobbyInModel vals;
}

[Serializable]
public class WWWMpLobbyInModel
{
	public int waitings = 0;
}

/*
 * Reply for the lobby list: an array of MpLobbyListModel entries.
 */
using System;

[Serializable]
public class WWWMpLobbyGetResponse : WWWModel
{
	public MpLobbyListModel[] vals;
}

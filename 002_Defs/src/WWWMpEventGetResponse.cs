/*
 * Reply for the event request: an array of MpEventDateMasterModel entries.
 */
using System;

[Serializable]
public class WWWMpEventGetResponse : WWWModel
{
	public MpEventDateMasterModel[] vals;
}

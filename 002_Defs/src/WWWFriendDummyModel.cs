/*
 * Response wrapper whose vals is a raw string, plus a one-field error code record.
 */
using UnityEngine;

[System.Serializable]
public class WWWFriendDummyModel : WWWModel
{
	public string vals;
}

[System.Serializable]
public class FriendApplyMasterModel
{
	public int	errorCode;
}

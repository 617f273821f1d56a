/*
 * Request params and WWWModel response for a device move, whose vals holds mCv and mData.
 */
using System;

[Serializable]
public class MoveDeviceRequestParams
{
	public int userId;
	public string mCode;
	public string hash;
}

[Serializable]
public class WWWMoveDeviceResultModel : WWWModel
{
	public MoveDeviceResultModel vals;
}

[Serializable]
public class MoveDeviceResultModel
{
	public int mCv;
	public string mData;
}

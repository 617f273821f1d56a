/*
 * Pairs a uid with a time string; SaveClass wraps an array of them for serialization.
 */
using System;

[Serializable]
public class MpUserStampModel
{
	//整数 ユーザID
	public int uid;
	//文字列 時刻
	//"2016-07-12 16:00:01"
	public string time;

	[Serializable]
	public class SaveClass
	{
		public MpUserStampModel[] stamps;
	}
}

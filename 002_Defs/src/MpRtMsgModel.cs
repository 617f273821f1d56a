/*
 * Orders messages by count ascending and then by message_id; a null or non-MpRtMsgModel argument
 * always sorts before this one.
 */
using System;

[Serializable]
public class MpRtMsgModel : IComparable
{
	//message_id 整数 メッセージID
	public int message_id;
	//count 整数 件数
	public int count;
	
	public int CompareTo(object obj) {
		if (obj == null) {
			return 1;
		}
		MpRtMsgModel val = obj as MpRtMsgModel;
		if (val == null) {
			return 1;
		}
		if (this.count != val.count) {
			return this.count - val.count;
		}
		return this.message_id - val.message_id;
	}
}

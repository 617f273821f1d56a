/*
 * Fetches room members for a list of ids sent as a bracketed list; for example, ids 7 and 9 go out
 * as "[7,9]". isMpRT reports whatever the last Setup passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class WWWMpRoomMemberGetOperation : WWWOperationMp
{
	public WWWMpRoomMemberGetResponse jsonData;
	bool is_mp_rt = false;

	public override bool isMpRT() { return is_mp_rt; }

	/// <summary>
	/// This list is static, so every instance shares it. The array Setup clears and refills it,
	/// while the list Setup makes it refer to the caller's list, so later changes to that list
	/// appear in the next Routine.
	/// </summary>
	public static List<int> m_id_list = new List<int>(32);

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("ids", UnityUtility.MkString(m_id_list, "[", ",", "]"));
		StartRequest("mpRoomMemberGet", w);
	}

	/// <summary>
	/// 常にメモリが確保する実装
	/// </summary>
	public void Setup(int[] id_ary, bool is_mp_rt = false)
	{
		this.is_mp_rt = is_mp_rt;
		m_id_list.Clear();
		for (int i = 0; i < id_ary.Length; i++)
		{
			m_id_list.Add(id_ary[i]);
		}
	}

	/// <summary>
	/// 使いまわして使うのを推奨する実装。
	/// メモリの確保が最低ですむ。
	/// </summary>
	public void Setup(List<int> id_list, bool is_mp_rt = false)
	{
		this.is_mp_rt = is_mp_rt;
		m_id_list = id_list;
	}


	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRoomMemberGetResponse>(json, true);
		return jsonData.code;
	}

}

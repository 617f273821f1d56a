/*
 * Response wrappers deliver an array of FieldGimmickMasterModel records, and each record can be
 * written to and read back from a binary cache. Save copies the four int fields into a private
 * sequential struct, marshals it into a newly allocated unmanaged block and appends that pointer
 * to the caller's list. Load does the reverse from a pointer. The caller must pass Load a block
 * written with the same struct layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class WWWFieldGimmickModel : WWWModel
{
	public WWWFieldGimmickAdapter vals;
}

[Serializable]
public class WWWFieldGimmickAdapter
{
	public FieldGimmickMasterModel[] fieldGimmicks;
}

[Serializable]
public class FieldGimmickMasterModel : ICacheModel
{	
	public int id;

	public int type;

	public int dmgType;

	public int dmgVal;

	//
	//  Cache Out/In機構
	//
	//================================================================================
	//	StructのMarshalを作成
	//================================================================================
	private struct StStab
	{
		public int id;
		public int type;
		public int dmgType;
		public int dmgVal;
	}
	
	/// <summary>
	/// Four int fields with sequential layout marshal to 16 bytes, the size each cached record
	/// occupies.
	/// </summary>
	public static int StabSize
	{
		get{ return Marshal.SizeOf(typeof(StStab)); }
	}
	
	//================================================================================
	//	キャッシュ書き出し
	//================================================================================
	public void Save( List<IntPtr> bytePtrs )
	{
		//ベースモデル作成
		StStab st = new StStab();
		{
			st.id		= id;
			st.type		= type;
			st.dmgType	= dmgType;
			st.dmgVal	= dmgVal;
		}
		
		//マーシャリング
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		// fDeleteOld is false because the freshly allocated block holds no earlier structure that
		// could be released.
		Marshal.StructureToPtr(st, ptr, false);

		// The list takes over the unmanaged block and nothing here frees it, so whoever holds the
		// list is responsible for Marshal.FreeHGlobal.
		bytePtrs.Add( ptr );
	}
	
	//================================================================================
	//	キャッシュ読み込み
	//================================================================================
	public static FieldGimmickMasterModel Load( IntPtr p )
	{
		// Load only reads the block at p and never frees it, so the caller keeps ownership of that
		// memory.
		FieldGimmickMasterModel model = new FieldGimmickMasterModel();
		//基本データ復帰
		StStab st = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		{
			model.id		= st.id;
			model.type		= st.type;
			model.dmgType	= st.dmgType;
			model.dmgVal	= st.dmgVal;

		}
		return model;
	}
}

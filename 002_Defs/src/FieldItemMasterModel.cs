/*
 * Response wrappers carry an array of FieldItemMasterModel records, each of which can be copied or
 * moved to and from a binary cache. Save flattens the fields into a private struct of five ints,
 * casting both enums to int. It marshals that struct into a new unmanaged block and appends the
 * pointer to the caller's list. Load marshals a block back into the struct and casts the ints back
 * to the enum types. Copy makes an independent duplicate for callers that need to change a record
 * without touching the shared one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// レスポンス用
[Serializable]
public class WWWFieldItemModel : WWWModel
{
	public WWWFieldItemAdapter vals;
}

[Serializable]
public class WWWFieldItemAdapter
{
	public FieldItemMasterModel[] fieldItems;
}

[Serializable]
public class FieldItemMasterModel : ICacheModel
{
	public int id;	// フィールドアイテムID

	public int term;	// 有効ターン数
	
	public FieldItemType type;	// アイテムタイプ
	
	public int val;	// 増減値
	
	public FieldItemAim aim;	// 適用対象
	
	// コピーを作る
	public FieldItemMasterModel Copy()
	{
		// All five fields are value types, so the copy shares no state with the original.
		return new FieldItemMasterModel() {
			id = id,
			term = term,
			type = type,
			val = val,
			aim = aim
		};
	}

	//
	//  Cache Out/In機構
	//
	//================================================================================
	//	StructのMarshalを作成
	//================================================================================
	private struct StStab
	{
		public int id;
		public int term;
		public int type;
		public int val;
		public int aim;
	}
	
	/// <summary>
	/// Five int fields marshal to 20 bytes per cached record.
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
			st.term		= term;
			// Enums travel as plain ints, and Load casts them back without checking that the value
			// is a defined member.
			st.type		= (int)type;
			st.val		= val;
			st.aim		= (int)aim;
		}
		
		//マーシャリング
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, ptr, false);

		// The unmanaged block is not freed here, so the owner of the list must release it.
		bytePtrs.Add( ptr );
	}
	
	//================================================================================
	//	キャッシュ読み込み
	//================================================================================
	public static FieldItemMasterModel Load( IntPtr p )
	{
		// The block at p is read, not freed, so its memory stays the caller's responsibility.
		FieldItemMasterModel model = new FieldItemMasterModel();
		//基本データ復帰
		StStab st = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		{
			model.id	= st.id;
			model.term	= st.term;
			model.type	= (FieldItemType)st.type;
			model.val	= st.val;
			model.aim	= (FieldItemAim)st.aim;
		}
		return model;
	}
}

using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

/// <summary>
/// コラボ期間マスターマスタ
/// </summary>
[Serializable]
public class CollaboPeriodMasterModel : ICacheModel
{
	/// <summary>
	/// id
	/// </summary>
	public int id;
	/// <summary>
	/// タイプ（0：イベント、1：コラボ）
	/// </summary>
	public int type;
	/// <summary>
	/// 開始日時
	/// </summary>
	public string beginAt;
	/// <summary>
	/// 終了日時
	/// </summary>
	public string endAt;
	
	/// <summary>
	/// Type
	/// </summary>
	public CollaboPeriodType CollaboType
	{
		get { return (CollaboPeriodType)this.type; }
	}

	/// <summary>
	/// 開始日時
	/// </summary>
	public DateTime BeginAt
	{
		get { return GameUtility.ParseDate(this.beginAt); }
	}

	/// <summary>
	/// 終了時刻
	/// </summary>
	public DateTime EndAt
	{
		get { return GameUtility.ParseDate(this.endAt); }
	}

	/// <summary>
	/// 構造体のサイズ
	/// </summary>
	public static int StabSize
	{
		// Size of the fixed-layout struct; each date string takes a fixed 13 characters.
		get { return Marshal.SizeOf(typeof(StStab)); }
	}

	/// <summary>
	/// データを構造体に詰め直してセーブ
	/// </summary>
	/// <param name="bytePtrs"></param>
	public void Save(List<IntPtr> bytePtrs)
	{
		var st = new StStab();
		st.beginAt = this.beginAt;
		st.endAt = this.endAt;
		st.id = this.id;
		st.type = this.type;

		// Unmanaged memory is allocated here and handed out through the list, so its owner must
		// release it with Marshal.FreeHGlobal.
		var ptr = Marshal.AllocHGlobal(CollaboPeriodMasterModel.StabSize);
		// false because the new block holds no earlier structure to free.
		Marshal.StructureToPtr(st, ptr, false);

		bytePtrs.Add(ptr);
	}

	/// <summary>
	/// ロード
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	public static CollaboPeriodMasterModel Load(IntPtr p)
	{
		var model = new CollaboPeriodMasterModel();

		// Must read back the same StStab layout that Save wrote.
		var stab = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		model.beginAt = stab.beginAt;
		model.endAt = stab.endAt;
		model.id = stab.id;
		model.type = stab.type;

		return model;
	}

	/// <summary>
	/// キャッシュ情報
	/// </summary>
	struct StStab
	{ 
		/// <summary>
		/// ByValTStr with SizeConst 13 holds at most 12 characters plus the terminator; longer date
		/// strings are cut off.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string beginAt;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string endAt;
		public int id;
		public int type;
	}
};

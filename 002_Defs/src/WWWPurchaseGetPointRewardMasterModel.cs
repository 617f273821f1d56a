/*
 * Point reward master record with the same fixed 64-character unmanaged save and load as
 * PurchaseMasterModel, plus PointRewardModel holding an array of encoded point strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

[Serializable]
public class PointRewardMasterModel : ICacheModel
{
	public string id;

	public PointRewardMasterModel(string _id)
	{
		this.id = _id;
	}

	struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string id;
	}
	public static int StabSize {
		get {
			return Marshal.SizeOf(typeof(StStab));
		}
	}

	public void Save(List<IntPtr> bytePtrs)
	{
		StStab st = new StStab();
		st.id = this.id;

		// Save does not free this block; whoever holds bytePtrs owns it.
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, ptr, false);

		bytePtrs.Add(ptr);
	}

	public static PointRewardMasterModel Load(IntPtr ptr)
	{
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));

		PointRewardMasterModel report = new PointRewardMasterModel(st.id);
		return report;
	}
}

[Serializable]
public class PointRewardModel
{
	public string[] points; // "purchase_num,master_id" が要素数分
}

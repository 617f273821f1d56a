/*
 * Stores a string id and an integer type, and converts them to and from a fixed-size unmanaged
 * block. Save marshals them into newly allocated memory and adds the pointer to the caller's list,
 * and Load rebuilds a model from such a pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class PurchaseMasterModel : ICacheModel
{
	public enum PurchaseType
	{
		Shops,
		Promos,
		Packages
	}

	public string id;
	public int type;

	public PurchaseMasterModel(string _id, int _type)
	{
		this.id = _id;
		this.type = _type;
	}

	public PurchaseType Type
	{
		get { return (PurchaseType)(this.type); }
	}

	struct StStab
	{
		/// <summary>
		/// The id goes into a fixed 64-character field, so a longer id comes back cut short after
		/// Load.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string id;
		public int type;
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
		st.type = this.type;

		// The block is not freed here; whoever holds bytePtrs owns it.
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, ptr, false);

		bytePtrs.Add(ptr);
	}

	public static PurchaseMasterModel Load(IntPtr ptr)
	{
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));

		PurchaseMasterModel report = new PurchaseMasterModel(st.id, st.type);
		return report;
	}
}

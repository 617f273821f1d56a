using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Awaken power master entry, looked up by the unit master's awakenId. The meaning of prm1 and
/// prm2 depends on type (an item id, a range, a spawn condition...).
/// </summary>
[Serializable]
public class AwakenPowerMasterModel : ICacheModel
{
	public int id;
	public AwakenPowerType type;
	public int prm1;
	public int prm2;
	public string name;
	public string description;

	public AwakenPowerMasterModel()
	{
	}

	#region Cache / Marshal

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string description;
		public int id;
		public int type;
		public int prm1;
		public int prm2;
	}

	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	/// <summary>
	/// Caller owns the allocated pointer added to the list and must release it.
	/// </summary>
	public void Save(List<IntPtr> bytePtrs)
	{
		var stab = new StStab();
		stab.name = name;
		stab.description = description;
		stab.id = id;
		stab.type = (int)type;
		stab.prm1 = prm1;
		stab.prm2 = prm2;

		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(stab, ptr, false);
		bytePtrs.Add(ptr);
	}

	public static AwakenPowerMasterModel Load(IntPtr p)
	{
		var m = new AwakenPowerMasterModel();
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.name = s.name;
		m.description = s.description;
		m.id = s.id;
		m.type = (AwakenPowerType)s.type;
		m.prm1 = s.prm1;
		m.prm2 = s.prm2;
		return m;
	}
	#endregion
}

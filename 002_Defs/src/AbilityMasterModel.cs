using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Ability master entry. MasterManager keys abilities by their position in the received array,
/// so the model carries no id of its own.
/// </summary>
[Serializable]
public class AbilityMasterModel : ICacheModel
{
	public string name;
	/// <summary>
	/// Alternate name, shown in place of name under some unit categories.
	/// </summary>
	public string cname;
	public string com;
	/// <summary>
	/// Ability groups; 0 means none.
	/// </summary>
	public int gid_1;
	public int gid_2;

	public Defs.AbilityGroup GroupId1 { get { return (Defs.AbilityGroup)gid_1; } }
	public Defs.AbilityGroup GroupId2 { get { return (Defs.AbilityGroup)gid_2; } }

	public AbilityMasterModel()
	{
	}

	#region Cache / Marshal

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string cname;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string com;
		public int gid_1;
		public int gid_2;
	}

	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	/// <summary>
	/// Caller owns the allocated pointer added to the list and must release it.
	/// </summary>
	public void Save(List<IntPtr> bytePtrs)
	{
		var stab = new StStab();
		stab.name = name;
		stab.cname = cname;
		stab.com = com;
		stab.gid_1 = gid_1;
		stab.gid_2 = gid_2;

		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(stab, ptr, false);
		bytePtrs.Add(ptr);
	}

	public static AbilityMasterModel Load(IntPtr p)
	{
		var m = new AbilityMasterModel();
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.name = s.name;
		m.cname = s.cname;
		m.com = s.com;
		m.gid_1 = s.gid_1;
		m.gid_2 = s.gid_2;
		return m;
	}
	#endregion
}

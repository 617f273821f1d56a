/*
 * Cognomen master record that can be written to and read back from unmanaged memory. Save copies
 * the fields into a fixed-layout struct in a fresh block, and Load rebuilds a model from such a
 * block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public sealed class UserCognomenMasterModel : MasterModel, ICacheModel
{
	public int id;
	public string name;
	public string com;

	public UserCognomenMasterModel()
	{ }

	public UserCognomenMasterModel(int _id, string _name)
	{
		id = _id;
		name = _name;
		com = string.Empty;
	}

	/// <summary>
	/// Fixed inline buffers of 64 and 256 characters give every record the same StabSize, so Load
	/// can read one from any pointer Save produced.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string com;
		public int id;
		public int seq;
	}

	// ModelCache 論理から触られるので必要以上の public 登録はしないこと

	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	public void Save(List<IntPtr> bytePtrs)
	{
		var stab = new StStab();
		stab.name = name;
		stab.com = com;
		stab.id = id;
		// seq is not declared in this class and is inherited, so it travels with the record.
		stab.seq = seq;

		// The new block is handed to the caller's list; this method keeps no reference to it.
		var bytePtr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(stab, bytePtr, false);
		bytePtrs.Add(bytePtr);
	}

	public static UserCognomenMasterModel Load(IntPtr p)
	{
		var userCognomen = new UserCognomenMasterModel();
		var stab = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		userCognomen.name = stab.name;
		userCognomen.com = stab.com;
		userCognomen.id = stab.id;
		userCognomen.seq = stab.seq;
		return userCognomen;
	}
}

/*
 * Emblem master record with type and prm1 parameters that can be written to and read back from
 * unmanaged memory through a fixed struct layout. The struct mirrors the class fields one to one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public sealed class UserEmblemMasterModel : MasterModel, ICacheModel
{
	public const int SpecialTypeBegin	= 9000;

	/// <summary>
	/// id also names the sprite: id 42 formats as meu_i000042 through the six-digit padding in
	/// SpriteName.
	/// </summary>
	public int id;
	public string name;
	public string com;
	public int type;
	public int prm1;

    /// <summary>旧データの紋章スプライト名</summary>
    public string SpriteName { get { return string.Format("meu_i{0:D6}", id); } }

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string com;
		public int id;
		public int seq;
		public int type;
		public int prm1;
	}

	// ModelCache 論理から触られるので必要以上の public 登録はしないこと

	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }

	public void Save(List<IntPtr> bytePtrs)
	{
		var stab = new StStab();
		stab.name = name;
		stab.com = com;
		stab.id = id;
		stab.seq = seq;
		stab.type = type;
		stab.prm1 = prm1;

		// Each call allocates one block of StabSize bytes and appends it to the caller's list;
		// Load reverses the copy field by field.
		var bytePtr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(stab, bytePtr, false);
		bytePtrs.Add(bytePtr);
	}

	public static UserEmblemMasterModel Load(IntPtr p)
	{
		var userEmblem = new UserEmblemMasterModel();
		var stab = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		userEmblem.name = stab.name;
		userEmblem.com = stab.com;
		userEmblem.id = stab.id;
		userEmblem.seq = stab.seq;
		userEmblem.type = stab.type;
		userEmblem.prm1 = stab.prm1;
		return userEmblem;
	}
}

/*
 * Stores one skill effect row (id, type and three parameters) and copies it through a five-int
 * StStab into unmanaged memory and back for the master cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


[Serializable]
public class SkillEffectMasterModel : ICacheModel
{
	//-----------------------
	// メンバ変数
	public	int		id;
	public	int		type;
	public	int		prm1;
	public	int		prm2;
	public	int		prm3;

	//-------------------------------------

	public SkillEffectMasterModel()
	{
	}

	//---------------------------------

	#region Cache / Marshal
	
	struct StStab
	{
		public	int		_id;
		public	int		_type;
		public	int		_prm1;
		public	int		_prm2;
		public	int		_prm3;
	}


	/// <summary>
	/// The size follows from StStab's five ints; adding a field there changes every stored row.
	/// </summary>
	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab));} }

	public void Save(List<IntPtr> bytePtrs) {
		
		var v = new StStab();
		v._id = id;
		v._type = type;
		v._prm1 = prm1;
		v._prm2 = prm2;
		v._prm3 = prm3;

		// The allocated block is added to bytePtrs and must be released with Marshal.FreeHGlobal
		// by whoever holds that list.
		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(v, ptr, false);
		bytePtrs.Add(ptr);
	}
	
	public static SkillEffectMasterModel Load(IntPtr p) {
		
		var m = new SkillEffectMasterModel();
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.id = s._id;
		m.type = s._type;
		m.prm1 = s._prm1;
		m.prm2 = s._prm2;
		m.prm3 = s._prm3;
		
		return m;
	}
	#endregion 
}

/*
 * Defines the server wrapper for slate reward rows, the row itself with marshal-based Save and
 * Load for the master cache, and the result returned when a slate reward is received.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class WWWSlateRewardModel : WWWModel
{
	public WWWSlateRewardAdapter vals;
}

[Serializable]
public class WWWSlateRewardAdapter
{
	public SlateRewardMasterModel[] slateRewards;	
}

[Serializable]
public class SlateRewardMasterModel : ICacheModel
{
	public	int	id;
	public	int	sCnt;
	public	int	reType;
	public	int	reCnt;

	//---------------------------------------------------

	#region Cache / Marshal
	
	struct StStab
	{
		public	int	id;
		public	int	sCnt;
		public	int	reType;
		public	int	reCnt;
	}

	/// <summary>
	/// Four ints; the struct's field order fixes the stored layout.
	/// </summary>
	public static int StabSize { get {  return Marshal.SizeOf(typeof(StStab));} }
	
	public void Save(List<IntPtr> bytePtrs) {
		
		var v = new StStab();
		v.id = id;
		v.sCnt = sCnt;
		v.reType = reType;
		v.reCnt = reCnt;

		// The unmanaged block goes into bytePtrs and must later be released with
		// Marshal.FreeHGlobal by the list's owner.
		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(v, ptr, false);
		bytePtrs.Add(ptr);
	}
	
	public static SlateRewardMasterModel Load(IntPtr p) {
		
		var m = new SlateRewardMasterModel();
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.id = s.id;
		m.sCnt = s.sCnt;
		m.reType = s.reType;
		m.reCnt = s.reCnt;

		return m;
	}
	#endregion 
}

[Serializable]
public class WWWReceiveSlateRewardResultModel : WWWModel
{
	public ReceiveSlateRewardResultModel vals;
}

/// <summary>
/// The result fields are plain counts; unit holds a single added unit, unlike the array in the
/// exchange result.
/// </summary>
[Serializable]
public class ReceiveSlateRewardResultModel
{
	public int slate;
	public int coin;
	public int point;
	public int mstone;
	public int bTicket;
	public int staDrug;
	public int apDrug;
	public int monMax;
	public AddUnitModel unit;
}

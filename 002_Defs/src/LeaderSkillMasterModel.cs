/*
 * Holds one leader skill row: a header (id, name, comment, sType, the ivl values, cond) and three
 * buff slots, each with a BuffType, target filters, six values and a boost. The indexed getters
 * turn a slot index into the matching field so callers can loop over slots, and ContainsType walks
 * the slots through those getters. Save and Load copy every field through the private fixed-layout
 * StStab into unmanaged memory and back for the master cache. Both must list the same fields for a
 * row to survive the round trip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


[Serializable]
public class LeaderSkillMasterModel : ICacheModel
{
	
	public int id;
	public string name;
	public string comment;
	public LeaderSkillType sType;
	public int ivl1;
	public int ivl2;
	public int ivl3;
	public int cond;

	public BuffType type1;
	public int target1;
	public int targetType1;
	public int targetRarity1;
	public int pairCond1;
	public int typeCond1;
	public int val11;
	public int val12;
	public int val13;
	public int val14;
	public int val15;
	public int val16;
	public int boost1;

	public BuffType type2;
	public int target2;
	public int targetType2;
	public int targetRarity2;
	public int pairCond2;
	public int typeCond2;
	public int val21;
	public int val22;
	public int val23;
	public int val24;
	public int val25;
	public int val26;
	public int boost2;
	
	public BuffType type3;
	public int target3;
	public int targetType3;
	public int targetRarity3;
	public int pairCond3;
	public int typeCond3;
	public int val31;
	public int val32;
	public int val33;
	public int val34;
	public int val35;
	public int val36;
	public int boost3;


	/// <summary>
	/// Cache for Comment; null means not yet built, so the first read builds it.
	/// </summary>
	private string formatedComment = null;
	
	//---------------------------------------------------

	public LeaderSkillMasterModel()
	{
	}

	//---------------------------------------------------

	public string Comment
	{
		get{
			// The text is built once: a null or empty comment becomes string.Empty, otherwise
			// every '#' becomes a newline, so "A#B" shows as two lines. Later edits to comment are
			// not picked up because the cache is never cleared.
			if (formatedComment == null) {
				if (string.IsNullOrEmpty(this.comment)) {
					formatedComment = string.Empty;
				}
				else {
					formatedComment = comment.Replace("#", "\n");
				}
			}
			return formatedComment;
		}
	}

	//---------------------------------------------------

	public BuffType GetBuffType(int idx)
	{
		// Index 0 and 1 pick slots one and two; any other value, including 2 or a negative, falls
		// to slot three, so no index throws. The other slot getters below use the same mapping.
		switch (idx) {
		case 0: return this.type1;
		case 1: return this.type2;
		default: return this.type3;
		}
	}

	public int GetTarget(int idx)
	{
		switch (idx) {
		case 0: return this.target1;
		case 1: return this.target2;
		default: return this.target3;
		}
	}

	public int GetTargetType(int idx)
	{
		switch (idx) {
		case 0: return this.targetType1;
		case 1: return this.targetType2;
		default: return this.targetType3;
		}
	}

	public int GetTargetRarity(int idx)
	{
		switch (idx) {
		case 0: return this.targetRarity1;
		case 1: return this.targetRarity2;
		default: return this.targetRarity3;
		}
	}

	public int GetPairCond(int idx)
	{
		switch (idx) {
		case 0: return this.pairCond1;
		case 1: return this.pairCond2;
		default: return this.pairCond3;
		}
	}

	public int GetTypeCond(int idx)
	{
		switch (idx) {
		case 0: return this.typeCond1;
		case 1: return this.typeCond2;
		default: return this.typeCond3;
		}
	}

	/// <summary>
	/// Only the second value of each slot has an indexed getter; the other values are read by field
	/// name.
	/// </summary>
	public int GetVal2(int idx)
	{
		switch (idx) {
		case 0: return this.val12;
		case 1: return this.val22;
		default: return this.val32;
		}
	}


	//---------------------------------------------------

	public bool ContainsType(BuffType buffType)
	{
		// Slots are read in order up to GameUtility.LeaderSkillNumMax; an index past 2 maps back
		// to slot three through GetBuffType.
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; ++i) {
			BuffType type = this.GetBuffType(i);
			// The first None slot ends the search, so a buff placed after an empty slot is not
			// found; slots must be filled from the first.
			if (type == BuffType.None) {
				return false;
			}
			if (type == buffType) {
				return true;
			}
		}
		return false;
	}

	//---------------------------------------------------

	#region Cache / Marshal

	private struct StStab
	{
		/// <summary>
		/// The field order here, not the class's, fixes the byte layout and StabSize; reordering or
		/// adding fields shifts every stored row. Name and comment are inlined as fixed text of 64
		/// and 512 characters, and longer strings are cut to fit.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)] public string	name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=512)] public string	comment;
		public int	id;
		/// <summary>
		/// Enums are stored as plain ints and cast back in Load.
		/// </summary>
		public int	sType;
		public int	ivl1;
		public int	ivl2;
		public int	ivl3;
		public int	type1;
		public int	val11;
		public int	val12;
		public int	val13;
		public int	val14;
		public int	val15;
		public int	val16;
		public int	boost1;
		public int	type2;
		public int	val21;
		public int	val22;
		public int	val23;
		public int	val24;
		public int	val25;
		public int	val26;
		public int	boost2;
		public int	type3;
		public int	val31;
		public int	val32;
		public int	val33;
		public int	val34;
		public int	val35;
		public int	val36;
		public int	boost3;
		public int	target1;
		public int	targetType1;
		public int	pairCond1;
		public int	typeCond1;
		public int	targetRarity1;
		public int	target2;
		public int	targetType2;
		public int	pairCond2;
		public int	typeCond2;
		public int	targetRarity2;
		public int	target3;
		public int	targetType3;
		public int	pairCond3;
		public int	typeCond3;
		public int	targetRarity3;
		public int	cond;
	}

	public static int StabSize { get {
		// Byte size of one marshalled row; Save allocates exactly this much and Load expects a
		// block of this layout.
		return Marshal.SizeOf(typeof(StStab));
	}}

	public void Save(List<IntPtr> bytePtrs) {
		var v = new StStab();
		v.name = name;
		v.comment = comment;
		v.id = id;
		v.sType = (int)sType;
		v.ivl1 = ivl1;
		v.ivl2 = ivl2;
		v.ivl3 = ivl3;
		v.type1 = (int)type1;
		v.val11 = val11;
		v.val12 = val12;
		v.val13 = val13;
		v.val14 = val14;
		v.val15 = val15;
		v.val16 = val16;
		v.boost1 = boost1;
		v.type2 = (int)type2;
		v.val21 = val21;
		v.val22 = val22;
		v.val23 = val23;
		v.val24 = val24;
		v.val25 = val25;
		v.val26 = val26;
		v.boost2 = boost2;
		v.type3 = (int)type3;
		v.val31 = val31;
		v.val32 = val32;
		v.val33 = val33;
		v.val34 = val34;
		v.val35 = val35;
		v.val36 = val36;
		v.boost3 = boost3;
		v.target1 = target1;
		v.targetType1 = targetType1;
		v.pairCond1 = pairCond1;
		v.typeCond1 = typeCond1;
		v.targetRarity1 = targetRarity1;
		v.target2 = target2;
		v.targetType2 = targetType2;
		v.pairCond2 = pairCond2;
		v.typeCond2 = typeCond2;
		v.targetRarity2 = targetRarity2;
		v.target3 = target3;
		v.targetType3 = targetType3;
		v.pairCond3 = pairCond3;
		v.typeCond3 = typeCond3;
		v.targetRarity3 = targetRarity3;
		v.cond = cond;

		// The block comes from the unmanaged heap and is not collected; whoever holds bytePtrs
		// must free each entry with Marshal.FreeHGlobal. fDeleteOld is false because the fresh
		// block holds no earlier structure to release.
		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(v, ptr, false);
		bytePtrs.Add(ptr);
	}

	public static LeaderSkillMasterModel Load(IntPtr p) {
		var m = new LeaderSkillMasterModel();
		// p must point at a block laid out as StStab. Enum values are cast back without range
		// checks, so an unknown number yields an undefined BuffType or LeaderSkillType rather than
		// an error. The new instance's comment cache is empty, so Comment is rebuilt on first
		// read.
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.name = s.name;
		m.comment = s.comment;
		m.id = s.id;
		m.sType = (LeaderSkillType)s.sType;
		m.ivl1 = s.ivl1;
		m.ivl2 = s.ivl2;
		m.ivl3 = s.ivl3;
		m.type1 = (BuffType)s.type1;
		m.val11 = s.val11;
		m.val12 = s.val12;
		m.val13 = s.val13;
		m.val14 = s.val14;
		m.val15 = s.val15;
		m.val16 = s.val16;
		m.boost1 = s.boost1;
		m.type2 = (BuffType)s.type2;
		m.val21 = s.val21;
		m.val22 = s.val22;
		m.val23 = s.val23;
		m.val24 = s.val24;
		m.val25 = s.val25;
		m.val26 = s.val26;
		m.boost2 = s.boost2;
		m.type3 = (BuffType)s.type3;
		m.val31 = s.val31;
		m.val32 = s.val32;
		m.val33 = s.val33;
		m.val34 = s.val34;
		m.val35 = s.val35;
		m.val36 = s.val36;
		m.boost3 = s.boost3;
		m.target1 = s.target1;
		m.targetType1 = s.targetType1;
		m.pairCond1 = s.pairCond1;
		m.typeCond1 = s.typeCond1;
		m.targetRarity1 = s.targetRarity1;
		m.target2 = s.target2;
		m.targetType2 = s.targetType2;
		m.pairCond2 = s.pairCond2;
		m.typeCond2 = s.typeCond2;
		m.targetRarity2 = s.targetRarity2;
		m.target3 = s.target3;
		m.targetType3 = s.targetType3;
		m.pairCond3 = s.pairCond3;
		m.typeCond3 = s.typeCond3;
		m.targetRarity3 = s.targetRarity3;
		m.cond = s.cond;

		return m;
	}
	#endregion 
}

/*
 * Defines the server wrapper for a skill list and the skill master row. A row's cid, optionbit and
 * prm1 to prm8 drive the charge logic: GetChargeMaxLv reads which parameters are filled to find
 * how many charge levels exist, and GetChargeId uses that bound to map a level to the skill id for
 * that level. Save and Load copy every field through a private fixed-layout StStab into unmanaged
 * memory and back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class WWWSkillModel : WWWModel
{
	public WWWSkillAdapter vals;
}

[Serializable]
public class WWWSkillAdapter
{
	public SkillMasterModel[] skills;
}

[Serializable]
public class SkillMasterModel : ICacheModel
{
	public enum SkillOK
	{
		None = 0,
		First,
		Area,
		Dead,
		Dying,
		Num,
	}

	private static int limitChargeLv = 5;   // チャージできる最大段階(5段階目は完成状態の意味でスキルなし)

	public int id;
	public int cid;
	public string name;
	public string comment;
	public int rqPoint;
	public int rge;
	public int target;
	public int targetType;
	public int pairCond;
	public int typeCond;
	public SkillType type;
	public int optionbit;
	public int maxLv;
	public int absoRge;
	public SkillKind kind;
	public SkillOK skillOK;
	public int useLimit;
	public int chainPlus;
	public int effId;
	public int prm1;
	public int prm2;
	public int prm3;
	public int prm4;
	public int prm5;
	public int prm6;
	public int prm7;
	public int prm8;

	public int absoRge4x4;
	public int absoRge5x5;

	public int boost;


	private string formatedComment = null;

	public SkillMasterModel() {

	}

	/// <summary>
	/// Built once on first read with '#' turned into newlines; later edits to comment are not
	/// picked up.
	/// </summary>
	public string Comment{get{
		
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

	public static bool IsBuffUpKind(SkillKind _kind)
	{
		// True only for these four kinds; every other SkillKind returns false.
		switch (_kind) {
		case SkillKind.BuffUp:
		case SkillKind.EnhanceAtk:
		case SkillKind.Revive:
		case SkillKind.CriticalUp:
			return true;
		default:
			return false;
		}
	}

	//---------------------------------------------------

	private bool HasDoubleSkill {get{
		// Set when the GameUtility.SKILL_OPTBIT_CHARGE_USE_DOUBLESKILL bit is present in
		// optionbit; it switches the parameters from one id per level to a primary and secondary
		// pair per level.
		return (this.optionbit & GameUtility.SKILL_OPTBIT_CHARGE_USE_DOUBLESKILL) > 0;
	}}

	public int GetChargeMaxLv()
	{
		// Only AttackCharge skills have charge levels; every other cid reports 0.
		if (this.cid != (int)GameUtility.NormalSkillComponentID.AttackCharge) {
			return 0;
		}

		// In double mode the pairs prm4/prm5 and prm6/prm7 hold levels two and three, and the
		// first all-zero pair ends the chain; e.g. prm4 = 12, prm5 = 0, prm6 = prm7 = 0 gives 2.
		// The result here never exceeds 3.
		if (HasDoubleSkill) {
			if (this.prm4 == 0 && this.prm5 == 0) {
				return 1;
			} else if (this.prm6 == 0 && this.prm7 == 0) {
				return 2;
			} else {
				return 3;
			}
		}

		// In single mode prm2 is level one and each later prm the next level, so the first zero
		// among prm3 to prm6 ends the chain; e.g. prm3 = 7, prm4 = 0 gives 2, and all four filled
		// gives limitChargeLv.
		if (this.prm3 == 0) {
			return 1;
		} else if (this.prm4 == 0) {
			return 2;
		} else if (this.prm5 == 0) {
			return 3;
		} else if (this.prm6 == 0) {
			return 4;
		}

		return limitChargeLv;
	}

	public int GetChargeId(int lv, bool isSecondary = false)
	{
		// Levels run from 0 to GetChargeMaxLv(); anything outside, or a non-charge skill, returns
		// 0, so 0 also means no id.
		if (this.cid != (int)GameUtility.NormalSkillComponentID.AttackCharge || lv >= GetChargeMaxLv()+1 || lv < 0) {
			return 0;
		}
	
		// Double mode: primary ids are id, prm2, prm4, prm6 for levels 0 to 3 and secondary ids
		// are prm3, prm5, prm7 for levels 1 to 3; a secondary request at level 0 falls through to
		// 0.
		if (HasDoubleSkill) {
			if (isSecondary) {
				switch (lv) {
				case 1: return this.prm3;
				case 2: return this.prm5;
				case 3: return this.prm7;
				}
			} else {
				switch (lv) {
				case 0: return this.id;
				case 1: return this.prm2;
				case 2: return this.prm4;
				case 3: return this.prm6;
				}
			}
		} else {
			// Single mode has no secondary ids. A primary level k above 0 reads prm(k+1); e.g.
			// prm2 = 101, prm3 = 102, prm4 = 0 gives a max of 2, so level 2 returns 102 and level
			// 3 is rejected by the bound check.
			if (isSecondary) {
				return 0;
			} else {
				switch (lv) {
				case 0: return this.id;
				case 1: return this.prm2;
				case 2: return this.prm3;
				case 3: return this.prm4;
				case 4: return this.prm5;
				case 5: return this.prm6;
				}
			}
		}
		return 0;
	}
	
	public int GetPrm(int idx) {

		// Zero-based: idx 0 reads prm1 and idx 7 reads prm8; any other index returns 0 instead of
		// throwing.
		switch (idx) {
		case 0: return prm1;
		case 1: return prm2;
		case 2: return prm3;
		case 3: return prm4;
		case 4: return prm5;
		case 5: return prm6;
		case 6: return prm7;
		case 7: return prm8;
		}
		return 0;
	}

	//---------------------------------------------------

	#region Cache / Marshal

	struct StStab
	{
		/// <summary>
		/// The field order here sets the marshalled layout and StabSize; name and comment are
		/// inlined as 64- and 512-character fixed text, so longer strings are cut.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)] public string	name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=512)] public string	comment;
		public int	id;
		public int  cid;
		public int	rqPoint;
		public int	rge;
		public int	target;
		public int	targetType;
		public int	type;
		public int	optionbit;
		public int	maxLv;
		public int	absoRge;
		public int	kind;
		public int	skillOK;
		public int	useLimit;
		public int	chainPlus;
		public int	effId;
		public int	prm1;
		public int	prm2;
		public int	prm3;
		public int	prm4;
		public int	prm5;
		public int	prm6;
		public int	prm7;
		public int	prm8;
		public int	pairCond;
		public int	typeCond;
		public int	absoRge4x4;
		public int	absoRge5x5;
		public int	boost;
	}

	public static int StabSize { get {  return Marshal.SizeOf(typeof(StStab));} }

	public void Save(List<IntPtr> bytePtrs) {
		
		var v = new StStab();
		v.name = name;
		v.comment = comment;
		v.id = id;
		v.cid = cid;
		v.rqPoint = rqPoint;
		v.rge = rge;
		v.target = target;
		v.targetType = targetType;
		v.type = (int)type;
		v.optionbit = optionbit;
		v.maxLv = maxLv;
		v.absoRge = absoRge;
		v.kind = (int)kind;
		v.skillOK = (int)skillOK;
		v.useLimit = useLimit;
		v.chainPlus = chainPlus;
		v.effId = effId;
		v.prm1 = prm1;
		v.prm2 = prm2;
		v.prm3 = prm3;
		v.prm4 = prm4;
		v.prm5 = prm5;
		v.prm6 = prm6;
		v.prm7 = prm7;
		v.prm8 = prm8;
		v.pairCond = pairCond;
		v.typeCond = typeCond;
		v.absoRge4x4 = absoRge4x4;
		v.absoRge5x5 = absoRge5x5;
		v.boost = boost;

		// The unmanaged block is added to bytePtrs and not freed here; the owner of the list must
		// call Marshal.FreeHGlobal on it.
		var ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(v, ptr, false);
		bytePtrs.Add(ptr);
	}

	public static SkillMasterModel Load(IntPtr p) {
		
		var m = new SkillMasterModel();
		// p must point at a StStab-shaped block; type, kind and skillOK are cast back from ints
		// without checks.
		var s = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		m.name = s.name;
		m.comment = s.comment;
		m.id = s.id;
		m.cid = s.cid;
		m.rqPoint = s.rqPoint;
		m.rge = s.rge;
		m.target = s.target;
		m.targetType = s.targetType;
		m.type = (SkillType)s.type;
		m.optionbit = s.optionbit;
		m.maxLv = s.maxLv;
		m.absoRge = s.absoRge;
		m.kind = (SkillKind)s.kind;
		m.skillOK = (SkillOK)s.skillOK;
		m.useLimit = s.useLimit;
		m.chainPlus = s.chainPlus;
		m.effId = s.effId;
		m.prm1 = s.prm1;
		m.prm2 = s.prm2;
		m.prm3 = s.prm3;
		m.prm4 = s.prm4;
		m.prm5 = s.prm5;
		m.prm6 = s.prm6;
		m.prm7 = s.prm7;
		m.prm8 = s.prm8;
		m.typeCond = s.typeCond;
		m.pairCond = s.pairCond;
		m.absoRge4x4 = s.absoRge4x4;
		m.absoRge5x5 = s.absoRge5x5;
		m.boost = s.boost;

		return m;
	}
	#endregion 
}

/*
 * Serializable option data for units, unwrapped from a response whose vals holds an array of
 * LUnitOptMasterModel. Each master entry lists its forms as LUnitOptModel entries in data, plus
 * optional crz and des entries and five one-time entries. Each form packs four slots of skill,
 * second skill, probability, command, attribute and move mask into numbered fields, which are read
 * back by 0-based index. Counts and move grids are computed on first use and cached, so they do
 * not follow later field changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WWWLUnitOptModel : WWWModel
{
	public WWWLUnitOptAdapter vals;
}

[Serializable]
public class WWWLUnitOptAdapter
{
	public LUnitOptMasterModel[] units;
}

[Serializable]
public sealed class LUnitOptMasterModel : MasterModel
{
	public static readonly int oneTimeNum = 5;

	public enum Mode
	{
		Normal,
		Turn,
	}
	public enum OneTimeMode
	{
		Priority,
		Separate,
	}

	public int id;
	public int fAtkSkill;	// formation attack skill
	public int fAtkSkill_2nd;	// formation attack skill
	public OneTimeMode oneTimeMode;
	public Mode md; // Modeに併用してるだけ 0:ソロ 1:レイド
	public LUnitOptModel[] data;
	public LUnitOptModel crz;
	public LUnitOptModel des;
	/// <summary>
	/// Sized by oneTimeNum; Initialize numbers the entries from 0 in order.
	/// </summary>
	public LUnitOptOneTimeModel[] oneTimes = new LUnitOptOneTimeModel[oneTimeNum];
	/// <summary>
	/// -1 means Count has not been computed yet.
	/// </summary>
	private int count = -1;

	public LUnitOptModel[] GetOptModels()
	{
		// Order is every data entry, then crz, then des; crz and des are skipped when null.
		var _optModels = new List<LUnitOptModel>();
		if (this.data != null) {
			for (int i = 0; i < this.data.Length; ++i) {
				_optModels.Add(this.data[i]);
			}
		}
		if (crz != null) {
			_optModels.Add(this.crz);
		}
		if (des != null) {
			_optModels.Add(this.des);
		}
		return _optModels.ToArray();
	}
	public LUnitOptModel GetForms(int index)
	{
		// Only indices below Count return a form, so entries after the first zero flg are not
		// returned here.
		if (index < this.Count) {
			return this.data[index];
		}
		else {
			return null;
		}
	}
	
	public int Count
	{
		get
		{
			if (this.count < 0) {
				this.count = 0;
				if (this.data != null) {
					for (int i = 0; i < this.data.Length; i++) {
						// Counts leading entries with a nonzero flg and stops at the first zero;
						// flags 3, 5, 0, 2 give 2.
						if (this.data[i].flg != 0) {
							this.count++;
						}
						else {
							break;
						}
					}
				}
			}
			return this.count;
		}
	}

	public void Initialize()
	{
		int i = 0;
		foreach (LUnitOptOneTimeModel m in this.oneTimes) {
			// Each one-time entry gets its position as index.
			m.index = i++;
		}
	}
}

[Serializable]
public sealed class LUnitOptOneTimeModel
{
	public int index;	// 発動するindex
	public int skill;
	public int skill_2nd;
	public int targets;
	public int flg;
	public int flgPrm;
	public string cmd;
	public int once;
	public int always;	// 1以上なら発動回数無制限
	
	public bool Always
	{
		get { return always > 0; }
	}
}

[Serializable]
public sealed class LUnitOptModel
{
	public int flg;
	public int flgPrm1;
	public int skill1;
	public int skill2;
	public int skill3;
	public int skill4;
	public int skill1_2nd;
	public int skill2_2nd;
	public int skill3_2nd;
	public int skill4_2nd;
	public int prob1;
	public int prob2;
	public int prob3;
	public int prob4;
	public string cmd1;
	public string cmd2;
	public string cmd3;
	public string cmd4;

	public GameUtility.Attr attr1 = GameUtility.Attr.None;
	public GameUtility.Attr attr2 = GameUtility.Attr.None;
	public GameUtility.Attr attr3 = GameUtility.Attr.None;
	public GameUtility.Attr attr4 = GameUtility.Attr.None;
	public int mv1;
	public int mv2;
	public int mv3;
	public int mv4;

	private List<int[,]> mvRge;
	private readonly int formCount = 4;
	private int count = -1;

	public bool IsHadesFlg
	{
		// True for flg 11 through 16 inclusive.
		get { return this.flg >= 11 && this.flg <= 16; }
	}
	public static bool IsLivingTransformFlg(int flg)
	{
		switch (flg) {
			case 27:
			case 28:
				return true;
			default:
				return false;
		}
	}
	
	public int Count
	{
		get
		{
			if (this.count < 0) {
				this.count = 0;
				for (int i = 0; i < this.formCount; i++) {
					// Counts leading slots with a non-empty command and stops at the first empty
					// one.
					if (!string.IsNullOrEmpty(Cmd(i))) {
						this.count++;
					}
					else {
						break;
					}
				}
			}
			return this.count;
		}
	}

	public int Skill(int index)
	{
		int[] skills = new int[]
		{
			this.skill1,
			this.skill2,
			this.skill3,
			this.skill4,
		};
		// An out-of-range index falls back to slot 0, so Skill(4) returns skill1; the other slot
		// readers behave the same way.
		if (0 <= index && index < skills.Length) {
			return skills[index];
		}
		else {
			return skills[0];
		}
	}
	public int Skill2(int index)
	{
		var skills2 = new int[] {
			this.skill1_2nd,
			this.skill2_2nd,
			this.skill3_2nd,
			this.skill4_2nd,
		};
		if (0 <= index && index < skills2.Length) {
			return skills2[index];
		}
		else {
			return skills2[0];
		}
	}
	public int Prob(int index)
	{
		int[] probs = new int[]
		{
			this.prob1,
			this.prob2,
			this.prob3,
			this.prob4,
		};
		if (0 <= index && index < probs.Length) {
			return probs[index];
		}
		else {
			return probs[0];
		}
	}
	public string Cmd(int index)
	{
		string[] _cmds = new string[] {
			this.cmd1,
			this.cmd2,
			this.cmd3,
			this.cmd4,
		};
		if (0 <= index && index < _cmds.Length) {
			return _cmds[index];
		}
		else {
			return _cmds[0];
		}
	}
	public GameUtility.Attr Attr(int index)
	{
		GameUtility.Attr[] _atrs = new GameUtility.Attr[]
		{
			this.attr1,
			this.attr2,
			this.attr3,
			this.attr4,
		};
		if (0 <= index && index < _atrs.Length) {
			return _atrs[index];
		}
		else {
			return _atrs[0];
		}
	}
	public int[,] MvRge(int index)
	{
		// Built once from mv1 to mv4 and cached.
		if (object.ReferenceEquals(this.mvRge, null)) {
			mvRge = new List<int[,]>();
			var mvs = new int[] { this.mv1, this.mv2, this.mv3, this.mv4 };
			foreach (int mv in mvs)
			{
				var rge = new int[3, 3];
				// Bits 0 to 7 mark the eight cells around the centre with 1, and bits 8 to 15 mark
				// the same cells with MOVE_RANGE_MAX; the low bit wins when both are set. Example:
				// mv 0x102 sets row 0, column 1 to 1 and row 0, column 0 to MOVE_RANGE_MAX.
				rge[0, 0] = (mv & 1)    > 0 ? 1 : (mv & 0x100)  > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[0, 1] = (mv & 2)    > 0 ? 1 : (mv & 0x200)  > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[0, 2] = (mv & 4)    > 0 ? 1 : (mv & 0x400)  > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[1, 0] = (mv & 8)    > 0 ? 1 : (mv & 0x800)  > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				// The centre cell is always 0.
				rge[1, 1] = 0;
				rge[1, 2] = (mv & 0x10) > 0 ? 1 : (mv & 0x1000) > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[2, 0] = (mv & 0x20) > 0 ? 1 : (mv & 0x2000) > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[2, 1] = (mv & 0x40) > 0 ? 1 : (mv & 0x4000) > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				rge[2, 2] = (mv & 0x80) > 0 ? 1 : (mv & 0x8000) > 0 ? GamePlayManager.MOVE_RANGE_MAX : 0;
				this.mvRge.Add(rge);
			}
		}
		if (0 <= index && index < this.mvRge.Count) {
			return this.mvRge[index];
		}
		else {
			// An out-of-range index returns the grid for mv1.
			return this.mvRge[0];
		}
	}
}

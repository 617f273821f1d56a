/*
 * Attaches a charge, identified by model.id, to the unit on the origin cell of a skill. Play
 * resets the per-cast Uid table, plays the caster's animation for a primary cast, and starts
 * InitPlayAction after 0.3 seconds, or immediately for a secondary cast. SelfAction is the only
 * range method with a body. The private DoAction is reached only through it, so all other shapes
 * produce no effect.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillChargeController : SkillController 
{
	private static string TAG = "SkillChargeController";
	/// <summary>
	/// Uids already charged in this cast; Play clears it first.
	/// </summary>
	private Hashtable checkTable = new Hashtable();
	private float delayTime = 0.3f;

	#region implemented abstract members of DispatchComponent

	public bool IsUnit
	{
		get
		{
			return false;
		}
	}

	#endregion	

	#region implemented abstract members of DispatchComponent

	public SkillKind SKind
	{
		get
		{
			return SkillKind.Atk;
		}
	}
	#endregion

	#region ISkillController

	/// <summary>
	/// These getters forward to handler and fall back to None, 0, Dmg(0) or -1 when it is null.
	/// </summary>
	public GameUtility.UnitStand Stand
	{
		get
		{
            return (GameUtility.UnitStand)(handler == null ? GameUtility.UnitStand.None : handler.Stand);
		}
	}

	public int Uid
	{
		get
		{
			return handler == null ? 0 : handler.Uid;
		}
	}

	public Dmg AtkWithLSkill
	{
		get
		{
			return handler == null ? new Dmg(0) : handler.AtkWithLSkill;
		}
	}

    public GameUtility.Attr Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? -1 : (int)handler.Attr);
		}
	}
	public GameUtility.Attr Sub1Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? 0 : handler.Sub1Attr);
		}
	}

	public int Sub1AttrLv
	{
		get
		{
			return handler == null ? 0 : handler.Sub1AttrLv;
		}
	}
	public GameUtility.Attr Sub2Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? 0 : handler.Sub2Attr);
		}
	}

	public int Sub2AttrLv
	{
		get
		{
			return handler == null ? 0 : handler.Sub2AttrLv;
		}
	}

	public void PlaySkillAnimation(bool onEffect)
	{
		if (handler != null && !secondary)
		{
			handler.PlaySkillAnimation(onEffect);
		}
	}

	public void PlayLargeSkillAnimation(bool onEffect)
	{
		if (handler != null && !secondary)
		{
			handler.PlayLargeSkillAnimation(onEffect);
		}
	}

	public void ShowHp()
	{
		if (handler != null)
		{
			handler.ShowHp();
		}
	}

	public void HideHp()
	{
		if (handler != null)
		{
			handler.HideHp();
		}
	}

	#endregion	

	/// <summary>
	/// 發射
	/// </summary>
	public override void Play(Action<int[]> m, int[] param = null)
	{
		base.Play(m, param);
        checkTable.Clear();
		// handler is dereferenced without a null check on a primary cast.
		if (!secondary)
		{
			handler.PlaySkillAnimation(true);
		}
        delayTime = secondary ? 0.0f : 0.3f;
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0));

	}

	protected override void PlayAction(float _delayTime)
	{
		// The argument is discarded, and 0 goes to the base before a one-second FinishAfterDelay
		// coroutine starts.
		base.PlayAction (0.0f);
		StartCoroutine(FinishAfterDelay(1.0f));

	}

	private void DoAction(int col, int row, int selfCol, int selfRow)
	{
        // Rejects off-board cells and cells already marked in checkFlg, then marks the cell before
        // looking up its unit, so an empty cell is also marked.
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW) return;
        if (checkFlg[col, row])
        {
            return;
        }
        checkFlg[col, row] = true;
        var unit = unitRoot.GetUnitController(col, row);
        if (unit == null) return;

        if (unit.Dead || unit.Grave || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond)) return;
        // With the SELF bit in Range, the caster's own unit cannot receive the charge.
        if ((Range & (int)GameUtility.SkillRange.SELF) > 0 && unit == handler) return;
        if (checkTable.ContainsKey(unit.Uid)) return;
        checkTable[unit.Uid] = true;  // 資料檢查
				
		// There are no stand, seal or ignore checks: any living, non-grave unit that
		// IsTargetByTypeAttr accepts is charged once per cast.
		unit.AttachCharge(model.id);
	}

	#region implemented abstract members of SkillAbstract

	/// <summary>
	/// Selfs the action.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		// selfCol and selfRow are passed as the origin but DoAction does not read them.
		DoAction(col, row, col, row);
	}

	/// <summary>
	/// Tlaction.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Taction.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Traction.
	/// </summary>
	protected override void TRAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Laction.
	/// </summary>
	protected override void LAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Raction.
	/// </summary>
	protected override void RAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Lbaction.
	/// </summary>
	protected override void LBAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Baction.
	/// </summary>
	protected override void BAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Rbaction.
	/// </summary>
	protected override void RBAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Vs the action.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Hs the action.
	/// </summary>
	protected override void HAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// H的the action l3.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// H的the action r3.
	/// </summary>
	protected override void HActionR3(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// H的the action l1.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// H的the action r1.
	/// </summary>
	protected override void HActionR1(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Cs the action l.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// Cs the action r.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
	}

	/// <summary>
	/// This override has an empty body, as do all the other range overrides apart from SelfAction,
	/// so no area shape adds cells beyond the origin.
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0)
	{
	}

	#endregion
}

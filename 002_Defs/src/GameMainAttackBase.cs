/*
 * Shared base for attack steps that apply a unit root's queued attach actions group by group
 * before continuing. DoAttachAttackAction starts a coroutine on the handler. The coroutine walks
 * AttachOrderList, pauses 0.33 s after each group in which anything attached, and pauses 0.33 s
 * once more at the end if any group did. It then clears the list and invokes the continuation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMainAttackBase : GameMainModule
{
	/// <summary>
	/// Cached once in the static constructor and reused for every pause, so no new wait object is
	/// made per yield.
	/// </summary>
	private readonly static WaitForSeconds GroupSepWait;

	private readonly static WaitForSeconds AttachAfterWait;

	static GameMainAttackBase()
	{
		GameMainAttackBase.GroupSepWait = new WaitForSeconds(0.33f);
		GameMainAttackBase.AttachAfterWait = new WaitForSeconds(0.33f);
	}

	protected GameMainAttackBase()
	{
	}

	/// <summary>
	/// Every entry is tried rather than stopping at the first success, so all actions in the group
	/// get a chance to attach.
	/// </summary>
	private bool AttachBuffToUnits(List<UnitRootController.AttachActionData> data, UnitRootController unitRoot)
	{
		bool attached = false;
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].DoAttach(unitRoot))
			{
				attached = true;
			}
		}
		return attached;
	}

	protected void DoAttachAttackAction(UnitRootController unitRoot, Action nextAction)
	{
		base.handler.RunCoroutine(this.DoOrderAction(nextAction, unitRoot));
	}

	private IEnumerator DoOrderAction(Action nextAction, UnitRootController unitRoot)
	{
		List<UnitRootController.AttachActionData>[] attachOrderList = unitRoot.AttachOrderList;
		if (attachOrderList != null)
		{
			int attachedGroups = 0;
			for (int i = 0; i < attachOrderList.Length; i++)
			{
				bool attached = false;
				if (attachOrderList[i] != null && this.AttachBuffToUnits(attachOrderList[i], unitRoot))
				{
					attachedGroups++;
					attached = true;
				}
				if (attached)
				{
					yield return GameMainAttackBase.GroupSepWait;
				}
			}
			if (attachedGroups > 0)
			{
				yield return GameMainAttackBase.AttachAfterWait;
			}
		}
		// Reached even when AttachOrderList is null, so the list is always cleared and nextAction
		// always runs, only later when pauses were taken.
		unitRoot.ClearAttachList();
		nextAction();
	}
}

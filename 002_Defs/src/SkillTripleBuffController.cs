/*
 * Applies up to three buffs in turn, all packed into one skill record. prm1 holds three 10-bit
 * buff-type fields, and prm3–prm8 hold one value pair per buff. DoAction starts one delayed
 * coroutine per buff, 0.3 s apart, and marks only the last as final. With isCo019j set, the
 * SkillCo019j effect is played and awaited first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SkillTripleBuffController : SkillBuffController {
	private static string TAG = "SkillTripleBuffController";
	private const int mask = 0x3ff;
	private int nSkill;
	private float skillSeparateDelay = 0.3f;

	protected override void PlayAction(float _param)
	{
		if (isCo019j) {
			StartCoroutine(PlayActionCo019j());
		} else {
			PlayActionExec();
		}
	}

	protected void PlayActionExec() {
		// nSkill is set before base.PlayAction, so any DoAction call reads this record's count;
		// the finish delay is 1 s plus 0.3 s per extra buff, e.g. 1.6 s for three.
		nSkill = checkNumSkill();
		base.PlayAction(0.0f);
		StartCoroutine(FinishAfterDelay(1 + skillSeparateDelay * (nSkill - 1)));
	}

	/// <summary>
	/// Counts 10-bit fields from the low bits and stops at the first all-ones field (1023); fields
	/// 5, 1023, 8 count as 1.
	/// </summary>
	private int checkNumSkill() {
		int res = 0;
		for(int idx = 0; idx < 30; idx += 10) {
			if((model.prm1 >> idx & mask) != mask) {
				res++;
			} else {
				break;
			}
		}
		return res;
	}

	//-----------------------------------------------------
	// idx番目の buff type
	//-----------------------------------------------------
	public static int GetBuffTypeByPrm1(int idx, SkillMasterModel m) {
		if(idx == 2) {
			// Shift binds tighter than &, so this reads bits 20–29. The second and third fields
			// are returned minus one; the first is returned as stored.
			return (m.prm1 >> 20 & mask) - 1;
		} else if(idx == 1) {
			return (m.prm1 >> 10 & mask) - 1;
		}
		return m.prm1 & mask;

	}

	//-----------------------------------------------------
	// idx番目 の prm3, prm4
	//-----------------------------------------------------
	public static void GetPrm3and4(int idx, SkillMasterModel m, out int prm3, out int prm4) {
		if(idx == 2) {
			prm3 = m.prm7;
			prm4 = m.prm8;
		} else if(idx == 1) {
			prm3 = m.prm5;
			prm4 = m.prm6;
		} else {
			prm3 = m.prm3;
			prm4 = m.prm4;
		}
	}

	protected override void DoAction(int col, int row, int selfCol, int selfRow) {
		for(int idx = 0; idx < nSkill; idx++) {
			int prm1 = GetBuffTypeByPrm1(idx, model);
			int prm2 = model.prm2;
			int prm3 = 0, prm4 = 0;
			GetPrm3and4(idx, model, out prm3, out prm4);

			// Buff idx starts 0.3 × idx s later, so three buffs land at 0, 0.3 and 0.6 s.
			StartCoroutine(DoBuffAction(col, row, prm1, prm2, prm3, prm4, checkTable, (idx == nSkill - 1), (skillSeparateDelay * idx)));
		}
	}

	private IEnumerator DoBuffAction(int col, int row, int prm1, int prm2, int prm3, int prm4,
			Hashtable checkTable, bool isFinalOrder, float delayTime) {
		yield return new WaitForSeconds(delayTime);
		CheckAndDoBuff(col, row, prm1, prm2, prm3, prm4, 0, 0, 0, 0, checkTable, isFinalOrder);
	}

	//-----------------------------------------------------
	// SkillCo019j (スキル台座) 用
	//-----------------------------------------------------
	protected IEnumerator PlayActionCo019j() {
		// Polls every frame until IsEnd or MaxWaitTime seconds pass, so a stalled effect cannot
		// hold the skill forever.
		var skillCtrl = fieldRoot.SkillCo019j;
		skillCtrl.StartEffect(handler.AssetId, playUnit, fieldRoot.MainCamera.gameObject.GetComponent<tk2dCustomCamera>());
		float elapsedTime = 0.0f;
		float maxWaitTime = skillCtrl.MaxWaitTime;
		var waitOneFrame = new WaitForEndOfFrame();
		while (!skillCtrl.IsEnd && elapsedTime < maxWaitTime) {
			yield return waitOneFrame;
			elapsedTime += Time.deltaTime;
		}
		PlayActionExec();
	}
}

/*
 * Deals damage scaled from the party's total HP to targets in an area around a caster covering a
 * 2×2 block. Play clears hitCountStacks, starts the pre-animation and schedules InitPlayAction.
 * The directional steps fill queLayer through PreparePushQueue and PushQueue, one queue per
 * distance layer. PlayAction runs the ignore-buff and relief-penetration steps to build addDelay;
 * AttackAction then counts barriers per defender, drains the queues into timed AttackExec
 * coroutines and schedules FinishAfterDelay. Depending on model.prm4, each AttackExec either plays
 * an effect on an empty cell, applies a direct party attack, or applies a knock-back attack.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LargeSkillPartyAttackController : SkillController
{
	/// <summary>
	/// Hits applied so far per defender Uid; rebuilt in AttackAction and incremented as each hit
	/// runs.
	/// </summary>
	private Dictionary<int, int> unitHitCounts;
	/// <summary>
	/// Remaining barrier charges per defender Uid for this run; each hit reads the count and then
	/// decrements it.
	/// </summary>
	private Dictionary<int, int> barrierCounts;

	private static string TAG = "LSkillAttackController";

	private float delayTime = 0.3f;
	/// <summary>
	/// Empty override, so the base class Update body is not run for this controller.
	/// </summary>
	protected override void Update () {
		
	}
	
	public override void Play(Action<int[]> m, int[] param = null)
	{
		// Cleared at the start of every run so that PushQueue counts only this run's entries.
		hitCountStacks.Clear();
		base.Play(m, param);
		handler.PlaySkillPreAnimation(true, model.prm2, model.prm3, model.pairCond, model.typeCond, !secondary, false);
		StartCoroutine(InitPlayAction(model.cid, GameUtility.PARTYSKILL_EFF_DELAY));
	}
	
	protected override void PlayAction(float _param)
	{
		base.PlayAction(0);

		// addDelay accumulates: the relief-penetration step starts 0.1 seconds after the
		// ignore-buff delay, and its returned delay is added on top.
		addDelay = IgnoreBuffAction(0f);
		addDelay += ReliefPenetrationAction(addDelay + 0.1f);

		AttackAction();
	}
	
	
	/// <summary>
	/// Must run after the queues are filled, because it both reads and drains queLayer.
	/// </summary>
	private void AttackAction()
	{
		unitHitCounts = new Dictionary<int, int>(UnityUtility.IntComparer);

		barrierCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
		// This first pass copies each queue with ToArray, so nothing is dequeued yet. Every entry
		// with a defender adds that defender's AbilityBarrier: a unit queued three times with
		// AbilityBarrier 2 gets 6. Every defender AttackExec will see therefore has a key here.
		for (int i = 0; i < queLayer.Length; i++) {
			foreach (var q in queLayer[i].ToArray()) {
				if (q.defender != null) {
					barrierCounts[q.defender.Uid] =
						UnityUtility.GetValue(barrierCounts, q.defender.Uid) + q.defender.Model.AbilityBarrier;
				}
			}
		}

		// Counts only non-empty layers, so empty layers leave no gap in timing. With addDelay 0,
		// filled layers 1 and 3 fire at 0.3 and 0.5 seconds.
		int layerCnt = 0;
		for(int i = 0; i < queLayer.Length; i ++){
			if(queLayer[i].Count < 1){
				continue;
			}
			
			while(queLayer[i].Count > 0){
				
				StDefData d =  queLayer[i].Dequeue();
                StartCoroutine(AttackExec(d, d.defender, d.dir, d.col, d.row, d.index, addDelay + delayTime + (layerCnt * 0.2f)));
			}
			
			layerCnt++;
		}
        // The finish waits for the last layer. Two filled layers with addDelay 0.5 give 0.4 + 0.3
        // + 0.5 = 1.2 seconds, plus one more second when the handler is a unit.
        if (handler.IsUnit)
        {
            StartCoroutine(FinishAfterDelay((layerCnt * 0.2f) + 1f + delayTime + addDelay));
        }
        else
        {
            StartCoroutine(FinishAfterDelay((layerCnt * 0.2f) + delayTime + addDelay));
        }

	}

    /// <summary>
    /// Runs one queued entry after its layer delay.
    /// </summary>
    private IEnumerator AttackExec(StDefData defData, UnitController defender, GameUtility.MoveDir dir, int col, int row, int index, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

	    // The skill's own attribute replaces the caster's when HasSkillAttribute is true.
	    var attr = (int) handler.Attr;
	    if (HasSkillAttribute(model)) {
		    attr = (int) GetSkillAttribute(model);
	    }

        // Damage is the party total HP for the filter given by prm5, prm2, prm3 and the two
        // conditions, scaled by prm1 percent; prm1 50 scales by 0.5.
        Dmg atkVal = new Dmg(handler.GetPartyTotalHp((GameUtility.PartySkillType)model.prm5, handler.Stand, model.prm2, model.prm3, model.pairCond, model.typeCond))
	        * (model.prm1 / 100d);

        int maxCount = 1;
        // An empty cell only shows the attack effect, with no damage.
        if (defData.defender == null) {
            StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, (GameUtility.Attr)attr, defData.isDerivation, 0));
        }
        else if (model.prm4 < 1) {
            int targetNum = 1;

            // A positive stored index is the unit index, one higher for large units; otherwise 1
            // is used.
            if (defData.index > 0) {
	            targetNum = defData.index;
            }

            // isBarrier is read before the decrement below. With 2 charges, the first two hits on
            // a unit carry the barrier and the third does not.
            StartCoroutine(AttackExecAfterDelay(defData, (GameUtility.Attr)attr, defData.defender, defData.dir, atkVal, maxCount, targetNum, 0, barrierCounts[defender.Uid] > 0));
            barrierCounts[defender.Uid]--;
        }
        else {
            int targetNum = 1;
            if (defData.index > 0) {
	            targetNum = defData.index;
            }

            // The knock-back path advances the hit count here at once, while the plain path
            // advances it only when AttackExecAfterDelay runs.
            var hitCount = UnityUtility.GetValue(unitHitCounts, defender.Uid) + 1;
            unitHitCounts[defender.Uid] = hitCount;

            // A prm4 of 1 gives a normal knock-back and larger values a blow; IsBarrierBreak sends
            // -1 in place of the hit count.
            unitRoot.AttackKnockBackAction(defData.defender.Uid, dir, unitPos, (model.prm4 == 1) ? GameUtility.KnockBackType.Normal : GameUtility.KnockBackType.Blow, atkVal,
                    handler.StunAtk, GameUtility.DamageType.Val, maxCount, 0, 0, 0, 0, (GameUtility.Attr)attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv,
                    GameUtility.AttackType.Skill, false, GameManager.Instance.CriticalRate, targetNum, null, false, this.handler, false, IsIgnoreBuff, IsBarrierBreak ? -1 : hitCount,
                    SkillController.GetEffectLv(model, GameUtility.Size.Large, defData.isDerivation), barrierCounts[defender.Uid] > 0, false, false, false, IsReliefPenetration);

            barrierCounts[defender.Uid]--;
        }
    }

	/// <summary>
	/// Applies a plain party attack after delayTime. The caller passes 0, and the hit count is
	/// taken when the wait ends.
	/// </summary>
	private IEnumerator AttackExecAfterDelay(StDefData defData, GameUtility.Attr attr, UnitController defender, GameUtility.MoveDir dir, Dmg dmg, int atkCnt, int index, float delayTime,
		bool isBarrier) {
			
			yield return new WaitForSeconds(delayTime);

			var hitCount = UnityUtility.GetValue(unitHitCounts, defender.Uid) + 1;
			unitHitCounts[defender.Uid] = hitCount;

			defender.ReceiveAttackSkillPartyAttack(dmg, dir, attr, handler, index, IsIgnoreBuff, IsBarrierBreak ? -1 : hitCount,
				SkillController.GetEffectLv(model, GameUtility.Size.Large, defData.isDerivation), isBarrier, false, IsReliefPenetration);
	}

	/// <summary>
	/// Creates the attack effect for the attribute and places it at the cell's default field
	/// position, at UnitController.layer1 depth.
	/// </summary>
	private IEnumerator PlayEffectAfterDelay(int col, int row, GameUtility.Attr attr, bool isDerivation, float delayTime) {
		yield return new WaitForSeconds(delayTime);
		var effectObj = GameFactory.Instance.CreateSkillAtkEffect(attr, SkillController.GetEffectLv(model, GameUtility.Size.Large, isDerivation));
		var pos = unitRoot.FiledDefaultPos[col, row];
		effectObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);
		var effect = effectObj.GetComponent<EffectController>();
		effect.Play();
	}
	
	//対象者を効果範囲キューに格納する
	private void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir)
	{
		// Off-field cells and cells already marked in checkFlg are ignored. The mark is set before
		// the unit lookup, so a filtered cell is not revisited.
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW){
			return;
		}
		
		if (checkFlg[col, row]) {
			return;
		}

		checkFlg[col, row] = true;
		
		UnitController defender = unitRoot.GetUnitController(col, row);
		
		// An empty cell is still queued, with a null defender, so AttackExec plays an effect
		// there.
		if(defender == null){
			queLayer[layer].Enqueue(
                new StDefData(null, dir, col, row, 0, false, 0, model, null, false, 0, GameUtility.CmnDir.None, false));
			return;
		}
		
		// A unit caster also checks the self-exclusion bit of Range and the target stand; any
		// other caster skips both and checks only death, grave and type.
		if(handler.IsUnit){
			if((Range & 0x40000000) > 0 && defender == handler){
				return;
			}
			
			if((defender.Dead || defender.Grave) || IsNotTargetStand(defender.Stand) || !GameUtility.IsTargetByTypeAttr(defender.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond)){
				return;
			}
		}
		else{
			if(defender.Dead || defender.Grave || !GameUtility.IsTargetByTypeAttr(defender.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond)){
				return;
			}
		}

		// Large defenders store their unit index plus 1.
		int idx = unitRoot.GetUnitIndex(col, row);
		if (UnityUtility.isLarge(defender.Size)) {
			idx += 1;
		}
			
		queLayer[layer].Enqueue(
            new StDefData(defender, dir, col, row, idx, false, 0, model, null, false, 0, GameUtility.CmnDir.None, false));
        // If the same unit is returned for several cells in range, it is queued once for each, and
        // hitCountStacks counts every such entry.
        if(hitCountStacks.ContainsKey(defender.Uid)){
			hitCountStacks[defender.Uid]++;
		}else{
			hitCountStacks[defender.Uid] = 1;
		}
	}
	
	//対象者を効果範囲キューに格納する
	private void PreparePushQueue(int c, int r, int layer, GameUtility.MoveDir dir, bool ignoreUnit = false)
	{
		// With ignoreUnit true, the cell is not queued at all.
		if (!ignoreUnit) {
			PushQueue(c, r, layer, dir);
		}
	}

	
	
	/// <summary>
	/// By default this queues nothing, since ignoreOtherBlocks stays true. Only a unit caster that
	/// passes CanForceTrap queues all four cells of its own block, at layer 1.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		var ignoreOtherBlocks = true;
		if (handler != null && handler.IsUnit && CanForceTrap(handler))
		{
			ignoreOtherBlocks = false;
		}
		if (ignoreOtherBlocks)
		{
			PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreOtherBlocks);
		}
		else
		{
			PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreOtherBlocks);
			PreparePushQueue(col+1, row, 1, GameUtility.MoveDir.None, ignoreOtherBlocks);
			PreparePushQueue(col, row+1, 1, GameUtility.MoveDir.None, ignoreOtherBlocks);
			PreparePushQueue(col+1, row+1, 1, GameUtility.MoveDir.None, ignoreOtherBlocks);
		}
	}
	
	protected override void TLAction(int col, int row, int option = 0) {
		PreparePushQueue(col-1, row-1, 1, GameUtility.MoveDir.TL);
	}
	
	/// <summary>
	/// Uses the same 2×2 footprint offsets as the other large controllers: the top edge is column
	/// col-1, at row and row+1.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0) {
		PreparePushQueue(col-1, row, 1, GameUtility.MoveDir.T);
		PreparePushQueue(col-1, row+1, 1, GameUtility.MoveDir.T);

	}
	

	protected override void TRAction(int col, int row, int option = 0) {
		PreparePushQueue(col-1, row+2, 1, GameUtility.MoveDir.TR);
	}
	
	protected override void LAction(int col, int row, int option = 0) {
		PreparePushQueue(col,row-1, 1, GameUtility.MoveDir.L);
		PreparePushQueue(col+1, row-1, 1, GameUtility.MoveDir.L);
	}
	
	protected override void RAction(int col, int row, int option = 0) {
		PreparePushQueue(col,row+2, 1, GameUtility.MoveDir.R);
		PreparePushQueue(col+1, row+2, 1, GameUtility.MoveDir.R);
	}
	
	protected override void LBAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row-1, 1, GameUtility.MoveDir.BL);
	}

	protected override void BAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row, 1, GameUtility.MoveDir.B);
		PreparePushQueue(col+2, row+1, 1, GameUtility.MoveDir.B);
	}
	
	protected override void RBAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row+2, 1, GameUtility.MoveDir.BR);
	}
	
	/// <summary>
	/// Two-sided vertical scan with layer equal to distance: from col-1 upward and col+2 downward,
	/// covering rows row and row+1, until both sides leave the field.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0) {
		bool tFlg = false;
		bool bFlg = false;
		
		int cnt = 1;
		while(true){
			int c1 = col - cnt;
			int c2 = col + 1 + cnt;
			if(c1 < 0){
				tFlg = true;
			}
			else{
				PreparePushQueue(c1, row, Mathf.Abs(cnt), GameUtility.MoveDir.T);
				PreparePushQueue(c1, row+1, Mathf.Abs(cnt), GameUtility.MoveDir.T);
			}
			
			if(c2 > GamePlayManager.F_COL - 1){
				bFlg = true;
			}
			else{
				PreparePushQueue(c2, row, Mathf.Abs(cnt), GameUtility.MoveDir.B);
				PreparePushQueue(c2, row+1, Mathf.Abs(cnt), GameUtility.MoveDir.B);
			}
			
			if(tFlg && bFlg){
				break;
			}
			
			cnt++;
		}
	}
	
	/// <summary>
	/// Horizontal counterpart: row-1 leftward and row+2 rightward, for columns col and col+1.
	/// </summary>
	protected override void HAction(int col, int row, int option = 0) {
		bool lFlg = false;
		bool rFlg = false;
		
		int cnt = 1;
		while(true){
			int r1 = row - cnt;
			int r2 = row + 1 + cnt;
			if(r1 < 0){
				lFlg = true;
			}
			else{
				PreparePushQueue(col, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L);
				PreparePushQueue(col+1, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L);
			}
			
			if(r2 > GamePlayManager.F_ROW - 1){
				rFlg = true;
			}
			else{
				PreparePushQueue(col, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R);
				PreparePushQueue(col+1, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R);
			}
			
			if(lFlg && rFlg){
				break;
			}
			
			cnt++;
		}
	}

	protected override void HActionL1(int col, int row, int option = 0) {
		bool lFlg = false;
		int cnt = 1;
		while(true){
			int r1 = row-cnt;
			if(r1 < 0){
				lFlg = true;
			}
			else{
				PreparePushQueue(col, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L);
				PreparePushQueue(col+1, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L);
			}
			
			if(lFlg){
				break;
			}
			
			cnt++;
		}
	}
	
	/// <summary>
	/// Only this scan reads option: a nonzero value starts the right side at row+1 instead of
	/// row+2, still covering both columns.
	/// </summary>
	protected override void HActionR1(int col, int row, int option = 0) {
		bool rFlg = false;
		int cnt = 1;
		while(true){
			int r2 = (option == 0)? row+1+cnt: row+cnt;
			if(r2 > GamePlayManager.F_ROW - 1){
				rFlg = true;
			}
			else{
				PreparePushQueue(col, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R);
				PreparePushQueue(col+1, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R);
			}
			
			if(rFlg){
				break;
			}
			
			cnt++;
		}
	}


	/// <summary>
	/// Up-left from (col-1,row-1) and down-right from (col+2,row+2), one cell per distance, each
	/// ray ending at the first field edge.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0) {
		int cnt  = 1;
		while(true){
			int c1 = col - cnt;
			int r1 = row - cnt;
			
			//左上
			if(c1 < 0 || r1 < 0){
				break;
			}
			else{
				PreparePushQueue(c1, r1, cnt, GameUtility.MoveDir.TL);
			}
			
			cnt++;
		}
		
		cnt = 1;
		while(true){
			int c2 = col + 1 + cnt;
			int r2 = row + 1 + cnt;
			
			//右下
			if(c2 >= GamePlayManager.F_COL || r2 >= GamePlayManager.F_ROW){
				break;
			}
			else{
				PreparePushQueue(c2, r2, cnt, GameUtility.MoveDir.BR);
			}
			
			cnt++;
		}
	}
	
	/// <summary>
	/// Up-right from (col-1,row+2) and down-left from (col+2,row-1), with the layer equal to the
	/// step count.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0) {
		int cnt  = 1;
		while(true){
			int c1 = col - cnt;
			int r1 = row + 1 + cnt;
			
			if(c1 < 0 || r1 >= GamePlayManager.F_ROW){
				break;
			}
			else{
				PreparePushQueue(c1, r1, cnt, GameUtility.MoveDir.TR);
			}
			
			cnt++;
		}
		
		cnt = 1;
		while(true){
			int c2 = col + 1 + cnt;
			int r2 = row - cnt;
			
			if(c2 >= GamePlayManager.F_COL || r2 < 0){
				break;
			}
			else{
				PreparePushQueue(c2, r2, cnt, GameUtility.MoveDir.BL);
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Runs the base AllAction with option 0 first, then queues every cell that passes
	/// CheckRangeMask at layer 1 with no direction.
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0) {
		base.AllAction(col, row, 0);
		for(int c = 0; c < GamePlayManager.F_COL; c ++){
			for(int r = 0; r < GamePlayManager.F_ROW; r ++){
				CheckRangeMask(c, r, () => {
					PreparePushQueue(c, r, 1, GameUtility.MoveDir.None);
				} );
			}
		}
	}

}

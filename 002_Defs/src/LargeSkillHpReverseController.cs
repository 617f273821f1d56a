/*
 * Reverses the HP of targets in a skill's area for a caster covering a 2×2 block, with (col,row)
 * as its top-left cell. Play resets the per-run unit table, starts the large skill animation
 * unless the skill is secondary, and starts InitPlayAction. PlayAction then schedules
 * FinishAfterDelay for the reverse animation time plus 0.3 seconds. The directional steps turn
 * each area shape into cells and send every cell to DoAction, which filters it and calls ReverseHp
 * on the unit there. Cells are deduplicated by checkFlg and units by checkTable, so one unit is
 * reversed at most once per run.
 */
using UnityEngine;
using System;
using System.Collections;

public class LargeSkillHpReverseController : SkillController {

	private static string TAG = "LargeSkillHpReverseController";

	/// <summary>
	/// Uids already reversed in this run; cleared in Play.
	/// </summary>
	private Hashtable checkTable = new Hashtable();
	private float delayTime = 0.3f;

	public override void Play(Action<int[]> m, int[] param = null) {
		base.Play (m, param);
		checkTable.Clear ();
		if (!secondary) {
			handler.PlayLargeSkillAnimation(true);
		}
		// A secondary run starts its action with no delay; otherwise the delay is 0.3 seconds.
		delayTime = secondary? 0f: 0.3f;
		StartCoroutine(InitPlayAction(model.cid, this.delayTime));
	}

	protected override void PlayAction(float _param) {
		base.PlayAction (0f);

		StartCoroutine (FinishAfterDelay (UnitHpGaugeController.ReverseAnimTime + 0.3f));
	}

	/// <summary>
	/// Filters one cell and reverses the HP of its unit. The cell is marked in checkFlg before the
	/// unit lookup, so an empty or filtered cell is still consumed and later steps skip it.
	/// </summary>
	private void DoAction(int col, int row, int selfCol, int selfRow){
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW){
			return;
		}
		
		if(checkFlg[col, row]){
			return;
		}
		
		checkFlg[col, row] = true;

		UnitController target = unitRoot.GetUnitController(col, row);
		if(target == null){
			return;
		}
		
		if((target.Dead || target.Grave) || IsNotTargetStand(target.Stand) || !GameUtility.IsTargetByTypeAttr(target.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond)){
			return;
		}
		
		// When this bit of Range is set, the caster itself is left out.
		if((Range & 0x40000000) > 0 && target == handler){
			return;
		}
		
		// A unit spanning several cells can reach this point from each of them; the Uid table
		// limits it to one reversal.
		if(checkTable.ContainsKey(target.Uid)){
			return;
		}
		
		if((Range & 0x40000000) > 0 && target == handler){
			return;
		}
		
		// In IsGVM mode, large enemy units are never reversed.
		if(GamePlayManager.IsGVM
		   && UnityUtility.isEnemy(target.Stand)
		   && UnityUtility.isLarge(target.Size)){
			return;
		}

		checkTable[target.Uid] = true;
		target.ReverseHp();
	}

	protected override void SelfAction(int col, int row, int option = 0) {
		DoAction(col, row, col, row);
	}
	
	protected override void TLAction(int col, int row, int option = 0) {
		DoAction(col-1, row-1, col, row);
	}
	
	/// <summary>
	/// Top edge of the block: both cells of column col-1, above row and above row+1.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0) {
		DoAction(col-1, row, col, row);
		DoAction(col-1, row+1, col, row);
	}
	
	protected override void TRAction(int col, int row, int option = 0) {
		DoAction(col-1, row+2, col, row);
	}
	
	protected override void LAction(int col, int row, int option = 0) {
		DoAction(col, row-1, col, row);
		DoAction(col+1, row-1, col, row);
	}
	
	protected override void RAction(int col, int row, int option = 0) {
		DoAction(col, row+2, col, row);
		DoAction(col+1, row+2, col, row);
	}
	
	protected override void LBAction(int col, int row, int option = 0) {
		DoAction(col+2, row-1, col, row);
	}
	
	protected override void BAction(int col, int row, int option = 0) {
		DoAction(col+2, row, col, row);
		DoAction(col+2, row+1, col, row);
	}
	
	protected override void RBAction(int col, int row, int option = 0) {
		DoAction(col+2, row+2, col, row);
	}
	
	/// <summary>
	/// Scans up from col-1 and down from col+2 in the same pass, two cells per distance, until both
	/// directions have left the field. Unlike the gravity version, this scan ignores option.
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
				DoAction(c1, row, col, row);
				DoAction(c1, row+1, col, row);
			}
			
			if(c2 > GamePlayManager.F_COL - 1){
				bFlg = true;
			}
			else{
				DoAction(c2, row, col, row);
				DoAction(c2, row+1, col, row);
			}
			
			if(tFlg && bFlg){
				break;
			}
			
			cnt++;
		}
	}
	
	/// <summary>
	/// Scans left from row-1 and right from row+2, covering columns col and col+1 at each distance,
	/// until both sides are outside the field.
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
				DoAction(col, r1, col, row);
				DoAction(col+1, r1, col, row);
			}
			
			if(r2 > GamePlayManager.F_ROW - 1){
				rFlg = true;
			}
			else{
				DoAction(col, r2, col, row);
				DoAction(col+1, r2, col, row);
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
				DoAction(col, r1, col, row);
				DoAction(col+1, r1, col, row);
			}
			
			if(lFlg){
				break;
			}
			
			cnt++;
		}
	}
	protected override void HActionR1(int col, int row, int option = 0) {
		bool rFlg = false;
		int cnt = 1;
		while(true){
			int r2 = row+1+cnt;
			if(r2 > GamePlayManager.F_ROW - 1){
				rFlg = true;
			}
			else{
				DoAction(col, r2, col, row);
				DoAction(col+1, r2, col, row);
			}
			
			if(rFlg){
				break;
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Diagonal rays from the block's corners: up-left from (col-1,row-1) and down-right from
	/// (col+2,row+2), each ending at the first field edge.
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
				DoAction(c1, r1, col, row);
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
				DoAction(c2, r2, col, row);
			}
			
			cnt++;
		}
	}
	
	protected override void CRAction(int col, int row, int option = 0) {
		int cnt  = 1;
		while(true){
			int c1 = col - cnt;
			int r1 = row + 1 + cnt;
			
			if(c1 < 0 || r1 >= GamePlayManager.F_ROW){
				break;
			}
			else{
				DoAction(c1, r1, col, row);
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
				DoAction(c2, r2, col, row);
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Visits every field cell and passes it to DoAction only through CheckRangeMask, so the cells
	/// hit depend on that mask; DoAction's own checks still apply.
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0) {
		for(int c = 0; c < GamePlayManager.F_COL; c ++){
			for(int r = 0; r < GamePlayManager.F_ROW; r ++){
				CheckRangeMask(c, r, () => {
					DoAction(c, r, col, row);
				} );
			}
		}
	}
}

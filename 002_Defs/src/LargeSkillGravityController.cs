/*
 * Overrides the directional area steps of the gravity skill for a caster covering a 2×2 block,
 * with (col,row) as its top-left cell and (col+1,row+1) as its bottom-right. Each step hands cells
 * to the inherited PreparePushQueue with a direction and a layer. The layer is 1 for adjacent
 * cells and the step distance for line and diagonal scans. With option 0 both cells along the
 * facing edge are queued; any other option queues only the first, and the vertical and horizontal
 * scans then measure from col or row instead of from the block's far edge.
 */
using UnityEngine;

public class LargeSkillGravityController : SkillGravityController {
	private static string TAG = "LSkillGravityController";

	/// <summary>
	/// Cells above the block are in column col-1; the second cell, row+1, is added only when option
	/// is 0.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0) {
		PreparePushQueue(col-1, row, 1, GameUtility.MoveDir.T, false, option, option != 0);
		if (option == 0) {
			PreparePushQueue(col-1, row+1, 1, GameUtility.MoveDir.T, false, option, option != 0);
		}

	}

	/// <summary>
	/// The top-right corner outside the block is (col-1,row+2), one step past the block's right
	/// column row+1.
	/// </summary>
	protected override void TRAction(int col, int row, int option = 0) {
		PreparePushQueue(col-1, row+2, 1, GameUtility.MoveDir.TR, false, option, option != 0);
	}

	protected override void LAction(int col, int row, int option = 0) {
		PreparePushQueue(col, row-1, 1, GameUtility.MoveDir.L, false, option, option != 0);
		if (option == 0) {
			PreparePushQueue(col+1, row-1, 1, GameUtility.MoveDir.L, false, option, option != 0);
		}

	}

	/// <summary>
	/// The right edge starts at row+2 because the block occupies both row and row+1.
	/// </summary>
	protected override void RAction(int col, int row, int option = 0) {
		PreparePushQueue(col, row+2, 1, GameUtility.MoveDir.R, false, option, option != 0);
		if (option == 0) {
			PreparePushQueue(col+1, row+2, 1, GameUtility.MoveDir.R, false, option, option != 0);
		}
	}

	/// <summary>
	/// The row below the block is col+2, so the bottom-left corner is (col+2,row-1).
	/// </summary>
	protected override void LBAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row-1, 1, GameUtility.MoveDir.BL, false, option, option != 0);
	}

	protected override void BAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row, 1, GameUtility.MoveDir.B, false, option, option != 0);
		if (option == 0) {
			PreparePushQueue(col+2, row+1, 1, GameUtility.MoveDir.B, false, option, option != 0);
		}
	}

	protected override void RBAction(int col, int row, int option = 0) {
		PreparePushQueue(col+2, row+2, 1, GameUtility.MoveDir.BR, false, option, option != 0);
	}

	/// <summary>
	/// Walks up and down at once, one distance per pass, with the layer equal to that distance.
	/// Example with option 0 and col 2: pass 1 queues column 1 upward and column 4 downward, pass 2
	/// columns 0 and 5, and pass 3 only sets tFlg. Each flag stays set once its side leaves the
	/// field, because c1 only falls and c2 only rises, so the loop ends when both sides are out.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0) {
		bool tFlg = false;
		bool bFlg = false;
		
		int cnt = 1;
		while(true){
			int c1 = col - cnt;
			// With option 0 the downward start skips the block's second column col+1; otherwise it
			// starts directly below col.
			int c2 = (option == 0)? col + 1 + cnt: col + cnt;
			if(c1 < 0){
				tFlg = true;
			}
			else{
				PreparePushQueue(c1, row, Mathf.Abs(cnt), GameUtility.MoveDir.T, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(c1, row + 1, Mathf.Abs(cnt), GameUtility.MoveDir.T, false, option, option != 0);
				}
			}
			
			if(c2 > GamePlayManager.F_COL - 1){
				bFlg = true;
			}
			else{
				PreparePushQueue(c2, row, Mathf.Abs(cnt), GameUtility.MoveDir.B, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(c2, row + 1, Mathf.Abs(cnt), GameUtility.MoveDir.B, false, option, option != 0);
				}
			}
			
			if(tFlg && bFlg){
				break;
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Same two-sided scan as VAction, but along the row: left from row-1 and right from row+2
	/// (row+1 when option is nonzero). It stops once both sides are past the field edge.
	/// </summary>
	protected override void HAction(int col, int row, int option = 0) {
		bool lFlg = false;
		bool rFlg = false;
		
		int cnt = 1;
		while(true){
			int r1 = row-cnt;
			int r2 = (option == 0)? row+1+cnt: row+cnt;
			if(r1 < 0){
				lFlg = true;
			}
			else{
				PreparePushQueue(col, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(col + 1, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L, false, option, option != 0);
				}
			}
			
			if(r2 > GamePlayManager.F_ROW - 1){
				rFlg = true;
			}
			else{
				PreparePushQueue(col, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(col + 1, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R, false, option, option != 0);
				}
			}
			
			if(lFlg && rFlg){
				break;
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Left half of HAction only; it exits as soon as r1 drops below 0.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0) {
		bool lFlg = false;
		int cnt = 1;
		while(true){
			int r1 = row-cnt;
			if(r1 < 0){
				lFlg = true;
			}
			else{
				PreparePushQueue(col, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(col + 1, r1, Mathf.Abs(cnt), GameUtility.MoveDir.L, false, option, option != 0);
				}
			}
			
			if(lFlg){
				break;
			}
			
			cnt++;
		}
	}
	
	/// <summary>
	/// Right half of HAction only; it ends when r2 passes F_ROW-1.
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
				PreparePushQueue(col, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R, false, option, option != 0);
				if (option == 0) {
					PreparePushQueue(col + 1, r2, Mathf.Abs(cnt), GameUtility.MoveDir.R, false, option, option != 0);
				}
			}
			
			if(rFlg){
				break;
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// Two diagonal rays, up-left from (col-1,row-1) and down-right from the corner past the block,
	/// (col+2,row+2). Each ray stops at its first cell outside the field, and its offsets do not
	/// depend on option.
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
				PreparePushQueue(c1, r1, cnt, GameUtility.MoveDir.TL, false, option, option != 0);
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
				PreparePushQueue(c2, r2, cnt, GameUtility.MoveDir.BR, false, option, option != 0);
			}
			
			cnt++;
		}
	}

	/// <summary>
	/// An up-right ray from (col-1,row+2) and a down-left ray from (col+2,row-1), each stopping at
	/// the first field edge it crosses.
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
				PreparePushQueue(c1, r1, cnt, GameUtility.MoveDir.TR, false, option, option != 0);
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
				PreparePushQueue(c2, r2, cnt, GameUtility.MoveDir.BL, false, option, option != 0);
			}
			
			cnt++;
		}
	}
}

/*
 * Runs a gravity skill that takes a share of each target's current HP. The range overrides send
 * target cells through PreparePushQueue and PushQueue into the per-layer queues in queLayer.
 * checkFlg stops a cell from being queued twice unless the entry is a derivation. PlayAction then
 * runs AttackAction, which empties every queue, starts one delayed attack coroutine per entry plus
 * an optional trap placement, and schedules FinishAfterDelay from the deepest layer or delayIndex
 * seen. Each attack shows a gravity effect on the defender and applies the damage 1.25 s later.
 */
using UnityEngine;
using System.Collections;

// 重力
public class SkillGravityController : SkillController
{

	#region public functions

	/// <summary>
	/// Extra wait used when the caster is a unit: 0.3 s normally, 0 for a secondary play. It is set
	/// in Play after base.Play. AttackExecAfterDelay reads this field for every hit, on top of the
	/// delay AttackExec was given.
	/// </summary>
	private float delayTime = 0.3f;

	public override void Play(System.Action<int[]> m, int[] param = null)
	{
		// Emptied before base.Play so per-unit hit counts start from zero for each play.
		hitCountStacks.Clear();
		base.Play(m, param);
		delayTime = secondary ? 0.0f : 0.3f;

		if (!secondary)
		{
			handler.PlaySkillAnimation(true);
		}
		StartCoroutine(InitPlayAction(model.cid, 0.0f, 0.0f));
	}
	#endregion

	#region protected functions

	#region override

	protected override void PlayAction(float _param)
	{
		base.PlayAction(0.0f);

		// addDelay is IgnoreBuffAction's delay plus the delay of ReliefPenetrationAction, which
		// starts 0.1 s after it. The total pushes back every hit, every trap and the finish time
		// in AttackAction.
		addDelay = IgnoreBuffAction(0.0f);
		addDelay += ReliefPenetrationAction(addDelay + 0.1f);

		// AttackAction only reads queLayer as it stands, so entries must already be queued when
		// this runs.
		AttackAction();
	}

	// 攻撃判定
	private void AttackAction()
	{
		// maxLayer counts the non-empty layers already processed, because empty ones skip the
		// increment through continue. Traps are therefore staggered by layer order, not by layer
		// index.
		int maxLayer = 0;
		int maxDelayIndex = 0;
		for (int i = 0; i < queLayer.Length; ++i)
		{
			if (queLayer[i].Count < 1)
			{
				continue;
			}
			while (queLayer[i].Count > 0)
			{
				var stData = queLayer[i].Dequeue();
				// Every hit in every layer gets the same start delay. Layer and delayIndex only
				// stagger trap placement and the finish time.
				StartCoroutine(AttackExec(stData, (handler.IsUnit ? delayTime : 0.0f) + addDelay));
				if (CanPlaceTrapTarget(handler, stData.defender, null) && HasTrapSkill(stData.trapModel))
				{
					// Example: unit caster, delayTime 0.3, addDelay 0, second non-empty layer
					// (maxLayer 1), delayIndex 2. The trap comes at 0.3 + (1+2)*0.2 + 0.02 = 0.92
					// s.
					StartCoroutine(SetTrapExec(stData, (handler.IsUnit ? delayTime : 0.0f) + addDelay + (maxLayer + stData.delayIndex) * 0.2f + 0.02f));
				}
				if (maxDelayIndex < stData.delayIndex)
				{
					maxDelayIndex = stData.delayIndex;
				}
			}
			++maxLayer;
		}
		// The finish time uses whichever is larger: the number of non-empty layers or the largest
		// delayIndex.
		if (maxLayer < maxDelayIndex)
		{
			maxLayer = maxDelayIndex;
		}
		if (handler.IsUnit)
		{
			bool isSkill2 = false;
			if (playUnit != null)
			{
				isSkill2 = playUnit.Skill2 != 0;
			}
			// Example: two non-empty layers, delayIndex 0, Skill2 set, delayTime 0.3, addDelay 0
			// gives (2+1)*0.2 + 1.25 + 1.0 + 0.3 = 3.15 s. The 1.25 matches the effect wait in
			// AttackExecAfterDelay.
			StartCoroutine(FinishAfterDelay((maxLayer + 1) * 0.2f + 1.25f + (isSkill2 ? 1.0f : 0.0f) + delayTime + addDelay));
		}
		else
		{
			// For a non-unit caster there is no delayTime and no Skill2 bonus, and the layer term
			// is maxLayer*0.2 rather than (maxLayer+1)*0.2.
			StartCoroutine(FinishAfterDelay(maxLayer * 0.2f + 1.25f + addDelay));
		}
	}

	// 罠設置処理
	private IEnumerator SetTrapExec(StDefData defData, float delayTime) {
		yield return new WaitForSeconds(delayTime);
		if (playUnit != null)
		{
			fieldRoot.CreateFieldSkill(playUnit, defData.trapModel.prm6, defData.col, defData.row, 0, handler.Stand, true, GameUtility.Attr.Num, 0);
		}
	}

	// 攻撃判定
	private IEnumerator AttackExec(StDefData defData, float delayTime) {
		// Entries with a null defender come from empty cells queued by PushQueue and deal no
		// damage here.
		yield return new WaitForSeconds(delayTime);
		if(defData.defender == null) {
		}
		else
		{
			Dmg dmg = new Dmg(0);
			// Damage is prm1 percent of the defender's current HP: Hp 500 and prm1 30 give 150,
			// and Minimize(1) is then applied. A defender at 1 HP or less gets zero damage.
			if (defData.defender.Hp > 1)
			{
				dmg = new Dmg(defData.defender.Hp) * (model.prm1 / 100.0);
				dmg.Minimize(1);
			}

			// A stored index of 0 is sent as 1.
			StartCoroutine(AttackExecAfterDelay (defData, GameUtility.Attr.None, defData.dir, dmg, defData.index > 0 ? defData.index : 1));
		}
	}

	private IEnumerator AttackExecAfterDelay(StDefData defData, GameUtility.Attr attr, GameUtility.MoveDir dir, Dmg dmg, int index)
	{
		// This reads the delayTime field, not AttackExec's argument, so this wait adds to the one
		// already taken.
		yield return new WaitForSeconds(delayTime);
		GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.Gravity);
		Vector3 pos = defData.defender.GetLocalPosition();
		// The effect keeps the defender's x and y but takes UnitController.layer1 as its depth.
		effectObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);
		EffectController effect = effectObj.GetComponent<EffectController>();
		effect.Play();
		// Damage lands 1.25 s after the effect starts, and the finish time in AttackAction allows
		// for this.
		yield return new WaitForSeconds(1.25f);
		defData.defender.ReceiveAttackSkillGravity(dmg, dir, attr, handler, index, IsIgnoreBuff, IsReliefPenetration);
	}

	/// <summary>
	/// Queues one cell into queLayer[layer] and drops cells outside the field. Normal entries check
	/// and set checkFlg, which allows one per cell per play. Derivation entries neither check nor
	/// set it, so they can revisit cells. Empty cells are queued with a null defender. An occupied
	/// cell is queued only if its unit passes the target checks; it then also counts toward
	/// hitCountStacks and goes to DerivationExec with model.prm3.
	/// </summary>
	private void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir, int delayIndex = 0, bool isDerivation = false)
	{
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
		{
			return;
		}
		if(checkFlg[col, row] && !isDerivation)
		{
			return;
		}
		if(!isDerivation)
		{
			checkFlg[col, row] = true;
		}
		UnitController unit = unitRoot.GetUnitController(col, row);
		if(unit == null)
		{
			queLayer[layer].Enqueue(new StDefData(defender:null, dir:dir, col:col, row:row, index:0, isDerivation:isDerivation, delayIndex:delayIndex, model:model));
		}
		else
		{
			// ターゲットチェック
			if (handler.IsUnit)
			{
				// When bit 30 of Range is set (1073741824 = 1 << 30), the caster's own cell is
				// skipped. This check and IsNotTargetStand apply only when the caster is a unit.
				if ((Range & 1073741824) > 0 && unit == handler)
				{
					return;
				}

				if (unit.Dead || unit.Grave || IsNotTargetStand(unit.Stand) || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond))
				{
					return;
				}
			}
			else if (unit.Dead || unit.Grave || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond))
			{
				return;
			}

			int index = unitRoot.GetUnitIndex(col, row);
			// A large unit's index is raised by one.
			if (UnityUtility.isLarge(unit.Size))
			{
				++index;
			}
			queLayer[layer].Enqueue(new StDefData(defender: unit, dir: dir, col: col, row: row, index: index, isDerivation: isDerivation, delayIndex: delayIndex, model: model));
			if (hitCountStacks.ContainsKey(unit.Uid)) 
				hitCountStacks[unit.Uid]++;
			else 
				hitCountStacks[unit.Uid] = 1;
			DerivationExec(dir, isDerivation, col, row, layer, unit, model.prm3);
		}
	}

	/// <summary>
	/// For a non-unit handler, only occupied cells whose unit's Stand passes handler.IsHit are
	/// queued, so empty cells never reach PushQueue, and ignoreUnit is not read. For a unit
	/// handler, the cell is queued unless ignoreUnit is true.
	/// </summary>
	protected void PreparePushQueue(int c, int r, int layer, GameUtility.MoveDir dir, bool ignoreUnit = false, int delayIndex = 0, bool isDerivation = false)
	{
		if(handler != null && !handler.IsUnit)
		{
			UnitController unit = unitRoot.GetUnitController(c, r);
			if(unit != null && handler.IsHit(unit.Stand))
			{
				PushQueue(c, r, layer, dir, delayIndex, isDerivation);
			}
		}
		else if(!ignoreUnit)
		{
			PushQueue(c, r, layer, dir, delayIndex, isDerivation);
		}
	}

	/// <summary>
	/// option becomes delayIndex, and any nonzero option marks the entries as derivations. The same
	/// holds in every override below.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		bool ignoreUnit = false;
		if(handler != null && handler.IsUnit && UnityUtility.isLarge(handler.Size))
		{
			// For a large unit caster that CanForceTrap allows, the four calls cover the 2x2 block
			// from (col,row) to (col+1,row+1), all with ignoreUnit set.
			if (handler != null && handler.IsUnit && CanForceTrap(handler))
			{
				ignoreUnit = true;
				PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
				PreparePushQueue(col + 1, row, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
				PreparePushQueue(col, row + 1, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
				PreparePushQueue(col + 1, row + 1, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
			}
			else
			{
                PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
            }
		}
		else 
		{
            PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreUnit, option, (option != 0));
        }
	}
	/// <summary>
	/// The single-cell directions all use layer 1. col moves up (T, -1) or down (B, +1), and row
	/// moves left (L, -1) or right (R, +1).
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row - 1, 1, GameUtility.MoveDir.TL, false, option, (option != 0));
	}
	protected override void TAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row, 1, GameUtility.MoveDir.T, false, option, (option != 0));
	}
	protected override void TRAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row + 1, 1, GameUtility.MoveDir.TR, false, option, (option != 0));
	}
	protected override void LAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col, row - 1, 1, GameUtility.MoveDir.L, false, option, (option != 0));
	}
	protected override void RAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col, row + 1, 1, GameUtility.MoveDir.R, false, option, (option != 0));
	}
	protected override void LBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row - 1, 1, GameUtility.MoveDir.BL, false, option, (option != 0));
	}
	protected override void BAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row, 1, GameUtility.MoveDir.B, false, option, (option != 0));
	}
	protected override void RBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row + 1, 1, GameUtility.MoveDir.BR, false, option, (option != 0));
	}
	/// <summary>
	/// Covers every cell left of row in the three columns col-1 to col+1. The layer is the smaller
	/// of the column and row distances, so the centre column goes to layer 0. For col 3 and row 5,
	/// cell (3,2) gives min(0,3) = 0 and cell (2,4) gives min(1,1) = 1.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
		for(int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				int cLen = Mathf.Abs(col - c);
				int rLen = Mathf.Abs(row - r);
				if(r < row && c >= col - 1 && c <= col + 1)
				{
					PreparePushQueue(c, r, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None, false, option, (option != 0));
				}
			}
		}
	}
	protected override void HActionR3(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				int cLen = Mathf.Abs(col - c);
				int rLen = Mathf.Abs(row - r);
				if (r > row && c >= col - 1 && c <= col + 1)
				{
					PreparePushQueue(c, r, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None, false, option, (option != 0));
				}
			}
		}
	}
	/// <summary>
	/// Covers the same column only, left of row. The layer is the row distance, so row 5 and r 2
	/// give layer 3.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if (r < row && c == col)
				{
					PreparePushQueue(c, r, Mathf.Abs(row - r), GameUtility.MoveDir.L, false, option, (option != 0));
				}
			}
		}
	}
	protected override void HActionR1(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if (r > row && c == col)
				{
					PreparePushQueue(c, r, Mathf.Abs(row - r), GameUtility.MoveDir.R, false, option, (option != 0));
				}
			}
		}
	}
	/// <summary>
	/// Walks outward one step per i along the column, at layer i. Each side stops queuing once it
	/// is past the edge, and the loop ends only when both sides are past it.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		bool tFlg = false;
		bool bFlg = false;
		for(int i = 1; ; ++i)
		{
			int t = col - i;
			int b = col + i;
			if(t < 0)
			{
				tFlg = true;
			}
			else
			{
				PreparePushQueue(t, row, Mathf.Abs(i), GameUtility.MoveDir.T, false, option, (option != 0));
			}
			
			if(b > GamePlayManager.F_COL - 1)
			{
				bFlg = true;
			}
			else
			{
				PreparePushQueue(b, row, Mathf.Abs(i), GameUtility.MoveDir.B, false, option, (option != 0));
			}

			if(tFlg && bFlg)
			{
				break;
			}
		}
	}
	protected override void HAction(int col, int row, int option = 0)
	{
		bool lFlg = false;
		bool rFlg = false;
		for(int i = 1; ; ++i)
		{
			int l = row - i;
			int r = row + i;
			if(l < 0)
			{
				lFlg = true;
			}
			else
			{
				PreparePushQueue(col, l, Mathf.Abs(i), GameUtility.MoveDir.L, false, option, (option != 0));
			}

			if(r > GamePlayManager.F_ROW - 1)
			{
				rFlg = true;
			}
			else
			{
				PreparePushQueue(col, r, Mathf.Abs(i), GameUtility.MoveDir.R, false, option, (option != 0));
			}

			if(lFlg && rFlg)
			{
				break;
			}
		}
	}
	/// <summary>
	/// Casts two rays from (col,row): up-left (TL), then down-right (BR), with layer i at step i.
	/// Each ray stops at the first cell off the field.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0) {
		for(int i = 1; ; ++i)
		{
			int c = col - i;
			int r = row - i;
			if(c < 0 || r < 0)
			{
				break;
			}
			PreparePushQueue(c, r, i, GameUtility.MoveDir.TL, false, option, (option != 0));
		}

		for(int i = 1; ; ++i)
		{
			int c = col + i;
			int r = row + i;
			if(c >= GamePlayManager.F_COL || r >= GamePlayManager.F_ROW)
			{
				break;
			}
			PreparePushQueue(c, r, i, GameUtility.MoveDir.BR, false, option, (option != 0));
		}
	}
	/// <summary>
	/// Casts up-right (TR), then down-left (BL), with the same layering and stopping rule as
	/// CLAction.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0) {
		for(int i = 1; ; ++i)
		{
			int c = col - i;
			int r = row + i;
			if(c < 0 || r >= GamePlayManager.F_ROW)
			{
				break;
			}
			PreparePushQueue(c, r, i, GameUtility.MoveDir.TR, false, option, (option != 0));
		}

		for(int i = 1; ; ++i)
		{
			int c = col + i;
			int r = row - i;
			if(c >= GamePlayManager.F_COL || r < 0)
			{
				break;
			}
			PreparePushQueue(c, r, i, GameUtility.MoveDir.BL, false, option, (option != 0));
		}
	}
	/// <summary>
	/// base.AllAction runs first, without option. Then every cell that CheckRangeMask accepts is
	/// queued with layer min(|col-c|, |row-r|).
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0) {
		base.AllAction(col, row);

		for(int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				int cLen = Mathf.Abs(col - c);
				int rLen = Mathf.Abs(row - r);
				CheckRangeMask(c, r, () => {
					PreparePushQueue(c, r, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None, false, option, (option != 0));
				});
			}
		}
	}
	#endregion override

	#endregion protected functions

	private static string TAG = "SkillGravityController";
}

/*
 * Turns touch down, move, up and cancel events into battle-board actions. A player can pick up a
 * unit of the side whose turn it is, drag it across cells its move range allows, and then cancel,
 * tap, double tap or commit the move. The touch handlers share the isTouching guard, the cIndex,
 * bIndex and lastIndex cells, and the moving and opponentTouching flags: touch down sets them,
 * touch move updates them, and the end path clears them through FinishTouchEnd. A committed move
 * runs the trap release, field item and item absorb modules in sequence before StartAttackAction.
 * The remaining methods prepare a turn start: decrementing the turn count, friend buff and combo
 * cut-ins, gun shots, the coop fortress member attack, and collecting first-attack units.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// バトルメイン制御.
/// </summary>
public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
	#region TouchDown関連

	/// <summary>
	/// タッチした時に呼び出されるイベント
	/// </summary>
	/// <param name="pos">タッチした座標</param>
	private void inputTouchDownEvent( Vector2 pos )
	{
		// While a skill move selection is active, every touch goes to SkillMove and none of the
		// pickup logic below runs; the move and end handlers follow the same rule.
		if (fieldRoot.IsSkillMoveSelecting && fieldRoot.SkillMove != null)
		{
			fieldRoot.SkillMove.InputTouchDownEvent(pos, mainCameraObject, gameView, guiController, AbilityRange);
			return;
		}

		// isTouching is set inside the try below and cleared in its finally, so an event that
		// arrives while a handler is still running is dropped instead of interleaved.
		if (this.isTouching) return;

		// ダイアログ表示中のダブルレートバトル対策
		if (UITouchController.FullLock || DialogManager.Instance.IsShowDialog || this.guiController.IsShowingSomeTouchInfo) return;

		if (AutoPlayModule.Instance.isAutoPlaying || AutoPlayModule.Instance.isAnimating) return;	// オートプレイ中途中終了、アニメ再生中の移動禁止
		// While locked, only the latest position is remembered in stackPos and nothing else
		// changes.
		if (this.isLock)
		{
			stackPos = new Vector2_(pos.x, pos.y);
			return;
		}

		// Cleared here so that FinishTouchEnd re-shows the skill range only when ShowUnitGuides
		// draws one during this touch.
		this.reShowSkillRange = false;
		this.isTouching = true;
		try
		{
			// The touch point is shifted by touchOffset along screen y before conversion, so the
			// picked cell is offset from the raw finger position.
			pos = new Vector2(pos.x, pos.y + this.touchOffset);
			touchDownScreenPosition = pos;
			Vector3 screenPos = touchDownScreenPosition;
			screenPos.z = 0.0f;
			// z is zeroed for ScreenToWorldPoint, and the result is mapped by
			// convertPanelWorldPosition into the panel space that GetTouchCol and GetTouchRow
			// expect.
			touchDownWorldosition = convertPanelWorldPosition(this.mainCameraObject.ScreenToWorldPoint(screenPos));

			// A touch off the board ends here; the finally block still records touchDownTime.
			if (!GamePlayManager.IsInArea(touchDownWorldosition))
			{
				return;
			}

			// The column comes from the vertical coordinate and the row from the horizontal one.
			int col = GetTouchCol(touchDownWorldosition.y);
			int row = GetTouchRow(touchDownWorldosition.x);

			moving = false;
			opponentTouching = false;

            if (DebugManager.Instance.IsActive(DebugManager.GameMode.Replace) ||
				DebugManager.Instance.IsActive(DebugManager.GameMode.SetItem) ||
				DebugManager.Instance.IsActive(DebugManager.GameMode.SetItemFromDB) ||
				DebugManager.Instance.IsActive(DebugManager.GameMode.SetObj)
				)
            {
                DebugTouchDown(col, row);
                return;
            }

			// Empty cells mark that nothing is picked up until a pickup below sets them.
			this.cIndex = this.bIndex = this.lastIndex = GameUtility.Number2.Empty;
			gameMainModel.lastSelectedIndex = GameUtility.Number2.zero;
			pickupUnit = null;

			// Pickup happens on the player's turn, or on the enemy's turn only when EnemyPlaying
			// is set; on other turns pickupUnit stays null.
			if (UnityUtility.isPlayer(this.CurrentTurn) || (UnityUtility.isEnemy(this.CurrentTurn) && this.EnemyPlaying))
			{
				pickupUnit = unitRoot.GetUnitController(col, row);
				if (pickupUnit == null) return;

				// isIndexSame is true only when the touched cell equals the cell that
				// GetIndexFromUid reports for this unit.
				var uids = UnitRoot.GetIndexFromUid(pickupUnit.Uid);
				var isIndexSame = (uids.col == col && uids.row == row);

				// A drag starts only for a unit of the side whose turn it is, touched on its own
				// index cell.
				if ((UnityUtility.isPlayer(this.CurrentTurn) && UnityUtility.isPlayer(pickupUnit.Stand) && isIndexSame) ||
					(UnityUtility.isEnemy(this.CurrentTurn) && UnityUtility.isEnemy(pickupUnit.Stand) && isIndexSame))
				{
					// OnMove locks GUI input for the drag; OffMove, called from CancelMove or
					// DoNextActionFromTouchEnd, unlocks it.
					OnMove(pickupUnit);

					this.fieldRoot.OnStaticCurrent(col, row);
					this.gameMainModel.isFirstTargetMoveAction = true;
					this.ShowAttackTargetMark(CurrentTurn);
					MoveRange.SetMoveRange(pickupUnit.Uid, true, true);
					ShowUnitGuides(col, row);
					fieldRoot.OffCurrent();
					fieldRoot.OnCurrent(col, row, true);
					guiController.ActiveUnitView(pickupUnit.Uid);
					// All three cells start at the pickup cell. cIndex keeps the start for cancel
					// and tap detection, bIndex the last touched cell for change detection, and
					// lastIndex the cell the unit occupies in unitRoot.
					this.cIndex = new GameUtility.Number2(col, row);
					this.bIndex = this.cIndex;
					this.lastIndex = this.cIndex;
					this.gameMainModel.cuid = pickupUnit.Uid;
					isCurrentUnitOutOfRange = false;
					// The move and end handlers ignore the drag unless this flag is set.
					moving = true;
					CursorSEPlay();
				}
				else
				{
					// Any other touched unit only shows its move range and guides;
					// opponentTouching lets a quick release reach DoStatusChange in the end
					// handler.
					MoveRange.SetMoveRange(pickupUnit.Uid, true, false);
					ShowUnitGuides(col, row);
					opponentTouching = true;
				}
				// Player units stay half transparent while a unit is held, and FinishTouchEnd
				// restores them.
				UnitsSeeThrough(true);

				UnitViewRootController view = guiController.GetActiveUnitView();

				if (view != null)
					view.ShowLSkillSubInfo(true);
			}
		}
		finally
		{
			// The finally block also runs on early returns, so out-of-area and debug touches still
			// record the time and reset the guard.
			touchDownTime = Time.time;
			this.isTouching = false;
		}
	}

	/// <summary>
	/// Only units whose Stand is Player change: alpha 0.5 when on, 1.0 when off.
	/// </summary>
	private void UnitsSeeThrough(bool _on)
	{
		List<UnitController> units_ = unitRoot.GetUnits();
		for (int key_ = 0; key_ < units_.Count; ++key_)
		{
			UnitController unit_ = units_[key_];
			if (unit_.Stand != GameUtility.UnitStand.Player)
				continue;
			unit_.SetAlpha(_on ? 0.5f : 1.0f);
		}
	}

	/// <summary>
	/// Shows hover information for the unit at a cell and does nothing for an empty cell. Whenever
	/// it draws a skill range it sets reShowSkillRange, so the end of the touch restores the
	/// regular range display.
	/// </summary>
	private void ShowUnitGuides(int col, int row)
	{
		UnitController unit = unitRoot.GetUnitController(col, row);

		if (unit == null)
			return;

		// Skill info and range appear only for normal-size enemy units: for any such unit in
		// Battle mode, and in Tech mode only when its Skill is above zero.
		if (IsTech || IsBattle)
		{
			//SKillレンジは敵のみ
			if (UnityUtility.isEnemy(unit.Stand) && UnityUtility.isNormal(unit.Size))
			{
				//LSKILLはスキル表示可能
				if (this.IsBattle || unit.Skill > 0)
				{
					guiController.ShowSkillInfo(
						unit.GetSkillInfo()
						, unit.GetSkillInfoOption()
						, unit.GetAwkSkillInfo()
						, unit.GetAwkSkillInfoOption());
					this.ShowSkillRange(true, col, row, true);
					this.reShowSkillRange = true;
				}
			}
		}

		AbilityRange.ShowFieldGuide(unit.Stand, unit.Uid);//まとめて表示

		// A unit with a memory LS gets the MemoryLS message type. For a large unit, the range
		// drawn by uid replaces the current skill range.
		var exists_ = GamePlayManager.Instance.HasMemoryLS(unit.Skill);
		unit.ShowMsg(unit.GetFormName(), exists_ ? UnitController.SHOW_MSG_TYPE.MemoryLS : UnitController.SHOW_MSG_TYPE.Normal);
		if (exists_ && UnityUtility.isLarge(unit.Size))
		{
			HideSkillRange();
			ShowSkillRange(unit.Uid, false);// 記憶解放効果表示
			this.reShowSkillRange = true;
		}
	}


	/// <summary>スクリーン座標から現在の列を取得する.</summary>
	public static int GetTouchCol(float y)
	{
		// y1 is the board's top edge with the board centred on zero: half the column count times
		// the pitch, plus half a cell when the count is odd. For example, F_COL 5, F_SIZE 100 and
		// F_OFFSET 10 give a pitch of 110 and y1 = 220 + 50 = 270.
		float y1 = (GamePlayManager.F_COL % 2 > 0) ? ((GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_COL / 2)) + GamePlayManager.F_SIZE / 2 : ((GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_COL / 2));

		for (int i = 0; i < GamePlayManager.F_COL; ++i)
		{
			// Boundaries step down one pitch per column: 160, 50, -60 and -170 in the example. So
			// y 100 returns 1, y above the top returns 0, and y below the last boundary clamps to
			// F_COL - 1.
			float y2 = y1 - (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (i + 1);
			if (y > y2) return i;
		}
		return GamePlayManager.F_COL - 1;
	}


	/// <summary>スクリーン座標から現在の行を取得する.</summary>
	public static int GetTouchRow(float x)
	{
		// x1 is the left edge: minus half the row count times the pitch, with half a cell more
		// when the count is odd. With F_ROW 4 and a pitch of 110, x1 is -220.
		float x1 = (GamePlayManager.F_ROW % 2 > 0) ? -((GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_ROW / 2) + GamePlayManager.F_SIZE / 2) : -((GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_ROW / 2));

		for (int i = 0; i < GamePlayManager.F_ROW; ++i)
		{
			// Boundaries step right: -110, 0 and 110 in the example. So x 50 returns 2, x left of
			// the board returns 0, and x right of it clamps to F_ROW - 1.
			float x2 = x1 + (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (i + 1);
			if (x < x2) return i;
		}
		return GamePlayManager.F_ROW - 1;
	}

	#endregion

	#region TouchMove関連

	/// <summary>
	/// 移動した時に呼び出されるイベント
	/// </summary>
	/// <param name="pos"></param>
	private void inputTouchMoveEvent( Vector2 pos )
	{
		if (fieldRoot.IsSkillMoveSelecting && fieldRoot.SkillMove != null)
		{
			fieldRoot.SkillMove.InputTouchMoveEvent(pos, mainCameraObject, gameView, guiController, AbilityRange);
			return;
		}

		if (this.isTouching) return;

		// ダイアログ表示中のダブルレートバトル対策
		if (UITouchController.FullLock || DialogManager.Instance.IsShowDialog || this.guiController.IsShowingSomeTouchInfo) return;

		// While locked, the latest position is stored and the drag does not advance.
		if (isLock && this.isLock)
		{
			stackPos = new Vector2_(pos.x, pos.y);
			return;
		}
		this.isTouching = true;
		try
		{
			// The drag proceeds only after touch down has picked up a unit of the current side.
			if (!this.moving) return;

			pos = new Vector2(pos.x, pos.y + this.touchOffset);

			Vector3 builderPos = pos;
			builderPos.z = 0.0f;
			Vector3 worldPos = convertPanelWorldPosition(this.mainCameraObject.ScreenToWorldPoint(builderPos));
            if (!GamePlayManager.IsInArea(worldPos))
            {
                // Leaving the board mid-drag cancels the move and clears all touch state, so the
                // following release only hides the guides.
                CancelMove();
                FinishTouchEnd();
                return;
            }

			int col = GetTouchCol(worldPos.y);
			int row = GetTouchRow(worldPos.x);

			if (DebugManager.Instance.IsActive(DebugManager.GameMode.Replace))
			{
				DebugTouchMove(worldPos);
				return;
			}

			bool isIndexChanced = false;

			// On a cell at or above MOVE_IN_ROOT_IN, the unit moves in unitRoot from lastIndex to
			// this cell, and lastIndex follows it.
			if (this.CurrentMoveRange[col, row] >= MoveRangeHelper.MoveAREA.MOVE_IN_ROOT_IN)
			{
				fieldRoot.OffCurrent();
				fieldRoot.OnCurrent(col, row, true);

				// The cursor sound and skill range refresh only when the touched cell differs from
				// the previous one, not on every event within the same cell.
				if (this.bIndex.col != col || this.bIndex.row != row)
				{
					CursorSEPlay();
					isIndexChanced = true;
				}
				unitRoot.ReplaceUnit(lastIndex.col, lastIndex.row, col, row, false);
				this.lastIndex = new GameUtility.Number2(col, row);
				isCurrentUnitOutOfRange = false;
			}
			else
			{
				// On an unreachable cell the unit stays at lastIndex in unitRoot; the cursor and
				// range are hidden, and a release here cancels the move.
				isCurrentUnitOutOfRange = true;
				fieldRoot.OffCurrent();
				this.HideSkillRange();
			}
			// bIndex updates for reachable and unreachable cells alike, so moving back from an
			// unreachable cell counts as a change.
			this.bIndex = new GameUtility.Number2(col, row);
			if (isIndexChanced)
				this.ShowSkillRange(false);

			ShowAttackTargetMark(this.CurrentTurn);

			AbilityRange.ShowFieldGuide(CurrentTurn, gameMainModel.cuid);

			// The dragged unit's transform follows the finger even over unreachable cells,
			// separately from its cell in unitRoot.
			var activeUnit_ = unitRoot.GetUnit(gameMainModel.cuid);
			activeUnit_.transform.localPosition = worldPos;
		}
		finally
		{
			this.isTouching = false;
		}
	}
    #endregion

    #region TouchUp関連

    /// <summary>
    /// タッチが離れた時に呼び出される
    /// </summary>
    /// <param name="pos"></param>
    private void inputTouchUpEvent( Vector2 pos )
	{
		// Release and cancel share the same end handling, so a cancelled touch can still commit a
		// move or count as a tap.
		inputTouchEnd(pos);
	}

    /// <summary>
    /// タッチがキャンセルされた時に呼び出される
    /// </summary>
    /// <param name="pos"></param>
    private void inputTouchCancelEvent( Vector2 pos )
	{
		inputTouchEnd(pos);
	}

    /// <summary>
    /// Set to 18 when a release reaches the moving-unit handling in inputTouchEnd.
    /// </summary>
    public float TouchEndAfterFrame { get { return touchEndAfterFrame; } }

    /// <summary>
    /// タッチ終了時の処理。
    /// </summary>
    /// <param name="pos">タッチした座標</param>
    private void inputTouchEnd( Vector2 pos )
	{
		if (fieldRoot.IsSkillMoveSelecting && fieldRoot.SkillMove != null)
		{
			fieldRoot.SkillMove.InputTouchEndEvent(pos, mainCameraObject, gameView, guiController, AbilityRange);
			return;
		}

		if (this.isTouching) return;

		// While locked, the pending position is cleared and no end handling runs.
		if (this.isLock)
		{
			stackPos = Vector2_.Empty;
			return;
		}

		this.isTouching = true;
		try
		{
			// Overlays are hidden before any return, so every release that passes the guards
			// clears what touch down drew.
			HideSkillInfo();
			HideMoveRange();
			AbilityRange.ClearGuides();

			pos = new Vector2(pos.x, pos.y + this.touchOffset);

			Vector3 builderPos = pos;
			builderPos.z = 0.0f;
			Vector3 worldPos = convertPanelWorldPosition(this.mainCameraObject.ScreenToWorldPoint(builderPos));
			if (!GamePlayManager.IsInArea(worldPos))
			{
				// Releasing off the board cancels an active drag; FinishTouchEnd still runs in the
				// finally block.
				if (this.moving) CancelMove();
				return;
			}
			int col = GetTouchCol(worldPos.y);
			int row = GetTouchRow(worldPos.x);

			// A release within SingleTapTime of touchDownTime on a view-only unit tries a debug
			// status change.
			if (this.opponentTouching && Time.time - this.touchDownTime < SingleTapTime)
			{
				DoStatusChange(col, row);
			}

			if (!this.moving) return;

			if (DebugManager.Instance.IsActive(DebugManager.GameMode.Replace))
			{
				DebugTouchEnd(col, row);
				return;
			}

			touchEndAfterFrame = 18;


			// On a reachable release cell: the starting cell means a tap, and any other cell means
			// a completed move. An unreachable cell cancels.
			if (this.CurrentMoveRange[col, row] >= MoveRangeHelper.MoveAREA.MOVE_IN_ROOT_IN)
			{
				// If an earlier quick tap left isSingleTapReady set, this is the second tap.
				// Otherwise the unit is put back, and a quick touch arms the single-tap coroutine.
				if (this.cIndex.col == col && this.cIndex.row == row)
				{
					//タップした場合。
					if (this.isSingleTapReady)
					{
						//ダブルタップした場合。
						doubleTapEvent(pos);
					}
					else
					{
						// CancelMove is needed even without movement: it unlocks GUI input through
						// OffMove and resets lastIndex and the default position.
						CancelMove();

						//シングルタップした場合。
						if (Time.time - this.touchDownTime < SingleTapTime)
						{
							this.isSingleTapReady = true;
							// The coroutine waits SingleTapTime; a second tap in that window
							// clears isSingleTapReady in doubleTapEvent, so the coroutine exits
							// without acting.
							StartCoroutine(this.singleTapEvent(col, row, SingleTapTime));
						}
					}
				}
				else
				{
					//移動が完了した場合
					if (DebugManager.Instance.IsActive(DebugManager.GameMode.PlayEnemy) && UnityUtility.isEnemy(this.CurrentTurn))
					{
						var indexTo_ = new GameUtility.Number2(col, row);
						// In enemy-play debug mode, EnemyAI also receives the move from cIndex to
						// the release cell.
						EnemyAI.SetGotoFromIndex(cIndex, indexTo_);
					}

					DoNextActionFromTouchEnd(col, row, true);
				}
			}
			else
			{
				//キャンセルした場合。
				CancelMove();
			}
		}
		finally
		{
			// Runs on every path past the guards, including returns and exceptions, so flags and
			// overlays are reset for the next touch.
			FinishTouchEnd();
			this.isTouching = false;
		}
	}

	/// <summary>
	/// タッチ終了時から次への行動へコマンドを進める処理。
	/// </summary>
	/// <param name="isCurrenUnitMoving">TRUE：移動あり。FALSE:移動なし。</param>
	void DoNextActionFromTouchEnd(int moveToCol, int moveToRow, bool isCurrenUnitMoving)
	{
		UnitController unctrl = unitRoot.GetUnitController(gameMainModel.cuid);
		// The unit is marked as having acted before its move state ends and all input is locked
		// (no input type is passed) for the follow-up steps.
		unctrl.AddPassTurn();// 移動完了後に移動済みフラグ

		OffMove(unctrl, isCurrenUnitMoving);
		this.input.OnLock();

		fieldRoot.OffStaticCurrent();
		// unitRoot moves the unit from lastIndex to the target; on a double tap the target is
		// cIndex, so the unit stays where it started.
		unitRoot.ChangeUnits(this.lastIndex.col, this.lastIndex.row, moveToCol, moveToRow, isCurrenUnitMoving);
		gameMainModel.lastSelectedIndex = new GameUtility.Number2(moveToCol, moveToRow);

		if (isCurrenUnitMoving)
		{
			// Each DoAction gets the next step as its completion callback, so StartAttackAction
			// begins only after trap release, field item pickup and item absorb have finished.
			var module_ = GetModule(typeof(GameMainTrapRelease));
			module_.DoAction(() =>
			{
				var module2_ = GetModule(typeof(GameMainGetFieldItem));
				module2_.DoAction(() => {
					var module3_ = GetModule(typeof(GameMainItemAbsorb));
					module3_.DoAction(() => { StartAttackAction(); }, false);
				}, false);
			}, false);
		}
		else
		{
			// Staying in place skips all three modules.
			StartAttackAction();
		}
	}

	/// <summary>
	/// 移動キャンセル処理。
	/// </summary>
	void CancelMove()
	{
		// Puts the unit back from lastIndex to cIndex in unitRoot and sets its DefaultPosition
		// from the starting cell's entry in FieldDefaultPos.
		unitRoot.ReplaceUnit(this.lastIndex.col, this.lastIndex.row, this.cIndex.col, this.cIndex.row, false);
		UnitController unctrl = unitRoot.GetUnitController(this.gameMainModel.cuid);
		this.OffMove(unctrl, false);
		fieldRoot.OffStaticCurrent();
		ShowSkillRange(false);
		Vector2 defaultPos = this.FieldDefaultPos[this.cIndex.col, this.cIndex.row];
		unctrl.DefaultPosition = new Vector3(defaultPos.x, defaultPos.y, 0.0f);
		// From here lastIndex equals cIndex, so a later commit starts from the starting cell.
		this.lastIndex = this.cIndex;
		StopTargetMoveIcon();
		HideAttackTargetMark(false);
		pickupUnit = null;

		DebugCancelMove();
	}

	/// <summary>
	/// タッチ終了時のバトルの状態を終わらせる処理。
	/// </summary>
	void FinishTouchEnd()
	{
		// Clears transient touch state; called from the end handler's finally block and when a
		// drag leaves the board.
		stackPos = Vector2_.Empty;
		MoveRange.HideMoveRange(true);
		AbilityRange.ClearGuides();

		HideAllUnitMsg();
		fieldRoot.OffCurrent();

		this.guiController.InactiveUnitView();

		// If ShowUnitGuides drew a skill range during this touch, the regular display is restored.
		if (this.reShowSkillRange)
		{
			ReShowSkillRange();
		}

		this.moving = false;
		this.opponentTouching = false;
		isCurrentUnitOutOfRange = false;
		gameMainModel.isFirstTargetMoveAction = false;

		pickupUnit = null;

		UnitsSeeThrough(false);
		UnitViewRootController view = guiController.GetActiveUnitView();
		if (view != null)
			view.ShowLSkillSubInfo(false);
	}

	/// <summary>
	/// すべてのユニットからキャラ名の表示を消す。
	/// </summary>
	void HideAllUnitMsg()
	{
		// Hides every unit's name message and the skill info, then restores the skill range when
		// the flag is set.
		List<UnitController> lunits_ = this.unitRoot.GetUnits();
		for (int i = 0; i < lunits_.Count; ++i)
		{
			UnitController unit = lunits_[i];
			unit.HideMsg();
		}
		HideSkillInfo();

		if (reShowSkillRange)
		{
			ReShowSkillRange();
		}
	}

	/// <summary>
	/// シングルタップ時のイベント。
	/// </summary>
	/// <param name="col"></param>
	/// <param name="row"></param>
	/// <param name="delayTime"></param>
	/// <returns></returns>
	private IEnumerator singleTapEvent( int col, int row, float delayTime )
	{
		yield return new WaitForSeconds(delayTime);

		// A double tap during the wait has already cleared the flag, which ends the coroutine
		// here.
		if (this.isSingleTapReady == false) yield break;

		this.isSingleTapReady = false;

		// A debug status change consumes the tap.
		if (DoStatusChange(col, row))
		{
			yield break;
		}

		// In enemy-play mode on the enemy's turn, with enemy skills allowed, tapping a non-large
		// unit toggles its skill: cancel when SkillReady is above zero, otherwise ready it.
		if (DebugManager.Instance.IsActive(DebugManager.GameMode.PlayEnemy))
		{
			if (!GamePlayManager.Instance.IsEnemyUseSkill) yield break;
			if (UnityUtility.isPlayer(this.CurrentTurn)) yield break;

			UnitController unit = UnitRoot.GetUnitController(col, row);
			if (unit == null) yield break;
			if (UnityUtility.isLarge(unit.Size)) yield break;

			if (unit.SkillReady > 0) this.CancelSkill(unit.Uid, true);
			else this.ReadyUnitSkill(unit.Uid);
		}
	}

	/// <summary>
	/// ユニットタップによるステータス変更。
	/// </summary>
	/// <param name="col"></param>
	/// <param name="row"></param>
	/// <returns>変更有：true,変更無：false</returns>
	private bool DoStatusChange(int col, int row)
	{
		//ステータスチェンジ状態
		if (DebugManager.Instance.IsActive(DebugManager.GameMode.StatusChange))
		{
			// Only the first active mode of StatusChange and UnitAwaken applies; an empty cell
			// returns false.
			UnitController unit = UnitRoot.GetUnitController(col, row);
			if (unit == null) return false;
			Debugger.OnUnitStatus(unit);

			return true;
		}

		//覚醒状態
		if (DebugManager.Instance.IsActive(DebugManager.GameMode.UnitAwaken))
		{
			UnitController unit = UnitRoot.GetUnitController(col, row);
			if (unit == null) return false;
			Debugger.OnUnitAwaken(unit);

			return true;
		}

		return false;
	}

	/// <summary>
	/// ダブルタップ時のイベント。
	/// </summary>
	/// <param name="pos"></param>
	private void doubleTapEvent( Vector2 pos )
	{
		// Clearing the flag stops the pending single-tap coroutine. The move is committed with
		// isCurrenUnitMoving false, so the unit stays on cIndex.
		this.isSingleTapReady = false;
		this.isDoubleTap = true;
		this.DoNextActionFromTouchEnd(this.cIndex.col, this.cIndex.row, false);
	}

	#endregion

	#region 行動の開始、ターン行動終了

	/// <summary>
	/// 行動する状態にする。
	/// </summary>
	/// <param name="unit">Unit.</param>
	void OnMove( UnitController unit )
	{
		unit.OnMove();
		// Only GUI input is locked here; OffMove releases the same lock.
		this.input.OnLock(GameInputType.Gui);
	}

	/// <summary>
	/// 行動を終了する状態にする。
	/// </summary>
	/// <param name="unit">Unit.</param>
	void OffMove( UnitController unit, bool isMoved )
	{
		unit.OffMove(isMoved);
		this.input.OffLock(GameInputType.Gui);
	}

	/// <summary>
	/// アビリティのバフをセットする。
	/// </summary>
	public void SetAbilityBuff()
	{
		// ZOC buffs are removed from every unit before ability buffs are set for the side whose
		// turn it is.
		this.RemoveAllUnitsZocBuff();
		AbilityRange.SetAbilityBuff(CurrentTurn);
	}

	/// <summary>
	/// バトル最初の行動開始。
	/// </summary>
	void StartAttackAction()
	{
		StartAttackModules();
	}

	/// <summary>
	/// ゲーム終了時のアクション。
	/// </summary>
	private System.Action EndGameAction
	{
		set
		{
			// A null assignment is ignored, so the existing action is kept.
			if (value == null) return;
			this.endGameAction = value;
		}
		get
		{
			return this.endGameAction;
		}
	}

	#endregion

	#region ターンスタートの時の行動

	void DecZanTurn()
	{
		// Decrements the remaining turns only on a regular player turn. Neither side may be
		// turn-skipped, and the turn must not be a skipped turn, an area start, the player's first
		// turn, a resume or a continue.
		if (AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Player) || AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Enemy)) return;

		if (!this.IsSkipTurn &&
			!this.IsAreaStartTurn &&
			UnityUtility.isPlayer(this.CurrentTurn) &&
			!this.IsPlayerFirstTurn &&
			!IsResume &&
			!IsContinue
			)
		{
			GamePlayManager.Instance.DecZanTurn();
		}
	}

	/// <summary>
	/// ターンスタートのコマンドの最初のパート。
	/// </summary>
	void PrepareStartTurn()
	{
		//レジューム時は実行Clear済みである為スルー
		if (IsResume == false) gameMainModel.ClearChainSkillOrder();

		// At area start, the friend buff cut-in (if any) runs first. Its second callback attaches
		// the friend buff helper to each player unit, and its completion starts StartComboBonus.
		// Both branches return without calling StartTurn.
		if (IsAreaStartTurn)
		{
			//フレンドバフカットインを表示する。
			if (GamePlayManager.Instance.HasFriendBuff)
			{
				this.cutIn.Show(GameCutInController.Type.FriendBuff, delegate ()
				{
					//コンボボーナスステート処理。
					StartComboBonus();
				}, delegate ()
				{
					System.Collections.Generic.List<UnitController> lunits_ = this.unitRoot.GetPlayerUnits(false, false);
					var helper = GamePlayManager.Instance.GetFriBuffHelper();
					if (helper != null)
					{
						for (int i = 0; i < lunits_.Count; ++i)
						{
							UnitController unit_ = lunits_[i];
							helper.Attach(unit_.Uid, unit_, false);
						}
					}
				});
				return;
			}
			//コンボボーナスステート処理。
			StartComboBonus();
			return;
		}

		if (UnityUtility.isPlayer(this.CurrentTurn) && !this.IsSkipTurn)
		{
			if (GamePlayManager.IsGVM)
			{
				// In GVM mode, when two turns remain and the enemy is not turn-skipped, the gun
				// shot fires first. StartTurn is invoked after its duration plus two seconds; a
				// zero duration falls through to StartTurn at once.
				if (GamePlayManager.Instance.ZanTurn == 2 &&
					!AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Enemy))
				{
					//臨界ターン前に攻撃を行う。
					var gunShotTime_ = GunShot();

					if (!Mathf.Approximately(gunShotTime_, 0))
					{
						Invoke("StartTurn", gunShotTime_ + 2.0f);
						return;
					}
				}
			}
			else if (IsCoopFortress)
			{
				// Integer halving, so a MaxTurn of 15 gives 7. The member attack runs when the
				// remaining turns equal that value and IsMemberAttackDone is false, with StartTurn
				// as its completion.
				int halfTurn = GamePlayManager.Instance.MaxTurn / 2;
				if (GamePlayManager.Instance.ZanTurn == halfTurn &&
					!GamePlayManager.Instance.IsMemberAttackDone)
				{
					StartCoroutine(StartMemberAttack(() => StartTurn()));
					return;
				}
			}
		}
		//開始ターンStartTurnを起動する。
		this.StartTurn();
	}

	// バトル演出メンバーアタック
	IEnumerator StartMemberAttack(System.Action whenEnd)
	{
		// Time counts pause here and restart once the damage value is known or was already set.
		MpManager.Instance.PauseTimeCounts(true, true);
		System.Action<bool> actionEndMemberAttack = null;
		// Called when the presentation finishes, with active false when no damage was available.
		// It marks the member attack done and calls whenEnd after the damage animations' duration.
		actionEndMemberAttack = (active) =>
			{
				float waitOneAttackMotion = 0.0f;

				// 演出オン
				if (active)
				{
					long damageValue = (long)GamePlayManager.Instance.MemberAttackDamage;
					// A negative damage is treated as zero, and zero skips the animation.
					if (0 > damageValue) damageValue = 0;
					if (damageValue > 0)
					{
						// バトル演出ルートを探す
						UnitController mpBattlerRootUnit = null;
						List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
						for (int i = 0; i < enemyUnits.Count; i++)
						{
							// The target is the enemy whose Id matches FortressBossMid; if none
							// matches, nothing is animated and whenEnd runs with no delay.
							if (enemyUnits[i].Id == (int)GamePlayManager.Instance.FortressBossMid)
							{
								mpBattlerRootUnit = enemyUnits[i];
								break;
							}
						}
						//演出アクション。
						if (mpBattlerRootUnit != null)
						{
							#region 何回に分けて攻撃するかで演出の受け方を変える
							GamePlayManager.Instance.FortressBossHpBeforeMemberAttack = mpBattlerRootUnit.Hp;

							// Damage splits into at most ten shots. With ten, the first nine take
							// the listed fractions with a minimum of one, and the tenth takes the
							// rest: damage 1000 gives 50, 50, 50, 50, 100, 100, 100, 150, 150 and
							// 200. Damage 4 gives four shots of one.
							int shotCount = Mathf.Min((int)damageValue, 10);
							long[] oneShotDamages = new long[shotCount];

							if (shotCount == 10)
							{
								float[] rates = { 0.05f, 0.05f, 0.05f, 0.05f, 0.1f, 0.1f, 0.1f, 0.15f, 0.15f };
								long restValue = damageValue;
								for (int i = 0; i < 9; i++)
								{
									var oneDamage = (long)(damageValue * rates[i]);
									if (oneDamage == 0) oneDamage = 1;
									oneShotDamages[i] = oneDamage;
									restValue -= oneDamage;
								}
								oneShotDamages[9] = restValue;
							}
							else
							{
								for (int i = 0; i < shotCount; i++)
								{
									oneShotDamages[i] = 1;	// 多段1
								}
							}
							#endregion

							// 仮ダメージで届く様にダメージ量をセットしておく
							mpBattlerRootUnit.Hp = mpBattlerRootUnit.Hp - damageValue;

							// 演出エフェクト
							GameObject effect = EffectController.GetOneTimeEffect("eff_matk01");
							effect.transform.SetParent(mpBattlerRootUnit.GetCenterEffectRoot().transform);
							effect.transform.localPosition = new Vector3(0, 0, -10);
							// With F_ROW 4 the scale is 1.4; more rows shrink it proportionally.
							float effectScale = 1.4f * (4.0f / GamePlayManager.F_ROW);
							effect.transform.localScale = new Vector3(effectScale, effectScale, 1);

							// ダメージ演出
							Vector2 shotPos = new Vector2(UnityEngine.Random.Range(-60.0f, 60.0f), UnityEngine.Random.Range(-60.0f, 40.0f));
							GameUtility.Attr attr = GameUtility.Attr.None;
							for (int i = 0; i < oneShotDamages.Length; i++)
							{
								long oneDamage = oneShotDamages[i];
								StartCoroutine(mpBattlerRootUnit.StartReceiveAnimation(
									oneDamage, oneDamage, oneDamage, attr, GameUtility.Affinity.Normal, shotPos, GameUtility.AttackType.Normal, 0, 0, 0, false, false,
									false, 10, 0, default(UnitController.StAttackEffect), i * 0.1f, false, false));
							}

							//メンバー攻撃演出の時間。
							waitOneAttackMotion = oneShotDamages.Length * 0.1f; ;
						}
					}
				}

				GamePlayManager.Instance.IsMemberAttackDone = true;
				StartCoroutine(this.EndMemberAttack(waitOneAttackMotion, whenEnd));
			};

		// バトル演出ダメージ取得前時間待ち
		System.Action actionDoMemberAttack = () =>
		{
			// The animation runs only when damage is set and positive. A battler root, if present,
			// first waits until ready and shows the member attack text, then plays its own attack
			// and calls back; otherwise the local animation runs directly.
			if (GamePlayManager.Instance.IsMemberAttackDamageSet && 0 < (long)GamePlayManager.Instance.MemberAttackDamage)
			{
				if (mpBattlerRoot != null)
				{
					StartCoroutine(mpBattlerRoot.WaitReadyForMemberAttack(() =>
					{
						StartCoroutine(ShowMemberAttackText(() =>
						{
							mpBattlerRoot.StartMemberAttack(actionEndMemberAttack);
						}));
					}));
				}
				else
				{
					actionEndMemberAttack(true);
				}
			}
			else
			{
				UITickerController.Request(UITickerController.eType.BTL_ADD_MEMBER_ATK_NONE);
				actionEndMemberAttack(false);
			}
		};

		#region 最初の待ち処理（レジューム時）
		if (IsResume)
		{
			// レジュームのバトル開始時は通信を切っていたり最初に受信した段階では
			// ダメージを取りにいけない様な状態になっていたりしてるので少し待つ
			float waitTime = 5.0f;
			// On resume, waits up to five seconds for pending web requests. Dividing deltaTime by
			// timeScale counts real time at any game speed, and the countdown stops while
			// timeScale is zero.
			while ((WWWManager.Instance.IsLoading || WWWManager.Instance.Count > 0) && waitTime > 0.0f)
			{
				yield return null;
				if (Time.timeScale > 0.0f)
				{
					waitTime -= Time.deltaTime / Time.timeScale;
				}
			}
		}
		#endregion

		// If the damage arrived earlier, the presentation starts immediately.
		if (GamePlayManager.Instance.IsMemberAttackDamageSet)
		{
			// 最終ダメージが取得済みなら続きを進める
			MpManager.Instance.RestartTimeCounts(false);
			actionDoMemberAttack();
		}
		else
		{
			// 最終ダメージが取得済みでないならAPI受信待ちを最初に解除
			if (WWWManager.Instance.IsLoading || WWWManager.Instance.Count > 0)
			{
				GamePlayManager.Instance.IsBattlerLoadCanceled = true;
				WWWManager.Instance.CancelOperations(false);
			}

			// 通信開始
			bool isGettingFortressBossHpDamage = true;
			// The success callback stores the damage, using zero when the response has no model,
			// and the error callbacks show a failure ticker. The final callback restarts time
			// counts, clears the waiting flag and continues.
			MpConnectManager.Instance.DoGetFortressHpDamage((ope) =>
			{
				long hpDamage = 0;
				MpFortressHpDamageGetModel getModel = ope.GetVals<MpFortressHpDamageGetModel>();
				if (getModel != null)
				{
					hpDamage = (long)getModel.hp_damage;
				}
				GamePlayManager.Instance.SetMemberAttackDamage(hpDamage);
			},
			(errorCode) =>
			{
				UITickerController.Request(UITickerController.eType.BTL_ADD_MEMBER_ATK_FAILED);
			},
			() =>
			{
				UITickerController.Request(UITickerController.eType.BTL_ADD_MEMBER_ATK_FAILED);
			},
			() =>
			{
				MpManager.Instance.RestartTimeCounts(false);

				isGettingFortressBossHpDamage = false;
				actionDoMemberAttack();
			});

			#region バトル演出ルート強制ロードのリクエストを出す為、APIの受け取りを再開させる
			// If a load was cancelled above, the battler root's asset bundle is reloaded.
			if (GamePlayManager.Instance.IsBattlerLoadCanceled && mpBattlerRoot != null)
			{
				GamePlayManager.Instance.IsBattlerLoadCanceled = false;
				mpBattlerRoot.ForceReloadUnitAssetBundle();
			}
			#endregion

			// After one second, the preparing ticker is shown if no reply has arrived.
			yield return new WaitForSeconds(1);

			// ダメージ取得無しでも進む様にエラーの場合以外の表示はしておく
			if (isGettingFortressBossHpDamage)
			{
				UITickerController.Request(UITickerController.eType.BTL_ADD_MEMBER_ATK_PREPARE);
			}
		}
	}
	IEnumerator EndMemberAttack(float delayTime, System.Action whenEnd)
	{
		// Delays whenEnd until the damage animations have played.
		yield return new WaitForSeconds(delayTime);

		Ext.ActionUtility.SafeInvoke(whenEnd);
	}

	/// <summary>
	/// バトル演出ダメージ受け取り開始前時間待ち
	/// </summary>
	IEnumerator ShowMemberAttackText(System.Action whenEnd)
	{
		// The text is parented to the field and plays until it reports IsEnd or MaxTime plus half
		// a second of real time passes. The object is destroyed, and whenEnd runs even when the
		// controller is missing.
		GameObject textObj = EffectController.GetOneTimeEffect("MpMemberAttackText");
		if ( textObj != null )
		{
			MpMemberAttackTextController textCtrl = textObj.GetComponent<MpMemberAttackTextController>();
			if ( textCtrl != null )
			{
				#region バトル演出の日本語文章が上に来てしまいバグみたいに見えるので配置場所をずらした
				textObj.transform.SetParent(fieldRoot.transform);
				textObj.transform.localPosition = new Vector3(0, 394, -880);

				textCtrl.StartAnimation();

				float maxWiatTime = textCtrl.MaxTime + 0.5f;

				while (!textCtrl.IsEnd && maxWiatTime > 0.0f)
				{
					yield return null;
					if (Time.timeScale > 0.0f)
					{
						maxWiatTime -= Time.deltaTime / Time.timeScale;
					}
				}
				#endregion
			}
			GameObject.Destroy(textObj);
			textObj = null;
		}
		Ext.ActionUtility.SafeInvoke(whenEnd);
	}

	/// <summary>
	/// コンボボーナス。
	/// </summary>
	void StartComboBonus()
	{
		// Fires the gun shot first. With a combo count of zero, PrepareAreaStartTurn runs after
		// the shot duration plus two seconds, or at once when no shot was scheduled. Otherwise the
		// combo bonus cut-in applies attack-up effects to player units and then calls it.
		var action_ = new System.Action(() => {
            var gunShotTime_ = GunShot();
            //コンボに応じてカットインステートを制御する。
            if (GamePlayManager.Instance.ComboCount == 0)
            {
                if (gunShotTime_ > 0)
                {
                    Invoke("PrepareAreaStartTurn", gunShotTime_ + 2.0f);
                    return;
                }
                //コンボ０の場合、next.
                PrepareAreaStartTurn();
            }
            else
            {
                //コンボボーナスカットインを表示する。
                this.cutIn.Show(GameCutInController.Type.ComboBonus, delegate ()
                {
                    //カットイン終了時の処理。
                    PrepareAreaStartTurn();
                }, delegate ()
                {
                    //カットイン開始時の処理。
                    System.Collections.Generic.List<UnitController> lunits_ = this.unitRoot.GetPlayerUnits(false, false);
                    for (int i = 0; i < lunits_.Count; ++i)
                    {
                        UnitController unit = lunits_[i];
                        unit.AttachBuffEffect(BuffType.AtkUp);
                    }
                });
            }
        });
        // Outside GVM the combo step is skipped; in GVM an overkill cut-in plays before the combo
        // action.
        if (IsGvm)
        {
            if (GamePlayManager.Instance.GvmModel.HasOverKill)
            {
                cutIn.Show(GameCutInController.Type.OverKill, () =>
                {
                    action_();
                }, null);
            }
            else
            {
                action_();
            }
        }
        else
        {
            PrepareAreaStartTurn();
        }
    }

    /// <summary>
    /// Schedules one shot per combo buff entry at 0.15 second intervals and returns the total
    /// duration. Outside GVM, or when either array is missing, nothing is scheduled and it returns
    /// zero.
    /// </summary>
    float GunShot()
    {
        var waitTime_ = 0.15f;
        int end_col = 0;

        if (IsGvm)
        {
            var damages = GamePlayManager.Instance.GvmModel.gunUp;
            var comboBuffs = GamePlayManager.Instance.GvmModel.comboBuff;
            var isOverKill = GamePlayManager.Instance.GvmModel.HasOverKill;

            if (damages != null && comboBuffs != null)
            {
                var p2leader = this.unitRoot.GetEnemyLeader();

                end_col = comboBuffs.Length;
                // With overkill, each buff entry repeats OVER_KILL_BUFF times. For example, three
                // entries with OVER_KILL_BUFF 2 give six shots using entries 0, 0, 1, 1, 2, 2 and
                // a return of 0.9 seconds.
                if (isOverKill) end_col *= GameUtility.OVER_KILL_BUFF;
                for (int i = 0; i < end_col; i++)
                {
                    int indexForBuff_ = (isOverKill ? i / GameUtility.OVER_KILL_BUFF : i);
                    if (indexForBuff_ >= comboBuffs.Length) indexForBuff_ = comboBuffs.Length - 1;

                    // Shot damage is damages[1] scaled by the buff percent and GunBuff: 1000 with
                    // a buff of 150 and GunBuff 1 gives 1500. Only the last shot is flagged.
                    var value_ = (int)((int)damages[1] * ((int)comboBuffs[indexForBuff_] / 100.0f) * GamePlayManager.Instance.GunBuff);
                    GunEmitter.OnShot((int)damages[0], new Dmg(value_), p2leader, i * waitTime_, i == (end_col - 1));
                }
            }
        }

        return end_col * waitTime_;
    }

    /// <summary>
	/// 敵領域ターン処理。
	/// </summary>
	void PrepareAreaStartTurn()
	{
		// Nothing runs now; the sequence is stored in UnitWaitPlayAction to be started later.
		System.Action next_ = new System.Action(() => {
			DoPowerUpHades(null, () =>
			{
				hadesFirstAttackUnits.Clear();

				// Hades first attack is set up unless continuing a battle whose Hades first attack
				// is still in progress.
				if (IsContinue == false || GamePlayManager.Instance.IsHadesFirstAttacking == false)
				{
					this.SetupHadesFirstAttack(false);
				}
				
				// A continue skips the boost, the first attack setup and the challenge opening
				// text.
				if (IsContinue == false)
				{
					this.UnitRoot.FirstSkillMaxBoost();
					this.SetupFirstAttack(false);

					// The challenge opening text appears once, outside the tutorial, on the first
					// turn of an uncleared challenge floor; DoFirstAttack then runs from the
					// dialog callback instead of below.
					if (GameManager.Instance.IsPlayTutorial == false &&
						IsChallenge &&
						IsFirstTurn &&
						GamePlayManager.Instance.IsFloorCleard == false &&
						GamePlayManager.Instance.IsReadChallengeBegin == false)
					{
						string txt_ = string.Empty;
						var fd_ = GamePlayManager.Instance.FloorModel;
						if (fd_ != null)
						{
							var cd_ = fd_.c_data;
							if (cd_ != null) txt_ = cd_.txtBeg;
						}

						if (string.IsNullOrEmpty(txt_) == false)
						{
							DialogManager.Instance.ShowShihandaiDialog(txt_, GameUtility.DialogPosition.GameLower,
								() =>
								{
									GamePlayManager.Instance.IsReadChallengeBegin = true;
									DoFirstAttack();
								});
							return;
						}
						// With no text, the opening is marked read without a dialog.
						GamePlayManager.Instance.IsReadChallengeBegin = true;
					}
				}

				DoFirstAttack();
			});
		});
		this.UnitWaitPlayAction = next_;
	}

	/// <summary>
	/// 先制攻撃のスキルの載ったユニットをスタックしておく。
	/// </summary>
	void SetupFirstAttack(bool doing)
	{
		// Ability buffs are applied before enemy units are scanned for HasFirstAttack.
		this.SetAbilityBuff();//依存対策

		List<UnitController> lunits_ = this.unitRoot.GetEnemyUnits(false, false);
		for (int i = 0; i < lunits_.Count; ++i)
		{
			UnitController unit_ = lunits_[i];

			// Only enemies that are neither dead nor in the grave and have HasFirstAttack are
			// collected. doing true runs DoFirstAttack immediately; false leaves that to the
			// caller.
			if (unit_.Dead == false && unit_.Grave == false && unit_.HasFirstAttack)
				this.firstAttackUnits.Push(unit_);
		}

		if (doing)
		{
			DoFirstAttack();
		}
	}

	#endregion
}

/*
 * Runs a board skill that lets a limited number of units be repositioned, either by the player
 * dragging them or by a random AI choice, and then restores the darkened field. Callers are
 * expected to call Init, then Setup (which sets the move budget and the skill unit), then
 * SetTargetUnits, then the trace actions that fill the allowed cells, and finally StartSkill;
 * AddRangeField discards every cell while the target list is empty, and the trace actions read
 * skillUnit.Size. Update then steps a state machine through phaseActions: an effect wait that
 * darkens the board, a NoTarget, Select or AI phase, and a Finish fade that ends in Dispose. In
 * the Select phase the touch events drive pickup, a live swap preview and the drop, and FinishMove
 * shifts each relocated unit from the target list to the moved list, spending one move per unit.
 * All phases share the cell lists, the unit info lists and zanMoveNum, so the order of these calls
 * matters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The GameObject stays inactive between skills; StartSkill activates it and Dispose deactivates
/// it, and Update does nothing while actionType is None.
/// </summary>
public class SkillMoveExecController : MonoBehaviour
{
	/// <summary>
	/// WHITE_TIME must stay below EFFECT_TIME: once StartAction switches the phase, EffectAction no
	/// longer runs, so PrepareAction would never darken the board.
	/// </summary>
	private const float WHITE_TIME = 2.5f;						// エフェクトを再生してから白くなるまでの速さ
	private const float EFFECT_TIME = 3f;						// エフェクトを再生してから開始する時間

	/// <summary>
	/// Seconds NoTargetAction waits before EndSkill when no target unit has any destination.
	/// </summary>
	private const float NO_TARGET_WAIT_TIME = 1f;				// 動かせる対象がいなかった場合に表示してから終わるまでの時間

	/// <summary>
	/// Z given to DefaultPosition while a unit is lifted by touch or flown by BitMove in AI mode;
	/// ResetTargetUnit, UpdateTargetUnit and FinishMove put it back to 0.
	/// </summary>
	private const float PICK_UNIT_POS_Z = -200f;				// 持ち上げたユニットをさらに持ち上げる値

	/// <summary>
	/// Grey level written to R, G and B of a field; SetFieldColor treats exactly 1 as the bright
	/// state, and CreateDarkFieldsPosList picks every field whose red is not 1.
	/// </summary>
	private const float DARK_FIELD_COLOR = 0.5f;				// 暗くする時の明るさ

	/// <summary>
	/// Base delay between repeats of the looping phase sound; ReservePlayPlayingSe multiplies it by
	/// Time.timeScale.
	/// </summary>
	private const float PLAYING_SE_INTERVAL = 0.8f;				// パラバラ音を出す間隔

	private const float BGM_FADEOUT_TIME = 1f;					// BGMが小さくなるスピード

	/// <summary>
	/// Length of the Finish fade and also the base of the single-tap window.
	/// </summary>
	private const float FINISH_TIME = 0.3f;						// 動かし終わってから戻るまでの時間

	/// <summary>
	/// Scaled by timeScale because both uses run on scaled time (Time.time and WaitForSeconds): at
	/// timeScale 2 this is 0.6 game seconds, which is still 0.3 real seconds.
	/// </summary>
	public float SingleTapTime{ get{ return FINISH_TIME * Time.timeScale; }}

	/// <summary>
	/// EndSkill sets Finish, not None, so IsEnd stays false through the fade and turns true only
	/// after Dispose or before the first StartSkill.
	/// </summary>
	public bool IsEnd{ get{ return (actionType == ((int)ActionType.None)); }}

	/// <summary>
	/// Board and unit roots set once by Init; nearly every method dereferences them, so Init must
	/// precede every other call.
	/// </summary>
	FieldRootController fieldRoot = null;
	UnitRootController unitRoot = null;
	/// <summary>
	/// Set by Setup and cleared by Dispose; StartSkill refuses to run when either is null, and the
	/// trace actions read skillUnit.Size.
	/// </summary>
	SkillMasterModel skillModel = null;
	UnitController skillUnit = null;

	private static string TAG = "SkillMoveExecController";

	/// <summary>
	/// Indexed by actionType, so the array order built in StartSkill must match the ActionType
	/// values Effect=0 through Finish=4.
	/// </summary>
	private Action[] phaseActions = null;

	/// <summary>
	/// Reset to 0 on every phase change; EffectAction, NoTargetAction and FinishAction each
	/// accumulate Time.deltaTime into it.
	/// </summary>
	private float actionTime = 0.0f;											// 各フェーズで使用するタイマー時間

	// 動かすことのできるユニットのデータ
	private class SkillMoveUnitInfo
	{
		/// <summary>
		/// Pairs a unit with the cell it held when the info was created; IsMoved compares against
		/// that cell, so a unit moved away and back counts as unmoved. Instances are pooled through
		/// unitInfoStack.
		/// </summary>
		public UnitController unit;												// 参照
		public int orgCol;														// 元の位置X
		public int orgRow;														// 元の位置Y
		public tk2dSprite replaceIcon = null;									// 入れ替え可能を示すアイコン
		public tk2dSlicedSprite moveableIcon = null;							// 移動可能を示すアイコン
		public static readonly Color REPLACE_ICON_COLOR_BEFORE = new Color(0.0f, 0.89411765f, 1.0f);	// ドラッグ前の色（青）
		public static readonly Color REPLACE_ICON_COLOR_AFTER = new Color(0.9411765f, 0.89411765f, 0.15686275f);		// ドラッグ後の色（黄色）
		public SkillMoveUnitInfo(UnitController _unit)
		{
			unit = _unit;
			orgCol = unit.Col;
			orgRow = unit.Row;
		}
		/// <summary>
		/// Reuse path from CreateUnitInfo; the icon references are cleared here because Reset
		/// destroys the icon objects but leaves the fields set.
		/// </summary>
		public void Setup(UnitController _unit)
		{
			unit = _unit;
			orgCol = unit.Col;
			orgRow = unit.Row;
			replaceIcon = null;
			moveableIcon = null;
		}
		/// <summary>
		/// Returns both icons to GameFactory with the same SpriteEffectType each was created with
		/// and invalidates the recorded cell.
		/// </summary>
		public void Reset()
		{
			unit = null;
			orgCol = -1;
			orgRow = -1;
			if(replaceIcon != null) GameFactory.Instance.DestroySpriteEffect(replaceIcon.gameObject, SpriteEffectType.GameSprite);
			if(moveableIcon != null) GameFactory.Instance.DestroySpriteEffect(moveableIcon.gameObject, SpriteEffectType.MoveableIcon);
		}
		/// <summary>
		/// Reads the unit's live Col/Row, which unitRoot.ChangeUnits and ReplaceUnit update, so it
		/// reflects the map rather than the drawn position.
		/// </summary>
		public bool IsMoved()
		{
			return (orgCol != unit.Col || orgRow != unit.Row);
		}
		/// <summary>
		/// Creates the icon lazily under the unit's SpriteRoot, then shows and recolors it; callers
		/// switch between the before and after colors on the same instance.
		/// </summary>
		public void ShowReplaceIcon(Color color)
		{
			if(replaceIcon == null)
			{
				GameObject iconObject = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.GameSprite);
				if(iconObject != null)
				{
					replaceIcon = iconObject.GetComponent<tk2dSprite>();
					if(replaceIcon != null)
					{
						iconObject.name = "replaceIcon";
						iconObject.transform.SetParent(unit.SpriteRoot.transform);
						iconObject.transform.localPosition = new Vector3(0.0f, 0.0f, UnitController.layer1);
						replaceIcon.SetSprite("replace01");
						replaceIcon.transform.localScale = Vector3.one;
					}
					else
					{
						// Without the expected component the object is returned to the factory and
						// replaceIcon stays null, so the next call tries to create it again.
						GameFactory.Instance.DestroySpriteEffect(iconObject, SpriteEffectType.GameSprite);
					}
				}
			}
			if(replaceIcon != null)
			{
				replaceIcon.gameObject.SetActive(true);
				replaceIcon.color = color;
			}
		}
		public void HideReplaceIcon()
		{
			if(replaceIcon != null)
			{
				replaceIcon.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Used on touch-down to decide which other targets stay bright as swap partners.
		/// </summary>
		public bool IsReplaceIconShowing()
		{
			return (replaceIcon != null && replaceIcon.gameObject.activeSelf);
		}
		/// <summary>
		/// Same lazy pattern as ShowReplaceIcon, placed at local z 1 under the sprite root and with
		/// no color change.
		/// </summary>
		public void ShowMoveableIcon()
		{
			if(moveableIcon == null)
			{
				GameObject iconObject = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.MoveableIcon);
				if(iconObject != null)
				{
					moveableIcon = iconObject.GetComponent<tk2dSlicedSprite>();
					if(moveableIcon != null)
					{
						iconObject.transform.SetParent(unit.SpriteRoot.transform);
						iconObject.transform.localPosition = new Vector3(0.0f, 0.0f, 1f);
						iconObject.transform.localScale = Vector3.one;
					}
					else
					{
						GameFactory.Instance.DestroySpriteEffect(iconObject, SpriteEffectType.MoveableIcon);
					}
				}
			}
			if(moveableIcon != null)
			{
				moveableIcon.gameObject.SetActive(true);
			}
		}
		public void HideMoveableIcon()
		{
			if(moveableIcon != null)
			{
				moveableIcon.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shrinks as the skill runs: RemoveMovedUnit moves every relocated entry out of this list and
	/// into baseMovedUnitsInfo.
	/// </summary>
	private List<SkillMoveUnitInfo> baseTargetUnitsInfo = new List<SkillMoveUnitInfo>(4);		// 動かすことのできるユニットのリスト
	/// <summary>
	/// Filled in both modes: by AIRangomMoveOneUnit for the AI and by FinishMove for the player;
	/// FinishAction flags stomp checks on every unit in it.
	/// </summary>
	private List<SkillMoveUnitInfo> baseMovedUnitsInfo = new List<SkillMoveUnitInfo>(4);		// 既に移動済みのユニットのリスト（AI用）
	/// <summary>
	/// Filled by the trace actions with the cells units may move to; relocated units' cells are
	/// removed from it, and EndSkill overwrites it with every dark cell so FinishAction can fade
	/// exactly those.
	/// </summary>
	private List<GameUtility.Number2> baseRangeFieldsPos = new List<GameUtility.Number2>(25);	// 最初に計算した暗くするフィールドのリスト
	/// <summary>
	/// Destinations for the unit currently being handled, rebuilt on each pickup or AI pick and
	/// cleared by FinishMove.
	/// </summary>
	private List<GameUtility.Number2> baseMoveableFields = new List<GameUtility.Number2>(25);	// 移動できるフィールドのリスト（移動に使うだけ）

	/// <summary>
	/// Holds indexes into the unit info list, not unit ids.
	/// </summary>
	private List<int> aiUnitList = new List<int>(4);											// AIで動かすユニットを保持する

	[SerializeField]
	private GameObject zanMovePfb = null;			// 残り移動回数のプレハブ
	/// <summary>
	/// Found in the counter prefab's children; Show and Hide toggle its parent object rather than
	/// the text mesh itself.
	/// </summary>
	private tk2dTextMesh zanMoveTextMesh = null;	// 残り移動回数の数字部分

	[SerializeField]
	private GameObject zanMoveMaskPfb = null;		// 残り移動回数の背景マスクのプレハブ
	private tk2dSlicedSprite zanMoveMask = null;	// 残り移動回数の背景マスク

	/// <summary>
	/// Set from skillModel.prm1 and spent one per relocated unit in RemoveMovedUnit, clamped at 0;
	/// a swap moves two units and so costs 2, which is why CanReplace needs at least 2.
	/// </summary>
	private int zanMoveNum = 0;						// 残り移動回数（処理上の数）

	/// <summary>
	/// Recomputed by UpdateTargetUnit; StartAction and FinishMove end the skill when it is false.
	/// </summary>
	private bool hasMoveableUnit = false;			// 動かせるユニットが一人でもいる

	/// <summary>
	/// Ensures EffectAction calls PrepareAction only once.
	/// </summary>
	private bool isStopAnimation = false;			// 画面を暗くしても大丈夫なタイミングかどうか

	/// <summary>
	/// True when the skill unit is an enemy or auto play is running; it selects the AI or touch
	/// path in every phase.
	/// </summary>
	private bool isAI = true;						// AIによる移動かどうか

	/// <summary>
	/// Must run before Setup and StartSkill because every later step reads these roots.
	/// </summary>
	public void Init(FieldRootController _fieldRoot, UnitRootController _unitRoot)
	{
		fieldRoot = _fieldRoot;
		unitRoot = _unitRoot;
	}

	/// <summary>
	/// -1 means nothing is lifted; the touch move, end and pause handlers check it before indexing
	/// baseTargetUnitsInfo.
	/// </summary>
	private int pickUnitIndex = -1;							// ユニットリストから持ち上げているユニットのインデックス
	/// <summary>
	/// Cell where the current pickup started; CancelMove returns the picked unit here.
	/// </summary>
	private GameUtility.Number2 cIndex = GameUtility.Number2.Empty;
	/// <summary>
	/// Cell under the finger at the previous move event, so the swap preview only reruns when the
	/// finger enters a new cell.
	/// </summary>
	private GameUtility.Number2 bIndex = GameUtility.Number2.Empty;
	/// <summary>
	/// Cell where the picked unit currently sits on the map during the drag preview.
	/// </summary>
	private GameUtility.Number2 lastIndex = GameUtility.Number2.Empty;
	/// <summary>
	/// Cell a displaced target unit was shown at during the preview, or Empty when no unit is
	/// displaced.
	/// </summary>
	private GameUtility.Number2 rIndex = GameUtility.Number2.Empty;

	/// <summary>
	/// Time.time of the last pickup; a release at the start cell within SingleTapTime of it arms
	/// the single tap.
	/// </summary>
	private float touchDownTime = 0.0f;						// 乱暴ですがドラッグしているかどうか

	/// <summary>
	/// Armed by a quick tap-release on the start cell; a second release there while it is still set
	/// counts as a double tap, which ends the skill. SingleTapEvent clears it after the window.
	/// </summary>
	private bool isSingleTapReady = false;

	/// <summary>
	/// Number of BitMove animations still running; AIAction ends the skill when it reaches 0.
	/// </summary>
	private int aiMoveCount = 0;							// 移動させるユニットの数

	/// <summary>
	/// Values double as indexes into phaseActions; None is -1 so Update can test for it before
	/// indexing.
	/// </summary>
	enum ActionType
	{
		Effect,		// スキル発動エフェクトを再生
		NoTarget,	// 動かせるユニットがいない
		Select,		// 操作可能（プレイヤー）
		AI,			// 操作（カーソルを動かすSE付き）
		Finish,		// 全フィールドの色などを戻す処理
		Num,
		None = -1,
	}
		
	/// <summary>
	/// Stored as int so it can index phaseActions directly.
	/// </summary>
	private int actionType = (int)ActionType.None;

	/// <summary>
	/// phaseActions is built by StartSkill, the only place that moves actionType off None.
	/// </summary>
	private void Update()
	{
		if(IsEnd)
		{
			return;
		}
		phaseActions[actionType]();
	}

	// エフェクトが始まってから色を変更するまでの間
	private void EffectAction()
	{
		// With the defaults, the frame that crosses 2.5 s darkens the board and the first frame at
		// 3 s or later starts the next phase; if one long frame jumps from 2.4 to 3.1, both run in
		// that frame, PrepareAction first.
		actionTime += Time.deltaTime;
		if(!isStopAnimation)
		{
			if(actionTime >= WHITE_TIME)
			{
				isStopAnimation = true;
				PrepareAction();
			}
		}
		if(actionTime >= EFFECT_TIME)
		{
			StartAction();
		}
	}

	// ターゲットが現れて移動しようとしていること

	private void PrepareAction()
	{
		// Everything is darkened first so the following step can brighten just the relevant cells.
		// In AI mode the map already holds the AI's destinations, so those destination cells are
		// lit; in player mode each target with a destination gets a lit cell and an icon.
		SetAllFieldsColor(DARK_FIELD_COLOR);		// フィールドを暗くし
		if(isAI)
		{
			AIPrepareMoveUnit(baseMovedUnitsInfo);	// AIによるユニットの移動予定を表示のみ行う
		}
		else
		{
			UpdateTargetUnit(baseTargetUnitsInfo, baseRangeFieldsPos, (!isAI));	// プレイヤーによって動かすことのできるユニットの情報を表示する
		}
		// Runs after the targets were set to play so that, since PauseAnimation skips units in the
		// active list, only the other units freeze.
		PauseAnimation();							// 全体のアニメーションを止める
		SoundManager.Instance.PauseMusic(BGM_FADEOUT_TIME);	// BGMも少し小さくする
		ShowZanMove();								// 残り移動回数表示
	}

	// 操作が可能になってから
	private void StartAction()
	{
		// actionType must be assigned before PlayPlayingSe, which only plays and reschedules
		// itself in the NoTarget, Select or AI phase.
		if(hasMoveableUnit == false)					// 動かせるユニットがいない場合
		{
			actionType = (int)ActionType.NoTarget;		// (forcfully transition next action)
		}
		else if(isAI)
		{
			actionType = (int)ActionType.AI;
			AIStartMoveUnit(baseMovedUnitsInfo);		// AIによる移動を開始
		}
		else
		{
			actionType = (int)ActionType.Select;
		}
		actionTime = 0.0f;
		// Only the player Select phase flags the field as selecting; EndSkill clears the flag
		// again.
		fieldRoot.IsSkillMoveSelecting = (actionType == (int)ActionType.Select);
		
		PlayPlayingSe();	// 配置場面を示すSEを再生
	}

	// 動かせるユニットがいなかったことを示すアニメーションをさせるとき（今は待つだけ）
	private void NoTargetAction()
	{
		// After NO_TARGET_WAIT_TIME seconds this phase goes straight to EndSkill and the Finish
		// fade.
		actionTime += Time.deltaTime;
		if(actionTime >= NO_TARGET_WAIT_TIME)
		{
			EndSkill();
		}
	}

	// タッチ操作で動かすタイマー
	private void SelectAction()
	{
		// （イベントハンドラで行っているのでここに書かれない）
	}

	// AIによる動かすタイマー
	private void AIAction()
	{
		// （移動完了のデリゲートで移動カウンターを減らし、カウンターが０になったら終わるようにしている）
		if(aiMoveCount <= 0)
		{
			// With no moved units aiMoveCount is already 0, so the skill ends on the first AI
			// frame.
			EndSkill();
		}
	}

	// 動かして終わってから
	private void FinishAction()
	{
		// Fade example: at actionTime 0.15, ratio 0.5 gives a grey of 0.75 on every cell that
		// EndSkill recorded as dark.
		actionTime += Time.deltaTime;
		float colorTimeRadio = actionTime / FINISH_TIME;
		if(colorTimeRadio < 1.0f)
		{
			float transparent = Mathf.Lerp(DARK_FIELD_COLOR, 1f, colorTimeRadio);
			for(int i = 0; i < baseRangeFieldsPos.Count; i++)
			{
				GameUtility.Number2 pos = baseRangeFieldsPos[i];
				SetFieldColor(pos.col, pos.row, transparent);
			}
		}
		else
		{
			// Once the fade completes, moved units are flagged, animations resume and the fields
			// go fully bright; Dispose then sets actionType to None, so this branch runs once.
			SetStompChkFlg(baseMovedUnitsInfo);		// 移動したユニットの踏みつけ判定フラグを立てる
			fieldRoot.UpdateLavaDamageUid();		// 溶岩の影響を受けているかどうかの判定を行う

			PlayAnimation();				// 全体のアニメーションを動かし
			GameMainController gameMain = (fieldRoot.GameMain as GameMainController);
			if(gameMain != null)
			{
				gameMain.ResetStackPos();	// 移動終了後に魔法陣の位置調整を行う
			}
			ResetTargetUnit(baseTargetUnitsInfo);
			ResetTargetUnit(baseMovedUnitsInfo);
			SetAllFieldsColor(1f);			// 全体を明るくしてから
			SoundManager.Instance.PlayMusic(0);	// BGMも通常通りに戻す
			Dispose();						// 消す
		}
	}

	#region AI

	/// <summary>
	/// 指定のユニットワークからランダムに一人選択して移動させてみる。
	/// 指定ユニットワークから選択/移動できなかった場合は falseを返す。
	/// </summary>
	private bool AIRangomMoveOneUnit(List<SkillMoveUnitInfo> unitsInfo, List<SkillMoveUnitInfo> movedUnitsInfo, List<GameUtility.Number2> rangeFieldsPos, List<GameUtility.Number2> moveableFields) {
		// 移動可能な空きのあるユニットを抽出
		aiUnitList.Clear();
		// A candidate must still be at its starting cell and have at least one destination under
		// the same checks as the player path.
		for(int i = 0; i < unitsInfo.Count; i++){
			SkillMoveUnitInfo candidateInfo = unitsInfo[i];
			// 移動していないかつ移動可能な空きのあるユニットをピックアップ
			if(candidateInfo.IsMoved() == false && HasMoveableField(unitsInfo, rangeFieldsPos, i, candidateInfo.unit)) {
				aiUnitList.Add(i);
			}
		}
		if(aiUnitList.Count == 0) return false;	// 移動可能なユニットがいない場合は終了

		// ユニットを一人選択
		int r = Mathfx.Range(Mathfx.Rkey.Skill, 0, aiUnitList.Count);

		int randomUnitIndex = aiUnitList[r];

		SkillMoveUnitInfo unitInfo = unitsInfo[randomUnitIndex];

		// SetMoveableField uses the same filter as HasMoveableField, so this list is normally
		// non-empty after the candidate test; the empty check covers the mismatch case.
		SetMoveableField(unitsInfo, rangeFieldsPos, moveableFields, randomUnitIndex, unitInfo.unit);
		if(moveableFields.Count == 0) {
			return false;
		}

		// ユニットを動かせるフィールドの中から一つランダムで移動させる
		r = Mathfx.Range(Mathfx.Rkey.Skill, 0, moveableFields.Count);

		GameUtility.Number2 moveableField = moveableFields[r];

		// Changes the map immediately during StartSkill; the visible movement happens later in
		// AIStartMoveUnit.
		unitRoot.ChangeUnits(unitInfo.unit.Col, unitInfo.unit.Row, moveableField.col, moveableField.row, false);

		// 移動済みの空きのないユニットは残りの移動をランダムで動かすリストから削除
		RemoveMovedUnit(unitsInfo, movedUnitsInfo, rangeFieldsPos, false);
		return true;
	}

	// ユニットワークを移動時回数分以下になるまでランダムで抽選して移動させる
	private void AIRandomMoveUnit(List<SkillMoveUnitInfo> unitsInfo, List<SkillMoveUnitInfo> movedUnitsInfo, List<GameUtility.Number2> rangeFieldsPos, List<GameUtility.Number2> moveableFields) {
		// Capped at 20 picks. Example: with zanMoveNum 3 and five candidates, each single-unit
		// move lowers zanMoveNum, and the loop stops after the third pick when it reaches 0.
		for(int loopled=0; loopled < 20; loopled++){
			if(AIRangomMoveOneUnit(unitsInfo, movedUnitsInfo, rangeFieldsPos, moveableFields)) {
				if(zanMoveNum <= 0) {
					break;	// 移動可能回数が無くなったら終了
				}
			} else {
				break;
			}
		}
	}

	// AIによって動かすユニットを１回の操作あたりzanMoveNumだけ抽選
	private void AISelectMoveUnit(List<SkillMoveUnitInfo> unitsInfo, List<SkillMoveUnitInfo> movedUnitsInfo, List<GameUtility.Number2> rangeFieldsPos, List<GameUtility.Number2> moveableFields)
	{
		// 回数がなくなるか、移動可能なユニットがいなくなるまでランダムで動かす
		AIRandomMoveUnit(unitsInfo, movedUnitsInfo, rangeFieldsPos, moveableFields);

		// デフォルト位置を戻す
		for(int i = 0; i < movedUnitsInfo.Count; i++)
		{
			// The map already holds the new cells, so each moved unit is drawn back at its
			// original cell until AIStartMoveUnit animates it across.
			SkillMoveUnitInfo unitInfo = movedUnitsInfo[i];
			UnitController unit = unitInfo.unit;
			Vector2 pos = fieldRoot.FiledDefaultPos[unitInfo.orgCol, unitInfo.orgRow];		// (orgCol, orgRow)はスキル発動前の位置
			unit.DefaultPosition = new Vector3(pos.x, pos.y, 0f);
		}
	}

	// まず移動する前のエフェクトを付ける
	private void AIPrepareMoveUnit(List<SkillMoveUnitInfo> movedUnitsInfo)
	{
		// unit.Col/Row are the destinations chosen earlier, so these lit cells preview where the
		// units will land; large units light the 2x2 block from their cell.
		for(int i = 0; i < movedUnitsInfo.Count; i++)
		{
			SkillMoveUnitInfo unitInfo = movedUnitsInfo[i];
			UnitController unit = unitInfo.unit;
			SetFieldColor(unit.Col, unit.Row, 1f);
			if(UnityUtility.isLarge(unit.Size))
			{
				SetFieldColor(unit.Col + 1, unit.Row, 1f);
				SetFieldColor(unit.Col, unit.Row + 1, 1f);
				SetFieldColor(unit.Col + 1, unit.Row + 1, 1f);
			}
		}
	}

	// ドラッグして移動しているように、ユニットを移動させる
	private void AIStartMoveUnit(List<SkillMoveUnitInfo> movedUnitsInfo)
	{
		// Every moved unit gets one BitMove; the counter rises before each call and the completion
		// callback lowers it, and AIAction waits for 0.
		aiMoveCount = 0;
		for(int i = 0; i < movedUnitsInfo.Count; i++)
		{
			SkillMoveUnitInfo unitInfo = movedUnitsInfo[i];
			UnitController unit = unitInfo.unit;

			// Both ends use the lifted Z so the flight is drawn above the board; the unit's final
			// z comes from ResetTargetUnit at the end of the fade.
			Vector2 orgPos = fieldRoot.FiledDefaultPos[unitInfo.orgCol, unitInfo.orgRow];		// スキル発動前の位置(さらに持ち上げたときの位置)
			Vector3 from = new Vector3(orgPos.x, orgPos.y, PICK_UNIT_POS_Z);

			Vector2 nowPos = fieldRoot.FiledDefaultPos[unit.Col, unit.Row];						// 今の位置
			Vector3 to = new Vector3(nowPos.x, nowPos.y, PICK_UNIT_POS_Z);

			aiMoveCount++;			// ユニット移動開始したので移動カウンターを増やす

			// ユニットの移動を開始する
			unit.BitMove(from, to, (_unit)=>
			{
				aiMoveCount--;		// ユニット移動終わったので移動カウンターを減らす
			});
		}
	}

	// 指定ユニットに、動かすことのできるフィールドがあるかどうか
	private bool HasMoveableField(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, int unitIndex, UnitController unit)
	{
		// Stops at the first allowed cell; the unit's own cell is never counted, so a unit whose
		// only range cell is where it stands has no destination.
		for(int i = 0; i < rangeFieldsPos.Count; i++)
		{
			GameUtility.Number2 pos = rangeFieldsPos[i];
			if(pos.col != unit.Col || pos.row != unit.Row)					// 今いる場所は通らない
			{
				if(CanMoveUnit(unitsInfo, rangeFieldsPos, unitIndex, unit, pos.col, pos.row) && !IsDontMove(unit, pos.col, pos.row))
				{
					return true;
				}
			}
		}
		return false;
	}

	// 指定ユニットの動かせるフィールドのリストを更新する
	private void SetMoveableField(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, List<GameUtility.Number2> moveableFields, int unitIndex, UnitController unit)
	{
		// Same test as HasMoveableField but collecting every match; a unit without a move range
		// accepts any cell that passes CanMoveUnit.
		moveableFields.Clear();
		for(int i = 0; i < rangeFieldsPos.Count; i++)
		{
			GameUtility.Number2 pos = rangeFieldsPos[i];
			if(pos.col != unit.Col || pos.row != unit.Row)					// 今いる場所は通らない
			{
				if(CanMoveUnit(unitsInfo, rangeFieldsPos, unitIndex, unit, pos.col, pos.row))
				{
					if(unit.HasMvRge == false || fieldRoot.MoveRange.CanMove(unit, pos.col, pos.row, true, null))
					{
						moveableFields.Add(pos);
					}
				}
			}
		}
	}

	#endregion

	// 動かせるユニットのデフォルト位置と、色を更新する
	private void UpdateTargetUnit(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, bool updatePos)
	{
		// With updatePos false only hasMoveableUnit is computed, as StartSkill does before any
		// drawing; with true each target is also drawn at z 0, animated and given an icon and a
		// bright cell when it has a destination, or paused and left dark otherwise.
		hasMoveableUnit = false;
		for(int i = 0; i < unitsInfo.Count; i++)
		{
			SkillMoveUnitInfo unitInfo = unitsInfo[i];
			UnitController unit = unitInfo.unit;
			unitInfo.HideReplaceIcon();										// 入れ替え可能アイコンは消す

			bool hasMoveable = HasMoveableField(unitsInfo, rangeFieldsPos, i, unit);
			if(updatePos)
			{
				Vector3 pos = unit.DefaultPosition;
				unit.DefaultPosition = new Vector3(pos.x, pos.y, 0f);		// デフォルトのＺ位置に戻す
				if(hasMoveable)
				{
					unit.PlayAnimation();
					unitInfo.ShowMoveableIcon();
				}
				else
				{
					unit.PauseAnimation();
					unitInfo.HideMoveableIcon();
				}
				// Only the unit's own cell is recolored, not the extra cells of a large unit.
				float color = (hasMoveable) ? 1f : DARK_FIELD_COLOR;			// フィールドの色も移動できるかできないかで変える
				SetFieldColor(unit.Col, unit.Row, color);
			}
			if(hasMoveable)
			{
				hasMoveableUnit = true;
			}
		}
	}

	// 動かせるユニットのデフォルト位置と、色を初期の色に戻す（ドラッグしない限り使わない）
	private void ResetTargetUnit(List<SkillMoveUnitInfo> list)
	{
		// Called during Finish on both lists before SetAllFieldsColor(1) lights everything.
		for(int i = 0; i < list.Count; i++)
		{
			SkillMoveUnitInfo unitInfo = list[i];
			UnitController unit = unitInfo.unit;
			Vector3 pos = unit.DefaultPosition;
			unit.DefaultPosition = new Vector3(pos.x, pos.y, 0f);		// デフォルトのＺ位置に戻す
			SetFieldColor(unit.Col, unit.Row, 1f);
		}
	}

	// メッシュを色を変えて明るさを変える
	private void SetFieldColor(int col, int row, float color)
	{
		// Either controller may be null for a cell and is then skipped; the skill field blinks
		// only at exactly 1, so any dimmer value stops the blink.
		FieldController field = fieldRoot.GetFieldController(col, row);
		if(field != null)
		{
			Color c = new Color(color, color, color, 1f);
			field.SetColor(c);
		}
		FieldSkillController fieldSkill = fieldRoot.GetFieldSkillController(col, row);
		if(fieldSkill != null)
		{
			fieldSkill.SetShowBlink(color == 1f);
		}
	}

	// 全てのマスを暗くして使う
	private void SetAllFieldsColor(float color)
	{
		// Visits every cell in the F_COL by F_ROW grid, col being the first index throughout this
		// class.
		for(int col = 0; col < GamePlayManager.F_COL; col++)
		{
			for(int row = 0; row < GamePlayManager.F_ROW; row++)
			{
				SetFieldColor(col, row, color);
			}
		}
	}

	// 暗くするフィールドの位置を計算して保存しておく
	private void CreateDarkFieldsPosList()
	{
		// Run by EndSkill while the board is still dimmed, so the list captures exactly the cells
		// the Finish fade must brighten.
		baseRangeFieldsPos.Clear();

		for(int col = 0; col < GamePlayManager.F_COL; col++)
		{
			for(int row = 0; row < GamePlayManager.F_ROW; row++)
			{
				FieldController field = fieldRoot.GetFieldController(col, row);
				if(field != null)
				{
					// Only the red channel is compared, which works because SetFieldColor writes
					// the same value to R, G and B.
					if(field.GetColor().r != 1f)
					{
						baseRangeFieldsPos.Add(new GameUtility.Number2(col, row));
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches only a unit's own Col/Row, so a touch on the extra cells of a large unit does not
	/// find it; returns -1 when no target stands there.
	/// </summary>
	private int GetTargetUnitIndex(List<SkillMoveUnitInfo> unitsInfo, int col, int row)
	{
		for(int i = 0; i < unitsInfo.Count; i++)
		{
			UnitController unit = unitsInfo[i].unit;
			if(unit.Col == col && unit.Row == row)
			{
				return i;
			}
		}
		return -1;
	}

	// ユニットの座標をＺ軸も動かしつつ、移動先を示す表示も行う
	private void UpdatePickUnit(UnitController pickUnit, Vector3 pos, AbilityRangeHelper abilityRange)
	{
		// Moves the lifted unit to the finger at lifted Z and refreshes the placement guide for
		// its side.
		Vector3 bitPos = new Vector3(pos.x, pos.y, PICK_UNIT_POS_Z);
		pickUnit.DefaultPosition = bitPos;
		abilityRange.ShowFieldGuide(pickUnit.Stand, pickUnit.Uid);
	}

	// 移動可能なフィールドかどうか
	private bool IsMoveableField(List<GameUtility.Number2> moveableFields, int col, int row)
	{
		// Linear search; the lists hold at most a board's worth of cells.
		for(int i = 0; i < moveableFields.Count; i++)
		{
			GameUtility.Number2 pos = moveableFields[i];
			if(pos.col == col && pos.row == row)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Hides the icons without destroying them, so a later Show reuses the same objects.
	/// </summary>
	private void HideMoveableIcons(List<SkillMoveUnitInfo> unitsInfo)
	{
		for(int i = 0; i < unitsInfo.Count; i++)
		{
			unitsInfo[i].HideMoveableIcon();
		}
	}

	// 指定座標がマップの外か
	private bool IsOutOfRange(int col, int row)
	{
		// True for any cell outside 0..F_COL-1 by 0..F_ROW-1.
		return (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW);
	}

	// 指定座標に、指定のユニットで無いユニットがいるか
	private bool HasAnyOtherUnit(int uid, int col, int row)
	{
		// A cell holding the same unit counts as free, which lets a large unit overlap its own
		// current cells.
		UnitController unit = unitRoot.GetUnitController(col, row);
		return (unit != null && unit.Uid != uid);
	}

	// 指定のユニットがいる座標にいけないフィールドかどうか
	private bool IsDontMove(UnitController unit, int col, int row)
	{
		// Units without a move range are never blocked here; others are blocked where
		// MoveRange.CanMove says no.
		return unit.HasMvRge && fieldRoot.MoveRange.CanMove(unit, col, row, true, null) == false;
	}

	/// <summary>
	/// True when the destination is empty or holds the unit itself. A non-target occupant blocks; a
	/// target occupant is swapped into the moving unit's current cell, so that cell must suit it.
	/// </summary>
	private bool CanReplace(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, int unitIndex, UnitController unit, int col, int row)
	{
		UnitController replaceUnit = unitRoot.GetUnitController(col, row);
		if(replaceUnit != null && replaceUnit.Uid != unit.Uid)	// 移動先に別のユニットがいる
		{
			int orgUnitIndex = GetTargetUnitIndex(unitsInfo, col, row);
			// Units outside the target list can never be displaced.
			if(orgUnitIndex < 0)	// 操作対象外のユニットと入れ替えようとしてる
			{
				return false;		// 入れ替えできない
			}
			else if(orgUnitIndex >= 0 && orgUnitIndex != unitIndex)		// 操作対象のユニットが入れ替え対象
			{
				// A swap relocates two units and RemoveMovedUnit charges each, so one remaining
				// move is not enough.
				if(zanMoveNum < 2)	// ２回以上無いと入れ替え不可
				{
					return false;
				}
				// 元いた場所に行くことのできないユニットかどうか
				if(unitRoot.CanMoveUnit(replaceUnit, unit.Col, unit.Row, false) == false)
				{
					return false;
				}
				// 元いた場所に行くことのできないフィールドかどうか
				if(IsDontMove(replaceUnit, unit.Col, unit.Row))
				{
					return false;
				}
				// 大きいユニットは元いた場所では重なって入れ替えはNG
				if(IsOverlap(unit.Size, col, row, replaceUnit.Size, unit.Col, unit.Row))
				{
					return false;
				}
				// 入れ替えによって大きいユニットが枠外になってはいけない
				if(UnityUtility.isLarge(replaceUnit.Size) && UnityUtility.isNormal(unit.Size))
				{
					// A large unit swapped into a normal unit's cell needs the right, lower and
					// diagonal neighbours of that cell to be inside the board and free of other
					// units.
					if(IsOutOfRange(unit.Col + 1, unit.Row) || HasAnyOtherUnit(replaceUnit.Uid, unit.Col + 1, unit.Row) ||
					   IsOutOfRange(unit.Col, unit.Row + 1) || HasAnyOtherUnit(replaceUnit.Uid, unit.Col, unit.Row + 1) ||
					   HasAnyOtherUnit(replaceUnit.Uid, unit.Col + 1, unit.Row + 1))
					{
						return false;
					}
				}
//					（多分使わなくてもＯＫだけど、使う意味を考えると、これ入れたほうがＯＫだし、念のため）
				bool canReplace = false;
				// The displaced unit's new cell must itself be one of the skill's range cells.
				for(int i = 0; i < rangeFieldsPos.Count; i++)
				{
					GameUtility.Number2 pos = rangeFieldsPos[i];
					if(pos.col == unit.Col && pos.row == unit.Row)	// 入れ替えて移動する場所が操作可能なユニットが通ることを許可しているフィールドでないといけない
					{
						canReplace = true;
						break;
					}
				}
				if(canReplace == false)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// unitRoot.CanMoveUnit runs first; for any size the swap rules of CanReplace then apply, and
	/// large units also need the cells at col+1 and row+1 inside the board and free of other units.
	/// </summary>
	private bool CanMoveUnit(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, int unitIndex, UnitController unit, int col, int row)
	{
		if(unitRoot.CanMoveUnit(unit, col, row, false) == false)		// 大きいユニットの時の判定もユニットルート側でしてくれる
		{
			return false;
		}
		if(UnityUtility.isNormal(unit.Size))
		{
			if(CanReplace(unitsInfo, rangeFieldsPos, unitIndex, unit, col, row) == false)
			{
				return false;
			}
		}
		else if(UnityUtility.isLarge(unit.Size))
		{
			if(CanReplace(unitsInfo, rangeFieldsPos, unitIndex, unit, col, row) == false ||
			   IsOutOfRange(col + 1, row) || HasAnyOtherUnit(unit.Uid, col + 1, row) ||
			   IsOutOfRange(col, row + 1) || HasAnyOtherUnit(unit.Uid, col, row + 1) ||
			   HasAnyOtherUnit(unit.Uid, col + 1, row + 1))
			{
				return false;
			}
		}
		return true;
	}

	// ２体のユニットが重なっているかどうか
	private bool IsOverlap(GameUtility.Size size1, int col1, int row1, GameUtility.Size size2, int col2, int row2)
	{
		// Units of these sizes cover either one cell or a 2x2 block starting at Col/Row. Example:
		// a large unit at (2,2) covers up to (3,3), so a normal unit at (3,3) matches the
		// col2+1,row2+1 case below and overlaps.
		if(col1 == col2 && row1 == row2)
		{
			return true;
		}
		if(UnityUtility.isNormal(size1) && UnityUtility.isNormal(size2))
		{
			return false;	// 重なっていない
		}

		// A normal unit overlaps a large one only on the three cells the block adds beyond its
		// anchor.
		if(UnityUtility.isNormal(size1) && UnityUtility.isLarge(size2))
		{
			// この書き方だと判りづらいけど、１体目の座標を起点に隣接の座標が全て同じでないか
			if  (col1 == col2 && row1 == row2 + 1 ||
				(col1 == col2 + 1 && row1 == row2 + 1) ||
				(col1 == col2 + 1 && row1 == row2))
			{
				return true;
			}
		}
		else if(UnityUtility.isNormal(size2) && UnityUtility.isLarge(size1))
		{
			// この書き方だと判りづらいけど、２体目の座標を起点に隣接の座標が全て同じでないか
			if  (col2 == col1 && row2 == row1 + 1 ||
				(col2 == col1 + 1 && row2 == row1 + 1) ||
				(col2 == col1 + 1 && row2 == row1))
			{
				return true;
			}
		}
		else if(UnityUtility.isLarge(size1) && UnityUtility.isLarge(size2))
		{
			// Two 2x2 blocks overlap when their anchors differ by at most one in both directions.
			if(col1 == col2 - 1 && row1 == row2 - 1 ||
			   col1 == col2 && row1 == row2 - 1 ||
			   col1 == col2 + 1 && row1 == row2 - 1 ||
			   col1 == col2 - 1 && row1 == row2 ||
			   col1 == col2 + 1 && row1 == row2 ||
			   col1 == col2 - 1 && row1 == row2 + 1 ||
			   col1 == col2 && row1 == row2 + 1 ||
			   col1 == col2 + 1 && row1 == row2 + 1)
			{
				return true;
			}
		}
		else
		{
			// Size pairs not handled above count as overlapping.
			return true;	// 判定が書かれていない組み合わせは重なっている
		}
		return false;
	}

	/// <summary>
	/// forceAdd lets the picked unit's own start cell skip CanMoveUnit, so it can always be a drop
	/// target unless the move range forbids it; a cell already in the list is never added twice.
	/// </summary>
	private void CheckAndAddMoveableField(List<SkillMoveUnitInfo> unitsInfo, List<GameUtility.Number2> rangeFieldsPos, List<GameUtility.Number2> moveableFields, int unitIndex, UnitController unit, int col, int row, bool forceAdd = false)
	{
		if(IsMoveableField(moveableFields, col, row))
		{
			return;
		}
		// Cells that fail CanMoveUnit stay dark and are not droppable.
		if((forceAdd == false) && (!CanMoveUnit(unitsInfo, rangeFieldsPos, unitIndex, unit, col, row)))
		{
			return;
		}
		SetFieldColor(col, row, 1f);	// フィールドは明るくして

		// A cell that passes CanMoveUnit but lies outside the unit's move range is lit and marked
		// with OnMoveRange, yet is not added, so dropping there cancels.
		if(IsDontMove(unit, col, row) == false)							// 大移動不可の場合は青くしない
		{
			moveableFields.Add(new GameUtility.Number2(col, row));		// 移動可能フィールドのリストに追加
			
			int targetUnitIndex = GetTargetUnitIndex(unitsInfo, col, row);
			if(targetUnitIndex >= 0 && targetUnitIndex != unitIndex)	// 操作対象のユニットが入れ替え対象
			{
				unitsInfo[targetUnitIndex].ShowReplaceIcon(SkillMoveUnitInfo.REPLACE_ICON_COLOR_BEFORE);
			}
		}
		else
		{
			FieldController field = fieldRoot.GetFieldController(col, row);
			if(field != null)
			{
				field.OnMoveRange(unit.Stand, false);
			}
		}
	}

	// 残り移動回数表示を出す
	private void ShowZanMove()
	{
		// The remaining-move counter is shown only to the player; the AI never sees it.
		if(isAI)
		{
			return;
		}
		// The counter prefab is instantiated once and reused on later skills; if it lacks a text
		// mesh it is destroyed and another attempt is made next time.
		if(zanMoveTextMesh == null)
		{
			GameObject zanMoveObj = GameObject.Instantiate(zanMovePfb);
			if(zanMoveObj != null)
			{
				zanMoveTextMesh = zanMoveObj.GetComponentInChildren<tk2dTextMesh>();
				if(zanMoveTextMesh != null)
				{
					zanMoveObj.transform.SetParent(gameObject.transform);
					// Local y is 350 in multiplayer mode and 370 otherwise.
					zanMoveObj.transform.localPosition = new Vector3(0, (GamePlayManager.Instance.IsMpMode ? 350f : 370f), -910f);
				}
				else
				{
					GameObject.Destroy(zanMoveObj);
					zanMoveObj = null;
				}
			}
		}
		if(zanMoveTextMesh != null)
		{
			zanMoveTextMesh.transform.parent.gameObject.SetActive(true);
			UnityUtility.SetText(zanMoveTextMesh, zanMoveNum);
		}

		// The mask behind the counter is used only in battles and only when the counter exists;
		// otherwise any existing mask is hidden.
		if(GamePlayManager.IsBattle && zanMoveTextMesh != null) {
			if(zanMoveMask == null) {
				GameObject zanMoveMaskObj = GameObject.Instantiate(zanMoveMaskPfb);
				if(zanMoveMaskObj != null) {
					zanMoveMask = zanMoveMaskObj.GetComponentInChildren<tk2dSlicedSprite>();
					if(zanMoveMask != null) {
						GameUtility.ChangeLayersRecursively(zanMoveMaskObj, "Game");
						zanMoveMask.gameObject.SetActive(true);
						zanMoveMask.color = new Color(0f, 0f, 0f, 0.5f);
						zanMoveMask.dimensions = new Vector2(1600, 1600);
						zanMoveMaskObj.transform.SetParent(gameObject.transform);
						zanMoveMaskObj.transform.localPosition = new Vector3(0, 1116f, -900f);
					} else {
						GameObject.Destroy(zanMoveMaskObj);
						zanMoveMaskObj = null;
					}
				}
			}
			if(zanMoveMask != null) {
				zanMoveMask.gameObject.SetActive(true);
			}
		} else {
			if(zanMoveMask != null) {
				zanMoveMask.gameObject.SetActive(false);
			}
		}
	}

	// 残り移動回数表示を消す
	private void HideZanMove()
	{
		// Called by StartSkill before the counter is needed and by Dispose at the end.
		if(zanMoveTextMesh != null)
		{
			zanMoveTextMesh.transform.parent.gameObject.SetActive(false);
		}

		if(zanMoveMask != null) {
			zanMoveMask.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes the number only when the text mesh's own object is active, so a counter never
	/// created stays untouched.
	/// </summary>
	private void UpdateZanMove()
	{
		if(zanMoveTextMesh != null && zanMoveTextMesh.gameObject.activeSelf)
		{
			UnityUtility.SetText(zanMoveTextMesh, zanMoveNum);
		}
	}

	/// <summary>
	/// Converts the touch to world space with the camera, then subtracts the game view's local
	/// position to get board coordinates; z is kept from the world point.
	/// </summary>
	private Vector3 GetGamePos(Vector2 screenPos, Camera mainCameraObject, GameObject gameView)
	{
		Vector3 pos = new Vector3(screenPos.x, screenPos.y, 0);		// 操作座標（スクリーン）を移動するので値が離れているかどうか、もう少し便利なメソッドがないかな・・・
		Vector3 gameScreenPos = mainCameraObject.ScreenToWorldPoint(pos);
		Vector3 basePos = gameView.transform.localPosition;
		return new Vector3(gameScreenPos.x - basePos.x, gameScreenPos.y - basePos.y, gameScreenPos.z);
	}

	// タッチが始まったタイミング
	public void InputTouchDownEvent(Vector2 screenPos, Camera mainCameraObject, GameObject gameView, GameGuiController guiController, AbilityRangeHelper abilityRange)
	{
		// A touch outside the play area, on a non-target cell, or on a target with no destination
		// leaves pickUnitIndex at -1, so the later move and end handlers do nothing for it.
		Vector3 gamePos = GetGamePos(screenPos, mainCameraObject, gameView);
		if(GamePlayManager.IsInArea(gamePos) == false)			// 操作場所が、操作領域内かどうか
		{
			return;
		}
		// The board's columns run along screen y and its rows along screen x, so col is taken from
		// y.
		int touchCol = GameMainController.GetTouchCol(gamePos.y);
		int touchRow = GameMainController.GetTouchRow(gamePos.x);

		// 初期化をしておく
		cIndex = lastIndex = bIndex = rIndex = GameUtility.Number2.Empty;

		// 操作対象が選ばれた判定をする処理
		int unitIndex = GetTargetUnitIndex(baseTargetUnitsInfo, touchCol, touchRow);
		// The index is looked up by the unit's cell, so only a touch on a target's own cell can
		// pick it up.
		if(unitIndex < 0)	// 動かせるユニットではない
		{
			return;
		}
		SkillMoveUnitInfo unitInfo = baseTargetUnitsInfo[unitIndex];
		UnitController unit = unitInfo.unit;
		// A unit that cannot move is ignored rather than lifted.
		if(!HasMoveableField(baseTargetUnitsInfo, baseRangeFieldsPos, unitIndex, unit))	// 動かすことができない
		{
			return;
		}
		
		// 持ち上げた動かせるユニットの処理
		pickUnitIndex = unitIndex;
		// All three cursors start on the touched cell, which is the picked unit's cell.
		cIndex = bIndex = lastIndex = new GameUtility.Number2(touchCol, touchRow);		// 初期位置として、持ち上げた場所を保持しておく
		touchDownTime = Time.time;

		// ユニットの足元に影を入れたら、持ち上げた位置の表示以外は全体を暗くしてしまう（操作の邪魔にならないように）
		Vector3 pos = unit.SpriteRoot.transform.localPosition;
		// Sprite raised by 10; FinishMove lowers it by the same 10, so the two must stay paired.
		unit.SpriteRoot.transform.localPosition = new Vector3(pos.x, pos.y + 10f, pos.z);		// 少し上に上げる感じにして足元に影の入ったように見せる

		// ドラッグ予定のユニットの表示をさせる
		UpdatePickUnit(unit, gamePos, abilityRange);

		//  移動できるフィールド（ユニットは動かせないマス以外のマスがこれになる）のリストを作成しておく
		baseMoveableFields.Clear();
		SetAllFieldsColor(DARK_FIELD_COLOR);		// まず暗くする
		// The start cell goes in first with forceAdd so the unit can be put back; then every range
		// cell is tested, which also shows blue swap icons on eligible target units.
		CheckAndAddMoveableField(baseTargetUnitsInfo, baseRangeFieldsPos, baseMoveableFields, pickUnitIndex, unit, unitInfo.orgCol, unitInfo.orgRow, true);		//　移動の中心位置を選択可能フィールドに追加
		for(int i = 0; i < baseRangeFieldsPos.Count; i++)
		{
			GameUtility.Number2 pos2 = baseRangeFieldsPos[i];
			CheckAndAddMoveableField(baseTargetUnitsInfo, baseRangeFieldsPos, baseMoveableFields, pickUnitIndex, unit, pos2.col, pos2.row);
		}
		
		// (Replace可能アイコンがないユニットは、暗くする必要があるので)
		for(int i = 0; i < baseTargetUnitsInfo.Count; i++)
		{
			// Other targets without a swap icon cannot be exchanged in this drag, so their cells
			// are dimmed and their z reset.
			if(i == pickUnitIndex)
			{
				continue;
			}
			SkillMoveUnitInfo info = baseTargetUnitsInfo[i];
			// IsReplaceIconShowing reads the icon state left by CheckAndAddMoveableField just
			// above.
			if(info.IsReplaceIconShowing() == false)
			{
				UnitController target = info.unit;
				SetFieldColor(target.Col, target.Row, DARK_FIELD_COLOR);
				Vector3 targetDefaultPos = target.DefaultPosition;
				target.DefaultPosition = new Vector3(targetDefaultPos.x, targetDefaultPos.y, 0f);		// デフォルトのＺ位置に戻す
			}
		}
		
		// 暗くされてしまったので、指示対象のユニットが移動できるフィールドの色を変える
		abilityRange.ShowFieldGuide(unit.Stand, unit.Uid);

		// 対象ユニットのステータスを表示
		guiController.ActiveUnitView(unit.Uid);
		// Any current-cell marker is cleared before the start cell gets its own highlight.
		fieldRoot.OffCurrent();

		// 最初の持ち上げたフィールド表示はここでしないと、OnMoveすると消えてしまう
		if(IsMoveableField(baseMoveableFields, touchCol, touchRow))
		{
			fieldRoot.OnCurrent(touchCol, touchRow, true);
			CursorSEPlay();
		}
		HideMoveableIcons(baseTargetUnitsInfo);	// 二人目以上からは移動可能アイコンを消す

		fieldRoot.SetShowTrapRangeBlink(true);	// トラップを隠すやつ

		// 次か最後のユニットかを判定するLスキルを発動したときに出てくる目印をだす。
		UnitViewRootController unitViewRoot = guiController.GetActiveUnitView();
		if(unitViewRoot != null)
		{
			unitViewRoot.ShowLSkillSubInfo(true);
		}

		// The phase goes back to Select in FinishMove.
		GamePlayManager.Instance.SkillMovingPhase = (int)FieldRootController.SkillMovePhase.Move;
	}

	// 移動中
	public void InputTouchMoveEvent(Vector2 screenPos, Camera mainCameraObject, GameObject gameView, GameGuiController guiController, AbilityRangeHelper abilityRange)
	{
		// No lifted unit, or an index invalidated since pickup, means there is nothing to drag.
		if(!(pickUnitIndex >= 0 && pickUnitIndex < baseTargetUnitsInfo.Count))
		{
			//何かおかしな状況なので何もしないでおく
			return;
		}

		Vector3 gamePos = GetGamePos(screenPos, mainCameraObject, gameView);
		// Leaving the play area behaves like a drop back on the start cell: the preview is undone
		// and the pickup finished.
		if(GamePlayManager.IsInArea(gamePos) == false)			// 領域外に移動した
		{
			CancelMove();
			FinishMove(guiController, abilityRange);
			return;
		}

		UnitController pickUnit = baseTargetUnitsInfo[pickUnitIndex].unit;
		UpdatePickUnit(pickUnit, gamePos, abilityRange);

		int touchCol = GameMainController.GetTouchCol(gamePos.y);
		int touchRow = GameMainController.GetTouchRow(gamePos.x);

		// 指の下にあるフィールドを操作できるフィールドなら表示する
		fieldRoot.OffCurrent();
		// Non-droppable cells only clear the marker; the preview stays as it was.
		if(IsMoveableField(baseMoveableFields, touchCol, touchRow))
		{
			fieldRoot.OnCurrent(touchCol, touchRow, true);

			// The preview is rebuilt only when the finger enters a new droppable cell.
			if(bIndex.col != touchCol || bIndex.row != touchRow)		// 違うフィールドに移動した場合
			{
				// 入れ替えた相手を元に戻す
				RestoreReplaceUnit();

				// 入れ替え予定マスの表示をする
				int targetUnitIndex = GetTargetUnitIndex(baseTargetUnitsInfo, touchCol, touchRow);
				if(targetUnitIndex >= 0 && targetUnitIndex != pickUnitIndex)		// 操作対象のユニットが入れ替え対象
				{
					baseTargetUnitsInfo[targetUnitIndex].ShowReplaceIcon(SkillMoveUnitInfo.REPLACE_ICON_COLOR_AFTER);
				}

				// マップ上で入れ替える
				UpdateReplaceUnit(touchCol, touchRow, cIndex.col, cIndex.row, (cIndex.col != lastIndex.col || cIndex.row != lastIndex.row));

				// The earlier UpdateReplaceUnit call moves a target unit found at the touched cell
				// over to the start cell, but moves it on the map only when the picked unit has
				// already left the start cell; this call then moves the picked unit from where it
				// sits to the touched cell.
				unitRoot.ReplaceUnit(lastIndex.col, lastIndex.row, touchCol, touchRow, false);
				lastIndex = new GameUtility.Number2(touchCol, touchRow);

				CursorSEPlay();

			}
		}
		// Updated on every event, even over non-droppable cells, so returning to a droppable cell
		// rebuilds the preview.
		bIndex = new GameUtility.Number2(touchCol, touchRow);

	}

	// タッチが終わった時
	public void InputTouchEndEvent(Vector2 screenPos, Camera mainCameraObject, GameObject gameView, GameGuiController guiController, AbilityRangeHelper abilityRange)
	{
		// Every path ends in FinishMove, which clears the pickup; a release outside the area
		// reaches it with no extra step.
		Vector3 gamePos = GetGamePos(screenPos, mainCameraObject, gameView);
		bool isDoubleTap = false;
		if(pickUnitIndex >= 0 && pickUnitIndex < baseTargetUnitsInfo.Count)
		{
			UnitController pickUnit = baseTargetUnitsInfo[pickUnitIndex].unit;
			if(GamePlayManager.IsInArea(gamePos))
			{
				int touchCol = GameMainController.GetTouchCol(gamePos.y);
				int touchRow = GameMainController.GetTouchRow(gamePos.x);

				if(IsMoveableField(baseMoveableFields, touchCol, touchRow))
				{
					// Releasing on the start cell means no move: it is either the second tap of a
					// double tap or a possible first tap.
					if(cIndex.col == touchCol && cIndex.row == touchRow)			// 一番最初にドラッグしたフィールドに戻っている場合
					{
						// A double tap commits the map with ChangeUnits and makes FinishMove end
						// the skill.
						if(isSingleTapReady)
						{
							isSingleTapReady = false;
							isDoubleTap = true;
							unitRoot.ChangeUnits(lastIndex.col, lastIndex.row, cIndex.col, cIndex.row, false);
						}
						else
						{
							CancelMove();
							// Example at timeScale 1: press at 10.00 and release at 10.20 gives
							// 0.20 < 0.3, so a single tap is armed and SingleTapEvent clears it at
							// 10.50 unless a second release comes first.
							if((Time.time - touchDownTime) < SingleTapTime)
							{
								isSingleTapReady = true;
								StartCoroutine(SingleTapEvent(touchCol, touchRow, SingleTapTime));
							}
						}
					}
					else
					{
						// The preview is undone first so the committed ChangeUnits starts from the
						// real start cell; when a target unit stood on the drop cell, FinishMove
						// then charges both relocated units.
						CancelMove();
						unitRoot.ChangeUnits(cIndex.col, cIndex.row, touchCol, touchRow, false);
					}
				}
				else
				{
					CancelMove();
				}
			}
		}
		// Runs even when nothing was lifted, so the field and UI are reset after every touch.
		FinishMove(guiController, abilityRange, isDoubleTap);
	}

	/// <summary>
	/// Any lifted unit is returned to its start cell and the pickup is closed, as if the finger
	/// left the area.
	/// </summary>
	public void ApplicationPauseEvent(GameGuiController guiController, AbilityRangeHelper abilityRange)
	{
		if(pickUnitIndex >= 0)
		{
			CancelMove();
			FinishMove(guiController, abilityRange);
		}
	}

	/// <summary>
	/// Undoes the drag preview: the displaced unit first, then the picked unit from lastIndex back
	/// to cIndex.
	/// </summary>
	private void CancelMove()
	{
		RestoreReplaceUnit();
		// lastIndex is reset afterwards so a following ChangeUnits from cIndex starts where the
		// unit now sits.
		unitRoot.ReplaceUnit(lastIndex.col, lastIndex.row, cIndex.col, cIndex.row, false);
		lastIndex = cIndex;	// 終了の処理が待っている
	}

	/// <summary>
	/// Order matters: the board is darkened, moved units are removed from the targets, and only
	/// then are the remaining targets recomputed and relit.
	/// </summary>
	private void FinishMove(GameGuiController guiController, AbilityRangeHelper abilityRange, bool isDoubleTap = false)
	{
		// 持ち上げただけで移動できない場合はユニット情報を初期化
		if(pickUnitIndex >= 0 && pickUnitIndex < baseTargetUnitsInfo.Count)
		{
			UnitController pickUnit = baseTargetUnitsInfo[pickUnitIndex].unit;
			Vector3 pos = pickUnit.SpriteRoot.transform.localPosition;
			// Lowers the sprite by the 10 added on pickup and redraws the unit at its map cell at
			// z 0.
			pickUnit.SpriteRoot.transform.localPosition = new Vector3(pos.x, pos.y - 10f, pos.z);		// 調整していた影の位置を戻す

			// デフォルト位置も戻す
			Vector2 defaultPos = fieldRoot.FiledDefaultPos[pickUnit.Col, pickUnit.Row];
			pickUnit.DefaultPosition = new Vector3(defaultPos.x, defaultPos.y, 0f);
		}

		fieldRoot.SetShowTrapRangeBlink(false);	// トラップを隠すやつ
		UnitViewRootController unitViewRoot = guiController.GetActiveUnitView();
		if(unitViewRoot != null)
		{
			unitViewRoot.ShowLSkillSubInfo(false);
		}
		SetAllFieldsColor(DARK_FIELD_COLOR);										// まず暗くする
		// With setPosZ true, relocated units are dimmed and paused, their cells leave the range,
		// and zanMoveNum is spent.
		RemoveMovedUnit(baseTargetUnitsInfo, baseMovedUnitsInfo, baseRangeFieldsPos, true);		// 動かしたユニットをターゲットからはずす
		UpdateTargetUnit(baseTargetUnitsInfo, baseRangeFieldsPos, true);			// ターゲット更新（色とか、移動できるかどうかチェックして、デフォルトＺに戻したりとか）
		baseMoveableFields.Clear();
		UpdateZanMove();
		guiController.InactiveUnitView();	// ユニットステータスを閉じ
		abilityRange.ClearGuides();			// 移動範囲の表示を消す
		fieldRoot.HideMoveRange();			// 苦労して表示させているライン状のMoveRange（ちゃんとCanMoveを使って色変わってるらしい）
		fieldRoot.OffCurrent();
		pickUnitIndex = -1;
		// The skill ends when no target can move, no moves remain, or a double tap happened.
		if(hasMoveableUnit == false || zanMoveNum <= 0 || isDoubleTap)
		{
			EndSkill();
		}
		// Set even right after EndSkill; Dispose later sets the phase to None.
		GamePlayManager.Instance.SkillMovingPhase = (int)FieldRootController.SkillMovePhase.Select;
	}

	// 指定のフィールドを暗い状態から明るくする対象のリストから外して、二度と触らないようにする
	private void RemoveRangeField(List<GameUtility.Number2> rangeFieldsPos, int col, int row)
	{
		// Removes only the first match; AddRangeField never stores the same cell twice.
		for(int i = 0; i < rangeFieldsPos.Count; i++)
		{
			if(rangeFieldsPos[i].col == col && rangeFieldsPos[i].row == row)
			{
				rangeFieldsPos.RemoveAt(i);
				return;
			}
		}
	}

	// 移動した因子を移動済みへ移動させる
	private void RemoveMovedUnit(List<SkillMoveUnitInfo> unitsInfo, List<SkillMoveUnitInfo> movedUnitsInfo, List<GameUtility.Number2> rangeFieldsPos, bool setPosZ)
	{
		// Walks backwards because entries are removed from the list during the loop.
		for(int i = unitsInfo.Count - 1; i >= 0; i--)
		{
			SkillMoveUnitInfo unitInfo = unitsInfo[i];
			if(unitInfo.IsMoved())											// 移動したユニットは
			{
				unitInfo.HideReplaceIcon();									// 入れ替え可能アイコンを消す
				unitInfo.HideMoveableIcon();

				UnitController unit = unitInfo.unit;
				// The touch path dims and pauses the moved unit; the AI path skips this because it
				// decides moves before anything is drawn.
				if(setPosZ)
				{
					Vector3 pos = unit.DefaultPosition;
					unit.DefaultPosition = new Vector3(pos.x, pos.y, 0f);		// デフォルトのＺ位置に戻す
					unit.PauseAnimation();
					SetFieldColor(unit.Col, unit.Row, DARK_FIELD_COLOR);			// 移動先のフィールドを暗くする
					if(UnityUtility.isLarge(unit.Size))
					{
						SetFieldColor(unit.Col + 1, unit.Row,		DARK_FIELD_COLOR);
						SetFieldColor(unit.Col,		unit.Row + 1,	DARK_FIELD_COLOR);
						SetFieldColor(unit.Col + 1, unit.Row + 1,	DARK_FIELD_COLOR);
					}
				}

				// The new cells, all four for a large unit, leave the range so no other unit can
				// be moved onto them.
				RemoveRangeField(rangeFieldsPos, unit.Col, unit.Row);
				if(UnityUtility.isLarge(unit.Size))
				{
					RemoveRangeField(rangeFieldsPos, unit.Col + 1, unit.Row);
					RemoveRangeField(rangeFieldsPos, unit.Col, unit.Row + 1);
					RemoveRangeField(rangeFieldsPos, unit.Col + 1, unit.Row + 1);
				}

				// 動かしたユニットをリストから外して
				movedUnitsInfo.Add(unitInfo);
				unitsInfo.RemoveAt(i);
				// Example: swapping two targets with 3 moves left marks both as moved, leaving 1.
				zanMoveNum--;				// 残り移動回数を一つへらす
				if(zanMoveNum < 0)
				{
					zanMoveNum = 0;
				}
			}

		}
	}

	// ２体以上の入れ替えた立場のユニットがいた時にマス目で移動を再現させる
	private void UpdateReplaceUnit(int fromCol, int fromRow, int toCol, int toRow, bool replace)
	{
		// Nothing is displaced when the from and to cells are equal.
		if(fromCol == toCol && fromRow == toRow)
		{
			return;
		}
		int unitIndex = GetTargetUnitIndex(baseTargetUnitsInfo, fromCol, fromRow);
		if(unitIndex >= 0 && unitIndex != pickUnitIndex)		// 操作対象のユニットが入れ替え対象
		{
			// Remembered so RestoreReplaceUnit can undo it; only target units other than the
			// picked one are displaced.
			rIndex = new GameUtility.Number2(toCol, toRow);
			UnitController unit = baseTargetUnitsInfo[unitIndex].unit;
			Vector2 catchedPos = fieldRoot.FiledDefaultPos[toCol, toRow];			// 移動した場所に少し上げた表示をさせたいので、Ｚを少し動かした感じに見せるようにする
			unit.DefaultPosition = new Vector3(catchedPos.x, catchedPos.y, -20f);

			// The displaced unit is drawn at the to cell at z -20 in either case; replace decides
			// whether the map is changed as well.
			if(replace)
			{
				unitRoot.ReplaceUnit(fromCol, fromRow, toCol, toRow, false);
			}
		}
	}

	// 二体目以上のユニットのデフォルト位置を戻す
	private void RestoreReplaceUnit()
	{
		// Does nothing when no unit is displaced.
		if(!(rIndex.IsEmpty))
		{
			GameUtility.Number2 oldRIndex = rIndex;
			int unitIndex = GetTargetUnitIndex(baseTargetUnitsInfo, rIndex.col, rIndex.row);
			if(unitIndex >= 0)
			{
				baseTargetUnitsInfo[unitIndex].ShowReplaceIcon(SkillMoveUnitInfo.REPLACE_ICON_COLOR_BEFORE);
			}
			// Moves the displaced unit from rIndex back to the cell the picked unit occupies;
			// lastIndex then takes the old rIndex value and rIndex becomes Empty.
			UpdateReplaceUnit(rIndex.col, rIndex.row, lastIndex.col, lastIndex.row, true);
			lastIndex = oldRIndex;
			rIndex = GameUtility.Number2.Empty;		// 何も入っていない状態に戻す
		}
	}

	/// <summary>
	/// Waits SingleTapTime on scaled time and then clears isSingleTapReady, so a second tap must
	/// arrive within that window to count as a double tap.
	/// </summary>
	private IEnumerator SingleTapEvent(int col, int row, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if(!isSingleTapReady)	// 二回タッチされた時の保険。こういう処理で大丈夫か不安。
		{
			yield break;
		}
		isSingleTapReady = false;
	}

	private void CursorSEPlay()
	{
		SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.Cursor));
	}

	/// <summary>
	/// Each moved unit is flagged for the stomp check, and its uid is added to
	/// fieldRoot.SkillMoveUids unless already present.
	/// </summary>
	private void SetStompChkFlg(List<SkillMoveUnitInfo> movedUnitsInfo)
	{
		if(movedUnitsInfo.Count > 0)
		{
			List<int> skillMoveUids = fieldRoot.SkillMoveUids;
			for(int i = 0; i < movedUnitsInfo.Count; i++)
			{
				UnitController unit = movedUnitsInfo[i].unit;
				unit.SetStompChkFlg(true, false);
				if(skillMoveUids.Contains(unit.Uid) == false)
				{
					skillMoveUids.Add(unit.Uid);
				}
			}
		}
	}

	#region API
	/// <summary>
	/// The move budget is prm1, floored at 0; a null model leaves it 0, which makes StartSkill
	/// return at once.
	/// </summary>
	public void Setup(SkillMasterModel _skillModel, UnitController _skillUnit)
	{
		skillModel = _skillModel;
		skillUnit = _skillUnit;
		zanMoveNum = 0;
		if(skillModel != null)
		{
			// Example: prm1 of -2 gives 0 moves, and prm1 of 3 allows three unit relocations.
			zanMoveNum = Mathf.Max(skillModel.prm1, 0);
		}
	}

	/// <summary>
	/// Does nothing without a model, a skill unit or at least one move, so actionType stays None
	/// and Update stays idle.
	/// </summary>
	public void StartSkill()
	{
		// phaseActions stays null in this case as well, so Update must not be driven while IsEnd
		// is true.
		if(skillModel == null || skillUnit == null || zanMoveNum == 0)
		{
			return;
		}

		if(phaseActions == null)
		{
			// Built once on first use and kept across later skills; its order must follow
			// ActionType.
			phaseActions = new Action[] { EffectAction, NoTargetAction, SelectAction, AIAction, FinishAction };
		}
		if(phaseActions == null)
		{
			return;
		}

		GamePlayManager.Instance.SkillMovingPhase = (int)FieldRootController.SkillMovePhase.Effect;

		gameObject.SetActive(true);
		HideZanMove();
		// An enemy skill or auto play makes the whole run AI-driven.
		isAI = UnityUtility.isEnemy(skillUnit.Stand) || AutoPlayModule.Instance.isAutoPlaying;

		actionTime = 0f;

		pickUnitIndex = -1;

		touchDownTime = Time.time;
		isSingleTapReady = false;

		fieldRoot.SkillRange.HideSkillRange();

		// Uses the range cells and targets the caller has already filled; only hasMoveableUnit is
		// computed here, nothing is drawn.
		UpdateTargetUnit(baseTargetUnitsInfo, baseRangeFieldsPos, false);	// プレイヤーの動かせる対象のユニットを絞る

		// The AI decides and commits its moves on the map now, before the effect plays; later
		// phases only show and animate them.
		if(hasMoveableUnit && isAI)
		{
			AISelectMoveUnit(baseTargetUnitsInfo, baseMovedUnitsInfo, baseRangeFieldsPos, baseMoveableFields);	// AIが動かす対象を決める
		}

		GameObject skillEffObj = GameFactory.Instance.CreateEffect(GameEffect.SkillMove);
		if(skillEffObj != null)
		{
			EffectController skillEffController = skillEffObj.GetComponent<EffectController>();
			if(skillEffController != null)
			{
				skillEffObj.transform.SetParent(fieldRoot.transform);
				skillEffObj.transform.localPosition = new Vector3(0f, 0f, -900f);
				skillEffController.Play();
				isStopAnimation = false;
				actionType = (int)ActionType.Effect;
			}
			else
			{
				GameFactory.Instance.DestroyEffect(skillEffObj);
				skillEffObj = null;
			}
		}
		// If the effect cannot be created, both steps run right away and StartAction sets the real
		// phase, overriding the Select set here.
		if(skillEffObj == null)
		{
			actionType = (int)ActionType.Select;		// 通常を飛ばしてここにいく
			PrepareAction();
			StartAction();
		}
	}

	/// <summary>
	/// Called from NoTargetAction, AIAction and FinishMove; the Finish phase also stops the looping
	/// sound, since CanPlayPlayingSe becomes false.
	/// </summary>
	private void EndSkill()
	{
		fieldRoot.IsSkillMoveSelecting = false;
		actionType = (int)ActionType.Finish;		// 移動終了時にフィールドの暗くさせたものを戻す処理をいれてあるだけ
		actionTime = 0f;
		HideMoveableIcons(baseTargetUnitsInfo);

		// Must run while the board is still dimmed; FinishAction fades exactly the cells listed
		// here.
		CreateDarkFieldsPosList();					// 何を暗くするか先に位置リストを作っておく

		SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.SkillMoveEnd));
	}

	#region Unit info

	/// <summary>
	/// Pool of unit info objects, so repeated skills do not allocate new ones.
	/// </summary>
	private Stack<SkillMoveUnitInfo> unitInfoStack = new Stack<SkillMoveUnitInfo>(4);

	/// <summary>
	/// Each entry is reset, returning its icons, and pushed back to the pool before the list is
	/// emptied.
	/// </summary>
	private void ClearUnitsInfo(List<SkillMoveUnitInfo> list)
	{
		if(list != null)
		{
			for(int i = 0; i < list.Count; i++)
			{
				DestroyUnitInfo(list[i]);
			}
			list.Clear();
		}
	}

	/// <summary>
	/// Puts everything back to the idle state; actionType None makes Update return at once, and the
	/// object is deactivated.
	/// </summary>
	public void Dispose()
	{
		HideZanMove();

		zanMoveNum = 0;
		pickUnitIndex = -1;

		ClearUnitsInfo(baseTargetUnitsInfo);
		ClearUnitsInfo(baseMovedUnitsInfo);

		baseRangeFieldsPos.Clear();
		baseMoveableFields.Clear();

		actionTime = 0f;

		skillModel = null;
		skillUnit = null;

		// Set before deactivation so IsEnd is true even if something checks it before the next
		// StartSkill.
		actionType = (int)ActionType.None;
		gameObject.SetActive(false);

		GamePlayManager.Instance.SkillMovingPhase = (int)FieldRootController.SkillMovePhase.None;
	}

	/// <summary>
	/// Reuses a pooled info when available; Setup re-reads the unit's cell in either case.
	/// </summary>
	private SkillMoveUnitInfo CreateUnitInfo(UnitController unit)
	{
		if(unitInfoStack.Count > 0)
		{
			SkillMoveUnitInfo info = unitInfoStack.Pop();
			info.Setup(unit);
			return info;
		}
		return new SkillMoveUnitInfo(unit);
	}

	/// <summary>
	/// The info must not be used after this; it may be handed out again by CreateUnitInfo.
	/// </summary>
	private void DestroyUnitInfo(SkillMoveUnitInfo info)
	{
		info.Reset();
		unitInfoStack.Push(info);
	}
	#endregion Unit info

	#region Target unit

	/// <summary>
	/// Static so other code can test a unit without a running skill; a unit with KnockBackIgnoreSet
	/// is always rejected, with its animation only when playAbiEffect is true.
	/// </summary>
	public static bool IsTargetUnit(SkillMasterModel skillModel, UnitController skillUnit, UnitController targetUnit, bool playAbiEffect)
	{
		if(!SkillRangeHelper.ValidateTargetKindsAndTypes(skillModel, skillUnit, targetUnit))
		{
			return false;
		}

		// Applied after the kind and type check, so only otherwise valid targets play the
		// animation.
		if(targetUnit.HasAbility(Ability.KnockBackIgnoreSet))
		{
			if(playAbiEffect)
			{
				targetUnit.PlayKnockBackIgnoreAnim();
			}
			return false;
		}
		return true;
	}

	// 位置を動かすことのできるユニットを配列に保持しておくメソッド
	public void SetTargetUnits(GameUtility.UnitStand targetStand, bool isGameAI)
	{
		// Both lists are emptied first; skillModel and skillUnit must already be set by Setup
		// because IsTargetUnit reads them.
		baseTargetUnitsInfo.Clear();
		baseMovedUnitsInfo.Clear();

		// Only units of the given side are considered.
		List<UnitController> baseTargetUnits = (UnityUtility.isPlayer(targetStand) ? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false));
		if(baseTargetUnits != null && baseTargetUnits.Count > 0)
		{
			for(int i = 0; i < baseTargetUnits.Count; i++)
			{
				UnitController unit = baseTargetUnits[i];
				// The rejection animation plays only when the game AI is not the caller.
				if(IsTargetUnit(skillModel, skillUnit, unit, (isGameAI == false)))
				{
					baseTargetUnitsInfo.Add(CreateUnitInfo(unit));
				}
			}
		}
	}

	/// <summary>
	/// Same test as the one StartSkill uses, over the current targets and range cells.
	/// </summary>
	public bool HasMoveableUnit()
	{
		for(int i = 0; i < baseTargetUnitsInfo.Count; i++)
		{
			if(HasMoveableField(baseTargetUnitsInfo, baseRangeFieldsPos, i, baseTargetUnitsInfo[i].unit))
			{
				return true;
			}
		}
		return false;
	}

	#endregion Target Unit

	#region trace action

	/// <summary>
	/// Empties the range so the trace actions can build a new one.
	/// </summary>
	public void ClearRangeField()
	{
		baseRangeFieldsPos.Clear();
	}

	/// <summary>
	/// Rejects cells while there are no targets, off-board cells, repeated cells, and cells held by
	/// a unit that is not a target; empty cells and target-occupied cells are kept.
	/// </summary>
	private void AddRangeField(int col, int row)
	{
		// 操作対象のユニットがいないか、フィールド外の指定なので、すぐに戻す
		if(baseTargetUnitsInfo.Count == 0)
		{
			return;
		}
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
		{
			return;
		}

		//	過去に指定されたマスならはじく
		if(baseRangeFieldsPos.Exists((GameUtility.Number2 f) => { return (f.col == col && f.row == row); })){
			return;
		}

		//	もし、別のユニットがそこに居るならはじく
		UnitController curTargetUnit = unitRoot.GetUnitController(col, row);
		// A target unit standing on the cell keeps it, since that unit may be swapped.
		if(curTargetUnit != null){
			bool isIntersect = false;
			for(int i=0; i < baseTargetUnitsInfo.Count; i++){
				if(baseTargetUnitsInfo[i].unit.Uid == curTargetUnit.Uid){
					isIntersect = true;
					break;
				}
			}
			if(! isIntersect){
				return;
			}
		}

		// Whether a unit can really move to this cell is decided later by CanMoveUnit.
		baseRangeFieldsPos.Add(new GameUtility.Number2(col, row));		// 指定したフィールドにユニットがいるかの判定は後でやる
	}

	/// <summary>
	/// Adds the skill unit's own cell, or its whole 2x2 block for a large unit.
	/// </summary>
	public void SelfAction(int col, int row, int option = 0)
	{
		AddRangeField(col, row);	// 自分の居場所
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col + 1, row);	// 大きいユニットの場合は残りの所
			AddRangeField(col, row + 1);
			AddRangeField(col + 1, row + 1);
		}
	}

	/// <summary>
	/// One diagonal neighbour at col-1,row-1, with no size adjustment.
	/// </summary>
	public void TLAction(int col, int row, int option = 0)
	{
		AddRangeField(col - 1, row - 1);
	}

	/// <summary>
	/// A large unit also adds the cell next to its second row.
	/// </summary>
	public void TAction(int col, int row, int option = 0)
	{
		AddRangeField(col - 1, row);
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col - 1, row + 1);
		}
	}

	/// <summary>
	/// A large unit uses row+2 so the cell lies past its lower-right edge.
	/// </summary>
	public void TRAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col - 1, row + 2);
		}
		else
		{
			AddRangeField(col - 1, row + 1);
		}
	}

	public void LAction(int col, int row, int option = 0)
	{
		AddRangeField(col, row - 1);
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col + 1, row - 1);
		}
	}

	/// <summary>
	/// For a large unit both added cells sit beyond its extra row, at row+2.
	/// </summary>
	public void RAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col, row + 2);
			AddRangeField(col + 1, row + 2);
		}
		else
		{
			AddRangeField(col, row + 1);
		}
	}

	public void LBAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col + 2, row - 1);
		}
		else
		{
			AddRangeField(col + 1, row - 1);
		}
	}

	/// <summary>
	/// For a large unit the cells start beyond its extra column, at col+2.
	/// </summary>
	public void BAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col + 2, row);
			AddRangeField(col + 2, row + 1);
		}
		else
		{
			AddRangeField(col + 1, row);
		}
	}

	public void RBAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			AddRangeField(col + 2, row + 2);
		}
		else
		{
			AddRangeField(col + 1, row + 1);
		}
	}

	/// <summary>
	/// Walks outward along the column axis in both directions until both board edges are passed.
	/// Example for a normal unit at col 2: step 1 adds cols 1 and 3, step 2 adds col 0 and col 4 if
	/// that is inside the board.
	/// </summary>
	public void VAction(int col, int row, int option = 0)
	{
		bool left = false;
		bool right = false;
		int i = 1;
		// A large unit starts the right side at col+2, past its own extra column, and adds both of
		// its rows at each step.
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			// 大きいユニットは、範囲であって範囲でなく、右のマスでないといけない
			for(;;)
			{
				int l = col - i;
				int r = col + 1 + i;
				if(l < 0)
				{
					left = true;
				}
				else
				{
					AddRangeField(l, row);
					AddRangeField(l, row + 1);
				}
				if(r > (GamePlayManager.F_COL - 1))
				{
					right = true;
				}
				else
				{
					AddRangeField(r, row);
					AddRangeField(r, row + 1);
				}
				// Each side's flag stays set once its edge is passed, so the loop ends only after
				// both edges are reached.
				if(left && right) break;			// 左右が終わっていれば終了
				i++;
			}
		}
		else
		{
			for(;;)
			{
				int l = col - i;
				int r = col + i;
				if(l < 0)
				{
					left = true;
				}
				else
				{
					AddRangeField(l, row);
				}
				if(r > (GamePlayManager.F_COL - 1))
				{
					right = true;
				}
				else
				{
					AddRangeField(r, row);
				}
				if(left && right) break;			// 左右が終わっていれば終了
				i++;
			}
		}
	}

	/// <summary>
	/// Same outward walk as VAction but along rows; a large unit starts the upper side at row+2 and
	/// adds both of its columns.
	/// </summary>
	public void HAction(int col, int row, int option = 0)
	{
		bool up = false;
		bool down = false;
		int i = 1;
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			// 大きいユニットは少し歪んだ範囲指定になる
			for(;;)
			{
				int d = row - i;
				int u = row + 1 + i;
				if(d < 0)
				{
					up = true;
				}
				else
				{
					AddRangeField(col, d);
					AddRangeField(col + 1, d);
				}
				if(u > (GamePlayManager.F_ROW - 1))
				{
					down = true;
				}
				else
				{
					AddRangeField(col, u);
					AddRangeField(col + 1, u);
				}
				if(up && down) break;			// 左右が終わっていれば終了
				i++;
			}
		}
		else
		{
			for(;;)
			{
				int d = row - i;
				int u = row + i;
				if(d < 0)
				{
					up = true;
				}
				else
				{
					AddRangeField(col, d);
				}
				if(u > (GamePlayManager.F_ROW - 1))
				{
					down = true;
				}
				else
				{
					AddRangeField(col, u);
				}
				if(up && down) break;			// 左右が終わっていれば終了
				i++;
			}
		}
	}

	/// <summary>
	/// Normal units only: every cell in columns col-1 to col+1 whose row is less than row.
	/// </summary>
	public void HActionL3(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			return;
		}
		for(int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for(int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				// Columns outside the board never occur here because i runs over the board only.
				if(j < row && i >= (col - 1) && i <= (col + 1))
				{
					AddRangeField(i, j);
				}
			}
		}
	}

	/// <summary>
	/// Mirror of HActionL3 for rows greater than row.
	/// </summary>
	public void HActionR3(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			return;
		}
		for(int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for(int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				if(j > row && i >= (col - 1) && i <= (col + 1))
				{
					AddRangeField(i, j);
				}
			}
		}
	}

	/// <summary>
	/// A normal unit gets every cell in its column with a smaller row; a large unit gets the same
	/// rows in both of its columns.
	/// </summary>
	public void HActionL1(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			bool up = false;
			int i = 1;
			for(;;)
			{
				int d = row - i;
				if(d < 0)
				{
					up = true;
				}
				else
				{
					AddRangeField(col, d);
					AddRangeField(col + 1, d);
				}
				if(up) break;			// 上が終われば終了
				i++;
			}
		}
		else
		{
			for(int i = 0; i < GamePlayManager.F_COL; i++)
			{
				for(int j = 0; j < GamePlayManager.F_ROW; j++)
				{
					if(j < row && i == col)
					{
						AddRangeField(i, j);
					}
				}
			}
		}
	}

	/// <summary>
	/// The large branch starts at row+2, past the unit's extra row, and stops at the last row.
	/// </summary>
	public void HActionR1(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			bool up = false;
			int i = 1;
			for(;;)
			{
				int d = row + 1 + i;
				if(d > (GamePlayManager.F_ROW - 1))
				{
					up = true;
				}
				else
				{
					AddRangeField(col, d);
					AddRangeField(col + 1, d);
				}
				if(up) break;			// 端まで終われば終了
				i++;
			}
		}
		else
		{
			for(int i = 0; i < GamePlayManager.F_COL; i++)
			{
				for(int j = 0; j < GamePlayManager.F_ROW; j++)
				{
					if(j > row && i == col)
					{
						AddRangeField(i, j);
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks both directions of the diagonal where col and row change together, one cell per step,
	/// until a board edge.
	/// </summary>
	public void CLAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			for(int i = 1;;i++)
			{
				int c = col - i;
				int r = row - i;
				if(c < 0 || r < 0) break;
				AddRangeField(c, r);
			}
			// A large unit's forward walk starts from its far corner, col+1 and row+1.
			for(int i = 1;;i++)
			{
				int c = col + 1 + i;
				int r = row + 1 + i;
				if(c >= GamePlayManager.F_COL || r >= GamePlayManager.F_ROW) break;
				AddRangeField(c, r);
			}
		}
		else
		{
			for(int i = 1;;i++)
			{
				int c = col - i;
				int r = row - i;
				if(c < 0 || r < 0) break;
				AddRangeField(c, r);
			}
			for(int i = 1;;i++)
			{
				int c = col + i;
				int r = row + i;
				if(c >= GamePlayManager.F_COL || r >= GamePlayManager.F_ROW) break;
				AddRangeField(c, r);
			}
		}
	}

	/// <summary>
	/// Same as CLAction on the other diagonal, where col and row change in opposite directions.
	/// </summary>
	public void CRAction(int col, int row, int option = 0)
	{
		if(UnityUtility.isLarge(skillUnit.Size))
		{
			for(int i = 1;;i++)
			{
				int c = col - i;
				int r = row + 1 + i;
				if(c < 0 || r >= GamePlayManager.F_ROW) break;
				AddRangeField(c, r);
			}
			for(int i = 1;;i++)
			{
				int c = col + 1 + i;
				int r = row - i;
				if(c >= GamePlayManager.F_COL || r < 0) break;
				AddRangeField(c, r);
			}
		}
		else
		{
			for(int i = 1;;i++)
			{
				int c = col - i;
				int r = row + i;
				if(c < 0 || r >= GamePlayManager.F_ROW) break;
				AddRangeField(c, r);
			}
			for(int i = 1;;i++)
			{
				int c = col + i;
				int r = row - i;
				if(c >= GamePlayManager.F_COL || r < 0) break;
				AddRangeField(c, r);
			}
		}
	}

	/// <summary>
	/// Every board cell is offered to SkillController.CheckRangeMask, which calls back to add the
	/// cell when it passes.
	/// </summary>
	public void AllAction(int col, int row, int option = 0)
	{
		for(int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for(int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				SkillController.CheckRangeMask(i, j, () =>
				{
					AddRangeField(i, j);
				}, skillModel, unitRoot, true, false, skillUnit.Stand, skillUnit.Size);
			}
		}
	}

	#endregion trace action

	#endregion API

	#region pause

	/// <summary>
	/// Pauses or resumes each non-null view of a unit view root; a null root or array is skipped.
	/// </summary>
	private void PauseUnitViews(UnitViewRootController unitViewRoot, bool pause)
	{
		if(unitViewRoot != null)
		{
			UnitViewController[] unitViews = unitViewRoot.UnitViews;
			if(unitViews != null)
			{
				for(int i = 0; i < unitViews.Length; i++)
				{
					UnitViewController unitView = unitViews[i];
					if(unitView != null)
					{
						unitView.Pause(pause);
					}
				}
			}
		}
	}

	/// <summary>
	/// Units in the active list are skipped: moved units in AI mode, target units for the player,
	/// matched by their own cell.
	/// </summary>
	private void PauseAnimation()
	{
		// Switches the phase from Effect to Select as the board settles into the moving state.
		GamePlayManager.Instance.SkillMovingPhase = (int)FieldRootController.SkillMovePhase.Select;
		List<UnitController> playerUnits = unitRoot.GetPlayerUnits(false, false);
		for(int i = 0; i < playerUnits.Count; i++)
		{
			UnitController unit = playerUnits[i];
			// The remaining units, the field, the GUI views, drop items, turn warning, the
			// remaining-turn display, auto play and the multiplayer parts are then paused.
			if(GetTargetUnitIndex((isAI ? baseMovedUnitsInfo : baseTargetUnitsInfo), unit.Col, unit.Row) >= 0)
			{
				continue;
			}
			unit.PauseAnimation();
		}
		List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
		for(int i = 0; i < enemyUnits.Count; i++)
		{
			UnitController unit = enemyUnits[i];
			if(GetTargetUnitIndex((isAI ? baseMovedUnitsInfo : baseTargetUnitsInfo), unit.Col, unit.Row) >= 0)
			{
				continue;
			}
			unit.PauseAnimation();
		}
		fieldRoot.PauseAnimation(true, skillModel.kind);
		GameMainController gameMain = (fieldRoot.GameMain as GameMainController);
		if(gameMain != null)
		{
			GameGuiController gameGui = gameMain.GuiController;
			if(gameGui != null)
			{
				PauseUnitViews(gameMain.GuiController.GetActiveUnitView(), true);
				PauseUnitViews(gameMain.GuiController.GetEnemyUnitView(), true);
			}
			DropItemRootController dropItemRoot = gameMain.DropItemRoot;
			if(dropItemRoot != null)
			{
				dropItemRoot.Pause(true);
			}
			TurnWarningBaseController turnWarning = gameMain.TurnWarning;
			if(turnWarning != null)
			{
				turnWarning.Pause(true);
			}
			IZanTurn zanTurn = gameMain.ZanTurn;
			if(zanTurn != null)
			{
				zanTurn.Pause(true);
			}
		}
		AutoPlayModule.Instance.Pause(true);
		if(GamePlayManager.Instance.IsMpMode)
		{
			gameMain.PauseStampAndYellButton(true);
			MpBattlerRootController mpBattlerRoot = MpManager.Instance.BattlerRoot;
			if(mpBattlerRoot != null)
			{
				mpBattlerRoot.Pause(true, 0);
			}
		}
	}

	/// <summary>
	/// Mirror of PauseAnimation, except that dead units and units in a grave are not resumed.
	/// </summary>
	private void PlayAnimation()
	{
		List<UnitController> playerUnits = unitRoot.GetPlayerUnits(false, false);
		for(int i = 0; i < playerUnits.Count; i++)
		{
			UnitController unit = playerUnits[i];
			if(unit.Dead == false && unit.Grave == false)
			{
				unit.PlayAnimation();
			}
		}
		List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
		for(int i = 0; i < enemyUnits.Count; i++)
		{
			UnitController unit = enemyUnits[i];
			if(unit.Dead == false && unit.Grave == false)
			{
				unit.PlayAnimation();
			}
		}
		fieldRoot.PauseAnimation(false, skillModel.kind);
		GameMainController gameMain = (fieldRoot.GameMain as GameMainController);
		if(gameMain != null)
		{
			GameGuiController gameGui = gameMain.GuiController;
			if(gameGui != null)
			{
				PauseUnitViews(gameMain.GuiController.GetActiveUnitView(), false);
				PauseUnitViews(gameMain.GuiController.GetEnemyUnitView(), false);
			}
			DropItemRootController dropItemRoot = gameMain.DropItemRoot;
			if(dropItemRoot != null)
			{
				dropItemRoot.Pause(false);
			}
			TurnWarningBaseController turnWarning = gameMain.TurnWarning;
			if(turnWarning != null)
			{
				turnWarning.Pause(false);
			}
			IZanTurn zanTurn = gameMain.ZanTurn;
			if(zanTurn != null)
			{
				zanTurn.Pause(false);
			}
		}
		AutoPlayModule.Instance.Pause(false);
		if(GamePlayManager.Instance.IsMpMode)
		{
			gameMain.PauseStampAndYellButton(false);
			MpBattlerRootController mpBattlerRoot = MpManager.Instance.BattlerRoot;
			if(mpBattlerRoot != null)
			{
				mpBattlerRoot.Pause(false, 0);
			}
		}
	}

	#endregion pause

	#region se

	/// <summary>
	/// The looping sound runs only in the three interactive phases, so entering Finish stops it.
	/// </summary>
	bool CanPlayPlayingSe
	{
		get
		{
			return (actionType == (int)ActionType.NoTarget ||
			        actionType == (int)ActionType.Select ||
			        actionType == (int)ActionType.AI);
		}
	}

	/// <summary>
	/// At timeScale 2 the 0.8 s wait becomes 1.6 game seconds, still 0.8 real seconds, keeping the
	/// interval fixed in real time.
	/// </summary>
	void ReservePlayPlayingSe()
	{
		if(CanPlayPlayingSe == false)
		{
			return;
		}

		float wait = PLAYING_SE_INTERVAL;
		//timeScaleが0の時はInvokeは呼ばれないのでスキル再生中（timseScaleが0以上の時）にSEを再生するように考慮いたします。
		//細かいですが２回呼ばれるので、Invokeの時間をtimeScale分短くもいたします。
		if(Time.timeScale > 0f){
			wait = wait * Time.timeScale;		
		}
		Invoke("PlayPlayingSe", wait);
	}

	/// <summary>
	/// Plays one sound and schedules the next via Invoke; the loop stops when the phase check
	/// fails.
	/// </summary>
	void PlayPlayingSe()
	{
		if(CanPlayPlayingSe == false)
		{
			return;
		}
		SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.SkillMovePlaying));

		ReservePlayPlayingSe();
	}

	#endregion se
}

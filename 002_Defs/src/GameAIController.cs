/*
 * Runs one side's automated turn on a grid battlefield. Build picks an ordered list of GameAI
 * strategies. StartMoveAndChainAI runs them over fresh board snapshots to choose one unit's move,
 * then queues the units whose skills chain after it. StartTurn and Update animate that move and
 * report back through a callback. Large units, awakening transforms and skill firing are separate
 * callback-driven queues or stacks, each drained step by step before the caller's finish action
 * runs. Shared fields such as fromIndex, goToIndex, targetUid and chainSkillDoUnits pass state
 * between calls, so StartMoveAndChainAI must run before StartTurn and PlayChainSkill.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

// メインAI
//---------------------------------------------------------------
public class GameAIController : GameMainSubController
//---------------------------------------------------------------
{
	private static readonly string TAG = "GameAIController";

	//===========================================================
	//	変数.
	//===========================================================

	/// <summary> ユニットルート. </summary>
	private UnitRootController unitRoot;
	/// <summary> フィールドルート. </summary>
	private FieldRootController fieldRoot;

	/// <summary> 使用可能スキル有無確認用キュー. </summary>
	private Queue<UnitController> skillQue = new Queue<UnitController>();
	/// <summary> 終了メソッド. </summary>
	private Action finishChainSkill = null;

	/// <summary>
	/// Skill checkers built in Start; their order matters because JudgeAndUseSkill and
	/// SetChainSkill stop at the first one whose DoAction returns true.
	/// </summary>
	private GameAISkill[] aiSkills = null;

	/// <summary> 移動中のユニットのインスタンスID. ユニットの停止中に移動を指示しないための対策. </summary>
	private int moveUid = 0;

	/// <summary> AIモード. </summary>
	private AI_MODE aiMode;

	/// <summary> 移動中を示すフラグ. </summary>
	private bool isMoveAnimation = false;
	/// <summary> 移動アニメーション実行用タイマー. </summary>
	private float moveAnimationTimer = 0f;
	/// <summary> 移動用アニメーション実行用時間. </summary>
	private float moveAnimationTime = 0.3f;

	/// <summary>
	/// Replaced in Start; StartTurn uses it as the target spacing between move sound effects.
	/// </summary>
	private float moveSETime = 0.28f;
	/// <summary>
	/// Set by StartTurn so move sounds are spaced evenly over the whole animation; MoveSEPlay uses
	/// it as the lockout delay.
	/// </summary>
	private float moveSEIntervalTime = 0f;

	/// <summary> スキル使用対象のユニットインスタンスID. </summary>
	private int targetUid = 0;

	/// <summary>
	/// Grid cells of the chosen move, set by StartMoveAndChainAI or SetGotoFromIndex; equal cells
	/// mean the unit stays put.
	/// </summary>
	private GameUtility.Number2 fromIndex = GameUtility.Number2.Empty;
	private GameUtility.Number2 goToIndex = GameUtility.Number2.Empty;

	/// <summary>
	/// Local positions read from FiledDefaultPos for the two cells; MoveAnimation interpolates
	/// between them.
	/// </summary>
	private Vector2 fromVec2 = Vector2.zero;
	private Vector2 toVec2 = Vector2.zero;

	/// <summary> 移動対象となるオブジェクト. </summary>
	private GameObject moveObj = null;

	/// <summary> ターン終了通知用メソッド. </summary>
	private Action finish = null;

	/// <summary> 陣営取得用メソッド. </summary>
	public GameUtility.UnitStand stand;

	/// <summary> 移動中チェック. </summary>
	private bool isMove = false;
	
	/// <summary> 移動SE再生中フラグ. </summary>
	private bool isMoveSEPlaying = false;

	/// <summary>
	/// Called once DoLargeSkill has emptied largeSkillStack.
	/// </summary>
	private Action finishLargeSkill = null;

	/// <summary>
	/// Large units allowed to use their skill this turn, keyed by Uid so a unit can be stored only
	/// once.
	/// </summary>
	private Dictionary<int, UnitController> useLargeSkill = new Dictionary<int, UnitController>(UnityUtility.IntComparer);
	private Stack<UnitController> largeSkillStack = new Stack<UnitController>();
	/// <summary>
	/// Supplied by the caller; it receives the continuation that pops the next large unit, so it
	/// must call that continuation or the sequence stops.
	/// </summary>
	private Action<Action> nextLargeSkill = null;

	/// <summary> AIリスト. </summary>
	private GameAI[] aiList;
	/// <summary> 一回目は攻撃をしないようにするフラグ. </summary>
	private bool isFirstNoAttack;

	/// <summary>
	/// Called once every queued awakening transform has been tried.
	/// </summary>
	private Action awakenTransNext = null;
	private Queue<int> awakenTransUidQue = new Queue<int>();

	/// <summary> プレイヤーのAI利用時のスキル使用中のハンドラ. </summary>
	private Action<UnitController, bool, Action<UnitController>> playerAIskillUseAction = null;

	/// <summary> 終了メソッド. </summary>
	private Action finishFireSkill = null;
	/// <summary> 終了メソッド. </summary>
	private Action nextFireSkill = null;

	/// <summary> チェーンスキル発動カウント. </summary>
	private int chainSkillCount = 0;
	/// <summary>
	/// One pending chain entry. col/row record the grid cell it came from so a cell is never queued
	/// twice. isAlreadyManualSet marks player units whose SkillReady order was set beforehand and
	/// must be kept by DoChainSkill.
	/// </summary>
	private struct ChainSkillQueueInfo
	{
		public UnitController unit;
		public bool isAwakenSkill;
		public bool isAlreadyManualSet;
		public int col;
		public int row;
	}
	/// <summary>
	/// チェーンスキル発生キュー.
	/// </summary>
	private List<ChainSkillQueueInfo> chainSkillDoUnits = new List<ChainSkillQueueInfo>();

	/// <summary>
	/// Reused buffers, so repeated calls avoid allocating new lists.
	/// </summary>
	private List<GameAISkill> skills_Start = new List<GameAISkill>(16);
	private List<UnitController> setupLargeUnitAI_lUnits = new List<UnitController>(8);

	//===========================================================
	//	MonoBehaviourフック処理.
	//===========================================================

	private void OnDestroy()
	{
		// Drops the turn-end callback that MoveAnimation would otherwise invoke.
		this.finish = null;
	}

	protected override void Start()
	{
		base.Start();

		// Depends on GamePlayManager.MType, which must be non-zero.
		this.moveSETime = 1.12f / GamePlayManager.MType;

		this.unitRoot = gameMain.UnitRoot;
		this.fieldRoot = gameMain.FieldRoot;

		// Cleared first so aiSkills holds exactly one instance of each checker.
		this.skills_Start.Clear();
		this.skills_Start.Add(new GameAISkillAttack(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillRecovery(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillBuffUp(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillBuffDown(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillBindArrow(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillCharge(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillMovingAttack(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillGravity(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillHpRev(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillTurnUp(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillTripleBuffDebuff(unitRoot, fieldRoot));
		this.skills_Start.Add(new GameAISkillMove(unitRoot, fieldRoot));
		// Snapshot of the list; entries checked earlier win when several skills would apply.
		this.aiSkills = this.skills_Start.ToArray();
	}

	//===========================================================
	//	大型ユニットの特殊処理.
	//===========================================================

	/// <summary>
	/// 行動を起こさせる大型ユニットの選択.
	/// </summary>
	public void SetupLargeUnitAI()
	{
		// Resets the per-turn large-unit state before anything else, so an early return leaves no
		// large unit selected and no move restriction.
		this.useLargeSkill.Clear();
		this.moveUid = 0;
		List<UnitController> units = this.unitRoot.GetEnemyUnits(false);
		List<UnitController> lUnits = this.setupLargeUnitAI_lUnits;
		lUnits.Clear();
		for (int i = 0; i < units.Count; i++)
		{
			// Units come from GetEnemyUnits but are filtered by this.stand, so only large units of
			// the side this controller runs are kept.
			if (UnityUtility.isLarge(units[i].Size) && units[i].Stand == this.stand)
			{
				lUnits.Add(units[i]);
			}
		}
		if (lUnits.Count == 0)
		{
			return;
		}
		// Rotation: the first large unit whose Uid differs from BeforeLargeUnit acts, and the last
		// unit is accepted regardless. With units A, B, C and BeforeLargeUnit = A, B is chosen and
		// stored next time. Units not chosen still use their skill if their large-skill priority
		// is High.
		UnitController turnUseUnit = null;
		for (int i = 0; i < lUnits.Count; i++)
		{
			UnitController unit = lUnits[i];
			if (turnUseUnit == null)
			{
				if (i == (lUnits.Count - 1) || unit.Uid != GamePlayManager.Instance.BeforeLargeUnit)
				{
					turnUseUnit = unit;
					this.useLargeSkill[unit.Uid] = unit;
					continue;
				}
			}

			if (unit.GetLargeSkillPriority() == UnitController.SkillPriority.Hight)
			{
				this.useLargeSkill[unit.Uid] = unit;
			}
		}
		if (turnUseUnit == null)
		{
			return;
		}
		// Remembered so the next turn prefers a different large unit.
		GamePlayManager.Instance.BeforeLargeUnit = turnUseUnit.Uid;

		// 行動させます.
		if (aiMode == AI_MODE.Alter)
		{
			// In Alter mode, StartMoveAndChainAI limits the move choice to this unit's seed.
			this.moveUid = turnUseUnit.Uid;
		}

		// パス数を加算します.
		turnUseUnit.AddPassTurn();
	}

	/// <summary>
	/// 大型ユニットのスキルの実行.
	/// </summary>
	public void PlayLargeSkill(Action<Action> next, Action finish)
	{
		// Units are popped in reverse of the order they were pushed; null entries are skipped.
		this.largeSkillStack.Clear();
		this.nextLargeSkill = next;
		this.finishLargeSkill = finish;
		foreach (var unit in this.useLargeSkill.Values)
		{
			if (unit != null)
			{
				this.largeSkillStack.Push(unit);
			}
		}
		this.DoLargeSkill();
	}
	/// <summary>
	/// 大型ユニットのスキルの実行.
	/// </summary>
	private void DoLargeSkill()
	{
		if (this.largeSkillStack.Count > 0)
		{
			UnitController unit = this.largeSkillStack.Pop();
			// 状態変化が生きている場合は空のスキルをセットします.
			var oneData = unit.GetOneTimeData();
			var isLivingTrans = (oneData != null && LUnitOptModel.IsLivingTransformFlg(oneData.flg));
			// A unit acts if it is alive, out of the grave and has a living-transform flag in its
			// one-time data, or if SkillOK is set. Otherwise it is skipped synchronously.
			if ((isLivingTrans == true && unit.Dead == false && unit.Grave == false) || unit.SkillOK == true)
			{
				// Chain: the skill finishes, then a 0.2 s wait that also holds until unitRoot
				// stops playing, then nextLargeSkill gets DoLargeSkill as its continuation.
				unit.OnSkill((_unit) =>
				{
					this.WaitAction(0.2f, () =>
					{
						this.nextLargeSkill(() => { this.DoLargeSkill(); });
					});
				});
			}
			else
			{
				this.DoLargeSkill();
			}
		}
		else
		{
			// Even with zero delay this goes through DoWaitAction, so finishLargeSkill waits until
			// unitRoot stops playing.
			this.WaitAction(0f, ()=>
			{
				this.finishLargeSkill();
			});
		}
	}

	/// <summary>
	/// 存命状態及び状態変化がある大型敵キャラが残っているか.
	/// </summary>
	/// <returns></returns>
	public bool HasLivingTransformLargeBosses()
	{
		// Looks only at the large units chosen for this turn by SetupLargeUnitAI, not at every
		// large unit on the field.
		foreach (UnitController unit in this.useLargeSkill.Values)
		{
			if (unit != null)
			{
				if (unit.Model.IsLivingTransform == true)
				{
					return true;
				}
			}
		}
		return false;
	}

	//===========================================================
	//   共通処理.
	//===========================================================

	/// <summary>
	/// 指定時間待機.
	/// </summary>
	private void WaitAction(float delayTime, Action action)
	{
		this.StartCoroutine(this.DoWaitAction(delayTime, action));
	}
	/// <summary>
	/// 指定時間待機コルーチンメソッド.
	/// </summary>
	private IEnumerator DoWaitAction(float delayTime, Action action)
	{
		// After the fixed delay, polls once per frame until unitRoot reports that nothing is
		// playing; a null action just ends the wait.
		yield return new WaitForSeconds(delayTime);
		while (unitRoot.UnitPlayingOld == true)
		{
			yield return new WaitForEndOfFrame();
		}
		if (action != null)
		{
			action();
		}
	}

	//===========================================================
	//   更新.
	//===========================================================

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		MoveAnimation(deltaTime);
	}

	/// <summary>
	/// 移動アニメーション処理.
	/// </summary>
	private void MoveAnimation(float deltaTime)
	{
		// Idle until StartTurn sets isMoveAnimation.
		if (!this.isMoveAnimation)
		{
			return;
		}
		
		this.moveAnimationTimer += deltaTime;
		if (this.moveAnimationTimer < this.moveAnimationTime)
		{
			// Ease-out curve, sin(90° × t/T). At half time, t/T = 0.5 gives sin 45° ≈ 0.707, so
			// the unit is already about 71% of the way there.
			float res = Mathf.Sin(90f * this.moveAnimationTimer / this.moveAnimationTime * Mathf.Deg2Rad);
			Vector2 pos = Vector2.Lerp(this.fromVec2, this.toVec2, res);
			this.moveObj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
			MoveSEPlay();
		}
		else
		{
			// Finishes the move. The grid swap in unitRoot happens only when the cells differ.
			// firstMove repeats the enclosing test, so it is true whenever ChangeUnits runs here.
			this.moveAnimationTimer = 0f;
			this.isMoveAnimation = false;

			var unit = this.moveObj.GetComponent<UnitController>();

			// FieldRoot上でのUnitListの位置情報を更新
			if (this.fromIndex.col != this.goToIndex.col || this.fromIndex.row != this.goToIndex.row)
			{
				bool firstMove = (this.fromIndex.col != this.goToIndex.col || (this.fromIndex.row != this.goToIndex.row));
				this.unitRoot.ChangeUnits(this.fromIndex.col, this.fromIndex.row, this.goToIndex.col, this.goToIndex.row, firstMove);
			}
			
			unit.OffMove(true);
			// finish is invoked, then cleared.
			if (this.finish != null)
			{
				finish();
				finish = null;
			}
		}
	}

	private void MoveSEPlay()
	{
		// Plays the move sound at most once per moveSEIntervalTime. The flag is released by Invoke
		// using a method name string, so renaming OffMoveSEFlag breaks the lockout.
		if (this.isMoveSEPlaying)
		{
			return;
		}
		SoundManager.Instance.PlayMove();
		this.isMoveSEPlaying = true;
		Invoke("OffMoveSEFlag", moveSEIntervalTime);
	}

	private void OffMoveSEFlag()
	{
		this.isMoveSEPlaying = false;
	}

	/// <summary>
	/// Lifts the large-unit move restriction only when the given uid is the one currently
	/// restricted.
	/// </summary>
	public void ClearMoveUid(int uid)
	{
		if (uid == moveUid)
		{
			moveUid = 0;
		}
	}

	/// <summary>
	/// Builds a F_COL × F_ROW snapshot of the board, with null for empty cells. GameAI.MoveUnits
	/// rearranges this array in SetChainSkill, so each caller builds its own copy.
	/// </summary>
	private AIUnit[,] CreateUnitDatas()
	{
		AIUnit[,] data = new AIUnit[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				UnitController unit = this.unitRoot.GetUnitController(i, j);
				if (unit != null)
				{
					AIUnit ainit = new AIUnit(unit, this.unitRoot.GetUnitIndex(i, j));
					data[i, j] = ainit;
				}
				else
				{
					data[i, j] = null;
				}
			}
		}
		return data;
	}

	/// <summary>
	/// True where a visible field item lies on the cell.
	/// </summary>
	private bool[,] CreateFieldItems()
	{
		bool[,] items = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				items[i, j] = this.fieldRoot.ExistVisibleFieldItem(i, j);
			}
		}
		return items;
	}

	/// <summary>
	/// Null where fieldRoot has no controller for the cell.
	/// </summary>
	private FieldController[,] CreateFields()
	{
		FieldController[,] fields = new FieldController[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				FieldController field = this.fieldRoot.GetFieldController(i, j);
				if (field != null)
				{
					fields[i, j] = field;
				}
			}
		}
		return fields;
	}

	//===========================================================
	//   Build.
	//===========================================================

	private delegate void GameAIBuildAction(List<GameAI> list);

	/// <summary>
	/// プレイヤー用ビルド処理.
	/// </summary>
	public void BuildPlayer(Action<UnitController, bool, Action<UnitController>> _playerAIskillUseAction)
	{
		// Build resets playerAIskillUseAction to null, so the handler must be assigned after
		// Build, as here.
		this.Build(AI_TYPE.Player);
		this.playerAIskillUseAction = _playerAIskillUseAction;
	}

	/// <summary>
	/// ビルド.
	/// </summary>
	public void Build(AI_TYPE type, AI_MODE mode = AI_MODE.Normal)
	{
		// Replaces aiMode, aiList and isFirstNoAttack; the previous strategy list is discarded.
		this.aiMode = mode;
		
		// AIリスト生成
		List<GameAI> list = new List<GameAI>();

		this.playerAIskillUseAction = null;

		// Indexed by (int)type, so entry order must follow AI_TYPE's values; a value outside 0–8
		// throws IndexOutOfRangeException. The BuildPlayer entry binds to the List<GameAI>
		// overload through the delegate signature.
		GameAIBuildAction[] buildActions = new GameAIBuildAction[9]{
			BuildLeader,  // AI_TYPE.Leader.
			BuildCombo,   // AI_TYPE.Combo.
			BuildNormal,  // AI_TYPE.Normal.
			BuildEasy,    // AI_TYPE.Easy.
			BuildLarge,   // AI_TYPE.Large.
			BuildHard,    // AI_TYPE.Hard.
			BuildVeryHard,// AI_TYPE.VeryHard.
			BuildMove,    // AI_TYPE.OnlyMove.
			BuildPlayer,  // AI_TYPE.Player.
		};
		GameAIBuildAction action = buildActions[(int)type];
		if (action != null)
		{
			action(list);
		}

		this.aiList = list.ToArray();
	}

	/// <summary>
	/// Each Build* method adds strategies in the order StartMoveAndChainAI runs them and sets
	/// isFirstNoAttack. Only BuildEasy sets it to true.
	/// </summary>
	private void BuildMove(List<GameAI> list)
	{
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}
	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildLeader(List<GameAI> list)
	{
		// Leader and Combo build identical lists.
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxCombo());
		list.Add(new GameAIMaxAttacker());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildCombo(List<GameAI> list)
	{
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxCombo());
		list.Add(new GameAIMaxAttacker());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildVeryHard(List<GameAI> list)
	{
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxCombo());
		list.Add(new GameAIReceiveMinCombo());
		list.Add(new GameAIMaxAttackerOverPlayer());
		list.Add(new GameAIFendAttack());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildHard(List<GameAI> list)
	{
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxCombo());
		list.Add(new GameAIFendAttack());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMaxAttacker());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildNormal(List<GameAI> list)
	{
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxAttacker());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildEasy(List<GameAI> list)
	{
		// The only build that sets isFirstNoAttack, so on the first turn GameAINoAttacker filters
		// candidates before these run.
		list.Add(new GameAINoCombo());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = true;
	}

	/// <summary>
	/// ユニットビルド.
	/// </summary>
	private void BuildLarge(List<GameAI> list)
	{
		// Large builds have a single strategy and no fallback move AI, so when it returns null the
		// choice falls to GameAIRandom.
		list.Add(new GameAIMaxAttacker());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// プレイヤーユニットビルド.
	/// </summary>
	private void BuildPlayer(List<GameAI> list)
	{
		// The widest list; it is the only build that includes GameAIItem.
		list.Add(new GameAIKillUnit());
		list.Add(new GameAIMaxCombo());
		list.Add(new GameAIReceiveMinCombo());
		list.Add(new GameAIMaxAttackerOverPlayer());
		list.Add(new GameAIFendAttack());
		list.Add(new GameAIItem());
		list.Add(new GameAIFarToNearMove());
		list.Add(new GameAIMove());
		this.isFirstNoAttack = false;
	}

	/// <summary>
	/// Tutorial1.
	/// </summary>
	private void Tutorial1(List<GameAI> list)
	{
		list.Add(new GameAITutorial01());
		this.isFirstNoAttack = false;
	}

	//===========================================================
	//   StartMoveAndChainAI.
	//===========================================================

	private delegate void MoveUnitDelegate(int col, int row);

	/// <summary>
	/// 移動中.
	/// </summary>
	public bool IsMove { get { return this.isMove; } }
	/// <summary>
	/// 移動中.
	/// </summary>
	public int StartMoveAndChainAI(GameAISeed[] seeds, bool isFirstTurn)
	{
		// Fresh snapshots for this decision; units is later mutated by SetChainSkill.
		AIUnit[,] units = this.CreateUnitDatas();
		bool[,] items = this.CreateFieldItems();
		FieldController[,] fields = this.CreateFields();

		// 大型ユニットの管理を思慮して行動を指示するユニットを限定する
		if (this.moveUid > 0)
		{
			// When a large unit is restricted to act, only its seed is kept. If no seed matches
			// moveUid, all seeds stay.
			GameAISeed[] lSeeds = new GameAISeed[1];
			int lSeedsNum = 0;
			for (int i = 0; i < seeds.Length; i++)
			{
				var seed = seeds[i];
				if (this.moveUid == seed.unit.Uid)
				{
					lSeedsNum++;
					lSeeds[0] = seed;
					break;
				}
			}
			if (lSeedsNum > 0)
			{
				seeds = lSeeds;
			}
		}

		// 行動決定！
		GameAIResult[] results = null;
		// On an easy AI's first turn these results become the input of every later strategy.
		if (this.isFirstNoAttack && isFirstTurn)
		{
			GameAI ai = new GameAINoAttacker();
			ai.SetUp(items, fields, this.stand);
			results = ai.DoAction(seeds, units);
		}
		// Each strategy narrows the previous non-null result set. One that returns null leaves the
		// set unchanged. For example, if KillUnit returns null and MaxAttacker returns 3 results,
		// FarToNearMove chooses among those 3.
		if (this.aiList != null)
		{
			for (int i = 0; i < this.aiList.Length; i++)
			{
				// 行動決定
				GameAI ai = this.aiList[i];
				ai.SetUp(items, fields, this.stand);
				GameAIResult[] lResults = null;
				if (results == null)
				{
					lResults = ai.DoAction(seeds, units);
				}
				else
				{
					lResults = ai.DoAction(results, units);
				}
				if (lResults != null)
				{
					results = lResults;
				}
			}
		}
		// Fallback when every strategy returned null.
		if (results == null)
		{
			GameAI ai = new GameAIRandom();
			ai.SetUp(items, fields, this.stand);
			results = ai.DoAction(seeds, units);
		}
		// One remaining candidate is picked with the AI random key.
		int resultsIndex = Mathfx.Range(
			Mathfx.Rkey.AI,
			0,
			results.Length);
		GameAIResult seed2 = results[resultsIndex];

		// 移動から格納
		this.fromIndex = seed2.fromIndex;
		this.goToIndex = seed2.toIndex;

		// NPCのパス数加算
		this.targetUid = seed2.unit.Uid;
		// Only normal-size units add a pass turn here; large units do so in SetupLargeUnitAI.
		if (UnityUtility.isNormal(seed2.unit.Size)) seed2.unit.AddPassTurn();

		// 移動するかどうかの判定
		this.isMove = ((this.fromIndex.col != this.goToIndex.col) || (this.fromIndex.row != this.goToIndex.row));

		// さらにCharge等の連鎖スキル (USER_XX,ENEMY_XX) がつかえるかどうか計算
		this.chainSkillDoUnits.Clear();

		// プレイヤーの場合
		bool hadMovedUnits = false;
		// The snapshot is moved once (hadMovedUnits). Awakening chains are tried first, and normal
		// skills only if no awakening chain was queued. Enemies chain only when IsEnemyUseSkill is
		// on, and awakening skills only when IsEnemyUseAwakenSkill is on as well.
		if (UnityUtility.isPlayer(this.stand))
		{
			if (!this.SetChainSkill(seed2, units, ref hadMovedUnits, true))
			{
				// 通常EXスキル実行
				this.SetChainSkill(seed2, units, ref hadMovedUnits, false);
			}
		}
		// 敵キャラの場合はスキル実行ONだったら
		else if (GamePlayManager.Instance.IsEnemyUseSkill)
		{
			// 覚醒スキル使用ONだったら
			if (GamePlayManager.Instance.IsEnemyUseAwakenSkill)
			{
				if (!this.SetChainSkill(seed2, units, ref hadMovedUnits, true))
				{
					// 通常EXスキル実行
					this.SetChainSkill(seed2, units, ref hadMovedUnits, false);
				}
			}
			else
			{
				// 通常EXスキル実行
				this.SetChainSkill(seed2, units, ref hadMovedUnits, false);
			}
		}

		return targetUid;
	}

	/// <summary>
	/// Always true, so the SkillOK == false early exits below never trigger.
	/// </summary>
	private bool SkillOK { get { return true; } }

	public void PlayAwakenTrans(Action whenNext)
	{
		this.awakenTransUidQue.Clear();
		this.awakenTransNext = whenNext;

		// Only living, non-grave, normal-size units with canAwakenTrans are queued.
		List<UnitController> lUnits = UnityUtility.isPlayer(stand) ? unitRoot.GetPlayerUnits(false) : unitRoot.GetEnemyUnits(false);

		if (lUnits != null)
		{
			for (int i = 0; i < lUnits.Count; i++)
			{
				UnitController unit = lUnits[i];
				if (unit == null || unit.Dead || unit.Grave || UnityUtility.isNotNormal(unit.Size) || unit.canAwakenTrans == false)
				{
					continue;
				}
				awakenTransUidQue.Enqueue(unit.Uid);
			}
		}

		this.DoAwakenTrans();
	}

	private void DoAwakenTrans()
	{
		if (awakenTransUidQue.Count > 0)
		{
			bool hasNextEnable = false;
			int skillUseUnitUid = awakenTransUidQue.Dequeue();
			// The unit is looked up again by Uid because it may be gone by now. DoAwaken receives
			// DoAwakenTrans as continuation; units that can't pay the cost from their stand's
			// AwkPoint are skipped synchronously.
			UnitController unit = unitRoot.GetUnitController(skillUseUnitUid);
			if (unit != null && GamePlayManager.Instance.AwkPoint[(int)unit.Stand] >= unit.Model.AwakenCost)
			{
				hasNextEnable = true;
				this.gameMain.DoAwaken(skillUseUnitUid, DoAwakenTrans);
			}

			if (!hasNextEnable)
			{
				DoAwakenTrans();
			}
		}
		else
		{
			// Must be non-null when the queue empties.
			this.awakenTransNext();
		}
	}

	public void MakeQueueAndJudgeOfSkillUsableUnits(Action whenNext, Action whenEnd, bool isAwakenSkill)
	{
		if ((isAwakenSkill == false) && this.SkillOK == false)
		{
			whenEnd();
			return;
		}

		this.skillQue.Clear();
		this.nextFireSkill = whenNext;
		this.finishFireSkill = whenEnd;

		List<UnitController> lUnits = UnityUtility.isPlayer(stand) ? unitRoot.GetPlayerUnits(false) : unitRoot.GetEnemyUnits(false);

		if (lUnits != null)
		{
			for (int i = 0; i < lUnits.Count; i++)
			{
				UnitController unit = lUnits[i];
				// Normal skills need SkillOK and HasSkill. Awakening skills need AwakenSkillOK, an
				// affordable cost and HasAwakenSkill1. Dead, grave and non-normal units are always
				// excluded.
				if (unit.Dead || unit.Grave || UnityUtility.isNotNormal(unit.Size) || ((isAwakenSkill == false) && (!unit.SkillOK)
					|| ((isAwakenSkill == true) && ((!unit.AwakenSkillOK) || (!unit.canFireAwakenSkillCost)))
					|| ((isAwakenSkill == true) && !unit.Model.HasAwakenSkill1())
					|| ((isAwakenSkill == false) && !unit.Model.HasSkill())
					))
				{
					continue;
				}
				// Player units already ordered by the chain (SkillReady > 0) are left out.
				if (UnityUtility.isPlayer(stand) && unit.SkillReady > 0)
				{
					continue;
				}

				skillQue.Enqueue(unit);
			}
		}
		

		JudgeAndUseSkill(isAwakenSkill);
	}

	public void DoJudgeQueuedSkillAndUse()
	{
		JudgeAndUseSkill(false);	
	}

	public void DoJudgeQueuedAwakenSkillAndUse()
	{
		JudgeAndUseSkill(true);
	}

	/// <summary>
	/// Handles one queued unit per call. It continues through callbacks or by recursion, and calls
	/// finishFireSkill once the queue is empty.
	/// </summary>
	private void JudgeAndUseSkill(bool isAwakenSkillJudge = false)
	{
		if (skillQue.Count > 0)
		{
			// テスト生成
			AIUnit[,] units = CreateUnitDatas();

			// スキルユニットをdeque
			UnitController unit = skillQue.Dequeue();

			// 発動判定
			bool hasSkill = false;
			// Awakening judgments are always enabled. For normal ones, a unit without SkillOK
			// stays disabled, a non-charging unit is enabled, and a charging unit with ChargeLv >
			// 0 rolls a chance.
			bool isEnableToUseSkill = isAwakenSkillJudge;

			// 覚醒以外のスキル判定
			if (!isAwakenSkillJudge && unit.SkillOK)
			{
				// 敵が使用
				if (unit.SkillCharging)
				{
					// チャージスキルかどうか計算
					if (unit.Model.ChargeLv > 0)
					{
						int chance = 0;
						// At max charge the skill always fires. Otherwise level 1 gives 33, 2
						// gives 50, 3 gives 75 and higher levels give 80. Random.Range(0, 100)
						// yields 0–99, so chance 50 fires when the roll is 0–49, that is half the
						// time.
						if (unit.Model.ChargeMaxLv == unit.Model.ChargeLv)
						{
							isEnableToUseSkill = true;
						}
						else
						{
							switch (unit.Model.ChargeLv)
							{
								case 0:
									chance = 0;

									break;
								case 1:
									chance = 33;
									
									break;
								case 2:
									chance = 50;
									break;
								case 3:
									chance = 75;
									break;
								default:
									chance = (unit.Model.ChargeMaxLv == unit.Model.ChargeLv) ? 100 : 80;
									break;
							}
							isEnableToUseSkill = ((chance) > UnityEngine.Random.Range(0, 100));
						}
					}

				}
				else
				{
					isEnableToUseSkill = true;
				}
			}

			// Only the first matching skill is considered. A match with a failed roll skips the
			// unit instead of trying other skills.
			if (AwakenSkillTpCheck(unit, isAwakenSkillJudge))
			{
				// スキル実行判定
				foreach (var skill in aiSkills)
				{
					// スキルが発動できるかどうかのチェック
					if (skill.DoAction(unit.Uid, units, false, 0, isAwakenSkillJudge))
					{
						if (isEnableToUseSkill)
						{
							hasSkill = true;
						}

						break;
					}
				}
			}

			if (hasSkill)
			{
				// In player auto-play the handler decides when to continue by calling the passed
				// continuation. Without a handler the next judgment runs at once.
				if (UnityUtility.isPlayer(stand) && AutoPlayModule.Instance.isAutoPlaying)
				{
					if (playerAIskillUseAction != null)
					{
						if (isAwakenSkillJudge)
							playerAIskillUseAction(unit, isAwakenSkillJudge, NextAwakenSkillJudge);
						else
							playerAIskillUseAction(unit, isAwakenSkillJudge, NextStaticSkillJudge);
					}
					else
					{
						if (isAwakenSkillJudge)
							NextAwakenSkillJudge(unit);
						else
							NextStaticSkillJudge(unit);
					}
				}
				else
				{
					if (isAwakenSkillJudge)
						unit.OnAwakenSkill(NextAwakenSkillJudge);
					else
						unit.OnSkill(NextStaticSkillJudge);
				}
			}
			else
			{
				// No usable skill, so the next queued unit is tried synchronously.
				JudgeAndUseSkill(isAwakenSkillJudge);
			}
		}
		else
		{
			finishFireSkill();
		}
	}

	/// <summary>
	/// Always passes for normal skills. Awakening skills need a non-zero AwakenSkill, an affordable
	/// cost and a non-zero remaining use count.
	/// </summary>
	private bool AwakenSkillTpCheck(UnitController unit, bool isAwakenSkillJudge)
	{
		bool ret = true;
		if (isAwakenSkillJudge)
		{
			if (unit.AwakenSkill != 0)
			{
				if (unit.canFireAwakenSkillCost == false)
				{
					ret = false;
				}
				else
				{
					ret = unit.AwakenSkillRestUseCount != 0;
				}
			}
			else
			{
				ret = false;
			}
		}
		return ret;
	}

	/// <summary>
	/// Without nextFireSkill the queue continues directly. With it, the caller continues by calling
	/// DoJudgeQueuedSkillAndUse or DoJudgeQueuedAwakenSkillAndUse.
	/// </summary>
	private void NextStaticSkillJudge(UnitController unit)
	{
		if (nextFireSkill == null)
		{
			DoJudgeQueuedSkillAndUse();
		}
		else
		{
			nextFireSkill();
		}
	}

	private void NextAwakenSkillJudge(UnitController unit)
	{
		if (nextFireSkill == null)
		{
			DoJudgeQueuedAwakenSkillAndUse();
		}
		else
		{
			nextFireSkill();
		}
	}

	/// <summary>
	/// チェーンスキルが使用できるユニットをチェック.
	/// </summary>
	/// <returns><c>true</c>, チェーンスキル可能, <c>false</c> チェーンスキル対象なし.</returns>
	private bool SetChainSkill(GameAIResult seed, AIUnit[,] units, ref bool hadMovedUnits, bool isAwakenSkill)
	{
		if ((isAwakenSkill == false) && this.SkillOK == false)
		{
			return false;
		}

		// 表示上だけ移動させる
		if (!hadMovedUnits)
		{
			// Applies the chosen move to the snapshot so chain checks see the board after the
			// move. The shared ref flag keeps the second call from moving it again.
			GameAI.MoveUnits(units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);

			// プレイヤーの場合は一回しか呼ばれない
			hadMovedUnits = true;
		}

		// プレイヤーカード用スキル確認
		if (UnityUtility.isPlayer(this.stand))
		{
			// For the player, units already given a SkillReady order are added first as manual
			// entries, then sorted by SkillReady ascending.
			for (int i = 0; i < GamePlayManager.F_COL; i++)
			{
				for (int j = 0; j < GamePlayManager.F_ROW; j++)
				{
					AIUnit unit = units[i, j];
					if (unit != null && this.stand == unit.unit.Stand && unit.unit.SkillReady > 0)
					{
						// 既に行動したリストに存在するか確認
						bool exist = false;
						for (int k = 0; k < chainSkillDoUnits.Count; k++)
						{
							if (this.chainSkillDoUnits[k].col == i)
							{
								if (this.chainSkillDoUnits[k].row == j)
								{
									// 発動済です
									exist = true;
									break;
								}
							}
						}
						if (exist)
						{
							continue;
						}

						// 行動キューに登録
						chainSkillDoUnits.Add(new ChainSkillQueueInfo { unit = unit.unit, isAwakenSkill = unit.unit.SkillReadyIsAwaken, isAlreadyManualSet = true, col = i, row = j });
					}
				}
			}

			// 行動キューを優先順でソートします
			this.chainSkillDoUnits.Sort((ChainSkillQueueInfo a, ChainSkillQueueInfo b) =>
			{
				return a.unit.SkillReady - b.unit.SkillReady;
			});
		}

		// 使用できるユニットを取得
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				AIUnit unit = units[i, j];
				// Same eligibility rules as MakeQueueAndJudgeOfSkillUsableUnits, checked over the
				// moved snapshot.
				if ((unit == null) || (this.stand != unit.unit.Stand) || unit.unit.Dead || unit.unit.Grave || UnityUtility.isNotNormal(unit.unit.Size) || ((isAwakenSkill == false) && !unit.unit.SkillOK) ||
					((isAwakenSkill == true) && ((!unit.unit.AwakenSkillOK) || (!unit.unit.canFireAwakenSkillCost))))
				{
					continue;
				}

				// プレイヤー
				if (UnityUtility.isPlayer(stand))
				{
					// 既に行動したリストに存在するか確認
					bool exist = false;
					// Player cells already queued as manual entries are skipped.
					for (int k = 0; k < this.chainSkillDoUnits.Count; k++)
					{
						if (this.chainSkillDoUnits[k].col == i)
						{
							if (this.chainSkillDoUnits[k].row == j)
							{
								// 発動済です
								exist = true;
								break;
							}
						}
					}
					if (exist)
					{
						continue;
					}
				}

				if (AwakenSkillTpCheck(unit.unit, isAwakenSkill))
				{
					foreach (var skill in this.aiSkills)
					{
						// スキルが発動できるかどうかのチェック
						if (skill.DoAction(unit.unit.Uid, units, true, this.chainSkillDoUnits.Count, isAwakenSkill) && !this.IsContainChainQueue(unit.unit))
						{
							// チェーンへ対象設定
							this.chainSkillDoUnits.Add(new ChainSkillQueueInfo { unit = unit.unit, isAwakenSkill = isAwakenSkill, isAlreadyManualSet = false, col = i, row = j });

							// 覚醒スキル用にTP消費ハリボテ
							if (isAwakenSkill)
							{
								// Reserves the unit's TP as a temporary deduction.
								unit.unit.Model.TakeTempConsumeTP();
							}
							break;
						}
					}
				}
					
			}
		}

		// Manual player entries alone also make this true, which stops the normal-skill pass from
		// running.
		return chainSkillDoUnits.Count > 0;
	}

	private bool IsContainChainQueue(UnitController unit)
	{
		for (var i = 0; i < this.chainSkillDoUnits.Count; ++i)
		{
			if (this.chainSkillDoUnits[i].unit == unit)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Assigns chain order: each entry consumes one step of chainSkillCount, starting at 1.
	/// </summary>
	public void PlayChainSkill(Action m)
	{
		this.finishChainSkill = m;
		this.chainSkillCount = 0;
		DoChainSkill();
	}

	private void DoChainSkill()
	{
		if (chainSkillDoUnits.Count > 0)
		{
			ChainSkillQueueInfo chainInfo = chainSkillDoUnits[0];
			chainSkillDoUnits.RemoveAt(0);

			UnitController unit = chainInfo.unit;
			// Manual player entries keep their SkillReady but still use up a step. For example, a
			// manual entry set to 1 followed by an automatic entry gives the automatic one
			// SkillReady 2.
			if (UnityUtility.isPlayer(stand) && chainInfo.isAlreadyManualSet)
			{
				chainSkillCount++;
			}
			else
			{
				unit.SkillReady = ++chainSkillCount;
				unit.SkillReadyIsAwaken = chainInfo.isAwakenSkill;

				// TP等
				if (unit.SkillReadyIsAwaken)
				{
					unit.SetMsgToTpByAwakenChain(true);
				}
			}

			// Entries are spaced by 0.2 s. Invoke uses the method name string, so renaming
			// DoChainSkill breaks the chain.
			Invoke("DoChainSkill", 0.2f);
		}
		else if (this.finishChainSkill != null)
		{
			this.finishChainSkill();
		}
	}

	//===========================================================
	//   StartTurn.
	//===========================================================

	public void StartTurn(Action m)
	{
		// Animates the move chosen earlier. targetUid must still resolve to a unit, since its
		// controller is dereferenced without a check.
		finish = m;

		// 表示上だけ移動
		UnitController unit = unitRoot.GetUnitController(targetUid);

		// 移動情報指定
		this.moveObj = unit.gameObject;

		unit.OnMove();

		fromVec2 = FiledDefaultPos[fromIndex.col, fromIndex.row];
		toVec2 = FiledDefaultPos[goToIndex.col, goToIndex.row];

		moveAnimationTimer = 0;
		// Duration is proportional to distance, for example a distance of 150 gives 0.3 s. With a
		// moveSETime of 0.28 that gives count 1, so a single 0.3 s sound interval. A zero-length
		// move finishes on the next Update.
		moveAnimationTime = Mathf.Abs((toVec2 - fromVec2).magnitude) * 0.002f;
		int count = (int)(moveAnimationTime / moveSETime);
		moveSEIntervalTime = moveAnimationTime / ((count < 1) ? 1 : count);
		isMoveAnimation = true;
	}

	public GameUtility.Number2 GotoIndex { get { return this.goToIndex; } }

	/// <summary>
	/// Computed from the current indices, so it reflects SetGotoFromIndex, unlike the isMove flag
	/// set in StartMoveAndChainAI.
	/// </summary>
	public bool IsMoved { get { return ((this.goToIndex.col != this.fromIndex.col) || (this.goToIndex.row != this.fromIndex.row)); } }

	/// <summary>
	/// Overrides only the move cells; targetUid and isMove keep their values.
	/// </summary>
	public void SetGotoFromIndex(GameUtility.Number2 _fromIndex, GameUtility.Number2 _toIndex)
	{
		this.fromIndex = _fromIndex;
		this.goToIndex = _toIndex;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle: the rules of the board (ranges, binds, damage), the turn pipeline of game-main
/// modules, the AI's trial moves, and the resume file that lets a battle go on after a restart.
/// Units are built from their models; the unit prefabs of the scene are not part of the stand-in
/// world, so the tests go through the models and the modules rather than through UnitController.
/// </summary>
public class BattleTests : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "BattleTests-" + Guid.NewGuid().ToString("N"));

	public BattleTests()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		if (Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
	}

	/// <summary>
	/// A unit as the resume path builds it (GameUnitModel from its snapshot), with its arrows: one
	/// cell up-left, a two-cell arrow right, one cell down.
	/// </summary>
	private static GameUnitModel NewUnit(int uid, GameUtility.UnitStand stand)
	{
		var snapshot = new GameUnitModel.GameResumeUnitModel();
		snapshot.uid = uid;
		snapshot.id = 101;
		snapshot.stand = stand;
		snapshot.hp = 800;
		snapshot.maxHp = 1000;
		snapshot.mvRge = new int[,] { { 1, 0, 0 }, { 0, 0, 2 }, { 0, 1, 0 } };
		snapshot.statusCnt = new int[(int)BuffType.End];
		snapshot.statusVal = new int[(int)BuffType.End];
		snapshot.statusOpt = new int[(int)BuffType.End];
		snapshot.statusOpt2 = new int[(int)BuffType.End];
		snapshot.statusIsSeal = new bool[(int)BuffType.End];
		snapshot.statusUnitId = new int[(int)BuffType.End];
		snapshot.statusSkillId = new int[(int)BuffType.End];
		return new GameUnitModel(snapshot);
	}

	private static int[,] Copy(int[,] grid)
	{
		return (int[,])grid.Clone();
	}

	/// <summary>A new SaveManager, as after a restart of the game on the same device.</summary>
	private void Restart()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
	}

	// ---------------------------------------------------------------- the board

	[Fact]
	public void DamageStopsAtTheCountStopValueInsteadOfRunningOver()
	{
		long max = GameUtility.CountStopDamageValue;

		Assert.Equal(max, (long)(new Dmg(max / 2 + 1) * 2.0).Val);
		Assert.Equal(max, (long)(new Dmg(long.MaxValue / 2) * 4).Val);
		Assert.Equal(-max, (long)(new Dmg(max) * -3).Val);
		// A share below one is truncated, as a hit's rate is.
		Assert.Equal(1L, (long)(new Dmg(3) * 0.5).Val);
	}

	[Fact]
	public void ASealTakesTheSlotOfTheBuffItBlocksAndIsNeverReadAsThatBuff()
	{
		GameUnitModel unit = NewUnit(7, GameUtility.UnitStand.Player);

		// Regeneration by share has no seal slot of its own: it is sealed in the fixed one's slot.
		UnitBuffHelper.Build(unit).Attach(5, 9, BuffType.RegeneA, 0, 2, 0, 0, 0, true);

		Assert.True(unit.HasSeal(BuffType.RegeneB));
		Assert.True(unit.HasSeal(BuffType.RegeneA));
		Assert.False(unit.HasBuff(BuffType.RegeneA));
		Assert.False(unit.HasSeal(BuffType.Poison));
	}

	[Fact]
	public void AnEnemysBindIsMirroredLeftToRightAsItsArrowsAre()
	{
		GameUnitModel enemy = NewUnit(8, GameUtility.UnitStand.Enemy);

		// The player's view names the left column; on the enemy that is its right column.
		enemy.AddBindRge(new int[,] { { 2, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } });

		Assert.Equal(new int[,] { { 0, 0, 2 }, { 0, 0, 0 }, { 0, 0, 0 } }, Copy(enemy.BindRge));
	}

	/// <summary>
	/// A skill's marks on one tile: when the tile goes from a hit to a miss, the target mark goes
	/// and the no-hit mark comes up in its place.
	/// </summary>
	[Fact]
	public void ATileThatTurnsFromAHitToAMissShowsTheNoHitMark()
	{
		var tile = new GameObject("Field");
		tile.SetActive(false);
		FieldController field = tile.AddComponent<FieldController>();
		SkillNoHitMarkController noHit = Mark<SkillNoHitMarkController>();
		SkillTargetMarkController target = Mark<SkillTargetMarkController>();
		UiTests.SetSerialized(field, "skillRange", noHit);
		UiTests.SetSerialized(field, "skillRangeTarget", target);
		UiTests.SetSerialized(field, "skillRangeTargetMask", target.gameObject);
		UiTests.SetSerialized(field, "skillTrapTarget", Mark<TrapTargetMarkController>());
		UiTests.SetSerialized(field, "skillFieldObjTarget", Mark<TrapTargetMarkController>());

		field.Mark = GameUtility.MarkType.Target;
		field.Kind = SkillKind.Atk;
		field.UpdateByMark();
		field.Mark = GameUtility.MarkType.NoHit;
		field.UpdateByMark();

		Assert.False(target.gameObject.activeSelf);
		Assert.True(noHit.gameObject.activeSelf);
	}

	/// <summary>A hidden mark with its two rings, as the field prefab has it.</summary>
	private static T Mark<T>() where T : MonoBehaviour
	{
		var obj = new GameObject(typeof(T).Name);
		obj.SetActive(false);
		T mark = obj.AddComponent<T>();
		foreach (string ring in new[] { "objInCircle", "objOutCircle" })
		{
			var circle = new GameObject(ring);
			circle.AddComponent<tk2dCustomSprite>();
			UiTests.SetSerialized(mark, ring, circle);
		}
		return mark;
	}

	// ---------------------------------------------------------------- the turn pipeline

	/// <summary>
	/// The game main as the modules see it: a real unit root and drop item root on one object, the
	/// module cache, and a log of the shared steps the modules ask for.
	/// </summary>
	private sealed class ModuleHost : IGameMainModuleHandler
	{
		public readonly List<string> Log = new List<string>();
		public readonly GameMainModel Model = new GameMainModel();
		public GameMainModel.GameEndType EndType = GameMainModel.GameEndType.Normal;
		private readonly Dictionary<Type, GameMainModule> cache = new Dictionary<Type, GameMainModule>();
		private readonly UnitRootController unitRoot;
		private readonly DropItemRootController dropItemRoot;

		public ModuleHost()
		{
			GameObject board = new GameObject("GameMain");
			this.unitRoot = new GameObject("UnitRoot").AddComponent<UnitRootController>();
			this.unitRoot.transform.parent = board.transform;
			this.dropItemRoot = new GameObject("DropItemRoot").AddComponent<DropItemRootController>();
			this.dropItemRoot.transform.parent = board.transform;
		}

		public T Module<T>() where T : GameMainModule
		{
			return (T)this.GetModule(typeof(T));
		}

		public UnitRootController UnitRoot { get { return this.unitRoot; } }
		public FieldRootController FieldRoot { get { return null; } }
		public AbilityTrapReleaseController TrapRelCtl { get { return null; } }
		public DropItemRootController DropItemRoot { get { return this.dropItemRoot; } }
		public GimmickController GimmickCtl { get { return null; } }
		public bool IsDoubleTap { get { return false; } }
		public GameAIController EnemyAI { get { return null; } }
		public GameAIController PlayerAI { get { return null; } }
		public AbilityRangeHelper AbilityRange { get { return null; } }
		public MoveRangeHelper MoveRange { get { return null; } }
		public GameJudgeHelper JudgeHelper { get { return null; } }
		public bool HasAttackTarget { get { return false; } }
		public void DropItemCheck(Action m) { this.Log.Add("DropItemCheck"); m(); }
		public void SetAbilityBuff() { this.Log.Add("SetAbilityBuff"); }
		public void RemoveDeadUnits(bool forceRemove = false) { this.Log.Add("RemoveDeadUnits"); }
		public void OnAutoPlay() { }
		public void UnitSkillAction(UnitController unit, Action<UnitController> callback, bool isAwakenSkill) { }
		public void UnitSkillUseWaitAction(Action doAction) { doAction(); }
		public void PlayLargeEnemySkill() { }
		public void DoRevive(Action m, bool forcePlayer = false) { m(); }
		public void OnInputLock() { }
		public void OffInputLock() { }
		public void UnitStopSEPlay() { }
		public void StopTargetMoveIcon() { }
		public void StopTargetMoveIconComplete() { }
		public void HideSkillRange() { }
		public void ShowAttackTargetMark(GameUtility.UnitStand stand) { }
		public float HideAttackTargetMark(bool animated) { return 0f; }
		public void RunCoroutine(IEnumerator routine) { this.unitRoot.StartCoroutine(routine); }
		public void UnitWaitToRun(Action runAction, bool useNewUnitPlayingCheck = false) { this.Log.Add("UnitWaitToRun"); runAction(); }

		public GameMainModel.GameEndType IsGameEnd(bool saved = true)
		{
			this.Log.Add("IsGameEnd");
			return this.EndType;
		}

		public GameMainModule GetModule(Type type)
		{
			GameMainModule module;
			if (!this.cache.TryGetValue(type, out module))
			{
				module = (GameMainModule)Activator.CreateInstance(type);
				module.Setup(this, this.Model);
				this.cache[type] = module;
			}
			this.Log.Add(type.Name);
			return module;
		}

		public void CacheModule(GameMainModule module)
		{
			this.cache[module.GetType()] = module;
		}
	}

	[Fact]
	public void TurnEndRemovesTheDeadThenRevivesCollectsDropsAndChecksTheEnd()
	{
		ModuleHost host = new ModuleHost();
		host.EndType = GameMainModel.GameEndType.GameClear;
		host.Model.isAttacking = true;
		int ended = 0;

		host.Module<GameMainTurnEnd>().DoAction(() => ended++);
		EngineLoop.Run(5);

		Assert.Equal(1, ended);
		Assert.False(host.Model.isAttacking);
		Assert.Equal(GameMainModel.GameEndType.GameClear, host.Model.gameEndType);
		Assert.Equal(new[]
		{
			"GameMainTurnEnd", "RemoveDeadUnits",
			// Revive waits for the units before it starts, and again before it hands on.
			"GameMainRevive", "UnitWaitToRun", "UnitWaitToRun",
			"GameMainGetDropItem", "UnitWaitToRun", "UnitWaitToRun",
			"GameMainIsEnd", "IsGameEnd",
		}, host.Log);
	}

	[Fact]
	public void ADecidedBattleDropsTheStepsStillQueued()
	{
		ModuleHost host = new ModuleHost();
		host.Model.gameEndType = GameMainModel.GameEndType.GameOver;
		int ended = 0;

		host.Module<GameMainTurnEnd>().DoAction(() => ended++);
		EngineLoop.Run(5);

		Assert.Equal(1, ended);
		Assert.Equal(new[] { "GameMainTurnEnd", "RemoveDeadUnits" }, host.Log);
	}

	[Fact]
	public void DrainWaitsHalfASecondAfterTheTurnOnlyWhenAnAttackRan()
	{
		ModuleHost host = new ModuleHost();
		int ended = 0;
		host.Model.execAttack = true;

		host.Module<GameMainDrain>().DoAction(() => ended++);
		EngineLoop.Run(10);
		Assert.Equal(0, ended);
		EngineLoop.Run(10);
		Assert.Equal(1, ended);

		host.Model.execAttack = false;
		host.Module<GameMainDrain>().DoAction(() => ended++);
		EngineLoop.Run(3);
		Assert.Equal(2, ended);
	}

	// ---------------------------------------------------------------- the units' banners and effects

	/// <summary>
	/// The ball of an awakening change rises, falls onto the unit and bursts there: the hit effect
	/// stands on the landing point.
	/// </summary>
	[Fact]
	public void TheAwakenChangeBallBurstsOnItsLandingPoint()
	{
		var obj = new GameObject("Ball");
		obj.SetActive(false);
		AwakenChangeAfterUnitBall ball = obj.AddComponent<AwakenChangeAfterUnitBall>();
		ball.m_obj_eff_flying = new GameObject("Flying");
		ball.m_obj_eff_hit = new GameObject("Hit");
		ball.m_obj_eff_hit.AddComponent<EffectController>().autoRemove = false;
		obj.SetActive(true);
		Vector3 landing = new Vector3(120f, -80f, -1f);
		Vector3 hitAt = Vector3.zero;

		ball.Setup();
		ball.Run(new Vector3(-200f, 300f, -1f), landing, null, () => hitAt = ball.m_obj_eff_hit.transform.position);
		EngineLoop.Run(90);

		Assert.Equal(landing, hitAt);
	}

	// ---------------------------------------------------------------- the AI

	[Fact]
	public void TheAIsTrialMoveOfALargeUnitKeepsAllFourPartsWhenTheFootprintsOverlap()
	{
		AIUnit[,] board = new AIUnit[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		AIUnit[] parts = { new AIUnit(null, 0), new AIUnit(null, 1), new AIUnit(null, 2), new AIUnit(null, 3) };
		board[1, 1] = parts[0];
		board[1, 2] = parts[1];
		board[2, 1] = parts[2];
		board[2, 2] = parts[3];
		AIUnit small = new AIUnit(null, 0);
		board[0, 0] = small;

		// One column down: the new footprint shares a column with the old one.
		GameAI.MoveUnits(board, 1, 1, 2, 1, GameUtility.Size.Large);
		GameAI.MoveUnits(board, 0, 0, 0, 3, GameUtility.Size.Normal);

		Assert.Null(board[1, 1]);
		Assert.Null(board[1, 2]);
		Assert.Same(parts[0], board[2, 1]);
		Assert.Same(parts[1], board[2, 2]);
		Assert.Same(parts[2], board[3, 1]);
		Assert.Same(parts[3], board[3, 2]);
		Assert.Null(board[0, 0]);
		Assert.Same(small, board[0, 3]);
	}

	// ---------------------------------------------------------------- the resume file

	[Fact]
	public void StatusBitsWrittenToTheResumeFileComeBackAfterARestart()
	{
		// As a unit's snapshot keeps them: Save at the turn's end, SaveDisk into the unit's table,
		// and the table into the resume file.
		var status = new BuffBitFlagHelper(71);
		status.On(BuffType.Curse);
		status.On(BuffType.ChainAddAttack);
		status.Save();
		status.On(BuffType.AtkUp);
		var table = new Dictionary<string, int>(UnityUtility.StringComparer);
		status.SaveDisk(table, "statusBits_");
		SaveManager.Instance.SaveDictionaryResume(table, "intDec_u_31");

		Restart();

		var loaded = new BuffBitFlagHelper(71);
		loaded.LoadDisk(SaveManager.Instance.LoadDictionaryResume<string, int>("intDec_u_31"), "statusBits_", 0);
		loaded.Load();
		Assert.True(loaded.IsEnable(BuffType.Curse));
		Assert.True(loaded.IsEnable(BuffType.ChainAddAttack));
		// Set after the turn's save, so not in the file.
		Assert.False(loaded.IsEnable(BuffType.AtkUp));
	}

	[Fact]
	public void StatusBitsOfAnOlderFileComeFromItsSingleInt()
	{
		// A file from before the split keeps the first 32 bits in one int under another key.
		var old = new BuffBitFlagHelper(71);
		old.LoadDisk(new Dictionary<string, int>(), "statusBits_", 1 << (int)BuffType.AtkUp);
		old.Load();

		Assert.True(old.IsEnable(BuffType.AtkUp));
		Assert.False(old.IsEnable(BuffType.ChainAddAttack));
	}

	[Fact]
	public void WithNoResumeFileThereIsNothingToResume()
	{
		SaveManager.Instance.SaveDictionaryResume(new Dictionary<string, int> { { "areaCount", 0 } }, "playerModel_0");
		SaveManager.Instance.DeleteResume();

		Assert.Null(PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Player));
		Assert.Null(PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Enemy));
		Assert.Null(GameUnitModel.GameResumeUnitModel.LoadDisk(31));
	}
}

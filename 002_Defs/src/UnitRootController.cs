using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owner of every unit on the battle board. It sits on the object that holds the units (the
/// GameFactory's unit root), knows which unit stands on which cell (a large unit covers the 2x2
/// block from its top left cell, its anchor), answers the board queries of the battle, and plays
/// the steps that move several units at once: attacks, counters, knock-backs, area changes.
/// Cells are [col, row]: col counts down the board, row across it.
/// </summary>
public class UnitRootController : MonoBehaviour
{
	/// <summary>
	/// Which counter, if any, the attacks now playing belong to.
	/// </summary>
	public enum CounterPhaseType
	{
		None,
		Counter,
		ComboCounter,
		CrossCounter,
		ChainAddAttack,
		/// <summary>The combo counter that answers a cross counter (AwakenComboCounter).</summary>
		AntiCrossCounter,
	}

	/// <summary>
	/// Per AttackType (by its number): may a hit of that type be critical. Only the hits of the
	/// unit's own weapon can: plain, combo, counter and cross counter strikes and the add attacks.
	/// Skills, buffs, curses, gimmicks, gravity, guns, traps, edge armour and forced zero cannot.
	/// </summary>
	public readonly bool[] AtkTypeOK = BuildAttackTypeTable(
		GameUtility.AttackType.Same, GameUtility.AttackType.Normal, GameUtility.AttackType.Combo,
		GameUtility.AttackType.Counter, GameUtility.AttackType.CrossCounter,
		GameUtility.AttackType.AddAttack, GameUtility.AttackType.AddAttack2, GameUtility.AttackType.AddKnockBack);

	/// <summary>
	/// Per DamageType: may damage of that kind be critical. Only a plain value can; damage given as
	/// a share of HP stays that share.
	/// </summary>
	public readonly bool[] DmgTypeOK = BuildDamageTypeTable(GameUtility.DamageType.Val);

	/// <summary>
	/// Per AttackType: does the defender's defence (defence, damage cut buffs, shields, bonuses)
	/// apply. Poison and paralysis ticks, curses, gravity, defence-through traps and forced zero
	/// go straight through.
	/// </summary>
	public readonly bool[] AtkTypeDefOK = BuildAttackTypeTableExcept(
		GameUtility.AttackType.Buff, GameUtility.AttackType.Curse, GameUtility.AttackType.Gravity,
		GameUtility.AttackType.DefThroughTrap, GameUtility.AttackType.ForceZero);

	/// <summary>
	/// Per DamageType: does defence apply. Only to a plain value; a share of HP is taken whole.
	/// </summary>
	public readonly bool[] DmgTypeDefOK = BuildDamageTypeTable(GameUtility.DamageType.Val);

	private static bool[] BuildAttackTypeTable(params GameUtility.AttackType[] types)
	{
		bool[] table = new bool[Enum.GetValues(typeof(GameUtility.AttackType)).Length];
		foreach (GameUtility.AttackType t in types)
		{
			table[(int)t] = true;
		}
		return table;
	}

	private static bool[] BuildAttackTypeTableExcept(params GameUtility.AttackType[] types)
	{
		bool[] table = new bool[Enum.GetValues(typeof(GameUtility.AttackType)).Length];
		for (int i = 0; i < table.Length; i++)
		{
			table[i] = Array.IndexOf(types, (GameUtility.AttackType)i) < 0;
		}
		return table;
	}

	private static bool[] BuildDamageTypeTable(params GameUtility.DamageType[] types)
	{
		bool[] table = new bool[Enum.GetValues(typeof(GameUtility.DamageType)).Length];
		foreach (GameUtility.DamageType t in types)
		{
			table[(int)t] = true;
		}
		return table;
	}

	/// <summary>
	/// One buff to give a unit once the attack that earned it has played.
	/// </summary>
	public class AttachActionData
	{
		private int uid;
		private Func<UnitController, bool> attach;

		public AttachActionData(int _uid, Func<UnitController, bool> _attach)
		{
			this.uid = _uid;
			this.attach = _attach;
		}

		/// <summary>
		/// Gives the buff if the unit is still on the board and alive; true when it was given.
		/// </summary>
		public bool DoAttach(UnitRootController unitRoot)
		{
			UnitController unit = unitRoot.GetUnitController(this.uid);
			if (unit == null || unit.Dead || unit.Grave || this.attach == null)
			{
				return false;
			}
			return this.attach(unit);
		}
	}

	/// <summary>
	/// Order groups of AttachOrderList; a group plays only after the one before it.
	/// </summary>
	private const int ATTACH_ORDER_NUM = 3;

	// Sounds of the scene.
	public AudioClip seAwakenWithSkip;
	public AudioClip seSoulBoot;
	public AudioClip seAtkBoot;
	public AudioClip seHpRev;

	/// <summary>
	/// Pulse of the combo icons: scale goes 1 to 1 + targetIconPulse and back in targetIconCycle.
	/// </summary>
	public float targetIconPulse = 0.15f;
	public float targetIconCycle = 0.6f;

	//===========================================================
	//	Board.
	//===========================================================

	private Dictionary<int, UnitController> units = new Dictionary<int, UnitController>(UnityUtility.IntComparer);
	private List<UnitController> unitOrder = new List<UnitController>(16);

	/// <summary>
	/// uid of the unit on each cell, 0 when empty.
	/// </summary>
	private int[,] cellUids = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];

	private IGameMain gameMain;

	private CounterPhaseType counterPhase = CounterPhaseType.None;
	private int chainAddAttackPhase;
	private List<UnitController>[] chainAddAttackers = new List<UnitController>[] { new List<UnitController>(), new List<UnitController>(), new List<UnitController>() };

	private List<UnitController> skillDmgCounterList = new List<UnitController>(8);
	private List<UnitController> edgeArmorList = new List<UnitController>(8);
	private Dictionary<int, SkillCounterData> hpDrainDic = new Dictionary<int, SkillCounterData>(UnityUtility.IntComparer);
	private List<AttachActionData>[] attachOrderList = new List<AttachActionData>[ATTACH_ORDER_NUM];

	private struct AbilityCounter
	{
		public int dstUid;
		public int srcUid;
		public BuffType type;
	}
	private Queue<AbilityCounter> abilityCounterQue = new Queue<AbilityCounter>();

	private HashSet<int> removeSleepUids = new HashSet<int>();

	private bool needToSetupPlayerAfterEscape;

	/// <summary>
	/// Number of group actions (attacks, knock-backs, moves) still playing.
	/// </summary>
	private int runningActions;

	private bool reservedHpRevSe;
	private bool reservedSoulBootSe;
	private bool reservedAtkBootSe;

	private float targetIconTimer = -1f;

	private static readonly GameUtility.MoveDir[,] tbl_AttackDir = {
		{ GameUtility.MoveDir.TL, GameUtility.MoveDir.T,    GameUtility.MoveDir.TR },
		{ GameUtility.MoveDir.L,  GameUtility.MoveDir.None, GameUtility.MoveDir.R  },
		{ GameUtility.MoveDir.BL, GameUtility.MoveDir.B,    GameUtility.MoveDir.BR }
	};

	//===========================================================
	//	MonoBehaviour.
	//===========================================================

	private void Awake()
	{
		for (int i = 0; i < this.attachOrderList.Length; i++)
		{
			this.attachOrderList[i] = new List<AttachActionData>();
		}
	}

	private void Update()
	{
		if (this.targetIconTimer >= 0f)
		{
			this.targetIconTimer += Time.deltaTime;
		}
	}

	private void LateUpdate()
	{
		// Sounds asked for by several units in one frame play once.
		if (this.reservedHpRevSe)
		{
			this.PlaySe(this.seHpRev);
			this.reservedHpRevSe = false;
		}
		if (this.reservedSoulBootSe)
		{
			this.PlaySe(this.seSoulBoot);
			this.reservedSoulBootSe = false;
		}
		if (this.reservedAtkBootSe)
		{
			this.PlaySe(this.seAtkBoot);
			this.reservedAtkBootSe = false;
		}
	}

	private void PlaySe(AudioClip clip)
	{
		if (clip != null)
		{
			SoundManager.Instance.PlayOneShot(clip);
		}
	}

	//===========================================================
	//	Positions.
	//===========================================================

	/// <summary>
	/// Local position of a cell's centre on the board.
	/// </summary>
	public static Vector3 PosToVec3(int col, int row)
	{
		return new Vector3(GamePlayManager.GetFieldPosX(row), GamePlayManager.GetFieldPosY(col), 0f);
	}

	/// <summary>
	/// The battle this root belongs to: the GameMainController above it.
	/// </summary>
	public IGameMain GameMain
	{
		get
		{
			if (this.gameMain == null)
			{
				Transform tr = this.transform.parent;
				while (tr != null && tr.GetComponent<GameMainController>() == null)
				{
					tr = tr.parent;
				}
				if (tr != null)
				{
					this.gameMain = tr.GetComponent<GameMainController>();
				}
			}
			return this.gameMain;
		}
	}

	/// <summary>
	/// Centre of each cell at the start of the battle, [col, row].
	/// </summary>
	public Vector2[,] FiledDefaultPos
	{
		get
		{
			if (this.GameMain != null)
			{
				return this.GameMain.FieldDefaultPos;
			}
			Vector2[,] pos = new Vector2[GamePlayManager.F_COL, GamePlayManager.F_ROW];
			for (int c = 0; c < GamePlayManager.F_COL; c++)
			{
				for (int r = 0; r < GamePlayManager.F_ROW; r++)
				{
					pos[c, r] = new Vector2(GamePlayManager.GetFieldPosX(r), GamePlayManager.GetFieldPosY(c));
				}
			}
			return pos;
		}
	}

	/// <summary>
	/// Number of a cell, counted along each row from the top left (col * F_ROW + row).
	/// </summary>
	public int GetIndexFromNumber(int col, int row)
	{
		return col * GamePlayManager.F_ROW + row;
	}

	//===========================================================
	//	Board queries.
	//===========================================================

	/// <summary>
	/// Anchor cell of the unit with this uid; Number2.Empty when it is not on the board (logged
	/// unless outputError is false).
	/// </summary>
	public GameUtility.Number2 GetIndexFromUid(int uid, bool outputError = true)
	{
		for (int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if (this.cellUids[c, r] == uid && uid != 0)
				{
					return new GameUtility.Number2(c, r);
				}
			}
		}
		if (outputError)
		{
			Debug.LogWarning("UnitRootController: unit " + uid + " is not on the board");
		}
		return GameUtility.Number2.Empty;
	}

	/// <summary>
	/// Which of its unit's cells this is: 0 for a normal unit and a large unit's top left, then 1
	/// top right, 2 bottom left, 3 bottom right. -1 for an empty cell.
	/// </summary>
	public int GetUnitIndex(int col, int row)
	{
		if (!GamePlayManager.IsInArea(col, row))
		{
			return -1;
		}
		int uid = this.cellUids[col, row];
		if (uid == 0)
		{
			return -1;
		}
		GameUtility.Number2 anchor = this.GetIndexFromUid(uid, false);
		return (col - anchor.col) * 2 + (row - anchor.row);
	}

	/// <summary>
	/// The cell's index in its unit (as GetUnitIndex) when a unit that can take a hit on a side
	/// stands there; -1 for an empty cell or a grave.
	/// </summary>
	public int AwGetContainerIndex(int col, int row)
	{
		UnitController unit = this.GetUnitController(col, row);
		if (unit == null || unit.Grave)
		{
			return -1;
		}
		return this.GetUnitIndex(col, row);
	}

	public UnitController GetUnitController(int col, int row)
	{
		if (!GamePlayManager.IsInArea(col, row))
		{
			return null;
		}
		return this.GetUnitController(this.cellUids[col, row]);
	}

	public UnitController GetUnitController(int uid)
	{
		UnitController unit;
		if (uid != 0 && this.units.TryGetValue(uid, out unit) && unit != null)
		{
			return unit;
		}
		return null;
	}

	public GameObject GetUnit(int col, int row)
	{
		UnitController unit = this.GetUnitController(col, row);
		return (unit != null) ? unit.gameObject : null;
	}

	public GameObject GetUnit(int uid)
	{
		UnitController unit = this.GetUnitController(uid);
		return (unit != null) ? unit.gameObject : null;
	}

	/// <summary>
	/// Model of the unit with this uid, also when it has fallen and left the board.
	/// </summary>
	public GameUnitModel GetUnitWithDead(int uid)
	{
		UnitController unit = this.GetUnitController(uid);
		if (unit != null)
		{
			return unit.Model;
		}
		List<GameUnitModel> models = GamePlayManager.Instance.GetUnits();
		for (int i = 0; i < models.Count; i++)
		{
			if (models[i].Uid == uid)
			{
				return models[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Every unit on the board, both sides, in the order they were placed.
	/// </summary>
	public List<UnitController> GetUnits()
	{
		return new List<UnitController>(this.unitOrder);
	}

	public List<UnitController> GetUnits(GameUtility.UnitStand stand, bool withoutEmpty = true, bool withoutBad = true)
	{
		return UnityUtility.isPlayer(stand) ? this.GetPlayerUnits(withoutEmpty, withoutBad) : this.GetEnemyUnits(withoutEmpty, withoutBad);
	}

	/// <summary>
	/// The player's units on the board. withoutEmpty leaves out units that have fallen and are on
	/// their way off the board; withoutBad leaves out graves.
	/// </summary>
	public List<UnitController> GetPlayerUnits(bool withoutEmpty = true, bool withoutBad = true)
	{
		return this.GetStandUnits(GameUtility.UnitStand.Player, withoutEmpty, withoutBad);
	}

	public List<UnitController> GetEnemyUnits(bool withoutEmpty = true, bool withoutBad = true)
	{
		return this.GetStandUnits(GameUtility.UnitStand.Enemy, withoutEmpty, withoutBad);
	}

	private List<UnitController> GetStandUnits(GameUtility.UnitStand stand, bool withoutEmpty, bool withoutBad)
	{
		List<UnitController> list = new List<UnitController>(8);
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			UnitController unit = this.unitOrder[i];
			if (unit == null || unit.Stand != stand)
			{
				continue;
			}
			if (withoutEmpty && unit.Dead && !unit.Grave)
			{
				continue;
			}
			if (withoutBad && unit.Grave)
			{
				continue;
			}
			list.Add(unit);
		}
		return list;
	}

	public void GetPlayerDeadUnits(List<GameUnitModel> list)
	{
		this.GetDeadUnits(GameUtility.UnitStand.Player, list);
	}

	public void GetEnemyDeadUnits(List<GameUnitModel> list)
	{
		this.GetDeadUnits(GameUtility.UnitStand.Enemy, list);
	}

	/// <summary>
	/// Adds the models of the side's fallen units still on the board (graves among them).
	/// </summary>
	private void GetDeadUnits(GameUtility.UnitStand stand, List<GameUnitModel> list)
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			UnitController unit = this.unitOrder[i];
			if (unit != null && unit.Stand == stand && (unit.Dead || unit.Grave))
			{
				list.Add(unit.Model);
			}
		}
	}

	public bool IsAllUnitsDead(GameUtility.UnitStand stand)
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			UnitController unit = this.unitOrder[i];
			if (unit != null && unit.Stand == stand && !unit.Dead && !unit.Grave)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when no enemy necromancer is left standing.
	/// </summary>
	public bool IsAllNecromancersDefeated
	{
		get
		{
			List<UnitController> enemys = this.GetEnemyUnits(false, false);
			for (int i = 0; i < enemys.Count; i++)
			{
				if (UnityUtility.isNecromancer(enemys[i].Model.NecroType) && !enemys[i].Dead && !enemys[i].Grave)
				{
					return false;
				}
			}
			return true;
		}
	}

	public UnitController GetEnemyLeader()
	{
		List<UnitController> enemys = this.GetEnemyUnits(false, false);
		for (int i = 0; i < enemys.Count; i++)
		{
			if (enemys[i].Leader)
			{
				return enemys[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True when the unit could stand with its anchor on (col, row): every cell it would cover is
	/// on the board and holds no other unit (with ignoreSameStand, units of its own side do not
	/// count).
	/// </summary>
	public bool CanMoveUnit(UnitController unit, int col, int row, bool ignoreSameStand)
	{
		int size = UnityUtility.isLarge(unit.Size) ? 2 : 1;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				int c = col + i;
				int r = row + j;
				if (!GamePlayManager.IsInArea(c, r))
				{
					return false;
				}
				UnitController other = this.GetUnitController(c, r);
				if (other == null || other.Uid == unit.Uid)
				{
					continue;
				}
				if (UnityUtility.isLarge(unit.Size) || !ignoreSameStand || other.Stand != unit.Stand)
				{
					if (UnityUtility.isLarge(unit.Size) || UnityUtility.isLarge(other.Size) || other.Stand != unit.Stand)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	//===========================================================
	//	Party values.
	//===========================================================

	/// <summary>
	/// Sum of the max HP of the side's living units that match the skill's target attribute and
	/// type.
	/// </summary>
	public long GetPartyMaxHp(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond)
	{
		return this.SumPartyTargets(stand, targetAttr, targetType, pairCond, typeCond, u => u.MaxHp);
	}

	public long GetPartyHp(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond)
	{
		return this.SumPartyTargets(stand, targetAttr, targetType, pairCond, typeCond, u => u.Hp);
	}

	/// <summary>
	/// Sum of the HP the matching units have lost.
	/// </summary>
	public long GetPartyHpDmg(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond)
	{
		return this.SumPartyTargets(stand, targetAttr, targetType, pairCond, typeCond, u => u.MaxHp - u.Hp);
	}

	private long SumPartyTargets(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond, Func<UnitController, long> value)
	{
		long total = 0;
		List<UnitController> list = this.GetPartyTargets(stand, targetAttr, targetType, pairCond, typeCond);
		for (int i = 0; i < list.Count; i++)
		{
			total += value(list[i]);
		}
		return total;
	}

	private List<UnitController> GetPartyTargets(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond)
	{
		List<UnitController> list = this.GetUnits(stand, true, true);
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (!GameUtility.IsTargetByTypeAttr(list[i].Model, targetType, targetAttr, 0, (GameUtility.Condition)pairCond, (GameUtility.Condition)typeCond))
			{
				list.RemoveAt(i);
			}
		}
		return list;
	}

	/// <summary>
	/// Sum of the soul TP of the side's living units.
	/// </summary>
	public int GetPartySoulTP(GameUtility.UnitStand stand)
	{
		int total = 0;
		List<UnitController> list = this.GetUnits(stand, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			total += list[i].GetSoulTP();
		}
		return total;
	}

	/// <summary>
	/// A heart heals val, and Ability.Config.HeartUp.HealPoint more for each living unit of the
	/// side that has the HeartUp ability.
	/// </summary>
	public Dmg GetHeartRecoveryPoint(int val, GameUtility.UnitStand stand)
	{
		int point = val;
		List<UnitController> list = this.GetUnits(stand, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].HasAbility(Ability.HeartUp))
			{
				point += Ability.Config.HeartUp.HealPoint;
			}
		}
		return new Dmg(point);
	}

	/// <summary>
	/// Number of the side's living units whose awakening has the given power.
	/// </summary>
	public int AwakenUnitCount(int stand, AwakenPowerType type)
	{
		int count = 0;
		List<UnitController> list = this.GetUnits((GameUtility.UnitStand)stand, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].AwkCtrl != null && list[i].AwkCtrl.IsAwakenType(type))
			{
				count++;
			}
		}
		return count;
	}

	//===========================================================
	//	Placing units.
	//===========================================================

	public bool NeedToSetupPlayerAfterEscape
	{
		get { return this.needToSetupPlayerAfterEscape; }
		set { this.needToSetupPlayerAfterEscape = value; }
	}

	/// <summary>
	/// Puts the units of the current area on the board. The enemy's units are built for each
	/// area; the player's only while none of them is on the board (the first area, a resume, or
	/// after an escape). On a resume each unit goes back to the cell it was saved on; otherwise
	/// enemies stand on their pos and the player's units on the area's pmonPos, else along the
	/// bottom row. Awaken forms and fall forms wait off the board.
	/// </summary>
	public void SetAreaUnit(bool isResume, bool keepPlayers)
	{
		GamePlayManager gpm = GamePlayManager.Instance;
		if (!keepPlayers && (this.GetPlayerUnits(false, false).Count == 0 || this.needToSetupPlayerAfterEscape))
		{
			this.RemoveUnits(GameUtility.UnitStand.Player);
			this.PlaceUnits(gpm.Player, gpm.Player.Units(0, true), isResume);
		}
		this.RemoveUnits(GameUtility.UnitStand.Enemy);
		this.PlaceUnits(gpm.Enemy, gpm.Enemy.Units(gpm.AreaIndex, GamePlayManager.IsBattle), isResume);
	}

	private void PlaceUnits(PlayerModel side, List<GameUnitModel> models, bool isResume)
	{
		List<GameUnitModel> list = new List<GameUnitModel>(models);
		for (int i = 0; i < list.Count; i++)
		{
			GameUnitModel model = list[i];
			int col;
			int row;
			if (isResume)
			{
				col = model.resumeCol;
				row = model.resumeRow;
				if (!GamePlayManager.IsInArea(col, row))
				{
					continue;
				}
			}
			else
			{
				if (side.IsAwakenUnit(model.Uid) || model.IsTrasnformAfterUnit || (model.Dead && !model.Grave))
				{
					continue;
				}
				GameUtility.Number2 cell = this.GetStartCell(model);
				col = cell.col;
				row = cell.row;
			}
			if (!this.IsFree(model, col, row))
			{
				GameUtility.Number2 cell = this.FindFreeCell(model);
				if (cell.IsEmpty)
				{
					continue;
				}
				col = cell.col;
				row = cell.row;
			}
			GameObject obj = GameFactory.Instance.CreateUnit(model);
			UnitController unit = obj.GetComponent<UnitController>();
			unit.Initialize(this.FiledDefaultPos[col, row], 0, false, model.Grave, 0);
			this.SetUnitObject(unit, col, row, isResume);
		}
	}

	private GameUtility.Number2 GetStartCell(GameUnitModel model)
	{
		int pos = 0;
		if (UnityUtility.isPlayer(model.Stand))
		{
			AreaMasterModel area = GamePlayManager.IsDungeon ? GamePlayManager.Instance.Area : null;
			if (area != null)
			{
				int[] pmonPos = { area.pmonPos1, area.pmonPos2, area.pmonPos3, area.pmonPos4 };
				if (model.StartingPosition >= 0 && model.StartingPosition < pmonPos.Length)
				{
					pos = pmonPos[model.StartingPosition];
				}
			}
			if (pos <= 0)
			{
				return new GameUtility.Number2(GamePlayManager.F_COL - 1, Mathf.Clamp(model.StartingPosition, 0, GamePlayManager.F_ROW - 1));
			}
		}
		else
		{
			pos = model.Pos;
		}
		if (pos <= 0)
		{
			return GameUtility.Number2.Empty;
		}
		return new GameUtility.Number2((pos - 1) / GamePlayManager.F_ROW, (pos - 1) % GamePlayManager.F_ROW);
	}

	private bool IsFree(GameUnitModel model, int col, int row)
	{
		int size = UnityUtility.isLarge(model.Size) ? 2 : 1;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				if (!GamePlayManager.IsInArea(col + i, row + j) || this.cellUids[col + i, row + j] != 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// First free place for the unit: from the top for enemies, from the bottom for the player.
	/// </summary>
	private GameUtility.Number2 FindFreeCell(GameUnitModel model)
	{
		bool isPlayer = UnityUtility.isPlayer(model.Stand);
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			int c = isPlayer ? GamePlayManager.F_COL - 1 - i : i;
			for (int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if (this.IsFree(model, c, r))
				{
					return new GameUtility.Number2(c, r);
				}
			}
		}
		return GameUtility.Number2.Empty;
	}

	/// <summary>
	/// Puts a built unit on the board with its anchor on (col, row), under this root.
	/// </summary>
	public void SetUnitObject(UnitController unit, int col, int row, bool isResume)
	{
		if (unit.transform.parent != this.transform)
		{
			unit.transform.parent = this.transform;
		}
		this.ClearCells(unit.Uid);
		this.units[unit.Uid] = unit;
		if (!this.unitOrder.Contains(unit))
		{
			this.unitOrder.Add(unit);
		}
		this.SetCells(unit, col, row);
		unit.Model.SetLastIndex(col, row);
		if (isResume)
		{
			Vector2 pos = this.FiledDefaultPos[col, row];
			unit.DefaultPosition = new Vector3(pos.x, pos.y, unit.DefaultPosition.z);
		}
	}

	private void SetCells(UnitController unit, int col, int row)
	{
		int size = UnityUtility.isLarge(unit.Size) ? 2 : 1;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				if (GamePlayManager.IsInArea(col + i, row + j))
				{
					this.cellUids[col + i, row + j] = unit.Uid;
				}
			}
		}
	}

	private void ClearCells(int uid)
	{
		for (int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if (this.cellUids[c, r] == uid)
				{
					this.cellUids[c, r] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Takes a unit off the board and gives its object back to the factory. Its model keeps the
	/// cell it last stood on.
	/// </summary>
	public void RemoveUnit(int uid)
	{
		UnitController unit = this.GetUnitController(uid);
		GameUtility.Number2 index = this.GetIndexFromUid(uid, false);
		if (unit != null && !index.IsEmpty)
		{
			unit.Model.SetLastIndex(index.col, index.row);
		}
		this.ClearCells(uid);
		this.units.Remove(uid);
		if (unit != null)
		{
			this.unitOrder.Remove(unit);
			this.skillDmgCounterList.Remove(unit);
			this.edgeArmorList.Remove(unit);
			GameFactory.Instance.DestroyUnit(unit.gameObject);
		}
		this.removeSleepUids.Remove(uid);
	}

	private void RemoveUnits(GameUtility.UnitStand stand)
	{
		List<UnitController> list = this.GetStandUnits(stand, false, false);
		for (int i = 0; i < list.Count; i++)
		{
			this.RemoveUnit(list[i].Uid);
		}
	}

	/// <summary>
	/// Fallen units leave the board once their fall has played; graves stay unless forceRemove.
	/// </summary>
	public void RemoveDeadUnits(bool forceRemove)
	{
		List<UnitController> list = new List<UnitController>(this.unitOrder);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController unit = list[i];
			if (unit == null)
			{
				continue;
			}
			if ((unit.Dead && !unit.Grave) || (forceRemove && (unit.Dead || unit.Grave)))
			{
				unit.Remove(this.RemoveUnit);
			}
		}
	}

	/// <summary>
	/// The awakened form takes the unit's place on the board.
	/// </summary>
	public void SetAwaken(int uid, UnitController afterUnit)
	{
		GameUtility.Number2 index = this.GetIndexFromUid(uid, false);
		if (index.IsEmpty)
		{
			return;
		}
		this.RemoveUnit(uid);
		this.SetUnitObject(afterUnit, index.col, index.row, false);
	}

	/// <summary>
	/// Moves the unit standing on (fromCol, fromRow) so that its anchor is on (toCol, toRow). A
	/// unit already there changes places with it. Used while a unit is dragged; the moved units'
	/// sprites go to their new cells unless isAnimation is false for the dragged one.
	/// </summary>
	public void ReplaceUnit(int fromCol, int fromRow, int toCol, int toRow, bool isAnimation)
	{
		UnitController unit = this.GetUnitController(fromCol, fromRow);
		if (unit == null || (fromCol == toCol && fromRow == toRow))
		{
			return;
		}
		GameUtility.Number2 from = this.GetIndexFromUid(unit.Uid, false);
		UnitController other = this.GetUnitController(toCol, toRow);
		this.ClearCells(unit.Uid);
		if (other != null && other.Uid != unit.Uid)
		{
			this.ClearCells(other.Uid);
			this.SetCells(other, from.col, from.row);
			other.Model.SetLastIndex(from.col, from.row);
			Vector2 otherPos = this.FiledDefaultPos[from.col, from.row];
			other.DefaultPosition = new Vector3(otherPos.x, otherPos.y, other.DefaultPosition.z);
		}
		this.SetCells(unit, toCol, toRow);
		unit.Model.SetLastIndex(toCol, toRow);
		if (isAnimation)
		{
			Vector2 pos = this.FiledDefaultPos[toCol, toRow];
			unit.DefaultPosition = new Vector3(pos.x, pos.y, unit.DefaultPosition.z);
		}
	}

	/// <summary>
	/// Settles a move: the unit from (fromCol, fromRow) ends on (toCol, toRow), changing places
	/// with a unit there, and each moved unit is set on its cell. With firstMove the move counts as
	/// the unit's move of the turn: the other units' knock-back guard and hit-move marks are reset.
	/// </summary>
	public void ChangeUnits(int fromCol, int fromRow, int toCol, int toRow, bool firstMove)
	{
		UnitController unit = this.GetUnitController(fromCol, fromRow);
		this.ReplaceUnit(fromCol, fromRow, toCol, toRow, true);
		if (unit == null)
		{
			return;
		}
		GameUtility.Number2 index = this.GetIndexFromUid(unit.Uid, false);
		Vector2 pos = this.FiledDefaultPos[index.col, index.row];
		unit.DefaultPosition = new Vector3(pos.x, pos.y, unit.DefaultPosition.z);
		if (firstMove)
		{
			unit.IsHitMove = true;
		}
	}

	//===========================================================
	//	Turn and area.
	//===========================================================

	/// <summary>
	/// Start of a side's turn: its units count the turn, and a first turn of an area or an assault
	/// turn shows the strong marks. Returns how long the units need before play goes on.
	/// </summary>
	public float StartTurn(GameUtility.UnitStand stand, bool isAreaStartTurn, bool isAssault)
	{
		float delay = 0f;
		List<UnitController> list = this.GetUnits(stand, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].AddPassTurn();
			list[i].KnockBackIgnoreFlg = false;
			if (isAreaStartTurn || isAssault)
			{
				delay = Mathf.Max(delay, list[i].ShowDelayTime);
			}
		}
		this.counterPhase = CounterPhaseType.None;
		return delay;
	}

	/// <summary>
	/// End of a side's turn: its fallen units count the turn they have lain.
	/// </summary>
	public void EndTurn(GameUtility.UnitStand stand)
	{
		List<UnitController> list = this.GetUnits(stand, false, false);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].AddDeadTurn();
			list[i].IsHitMove = false;
		}
		this.counterPhase = CounterPhaseType.None;
	}

	/// <summary>
	/// Plays the start-of-turn buff step of the side's units, then action.
	/// </summary>
	public void StartTurnBuffAction(GameUtility.UnitStand stand, Action action)
	{
		List<UnitController> list = this.GetUnits(stand, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].UpdateAutoSkillBuffTurn();
		}
		this.StartCoroutine(this.WaitUnits(action));
	}

	/// <summary>
	/// Units whose several HP bars were reset this turn get their bar back, one after another;
	/// then whenEnd.
	/// </summary>
	public IEnumerator MultiHpReset(Action turnBuffAction, Action whenEnd)
	{
		List<UnitController> list = this.GetEnemyUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController unit = list[i];
			if (unit.Model.IsMultiHpReset)
			{
				unit.Model.IsMultiHpReset = false;
				unit.ReverseHp();
				while (unit != null && unit.Playing)
				{
					yield return null;
				}
			}
		}
		if (turnBuffAction != null)
		{
			turnBuffAction();
		}
		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// The area is over: what was queued for its attacks is dropped.
	/// </summary>
	public void EndArea()
	{
		this.counterPhase = CounterPhaseType.None;
		this.ClearChainAddAttackers();
		this.skillDmgCounterList.Clear();
		this.edgeArmorList.Clear();
		this.hpDrainDic.Clear();
		this.abilityCounterQue.Clear();
		this.ClearAttachList();
		this.removeSleepUids.Clear();
	}

	/// <summary>
	/// The enemies of the cleared area leave the board; the player's units stay.
	/// </summary>
	public void StartNextArea()
	{
		this.RemoveUnits(GameUtility.UnitStand.Enemy);
	}

	public void StartAreaMove()
	{
		List<UnitController> list = this.GetPlayerUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].StartAreaMove();
		}
	}

	public void StartBossAreaMove()
	{
		this.StartAreaMove();
	}

	public void AppearArea4Players()
	{
		List<UnitController> list = this.GetPlayerUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].AppearArea();
		}
	}

	public void AppearArea4Enemys()
	{
		List<UnitController> list = this.GetEnemyUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].AppearArea();
		}
	}

	/// <summary>
	/// The battle is lost: every unit's awakening is told so.
	/// </summary>
	public void StartGameOver()
	{
		AwakenWeakPoint.GameOver(this, AwakenBase.CALL_TIMING.BEGIN_GAMEOVER);
	}

	/// <summary>
	/// The player continues: the player's units are set back on the board in full health.
	/// </summary>
	public void Continue()
	{
		this.counterPhase = CounterPhaseType.None;
		this.abilityCounterQue.Clear();
		this.removeSleepUids.Clear();
		List<UnitController> list = this.GetPlayerUnits(false, false);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Show(false, true, false);
		}
	}

	/// <summary>
	/// Before a resume snapshot each unit's model is given the cell it stands on.
	/// </summary>
	public void ResumeSave()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			UnitController unit = this.unitOrder[i];
			if (unit == null)
			{
				continue;
			}
			GameUtility.Number2 index = this.GetIndexFromUid(unit.Uid, false);
			if (!index.IsEmpty)
			{
				unit.Model.SetLastIndex(index.col, index.row);
			}
		}
	}

	//===========================================================
	//	Marks and sounds.
	//===========================================================

	public void ShowStrongIcon()
	{
		List<UnitController> list = this.GetEnemyUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ShowStrongIcon();
		}
	}

	public void HideStrongIcon()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].HideStrongIcon();
			}
		}
	}

	public void StartTargetIconAnimation()
	{
		this.targetIconTimer = 0f;
	}

	/// <summary>
	/// Scale of the combo icons now; 1 until StartTargetIconAnimation.
	/// </summary>
	public float TargetIconScale
	{
		get
		{
			if (this.targetIconTimer < 0f || this.targetIconCycle <= 0f)
			{
				return 1f;
			}
			return 1f + this.targetIconPulse * Mathf.Abs(Mathf.Sin(Mathf.PI * this.targetIconTimer / this.targetIconCycle));
		}
	}

	public void ShowSkillRange(int uid, bool isAwakenSkill)
	{
		if (this.GameMain != null)
		{
			this.GameMain.ShowSkillRange(uid, isAwakenSkill);
		}
	}

	public void HideSkillRange()
	{
		if (this.GameMain != null)
		{
			this.GameMain.HideSkillRange();
		}
	}

	/// <summary>
	/// An enemy's critical hit flashes the screen.
	/// </summary>
	public void DoFlash(GameUtility.UnitStand stand)
	{
		if (this.GameMain != null && UnityUtility.isEnemy(stand))
		{
			this.GameMain.DoFlash(new Color(1f, 1f, 1f, 0.5f));
		}
	}

	public void ReservePlayHpRev()
	{
		this.reservedHpRevSe = true;
	}

	public void PlaySoulBootSe()
	{
		this.reservedSoulBootSe = true;
	}

	public void PlayAtkBootSe()
	{
		this.reservedAtkBootSe = true;
	}

	/// <summary>
	/// At the first turn, units whose skill starts charged get it full.
	/// </summary>
	public void FirstSkillMaxBoost()
	{
		List<UnitController> list = this.GetPlayerUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController unit = list[i];
			if (unit.isAfterAwakenToMaxBoostSkill)
			{
				unit.AddSkillTurn(-unit.SkillPoint);
				unit.isAfterAwakenToMaxBoostSkill = false;
			}
		}
	}

	public void AllResetSkillKillFlag()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].ResetSkillKillFlag();
			}
		}
	}

	public void ClearKnockBackIgnoreFlagAll()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].KnockBackIgnoreFlg = false;
			}
		}
	}

	public void ClearIsHitMoveFlagAll()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].IsHitMove = false;
			}
		}
	}

	public void ResetStompChkFlg()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].ResetStompChkFlg();
			}
		}
	}

	//===========================================================
	//	Playing state.
	//===========================================================

	/// <summary>
	/// True while any unit on the board is still playing something.
	/// </summary>
	public bool UnitPlayingOld
	{
		get
		{
			for (int i = 0; i < this.unitOrder.Count; i++)
			{
				if (this.unitOrder[i] != null && this.unitOrder[i].Playing)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// As UnitPlayingOld, and also while a group action of this root has not called back.
	/// </summary>
	public bool UnitPlayingNew
	{
		get { return this.runningActions > 0 || this.UnitPlayingOld; }
	}

	private IEnumerator WaitUnits(Action action)
	{
		yield return null;
		while (this.UnitPlayingOld)
		{
			yield return null;
		}
		if (action != null)
		{
			action();
		}
	}

	//===========================================================
	//	Sleep.
	//===========================================================

	/// <summary>
	/// Notes a unit hit while asleep; the next RemoveSleep rolls its wake-up.
	/// </summary>
	public void AddRemoveSleepUid(int uid)
	{
		this.removeSleepUids.Add(uid);
	}

	/// <summary>
	/// Rolls the wake-up of every unit noted by AddRemoveSleepUid.
	/// </summary>
	public void RemoveSleep()
	{
		List<int> uids = new List<int>(this.removeSleepUids);
		this.removeSleepUids.Clear();
		for (int i = 0; i < uids.Count; i++)
		{
			UnitController unit = this.GetUnitController(uids[i]);
			if (unit != null)
			{
				unit.RemoveSleep(true);
			}
		}
	}

	/// <summary>
	/// Rolls the wake-up of one unit now.
	/// </summary>
	public void RemoveSleep(UnitController unit)
	{
		if (unit == null)
		{
			return;
		}
		this.removeSleepUids.Remove(unit.Uid);
		unit.RemoveSleep(true);
	}

	//===========================================================
	//	Queues the attack steps read.
	//===========================================================

	public CounterPhaseType CounterPhase
	{
		get { return this.counterPhase; }
		set { this.counterPhase = value; }
	}

	/// <summary>
	/// Units whose skill damage counter is to play, in the order they were hit.
	/// </summary>
	public List<UnitController> SkillDmgCounterList
	{
		get { return this.skillDmgCounterList; }
	}

	public UnitController SkillDmgCounterListDequeue
	{
		get { return Dequeue(this.skillDmgCounterList); }
	}

	public void RemoveSkillDmgCounterList(UnitController unit)
	{
		this.skillDmgCounterList.Remove(unit);
	}

	/// <summary>
	/// Units whose edge armour is to strike back, in the order they were hit.
	/// </summary>
	public List<UnitController> EdgeArmorList
	{
		get { return this.edgeArmorList; }
	}

	public UnitController EdgeArmorListDequeue
	{
		get { return Dequeue(this.edgeArmorList); }
	}

	public void RemoveEdgeArmorList(UnitController unit)
	{
		this.edgeArmorList.Remove(unit);
	}

	private static UnitController Dequeue(List<UnitController> list)
	{
		if (list.Count == 0)
		{
			return null;
		}
		UnitController unit = list[0];
		list.RemoveAt(0);
		return unit;
	}

	/// <summary>
	/// Damage each attacker with a drain leader skill dealt by combos this attack, by uid.
	/// </summary>
	public Dictionary<int, SkillCounterData> HpDrainDic
	{
		get { return this.hpDrainDic; }
	}

	public void ClearDrainQueue()
	{
		this.hpDrainDic.Clear();
	}

	/// <summary>
	/// Each attacker with a drain heals by its drain rate of the damage it dealt (leader and friend
	/// skill apart). finished gets the time the heals take.
	/// </summary>
	public void RecoveryByDrain(Action<float> finished)
	{
		float delay = 0f;
		foreach (KeyValuePair<int, SkillCounterData> pair in this.hpDrainDic)
		{
			UnitController unit = this.GetUnitController(pair.Key);
			if (unit == null || unit.Dead || unit.Grave)
			{
				continue;
			}
			long heal = pair.Value.totaldmg * unit.DrainRate / 100 + pair.Value.totaldmgF * unit.DrainRateF / 100;
			if (heal <= 0)
			{
				continue;
			}
			unit.RecoverByDrain(new Dmg(heal), pair.Value.totaldmg > 0, pair.Value.totaldmgF > 0);
			delay = 0.5f;
		}
		if (finished != null)
		{
			finished(delay);
		}
	}

	public List<AttachActionData>[] AttachOrderList
	{
		get { return this.attachOrderList; }
	}

	public void ClearAttachList()
	{
		for (int i = 0; i < this.attachOrderList.Length; i++)
		{
			if (this.attachOrderList[i] != null)
			{
				this.attachOrderList[i].Clear();
			}
		}
	}

	public void ClearCounterQueue()
	{
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].ClearCounterQueue();
			}
		}
	}

	//===========================================================
	//	Ability counters.
	//===========================================================

	/// <summary>
	/// A unit with a counter ability (srcUid) was hit by dstUid: the counter's state is queued for
	/// the attacker.
	/// </summary>
	public void SetAbilityCounter(int dstUid, int srcUid, BuffType type)
	{
		this.abilityCounterQue.Enqueue(new AbilityCounter() { dstUid = dstUid, srcUid = srcUid, type = type });
	}

	public int AbilityCounterCount
	{
		get { return this.abilityCounterQue.Count; }
	}

	public void ClearCurseCounterQueue()
	{
		this.abilityCounterQue.Clear();
	}

	/// <summary>
	/// Plays the next queued counter; returns the time to wait before the next one.
	/// </summary>
	public float AbilityAction()
	{
		if (this.abilityCounterQue.Count == 0)
		{
			return 0f;
		}
		AbilityCounter counter = this.abilityCounterQue.Dequeue();
		UnitController dst = this.GetUnitController(counter.dstUid);
		UnitController src = this.GetUnitController(counter.srcUid);
		if (dst == null || dst.Dead || dst.Grave || src == null)
		{
			return 0f;
		}
		switch (counter.type)
		{
		case BuffType.Curse:
			dst.AttachCurse(src.Uid, 0, src.CurseCounterAbilityTurn, src.CurseCounterAbilityMaxRate, src.CurseCounterAbilityMaxTurn, src.CurseCounterAbilityLv, src.Attr);
			break;
		case BuffType.HpRcvLimitDown:
			dst.AttachBuff(src.Uid, 0, counter.type, src.HpRcvLimitDownCounterAbilityVal, src.HpRcvLimitDownCounterAbilityTurn, src.HpRcvLimitDownCounterAbilityType, 0, 0);
			break;
		default:
			dst.AttachBuff(src.Uid, 0, counter.type, 0, 0, 0, 0, 0);
			break;
		}
		return 0.5f;
	}

	//===========================================================
	//	Chain add attacks.
	//===========================================================

	public int ChainAddAttackPhase
	{
		get { return this.chainAddAttackPhase; }
		set { this.chainAddAttackPhase = value; }
	}

	/// <summary>
	/// Collects the units of the side whose turn it is that may strike again: phase 0 the units
	/// with a chain add attack of their own, phase 1 the counters, phase 2 the rest with a leader
	/// skill add attack.
	/// </summary>
	public void PrepareChainAddAttack()
	{
		this.ClearChainAddAttackers();
		this.chainAddAttackPhase = 0;
		List<UnitController> list = this.GetUnits(GamePlayManager.Instance.CurrentTurn, true, true);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController unit = list[i];
			if (!unit.ChainAddAttackOK)
			{
				continue;
			}
			if (unit.HasBuff(BuffType.ChainAddAttack))
			{
				this.chainAddAttackers[0].Add(unit);
			}
			else if (unit.CounterOK)
			{
				this.chainAddAttackers[1].Add(unit);
			}
			else if (unit.HasAddAttackL || unit.HasAddAttackF)
			{
				this.chainAddAttackers[2].Add(unit);
			}
		}
	}

	public bool HasChainAddAttacker(int phase)
	{
		return phase >= 0 && phase < this.chainAddAttackers.Length && this.chainAddAttackers[phase].Count > 0;
	}

	public void ClearChainAddAttackers()
	{
		for (int i = 0; i < this.chainAddAttackers.Length; i++)
		{
			this.chainAddAttackers[i].Clear();
		}
	}

	/// <summary>
	/// The phase's attackers strike every opposing unit their arrows reach; whenEnd once all have
	/// played.
	/// </summary>
	public void DoChainAddAttack(int phase, Action whenEnd)
	{
		List<UnitController> attackers = new List<UnitController>(this.chainAddAttackers[phase]);
		this.chainAddAttackers[phase].Clear();
		Dictionary<UnitController, List<StAttackData>> datas = new Dictionary<UnitController, List<StAttackData>>();
		for (int i = 0; i < attackers.Count; i++)
		{
			UnitController attacker = attackers[i];
			if (!attacker.ChainAddAttackOK)
			{
				continue;
			}
			List<UnitController> defenders = this.GetUnits(UnityUtility.GetReverse(attacker.Stand), true, true);
			for (int j = 0; j < defenders.Count; j++)
			{
				List<AttackUnit> hits = this.GetAttackUnits(defenders[j], attacker.Stand);
				for (int k = 0; k < hits.Count; k++)
				{
					if (hits[k].attacker == attacker)
					{
						AddAttackData(datas, hits[k], defenders[j]);
					}
				}
			}
		}
		this.PlayAttacks(datas, GameUtility.AttackType.AddAttack, (played) => { if (whenEnd != null) whenEnd(); });
	}

	//===========================================================
	//	Attacks.
	//===========================================================

	/// <summary>
	/// Start of the attack step of a turn: nothing is left of the last one.
	/// </summary>
	public void StartAttack(GameUtility.UnitStand stand)
	{
		this.counterPhase = CounterPhaseType.None;
		this.chainAddAttackPhase = 0;
		for (int i = 0; i < this.unitOrder.Count; i++)
		{
			if (this.unitOrder[i] != null)
			{
				this.unitOrder[i].ResetCombo();
			}
		}
	}

	/// <summary>
	/// The units of stand whose arrows point at the defender's cells, each once, with the arrow
	/// they strike with.
	/// </summary>
	public List<AttackUnit> GetAttackUnits(UnitController defender, GameUtility.UnitStand stand)
	{
		List<AttackUnit> list = new List<AttackUnit>(8);
		if (defender == null || defender.Stand == stand || defender.Dead || defender.Grave)
		{
			return list;
		}
		GameUtility.Number2 anchor = this.GetIndexFromUid(defender.Uid, false);
		if (anchor.IsEmpty)
		{
			return list;
		}
		int size = UnityUtility.isLarge(defender.Size) ? 2 : 1;
		HashSet<int> found = new HashSet<int>();
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				int dCol = anchor.col + i;
				int dRow = anchor.row + j;
				for (int c = 0; c < 3; c++)
				{
					for (int r = 0; r < 3; r++)
					{
						if (c == 1 && r == 1)
						{
							continue;
						}
						// The attacker stands on the opposite side of the arrow that reaches
						// (dCol, dRow).
						int aCol = dCol - (c - 1);
						int aRow = dRow - (r - 1);
						UnitController attacker = this.GetUnitController(aCol, aRow);
						if (attacker == null || attacker.Stand != stand || attacker.Dead || attacker.Grave || found.Contains(attacker.Uid))
						{
							continue;
						}
						int index = this.GetUnitIndex(aCol, aRow);
						int[,] range = attacker.GetAtkRange(index);
						if (range == null || range[c, r] < 1)
						{
							continue;
						}
						found.Add(attacker.Uid);
						GameUtility.MoveDir dir = tbl_AttackDir[c, r];
						int targetIndex = this.GetUnitIndex(dCol, dRow);
						GameUtility.CmnDir dmgDir = AwDamageRangeJudge(attacker, aCol, aRow, dCol, dRow, this.AwGetContainerIndex(dCol, dRow), defender, targetIndex);
						list.Add(new AttackUnit(attacker, dir, dir, index, targetIndex, dmgDir, false));
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Plays normal attacks (isCounter: counters, isCrossCounter: cross counters): each attacker
	/// strikes all its defenders of the list at once. callback(true) once every attacker has
	/// played, callback(false) when none could attack.
	/// </summary>
	public void AttackAction(List<JudgeInfo> judgeList, bool isCounter, bool isCrossCounter, bool isChainAddAttack, Action<bool> callback)
	{
		Dictionary<UnitController, List<StAttackData>> datas = new Dictionary<UnitController, List<StAttackData>>();
		for (int i = 0; judgeList != null && i < judgeList.Count; i++)
		{
			JudgeInfo info = judgeList[i];
			if (info == null || !info.Check())
			{
				continue;
			}
			for (int j = 0; j < info.attackers.Count; j++)
			{
				AddAttackData(datas, info.attackers[j], info.defender);
			}
		}
		GameUtility.AttackType type = isCrossCounter ? GameUtility.AttackType.CrossCounter
			: isCounter ? GameUtility.AttackType.Counter
			: isChainAddAttack ? GameUtility.AttackType.AddAttack
			: GameUtility.AttackType.Normal;
		this.PlayAttacks(datas, type, callback);
	}

	/// <summary>
	/// Plays a combo: several attackers on one defender. Each attacker first shows the combo
	/// count, then all strike. callback as AttackAction.
	/// </summary>
	public void AttackAction(List<AttackUnit> attackers, UnitController defender, bool isComboCounter, bool isChainAddAttack, Action<bool> callback)
	{
		JudgeInfo info = new JudgeInfo(defender);
		for (int i = 0; attackers != null && i < attackers.Count; i++)
		{
			info.AttachAttacker(attackers[i]);
		}
		if (defender == null || !info.Check())
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		int attrs = 0;
		for (int i = 0; i < info.attackers.Count; i++)
		{
			attrs |= 1 << (int)info.attackers[i].attacker.Attr;
		}
		int total = info.attackers.Count;
		int waiting = total;
		this.runningActions++;
		UnitController.UnitHandler comboEnd = (u, hkey) =>
		{
			if (--waiting > 0)
			{
				return;
			}
			this.runningActions--;
			Dictionary<UnitController, List<StAttackData>> datas = new Dictionary<UnitController, List<StAttackData>>();
			for (int i = 0; i < info.attackers.Count; i++)
			{
				AddAttackData(datas, info.attackers[i], defender);
			}
			this.PlayAttacks(datas, GameUtility.AttackType.Combo, callback);
		};
		for (int i = 0; i < total; i++)
		{
			info.attackers[i].attacker.OnCombo(i + 1, total, 0, 0, attrs, false, comboEnd, 0);
		}
	}

	/// <summary>
	/// A large unit strikes along one side: each of its cells hits the defenders listed for it.
	/// </summary>
	public void LargeAttackAction(UnitController attacker, Dictionary<int, List<StDefender>> defenders, GameUtility.MoveDir dir, Action<bool> callback)
	{
		List<StAttackData> list = new List<StAttackData>(4);
		if (attacker != null && attacker.AttackOK && defenders != null)
		{
			foreach (KeyValuePair<int, List<StDefender>> pair in defenders)
			{
				List<StDefender> targets = new List<StDefender>();
				for (int i = 0; i < pair.Value.Count; i++)
				{
					if (!pair.Value[i].unit.Dead && !pair.Value[i].unit.Grave)
					{
						targets.Add(pair.Value[i]);
					}
				}
				if (targets.Count > 0)
				{
					list.Add(new StAttackData() { targets = targets, dir = dir });
				}
			}
		}
		Dictionary<UnitController, List<StAttackData>> datas = new Dictionary<UnitController, List<StAttackData>>();
		if (list.Count > 0)
		{
			datas[attacker] = list;
		}
		this.PlayAttacks(datas, GameUtility.AttackType.Normal, callback);
	}

	private static void AddAttackData(Dictionary<UnitController, List<StAttackData>> datas, AttackUnit atkUnit, UnitController defender)
	{
		List<StAttackData> list;
		if (!datas.TryGetValue(atkUnit.attacker, out list))
		{
			list = new List<StAttackData>(4);
			datas[atkUnit.attacker] = list;
		}
		List<StDefender> targets = new List<StDefender>(1);
		targets.Add(new StDefender(defender, atkUnit.isSurprise, null, atkUnit.dmgDir, atkUnit.isAwakenArrowAttack));
		list.Add(new StAttackData() { targets = targets, dir = atkUnit.dir });
	}

	private void PlayAttacks(Dictionary<UnitController, List<StAttackData>> datas, GameUtility.AttackType type, Action<bool> callback)
	{
		if (datas.Count == 0)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		int waiting = datas.Count;
		this.runningActions++;
		UnitController.UnitHandler attacked = (u, hkey) =>
		{
			if (--waiting > 0)
			{
				return;
			}
			this.runningActions--;
			if (callback != null)
			{
				callback(true);
			}
		};
		foreach (KeyValuePair<UnitController, List<StAttackData>> pair in datas)
		{
			pair.Key.OnAttack(pair.Value, type, attacked, 0);
		}
	}

	/// <summary>
	/// A hit that drives the unit back along dir: it takes the damage (as ReceiveAttackParam
	/// describes), then, still standing and not guarded, slides one cell (Normal, Once) or as far
	/// as it can (the other kinds) over empty cells. Returns the damage dealt.
	/// </summary>
	public long AttackKnockBackAction(int uid, GameUtility.MoveDir dir, GameUtility.Number2 pos, GameUtility.KnockBackType knockBackType,
		Dmg dmg, int stun, GameUtility.DamageType dmgType, int atkCnt, int plusAtkCnt, int totalCombo, int plusTotalCombo, int buffCombo,
		GameUtility.Attr attr, GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv,
		GameUtility.AttackType attackType, bool isCritical, double criticalRate, int index, TrampleTarget trampleTarget, bool ignoreDodge,
		ISkillHandler handler = null, bool isStunType = false, bool ignoreBuff = false, int skillHitCount = 1, int effectLv = 1, bool isBarrier = false,
		bool hasDrain = false, bool hasPenetration = false, bool isChainSkill = false, bool isReliefPenetration = false)
	{
		UnitController unit = this.GetUnitController(uid);
		if (unit == null || unit.Dead || unit.Grave)
		{
			return 0;
		}
		ReceiveAttackParam prm = new ReceiveAttackParam(dmg, dmgType, atkCnt, plusAtkCnt, totalCombo, plusTotalCombo, buffCombo,
			attr, sub1Attr, sub1AttrLv, sub2Attr, sub2AttrLv, attackType, dir, false, isCritical, criticalRate, stun, 0, index,
			ignoreDodge, handler, ignoreBuff, true, skillHitCount, effectLv, isBarrier, false, trampleTarget);
		prm.isReliefPenetration = isReliefPenetration;
		Dmg dealt = unit.ReceiveAttackCore(prm);
		if (hasDrain && handler != null && handler.IsUnit && dealt > 0)
		{
			this.hpDrainDic[handler.Uid] = new SkillCounterData() { totaldmg = (long)dealt.Val, option = 1 };
		}
		if (!unit.Dead && !unit.KnockBackIgnoreFlg && dir != GameUtility.MoveDir.None)
		{
			// Normal pushes one cell; Blow sends the unit as far as the board lets it slide.
			bool once = knockBackType == GameUtility.KnockBackType.Normal;
			this.KnockBack(unit, dir, once ? 1 : Mathf.Max(GamePlayManager.F_COL, GamePlayManager.F_ROW));
		}
		return (long)dealt.Val;
	}

	private void KnockBack(UnitController unit, GameUtility.MoveDir dir, int length)
	{
		int dc = 0;
		int dr = 0;
		for (int c = 0; c < 3; c++)
		{
			for (int r = 0; r < 3; r++)
			{
				if (tbl_AttackDir[c, r] == dir)
				{
					dc = c - 1;
					dr = r - 1;
				}
			}
		}
		GameUtility.Number2 index = this.GetIndexFromUid(unit.Uid, false);
		if (index.IsEmpty || (dc == 0 && dr == 0))
		{
			return;
		}
		int col = index.col;
		int row = index.row;
		for (int k = 0; k < length; k++)
		{
			if (!this.IsFreeFor(unit, col + dc, row + dr))
			{
				break;
			}
			col += dc;
			row += dr;
		}
		if (col == index.col && row == index.row)
		{
			return;
		}
		this.ClearCells(unit.Uid);
		this.SetCells(unit, col, row);
		unit.Model.SetLastIndex(col, row);
		this.runningActions++;
		Vector2 to = this.FiledDefaultPos[col, row];
		unit.MoveTo(new Vector3(to.x, to.y, unit.DefaultPosition.z), Vector3.zero, (u) =>
		{
			this.runningActions--;
			u.DefaultPosition = new Vector3(to.x, to.y, u.DefaultPosition.z);
		});
	}

	private bool IsFreeFor(UnitController unit, int col, int row)
	{
		int size = UnityUtility.isLarge(unit.Size) ? 2 : 1;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				if (!GamePlayManager.IsInArea(col + i, row + j))
				{
					return false;
				}
				int other = this.cellUids[col + i, row + j];
				if (other != 0 && other != unit.Uid)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A dashing attack: the unit flies along its path and lands on the last cell it may take;
	/// whenEnd once it has landed.
	/// </summary>
	public void MovingAttackAction(MovingAtkInfo info, Action whenEnd)
	{
		UnitController unit = this.GetUnitController(info.attacker_uid);
		if (unit == null)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		if (info.lastEmptyPos.col != info.beginPos.col || info.lastEmptyPos.row != info.beginPos.row)
		{
			this.ClearCells(unit.Uid);
			this.SetCells(unit, info.lastEmptyPos.col, info.lastEmptyPos.row);
			unit.Model.SetLastIndex(info.lastEmptyPos.col, info.lastEmptyPos.row);
		}
		this.runningActions++;
		unit.MovingAttack(info, (u) =>
		{
			this.runningActions--;
			Vector2 to = this.FiledDefaultPos[info.lastEmptyPos.col, info.lastEmptyPos.row];
			u.DefaultPosition = new Vector3(to.x, to.y, u.DefaultPosition.z);
			if (whenEnd != null)
			{
				whenEnd();
			}
		});
	}

	/// <summary>
	/// Sends the unit to a free cell picked at random (a bit unit to one next to a living enemy
	/// if it can); whenEnd once it has arrived, at once when no cell is free.
	/// </summary>
	public void RepositionAction(int uid, Action whenEnd, bool isBit)
	{
		UnitController unit = this.GetUnitController(uid);
		List<GameUtility.Number2> cells = new List<GameUtility.Number2>();
		if (unit != null)
		{
			for (int c = 0; c < GamePlayManager.F_COL; c++)
			{
				for (int r = 0; r < GamePlayManager.F_ROW; r++)
				{
					if (this.cellUids[c, r] == 0 && this.IsFreeFor(unit, c, r) && (!isBit || this.HasLivingNeighbour(c, r, unit)))
					{
						cells.Add(new GameUtility.Number2(c, r));
					}
				}
			}
		}
		if (cells.Count == 0)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		GameUtility.Number2 cell = cells[Mathfx.Range(Mathfx.Rkey.Generic, 0, cells.Count)];
		this.ClearCells(uid);
		this.SetCells(unit, cell.col, cell.row);
		unit.Model.SetLastIndex(cell.col, cell.row);
		this.runningActions++;
		Vector2 to = this.FiledDefaultPos[cell.col, cell.row];
		unit.Reposition(new Vector3(to.x, to.y, unit.DefaultPosition.z), (u) =>
		{
			this.runningActions--;
			if (whenEnd != null)
			{
				whenEnd();
			}
		});
	}

	private bool HasLivingNeighbour(int col, int row, UnitController unit)
	{
		for (int c = -1; c <= 1; c++)
		{
			for (int r = -1; r <= 1; r++)
			{
				UnitController other = this.GetUnitController(col + c, row + r);
				if (other != null && other != unit && other.Stand == unit.Stand && !other.Dead && !other.Grave)
				{
					return true;
				}
			}
		}
		return false;
	}

	//===========================================================
	//	Falls, revives and escapes.
	//===========================================================

	/// <summary>
	/// With every necromancer down, the graves they raise crumble. True when any did.
	/// </summary>
	public bool NecroBreakDown()
	{
		bool hadNecromancer = false;
		List<UnitController> enemys = this.GetEnemyUnits(false, false);
		for (int i = 0; i < enemys.Count; i++)
		{
			if (UnityUtility.isNecromancer(enemys[i].Model.NecroType))
			{
				hadNecromancer = true;
			}
		}
		if (!hadNecromancer || !this.IsAllNecromancersDefeated)
		{
			return false;
		}
		bool broken = false;
		for (int i = 0; i < enemys.Count; i++)
		{
			UnitController unit = enemys[i];
			if (unit.Grave && !UnityUtility.isNecromancer(unit.Model.NecroType))
			{
				unit.Model.Grave = false;
				unit.OffGrave(false);
				unit.Remove(this.RemoveUnit);
				broken = true;
			}
		}
		return broken;
	}

	/// <summary>
	/// A necromancer's turn: up to nRev graves (all when nRev is below 0) rise again.
	/// </summary>
	public void ReviveEnemyTurnStart(int nRev, List<UnitController> necroUnits)
	{
		List<UnitController> enemys = this.GetEnemyUnits(false, false);
		int count = 0;
		for (int i = 0; i < enemys.Count; i++)
		{
			UnitController unit = enemys[i];
			if (!unit.Grave || (nRev >= 0 && count >= nRev) || (necroUnits != null && necroUnits.Contains(unit)))
			{
				continue;
			}
			unit.Model.Revive(true);
			unit.DoRevive(GameUtility.UnitStand.Enemy, false);
			GamePlayManager.Instance.ReviveCount++;
			count++;
		}
	}

	/// <summary>
	/// The player's units run off the board (nextAreaDir: 0 left, 1 right, 2 up, 3 down; others
	/// left) after waitTime; whenEnd once all are gone. They are set up again in the next area.
	/// </summary>
	public IEnumerator CO_StartEscapePlayers(Action whenEnd, int nextAreaDir, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		List<UnitController> list = this.GetPlayerUnits(true, true);
		int waiting = list.Count;
		for (int i = 0; i < list.Count; i++)
		{
			list[i].StartEscapeForEnduranceArea(nextAreaDir, (u) => { waiting--; });
		}
		while (waiting > 0)
		{
			yield return null;
		}
		this.needToSetupPlayerAfterEscape = true;
		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// The black mist takes every enemy still standing, waitTime after it comes; whenEnd once
	/// their falls have played.
	/// </summary>
	public void StartBlackMistKill(float waitTime, Action whenEnd)
	{
		this.StartCoroutine(this.BlackMistKill(waitTime, whenEnd));
	}

	private IEnumerator BlackMistKill(float waitTime, Action whenEnd)
	{
		yield return new WaitForSeconds(waitTime);
		List<UnitController> list = this.GetEnemyUnits(true, true);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].DoDead(true);
		}
		yield return this.WaitUnits(whenEnd);
	}

	/// <summary>
	/// The battle's intruder breaks in on a free cell; whenEnd once it stands.
	/// </summary>
	public void ShowIntruder(bool isResume, bool animated, Action whenEnd)
	{
		PlayerModel enemy = GamePlayManager.Instance.Enemy;
		GameUnitModel model = enemy.Intruder;
		if (model == null || this.GetUnitController(model.Uid) != null)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		enemy.ShowedIntruder = true;
		GameUtility.Number2 cell = this.FindFreeCell(model);
		if (cell.IsEmpty)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		GameObject obj = GameFactory.Instance.CreateUnit(model);
		UnitController unit = obj.GetComponent<UnitController>();
		unit.Initialize(this.FiledDefaultPos[cell.col, cell.row], 0, true, false, 0);
		this.SetUnitObject(unit, cell.col, cell.row, isResume);
		unit.Show(isResume, false, animated || !isResume, true);
		this.StartCoroutine(this.WaitUnits(whenEnd));
	}

	//===========================================================
	//	Drops.
	//===========================================================

	public void AddDropItem(GameUtility.DropItem item, Vector2 pos, int val, List<BadgeModel> badges)
	{
		if (this.GameMain != null && this.GameMain.DropItemRoot != null)
		{
			this.GameMain.DropItemRoot.AddDropItem(item, pos, val, badges);
		}
	}

	/// <summary>
	/// Awaken points drop for the given side at the world position (x, y) and fly to its gauge.
	/// </summary>
	public void DropAwakenPtAction(GameUtility.UnitStand stand, int pt, float x, float y)
	{
		if (pt <= 0 || this.GameMain == null || this.GameMain.DropItemRoot == null)
		{
			return;
		}
		DropItemRootController dropRoot = this.GameMain.DropItemRoot;
		Vector3 local = dropRoot.transform.InverseTransformPoint(new Vector3(x, y, 0f));
		GameUtility.DropItem item = UnityUtility.isPlayer(stand) ? GameUtility.DropItem.PlayerAwakenPt : GameUtility.DropItem.EnemyAwakenPt;
		dropRoot.AddDropItem(item, new Vector2(local.x, local.y), pt, null);
	}

	//===========================================================
	//	Weak sides of awakening.
	//===========================================================

	/// <summary>
	/// Side of the defender's cell (tgtCol, tgtRow) that an attack from (atkCol, atkRow) strikes:
	/// None when containerIndex is -1 (no unit to hit there) or the cells are the same. k is the
	/// hit cell's index in a large defender (ignored for a normal one).
	/// </summary>
	public static GameUtility.CmnDir AwDamageRangeJudge(UnitController atkUnit, int atkCol, int atkRow, int tgtCol, int tgtRow, int containerIndex, UnitController defUnit, int k)
	{
		if (containerIndex == -1 || defUnit == null)
		{
			return GameUtility.CmnDir.None;
		}
		int c = Math.Sign(tgtCol - atkCol) + 1;
		int r = Math.Sign(tgtRow - atkRow) + 1;
		if (c == 1 && r == 1)
		{
			return GameUtility.CmnDir.None;
		}
		return AwGetDmgDir(c, r, UnityUtility.isNormal(defUnit.Size) ? -1 : k);
	}

	/// <summary>
	/// Side struck by an attack going (c - 1, r - 1) from the attacker onto the defender's cell.
	/// k -1 is a normal defender; 0 to 3 the cell of a large one (top left, top right, bottom
	/// left, bottom right). An attack that would come from inside the large unit is taken by the
	/// side it crosses from outside; None when it crosses none.
	/// </summary>
	public static GameUtility.CmnDir AwGetDmgDir(int c, int r, int k)
	{
		// Seen from the defender the attacker is on the opposite side of the attack.
		int fromCol = 1 - c;
		int fromRow = 1 - r;
		if (k < 0)
		{
			return CmnDirOf(fromCol, fromRow);
		}
		int cellCol = k / 2;
		int cellRow = k % 2;
		// The attacker's side lies outside the 2x2 unit only where it leaves the unit's cells.
		bool outCol = fromCol != 0 && (cellCol + fromCol < 0 || cellCol + fromCol > 1);
		bool outRow = fromRow != 0 && (cellRow + fromRow < 0 || cellRow + fromRow > 1);
		if (outCol && outRow)
		{
			return CmnDirOf(fromCol, fromRow);
		}
		if (outCol)
		{
			if (fromCol < 0)
			{
				return (cellRow == 0) ? GameUtility.CmnDir.T0 : GameUtility.CmnDir.T1;
			}
			return (cellRow == 0) ? GameUtility.CmnDir.B0 : GameUtility.CmnDir.B1;
		}
		if (outRow)
		{
			if (fromRow < 0)
			{
				return (cellCol == 0) ? GameUtility.CmnDir.L0 : GameUtility.CmnDir.L1;
			}
			return (cellCol == 0) ? GameUtility.CmnDir.R0 : GameUtility.CmnDir.R1;
		}
		return GameUtility.CmnDir.None;
	}

	private static GameUtility.CmnDir CmnDirOf(int fromCol, int fromRow)
	{
		if (fromCol < 0)
		{
			return (fromRow < 0) ? GameUtility.CmnDir.TL : (fromRow > 0) ? GameUtility.CmnDir.TR : GameUtility.CmnDir.T;
		}
		if (fromCol > 0)
		{
			return (fromRow < 0) ? GameUtility.CmnDir.BL : (fromRow > 0) ? GameUtility.CmnDir.BR : GameUtility.CmnDir.B;
		}
		return (fromRow < 0) ? GameUtility.CmnDir.L : (fromRow > 0) ? GameUtility.CmnDir.R : GameUtility.CmnDir.None;
	}
}

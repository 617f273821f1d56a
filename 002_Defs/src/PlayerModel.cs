using System.Collections.Generic;

/// <summary>
/// One side of a battle: the unit models of each area (the player has one, area 0), the enemy's
/// intruder, the forms units turn into when they fall or awaken, and the side's leader skill
/// counters. Built once per battle by GamePlayManager; ResumeSave/ResumeSaveDisk/ResumeLoadDisk
/// keep it in the resume file.
/// </summary>
public class PlayerModel
{
	private static readonly string RESUME_KEY = "playerModel_";

	private GameUtility.UnitStand stand;

	/// <summary>
	/// Unit models by area. Awaken forms and fall forms are kept with the units they belong to.
	/// </summary>
	private List<List<GameUnitModel>> areas = new List<List<GameUnitModel>>();

	private GameUnitModel intruder;
	private bool showedIntruder;

	/// <summary>
	/// Forms units turn into when they fall, and awaken forms, by their uid.
	/// </summary>
	private Dictionary<int, GameUnitModel> deadNextUnits = new Dictionary<int, GameUnitModel>(UnityUtility.IntComparer);
	private Dictionary<int, GameUnitModel> awakenUnits = new Dictionary<int, GameUnitModel>(UnityUtility.IntComparer);

	private int[] leaderSkillIntervals = new int[GameUtility.LeaderSkillNumMax];
	private int[] friendLeaderSkillIntervals = new int[GameUtility.LeaderSkillNumMax];
	private bool isStaticLeaderSkill;
	private bool isStaticFriendLeaderSkill;

	// Snapshot taken by ResumeSave and written by ResumeSaveDisk.
	private int[] resumeLeaderSkillIntervals = new int[GameUtility.LeaderSkillNumMax];
	private int[] resumeFriendLeaderSkillIntervals = new int[GameUtility.LeaderSkillNumMax];
	private bool resumeIsStaticLeaderSkill;
	private bool resumeIsStaticFriendLeaderSkill;
	private bool resumeShowedIntruder;

	private List<GameUnitModel> list_Units = new List<GameUnitModel>(16);

	private PlayerModel(GameUtility.UnitStand _stand)
	{
		this.stand = _stand;
	}

	//===========================================================
	//	Build.
	//===========================================================

	/// <summary>
	/// The player's side from the active deck.
	/// </summary>
	public static PlayerModel Build()
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Player);
		UserModel user = UserManager.Instance.User;
		int[] activeDeck = user.Deck.ActiveDeck;
		List<GameUnitModel> units = model.AddArea();
		for (int i = 0; i < activeDeck.Length; i++)
		{
			if (activeDeck[i] == GameUtility.INVALID_UID)
			{
				continue;
			}
			UnitModel unit = user.GetUnit(activeDeck[i]);
			if (unit == null)
			{
				continue;
			}
			model.AddPlayerUnit(units, unit, i, i == DeckModel.LEADER_SLOT_INDEX, false);
		}
		return model;
	}

	/// <summary>
	/// The player's side from a tower floor's fixed deck.
	/// </summary>
	public static PlayerModel Build(ChallengeModel challenge)
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Player);
		List<GameUnitModel> units = model.AddArea();
		for (int i = 0; i < challenge.decks.Length; i++)
		{
			GameUnitMasterModel deckUnit = challenge.decks[i];
			if (deckUnit == null || deckUnit.id == GameUtility.INVALID_UID)
			{
				continue;
			}
			UnitModel unit = UnitModel.GetUnitModel(deckUnit);
			if (unit == null)
			{
				continue;
			}
			model.AddPlayerUnit(units, unit, i, i == DeckModel.LEADER_SLOT_INDEX, false);
		}
		return model;
	}

	/// <summary>
	/// The player's GvM side: the GvM deck, with the guild member's unit in the friend slot.
	/// </summary>
	public static PlayerModel Build(UnitModel friend)
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Player);
		UserModel user = UserManager.Instance.User;
		int[] gvmDeck = user.Deck.GvmDeck;
		List<GameUnitModel> units = model.AddArea();
		for (int i = 0; i < gvmDeck.Length; i++)
		{
			if (gvmDeck[i] == GameUtility.INVALID_UID)
			{
				continue;
			}
			UnitModel unit = user.GetUnit(gvmDeck[i]);
			if (unit == null)
			{
				continue;
			}
			model.AddPlayerUnit(units, unit, i, i == DeckModel.LEADER_SLOT_INDEX, false);
		}
		// The friend slot comes after the GvM deck's own slots.
		if (friend != null)
		{
			model.AddPlayerUnit(units, friend, DeckModel.GVM_FRIEND_SLOT_INDEX, false, true);
		}
		return model;
	}

	/// <summary>
	/// The enemy of a dungeon floor, one list of enemies an area. A coop fortress boss takes its
	/// HP and attack from the server's boss data.
	/// </summary>
	public static PlayerModel Build(List<EnemyModel[]> areaEnemys, MpFortressBossModel boss, bool isMpMode)
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Enemy);
		for (int i = 0; i < areaEnemys.Count; i++)
		{
			List<GameUnitModel> units = model.AddArea();
			EnemyModel[] enemys = areaEnemys[i];
			if (enemys == null)
			{
				continue;
			}
			for (int j = 0; j < enemys.Length; j++)
			{
				EnemyModel enemy = enemys[j];
				int maxHp = enemy.maxHp;
				int zanHp = enemy.hp;
				int forceAtk = enemy.atk;
				if (boss != null && boss.mid > 0 && enemy.id == boss.mid)
				{
					maxHp = (int)(long)boss.hpmax;
					zanHp = (int)(long)boss.hp;
					forceAtk = boss.atk;
				}
				units.Add(CreateEnemy(enemy, j, isMpMode, maxHp, zanHp, forceAtk));
			}
			model.LinkDeadNextUnits(units);
		}
		return model;
	}

	/// <summary>
	/// The enemy of a battle: its target party, and the intruder that may break in.
	/// </summary>
	public static PlayerModel Build(EnemyModel[] target, EnemyModel intruder)
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Enemy);
		List<GameUnitModel> units = model.AddArea();
		for (int i = 0; i < target.Length; i++)
		{
			GameUnitModel unit = CreateBattleEnemy(target[i], i);
			units.Add(unit);
			model.AddAwakenUnit(units, unit, target[i].slv, target[i].sub1Attr, target[i].sub2Attr, BadgeUtility.CreateEquipBadges(target[i].badges));
		}
		if (intruder != null && intruder.id > 0)
		{
			model.intruder = CreateBattleEnemy(intruder, target.Length);
		}
		return model;
	}

	/// <summary>
	/// The enemy of a GvM fight: the guild's monster with the HP it has left, and its helpers.
	/// </summary>
	public static PlayerModel Build(GvmEnemyModel gvmEnemy)
	{
		PlayerModel model = new PlayerModel(GameUtility.UnitStand.Enemy);
		List<GameUnitModel> units = model.AddArea();
		List<BadgeModel> badges = gvmEnemy.badges;
		units.Add(new GameUnitModel(gvmEnemy.id, 0, gvmEnemy.lv, badges, BadgeUtility.CreateEquipBadges(badges), gvmEnemy.hp, gvmEnemy.stun));
		if (gvmEnemy.subMonsters != null)
		{
			for (int i = 0; i < gvmEnemy.subMonsters.Length; i++)
			{
				units.Add(CreateEnemy(gvmEnemy.subMonsters[i], i + 1, false, gvmEnemy.subMonsters[i].maxHp, gvmEnemy.subMonsters[i].hp, gvmEnemy.subMonsters[i].atk));
			}
		}
		return model;
	}

	private List<GameUnitModel> AddArea()
	{
		List<GameUnitModel> units = new List<GameUnitModel>(8);
		this.areas.Add(units);
		return units;
	}

	private void AddPlayerUnit(List<GameUnitModel> units, UnitModel unit, int index, bool isLeader, bool isFriend)
	{
		GameUnitModel model = new GameUnitModel(unit.Id, unit.Uid, unit.Lv, unit.SLv, unit.Sub1AttrValue, unit.Sub2AttrValue, unit.Badges, unit.EquipBadges, index, index, isLeader, isFriend);
		units.Add(model);
		this.AddAwakenUnit(units, model, unit.SLv, unit.Sub1AttrValue, unit.Sub2AttrValue, unit.EquipBadges);
	}

	/// <summary>
	/// A unit that can awaken gets its awaken form beside it, named by its AwakenAfterUid.
	/// </summary>
	private void AddAwakenUnit(List<GameUnitModel> units, GameUnitModel unit, int slv, int sub1Attr, int sub2Attr, int[] equipBadges)
	{
		UnitMasterModel awakenMaster = MasterManager.Instance.GetAwakenUnit(unit.Id);
		if (awakenMaster == null)
		{
			return;
		}
		GameUnitModel awakenUnit = new GameUnitModel(awakenMaster.id, 0, unit.Lv, slv, sub1Attr, sub2Attr, unit.Badges, equipBadges, unit.Index, unit.StartingPosition, false, unit.Friend);
		unit.AwakenAfterUid = awakenUnit.Uid;
		units.Add(awakenUnit);
		this.awakenUnits[awakenUnit.Uid] = awakenUnit;
	}

	private static GameUnitModel CreateEnemy(EnemyModel enemy, int index, bool isMpMode, int maxHp, int zanHp, int forceAtk)
	{
		return new GameUnitModel(enemy.id, 0, enemy.lv, enemy.slv, enemy.sub1Attr, enemy.sub2Attr,
			enemy.pos, enemy.mov, index,
			enemy.award, enemy.aType, enemy.aNum, enemy.aBadges,
			enemy.leader > 0, enemy.badges, BadgeUtility.CreateEquipBadges(enemy.badges),
			enemy.necroType, enemy.necroTurn, enemy.necroDir, enemy.necroRebornTimes,
			enemy.skillCyc, enemy.vflg, enemy.nuid,
			enemy.hadesAtkUpRate, enemy.hadesHpUpRate, isMpMode,
			maxHp, zanHp, forceAtk);
	}

	private static GameUnitModel CreateBattleEnemy(EnemyModel enemy, int index)
	{
		return new GameUnitModel(enemy.id, 0, enemy.lv, enemy.slv, enemy.sub1Attr, enemy.sub2Attr, enemy.badges, BadgeUtility.CreateEquipBadges(enemy.badges), index, enemy.leader > 0);
	}

	/// <summary>
	/// An enemy's TransformUid first holds the unit id of its next form (EnemyModel.nuid). The
	/// forms of one enemy stand before it in the area's list (see GamePlayManager.BreakModel), so
	/// the nearest unlinked form before it with that id is the one it turns into; both are then
	/// linked by uid and the form is kept in DeadNextUnits.
	/// </summary>
	private void LinkDeadNextUnits(List<GameUnitModel> units)
	{
		for (int i = units.Count - 1; i >= 0; i--)
		{
			GameUnitModel unit = units[i];
			int nextId = unit.TransformUid;
			unit.TransformUid = 0;
			if (nextId <= 0)
			{
				continue;
			}
			for (int j = i - 1; j >= 0; j--)
			{
				GameUnitModel next = units[j];
				if (next.Id == nextId && !next.IsTrasnformAfterUnit)
				{
					unit.TransformUid = next.Uid;
					next.TransformBeforeUid = unit.Uid;
					this.deadNextUnits[next.Uid] = next;
					break;
				}
			}
		}
	}

	//===========================================================
	//	Units.
	//===========================================================

	/// <summary>
	/// The unit models of an area (the player has only area 0; an area out of range gives an
	/// empty list). The intruder belongs to every area once it has broken in, if withIntruder.
	/// The list is shared: read it before the next call.
	/// </summary>
	public List<GameUnitModel> Units(int area, bool withIntruder)
	{
		this.list_Units.Clear();
		if (area >= 0 && area < this.areas.Count)
		{
			this.list_Units.AddRange(this.areas[area]);
		}
		if (withIntruder && this.intruder != null && this.showedIntruder)
		{
			this.list_Units.Add(this.intruder);
		}
		return this.list_Units;
	}

	public GameUnitModel GetLeader(int area, bool withIntruder)
	{
		List<GameUnitModel> units = this.Units(area, withIntruder);
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].Leader)
			{
				return units[i];
			}
		}
		return null;
	}

	public GameUnitModel GetFriend(int area)
	{
		List<GameUnitModel> units = this.Units(area, false);
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].Friend)
			{
				return units[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Mean max HP of the side's first area, not counting awaken forms and fall forms.
	/// </summary>
	public int AverageMaxHp
	{
		get
		{
			long total = 0;
			int count = 0;
			List<GameUnitModel> units = this.Units(0, false);
			for (int i = 0; i < units.Count; i++)
			{
				if (this.awakenUnits.ContainsKey(units[i].Uid) || units[i].IsTrasnformAfterUnit)
				{
					continue;
				}
				total += units[i].MaxHp;
				count++;
			}
			return (count > 0) ? (int)(total / count) : 0;
		}
	}

	public Dictionary<int, GameUnitModel> DeadNextUnits
	{
		get { return this.deadNextUnits; }
	}

	public Dictionary<int, GameUnitModel> AwakenUnits
	{
		get { return this.awakenUnits; }
	}

	/// <summary>
	/// True when an awaken form's uid; such a unit joins the board only when its unit awakens.
	/// </summary>
	public bool IsAwakenUnit(int uid)
	{
		return this.awakenUnits.ContainsKey(uid);
	}

	//===========================================================
	//	Intruder.
	//===========================================================

	public GameUnitModel Intruder
	{
		get { return this.intruder; }
	}

	public bool HasIntruder
	{
		get { return this.intruder != null; }
	}

	/// <summary>
	/// Set once the intruder has broken in; from then on it is one of the side's units.
	/// </summary>
	public bool ShowedIntruder
	{
		get { return this.showedIntruder; }
		set { this.showedIntruder = value; }
	}

	//===========================================================
	//	Leader skills.
	//===========================================================

	public int LeaderSkillInterval
	{
		get { return this.leaderSkillIntervals[0]; }
		set { this.leaderSkillIntervals[0] = value; }
	}

	public int LeaderSkillInterval2
	{
		get { return this.leaderSkillIntervals[1]; }
		set { this.leaderSkillIntervals[1] = value; }
	}

	public int LeaderSkillInterval3
	{
		get { return this.leaderSkillIntervals[2]; }
		set { this.leaderSkillIntervals[2] = value; }
	}

	public int FriendLeaderSkillInterval
	{
		get { return this.friendLeaderSkillIntervals[0]; }
		set { this.friendLeaderSkillIntervals[0] = value; }
	}

	public int FriendLeaderSkillInterval2
	{
		get { return this.friendLeaderSkillIntervals[1]; }
		set { this.friendLeaderSkillIntervals[1] = value; }
	}

	public int FriendLeaderSkillInterval3
	{
		get { return this.friendLeaderSkillIntervals[2]; }
		set { this.friendLeaderSkillIntervals[2] = value; }
	}

	/// <summary>
	/// Set when a leader skill that normal skills cannot overwrite has been applied.
	/// </summary>
	public bool IsStaticLeaderSkill
	{
		get { return this.isStaticLeaderSkill; }
		set { this.isStaticLeaderSkill = value; }
	}

	public bool IsStaticFriendLeaderSkill
	{
		get { return this.isStaticFriendLeaderSkill; }
		set { this.isStaticFriendLeaderSkill = value; }
	}

	/// <summary>
	/// Lights the leader skill icon of the leaders (and friends) whose fixed skill is in force.
	/// </summary>
	public void FlashStaticLeaderSkillIcon(int area)
	{
		List<GameUnitModel> units = this.Units(area, true);
		for (int i = 0; i < units.Count; i++)
		{
			GameUnitModel unit = units[i];
			if (this.isStaticLeaderSkill && unit.Leader)
			{
				unit.IsLeaderSkillOn = true;
			}
			if (this.isStaticFriendLeaderSkill && unit.Friend)
			{
				unit.IsFriendLeaderSkillOn = true;
			}
		}
	}

	//===========================================================
	//	Turn and area.
	//===========================================================

	/// <summary>
	/// At the end of the enemy's turn the skills the player used this turn are forgotten.
	/// </summary>
	public void TurnEnd()
	{
		for (int i = 0; i < this.areas.Count; i++)
		{
			List<GameUnitModel> units = this.areas[i];
			for (int j = 0; j < units.Count; j++)
			{
				units[j].ResetPlayerTurnUsedSkill();
			}
		}
		if (this.intruder != null)
		{
			this.intruder.ResetPlayerTurnUsedSkill();
		}
	}

	/// <summary>
	/// Continue after a lost battle: the player's units all come back; the enemy's units of the
	/// area fought in are set up again.
	/// </summary>
	public void Continue(int area)
	{
		List<GameUnitModel> units = UnityUtility.isPlayer(this.stand) ? this.Units(0, true) : this.Units(area, true);
		for (int i = 0; i < units.Count; i++)
		{
			units[i].Continue();
		}
	}

	public void AreaReset()
	{
		for (int i = 0; i < this.areas.Count; i++)
		{
			List<GameUnitModel> units = this.areas[i];
			for (int j = 0; j < units.Count; j++)
			{
				units[j].AreaReset();
			}
		}
		if (this.intruder != null)
		{
			this.intruder.AreaReset();
		}
	}

	//===========================================================
	//	Resume.
	//===========================================================

	/// <summary>
	/// Snapshot of the side: each unit with the cell it stands on (-1 when it is off the board),
	/// and the side's counters.
	/// </summary>
	public void ResumeSave(UnitRootController unitRoot)
	{
		for (int i = 0; i < this.areas.Count; i++)
		{
			List<GameUnitModel> units = this.areas[i];
			for (int j = 0; j < units.Count; j++)
			{
				SaveUnit(units[j], unitRoot);
			}
		}
		if (this.intruder != null)
		{
			SaveUnit(this.intruder, unitRoot);
		}
		this.SaveCounters();
	}

	private void SaveCounters()
	{
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; i++)
		{
			this.resumeLeaderSkillIntervals[i] = this.leaderSkillIntervals[i];
			this.resumeFriendLeaderSkillIntervals[i] = this.friendLeaderSkillIntervals[i];
		}
		this.resumeIsStaticLeaderSkill = this.isStaticLeaderSkill;
		this.resumeIsStaticFriendLeaderSkill = this.isStaticFriendLeaderSkill;
		this.resumeShowedIntruder = this.showedIntruder;
	}

	private static void SaveUnit(GameUnitModel unit, UnitRootController unitRoot)
	{
		GameUtility.Number2 index = (unitRoot != null) ? unitRoot.GetIndexFromUid(unit.Uid, false) : GameUtility.Number2.Empty;
		if (GamePlayManager.IsInArea(index.col, index.row))
		{
			unit.Save(index.col, index.row);
		}
		else
		{
			unit.Save(-1, -1);
		}
	}

	/// <summary>
	/// Writes the last snapshot: the side's counters and the uids of its units by area under one
	/// key a side, and each unit under its uid.
	/// </summary>
	public void ResumeSaveDisk()
	{
		SaveManager sm = SaveManager.Instance;
		Dictionary<string, int> intDic = new Dictionary<string, int>(UnityUtility.StringComparer);
		intDic["areaCount"] = this.areas.Count;
		for (int i = 0; i < this.areas.Count; i++)
		{
			List<GameUnitModel> units = this.areas[i];
			intDic["area_" + i] = units.Count;
			for (int j = 0; j < units.Count; j++)
			{
				intDic["uid_" + i + "_" + j] = units[j].Uid;
				units[j].SaveDisk();
			}
		}
		intDic["intruder"] = (this.intruder != null) ? this.intruder.Uid : 0;
		if (this.intruder != null)
		{
			this.intruder.SaveDisk();
		}
		intDic["showedIntruder"] = this.resumeShowedIntruder ? 1 : 0;
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; i++)
		{
			intDic["lsIvl_" + i] = this.resumeLeaderSkillIntervals[i];
			intDic["flsIvl_" + i] = this.resumeFriendLeaderSkillIntervals[i];
		}
		intDic["staticLs"] = this.resumeIsStaticLeaderSkill ? 1 : 0;
		intDic["staticFls"] = this.resumeIsStaticFriendLeaderSkill ? 1 : 0;
		sm.SaveDictionaryResume(intDic, RESUME_KEY + (int)this.stand);
		sm.SaveListResume(new List<int>(this.deadNextUnits.Keys), RESUME_KEY + (int)this.stand + "_deadNext");
		sm.SaveListResume(new List<int>(this.awakenUnits.Keys), RESUME_KEY + (int)this.stand + "_awaken");
	}

	/// <summary>
	/// Rebuilds the side of the given stand from the resume file; null when it holds none.
	/// </summary>
	public static PlayerModel ResumeLoadDisk(GameUtility.UnitStand stand)
	{
		SaveManager sm = SaveManager.Instance;
		Dictionary<string, int> intDic = sm.LoadDictionaryResume<string, int>(RESUME_KEY + (int)stand);
		if (intDic == null)
		{
			return null;
		}
		PlayerModel model = new PlayerModel(stand);
		Dictionary<int, GameUnitModel> loaded = new Dictionary<int, GameUnitModel>(UnityUtility.IntComparer);
		int areaCount = UnityUtility.GetValue(intDic, "areaCount");
		for (int i = 0; i < areaCount; i++)
		{
			List<GameUnitModel> units = model.AddArea();
			int count = UnityUtility.GetValue(intDic, "area_" + i);
			for (int j = 0; j < count; j++)
			{
				GameUnitModel unit = GameUnitModel.LoadDisk(UnityUtility.GetValue(intDic, "uid_" + i + "_" + j));
				units.Add(unit);
				loaded[unit.Uid] = unit;
			}
		}
		int intruderUid = UnityUtility.GetValue(intDic, "intruder");
		if (intruderUid > 0)
		{
			model.intruder = GameUnitModel.LoadDisk(intruderUid);
		}
		model.showedIntruder = UnityUtility.GetValue(intDic, "showedIntruder") > 0;
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; i++)
		{
			model.leaderSkillIntervals[i] = UnityUtility.GetValue(intDic, "lsIvl_" + i);
			model.friendLeaderSkillIntervals[i] = UnityUtility.GetValue(intDic, "flsIvl_" + i);
		}
		model.isStaticLeaderSkill = UnityUtility.GetValue(intDic, "staticLs") > 0;
		model.isStaticFriendLeaderSkill = UnityUtility.GetValue(intDic, "staticFls") > 0;
		LoadUnitDic(sm.LoadListResume<int>(RESUME_KEY + (int)stand + "_deadNext"), loaded, model.deadNextUnits);
		LoadUnitDic(sm.LoadListResume<int>(RESUME_KEY + (int)stand + "_awaken"), loaded, model.awakenUnits);
		model.SaveCounters();
		return model;
	}

	private static void LoadUnitDic(List<int> uids, Dictionary<int, GameUnitModel> loaded, Dictionary<int, GameUnitModel> dic)
	{
		if (uids == null)
		{
			return;
		}
		for (int i = 0; i < uids.Count; i++)
		{
			GameUnitModel unit;
			if (loaded.TryGetValue(uids[i], out unit))
			{
				dic[uids[i]] = unit;
			}
		}
	}
}

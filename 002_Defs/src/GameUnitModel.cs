/*
 * Holds the live battle state of one unit and stores it so a quest can be resumed. Constructors
 * build that state from a UnitModel through SetModel, which sets stand, stats, skill turn, HP and
 * arrows and finally computes cs. Gameplay then changes it through the properties and the reset
 * methods. Saving has two steps: Save(col, row) snapshots the live fields into the nested
 * GameResumeUnitModel held in resume, and SaveDisk writes that snapshot to int and long
 * dictionaries keyed by uid. Loading runs the other way: the resume model reads the dictionaries,
 * the resume constructor copies them back, and FixBuff moves generic damage and defence buffs into
 * their melee or skill variants.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed partial class GameUnitModel : CoreUnitModel
{
	private static readonly string TAG = "GameUnitModel";

	public static readonly int HpRecoveryAtkUpLastTurn = 2;
	/// <summary>
	/// Column count of every leader and friend-leader status value table. SaveDisk, LoadDisk, the
	/// field initialisers and FixDmgAndDefLeaderStatus all loop over this many columns, so changing
	/// it changes both the table shapes and the set of saved keys.
	/// </summary>
	public static int LSValsNum = 6;

	/// <summary>
	/// Flat snapshot of a GameUnitModel used for resuming. Save copies live values in, SaveDisk
	/// writes them to dictionaries under the uid, and the static LoadDisk rebuilds a snapshot from
	/// those dictionaries. Most fields mirror same-named live fields, but some are renamed:
	/// wasContinued for continuedHp, formTableIndex for formIndex, selectedFormIdxInTable for
	/// actionIndexByForm, and awakenkSkillPillarLv for awkSkillPillarLv. Field items are flattened
	/// to ids, terms and values.
	/// </summary>
	public sealed class GameResumeUnitModel : CoreUnitModel
	{
		private static readonly string TAG = "GameResumeUnitModel";

		public int uid;
		public GameUtility.Attr attr;
		public int lv;
		public int atk;
		public int def;
		public int critical;
		public int coinUp;
		public int expUp;
		public int skill;
		public int skill2;
		public int lSkill;
		public int chargeLv;
		public int chargeTurn;
		public int chargeSkill;
		public int chargeSkill2;
		public int curseMaxTurn;
		public int curseMaxRate;
		public int curseAtk;
		public int revivalRemain;
		public int revivalRemainF;
		public int sub1AttrVal;
		public int sub2AttrVal;
		public int stunMax;
		public int stunAtk;
		public int eStunUpRate;
		public int stun;
		public int stunTurn;
		public bool onStun;
		public int vflg;
		public int deadNextUnitUid;
		public int deadBeforeUnitUid;
		public bool changedDeadNextUnit;
		public int lastCol;
		public int lastRow;
		public int fullReceoverStunCount;
		public bool dopeRge;
		public GameUtility.UnitStand stand;
		public int hp;
		public int maxHp;
		public int blockHp;
		public int blockMaxHp;
		public bool wasContinued;
		public int recoveredHp;
		public int hpRecoveryAtkUpTurnLS;
		public int hpRecoveryAtkUpTurnFS;
		public int statusOld;
		public int leaderStatusOld;
		public int friendLeaderStatusOld;
		/// <summary>
		/// Sized to BuffType.End bits like the live helpers. Save replaces all three with the live
		/// model's own helper objects, so after a Save the snapshot and the unit refer to the same
		/// helpers.
		/// </summary>
		public BuffBitFlagHelper status = new BuffBitFlagHelper((int)BuffType.End);
		public BuffBitFlagHelper leaderStatus = new BuffBitFlagHelper((int)BuffType.End);
		public BuffBitFlagHelper friendLeaderStatus = new BuffBitFlagHelper((int)BuffType.End);
		public int turnSequence;
		public long totalDmg;
		public int receiveMaxCombo;
		public int receiveTurnMaxCombo;
		public bool dead;
		public bool grave;
		public int skillReady;
		public int skillTurn;
		public int skillPoint;
		public bool leader;
		public bool friend;
		public bool isFirstTurn;
		public int index;
		public int startingPosition;
		public int pos;
		public int mov;
		public int award;
		public AwardType aType;
		public int aNum;
		public int rarity;
		public GameUtility.RarityRank rarityRank;
		public bool isCrazy;
		public bool isDestroy;
		public int formTableIndex;
		public int selectedFormIdxInTable;
		public int formTableIndexPool;
		public int selectedFormIdxInTablePool;
		public int fieldItemId;
		public int fieldItemRestTerm;
		public bool fieldItemSubTarget;
		public bool friendBuff;
		public int necroType;
		public int necroTurn;
		public int necroDir;
		public int necroRebornTimes;
		public int deadTurn;
		public int skillCyc;
		public int category;
		public int seId;
		public int cs;
		public int passTurn;
		/// <summary>
		/// The seven per-buff arrays are indexed by (int)BuffType. LoadDisk always allocates them
		/// with BuffType.End entries, whatever length was saved.
		/// </summary>
		public int[] statusCnt;
		public int[] statusVal;
		public int[] statusOpt;
		public int[] statusOpt2;
		public bool[] statusIsSeal;
		public int[] statusUnitId;
		public int[] statusSkillId;
		public bool[] optOneTimes;
		public bool[] playerUsedSkills;
		public bool[] playerTurnUsedSkills;
		/// <summary>
		/// The five range grids are 3 by 3, and SaveDisk writes all nine cells of each. On load,
		/// rgeType is read only from per-cell keys, while the other four first try a separate
		/// two-dimensional resume entry.
		/// </summary>
		public int[,] rgeType;
		public int[,] defRge;
		public int[,] mvRge;
		public int[,] bindRge;
		public int[,] longBindRge;
		/// <summary>
		/// Rows are BuffType indices and columns are the LSValsNum values of each leader buff.
		/// FullRecoverRevivalRemain reads column 2 for AutoRevive, and FixDmgAndDefLeaderStatus
		/// reads column 2 as an attack major type.
		/// </summary>
		public int[,] leaderStatusVal;
		public int[,] friendLeaderStatusVal;
		public int col;
		public int row;
		public List<BadgeModel> badges = new List<BadgeModel>();
		public List<BadgeModel> aBadges = new List<BadgeModel>();
		public int abilityBarrier;
		public int skillUseCount;
		public int askillUseCount;
		public int atkDrainCount;
		public int[] hadesCounts = new int[5]; // 炎・水・木・神・闇
		public int hadesAtkUpRate;
		public int hadesHpUpRate;
		public bool skillReadyIsAwaken;
		public int awakenPt;
		public int awakenDefaultPt;
		public int[] awkWknDir;
		public int[] awkFieldItemId;
		public int[] awkFieldItemRestTerm;
		public int[] awkFieldItemVal;
		public int awakenCost;
		public bool awakened;
		public int awakenId;
		public int awakenSkill1;
		public int awakenSkill2;
		public int awakenPtBonusProb;
		public int awakenAfterUid;
		public int awkActShield;
		public int awakenkSkillPillarLv;
		public int deadCount;
		public int transformedHpPercent;
		public long hyperRegistAbilityHp;
		public int generic_flags;
		public int formTableIndexLast;
		public int selectedFormIdxInTableLast;
		public int multiHpNum;

		/// <summary>
		/// Master record cache filled on first use by MasterModel. LoadDisk needs it only when
		/// stunMax or stunAtk is missing from the save.
		/// </summary>
		private UnitMasterModel masterModel;

		/// <summary>
		/// Both dictionaries are reused by every SaveDisk call and cleared at its start, so keys
		/// from an earlier save never leak into the next one. The constructor capacities only
		/// presize the tables.
		/// </summary>
		Dictionary<string, int> intDic_SaveDisk = new Dictionary<string, int>(1024, UnityUtility.StringComparer);
		Dictionary<string, long> longDic_SaveDisk = new Dictionary<string, long>(32, UnityUtility.StringComparer);

		public GameResumeUnitModel()
		{
		}

		/// <summary>
		/// Looks up the master unit by id the first time it is read and then keeps it. LoadDisk
		/// therefore reads id before anything that touches this property.
		/// </summary>
		private UnitMasterModel MasterModel
		{
			get
			{
				if (masterModel == null)
				{
					masterModel = MasterManager.Instance.GetUnit(id);
				}
				return masterModel;
			}
		}

		/// <summary>
		/// Copies the live model into this snapshot so SaveDisk can write it later. col and row
		/// give the board cell, which the live model does not hold itself. Arrays pass through
		/// GameUtility.CopyArray and Copy2Array, and badges through BadgeModel.Copy. The three
		/// BuffBitFlagHelper objects are taken by reference, and Save is called on each of them.
		/// </summary>
		public void Save(GameUnitModel model, int col, int row)
		{
			uid = model.uid;
			id = model.id;
			attr = model.attr;
			lv = model.lv;
			atk = model.atk;
			def = model.def;
			critical = model.critical;
			coinUp = model.coinUp;
			expUp = model.expUp;

			skill = model.skill;
			skill2 = model.skill2;
			lSkill = model.lSkill;
			chargeLv = model.ChargeLv;
			chargeTurn = model.ChargeTurn;
			chargeSkill = model.chargeSkill;
			chargeSkill2 = model.chargeSkill2;
			curseMaxRate = model.curseMaxRate;
			curseMaxTurn = model.curseMaxTurn;
			revivalRemain = model.RevivalRemain;
			revivalRemainF = model.RevivalRemainF;
			sub1AttrVal = model.sub1AttrVal;
			sub2AttrVal = model.sub2AttrVal;

			stun = model.stun;
			stunMax = model.stunMax;
			stunAtk = model.stunAtk;
			eStunUpRate = model.eStunUpRate;
			stunTurn = model.stunTurn;
			onStun = model.onStun;

			vflg = model.vflg;
			deadNextUnitUid = model.deadNextUnitUid;
			deadBeforeUnitUid = model.deadBeforeUnitUid;
			changedDeadNextUnit = model.changedDeadNextUnit;
			lastCol = model.lastCol;
			lastRow = model.lastRow;
			fullReceoverStunCount = model.fullReceoverStunCount;
			dopeRge = model.dopeRge;

			stand = model.stand;
			hp = model.hp;
			maxHp = model.maxHp;
			blockHp = model.blockHp;
			blockMaxHp = model.blockMaxHp;

			// These assignments share the helper objects instead of duplicating them. The Save
			// calls below run on the same objects the unit keeps using, and
			// GameUnitModel(GameResumeUnitModel) calls Load on them before it adopts them.
			status = model.status;
			leaderStatus = model.leaderStatus;
			friendLeaderStatus = model.friendLeaderStatus;

			status.Save();

			leaderStatus.Save();

			friendLeaderStatus.Save();
			turnSequence = model.turnSequence;
			totalDmg = model.totalDmg;
			receiveMaxCombo = model.receiveMaxCombo;
			receiveTurnMaxCombo = model.receiveTurnMaxCombo;

			dead = model.dead;
			grave = model.grave;
			skillReady = model.skillReady;
			skillTurn = model.skillTurn;
			skillPoint = model.skillPoint;
			leader = model.leader;
			friend = model.friend;
			isFirstTurn = model.isFirstTurn;

			index = model.index;
			startingPosition = model.startingPosition;
			pos = model.pos;
			mov = model.mov;
			award = model.award;
			aType = model.aType;
			aNum = model.aNum;
			rarity = model.rarity;
			rarityRank = model.rarityRank;
			isCrazy = model.isCrazy;
			isDestroy = model.isDestroy;

			// The form and action indices are stored here under different names. -1 is the live
			// default and the value AreaReset restores. SaveDisk and LoadDisk both pass -1 as the
			// extra argument for these keys.
			formTableIndex = model.formIndex;
			selectedFormIdxInTable = model.actionIndexByForm;
			formTableIndexPool = model.formIndexPool;
			selectedFormIdxInTablePool = model.actionIndexByFormPool;

			necroType = model.necroType;
			necroTurn = model.necroTurn;
			necroDir = model.necroDir;
			necroRebornTimes = model.necroRebornTimes;
			deadTurn = model.deadTurn;
			skillCyc = model.skillCyc;
			category = model.category;
			seId = model.seId;

			wasContinued = model.continuedHp;
			recoveredHp = model.recoveredHp;
			hpRecoveryAtkUpTurnLS = model.hpRecoveryAtkUpTurnLS;
			hpRecoveryAtkUpTurnFS = model.hpRecoveryAtkUpTurnFS;
			passTurn = model.passTurn;
			statusCnt = GameUtility.CopyArray(model.statusCnt);
			statusVal = GameUtility.CopyArray(model.statusVal);
			statusOpt = GameUtility.CopyArray(model.statusOpt);
			statusOpt2 = GameUtility.CopyArray(model.statusOpt2);
			statusIsSeal = GameUtility.CopyArray(model.statusIsSeal);
			statusUnitId = GameUtility.CopyArray(model.statusUnitId);
			statusSkillId = GameUtility.CopyArray(model.statusSkillId);
			optOneTimes = GameUtility.CopyArray(model.optOneTimes);

			playerUsedSkills = GameUtility.CopyArray(model.playerUsedSkills);
			playerTurnUsedSkills = GameUtility.CopyArray(model.playerTurnUsedSkills);

			rgeType = GameUtility.Copy2Array(model.rgeType);
			defRge = GameUtility.Copy2Array(model.defRge);
			mvRge = GameUtility.Copy2Array(model.mvRge);
			bindRge = GameUtility.Copy2Array(model.bindRge);
			longBindRge = GameUtility.Copy2Array(model.longBindRge);

			leaderStatusVal = GameUtility.Copy2Array(model.leaderStatusVal);
			friendLeaderStatusVal = GameUtility.Copy2Array(model.friendLeaderStatusVal);

			// A fresh list is built on every save, so badges copied by an earlier Save on this
			// object do not pile up. Each entry comes from BadgeModel.Copy.
			badges = new List<BadgeModel>();
			for (int i = 0; i < model.Badges.Count; i++)
			{
				BadgeModel bm = model.Badges[i];
				badges.Add(bm.Copy());
			}

			aBadges = new List<BadgeModel>();
			// HasABadge is false for a null or empty caster badge list, and aBadges then stays an
			// empty list rather than null. SaveDisk writes its count as 0 in that case.
			if (model.HasABadge)
			{
				for (int i = 0; i < model.ABadges.Count; i++)
				{
					BadgeModel bm = model.ABadges[i];
					aBadges.Add(bm.Copy());
				}
			}

			// 設置ブロック
			if (model.FieldItem != null)
			{
				// With no field item, all three values are zeroed, so an item recorded by an
				// earlier snapshot on this object is not kept. LoadDisk reads the same three
				// values back, and the live unit exposes them through resumeFieldItemId,
				// resumeFieldItemRestTerm and resumeFieldItemSubTarget.
				fieldItemId = model.FieldItem.Id;
				fieldItemRestTerm = model.FieldItem.RestTerm;
				fieldItemSubTarget = model.FieldItem.SubTarget;
			}
			else
			{
				fieldItemId = 0;
				fieldItemRestTerm = 0;
				fieldItemSubTarget = false;
			}

			friendBuff = model.friendBuff;

			// The cell is held only in the snapshot. The live model reads it back through
			// resumeCol and resumeRow after a resume.
			this.col = col;
			this.row = row;

			cs = model.cs;

			abilityBarrier = model.abilityBarrier;

			skillUseCount = model.skillUseCount;
			atkDrainCount = model.atkDrainCount;

			deadCount = model.deadCount;

			// hadesCounts has exactly five slots, in the element order given by the field comment.
			// The loop reads five entries from the live array, which is also allocated with five.
			hadesCounts = new int[5];
			for (int i = 0; i < 5; i++)
			{
				hadesCounts[i] = model.hadesCounts[i];
			}
			hadesAtkUpRate = model.hadesAtkUpRate;
			hadesHpUpRate = model.hadesHpUpRate;

			awakenPt = model.awakenPt;
			awakenDefaultPt = model.awakenDefaultPt;

			awkWknDir = GameUtility.CopyArray(model.awkWknDir);

			awakenCost = model.awakenCost;
			awakened = model.awakened;
			awakenId = model.awakenId;
			awakenSkill1 = model.awakenSkill1;
			awakenSkill2 = model.awakenSkill2;
			awakenPtBonusProb = model.awakenPtBonusProb;
			awakenAfterUid = model.awakenAfterUid;

			// Awakening field items are flattened into three parallel arrays of equal length: id,
			// remaining term and AwakenVal per item. With no items all three are null, and
			// SaveDisk then writes no count, which LoadDisk treats as no items.
			if (model.AwkFieldItems != null)
			{
				awkFieldItemId = new int[model.AwkFieldItems.Length];
				awkFieldItemRestTerm = new int[model.AwkFieldItems.Length];
				awkFieldItemVal = new int[model.AwkFieldItems.Length];
				for (int i = 0; i < model.AwkFieldItems.Length; ++i)
				{
					awkFieldItemId[i] = model.AwkFieldItems[i].Id;
					awkFieldItemRestTerm[i] = model.AwkFieldItems[i].RestTerm;
					awkFieldItemVal[i] = model.AwkFieldItems[i].AwakenVal;
				}
			}
			else
			{
				awkFieldItemId = null;
				awkFieldItemRestTerm = null;
				awkFieldItemVal = null;
			}

			awakenkSkillPillarLv = model.awkSkillPillarLv;

			skillReadyIsAwaken = model.SkillReadyIsAwaken;
			transformedHpPercent = model.transformedHpPercent;
			hyperRegistAbilityHp = model.hyperRegistAbilityHp;

			generic_flags = model.generic_flags;
			askillUseCount = model.askillUseCount;
			formTableIndexLast = model.formIndexLast;
			selectedFormIdxInTableLast = model.actionIndexByFormLast;
			multiHpNum = model.multiHpNum;
		}

		/// <summary>
		/// Writes this snapshot to storage as two dictionaries. The int dictionary is saved under
		/// intDec followed by _u_ and the uid, and the long dictionary under longDic with the same
		/// suffix. LoadDisk must use identical key names. Call Save first: apart from the three
		/// status bit sets, which come from the model argument, every value comes from this
		/// snapshot's fields. Booleans are stored as 1 or 0, and enums as their int values.
		/// </summary>
		public void SaveDisk(GameUnitModel model)
		{
			SaveManager sm = SaveManager.Instance;
			string innerPrefix = "_u_" + this.uid + "";

			intDic_SaveDisk.Clear();
			longDic_SaveDisk.Clear();

			// FormatVer 1 tells LoadDisk that totalDmg is in the long dictionary. A save without
			// this key reads as 0, and LoadDisk then takes totalDmg from the int dictionary
			// instead.
			UnityUtility.AddValue(intDic_SaveDisk, "FormatVer", 1);
			UnityUtility.AddValue(intDic_SaveDisk, "id", this.id);
			UnityUtility.AddValue(intDic_SaveDisk, "attr", (int)this.attr);
			UnityUtility.AddValue(intDic_SaveDisk, "lv", this.lv);
			UnityUtility.AddValue(intDic_SaveDisk, "atk", this.atk);
			UnityUtility.AddValue(intDic_SaveDisk, "def", this.def);
			UnityUtility.AddValue(intDic_SaveDisk, "critical", this.critical);
			UnityUtility.AddValue(intDic_SaveDisk, "skill", this.skill);
			UnityUtility.AddValue(intDic_SaveDisk, "skill2", this.skill2);
			UnityUtility.AddValue(intDic_SaveDisk, "chargeLv", this.chargeLv);
			UnityUtility.AddValue(intDic_SaveDisk, "chargeTurn", this.chargeTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "chargeSkill", this.chargeSkill);
			UnityUtility.AddValue(intDic_SaveDisk, "chargeSkill2", this.chargeSkill2);
			UnityUtility.AddValue(intDic_SaveDisk, "revivalRemain", this.revivalRemain);
			UnityUtility.AddValue(intDic_SaveDisk, "revivalRemainF", this.revivalRemainF);
			UnityUtility.AddValue(intDic_SaveDisk, "curseMaxTurn", this.curseMaxTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "curseMaxRate", this.curseMaxRate);
			UnityUtility.AddValue(intDic_SaveDisk, "curseAtk", this.curseAtk);
			UnityUtility.AddValue(intDic_SaveDisk, "lSkill", this.lSkill);
			UnityUtility.AddValue(intDic_SaveDisk, "sub1AttrVal", this.sub1AttrVal);
			UnityUtility.AddValue(intDic_SaveDisk, "sub2AttrVal", this.sub2AttrVal);
			UnityUtility.AddValue(intDic_SaveDisk, "stun", this.stun);

			// stunMax and stunAtk are written on every save. LoadDisk uses master stun values,
			// chosen by stand, only when these keys are absent.
			intDic_SaveDisk.Add("stunMax", this.stunMax);
			intDic_SaveDisk.Add("stunAtk", this.stunAtk);
			UnityUtility.AddValue(intDic_SaveDisk, "eStunUpRate", this.eStunUpRate);
			UnityUtility.AddValue(intDic_SaveDisk, "stunTurn", this.stunTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "onStun", this.onStun ? 1 : 0);
	
			UnityUtility.AddValue(intDic_SaveDisk, "vflg", this.vflg);
			UnityUtility.AddValue(intDic_SaveDisk, "deadNextUnitUid", this.deadNextUnitUid);
			UnityUtility.AddValue(intDic_SaveDisk, "deadBeforeUnitUid", this.deadBeforeUnitUid);
			UnityUtility.AddValue(intDic_SaveDisk, "changedDeadNextUnit", this.changedDeadNextUnit ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "lastCol", this.lastCol);
			UnityUtility.AddValue(intDic_SaveDisk, "lastRow", this.lastRow);
			UnityUtility.AddValue(intDic_SaveDisk, "fullReceoverStunCount", this.fullReceoverStunCount);

			UnityUtility.AddValue(intDic_SaveDisk, "stand", (int)this.stand);
			UnityUtility.AddValue(intDic_SaveDisk, "hp", this.hp);
			UnityUtility.AddValue(intDic_SaveDisk, "maxHp", this.maxHp);
			UnityUtility.AddValue(intDic_SaveDisk, "blockHp", this.blockHp);
			UnityUtility.AddValue(intDic_SaveDisk, "blockMaxHp", this.blockMaxHp);

			UnityUtility.AddValue(intDic_SaveDisk, "skillTurn", this.skillTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "skillReady", this.skillReady);
			UnityUtility.AddValue(intDic_SaveDisk, "skillPoint", this.skillPoint);

			// totalDmg is a long, so it goes to the long dictionary. This is the entry FormatVer 1
			// points LoadDisk at.
			longDic_SaveDisk.Add("totalDmg", this.totalDmg);
			UnityUtility.AddValue(intDic_SaveDisk, "receiveMaxCombo", this.receiveMaxCombo);
			UnityUtility.AddValue(intDic_SaveDisk, "receiveTurnMaxCombo", this.receiveTurnMaxCombo);

			UnityUtility.AddValue(intDic_SaveDisk, "index", this.index);
			// LoadDisk falls back to the saved index when startingPosition is missing. The
			// BattleEnemy constructor sets both fields to the same value.
			intDic_SaveDisk.Add("startingPosition", this.startingPosition);
			UnityUtility.AddValue(intDic_SaveDisk, "pos", this.pos);
			UnityUtility.AddValue(intDic_SaveDisk, "mov", this.mov);
			UnityUtility.AddValue(intDic_SaveDisk, "award", this.award);
			UnityUtility.AddValue(intDic_SaveDisk, "aType", (int)this.aType);
			UnityUtility.AddValue(intDic_SaveDisk, "aNum", this.aNum);
			UnityUtility.AddValue(intDic_SaveDisk, "rarity", this.rarity);
			UnityUtility.AddValue(intDic_SaveDisk, "rarityRank", (int)this.rarityRank);
			UnityUtility.AddValue(intDic_SaveDisk, "isCrazy", this.isCrazy ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "isDestroy", this.isDestroy ? 1 : 0);

			// The four form and action indices are stored under opt-prefixed keys. Each write
			// passes -1 as the extra argument, the same -1 default LoadDisk supplies when it reads
			// them.
			UnityUtility.AddValue(intDic_SaveDisk, "optIndex", this.formTableIndex, -1);
			UnityUtility.AddValue(intDic_SaveDisk, "optSelectIndex", this.selectedFormIdxInTable, -1);
			UnityUtility.AddValue(intDic_SaveDisk, "optIndexPool", this.formTableIndexPool, -1);
			UnityUtility.AddValue(intDic_SaveDisk, "optSelectIndexPool", this.selectedFormIdxInTablePool, -1);

			UnityUtility.AddValue(intDic_SaveDisk, "coinUp", this.coinUp);
			UnityUtility.AddValue(intDic_SaveDisk, "expUp", this.expUp);

			UnityUtility.AddValue(intDic_SaveDisk, "fieldItemId", this.fieldItemId);
			UnityUtility.AddValue(intDic_SaveDisk, "fieldItemRestTerm", this.fieldItemRestTerm);
			UnityUtility.AddValue(intDic_SaveDisk, "fieldItemSubTarget", this.fieldItemSubTarget ? 1 : 0);

			UnityUtility.AddValue(intDic_SaveDisk, "col", this.col);
			UnityUtility.AddValue(intDic_SaveDisk, "row", this.row);

			UnityUtility.AddValue(intDic_SaveDisk, "necroType", this.necroType);
			UnityUtility.AddValue(intDic_SaveDisk, "necroTurn", this.necroTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "necroDir", this.necroDir);
			UnityUtility.AddValue(intDic_SaveDisk, "necroRebornTimes", this.necroRebornTimes);
			UnityUtility.AddValue(intDic_SaveDisk, "deadTurn", this.deadTurn);
			UnityUtility.AddValue(intDic_SaveDisk, "skillCyc", this.skillCyc);
			UnityUtility.AddValue(intDic_SaveDisk, "category", this.category);
			UnityUtility.AddValue(intDic_SaveDisk, "seId", this.seId);

			UnityUtility.AddValue(intDic_SaveDisk, "wasContinued", this.wasContinued ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "recoveredHp", this.recoveredHp);
			UnityUtility.AddValue(intDic_SaveDisk, "hpRecoveryAtkUpTurnLS", this.hpRecoveryAtkUpTurnLS);
			UnityUtility.AddValue(intDic_SaveDisk, "hpRecoveryAtkUpTurnFS", this.hpRecoveryAtkUpTurnFS);
			UnityUtility.AddValue(intDic_SaveDisk, "passTurn", this.passTurn);

			UnityUtility.AddValue(intDic_SaveDisk, "turnSequence", this.turnSequence);
			UnityUtility.AddValue(intDic_SaveDisk, "dopeRge", this.dopeRge ? 1 : 0);

			// One key per one-time option flag, formed from the prefix and
			// UnityUtility.NumString(i). LoadDisk reads back LUnitOptMasterModel.oneTimeNum
			// entries, which is the length the live array is allocated with.
			if (this.optOneTimes != null)
			{
				for (int i = 0; i < this.optOneTimes.Length; i++)
				{
					var v = this.optOneTimes[i] ? 1 : 0;
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("optOneTime{0}", UnityUtility.NumString(i)), v);
				}
			}

			// The used-skill arrays are written only when they exist. SetModel allocates them only
			// for large enemies, but LoadDisk always allocates them, so absent keys load as false.
			if (this.playerUsedSkills != null)
			{
				for (int i = 0; i < this.playerUsedSkills.Length; i++)
				{
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("playerUsedSkills_{0}", UnityUtility.NumString(i)), playerUsedSkills[i] ? 1 : 0);
				}
			}
			if (this.playerTurnUsedSkills != null)
			{
				for (int i = 0; i < this.playerTurnUsedSkills.Length; i++)
				{
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("playerTurnUsedSkills_{0}", UnityUtility.NumString(i)), playerTurnUsedSkills[i] ? 1 : 0);
				}
			}
			
			// The bit sets are read from the live model passed in, not from this snapshot's
			// fields. These prefixes must match the ones LoadDisk passes to
			// BuffBitFlagHelper.LoadDisk.
			model.status.SaveDisk(intDic_SaveDisk, "statusBits_");
			model.leaderStatus.SaveDisk(intDic_SaveDisk, "leaderStatusBits_");
			model.friendLeaderStatus.SaveDisk(intDic_SaveDisk, "friendLeaderStatusBits_");

			// Each per-buff array is written element by element under its prefix plus the index,
			// with booleans as 1 or 0. LoadDisk reads exactly BuffType.End entries for each
			// prefix.
			for (int i = 0; i < statusCnt.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("status_{0}", UnityUtility.NumString(i)), statusCnt[i]);
			}
			for (int i = 0; i < statusVal.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusVal_{0}", UnityUtility.NumString(i)), statusVal[i]);
			}
			for (int i = 0; i < statusOpt.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusOpt_{0}", UnityUtility.NumString(i)), statusOpt[i]);
			}
			for (int i = 0; i < statusOpt2.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusOpt2_{0}", UnityUtility.NumString(i)), statusOpt2[i]);
			}
			for (int i = 0; i < statusIsSeal.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusIsSeal_{0}", UnityUtility.NumString(i)), statusIsSeal[i] ? 1 : 0);
			}
			for (int i = 0; i < statusUnitId.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusUnitId_{0}", UnityUtility.NumString(i)), statusUnitId[i]);
			}
			for (int i = 0; i < statusSkillId.Length; i++)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("statusSkillId_{0}", UnityUtility.NumString(i)), statusSkillId[i]);
			}

		    // Writes every row and column of the leader value table, BuffType.End times LSValsNum
		    // keys, with both indices appended without a separator. LoadDisk reads these keys only
		    // when no separate two-dimensional resume entry exists for the table.
		    for (int i = 0; i < (int)BuffType.End; ++i)
		    {
		        for (int j = 0; j < LSValsNum; ++j)
		        {
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("leaderStatusVal{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), leaderStatusVal[i, j]);
				}
			}
            // Friend leader values are written only in GVM. In other modes LoadDisk finds none of
            // these keys unless a two-dimensional resume entry supplies the table.
            if (GamePlayManager.IsGVM)
		    {
		        for (int i = 0; i < (int)BuffType.End; ++i)
                {
                    for (int j = 0; j < LSValsNum; ++j)
                    {
						UnityUtility.AddValue(intDic_SaveDisk, string.Format("friendLeaderStatusVal{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), friendLeaderStatusVal[i, j]);
					}
                }
            }

			UnityUtility.AddValue(intDic_SaveDisk, "leader", this.leader ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "friend", this.friend ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "dead", this.dead ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "grave", this.grave ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "isFirstTurn", this.isFirstTurn ? 1 : 0);

			// All five 3 by 3 grids are written cell by cell. rgeType keys put an underscore
			// before and between the two indices, while the other grids append the indices
			// directly. LoadDisk builds its keys the same way.
			for (int i = 0; i < 3; ++i)
		    {
		        for (int j = 0; j < 3; ++j)
		        {
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("rgeType_{0}_{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), rgeType[i, j]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("defRge{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), defRge[i, j]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("mvRge{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), mvRge[i, j]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("bindRge{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), bindRge[i, j]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("longBindRge{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), longBindRge[i, j]);
				}
			}

			// The count is written first and is followed by one id and level pair per badge.
			// LoadDisk reads the count and rebuilds each BadgeModel from its pair, passing false
			// as the third constructor argument.
			UnityUtility.AddValue(intDic_SaveDisk, "badgeCnt", badges.Count);
			for (int i = 0; i < badges.Count; ++i)
			{
				BadgeModel bd = badges[i];
				intDic_SaveDisk.Add(string.Format("badge_id_{0}", UnityUtility.NumString(i)), bd.id);
				intDic_SaveDisk.Add(string.Format("badge_lv_{0}", UnityUtility.NumString(i)), bd.lv);
			}

			UnityUtility.AddValue(intDic_SaveDisk, "aBadgeCnt", aBadges.Count);
			for (int i = 0; i < aBadges.Count; ++i)
			{
				BadgeModel bd = aBadges[i];
				intDic_SaveDisk.Add(string.Format("aBadge_id_{0}", UnityUtility.NumString(i)), bd.id);
				intDic_SaveDisk.Add(string.Format("aBadge_lv_{0}", UnityUtility.NumString(i)), bd.lv);
			}

			UnityUtility.AddValue(intDic_SaveDisk, "friendBuff", this.friendBuff ? 1 : 0);

			UnityUtility.AddValue(intDic_SaveDisk, "cs", this.cs);
			UnityUtility.AddValue(intDic_SaveDisk, "abilityBarrier", this.abilityBarrier);

			UnityUtility.AddValue(intDic_SaveDisk, "skillUseCount", this.skillUseCount);
			// atkDrainCount is stored under the abiAtkDrainCount key, and LoadDisk reads that same
			// key. The raw field value is saved, not the clamped AtkDrainCount.
			UnityUtility.AddValue(intDic_SaveDisk, "abiAtkDrainCount", this.atkDrainCount);

			// Data added in 2.0
			UnityUtility.AddValue(intDic_SaveDisk, "deadCount", this.deadCount);
			// All five hades counters are saved under indexed keys, and LoadDisk reads the same
			// five back.
			for (int i = 0; i < 5; ++i)
			{
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("hadesCounts_{0}", UnityUtility.NumString(i)), this.hadesCounts[i]);
			}
			UnityUtility.AddValue(intDic_SaveDisk, "hadesAtkUpRate", this.hadesAtkUpRate);
			UnityUtility.AddValue(intDic_SaveDisk, "hadesHpUpRate", this.hadesHpUpRate);

			// 使用ターンで、覚醒発動していたか
			UnityUtility.AddValue(intDic_SaveDisk, "skillReadyIsAwaken", this.skillReadyIsAwaken ? 1 : 0);

			// 現ターンの覚醒ゲージ量 味方のみ
			UnityUtility.AddValue(intDic_SaveDisk, "awakenPt", this.awakenPt);
			UnityUtility.AddValue(intDic_SaveDisk, "awakenDefaultPt", this.awakenDefaultPt);

			// Data added in 2.2 --->
			// 受け方向のベクトル 0が右方向,  １が前方向
			for (int i = 0; i < this.awkWknDir.Length; ++i)
			{
				// One key per entry of awkWknDir, with -1 as the extra argument. LoadDisk reads
				// AwakenWeakPoint.UNIT_WEAKNESS_SAVE_MAX entries with a -1 default, so entries
				// beyond the saved length load as -1.
				UnityUtility.AddValue(intDic_SaveDisk, string.Format("awkWknDir_{0}", UnityUtility.NumString(i)), this.awkWknDir[i], -1);
			}

			UnityUtility.AddValue(intDic_SaveDisk, "awakenCost", this.awakenCost);
			UnityUtility.AddValue(intDic_SaveDisk, "awakened", this.awakened ? 1 : 0);
			UnityUtility.AddValue(intDic_SaveDisk, "awakenId", this.awakenId);
			UnityUtility.AddValue(intDic_SaveDisk, "awakenSkill1", this.awakenSkill1);
			UnityUtility.AddValue(intDic_SaveDisk, "awakenSkill2", this.awakenSkill2);

			UnityUtility.AddValue(intDic_SaveDisk, "awakenPtBonusProb", this.awakenPtBonusProb);

			UnityUtility.AddValue(intDic_SaveDisk, "awakenAfterUid", this.awakenAfterUid);

			// The count key is written only for a non-empty array. LoadDisk reads a missing count
			// as none and leaves the three awakening field item arrays null.
			if (null != this.awkFieldItemId && this.awkFieldItemId.Length > 0)
			{
				UnityUtility.AddValue(intDic_SaveDisk, "awkFieldItemCnt", this.awkFieldItemId.Length);
				for (int i = 0; i < this.awkFieldItemId.Length; ++i)
				{
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("awkFieldItemId_{0}", UnityUtility.NumString(i)), this.awkFieldItemId[i]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("awkFieldItemRestTerm_{0}", UnityUtility.NumString(i)), this.awkFieldItemRestTerm[i]);
					UnityUtility.AddValue(intDic_SaveDisk, string.Format("awkFieldItemVal_{0}", UnityUtility.NumString(i)), this.awkFieldItemVal[i]);
				}
			}

			// The key name differs from the field name, and LoadDisk reads awakenSkillPillarLv.
			// hyperRegistAbilityHp is a long, so it goes to the long dictionary.
			UnityUtility.AddValue(intDic_SaveDisk, "awakenSkillPillarLv", this.awakenkSkillPillarLv);
			UnityUtility.AddValue(intDic_SaveDisk, "transformedHpPercent", transformedHpPercent);
			UnityUtility.AddValue(longDic_SaveDisk, "hyperRegistAbilityHp", hyperRegistAbilityHp);

			UnityUtility.AddValue(intDic_SaveDisk, "generic_flags", generic_flags);
			UnityUtility.AddValue(intDic_SaveDisk, "askillUseCount", askillUseCount);

			// The last form and action indices use short key names and the same -1 pairing as the
			// other form keys.
			UnityUtility.AddValue(intDic_SaveDisk, "lastFrmIdx", formTableIndexLast, -1);
			UnityUtility.AddValue(intDic_SaveDisk, "lastActIdx",  selectedFormIdxInTableLast, -1);

			UnityUtility.AddValue(intDic_SaveDisk, "multiHpNum", multiHpNum, 0);

			// disk save
			sm.SaveDictionaryResume(intDic_SaveDisk, string.Format("intDec{0}", innerPrefix));
			sm.SaveDictionaryResume(longDic_SaveDisk, string.Format("longDic{0}", innerPrefix));
		}
		/// <summary>
		/// Rebuilds a snapshot for uid from the dictionaries SaveDisk wrote. It returns null when
		/// the int dictionary is absent, and replaces a missing long dictionary with an empty one.
		/// Read order matters: id and stand come first, because the stunMax and stunAtk fallbacks
		/// go through MasterModel, which looks up by id, and choose player or enemy values by
		/// stand. Where a default argument is passed, a missing key takes that value.
		/// </summary>
		public static GameResumeUnitModel LoadDisk(int uid)
		{
			SaveManager sm = SaveManager.Instance;
			string innerPrefix = "_u_" + uid + "";

			GameResumeUnitModel model = new GameResumeUnitModel();

			Dictionary<string, int> intDic = sm.LoadDictionaryResume<string, int>("intDec" + innerPrefix);

			if (intDic == null)
			{
				return null;
			}

			Dictionary<string, long> longDic = sm.LoadDictionaryResume<string, long>("longDic" + innerPrefix);
			if (null == longDic)
				longDic = new Dictionary<string, long>(UnityUtility.StringComparer);

			model.uid = uid;

			model.id = UnityUtility.GetValue(intDic, "id");
			model.stand = (GameUtility.UnitStand)UnityUtility.GetValue(intDic, "stand");
			model.attr = (GameUtility.Attr)UnityUtility.GetValue(intDic, "attr");
			model.lv = UnityUtility.GetValue(intDic, "lv");
			model.atk = UnityUtility.GetValue(intDic, "atk");
			model.def = UnityUtility.GetValue(intDic, "def");
			model.critical = UnityUtility.GetValue(intDic, "critical");

			model.skill = UnityUtility.GetValue(intDic, "skill");
			model.skill2 = UnityUtility.GetValue(intDic, "skill2");
			model.chargeLv = UnityUtility.GetValue(intDic, "chargeLv");
			model.chargeTurn = UnityUtility.GetValue(intDic, "chargeTurn");
			model.chargeSkill = UnityUtility.GetValue(intDic, "chargeSkill");
			model.chargeSkill2 = UnityUtility.GetValue(intDic, "chargeSkill2");
			model.curseMaxRate = UnityUtility.GetValue(intDic, "curseMaxRate");
			model.curseMaxTurn = UnityUtility.GetValue(intDic, "curseMaxTurn");
			model.curseAtk = UnityUtility.GetValue(intDic, "curseAtk");
			model.revivalRemain = UnityUtility.GetValue(intDic, "revivalRemain");
			model.revivalRemainF = UnityUtility.GetValue(intDic, "revivalRemainF");
			model.lSkill = UnityUtility.GetValue(intDic, "lSkill");
			model.sub1AttrVal = UnityUtility.GetValue(intDic, "sub1AttrVal");
			model.sub2AttrVal = UnityUtility.GetValue(intDic, "sub2AttrVal");

			model.stun = UnityUtility.GetValue(intDic, "stun");
			// For a save without stunMax, a player unit gets MasterModel.stunMax and any other
			// stand gets eStunMax. stunAtk on the next line follows the same player-or-enemy
			// choice.
			model.stunMax = UnityUtility.GetValue(intDic, "stunMax", UnityUtility.isPlayer(model.stand) ? model.MasterModel.stunMax : model.MasterModel.eStunMax);
			model.stunAtk = UnityUtility.GetValue(intDic, "stunAtk", UnityUtility.isPlayer(model.stand) ? model.MasterModel.stunAtk : model.MasterModel.eStunAtk);
			model.eStunUpRate = UnityUtility.GetValue(intDic, "eStunUpRate");
			model.stunTurn = UnityUtility.GetValue(intDic, "stunTurn");
			model.onStun = (UnityUtility.GetValue(intDic, "onStun") > 0);

			model.vflg = UnityUtility.GetValue(intDic, "vflg");
			model.deadNextUnitUid = UnityUtility.GetValue(intDic, "deadNextUnitUid");
			model.deadBeforeUnitUid = UnityUtility.GetValue(intDic, "deadBeforeUnitUid");
			model.changedDeadNextUnit = (UnityUtility.GetValue(intDic, "changedDeadNextUnit") > 0);
			model.lastCol = UnityUtility.GetValue(intDic, "lastCol");
			model.lastRow = UnityUtility.GetValue(intDic, "lastRow");
			model.fullReceoverStunCount = UnityUtility.GetValue(intDic, "fullReceoverStunCount");
			
			model.hp = UnityUtility.GetValue(intDic, "hp");
			model.maxHp = UnityUtility.GetValue(intDic, "maxHp");
			model.blockHp = UnityUtility.GetValue(intDic, "blockHp");
			model.blockMaxHp = UnityUtility.GetValue(intDic, "blockMaxHp");

			model.leader = (UnityUtility.GetValue(intDic, "leader") > 0);
			model.friend = (UnityUtility.GetValue(intDic, "friend") > 0);
			model.isFirstTurn = (UnityUtility.GetValue(intDic, "isFirstTurn") > 0);
			model.dead = (UnityUtility.GetValue(intDic, "dead") > 0);
			model.grave = (UnityUtility.GetValue(intDic, "grave") > 0);

			// The single int under the status key, 0 when absent, is kept in statusOld and passed
			// to BuffBitFlagHelper.LoadDisk together with the statusBits_ keys. SaveDisk in this
			// class never writes a plain status key. The leader and friend-leader sets below are
			// restored the same way.
			model.statusOld = UnityUtility.GetValue(intDic, "status", 0);
			model.status.LoadDisk(intDic, "statusBits_", model.statusOld);

			model.dopeRge = (UnityUtility.GetValue(intDic, "dopeRge") > 0);

			model.necroType = UnityUtility.GetValue(intDic, "necroType");
			model.necroTurn = UnityUtility.GetValue(intDic, "necroTurn");
			model.necroDir = UnityUtility.GetValue(intDic, "necroDir");
			model.necroRebornTimes = UnityUtility.GetValue(intDic, "necroRebornTimes");
			model.deadTurn = UnityUtility.GetValue(intDic, "deadTurn");
			model.skillCyc = UnityUtility.GetValue(intDic, "skillCyc");
			model.category = UnityUtility.GetValue(intDic, "category");
			model.seId = UnityUtility.GetValue(intDic, "seId");

			model.wasContinued = (UnityUtility.GetValue(intDic, "wasContinued") > 0);
			model.recoveredHp = UnityUtility.GetValue(intDic, "recoveredHp");
			model.hpRecoveryAtkUpTurnLS = UnityUtility.GetValue(intDic, "hpRecoveryAtkUpTurnLS");
			model.hpRecoveryAtkUpTurnFS = UnityUtility.GetValue(intDic, "hpRecoveryAtkUpTurnFS");

			model.passTurn = UnityUtility.GetValue(intDic, "passTurn");
			// Each per-buff array is allocated at BuffType.End and filled from the keys whose
			// suffix is its index.
			model.statusCnt = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusCnt[i] = UnityUtility.GetValue(intDic, "status_" + i);
			}
			model.statusVal = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusVal[i] = UnityUtility.GetValue(intDic, "statusVal_" + i);
			}
			model.statusOpt = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusOpt[i] = UnityUtility.GetValue(intDic, "statusOpt_" + i);
			}
			model.statusOpt2 = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusOpt2[i] = UnityUtility.GetValue(intDic, "statusOpt2_" + i);
			}
			model.statusIsSeal = new bool[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusIsSeal[i] = (UnityUtility.GetValue(intDic, "statusIsSeal_" + i) > 0);
			}
			model.statusUnitId = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusUnitId[i] = UnityUtility.GetValue(intDic, "statusUnitId_" + i);
			}
			model.statusSkillId = new int[(int)BuffType.End];
			for (int i = 0; i < (int)BuffType.End; i++)
			{
				model.statusSkillId[i] = UnityUtility.GetValue(intDic, "statusSkillId_" + i);
			}

			model.leaderStatusOld = UnityUtility.GetValue(intDic, "leaderStatus");
			model.leaderStatus.LoadDisk(intDic, "leaderStatusBits_", model.leaderStatusOld);

			model.friendLeaderStatusOld = UnityUtility.GetValue(intDic, "friendLeaderStatus");
			model.friendLeaderStatus.LoadDisk(intDic, "friendLeaderStatusBits_", model.friendLeaderStatusOld);

			model.skillTurn = UnityUtility.GetValue(intDic, "skillTurn");
			model.skillReady = UnityUtility.GetValue(intDic, "skillReady");
			model.skillPoint = UnityUtility.GetValue(intDic, "skillPoint");
			model.turnSequence = UnityUtility.GetValue(intDic, "turnSequence");

			// Format version 0 means the FormatVer key is absent. totalDmg is then read from the
			// int dictionary. Any other version reads it from the long dictionary.
			int formatVer = UnityUtility.GetValue(intDic, "FormatVer", 0);
			if (0 == formatVer)
			{
				// Backward compat
				model.totalDmg = UnityUtility.GetValue(intDic, "totalDmg");
			}
			else
			{
				// new
				model.totalDmg = UnityUtility.GetValue(longDic, "totalDmg");
			}

			model.receiveMaxCombo = UnityUtility.GetValue(intDic, "receiveMaxCombo");
			model.receiveTurnMaxCombo = UnityUtility.GetValue(intDic, "receiveTurnMaxCombo");

			model.index = UnityUtility.GetValue(intDic, "index");
			// A missing startingPosition takes the index just read, so index has to be loaded
			// first.
			model.startingPosition = UnityUtility.GetValue(intDic, "startingPosition", model.index);
			model.pos = UnityUtility.GetValue(intDic, "pos");
			model.mov = UnityUtility.GetValue(intDic, "mov");
			model.award = UnityUtility.GetValue(intDic, "award");
			model.aType = (AwardType)UnityUtility.GetValue(intDic, "aType");
			model.aNum = UnityUtility.GetValue(intDic, "aNum");
			model.rarity = UnityUtility.GetValue(intDic, "rarity");
			model.rarityRank = (GameUtility.RarityRank)UnityUtility.GetValue(intDic, "rarityRank");
			model.isCrazy = (UnityUtility.GetValue(intDic, "isCrazy") > 0);
			model.isDestroy = (UnityUtility.GetValue(intDic, "isDestroy") > 0);

			// Missing form and action indices load as -1, the value the live model uses as its
			// default.
			model.formTableIndex = UnityUtility.GetValue(intDic, "optIndex", -1);
			model.selectedFormIdxInTable = UnityUtility.GetValue(intDic, "optSelectIndex", -1);
			model.formTableIndexPool = UnityUtility.GetValue(intDic, "optIndexPool", -1);
			model.selectedFormIdxInTablePool = UnityUtility.GetValue(intDic, "optSelectIndexPool", -1);

			model.coinUp = UnityUtility.GetValue(intDic, "coinUp");
			model.expUp = UnityUtility.GetValue(intDic, "expUp");

			model.fieldItemId = UnityUtility.GetValue(intDic, "fieldItemId");
			model.fieldItemRestTerm = UnityUtility.GetValue(intDic, "fieldItemRestTerm");
			model.fieldItemSubTarget = UnityUtility.GetValue(intDic, "fieldItemSubTarget") > 0;

			model.friendBuff = (UnityUtility.GetValue(intDic, "friendBuff") > 0);

			model.badges = new List<BadgeModel>();
			// Rebuilds the badge list from the stored count and its indexed id and level pairs. A
			// count of 0 or a missing count leaves an empty list.
			int bdCnt = UnityUtility.GetValue(intDic, "badgeCnt");
			if (bdCnt > 0)
			{
				for (int i = 0; i < bdCnt; ++i)
				{
					int bd_id = UnityUtility.GetValue(intDic, "badge_id_" + UnityUtility.NumString(i));
					int bd_lv = UnityUtility.GetValue(intDic, "badge_lv_" + UnityUtility.NumString(i));
					model.badges.Add(new BadgeModel(bd_id, bd_lv, false));
				}
			}

			model.aBadges = new List<BadgeModel>();
			int aBdCnt = UnityUtility.GetValue(intDic, "aBadgeCnt");
			if (0 < aBdCnt)
			{
				for (int i = 0; i < aBdCnt; ++i)
				{
					int bd_id = UnityUtility.GetValue(intDic, "aBadge_id_" + UnityUtility.NumString(i));
					int bd_lv = UnityUtility.GetValue(intDic, "aBadge_lv_" + UnityUtility.NumString(i));
					model.aBadges.Add(new BadgeModel(bd_id, bd_lv, false));
				}
			}

			model.col = UnityUtility.GetValue(intDic, "col");
			model.row = UnityUtility.GetValue(intDic, "row");

			model.cs = UnityUtility.GetValue(intDic, "cs");
			model.abilityBarrier = UnityUtility.GetValue(intDic, "abilityBarrier");
			model.skillUseCount = UnityUtility.GetValue(intDic, "skillUseCount");

			// Sized to LUnitOptMasterModel.oneTimeNum whatever was saved, so a save written with a
			// different option count still loads into the current length.
			model.optOneTimes = new bool[LUnitOptMasterModel.oneTimeNum];
			for (int i = 0; i < LUnitOptMasterModel.oneTimeNum; ++i)
			{
				string key = "optOneTime" + UnityUtility.NumString(i);
				model.optOneTimes[i] = (UnityUtility.GetValue(intDic, key) > 0);
			}

			// Each array is allocated on the first loop pass. A loaded model therefore always has
			// both used-skill arrays when SkillKind.Num is positive, unlike SetModel, which gives
			// them only to large enemies.
			for (int i = 0; i < (int)SkillKind.Num; i++)
			{
				if (model.playerUsedSkills == null)
				{
					model.playerUsedSkills = new bool[(int)SkillKind.Num];
				}
				model.playerUsedSkills[i] = UnityUtility.GetValue(intDic, "playerUsedSkills_" + i) > 0;
			}
			for (int i = 0; i < (int)SkillKind.Num; i++)
			{
				if (model.playerTurnUsedSkills == null)
				{
					model.playerTurnUsedSkills = new bool[(int)SkillKind.Num];
				}
				model.playerTurnUsedSkills[i] = UnityUtility.GetValue(intDic, "playerTurnUsedSkills_" + i) > 0;
			}

			// A separate two-dimensional resume entry is tried first. If it exists and its first
			// cell is not negative, it is used and then overwritten with the one-row marker
			// holding -1, so every later load sees a negative first cell and reads the per-cell
			// keys that SaveDisk writes. A null or marked entry falls straight back to those keys.
			model.defRge = sm.Load2DArrayResume<int>("defRge" + innerPrefix);
			if (model.defRge == null || model.defRge[0, 0] < 0)
			{
				model.defRge = new int[3, 3];

				for (int i = 0; i < 3; ++i)
				{
					for (int j = 0; j < 3; ++j)
					{
						string key = "defRge" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.defRge[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
			}
			else
			{
				int[,] saveMarkArray = new int[,] { { -1, -1 } };
				sm.SaveResume(saveMarkArray, "defRge" + innerPrefix);
			}

			// Same rule as defRge: use an unmarked two-dimensional entry once and mark it,
			// otherwise read the per-cell keys.
			model.mvRge = sm.Load2DArrayResume<int>("mvRge" + innerPrefix);
			if (model.mvRge == null || model.mvRge[0, 0] < 0)
			{
				model.mvRge = new int[3, 3];

				for (int i = 0; i < 3; ++i)
				{
					for (int j = 0; j < 3; ++j)
					{
						string key = "mvRge" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.mvRge[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
			}
			else
			{
				int[,] saveMarkArray = new int[,] { { -1, -1 } };
				sm.SaveResume(saveMarkArray, "mvRge" + innerPrefix);
			}


			// Same rule as defRge for the short bind grid.
			model.bindRge = sm.Load2DArrayResume<int>("bindRge" + innerPrefix);
			if (model.bindRge == null || model.bindRge[0, 0] < 0)
			{
				model.bindRge = new int[3, 3];

				for (int i = 0; i < 3; ++i)
				{
					for (int j = 0; j < 3; ++j)
					{
						string key = "bindRge" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.bindRge[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
			}
			else
			{
				int[,] saveMarkArray = new int[,] { { -1, -1 } };
				sm.SaveResume(saveMarkArray, "bindRge" + innerPrefix);
			}

			// Same rule as defRge for the long bind grid.
			model.longBindRge = sm.Load2DArrayResume<int>("longBindRge" + innerPrefix);
			if (model.longBindRge == null || model.longBindRge[0, 0] < 0)
			{
				model.longBindRge = new int[3, 3];

				for (int i = 0; i < 3; ++i)
				{
					for (int j = 0; j < 3; ++j)
					{
						string key = "longBindRge" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.longBindRge[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
			}
			else
			{
				int[,] saveMarkArray = new int[,] { { -1, -1 } };
				sm.SaveResume(saveMarkArray, "longBindRge" + innerPrefix);
			}

			// A stored two-dimensional entry is used whenever one exists, and no marker is written
			// back for it. Only a null entry falls back to the per-cell keys sized BuffType.End by
			// LSValsNum. The friend table below follows the same rule.
			model.leaderStatusVal = sm.Load2DArrayResume<int>("leaderStatusVal" + innerPrefix);
			if (null == model.leaderStatusVal)
			{
				model.leaderStatusVal = new int[(int)BuffType.End, LSValsNum];

                for (int i = 0; i < (int)BuffType.End; ++i)
				{
					for (int j = 0; j < LSValsNum; ++j)
					{
						string key = "leaderStatusVal" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.leaderStatusVal[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
            }
			model.friendLeaderStatusVal = sm.Load2DArrayResume<int>("friendLeaderStatusVal" + innerPrefix);
			if (null == model.friendLeaderStatusVal)
			{
				model.friendLeaderStatusVal = new int[(int)BuffType.End, LSValsNum];

				for (int i = 0; i < (int)BuffType.End; ++i)
				{
					for (int j = 0; j < LSValsNum; ++j)
					{
						string key = "friendLeaderStatusVal" + UnityUtility.NumString(i) + UnityUtility.NumString(j);
						model.friendLeaderStatusVal[i, j] = UnityUtility.GetValue(intDic, key);
					}
				}
			}

			// Data added in 2.0
			model.atkDrainCount = UnityUtility.GetValue(intDic, "abiAtkDrainCount");
			model.deadCount = UnityUtility.GetValue(intDic, "deadCount");
			model.hadesCounts = new int[5];
			for (int i = 0; i < 5; ++i)
			{
				model.hadesCounts[i] = UnityUtility.GetValue(intDic, "hadesCounts_" + i);
			}
			model.hadesAtkUpRate = UnityUtility.GetValue(intDic, "hadesAtkUpRate");
			model.hadesHpUpRate = UnityUtility.GetValue(intDic, "hadesHpUpRate");

			// 使用ターンで、覚醒発動していたか
			model.skillReadyIsAwaken = !(UnityUtility.GetValue(intDic, "skillReadyIsAwaken") == 0);

			// 現ターンの覚醒ゲージ量 味方のみ
			model.awakenPt = UnityUtility.GetValue(intDic, "awakenPt");
			model.awakenDefaultPt = UnityUtility.GetValue(intDic, "awakenDefaultPt");

			// Data added in 2.2 --->
			model.awakenCost = UnityUtility.GetValue(intDic, "awakenCost");
			model.awakened = (UnityUtility.GetValue(intDic, "awakened") > 0);
			model.awakenId = UnityUtility.GetValue(intDic, "awakenId");
			model.awakenSkill1 = UnityUtility.GetValue(intDic, "awakenSkill1");
			model.awakenSkill2 = UnityUtility.GetValue(intDic, "awakenSkill2");

			model.awakenPtBonusProb = UnityUtility.GetValue(intDic, "awakenPtBonusProb");

			model.awakenAfterUid = UnityUtility.GetValue(intDic, "awakenAfterUid");

			// 受け方向のベクトル 0が右方向,  １が前方向
			model.awkWknDir = new int[AwakenWeakPoint.UNIT_WEAKNESS_SAVE_MAX];
			// Sized to AwakenWeakPoint.UNIT_WEAKNESS_SAVE_MAX, with -1 for every missing entry.
			for (int i = 0; i < AwakenWeakPoint.UNIT_WEAKNESS_SAVE_MAX; ++i)
			{
				model.awkWknDir[i] = UnityUtility.GetValue(intDic, "awkWknDir_" + i, -1);
			}

		    // rgeType is rebuilt only from the underscore-separated per-cell keys. No
		    // two-dimensional entry is tried for it.
		    model.rgeType = new int[3, 3];
		    for (int i = 0; i < 3; ++i)
		    {
		        for (int j = 0; j < 3; ++j)
		        {
					string key = "rgeType_" + UnityUtility.NumString(i) + "_" + UnityUtility.NumString(j);
					model.rgeType[i, j] = UnityUtility.GetValue(intDic, key);
				}
            }

			int awkFieldItemCnt = UnityUtility.GetValue(intDic, "awkFieldItemCnt");
			// The arrays are allocated only for a positive count. Otherwise they stay null, which
			// matches what Save records for a unit without awakening field items.
			if (0 < awkFieldItemCnt)
			{
				model.awkFieldItemId = new int[awkFieldItemCnt];
				model.awkFieldItemRestTerm = new int[awkFieldItemCnt];
				model.awkFieldItemVal = new int[awkFieldItemCnt];
				for (int i = 0; i < awkFieldItemCnt; ++i)
				{
					model.awkFieldItemId[i] = UnityUtility.GetValue(intDic, "awkFieldItemId_" + i);
					model.awkFieldItemRestTerm[i] = UnityUtility.GetValue(intDic, "awkFieldItemRestTerm_" + i);
					model.awkFieldItemVal[i] = UnityUtility.GetValue(intDic, "awkFieldItemVal_" + i);
				}
			}

			model.awakenkSkillPillarLv = UnityUtility.GetValue(intDic, "awakenSkillPillarLv");
			model.transformedHpPercent = UnityUtility.GetValue(intDic, "transformedHpPercent");

			model.hyperRegistAbilityHp = UnityUtility.GetValue(longDic, "hyperRegistAbilityHp");

			model.generic_flags = UnityUtility.GetValue(intDic, "generic_flags");
			model.askillUseCount = UnityUtility.GetValue(intDic, "askillUseCount");

			model.formTableIndexLast = UnityUtility.GetValue(intDic, "lastFrmIdx", -1);
			model.selectedFormIdxInTableLast = UnityUtility.GetValue(intDic, "lastActIdx", -1);
			model.multiHpNum = UnityUtility.GetValue(intDic, "multiHpNum", 0);

			return model;
		}
	}

	private int uid;
	private GameUtility.Attr attr;
	private int lv;
	private int atk;
	private int def;
	private int critical;
	private int coinUp;
	private int expUp;
	private int skill;
	private int skill2;
	private UnitAwakenController awkCtrl;
	private bool awakened;
	private int awakenId;
	private int awakenCost;
	private int awakenSkill1;
	private int awakenSkill2;
	private FieldItemUnitController[] awkFieldItems;
	private int awkSkillPillarLv;
	private int awakenPtBonusProb;
	private int skillInterruption;
	private int skillInterruption2;
	private int revivalRemain;
	private int revivalRemainF;
	private int chargeSkill;
	private int chargeSkill2;
	private int lSkill;
	private int sub1AttrVal;
	private int sub2AttrVal;
	private List<BadgeModel> badges = new List<BadgeModel>(32);
	private int stunAtk;
	private int stunMax;
	private int eStunUpRate;
	private int stun;
	private int stunTurn;
	private bool onStun;
	/// <summary>
	/// Number of full stun recoveries since the last reset. For enemies outside battle, StunMax
	/// grows with it in steps of eStunUpRate percent.
	/// </summary>
	public int fullReceoverStunCount;
	private int passTurn;
	private int vflg;
	private int deadNextUnitUid;
	private int deadBeforeUnitUid;
	private TransformVisualType m_transformShowVisualType;
	private bool changedDeadNextUnit;
	private int lastCol;
	private int lastRow;
	private bool dopeRge;
	private GameUtility.UnitStand stand;
	private int hp;
	private int maxHp;
	private int blockHp;
	private int blockMaxHp;
	private bool continuedHp;
	private int recoveredHp;
	private int hpRecoveryAtkUpTurnLS; // 回復時ATK上昇ターン
	private int hpRecoveryAtkUpTurnFS; // フレンド回復時ATK上昇ターン
	private int curseMaxTurn;
	private int curseMaxRate;
	/// <summary>
	/// Buff state is split in two. status holds one on or off bit per BuffType, and the seven
	/// arrays below hold per-type count, value, two options, seal flag, source unit and source
	/// skill, all indexed by (int)BuffType. ClearStatus, Continue, Revive and ReInitBuffValues
	/// reset the bits and every array together.
	/// </summary>
	private BuffBitFlagHelper status = new BuffBitFlagHelper((int)BuffType.End);
	private int[] statusCnt = new int[(int)BuffType.End];
	private int[] statusVal = new int[(int)BuffType.End];
	private int[] statusOpt = new int[(int)BuffType.End];
	private int[] statusOpt2 = new int[(int)BuffType.End];
	private bool[] statusIsSeal = new bool[(int)BuffType.End];
	private int[] statusUnitId = new int[(int)BuffType.End];
	private int[] statusSkillId = new int[(int)BuffType.End];
	private BuffBitFlagHelper leaderStatus = new BuffBitFlagHelper((int)BuffType.End);
	private BuffBitFlagHelper leaderStatusBefore = new BuffBitFlagHelper((int)BuffType.End);
	/// <summary>
	/// Per-buff values of the leader skill, BuffType.End rows by LSValsNum columns. The friend
	/// table below has the same shape.
	/// </summary>
	private int[,] leaderStatusVal = new int[(int)BuffType.End, LSValsNum];
	private BuffBitFlagHelper friendLeaderStatus = new BuffBitFlagHelper((int)BuffType.End);
	private BuffBitFlagHelper friendLeaderStatusBefore = new BuffBitFlagHelper((int)BuffType.End);
	private int[,] friendLeaderStatusVal = new int[(int)BuffType.End, LSValsNum];
	private int turnSequence;
	private long totalDmg;
	private int receiveMaxCombo;
	private int receiveTurnMaxCombo;
	private bool dead;
	private bool grave;
	private int skillReady;
	private int skillTurn;
	private int skillPoint;
	private int skillCyc;
	private int necroType;
	private int necroTurn;
	private int deadTurn;
	private int deadCount;
	private int necroDir;
	private int necroRebornTimes;
	private int[] hadesCounts = new int[5]; // 炎・水・木・神・闇
	private int multiHpNum;
	private int generic_flags;
	private int awakenPt;
	private int awakenDefaultPt;
	private bool skillReadyIsAwaken;
	/// <summary>
	/// Starts true for a newly built unit. The snapshot saves and restores it.
	/// </summary>
	private bool isFirstTurn = true;
	private int awakenAfterUid;
	private int hadesAtkUpRate;
	private int hadesHpUpRate;
	private int seId;
	private bool leader;
	private bool friend;
	private bool isLeaderSkillOn;
	private bool isFriendLeaderSkillOn;
	private bool isSoulOn;
	private bool isCriticalOn;
	private int index;
	private int startingPosition;
	private int pos;
	private int mov;
	private int award;
	private AwardType aType;
	private int aNum;
	private int rarity;
	private GameUtility.RarityRank rarityRank;
	private List<BadgeModel> aBadges = new List<BadgeModel>(8); // 術者スキルバッジリスト
	private bool isDestroy;
	private bool isCrazy;
	/// <summary>
	/// The -1 defaults are the same values AreaReset restores and LoadDisk uses for missing keys.
	/// </summary>
	private int formIndex = -1;
	private int formIndexLast = -1;
	private int actionIndexByFormLast = -1;
	private int formIndexPool = -1;
	private int actionIndexByForm = -1;
	private int actionIndexByFormPool = -1;
	private bool[] optOneTimes = new bool[LUnitOptMasterModel.oneTimeNum];
	/// <summary>
	/// Null unless SetModel finds a large enemy or LoadDisk allocates them. Every accessor below
	/// checks for null first.
	/// </summary>
	private bool[] playerUsedSkills;
	private bool[] playerTurnUsedSkills;
	private FieldItemUnitController fieldItem;
	private bool friendBuff;
	private int category;
	private int skillUseCount;
	private int askillUseCount;
	private int atkDrainCount;
	/// <summary>
	/// Starts at -1, the value Continue restores for player units.
	/// </summary>
	private int abilityBarrier = -1;
	private int transformedHpPercent = -1;
	/// <summary>
	/// Snapshot reused by Save and SaveDisk. The resume constructor replaces it with the loaded
	/// snapshot, so the resume* getters return the saved cell and field items.
	/// </summary>
	private GameResumeUnitModel resume = new GameResumeUnitModel();

	private UnitMasterModel masterModel;

	private GameUnitModel()
	{
	}

	// for player unit
	public GameUnitModel(int id, int uid, int lv,
		int slv, int _sub1Attr, int _sub2Attr,
		List<BadgeModel> _badges, int[] _equipBadges,
		int index, int startingPosition,
		bool isLeader, bool isFriend = false)
	{
		// Builds with Player stand. leader, friend, index and startingPosition are set here
		// because SetModel does not set them.
		UnitModel model = UnitModel.GetUnitModelWithChk(id, uid, lv, slv, 0, _sub1Attr, _sub2Attr, _badges, _equipBadges, 0, UnitModel.UnitModelStand.Player, false, false, 0);
		this.leader = isLeader;
		this.friend = isFriend;
		this.index = index;
		this.startingPosition = startingPosition;
		SetModel(model);
	}

	// Orochi enemy unit
	public GameUnitModel(int id, int uid, int lv,
		int slv, int _sub1Attr, int _sub2Attr,
		int pos, int mov, int index,
		int award, AwardType aType, int aNum,
		List<BadgeModel> _aBadges,
		bool isLeader, List<BadgeModel> badges, int[] equipBadges,
		int necroType, int necroTurn, int necroDir, int necroRebornTimes,
		int skillCyc, int vflg, int nuid,
		int hadesAtkUpRate, int hadesHpUpRate, bool isMpMode,
		int maxHp, int zanHp, int forceAtk)
	{
		// Builds with Enemy stand. isMpMode and maxHp go to GetUnitModelWithChk, and zanHp and
		// forceAtk override starting HP and attack inside SetModel. skillCyc has to be assigned
		// before SetModel, because SetModel reads it when deriving the skill turn for enemies.
		UnitModel model = UnitModel.GetUnitModelWithChk(id, uid, lv, slv, 0, _sub1Attr, _sub2Attr, badges, equipBadges, 0, UnitModel.UnitModelStand.Enemy, false, isMpMode, maxHp);

		this.leader = isLeader;
		this.pos = pos;
		this.mov = mov;
		this.index = index;
		this.award = award;
		this.aType = aType;
		this.aNum = aNum;
		this.vflg = vflg;
		// The transform target is stored in deadNextUnitUid, which HasTransformUid checks.
		this.TransformUid = nuid;

		// Caster badges are copied one by one through BadgeModel.Copy. A null argument leaves an
		// empty list.
		if (null == aBadges)
			aBadges = new List<BadgeModel>(8);
		aBadges.Clear();
		if (null != _aBadges)
		{
			for (int i = 0; i < _aBadges.Count; ++i)
			{
				BadgeModel bm = _aBadges[i];
				aBadges.Add(bm.Copy());
			}
		}

		this.necroType = necroType;
		this.necroTurn = necroTurn;
		this.necroDir = necroDir;
		this.necroRebornTimes = necroRebornTimes;
		this.skillCyc = skillCyc;
		this.hadesAtkUpRate = hadesAtkUpRate;
		this.hadesHpUpRate = hadesHpUpRate;

		SetModel(model, zanHp, 0, forceAtk);
	}


	public GameUnitModel(int id, int uid, int lv,
		int slv, int _sub1Attr, int _sub2Attr,
		List<BadgeModel> _badges, int[] _equipBadges,
		int index,
		bool isLeader)
	{
		// Builds with BattleEnemy stand. startingPosition takes the same value as index.
		UnitModel model = UnitModel.GetUnitModelWithChk(id, uid, lv, slv, 0, _sub1Attr, _sub2Attr, _badges, _equipBadges, 0, UnitModel.UnitModelStand.BattleEnemy, false, false, 0);

		this.leader = isLeader;
		this.index = index;
		this.startingPosition = index;
		SetModel(model);
	}

	// for Sugolon
	public GameUnitModel(int id, int uid, int lv, 
		List<BadgeModel> _badges, int[] _equipBadges,
		int zanHp, int stun)
	{
		// Always a leader. stun becomes the starting stun value directly, without the clamping the
		// Stun setter applies.
		UnitModel model = UnitModel.GetUnitModelWithChk(id, uid, lv, 0, 0, 0, 0, _badges, _equipBadges, 0, UnitModel.UnitModelStand.Enemy, false, false, 0);
		this.leader = true;
		SetModel(model, zanHp, stun);
	}

	public GameUnitModel(int id, int uid, int lv, int slv, int _sub1Attr, int _sub2Attr, List<BadgeModel> _badges, int[] _equipBadges)
	{
		// Builds a non-leader unit with Enemy stand.
		UnitModel model = UnitModel.GetUnitModelWithChk(id, uid, lv, slv, 0, 0, 0, _badges, _equipBadges, 0, UnitModel.UnitModelStand.Enemy, false, false, 0);
		leader = false;
		SetModel(model);
	}

    /// <summary>
    /// Restores a live unit from a loaded snapshot without calling SetModel, so nothing is
    /// recomputed from master data or guild buffs, and cs is copied instead of recomputed. Each
    /// status helper has Load called on it before it is adopted. The array properties with
    /// null-replacing setters turn missing arrays into fresh ones. Finally the snapshot becomes
    /// this unit's resume.
    /// </summary>
    public GameUnitModel(GameResumeUnitModel model)
    {
        uid = model.uid;
        id = model.id;
        attr = model.attr;
        lv = model.lv;
        atk = model.atk;
        def = model.def;
        critical = model.critical;
        coinUp = model.coinUp;
        expUp = model.expUp;

        skill = model.skill;
        skill2 = model.skill2;
        lSkill = model.lSkill;
        sub1AttrVal = model.sub1AttrVal;
        sub2AttrVal = model.sub2AttrVal;

        stunMax = model.stunMax;
        stunAtk = model.stunAtk;
        eStunUpRate = model.eStunUpRate;
        stun = model.stun;
        stunTurn = model.stunTurn;
        onStun = model.onStun;

        vflg = model.vflg;
        deadNextUnitUid = model.deadNextUnitUid;
        deadBeforeUnitUid = model.deadBeforeUnitUid;
        changedDeadNextUnit = model.changedDeadNextUnit;
        lastCol = model.lastCol;
        lastRow = model.lastRow;
        fullReceoverStunCount = model.fullReceoverStunCount;
        dopeRge = model.dopeRge;

        stand = model.stand;
        hp = model.hp;
        maxHp = model.maxHp;
        blockHp = model.blockHp;
        blockMaxHp = model.blockMaxHp;

        model.status.Load();
        status = model.status;
        model.leaderStatus.Load();
        leaderStatus = model.leaderStatus;
        model.friendLeaderStatus.Load();

		this.RevivalRemain = model.revivalRemain;
        this.RevivalRemainF = model.revivalRemainF;
        friendLeaderStatus = model.friendLeaderStatus;
        turnSequence = model.turnSequence;
        totalDmg = model.totalDmg;
        receiveMaxCombo = model.receiveMaxCombo;
        receiveTurnMaxCombo = model.receiveTurnMaxCombo;

        dead = model.dead;
        grave = model.grave;
        skillReady = model.skillReady;
        skillTurn = model.skillTurn;
        skillPoint = model.skillPoint;
        leader = model.leader;
        friend = model.friend;
        isFirstTurn = model.isFirstTurn;

        index = model.index;
        startingPosition = model.startingPosition;
        pos = model.pos;
        mov = model.mov;
        award = model.award;
        aType = model.aType;
        aNum = model.aNum;
        rarity = model.rarity;
        rarityRank = model.rarityRank;
        isCrazy = model.isCrazy;
        isDestroy = model.isDestroy;

        formIndex = model.formTableIndex;
        actionIndexByForm = model.selectedFormIdxInTable;
        formIndexPool = model.formTableIndexPool;
        actionIndexByFormPool = model.selectedFormIdxInTablePool;

	    this.chargeSkill = model.chargeSkill;
	    this.chargeSkill2 = model.chargeSkill2;
        // ChargeLv and ChargeTurn are auto-properties. The snapshot's chargeLv and chargeTurn are
        // their only persisted copy.
        ChargeLv = model.chargeLv;
        ChargeTurn = model.chargeTurn;
        curseMaxTurn = model.curseMaxTurn;
        curseMaxRate = model.curseMaxRate;

        skillCyc = model.skillCyc;
        necroType = model.necroType;
        necroTurn = model.necroTurn;
        necroDir = model.necroDir;
        necroRebornTimes = model.necroRebornTimes;
        deadTurn = model.deadTurn;
        category = model.category;
        seId = model.seId;

        ContinuedHp = model.wasContinued;
        recoveredHp = model.recoveredHp;
        hpRecoveryAtkUpTurnLS = model.hpRecoveryAtkUpTurnLS;
        hpRecoveryAtkUpTurnFS = model.hpRecoveryAtkUpTurnFS;
        passTurn = model.passTurn;
        // These setters replace a null copy with a fresh array sized BuffType.End, so every status
        // array used by HasBuff and the reset methods exists after a resume.
        StatusCnt = GameUtility.CopyArray(model.statusCnt);
        StatusVal = GameUtility.CopyArray(model.statusVal);
        StatusOpt = GameUtility.CopyArray(model.statusOpt);
        StatusOpt2 = GameUtility.CopyArray(model.statusOpt2);
        StatusIsSeal = GameUtility.CopyArray(model.statusIsSeal);
        statusUnitId = GameUtility.CopyArray(model.statusUnitId);
        statusSkillId = GameUtility.CopyArray(model.statusSkillId);

        OptOneTimes = GameUtility.CopyArray(model.optOneTimes);

		playerUsedSkills = GameUtility.CopyArray(model.playerUsedSkills);
		playerTurnUsedSkills = GameUtility.CopyArray(model.playerTurnUsedSkills);

		DefRge = GameUtility.Copy2Array(model.defRge);
        MvRge = GameUtility.Copy2Array(model.mvRge);
        BindRge = GameUtility.Copy2Array(model.bindRge);
        LongBindRge = GameUtility.Copy2Array(model.longBindRge);

        LeaderStatusVal = GameUtility.Copy2Array(model.leaderStatusVal);
        FriendLeaderStatusVal = GameUtility.Copy2Array(model.friendLeaderStatusVal);

        awakened = model.awakened;
        awakenId = model.awakenId;
        awakenCost = model.awakenCost;
        awakenSkill1 = model.awakenSkill1;
        awakenSkill2 = model.awakenSkill2;
        awakenPtBonusProb = model.awakenPtBonusProb;
        awakenAfterUid = model.awakenAfterUid;
        RgeType = GameUtility.Copy2Array(model.rgeType);

        // 現ターンの覚醒ゲージ量 味方のみ
        this.awakenPt = model.awakenPt;

        // 敵は途中で何回も書き換えられちゃうので、最初のだけ残しておく。
        this.awkWknDir = GameUtility.CopyArray(model.awkWknDir);

        this.awkSkillPillarLv = model.awakenkSkillPillarLv;
        this.deadCount = model.deadCount;
        // Copies as many entries as the snapshot holds into this unit's five-slot array. LoadDisk
        // always allocates five, so the lengths match.
        for (int i = 0; i < model.hadesCounts.Length; ++i)
        {
            this.hadesCounts[i] = model.hadesCounts[i];
        }
        hadesAtkUpRate = model.hadesAtkUpRate;
        hadesHpUpRate = model.hadesHpUpRate;

        badges = new List<BadgeModel>();
        for (int i = 0; i < model.badges.Count; i++)
        {
            BadgeModel bm = model.badges[i];
            badges.Add(bm.Copy());
        }

        aBadges = new List<BadgeModel>();
        for (int i = 0; i < model.aBadges.Count; i++)
        {
            BadgeModel bm = model.aBadges[i];
            aBadges.Add(bm.Copy());
        }

        friendBuff = model.friendBuff;

        cs = model.cs;
        abilityBarrier = model.abilityBarrier;
        skillUseCount = model.skillUseCount;
        atkDrainCount = model.atkDrainCount;

        awakenDefaultPt = model.awakenDefaultPt;
        awakenPt = model.awakenPt;
        skillReadyIsAwaken = model.skillReadyIsAwaken;

        awkWknDir = GameUtility.CopyArray(model.awkWknDir);

        transformedHpPercent = model.transformedHpPercent;

        hyperRegistAbilityHp = model.hyperRegistAbilityHp;

        generic_flags = model.generic_flags;
        askillUseCount = model.askillUseCount;

        formIndexLast = model.formTableIndexLast;
        actionIndexByFormLast = model.selectedFormIdxInTableLast;

        multiHpNum = model.multiHpNum;

        // From here on, resumeCol, resumeFieldItemId and the other resume* getters read this
        // loaded snapshot.
        this.resume = model;
    }

	public int Uid { get { return this.uid; } }

	public int Fid
	{
		get
		{
			return MasterModel.fid;
		}
	}

	public int Aid
	{
		get
		{
			return MasterModel.aid;
		}
	}

	/// <summary>
	/// Uses the master aid when it is positive and falls back to the unit id otherwise.
	/// </summary>
	public override int AssetId
	{
		get
		{
			if (Aid > 0)
			{
				return Aid;
			}
			return Id;
		}
	}

	public int Cin
	{
		get
		{
			return MasterModel.cIn;
		}
	}

	public bool HasCutIn
	{
		get
		{
			// True only when the master cut-in value is positive and the unit is not an enemy.
			return Cin > 0 && UnityUtility.isNotEnemy(Stand);
		}
	}

	public GameUtility.Attr Attr
	{ 
		get 
		{
			return this.attr;
		}
	}

	/// <summary>
	/// The master attribute. SetAttr can change the live attribute, and RevertAttr restores this
	/// value.
	/// </summary>
	public GameUtility.Attr DefAttr
	{
		get
		{
			return MasterModel.attr;
		}
	}

	public void SetAttr(GameUtility.Attr _attr)
	{
		this.attr = _attr;
	}

	public void RevertAttr()
	{
		this.attr = DefAttr;
	}

	public int Mtype
	{
		get
		{
			return MasterModel.mtype;
		}
	}

	public int Ability1
	{
		get
		{
			return MasterModel.ability1;
		}
	}

	public int Ability2
	{
		get
		{
			return MasterModel.ability2;
		}
	}

	public int Ability3
	{
		get
		{
			return MasterModel.ability3;
		}
	}

	public int Dir
	{
		get
		{
			return MasterModel.dir;
		}
	}

	public int BfY
	{
		get
		{
			return MasterModel.bfY;
		}
	}

	public int Lv
	{
		get
		{
			return this.lv;
		}
	}

	public int Atk
	{
		get
		{
			return this.atk;
		}
	}

	/// <summary>
	/// Both attack counts are derived from Rarity through GameUtility, so they change only with the
	/// rarity that SetModel or the resume copies.
	/// </summary>
	public int AtkCnt
	{
		get
		{
			return GameUtility.RarityToAtkCnt(Rarity);
		}
	}

	public int PlusAtkCnt
	{
		get
		{
			return GameUtility.RarityToPlusAtkCnt(Rarity);
		}
	}

	public int Acp
	{
		get
		{
			return MasterModel.acp;
		}
	}

	public int Def
	{
		get
		{
			return this.def;
		}
	}

	public int Critical
	{
		get
		{
			return this.critical;
		}
	}

	public int CoinUp
	{
		get
		{
			return this.coinUp;
		}
		set
		{
			this.coinUp = value;
		}
	}

	public int ExpUp
	{
		get
		{
			return this.expUp;
		}
		set
		{
			this.expUp = value;
		}
	}

	public GameUtility.Size Size
	{
		get 
		{
			return MasterModel.size;
		}
	}

	public int Skill
	{
		get
		{
			return this.skill;
		}
		set
		{
			this.skill = value;
		}
	}

	public int Skill2
	{
		get
		{
			return this.skill2;
		}
		set
		{
			this.skill2 = value;
		}
	}

	public UnitAwakenController AwkCtrl
	{
		get
		{
			return this.awkCtrl;
		}
		set
		{
			this.awkCtrl = value;
		}
	}

	public bool Awakened
	{
		get 
		{
			return this.awakened;
		}
		set
		{
			this.awakened = value;
		}
	}

	public int AwakenId
	{
		get
		{
			return this.awakenId;
		}
		set
		{
			this.awakenId = value;
		}
	}

	public int AwakenCost
	{
		get
		{
			return this.awakenCost;
		}
		set
		{
			this.awakenCost = value;
		}
	}

	public int AwakenSkill1
	{
		get
		{
			return this.awakenSkill1;
		}
		set
		{
			this.awakenSkill1 = value;
		}
	}

    public int AwakenSkill2
    {
        get
        {
            return this.awakenSkill2;
        }
        set
        {
            this.awakenSkill2 = value;
        }
    }

    /// <summary>
    /// Both flags compare the master awakening field with a UnitAwakenType. isAwakenDash gates
    /// transformation (canTransAwakenPremise), and IsAwaken gates the awakening skill
    /// (canFireAwakenSkill).
    /// </summary>
    public bool isAwakenDash
	{
		get
		{
			return (MasterModel.awakening == (int)UnitAwakenType.AwakenDash);
		}
	}

	public bool IsAwaken
	{
		get
		{
			return (MasterModel.awakening == (int)UnitAwakenType.Awakenning);
		}
	}

	/// <summary>
	/// Twelve slots, all -1 until set. DoAwaken copies all twelve from the unit before awakening.
	/// </summary>
	private int[] awkWknDir = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

	// 受け方向の登録
	public int[] AwkWknDir
	{
		get
		{	
			return this.awkWknDir;
		} 
	}

	public FieldItemUnitController[] AwkFieldItems
	{
		get { return awkFieldItems; }
		set { awkFieldItems = value; }
	}

	public int AwkSkillPillarLv
	{
		get { return awkSkillPillarLv; }
		set { awkSkillPillarLv = value; }
	}

	public int AwakenPtBonusProb
	{
		get { return awakenPtBonusProb; }
		set { awakenPtBonusProb = value; }
	}

    /// <summary>
    /// Carries battle state from the unit before awakening to the unit after it: position index,
    /// rarity, HP and recovery counters, death count, block HP, stun, every buff slot, curse, skill
    /// progress, drain count, dope, binds and weak directions. The instance it is called on is not
    /// read or changed.
    /// </summary>
    public void DoAwaken(GameUnitModel before, GameUnitModel after, UnitAbilityHelper afterAbility)
    {
        after.index = before.Index;

        after.rarity = before.rarity;

        after.Hp = before.Hp;
        after.ContinuedHp = before.ContinuedHp;

        after.RecoveredHp = before.RecoveredHp;
        after.HpRecoveryAtkUpTurnLS = before.HpRecoveryAtkUpTurnLS;
        after.HpRecoveryAtkUpTurnFS = before.HpRecoveryAtkUpTurnFS;

        after.DeadCount = before.DeadCount;
        after.BlockMaxHp = before.BlockMaxHp;
        after.BlockHp = before.BlockHp;

        after.Stun = before.Stun;
        // Stun is copied through the clamping setter and then held one below the new StunMax, so
        // the awakened unit does not start at the stun threshold. For example, with a StunMax of
        // 100 and a stun of 120 before, the setter gives 100 and this step gives 99.
        if (after.Stun >= after.StunMax)
        {
            after.Stun = after.StunMax - 1;
        }

        after.Status = new BuffBitFlagHelper((int)BuffType.End);
        after.Status.CopyFrom(before.Status);
        after.StatusCnt = new int[(int)BuffType.End];
        after.StatusVal = new int[(int)BuffType.End];
        after.StatusOpt = new int[(int)BuffType.End];
        after.StatusOpt2 = new int[(int)BuffType.End];
        after.StatusIsSeal = new bool[(int)BuffType.End];
		after.StatusUnitId = new int[(int)BuffType.End];
		after.StatusSkillId = new int[(int)BuffType.End];
		for (int i = 0; i < (int)BuffType.End; ++i)
        {
            after.StatusCnt[i] = before.StatusCnt[i];
            after.StatusVal[i] = before.StatusVal[i];
            after.StatusOpt[i] = before.StatusOpt[i];
            after.StatusOpt2[i] = before.StatusOpt2[i];
            after.StatusIsSeal[i] = before.StatusIsSeal[i];
			after.StatusUnitId[i] = before.StatusUnitId[i];
			after.StatusSkillId[i] = before.StatusSkillId[i];
		}

        after.CurseMaxTurn = before.CurseMaxTurn;
        after.CurseMaxRate = before.CurseMaxRate;
        // Keeps the number of turns already used. With SkillTurn 10 and SkillPoint 4 before, 6
        // turns were used, so an after SkillTurn of 8 gives a SkillPoint of 2. An after SkillTurn
        // of 5 would give -1, which is floored to 0.
        int consumpt = before.SkillTurn - before.SkillPoint;

		after.SkillPoint = after.SkillTurn - consumpt;
        if (after.SkillPoint < 0)
        {
            after.SkillPoint = 0;
        }

        after.SkillUseCount = before.SkillUseCount;
        after.SkillReady = before.SkillReady;

        // Clears any awakening points the new unit holds for a chain. The property writes
        // awakenPt.
        after.AwakenChainSkillTempConsumePt = 0;
        after.AtkDrainCount = before.AtkDrainCount;
        after.DopeRge = before.DopeRge;

        // Clears the new unit's bind grids in place and then copies all nine cells of both grids
        // from the unit before awakening.
        after.ResetBind();
        for (int i = 0; i < 3; ++i)
        {
            for (int k = 0; k < 3; ++k)
            {
                after.BindRge[k, i] = before.BindRge[k, i];
                after.LongBindRge[k, i] = before.LongBindRge[k, i];
            }
        }

        // 受け方向の登録
        after.awkWknDir = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        // Reads twelve entries from the unit before awakening, the length its array is given at
        // field initialisation.
        for (int i = 0; i < after.awkWknDir.Length; ++i)
        {
            after.awkWknDir[i] = before.awkWknDir[i];
        }
    }

	public int SkillInterruption
	{
		get 
		{ 
			return skillInterruption;
		}
		set
		{ 
			skillInterruption = value;
		}
	}

	public int SkillInterruption2
	{
		get
		{ 
			return skillInterruption2;
		}
		set
		{
			skillInterruption2 = value;
		}
	}
	public bool HasSkill()
	{
		return (0 != Skill);
	}

	public bool HasSkill2()
	{
		return (0 != Skill2);
	}

    public bool HasAwakenSkill1()
    {
        return (0 != AwakenSkill1);
    }

    public bool HasAwakenSkill2()
    {
        return (0 != AwakenSkill2);
    }

	public int RevivalRemain
	{
		get { return this.revivalRemain; }
		set { this.revivalRemain = value; }
	}

	public int RevivalRemainF
	{
		get { return this.revivalRemainF; }
		set { this.revivalRemainF = value; }
	}

    /// <summary>
    /// While a charge skill is set, the charge stage's skill id replaces the base skill.
    /// CurrentSkill2 does the same for the second skill.
    /// </summary>
    public int CurrentSkill
	{
		get
		{
			if (0 != ChargeSkill)
			{
				return ChargeCurrentSkill;
			}
			return Skill;
		}
	}

	public int CurrentSkill2
	{
		get
		{
			if (0 != ChargeSkill2)
			{
				return ChargeCurrentSkill2;
			}
			return Skill2;
		}
	}

    public int ChargeLv { get; set; }

	/// <summary>
	/// 0 when no charge skill is set or when the base skill has no master record. Otherwise the
	/// master skill reports its highest charge level.
	/// </summary>
	public int ChargeMaxLv
	{
		get
		{
			if (0 == ChargeSkill)
			{
				return 0;
			}

			SkillMasterModel model = MasterManager.Instance.GetSkill(SkillSrc);
			if (null == model)
			{
				return 0;
			}
			return model.GetChargeMaxLv();
		}
	}

	public int ChargeTurn { get; set; }

	/// <summary>
	/// Large units always read 0 here, so they never count as charging, while the stored value is
	/// still saved and restored.
	/// </summary>
	public int ChargeSkill
	{
		get
		{
			if (UnityUtility.isNormal(Size))
			{
				return this.chargeSkill;
			}
			return 0;
		}
		set
		{
			this.chargeSkill = value;
		}
	}

	public int ChargeSkill2
	{
		get
		{
			if (UnityUtility.isNormal(Size))
			{
				return this.chargeSkill2;
			}
			return 0;
		}
		set
		{
			this.chargeSkill2 = value;
		}
	}

	/// <summary>
	/// Looks up the master record of the base skill (SkillSrc) and asks it for the id at the
	/// current ChargeLv. ChargeCurrentSkill2 uses the same record with true as the second argument.
	/// </summary>
	public int ChargeCurrentSkill
	{
		get
		{
			if (0 == ChargeSkill)
			{
				return 0;
			}

			SkillMasterModel model = MasterManager.Instance.GetSkill(SkillSrc);
			if (null == model)
			{
				return 0;
			}
			return model.GetChargeId(ChargeLv, false);
		}
	}

	public int ChargeCurrentSkill2
	{
		get
		{
			if (0 == ChargeSkill2)
			{
				return 0;
			}

			SkillMasterModel model = MasterManager.Instance.GetSkill(SkillSrc);
			if (null == model)
			{
				return 0;
			}
			return model.GetChargeId(ChargeLv, true);
		}
	}

	/// <summary>
	/// True only for a normal-size unit with a charge skill set. While it is true, ValidAtkRge and
	/// ValidMvRge clear every cell.
	/// </summary>
	public bool SkillCharging
	{
		get
		{
			return (UnityUtility.isNormal(Size) && 0 != ChargeSkill);
		}
	}

	public int SkillSrc
	{
		get
		{
			return this.skill;
		}
	}

	public int Skill2Src
	{
		get
		{
			return this.skill2;
		}
	}

	public int LSkill
	{
		get
		{
			return this.lSkill;
		}
	}

    public bool HasLSkill()
    {
        return (0 != LSkill);
    }

	public int Sub1AttrVal
	{
		get
		{
			return this.sub1AttrVal;
		}
	}

	/// <summary>
	/// The sub-attribute value packs the attribute in the tens digit and the level in the ones
	/// digit. For example, 23 gives attribute 2 and level 3. The second sub-attribute is decoded
	/// the same way.
	/// </summary>
	public GameUtility.Attr Sub1Attr
	{
		get
		{
			return (GameUtility.Attr)((this.Sub1AttrVal / 10) % 10);
		}
	}

	public int Sub1AttrLv
	{
		get
		{
			return this.Sub1AttrVal % 10;
		}
	}

	public int Sub2AttrVal
	{
		get
		{
			return this.sub2AttrVal;
		}
	}

	public GameUtility.Attr Sub2Attr
	{
		get
		{
			return (GameUtility.Attr)(((this.Sub2AttrVal) / 10) % 10);
		}
	}

	public int Sub2AttrLv
	{
		get
		{
			return this.Sub2AttrVal % 10;
		}
	}

	/// <summary>
	/// Replaces a null list with an empty one, so BadgeCount and HasBadge never see null.
	/// </summary>
	public List<BadgeModel> Badges
	{
		get
		{
			if (null == this.badges)
			{
				this.badges = new List<BadgeModel>(32);
			}
			return this.badges;
		}
	}

	public int BadgeCount
	{
		get
		{
			return Badges.Count;
		}
	}

	public bool HasBadge
	{
		get
		{
			return (null != Badges && 0 < BadgeCount);
		}
	}

	public int Cost
	{
		get
		{
			return MasterModel.cost;
		}
	}

	public int StunAtk
	{
		get { return this.stunAtk; }
	}

	/// <summary>
	/// Enemies outside battle get a larger maximum after each full stun recovery. With a base of
	/// 100, an eStunUpRate of 50 and two recoveries, the scale is 1 + 2 × 0.5 = 2, giving 200.
	/// Player units and units in battle keep the base value. The result is truncated to int.
	/// </summary>
	public int StunMax
	{
		get
		{
			float scale = 1f;
			if (UnityUtility.isEnemy(stand) && !GamePlayManager.IsBattle)
			{
				scale += fullReceoverStunCount * (eStunUpRate / 100.0f);
			}
			return (int)(this.stunMax * scale);
		}
	}

	public int EStunUpRate
	{
		get { return this.eStunUpRate; }
		set { this.eStunUpRate = value; }
	}

	/// <summary>
	/// The setter clamps the value to the range 0 to StunMax and reads StunMax on each call, so the
	/// bound follows the current recovery count.
	/// </summary>
	public int Stun
	{
		get
		{
			return this.stun;
		}
		set
		{
			this.stun = value;
			if (this.stun < 0)
			{
				this.stun = 0;
			}
			if (this.stun >= StunMax)
			{
				this.stun = StunMax;
			}
		}
	}

	public int StunTurn
	{
		get
		{
			return this.stunTurn;
		}
		set
		{
			this.stunTurn = value;
		}
	}

	/// <summary>
	/// Decrements without a lower bound, so callers decide when a count of 0 or below ends the
	/// stun.
	/// </summary>
	public void DecStunTurn()
	{
		this.stunTurn--;
	}

	public bool IsStun
	{
		get
		{
			return (!Grave && this.onStun);
		}
	}

	/// <summary>
	/// Starts a stun only when the unit is not already stunned and the gauge has reached StunMax.
	/// It then sets the flag and a fixed stun turn count of 2, and returns true only when it
	/// started a stun.
	/// </summary>
	public bool OnStun()
	{
		if (IsStun)
		{
			return false;
		}
		if (Stun >= StunMax)
		{
			this.onStun = true;
			this.stunTurn = 2;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Empties the gauge and ends any stun. A normal recovery raises fullReceoverStunCount, which
	/// lifts StunMax for enemies outside battle, while resetCount sets the count back to 0.
	/// </summary>
	public void FullRecoverStun(bool resetCount = false)
	{
		this.stunTurn = 0;
		this.stun = 0;
		onStun = false;
		if (resetCount)
		{
			this.fullReceoverStunCount = 0;
		}
		else
		{
			this.fullReceoverStunCount++;
		}
	}

	public int PassTurn
	{
		get { return this.passTurn; }
		set { this.passTurn = value; }
	}

	/// <summary>
	/// Refills each revive counter only while the matching AutoRevive leader buff is on, taking
	/// column 2 of that buff's row as the number of revives.
	/// </summary>
	public void FullRecoverRevivalRemain()
	{
		if (this.LeaderStatus.IsEnable(BuffType.AutoRevive))
			this.RevivalRemain = this.LeaderStatusVal[(int)BuffType.AutoRevive, 2];

		if (this.FriendLeaderStatus.IsEnable(BuffType.AutoRevive))
			this.RevivalRemainF = this.FriendLeaderStatusVal[(int)BuffType.AutoRevive, 2];
	}

	/// <summary>
	/// Bit 0x1 of vflg marks a unit whose death is shown as an escape, and bit 0x2 marks one that
	/// appears after an escape.
	/// </summary>
	public bool DeadToEscape
	{
		get { return ((vflg & 0x1) > 0); }
	}

	public bool ShowFromEscape
	{
		get { return ((vflg & 0x2) > 0); }
	}

	public int TransformedHpPercent
	{
		get { return this.transformedHpPercent; }
		set { this.transformedHpPercent = value; }
	}

	/// <summary>
	/// The transform target and source share storage with deadNextUnitUid and deadBeforeUnitUid, so
	/// these fields are also what the snapshot saves.
	/// </summary>
	public int TransformUid { get { return this.deadNextUnitUid; } set { this.deadNextUnitUid = value; } }
	public int TransformBeforeUid { get { return this.deadBeforeUnitUid; } set { this.deadBeforeUnitUid = value; } }

	public bool HasTransformUid { get { return (0 < TransformUid); } }

	public bool HasDeadTransformUid { get { return (this.HasTransformUid && !IsLivingTransform); } }
	public bool HasLivingTransform { get { return (HasTransformUid && IsLivingTransform); } }
	public bool IsTrasnformAfterUnit { get { return (0 < TransformBeforeUid); } }
	/// <summary>
	/// True when any one-time option of the unit's LUnitOpt master record carries the
	/// living-transform flag. A missing record or option list gives false.
	/// </summary>
	public bool IsLivingTransform
	{
		get
		{
			LUnitOptMasterModel model = MasterManager.Instance.GetLUnitOpt(Id);
			if (model != null && model.oneTimes != null)
			{
				for (int i = 0; i < model.oneTimes.Length; ++i)
				{
					if (LUnitOptModel.IsLivingTransformFlg(model.oneTimes[i].flg)) return true;
				}
			}
			return false;
		}
	}

	public TransformVisualType transformShowVisualType
	{
		get { return m_transformShowVisualType; }
		set { m_transformShowVisualType = value; }
	}

	/// <summary>
	/// Returns Undefined without a transform target. Otherwise the master nutype chooses
	/// FlashChange for 1 and Wave for any other value.
	/// </summary>
	public TransformVisualType transformHideVisualType
	{
		get
		{
			if (false == HasTransformUid) return TransformVisualType.Undefined;

			// 制作者様リアクション：雷とフラッシュしか変身消滅演出が無いんだって。あとは白い波が広がるやつ

			return (MasterModel.nutype == 1) ? TransformVisualType.FlashChange : TransformVisualType.Wave;
		}
	}

	public bool ChangedDeadNextUnit
	{
		get
		{
			return this.changedDeadNextUnit;
		}
		set
		{
			this.changedDeadNextUnit = value;
		}
	}

	public int LastCol
	{
		get
		{
			return lastCol;
		}
	}

	public int LastRow
	{
		get
		{
			return lastRow;
		}
	}

	public void SetLastIndex(int col, int row)
	{
		this.lastCol = col;
		this.lastRow = row;
	}

	/// <summary>
	/// The setter replaces null with an empty 3 by 3 grid. RevertRge copies this grid back into
	/// mvRge.
	/// </summary>
	public int[,] DefRge
	{
		get
		{
			return this.defRge;
		}
		set
		{
			this.defRge = value;
			if (null == this.defRge)
			{
				this.defRge = new int[3, 3];
			}
		}
	}

	private int[,] defRge = new int[3, 3];

	/// <summary>
	/// A buffer shared by every ValidAtkRge call, so the returned grid is overwritten on the next
	/// call.
	/// </summary>
	int[,] ret_ValidAtkRge = new int[3, 3];
	/// <summary>
	/// Builds the attack grid from the current MvRge. A charging unit gets all zeros and a doped
	/// unit gets all ones. Otherwise a cell blocked by its bind (short bind for length 1, long bind
	/// for longer) becomes 0, and any remaining length above 1 becomes 1. For example, a line cell
	/// with no long bind gives 1.
	/// </summary>
	public int[,] ValidAtkRge
	{
		get
		{
			ret_ValidAtkRge[0, 0] = MvRge[0, 0];
			ret_ValidAtkRge[0, 1] = MvRge[0, 1];
			ret_ValidAtkRge[0, 2] = MvRge[0, 2];

			ret_ValidAtkRge[1, 0] = MvRge[1, 0];
			ret_ValidAtkRge[1, 1] = MvRge[1, 1];
			ret_ValidAtkRge[1, 2] = MvRge[1, 2];

			ret_ValidAtkRge[2, 0] = MvRge[2, 0];
			ret_ValidAtkRge[2, 1] = MvRge[2, 1];
			ret_ValidAtkRge[2, 2] = MvRge[2, 2];

			for (int i = 0; i < 3; i++)
			{
				for (int k = 0; k < 3; k++)
				{
					if (SkillCharging)
					{
						ret_ValidAtkRge[i, k] = 0;
					}
					else if (DopeRge)
					{
						ret_ValidAtkRge[i, k] = 1;
					}
                    else
                    {
                        bool canAtk = false;
                        if (MvRge[i, k] == 1)
                        {
                            if (BindRge[i, k] > 0)
                            {
                                canAtk = true;
                            }
                        }
                        else if (MvRge[i, k] > 1)
                        {
                            if (LongBindRge[i, k] > 0)
                            {
                                canAtk = true;
                            }
                        }
			
                        if (canAtk == true)
                        {
                            ret_ValidAtkRge[i, k] = 0;
                        }
			
                        if (ret_ValidAtkRge[i, k] > 1)
                        {
                            ret_ValidAtkRge[i, k] = 1;
                        }
                    }
				}
			}
			return ret_ValidAtkRge;
		}
	}

    private int[,] rgeType = new int[3, 3];
    
    /// <summary>
    /// Returns the stored arrow type grid unless an unsealed ReverseArrow buff is active. In that
    /// case the buff's value selects a remap into a new grid: 2 turns it half around, so an output
    /// cell takes the input cell in the opposite row and column. Values 1 and 3 are opposite
    /// quarter turns, and the two directions are swapped for units that are not players. Any other
    /// value leaves the new grid all zeros, and that grid is returned.
    /// </summary>
    public int[,] RgeType
    {
        get
        {
			int[,] ret_rge = null;

            if(HasBuff(BuffType.ReverseArrow))
            {
                int val = StatusVal[GameUtility.GetBuffTypeIndex(BuffType.ReverseArrow)];

				ret_rge = new int[3, 3]; 
                // For example, with value 1 on a player unit, output cell [i, j] takes input cell
                // [j, 2 - i], so an arrow at [0, 2] moves to [0, 0] and one at [0, 0] moves to [2,
                // 0]. The centre cell never moves.
                switch (val)
                {
                    case 1:
                        if (UnityUtility.isPlayer(Stand))
                        {
                            ret_rge[0, 0] = rgeType[0, 2];
                            ret_rge[0, 1] = rgeType[1, 2];
                            ret_rge[0, 2] = rgeType[2, 2];

                            ret_rge[1, 0] = rgeType[0, 1];
                            ret_rge[1, 1] = rgeType[1, 1];
                            ret_rge[1, 2] = rgeType[2, 1];

                            ret_rge[2, 0] = rgeType[0, 0];
                            ret_rge[2, 1] = rgeType[1, 0];
                            ret_rge[2, 2] = rgeType[2, 0];
                        }
                        else
                        {
                            ret_rge[0, 0] = rgeType[2, 0];
                            ret_rge[0, 1] = rgeType[1, 0];
                            ret_rge[0, 2] = rgeType[0, 0];

                            ret_rge[1, 0] = rgeType[2, 1];
                            ret_rge[1, 1] = rgeType[1, 1];
                            ret_rge[1, 2] = rgeType[0, 1];

                            ret_rge[2, 0] = rgeType[2, 2];
                            ret_rge[2, 1] = rgeType[1, 2];
                            ret_rge[2, 2] = rgeType[0, 2];
                        }

                        break;
                    case 2:
                        ret_rge[0, 0] = rgeType[2, 2];
                        ret_rge[0, 1] = rgeType[2, 1];
                        ret_rge[0, 2] = rgeType[2, 0];

                        ret_rge[1, 0] = rgeType[1, 2];
                        ret_rge[1, 1] = rgeType[1, 1];
                        ret_rge[1, 2] = rgeType[1, 0];

                        ret_rge[2, 0] = rgeType[0, 2];
                        ret_rge[2, 1] = rgeType[0, 1];
                        ret_rge[2, 2] = rgeType[0, 0];
                        break;
                    case 3:
                        if (UnityUtility.isPlayer(Stand))
                        {
                            ret_rge[0, 0] = rgeType[2, 0];
                            ret_rge[0, 1] = rgeType[1, 0];
                            ret_rge[0, 2] = rgeType[0, 0];

                            ret_rge[1, 0] = rgeType[2, 1];
                            ret_rge[1, 1] = rgeType[1, 1];
                            ret_rge[1, 2] = rgeType[0, 1];

                            ret_rge[2, 0] = rgeType[2, 2];
                            ret_rge[2, 1] = rgeType[1, 2];
                            ret_rge[2, 2] = rgeType[0, 2];
                        }
                        else
                        {
                            ret_rge[0, 0] = rgeType[0, 2];
                            ret_rge[0, 1] = rgeType[1, 2];
                            ret_rge[0, 2] = rgeType[2, 2];

                            ret_rge[1, 0] = rgeType[0, 1];
                            ret_rge[1, 1] = rgeType[1, 1];
                            ret_rge[1, 2] = rgeType[2, 1];

                            ret_rge[2, 0] = rgeType[0, 0];
                            ret_rge[2, 1] = rgeType[1, 0];
                            ret_rge[2, 2] = rgeType[2, 0];
                        }

                        break;
                    default:
                        break;
                }

                if (null != ret_rge)
                {
                    return ret_rge;
                }

                if (null == rgeType)
                {
                    return new int[3, 3];
                }
            }

            return rgeType;
        }
        set
        {
            rgeType = value;
            if (null == rgeType)
            {
                rgeType = new int[3, 3];
            }
        }
    }

    /// <summary>
    /// emptyRge is returned by MvRge when mvRge is null and must stay all zeros, because callers
    /// receive the same instance.
    /// </summary>
    private int[,] mvRge = new int[3, 3];
    readonly int[,] emptyRge = new int[3, 3];

	/// <summary>
	/// A buffer shared by every MvRge call made under ReverseArrow. It is zeroed and refilled on
	/// each call, so callers must not keep the returned grid across calls.
	/// </summary>
	private int[,] ret_mvrge_buff = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 }};
	/// <summary>
	/// Same remap rules as RgeType, applied to the move length grid. Under ReverseArrow it returns
	/// the shared buffer, without the buff it returns the stored grid itself, and an unknown buff
	/// value also falls back to the stored grid.
	/// </summary>
	public int[,] MvRge
    {
        get
        {
			int[,] ret_rge = null;

            if(HasBuff(BuffType.ReverseArrow))
            {
				ret_mvrge_buff[0, 0] = ret_mvrge_buff[0, 1] = ret_mvrge_buff[0, 2] 
				= ret_mvrge_buff[1, 0] = ret_mvrge_buff[1, 1] = ret_mvrge_buff[1, 2]
				= ret_mvrge_buff[2, 0] = ret_mvrge_buff[2, 1] = ret_mvrge_buff[2, 2] = 0;

                int val = StatusVal[GameUtility.GetBuffTypeIndex(BuffType.ReverseArrow)];

                ret_rge = ret_mvrge_buff; 

                switch (val)
                {
                    case 1:
                        if (UnityUtility.isPlayer(Stand))
                        {
                            ret_rge[0, 0] = mvRge[0, 2];
                            ret_rge[0, 1] = mvRge[1, 2];
                            ret_rge[0, 2] = mvRge[2, 2];

                            ret_rge[1, 0] = mvRge[0, 1];
                            ret_rge[1, 1] = mvRge[1, 1];
                            ret_rge[1, 2] = mvRge[2, 1];

                            ret_rge[2, 0] = mvRge[0, 0];
                            ret_rge[2, 1] = mvRge[1, 0];
                            ret_rge[2, 2] = mvRge[2, 0];
                        }
                        else
                        {
                            ret_rge[0, 0] = mvRge[2, 0];
                            ret_rge[0, 1] = mvRge[1, 0];
                            ret_rge[0, 2] = mvRge[0, 0];

                            ret_rge[1, 0] = mvRge[2, 1];
                            ret_rge[1, 1] = mvRge[1, 1];
                            ret_rge[1, 2] = mvRge[0, 1];

                            ret_rge[2, 0] = mvRge[2, 2];
                            ret_rge[2, 1] = mvRge[1, 2];
                            ret_rge[2, 2] = mvRge[0, 2];
                        }

                        break;
                    case 2:
                        ret_rge[0, 0] = mvRge[2, 2];
                        ret_rge[0, 1] = mvRge[2, 1];
                        ret_rge[0, 2] = mvRge[2, 0];

                        ret_rge[1, 0] = mvRge[1, 2];
                        ret_rge[1, 1] = mvRge[1, 1];
                        ret_rge[1, 2] = mvRge[1, 0];

                        ret_rge[2, 0] = mvRge[0, 2];
                        ret_rge[2, 1] = mvRge[0, 1];
                        ret_rge[2, 2] = mvRge[0, 0];
                        break;
                    case 3:
                        if (UnityUtility.isPlayer(Stand))
                        {
                            ret_rge[0, 0] = mvRge[2, 0];
                            ret_rge[0, 1] = mvRge[1, 0];
                            ret_rge[0, 2] = mvRge[0, 0];

                            ret_rge[1, 0] = mvRge[2, 1];
                            ret_rge[1, 1] = mvRge[1, 1];
                            ret_rge[1, 2] = mvRge[0, 1];

                            ret_rge[2, 0] = mvRge[2, 2];
                            ret_rge[2, 1] = mvRge[1, 2];
                            ret_rge[2, 2] = mvRge[0, 2];
                        }
                        else
                        {
                            ret_rge[0, 0] = mvRge[0, 2];
                            ret_rge[0, 1] = mvRge[1, 2];
                            ret_rge[0, 2] = mvRge[2, 2];

                            ret_rge[1, 0] = mvRge[0, 1];
                            ret_rge[1, 1] = mvRge[1, 1];
                            ret_rge[1, 2] = mvRge[2, 1];

                            ret_rge[2, 0] = mvRge[0, 0];
                            ret_rge[2, 1] = mvRge[1, 0];
                            ret_rge[2, 2] = mvRge[2, 0];
                        }
                        break;
                    default:
						ret_rge = null;
                        break;
                }
            }

			if (null != ret_rge)
			{
				return ret_rge;
			}

			if (null == mvRge)
            {
                return emptyRge;
            }

			return mvRge;
        }
        set
        {
            mvRge = value;
            if (null == mvRge)
            {
                mvRge = new int[3, 3];
            }
        }
    }

	/// <summary>
	/// Checks the stored grid directly, before any ReverseArrow remap. True when any cell has a
	/// positive length.
	/// </summary>
	public bool HasMvRge
	{
		get 
		{
			for (int i = 0; i < mvRge.GetLength(0); i++)
			{
				for (int k = 0; k < mvRge.GetLength(1); k++)
				{
					if (mvRge[i, k] > 0)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	int[,] temp_ValidMvRge = new int[3, 3];
    /// <summary>
    /// Copies MvRge into a reused buffer. Charging zeroes every cell, and dope sets every cell to
    /// GamePlayManager.MOVE_RANGE_MAX. Otherwise a length-1 cell with a short bind, or a longer
    /// cell with a long bind, becomes 0, and unbound cells keep their length. The same buffer is
    /// returned on every call.
    /// </summary>
    public int[,] ValidMvRge
    {
        get
        {
			temp_ValidMvRge = GameUtility.Copy2ArrayWithoutAlloc(MvRge, temp_ValidMvRge);
			for (int i = 0; i < 3; i++)
			{
                for (int k = 0; k < 3; k++)
                {
                    if (SkillCharging)
                    {
                        temp_ValidMvRge[i, k] = 0;
                    }
                    else if (DopeRge)
                    {
                        temp_ValidMvRge[i, k] = GamePlayManager.MOVE_RANGE_MAX;
                    }
                    else
                    {
						if (MvRge[i, k] == 1)
						{
							if (BindRge[i, k] < 1)
							{
								continue;
							}
						}
						else if (MvRge[i, k] > 1 && LongBindRge[i, k] < 1)
						{
							continue;
						}
                        temp_ValidMvRge[i, k] = 0;
                    }
                }
			}
			return temp_ValidMvRge;
		}
    }

	int[,] temp_ValidMvRgeWithoutBind = new int[3, 3];
	/// <summary>
	/// Like ValidMvRge but ignores binds and charging: only dope changes cells, setting each one to
	/// MOVE_RANGE_MAX. The buffer is reused across calls.
	/// </summary>
	public int[,] ValidMvRgeWithoutBind
	{
		get
		{
			temp_ValidMvRgeWithoutBind = GameUtility.Copy2ArrayWithoutAlloc(MvRge, temp_ValidMvRgeWithoutBind);
			for (int i = 0; i < 3; i++)
			{
				for (int k = 0; k < 3; k++)
				{
					if (DopeRge)
					{
						temp_ValidMvRgeWithoutBind[i, k] = GamePlayManager.MOVE_RANGE_MAX;
					}
				}
			}
			return temp_ValidMvRgeWithoutBind;
		}
	}

	/// <summary>
	/// Player grids are copied as they are. Other stands are mirrored left to right, so source
	/// column 2 lands in column 0 and column 0 in column 2. For example, a source with only [0, 2]
	/// set gives mvRge with only [0, 0] set. The copy reuses mvRge when possible.
	/// </summary>
	public void SetRge(int[,] mrge)
    {
        if (UnityUtility.isPlayer(Stand))
        {
			mvRge = GameUtility.Copy2ArrayWithoutAlloc(mrge, mvRge);
		}
		else
        {
            mvRge[0, 0] = mrge[0, 2];
            mvRge[0, 1] = mrge[0, 1];
            mvRge[0, 2] = mrge[0, 0];

            mvRge[1, 0] = mrge[1, 2];
            mvRge[1, 1] = mrge[1, 1];
            mvRge[1, 2] = mrge[1, 0];

            mvRge[2, 0] = mrge[2, 2];
            mvRge[2, 1] = mrge[2, 1];
            mvRge[2, 2] = mrge[2, 0];
        }
    }

    /// <summary>
    /// Same left-right mirror as SetRge. Player grids are copied into the existing rgeType, while
    /// other stands always get a new array.
    /// </summary>
    public void SetRgeType(int[,] mrge)
    {
        if (UnityUtility.isPlayer(Stand))
        {
			rgeType = GameUtility.Copy2ArrayWithoutAlloc(mrge, rgeType);
		}
		else
        {
			rgeType = new int[3, 3] 
				{ 
					{ mrge[0, 2], mrge[0, 1], mrge[0, 0] }, 
					{ mrge[1, 2], mrge[1, 1], mrge[1, 0] }, 
					{ mrge[2, 2], mrge[2, 1], mrge[2, 0] } 
				};
        }
    }

	/// <summary>
	/// Restores the move lengths from defRge through SetRge, so non-player units get the mirror
	/// again. Large units also rebuild their arrow types from those lengths.
	/// </summary>
	public void RevertRge()
	{
		SetRge(this.defRge);
		if (UnityUtility.isLarge(Size)) SetRgeType(MvRgeLengthesToRgeTypeFor2x2(this.defRge));
	}

	private int[,] bindRge = new int[3, 3];

    public int[,] BindRge
    {
        get
        {
            return this.bindRge;
        }
        set
        {
            this.bindRge = value;
            if (null == this.bindRge)
            {
                this.bindRge = new int[3, 3];
            }
        }
    }

	int[,] temp_AddBindRge = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };
	/// <summary>
	/// Merges a new short bind into bindRge. The source is copied and, for enemies, mirrored left
	/// to right by swapping columns 0 and 2. Only positive cells overwrite, so a bind is never
	/// cleared here, and ResetBind is the only way to empty the grid.
	/// </summary>
	public void AddBindRge(int[,] rge)
	{
		temp_AddBindRge = GameUtility.Copy2ArrayWithoutAlloc(rge, temp_AddBindRge);
        if (UnityUtility.isEnemy(Stand))
        {
			int temp;
			temp = temp_AddBindRge[0, 0]; temp_AddBindRge[0, 0] = temp_AddBindRge[0, 2]; temp_AddBindRge[0, 2] = temp;
			temp = temp_AddBindRge[1, 0]; temp_AddBindRge[1, 0] = temp_AddBindRge[1, 2]; temp_AddBindRge[1, 2] = temp;
			temp = temp_AddBindRge[2, 0]; temp_AddBindRge[2, 0] = temp_AddBindRge[2, 2]; temp_AddBindRge[2, 2] = temp;
        }

        for (int i = 0; i < 3; i++)
        {
            for (int k = 0; k < 3; k++)
            {
                if (temp_AddBindRge[i, k] > 0)
                {
					bindRge[i, k] = temp_AddBindRge[i, k];
                }
            }
        }
    }

	private int[,] longBindRge = new int[3, 3];

    public int[,] LongBindRge
    {
        get
        {
            return this.longBindRge;
        }
        set
        {
            this.longBindRge = value;
            if (null == this.longBindRge)
            {
                this.longBindRge = new int[3, 3];
            }
        }
    }

	int[,] temp_AddLongBindRge = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };
	/// <summary>
	/// Same merge as AddBindRge, applied to the long bind grid.
	/// </summary>
	public void AddLongBindRge(int[,] rge)
    {
		temp_AddLongBindRge = GameUtility.Copy2ArrayWithoutAlloc(rge, temp_AddLongBindRge);
		if (UnityUtility.isEnemy(Stand))
        {
			int temp;
			temp = temp_AddLongBindRge[0, 0]; temp_AddLongBindRge[0, 0] = temp_AddLongBindRge[0, 2]; temp_AddLongBindRge[0, 2] = temp;
			temp = temp_AddLongBindRge[1, 0]; temp_AddLongBindRge[1, 0] = temp_AddLongBindRge[1, 2]; temp_AddLongBindRge[1, 2] = temp;
			temp = temp_AddLongBindRge[2, 0]; temp_AddLongBindRge[2, 0] = temp_AddLongBindRge[2, 2]; temp_AddLongBindRge[2, 2] = temp;
        }

		for (int i = 0; i < 3; i++)
        {
            for (int k = 0; k < 3; k++)
            {
                if (temp_AddLongBindRge[i, k] > 0)
                {
					longBindRge[i, k] = temp_AddLongBindRge[i, k];
                }
            }
        }
    }

	/// <summary>
	/// True when any cell of either bind grid is positive.
	/// </summary>
	public bool HasBind
	{
		get
		{
			for (int i = 0; i < 3; i++)
			{
				for (int k = 0; k < 3; k++)
				{
					if (BindRge[i, k] > 0)
					{
						return true;
					}
					if (LongBindRge[i, k] > 0)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public bool DopeRge
	{
		get
		{
			return dopeRge;
		}
		set
		{
			dopeRge = value;
		}
	}

	public GameUtility.UnitStand Stand
	{
		get { return this.stand; }
	}

	public int Hp
	{
		get { return this.hp; }
		set { this.hp = value; }
	}

	/// <summary>
	/// Starts at -1 and is persisted through the long dictionary.
	/// </summary>
	private long hyperRegistAbilityHp = -1;
	public long HyperRegistAbilityHp
	{
		get { return hyperRegistAbilityHp; }
		set { hyperRegistAbilityHp = value; }
	}

	public int MaxHp
	{
		get { return this.maxHp; }
	}

	public int BlockHp
	{
		get { return this.blockHp; }
		set { this.blockHp = value; }
	}

	public int BlockMaxHp
	{
		get { return this.blockMaxHp; }
		set { this.blockMaxHp = value; }
	}

	public bool ContinuedHp
	{
		get
		{
			return continuedHp;
		}
		set
		{
			continuedHp = value;
		}
	}

    public int RecoveredHp
    {
        get
        {
            return this.recoveredHp;
        }
        set
        {
            this.recoveredHp = value;
        }
    }

    public int HpRecoveryAtkUpTurnLS
    {
        get
        {
            return this.hpRecoveryAtkUpTurnLS;
        }
        set
        {
            this.hpRecoveryAtkUpTurnLS = value;
        }
    }

    public int HpRecoveryAtkUpTurnFS
    {
        get
        {
            return this.hpRecoveryAtkUpTurnFS;
        }
        set
        {
            this.hpRecoveryAtkUpTurnFS = value;
        }
    }

    /// <summary>
    /// Counts both recovery attack-up timers down by one each turn, stopping at 0.
    /// </summary>
    public void DecreaseHpRecoveryAtkUpTurn()
    {
        if (this.hpRecoveryAtkUpTurnLS > 0)
        {
            this.hpRecoveryAtkUpTurnLS--;
        }

        if (this.hpRecoveryAtkUpTurnFS > 0)
        {
            this.hpRecoveryAtkUpTurnFS--;
        }
    }

    public void ResetParamHpRecoveryAtkUp()
    {
        this.recoveredHp = 0;
        this.hpRecoveryAtkUpTurnLS = 0;
        this.hpRecoveryAtkUpTurnFS = 0;
    }

	public BuffBitFlagHelper Status
	{
		get
		{
			return this.status;
		}
		set
		{
			this.status = value;
		}
	}

	/// <summary>
	/// Each status array setter replaces null with a fresh array sized BuffType.End, so the loops
	/// over BuffType.End elsewhere never meet a null.
	/// </summary>
	public int[] StatusCnt
	{
		get
		{
			return this.statusCnt;
		}
		set
		{
			this.statusCnt = value;
			if (null == this.statusCnt)
			{
				this.statusCnt = new int[(int)BuffType.End];
			}
		}
	}

	public int[] StatusVal
	{
		get
		{
			return this.statusVal;
		}
		set
		{
			this.statusVal = value;
			if (null == this.statusVal)
			{
				this.statusVal = new int[(int)BuffType.End];
			}
		}
	}

	public int[] StatusOpt
	{
		get
		{
			return this.statusOpt;
		}
		set
		{
			this.statusOpt = value;
			if (null == this.statusOpt)
			{
				this.statusOpt = new int[(int)BuffType.End];
			}
		}
	}

	public int[] StatusOpt2
	{
        get
        {
            return this.statusOpt2;
        }
        set
        {
            this.statusOpt2 = value;
            if (null == this.statusOpt2)
            {
                this.statusOpt2 = new int[(int)BuffType.End];
            }
        }
	}

	public bool[] StatusIsSeal
	{
		get
		{
			return this.statusIsSeal;
		}
		set
		{
			this.statusIsSeal = value;
			if (null == this.statusIsSeal)
			{
				this.statusIsSeal = new bool[(int)BuffType.End];
			}
		}
	}

	public int[] StatusUnitId
	{
		get
		{
			return this.statusUnitId;
		}
		set
		{
			this.statusUnitId = value;
			if (null == this.statusUnitId)
			{
				this.statusUnitId = new int[(int)BuffType.End];
			}
		}
	}

	public int[] StatusSkillId
	{
		get
		{
			return this.statusSkillId;
		}
		set
		{
			this.statusSkillId = value;
			if (null == this.statusSkillId)
			{
				this.statusSkillId = new int[(int)BuffType.End];
			}
		}
	}

	/// <summary>
	/// A buff counts only when its bit is on and its slot is not marked as a seal. The same slot
	/// marked sealed is read by HasSeal instead.
	/// </summary>
	public bool HasBuff(BuffType type)
	{
		return (Status.IsEnable(type) && !StatusIsSeal[(int)type]);
	}

	/// <summary>
	/// Maps the buff to its seal type through GameUtility.BuffToSealType and checks that this slot
	/// is both on and marked sealed.
	/// </summary>
	public bool HasSeal(BuffType type)
	{
		BuffType sealType = GameUtility.BuffToSealType(type);
		return (Status.IsEnable(sealType) && StatusIsSeal[(int)sealType]);
	}

	/// <summary>
	/// Clears the bits and zeroes every per-buff array in place, keeping the existing array
	/// objects. Continue, Revive and ReInitBuffValues allocate new arrays instead.
	/// </summary>
	public void ClearStatus()
	{
		status.Clear();
		for (int i = 0; i < (int)BuffType.End; i++)
		{
			statusCnt[i] = 0;
			statusVal[i] = 0;
			statusOpt[i] = 0;
			statusOpt2[i] = 0;
			statusIsSeal[i] = false;
			statusUnitId[i] = 0;
			statusSkillId[i] = 0;
		}
	}

	/// <summary>
	/// True only when the base skill is a charge skill and either a ChargeSeal or an EffectSeal is
	/// active.
	/// </summary>
	public bool IsChargeSealed
	{
		get
		{
			SkillMasterModel model = MasterManager.Instance.GetSkill(Skill);
			return (SkillController.IsChargeSkill(model) && (HasSeal(BuffType.ChargeSeal) || HasSeal(BuffType.EffectSeal)));
		}
	}

	public int CurseMaxTurn
	{
		get
		{
			return this.curseMaxTurn;
		}
		set
		{
			this.curseMaxTurn = value;
		}
	}

	public int CurseMaxRate
	{
		get
		{
			return this.curseMaxRate;
		}
		set
		{
			this.curseMaxRate = value;
		}
	}

	/// <summary>
	/// True when any leader buff bit is on. HasFriendLeaderSkillBuff checks the friend set the same
	/// way.
	/// </summary>
	public bool HasLeaderSkillBuff()
	{
		return LeaderStatus.IsEnableSomething();
	}

	public BuffBitFlagHelper LeaderStatus
	{
		get
		{
			return this.leaderStatus;
		}
	}

	public BuffBitFlagHelper LeaderStatusBefore
	{
		get
		{
			return this.leaderStatusBefore;
		}
	}

	public int[,] LeaderStatusVal
	{
		get
		{
			return this.leaderStatusVal;
		}
		set
		{
			this.leaderStatusVal = value;
			if (null == this.leaderStatusVal)
			{
				this.leaderStatusVal = new int[(int)BuffType.End, LSValsNum];
			}
		}
	}

	public bool HasFriendLeaderSkillBuff()
	{
		return this.FriendLeaderStatus.IsEnableSomething();
	}

	public BuffBitFlagHelper FriendLeaderStatus
	{
		get
		{
			return this.friendLeaderStatus;
		}
		set
		{
			this.friendLeaderStatus = value;
		}
	}

	public BuffBitFlagHelper FriendLeaderStatusBefore
	{
		get
		{
			return this.friendLeaderStatusBefore;
		}
		set
		{
			this.friendLeaderStatusBefore = value;
		}
	}

	public int[,] FriendLeaderStatusVal
	{
		get
		{
			return this.friendLeaderStatusVal;
		}
		set
		{
			this.friendLeaderStatusVal = value;
			if (null == this.friendLeaderStatusVal)
			{
				this.friendLeaderStatusVal = new int[(int)BuffType.End, LSValsNum];
			}
		}
	}

	public int TurnSequence
	{
		get
		{
			return this.turnSequence;
		}
		set
		{
			this.turnSequence = value;
		}
	}

	public long TotalDmg
	{
		get
		{
			return this.totalDmg;
		}
		set
		{
			this.totalDmg = value;
		}
	}

	public int ReceiveMaxCombo
	{
		get
		{
			return this.receiveMaxCombo;
		}
		set
		{
			this.receiveMaxCombo = value;
		}
	}

	public int ReceiveTurnMaxCombo
	{
		get
		{
			return this.receiveTurnMaxCombo;
		}
		set
		{
			this.receiveTurnMaxCombo = value;
		}
	}

	public bool Dead
	{
		get
		{
			return this.dead;
		}
		set
		{
			this.dead = value;
		}
	}

	public bool Grave
	{
		get
		{
			return this.grave;
		}
		set
		{
			this.grave = value;
		}
	}

	public int SkillReady
	{
		get
		{
			return this.skillReady;
		}
		set
		{
			this.skillReady = value;
		}
	}

	public int SkillTurn
	{
		get
		{
			return this.skillTurn;
		}
	}

	public int SkillPoint
	{
		get
		{
			return this.skillPoint;
		}
		set
		{
			this.skillPoint = value;
		}
	}

	public int SkillCyc
	{
		get
		{
			return this.skillCyc;
		}
		set
		{
			this.skillCyc = value;
		}
	}

	public int NecroType
	{
		get
		{
			return this.necroType;
		}
		set
		{
			this.necroType = value;
		}
	}

	public int NecroTurn
	{
		get
		{
			return this.necroTurn;
		}
		set
		{
			this.necroTurn = value;
		}
	}

	public int DeadTurn
	{
		get
		{
			return this.deadTurn;
		}
		set
		{
			this.deadTurn = value;
		}
	}

	public int DeadCount
	{
		get
		{
			return this.deadCount;
		}
		set
		{
			this.deadCount = value;
		}
	}

	public int NecroDir
	{
		get
		{
			return this.necroDir;
		}
		set
		{
			this.necroDir = value;
		}
	}

	public int NecroRebornTimes
	{
		get
		{
			return this.necroRebornTimes;
		}
		set
		{
			this.necroRebornTimes = value;
		}
	}

	public int MultiHpNum
	{
		get
		{
			return this.multiHpNum;
		}
		set
		{
			this.multiHpNum = value;
		}
	}

	public bool canFireSkill
	{
        get
        {
            // 麻痺、睡眠、封印？、停止中はスキル発動できない
            if (HasBuff(BuffType.Paralysis) || HasBuff(BuffType.Sleep) || HasBuff(BuffType.SealSkill) || IsStun)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Stored as bit 0x1 of generic_flags, so it is saved and restored with that int.
	/// IsMultiHpReset uses 0x2 and IsMultiHpLastSkill uses 0x4.
	/// </summary>
	public bool usedAwakenSkillInThisTurn
    {
        get
        {
			return (0 != (generic_flags & 0x1));
        }
        set
        {
			if (value)
				generic_flags |= 0x1;
			else
				generic_flags &= ~(0x1);
        }
    }

	/// <summary>
	/// While the unit holds chain points, the pool for its stand is compared with that held amount.
	/// Otherwise it is compared with AwakenSkillConsumePt. Either way a null pool array gives
	/// false.
	/// </summary>
	public bool canFireAwakenSkillByChainReadyOrSoon
    {
		get
		{
			if (0 < AwakenChainSkillTempConsumePt)
				return (null != GamePlayManager.Instance.AwkPoint && !(GamePlayManager.Instance.AwkPoint[(int)Stand] < AwakenChainSkillTempConsumePt));

			return (null != GamePlayManager.Instance.AwkPoint && !(GamePlayManager.Instance.AwkPoint[(int)Stand] < AwakenSkillConsumePt));
		}
    }

    /// <summary>
    /// Requires an awakening-type unit with a first awakening skill and a nonzero cost, enough
    /// points in the pool, no awakening skill used this turn, and a unit that is not dead, in the
    /// grave, asleep or stunned.
    /// </summary>
    public bool canFireAwakenSkill
    {
		get
		{
			int awakenPt = AwakenSkillConsumePt;
			if (false == IsAwaken || false == HasAwakenSkill1() || 0 == awakenPt || false == canFireAwakenSkillByChainReadyOrSoon || usedAwakenSkillInThisTurn || Dead || Grave || HasBuff(BuffType.Sleep) || IsStun)
			{
				return false;
			}
			return true;
		}
    }

	/// <summary>
	/// Adds the unit-state checks to the transform premise: no stun, no charging and no sleep.
	/// </summary>
	public bool canTransAwaken
	{
		get
		{
			return (canTransAwakenPremise && !IsStun && !SkillCharging && !HasBuff(BuffType.Sleep));
		}
	}

	/// <summary>
	/// Needs a pool array with at least two entries, an awaken-dash unit with a positive awakenCost
	/// covered by its stand's pool, and a unit that is neither dead nor in the grave.
	/// </summary>
	public bool canTransAwakenPremise
	{
		get
		{
			if (null == GamePlayManager.Instance.AwkPoint || GamePlayManager.Instance.AwkPoint.Length < 2)
				return false;

			int point = GamePlayManager.Instance.AwkPoint[(int)Stand];
			return (isAwakenDash && 0 < awakenCost && point >= awakenCost && !Dead && !Grave);
		}
	}

	/// <summary>
	/// An awaken-dash unit with a positive cost. Unlike canTransAwakenPremise, this ignores the
	/// pool and the unit's state.
	/// </summary>
	public bool isAwakenableUnit
	{
		get
		{
			return (this.isAwakenDash && awakenCost > 0);
		}
	}

	// 覚醒スキル連鎖抽選用に前取りした消費TP
	public int AwakenChainSkillTempConsumePt
	{
		// Backed by the awakenPt field, so the points held for a chain are what Save and SaveDisk
		// store as awakenPt. The setter floors negative values at 0.
		get
		{
			return this.awakenPt;
		}
		set
		{
			this.awakenPt = value;
			if (this.awakenPt < 0)
			{
				this.awakenPt = 0;
			}
		}
	}

	// 前取りする
	public bool TakeTempConsumeTP()
	{
		// Takes the awakening skill cost from the stand's pool in advance and records it as held.
		// Any amount already held is refunded first. For example, with a pool of 60, 20 held and a
		// cost of 30: the refund gives 80, the take gives 50, and 30 is then held. A negative cost
		// takes Awaken.Config.PtMax.
		int nCost = AwakenSkillConsumePt;					// 覚醒スキル consumePt

		// 現在実行中の覚醒スキルの連鎖で取ってたポイントがあれば戻す。
		if (0 < AwakenChainSkillTempConsumePt)
		{
			GamePlayManager.Instance.AwkPoint[(int)Stand] += AwakenChainSkillTempConsumePt;
			AwakenChainSkillTempConsumePt = 0;
		}

		if (nCost < 0)
		{
			nCost = Awaken.Config.PtMax;
		}

		AwakenChainSkillTempConsumePt = nCost;
		GamePlayManager.Instance.AwkPoint[(int)Stand] -= nCost;

		// とりあえず
		if (GamePlayManager.Instance.AwkPoint[(int)Stand] < 0)
		{
			// The pool is clamped to the range 0 to PtMax after the take, and the bar is then set
			// to the clamped pool.
			GamePlayManager.Instance.AwkPoint[(int)Stand] = 0;
		}
		if (GamePlayManager.Instance.AwkPoint[(int)Stand] > Awaken.Config.PtMax)
		{
			GamePlayManager.Instance.AwkPoint[(int)Stand] = Awaken.Config.PtMax;
		}

		SyncAwakenPtDisplay();

		return true;
	}

	// バーの同期
	public void SyncAwakenPtDisplay()
	{
		// Sets the bar for the unit's side to the current pool. A stand that is neither player nor
		// enemy, or a missing bar, leaves the display as it is.
		if (UnityUtility.isPlayer(Stand) && null != GamePlayManager.Instance.playerAwakenPt)
		{
			GamePlayManager.Instance.playerAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[(int)Stand], true);
		}
		else if (UnityUtility.isEnemy(Stand) && null != GamePlayManager.Instance.enemyAwakenPt)
		{
			GamePlayManager.Instance.enemyAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[(int)Stand], true);
		}
	}

	/// <summary>
	/// Saved by SaveDisk and copied back by the resume constructor, so a resumed unit keeps the
	/// value computed when it was built.
	/// </summary>
	public ObscuredInt cs = 0;
	/// <summary>
	/// Derives cs from the current atk, maxHp and def through _m_enc_gu. SetModel calls it last,
	/// after every attack and HP adjustment.
	/// </summary>
	private void mc()
	{
		var att = (ObscuredInt)(this.atk);
		var hpp = (ObscuredInt)(this.maxHp);
		var dff = (ObscuredInt)(this.def);
		cs = _m_enc_gu(att, hpp, dff);
	}

	/// <summary>
	/// Throws UnitModelException when _m_dec_gu, given the current atk, maxHp, def and cs, returns
	/// less than 1, or when the unit has a skill and its SkillTurn is 0. SetModel raises any
	/// positive master turn to at least 1.
	/// </summary>
	public void vc()
	{
		var att = (ObscuredInt)(this.atk);
		var hpp = (ObscuredInt)(this.maxHp);
		var dff = (ObscuredInt)(this.def);
		if (_m_dec_gu(att, hpp, dff, cs) < 1 || (HasSkill() && SkillTurn == 0))
		{
			throw new UnitModelException();
		}
	}

	// 取っていたものを返却する
	public void ReturnTempConsumeTP()
	{
		// Gives the held points back to the stand's pool, clamped at PtMax, and adds the same
		// amount to the side's bar before the held amount is zeroed. For example, with a pool of
		// 50 and 30 held, the pool becomes 80 or PtMax if that is lower.
		GamePlayManager.Instance.AwkPoint[(int)Stand] += AwakenChainSkillTempConsumePt;
		if (GamePlayManager.Instance.AwkPoint[(int)Stand] > Awaken.Config.PtMax)
		{
			GamePlayManager.Instance.AwkPoint[(int)Stand] = Awaken.Config.PtMax;
		}

		if (UnityUtility.isPlayer(Stand) && null != GamePlayManager.Instance.playerAwakenPt)
		{
			GamePlayManager.Instance.playerAwakenPt.AddCount(AwakenChainSkillTempConsumePt, true);
		}
		else if (UnityUtility.isEnemy(Stand) && null != GamePlayManager.Instance.enemyAwakenPt)
		{
			GamePlayManager.Instance.enemyAwakenPt.AddCount(AwakenChainSkillTempConsumePt, true);
		}

		AwakenChainSkillTempConsumePt = 0;
	}

	// 覚醒スキルを発動するのに必要なポイント(補正のみ)
	public int AwakenSkillConsumePt
	{
		// 0 when AwakenSkill1 has no master skill. Otherwise the skill's rqPoint is passed through
		// Awaken.GetAwakenCostAndSkillModified with true, the same helper SetModel_Awaken calls
		// with false for the transform cost.
		get
		{
			SkillMasterModel skill = MasterManager.Instance.GetSkill(this.AwakenSkill1);
			return (null == skill) ? 0 : Awaken.GetAwakenCostAndSkillModified(skill.rqPoint, true);
		}
	}

	// スキル発動に「覚醒スキルが発動したか」フラグ
	public bool SkillReadyIsAwaken
	{
		get
		{
			return this.skillReadyIsAwaken;
		}
		set
		{
			this.skillReadyIsAwaken = value;
		}
	}

	public int AwakenAfterUid
	{
		get { return awakenAfterUid; }
		set { awakenAfterUid = value; }
	}

	public bool HasAwakenAfterUnit { get { return (0 < AwakenAfterUid); } }

    /// <summary>
    /// Zeroes all five counters in place.
    /// </summary>
    public void ResetHadesCounts()
    {
        for (int i = 0; i < hadesCounts.Length; ++i)
        {
            hadesCounts[i] = 0;
        }
    }

	public int[] HadesCounts
	{
		get { return hadesCounts; }
	}

    /// <summary>
    /// Sum of all five counters.
    /// </summary>
    public int HadesCountsTotal
    {
        get
        {
            int result = 0;
            for (int i = 0; i < hadesCounts.Length; ++i)
            {
                result += hadesCounts[i];
            }

            return result;
        }
    }

	public int HadesCountsFire
	{
		get { return hadesCounts[0]; }
		set { hadesCounts[0] = value; }
	}

	public int HadesCountsWater
	{
		get { return hadesCounts[1]; }
		set { hadesCounts[1] = value; }
	}

	public int HadesCountsWood
	{
		get { return hadesCounts[2]; }
		set { hadesCounts[2] = value; }
	}

	public int HadesCountsHoly
	{
		get { return hadesCounts[3]; }
		set { hadesCounts[3] = value; }
	}
	public int HadesCountsDark
	{
		get { return hadesCounts[4]; }
		set { hadesCounts[4] = value; }
	}

	/// <summary>
	/// For hades necro types only, moves the manager's five running counters into this unit and
	/// then resets the manager's counters, so each counted value belongs to just one unit.
	/// </summary>
	public void SetupHadesCount()
    {
        if (UnityUtility.isHades(this.NecroType))
        {
            HadesCountsFire = GamePlayManager.Instance.HadesCountsFire;
            HadesCountsWater = GamePlayManager.Instance.HadesCountsWater;
            HadesCountsWood = GamePlayManager.Instance.HadesCountsWood;
            HadesCountsHoly = GamePlayManager.Instance.HadesCountsHoly;
            HadesCountsDark = GamePlayManager.Instance.HadesCountsDark;

            GamePlayManager.Instance.ResetHadesCount();
        }
    }

    public int HadesAtkUpRate
    {
        get
        {
            return hadesAtkUpRate;
        }
        set
        {
            this.hadesAtkUpRate = value;
        }
    }

    public int HadesHpUpRate
    {
        get
        {
            return hadesHpUpRate;
        }
        set
        {
            this.hadesHpUpRate = value;
        }
    }

    public int SeId
    {
        get
        {
            return seId;
        }
        set
        {
            seId = value;
        }
    }

	public bool Leader
	{
		get
		{
			return this.leader;
		}
		set
		{
			this.leader = value;
		}
	}

	public bool Friend
	{
		get
		{
			return this.friend;
		}
		set
		{
			this.friend = value;
		}
	}

	public bool IsFirstTurn
	{
		get
		{
			return isFirstTurn;
		}
		set
		{
			isFirstTurn = value;
		}
	}

	public int Eff
	{
		get
		{
			return MasterModel.eff;
		}
	}

	public bool IsLeaderSkillOn
	{
		get
		{
			return this.isLeaderSkillOn;
		}
		set
		{
			this.isLeaderSkillOn = value;
		}
	}

	public bool IsFriendLeaderSkillOn
	{
		get
		{
			return this.isFriendLeaderSkillOn;
		}
		set
		{
			this.isFriendLeaderSkillOn = value;
		}
	}

	public bool IsSoulOn
	{
		get
		{
			return this.isSoulOn;
		}
		set
		{
			this.isSoulOn = value;
		}
	}

	public bool IsCriticalOn
	{
		get
		{
			return this.isCriticalOn;
		}
		set
		{
			this.isCriticalOn = value;
		}
	}

	public int Index
	{
		get
		{
			return this.index;
		}
	}

	public int StartingPosition
	{
		get
		{
			return this.startingPosition;
		}
	}

	public int Pos
	{
		get
		{
			return this.pos;
		}
	}

	public int Mov
	{
		get
		{
			return this.mov;
		}
	}

	public int Award
	{
		get
		{
			return this.award;
		}
	}

	public AwardType AType
	{
		get
		{
			return aType;
		}
		set
		{
			this.aType = value;
		}
	}

	public int ANum
	{
		get
		{
			return aNum;
		}
		set
		{
			this.aNum = value;
		}
	}

	/// <summary>
	/// Removes the drop by setting the award type to None and the count to 0. HasAward then reports
	/// false, since it checks for a positive type.
	/// </summary>
	public void DropItemDelete()
	{
		this.AType = AwardType.None;
		this.ANum = 0;
	}

	public bool HasAward()
	{
		return (this.aType > 0);
	}

	public List<BadgeModel> ABadges
	{
		get
		{
			return aBadges;
		}
	}

	/// <summary>
	/// 0 for a null or empty caster badge list.
	/// </summary>
	public int ABadgeCount
	{
		get
		{
			return (HasABadge) ? ABadges.Count : 0;
		}
	}

	public bool HasABadge
	{
		get
		{
			return (null != aBadges && 0 < aBadges.Count);
		}
	}

	public int Rarity
	{
		get { return this.rarity; }
	}

	public GameUtility.RarityRank RarityRank
	{
		get { return rarityRank; }
	}

	public bool IsDestroy
	{
		get { return isDestroy; }
		set { isDestroy = value; }
	}

	public bool IsCrazy
	{
		get { return isCrazy; }
		set { isCrazy = value; }
	}

	public int FormIndex
	{
		get { return formIndex; }
		set { formIndex = value; }
	}

	public int FormIndexLast
	{
		get { return formIndexLast; }
		set { formIndexLast = value; }
	}
	public int ActionIndexByFormLast
	{
		get { return actionIndexByFormLast; }
		set { actionIndexByFormLast = value; }
	}

	public int FormIndexPool
	{
		get { return formIndexPool; }
		set { formIndexPool = value; }
	}

	public int ActionIndexByForm
	{
		get { return actionIndexByForm; }
		set { actionIndexByForm = value; }
	}

	public int ActionIndexByFormPool
	{
		get { return actionIndexByFormPool; }
		set { actionIndexByFormPool = value; }
	}

	/// <summary>
	/// A null value becomes a fresh all-false array sized oneTimeNum instead of being stored.
	/// </summary>
	public bool[] OptOneTimes
	{
		get
		{
			return optOneTimes;
		}
		set
		{
			if (null == value)
			{
				optOneTimes = new bool[LUnitOptMasterModel.oneTimeNum]; 
				return;
			}
			else optOneTimes = value;
		}
	}

	/// <summary>
	/// True when the unit is not stunned, not in the grave and not paralysed, asleep or
	/// skill-sealed. Unlike canFireSkill, it also checks the grave.
	/// </summary>
	public bool ChkFlgOnOK
	{
		get
		{
			return (false == IsStun && false == Grave && false == HasBuff(BuffType.Paralysis) && false == HasBuff(BuffType.Sleep) && false == HasBuff(BuffType.SealSkill));
		}
	}

	/// <summary>
	/// Marks the skill kind as used for the area. It is marked as used this turn only when
	/// ChkFlgOnOK passes. Units without the arrays ignore the call.
	/// </summary>
	public void SetPlayerUsedSkill(SkillKind kind)
	{
		if (null != playerUsedSkills) playerUsedSkills[(int)kind] = true;
		if (ChkFlgOnOK && null != playerTurnUsedSkills) playerTurnUsedSkills[(int)kind] = true;
	}

	public bool IsPlayerUsedSkill(SkillKind kind)
	{
		if (null == playerUsedSkills) return false;
		return playerUsedSkills[(int)kind];
	}

	public void ResetPlayerUsedSkill()
	{
		if (null == playerUsedSkills) return;
		for (int i = 0; i < playerUsedSkills.Length; ++i)
		{
			playerUsedSkills[i] = false;
		}
	}

	public bool IsPlayerTurnUsedSkill(SkillKind kind)
	{
		if (null == playerTurnUsedSkills) return false;
		return playerTurnUsedSkills[(int)kind];
	}

	public void ResetPlayerTurnUsedSkill()
	{
		if (null == playerTurnUsedSkills) return;
		for (int i = 0; i < playerTurnUsedSkills.Length; ++i)
		{
			playerTurnUsedSkills[i] = false;
		}
	}

	public FieldItemUnitController FieldItem
	{
		get { return fieldItem; }
		set { fieldItem = value; }
	}

	public bool FriendBuff
	{
		get
		{
			return friendBuff;
		}
		set
		{
			friendBuff = value;
		}
	}

	public GameUtility.CategoryId Category
	{
		get { return (GameUtility.CategoryId)category; }
	}

	public int SkillUseCount
	{
		get
		{
			return skillUseCount;
		}
		set
		{
			this.skillUseCount = value;
		}
	}

	public int AwakenSkillUseCount
	{
		get
		{
			return askillUseCount;
		}
		set
		{
			this.askillUseCount = value;
		}
	}

	/// <summary>
	/// Reads are clamped to plus or minus Ability.Config.AtkDrain.CountMax while the raw count is
	/// kept and saved. With a CountMax of 5, a stored 7 reads as 5 and a stored -9 reads as -5.
	/// </summary>
	public int AtkDrainCount
	{
		get
		{
			var ret = atkDrainCount;
			if (ret > Ability.Config.AtkDrain.CountMax) return Ability.Config.AtkDrain.CountMax;
			if (ret < -Ability.Config.AtkDrain.CountMax) return -Ability.Config.AtkDrain.CountMax;
			return ret;
		}
		set
		{
			atkDrainCount = value;
		}
	}

	/// <summary>
	/// These read the snapshot in resume, so they report saved values only after a resume or a
	/// Save.
	/// </summary>
	public int resumeCol { get { return this.resume.col; } }
	public int resumeRow { get { return this.resume.row; } }
	public int resumeFieldItemId { get { return this.resume.fieldItemId; } }
	public int resumeFieldItemRestTerm { get { return this.resume.fieldItemRestTerm; } }
	public bool resumeFieldItemSubTarget { get { return this.resume.fieldItemSubTarget; } }
	public int[] resumeAwakenFieldItemId { get { return this.resume.awkFieldItemId; } }
	public int[] resumeAwakenFieldItemRestTerm { get { return this.resume.awkFieldItemRestTerm; } }
	public int[] resumeAwakenFieldItemVal { get { return this.resume.awkFieldItemVal; } }

	public int AbilityBarrier
	{
		get { return abilityBarrier; }
		set { abilityBarrier = value; }
	}

	/// <summary>
	/// Player units are fully restored: HP, life, buffs, curse, binds, dope, barrier, skill use
	/// counts, stun (raising the recovery count), revive counters and recovery attack-up. Other
	/// units only refill their skill points and reset their dead-turn count. Both then clear the
	/// used-skill flags, the charge and SkillReady, and mark ContinuedHp.
	/// </summary>
	public void Continue()
	{
		if (UnityUtility.isPlayer(Stand))
		{
			Hp = MaxHp;
			Dead = false;
			Grave = false;

			Status.Clear();
			this.statusCnt = new int[(int)BuffType.End];
			this.statusVal = new int[(int)BuffType.End];
			this.statusOpt = new int[(int)BuffType.End];
			this.statusOpt2 = new int[(int)BuffType.End];
			this.statusIsSeal = new bool[(int)BuffType.End];
			this.statusUnitId = new int[(int)BuffType.End];
			this.statusSkillId = new int[(int)BuffType.End];

			this.curseMaxTurn = 0;
			this.curseMaxRate = 0;

			this.bindRge = new int[3, 3];
			this.longBindRge = new int[3, 3];
			this.dopeRge = false;
			this.abilityBarrier = -1;

            this.skillUseCount = 0;
            this.askillUseCount = 0;

			FullRecoverStun(false);
			FullRecoverRevivalRemain();
			ResetParamHpRecoveryAtkUp();
		}
		else
		{
			// SkillPoint is set back to SkillTurn, the same starting value ResetSkill gives.
			SkillPoint = SkillTurn;
			ResetEnemyDeadTurnCount();
		}

        ResetPlayerUsedSkill();
        ResetPlayerTurnUsedSkill();

		ResetCharge();

		this.SkillReady = 0;
		ContinuedHp = true;
	}

	/// <summary>
	/// Clears binds and every buff slot and curse, and leaves HP, stun and skill state unchanged.
	/// </summary>
	public void ReInitBuffValues()
	{
		ResetBind();
		Status.Clear();
		this.statusCnt = new int[(int)BuffType.End];
		this.statusVal = new int[(int)BuffType.End];
		this.statusOpt = new int[(int)BuffType.End];
		this.statusOpt2 = new int[(int)BuffType.End];
		this.statusIsSeal = new bool[(int)BuffType.End];
		this.statusUnitId = new int[(int)BuffType.End];
		this.statusSkillId = new int[(int)BuffType.End];

		this.curseMaxTurn = 0;
		this.curseMaxRate = 0;
	}

	/// <summary>
	/// Counts turns only while the unit is dead but not yet in the grave.
	/// </summary>
	public void AddDeadTurn()
	{
		if (Dead && !Grave)
		{
			this.deadTurn++;
		}
	}

	public void ResetEnemyDeadTurnCount()
	{
		this.deadTurn = 0;
	}

	/// <summary>
	/// Brings the unit back with fresh buffs, binds, stun and skill readiness. needRebuild restores
	/// full MaxHp and, for a non-player unit outside the grave, removes its drop rewards. Otherwise
	/// the HP comes from the two optional values.
	/// </summary>
	public void Revive(bool needRebuild = true, long maxhp = 0, long recoverHp = 0)
	{
		if (maxhp < 1)
		{
			maxhp = MaxHp;
		}
		if (needRebuild)
		{
			Hp = MaxHp;
			if (UnityUtility.isNotPlayer(Stand) && false == Grave)
			{
				ClearAwardsOnDead();
			}
		}
		else
		{
			// maxhp below 1 already became MaxHp. For example, with MaxHp 1000 and maxhp 0:
			// recoverHp 400 gives 400, recoverHp 1500 is capped to 1000, and recoverHp 0 gives
			// 1000.
			Hp = (int)((0 < recoverHp) ? ((maxhp < recoverHp) ? maxhp : recoverHp) : maxhp);
		}
		Dead = false;
		Grave = false;

		Status.Clear();
		this.statusCnt = new int[(int)BuffType.End];
		this.statusVal = new int[(int)BuffType.End];
		this.statusOpt = new int[(int)BuffType.End];
		this.statusOpt2 = new int[(int)BuffType.End];
		this.statusIsSeal = new bool[(int)BuffType.End];
		this.statusUnitId = new int[(int)BuffType.End];
		this.statusSkillId = new int[(int)BuffType.End];

		this.curseMaxTurn = 0;
		this.curseMaxRate = 0;

		ResetBind();
		dopeRge = false;
		FullRecoverStun(false);

		// Enemy units refill their skill points. Player units keep their current SkillPoint.
		if (UnityUtility.isEnemy(Stand))
		{
			this.SkillPoint = this.SkillTurn;
		}
		this.SkillReady = 0;
		this.skillReadyIsAwaken = false;

		ResetEnemyDeadTurnCount();
	}

	/// <summary>
	/// Zeroes the experience and coin bonuses and removes any drop.
	/// </summary>
	public void ClearAwardsOnDead()
	{
		ExpUp = 0;
		CoinUp = 0;
		DropItemDelete();
	}

	/// <summary>
	/// Resets the per-area counters, totals and form indices to their defaults, including the -1
	/// form and action indices, and clears the used-skill flags.
	/// </summary>
	public void AreaReset()
	{
		this.receiveMaxCombo = 0;
		this.receiveTurnMaxCombo = 0;
		this.TotalDmg = 0;
		this.isCrazy = false;
		this.isDestroy = false;
		this.formIndex = -1;
		this.actionIndexByForm = -1;
		this.formIndexPool = -1;
		this.actionIndexByFormPool = -1;
		this.formIndexLast = -1;
		this.actionIndexByFormLast = -1;
		ResetPlayerUsedSkill();
		ResetPlayerTurnUsedSkill();
	}

	/// <summary>
	/// SkillPoint is set to SkillTurn, and the charge is cleared.
	/// </summary>
	public void ResetSkill()
	{
		this.SkillPoint = this.SkillTurn;
		ResetCharge();
	}

	public void ResetBind()
	{
		for (int i = 0; i < 3; i++)
		{
			for (int k = 0; k < 3; k++)
			{
				this.bindRge[i, k] = 0;
				this.longBindRge[i, k] = 0;
			}
		}
	}

	/// <summary>
	/// Goes through the size-aware ChargeSkill setters, so both stored charge skills are zeroed
	/// whatever the unit's size.
	/// </summary>
	public void ResetCharge()
	{
		this.ChargeSkill = 0;
		this.ChargeSkill2 = 0;
		this.ChargeLv = 0;
		this.ChargeTurn = 0;
	}

	/// <summary>
	/// Looked up by id on first use and then kept for the object's lifetime, so a later change of
	/// id does not refresh it.
	/// </summary>
	private UnitMasterModel MasterModel
	{
		get
		{
			if (masterModel == null)
			{
				masterModel = MasterManager.Instance.GetUnit(id);
			}
			return masterModel;
		}
	}

	/// <summary>
	/// Fills the unit from a UnitModel. Order matters: stand is set first because later branches
	/// test it; the attack from SetModel_Atk is final before HP; SetModel_Awaken fills rgeType
	/// before SetModel_Arrows mirrors it; ResetSkill runs after the skill turn is known; and mc
	/// runs last, over the final atk, maxHp and def.
	/// </summary>
	private void SetModel(UnitModel model, int zanHp = 0, int zanStun = 0, int forceAtk = 0)
	{
		this.stand = model.Stand;

		this.uid = model.Uid;
		this.id = model.Id;
		this.lv = model.Lv;
		this.def = model.Def;

		this.coinUp = model.CoinUp;
		this.expUp = model.ExpUp;

		this.skill = model.Skill;
		this.skill2 = model.Skill2;
		this.lSkill = model.LSkill;

		this.stunMax = model.StunMax;
		this.stunAtk = model.StunAtk;
		this.eStunUpRate = model.EStunUpRate;
		this.stun = zanStun;
		// Only large enemies get the used-skill arrays. The accessors treat a null array as no
		// skills used.
		if (UnityUtility.isEnemy(stand) && UnityUtility.isLarge(Size))
		{
			playerUsedSkills = new bool[(int)SkillKind.Num];
			playerTurnUsedSkills = new bool[(int)SkillKind.Num];
		}

		this.attr = model.Attr;
		this.sub1AttrVal = model.Sub1AttrValue;
		this.sub2AttrVal = model.Sub2AttrValue;

		//バッジコピー
		this.badges = new List<BadgeModel>();
		if (null != model.EquipBadgeModels)
		{
			for (int i = 0; i < model.EquipBadgeModels.Length; i++)
			{
				BadgeModel bm = model.EquipBadgeModels[i];
				if (bm == null) continue;
				badges.Add(bm.Copy());
			}
		}

		// Turns a positive master skill turn into a battle turn. Battle, GVM and player-parameter
		// units halve it. Other enemies, when the manager lets enemies use skills, take skillCyc
		// if it is positive, or else divide by a random value between 2 and 5. A positive master
		// turn never drops below 1. For example, 9 halved gives 4, and 1 halved gives 0, which
		// becomes 1.
		int turn = model.SkillTurn;
		if (turn > 0)
		{
			if (GamePlayManager.IsBattle || GamePlayManager.IsGVM || model.usePlayerParam)
			{
				turn /= 2;
			}
			else
			{
				if (GamePlayManager.Instance.IsEnemyUseSkill && UnityUtility.isEnemy(stand))
				{
					if (skillCyc <= 0)
					{
						// Divisor drawn from the AI random key. For example, a master turn of 9
						// with a divisor of 3 gives 3.
						int div = Mathfx.Range(Mathfx.Rkey.AI, 2, 5);
						turn /= div;
					}
					else
					{
						turn = skillCyc;
					}
				}
			}
			if (turn < 1)
			{
				turn = 1;
			}
		}
		this.skillTurn = turn;

		this.rarity = model.Rarity;
		this.rarityRank = model.RarityRank;

		SetModel_Atk(model, forceAtk);

		// light soul[soul to hp]
		int soulHp = 0;
		if (model.HasEquipBadge)
		{
			foreach (BadgeModel bm in model.EquipBadgeModels)
			{
				if (bm == null) continue;
				soulHp += UnitSoulHelper.GetValueById(bm.id, bm.lv, UnitSoulHelper.SoulType.HpUp);
			}
		}

		// HP and max HP start as the model HP plus the HP from equipped soul badges. For a player,
		// the guild HP buff is then added to both. For example, 5000 + 300 + 200 gives 5500, and a
		// zanHp of 2000 then lowers only the current HP to 2000.
		this.hp = this.maxHp = model.Hp + soulHp;

		//補正ある時にプラス
		if (UnityUtility.isPlayer(stand))
		{
			// Challenge mode ignores the guild buff for HP, and likewise for attack and critical.
			int buff = GamePlayManager.Instance.IsChallenge ? 0 : GuildManager.Instance.GetBuff(GameUtility.NurtureType.HP);
			this.hp += buff;
			this.maxHp += buff;
		}

		//userのHPが子から引き継ぎの場合は、hpに入れたい。
		if (zanHp > 0)
		{
			this.hp = zanHp;
			if (this.hp > this.maxHp)
			{
				this.hp = this.maxHp;
			}
		}

		// critical
		if (UnityUtility.isPlayer(stand))
		{
			// A player's critical comes only from the guild critical buff, or 0 in challenge mode.
			// Other stands keep the default value.
			this.critical = (GamePlayManager.Instance.IsChallenge) ? 0 : GuildManager.Instance.GetBuff(GameUtility.NurtureType.Crit);
		}

		// SetModel_Awaken copies the master arrow types into rgeType, which SetModel_Arrows then
		// mirrors for non-player stands, so these two calls must stay in this order.
		SetModel_Awaken(model);

		SetModel_Arrows(model);

		ResetSkill();

		//チャレンジ強制封印
		if (GamePlayManager.Instance.IsChallenge && GamePlayManager.Instance.FloorModel.c_data.sbFlg > 0)
		{
			// In a challenge floor with the seal flag set, player units start with SkillPoint 0
			// instead of SkillTurn.
			if (UnityUtility.isPlayer(stand))
			{
				this.SkillPoint = 0;
			}
		}

		category = model.Category;

        // mc reads the final atk, maxHp and def, so it has to run after every adjustment above.
        mc();
	}

	/// <summary>
	/// A forceAtk of 0 means the model attack is used. Players then add the guild attack buff
	/// divided by 100 and truncated, and everyone adds the soul badge attack. Players finally
	/// multiply by ApBuff and then ComboBuff, truncating after each step. For example, 1000 plus a
	/// guild buff of 250 gives 1002, and an ApBuff of 1.5 then gives 1503.
	/// </summary>
	public void SetModel_Atk(UnitModel model, int forceAtk = 0)
	{
		if (forceAtk == 0)
		{
			this.atk = model.Atk;
		}
		else
		{
			this.atk = forceAtk;
		}
		if (UnityUtility.isPlayer(stand))
		{
			int guild_buff = GamePlayManager.Instance.IsChallenge ? 0 : (int)(GuildManager.Instance.GetBuff(GameUtility.NurtureType.Atk) / 100.0f);
			atk += guild_buff;
		}

		// light soul[soul to attack]
		if (model.HasEquipBadge)
		{
			int soulAtk = 0;
			foreach (BadgeModel bm in model.EquipBadgeModels)
			{
				if (bm == null) continue;
				soulAtk += UnitSoulHelper.GetValueById(bm.id, bm.lv, UnitSoulHelper.SoulType.AttackUp);
			}
			this.atk += soulAtk;
		}

		if (UnityUtility.isPlayer(stand))
		{
			this.atk = (int)(this.atk * GamePlayManager.Instance.ApBuff);
			this.atk = (int)(this.atk * GamePlayManager.Instance.ComboBuff);
		}
	}

	/// <summary>
	/// Copies the master arrow types and the awakening data. In battle, GVM or coop fortress, a
	/// positive awakening cost is passed through Awaken.GetAwakenCostAndSkillModified and kept at 1
	/// or more. The bonus probability is always reset to 0.
	/// </summary>
	public void SetModel_Awaken(UnitModel model)
	{
		//覚醒
        this.rgeType = GameUtility.Copy2Array(model.MvRge);

		this.awakenId = model.awakenId;
		this.awakenCost = model.AwakenCost;
		this.awakenSkill1 = model.AwakenSkill1;
		this.awakenSkill2 = model.AwakenSkill2;

		this.awakenPtBonusProb = 0;
		if (GamePlayManager.IsBattle ||
			GamePlayManager.IsGVM ||
			GamePlayManager.Instance.IsCoopFortress)
		{
			if (awakenCost > 0)
			{
				awakenCost = Awaken.GetAwakenCostAndSkillModified(awakenCost, false);
				if (awakenCost < 1)
				{
					awakenCost = 1;
				}
			}
		}
	}

	/// <summary>
	/// Converts the master arrow types to move lengths and stores them as defRge, the default that
	/// RevertRge restores. It then sets mvRge and rgeType with the player or mirrored layout. Only
	/// a full setup clears binds and dope; passing isAwakenSet keeps them.
	/// </summary>
	public void SetModel_Arrows(UnitModel model, bool isAwakenSet = false)
	{
		int[,] temp = ConvertMvRge(model.MvRge);

		defRge = temp;
		SetRge(defRge);
		SetRgeType(rgeType);

		if (!isAwakenSet)
		{
			ResetBind();
			dopeRge = false;
		}
	}

	/// <summary>
	/// One and OneAwaken mean a length of 1, Line and LineAwaken mean
	/// GamePlayManager.MOVE_RANGE_MAX, and any other type means 0.
	/// </summary>
	public static int ConvertMvRgeLength(int arrowSrc)
	{
		if (arrowSrc == ArrowType.One || arrowSrc == ArrowType.OneAwaken)
		{
			return 1;
		}
		if (arrowSrc == ArrowType.Line || arrowSrc == ArrowType.LineAwaken)
		{
			return GamePlayManager.MOVE_RANGE_MAX;
		}
		return 0;
	}

	/// <summary>
	/// Maps each cell with ConvertMvRgeLength into a new grid. The centre cell is always 0,
	/// whatever the source holds there.
	/// </summary>
	int[,] ConvertMvRge(int[,] mvRge)
	{
		int[,] temp = new int[3, 3];
		temp[0, 0] = ConvertMvRgeLength(mvRge[0, 0]);
		temp[0, 1] = ConvertMvRgeLength(mvRge[0, 1]);
		temp[0, 2] = ConvertMvRgeLength(mvRge[0, 2]);
		temp[1, 0] = ConvertMvRgeLength(mvRge[1, 0]);
		temp[1, 1] = 0;
		temp[1, 2] = ConvertMvRgeLength(mvRge[1, 2]);
		temp[2, 0] = ConvertMvRgeLength(mvRge[2, 0]);
		temp[2, 1] = ConvertMvRgeLength(mvRge[2, 1]);
		temp[2, 2] = ConvertMvRgeLength(mvRge[2, 2]);
		return temp;
	}

    /// <summary>
    /// A buffer shared by MvRgeLengthesToRgeTypeFor2x2, which returns it. Callers get the same
    /// instance on every call.
    /// </summary>
    int[,] rtype = new int[3,3];
    /// <summary>
    /// Turns move lengths back into arrow types cell by cell, with the centre fixed at 0. RevertRge
    /// hands the result to SetRgeType, which copies it before this buffer is reused.
    /// </summary>
    public int[,] MvRgeLengthesToRgeTypeFor2x2(int[,] mvRgeLengthes)
	{
		rtype[0, 0] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[0, 0]);
        rtype[0, 1] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[0, 1]);
        rtype[0, 2] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[0, 2]);
        rtype[1, 0] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[1, 0]);
        rtype[1, 1] = 0;
        rtype[1, 2] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[1, 2]);
        rtype[2, 0] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[2, 0]);
        rtype[2, 1] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[2, 1]);
        rtype[2, 2] = ConvertMvRgeLengthToRgeType(mvRgeLengthes[2, 2]);
        return rtype;
    }

	/// <summary>
	/// A length of 0 maps to None and 1 maps to One. Any other length, including MOVE_RANGE_MAX and
	/// negative values, maps to Line.
	/// </summary>
	private int ConvertMvRgeLengthToRgeType(int mvRgeLength)
	{
		switch (mvRgeLength)
		{
		case 0:
			return ArrowType.None;
		case 1:
			return ArrowType.One;
		default :
			return ArrowType.Line;
		}
	}

	/// <summary>
	/// Snapshots the live state and the board cell into resume. SaveDisk writes that snapshot, so
	/// this has to run first for the stored values to be current.
	/// </summary>
	public void Save(int col, int row)
	{
		this.resume.Save(this, col, row);
	}

	/// <summary>
	/// Writes the current snapshot in resume. The status bit sets are read from this live unit.
	/// </summary>
	public void SaveDisk()
    {
        this.resume.SaveDisk(this);
    }

	/// <summary>
	/// Loads the snapshot for uid, copies it into a new unit through the resume constructor, and
	/// then applies FixBuff, so older generic damage and defence buffs come back as their melee or
	/// skill variants.
	/// </summary>
	public static GameUnitModel LoadDisk(int uid)
	{
		var resume = GameResumeUnitModel.LoadDisk(uid);

		var model = new GameUnitModel(resume);

		FixBuff(model);

		return model;
	}

	public struct BeforeAfter
	{
		public int bringSkillTurn;
		public int beforeSkillId;
		public int afterSkillId;
	}

	/// <summary>
	/// Runs the damage and defence migration on the unit's own buffs and on both leader tables,
	/// covering DmgDown, DmgUp, DefInc and DefDec in each.
	/// </summary>
	private static void FixBuff(GameUnitModel model)
	{
		FixDmgAndDefStatus(model, BuffType.DmgDown);
		FixDmgAndDefStatus(model, BuffType.DmgUp);
		FixDmgAndDefStatus(model, BuffType.DefInc);
		FixDmgAndDefStatus(model, BuffType.DefDec);
		FixDmgAndDefLeaderStatus(model.leaderStatus, model.leaderStatusVal, BuffType.DmgDown);
		FixDmgAndDefLeaderStatus(model.leaderStatus, model.leaderStatusVal, BuffType.DmgUp);
		FixDmgAndDefLeaderStatus(model.leaderStatus, model.leaderStatusVal, BuffType.DefInc);
		FixDmgAndDefLeaderStatus(model.leaderStatus, model.leaderStatusVal, BuffType.DefDec);
		FixDmgAndDefLeaderStatus(model.friendLeaderStatus, model.friendLeaderStatusVal, BuffType.DmgDown);
		FixDmgAndDefLeaderStatus(model.friendLeaderStatus, model.friendLeaderStatusVal, BuffType.DmgUp);
		FixDmgAndDefLeaderStatus(model.friendLeaderStatus, model.friendLeaderStatusVal, BuffType.DefInc);
		FixDmgAndDefLeaderStatus(model.friendLeaderStatus, model.friendLeaderStatusVal, BuffType.DefDec);
	}

	/// <summary>
	/// Looks up the source skill by its statusSkillId, first as a normal skill and then as a large
	/// skill, and reads prm5 as the attack major type. For example, a DmgDown from a melee skill
	/// moves its value, unit, skill, count and both options into the DmgDownMelee slot, zeroes the
	/// old slot and switches the bits over.
	/// </summary>
	private static void FixDmgAndDefStatus(GameUnitModel model, BuffType oldBuffType)
	{
		if (!model.status.IsEnable(oldBuffType)) return;

		int oldBuffTypeIndex = (int)oldBuffType;
		SkillMasterModel skillModel = MasterManager.Instance.GetSkill(model.statusSkillId[oldBuffTypeIndex]);
		if (null == skillModel)
		{
			skillModel = MasterManager.Instance.GetLargeSkill(model.statusSkillId[oldBuffTypeIndex]);
			if (null == skillModel) return;
		}

		GameUtility.AttackMajorType attackMajorType = (GameUtility.AttackMajorType)skillModel.prm5;
		BuffType fixedBuffType = GetFixedDmgAndDefBuffType(oldBuffType, attackMajorType);

		if (fixedBuffType == BuffType.None) return;
		// Does nothing if the target variant is already active, so an existing melee or skill buff
		// is never overwritten and the generic buff stays where it is.
		if (model.status.IsEnable(fixedBuffType)) return;

		int fixedBuffTypeIndex = (int)fixedBuffType;
		model.statusVal[fixedBuffTypeIndex] = model.statusVal[oldBuffTypeIndex];
		model.statusVal[oldBuffTypeIndex] = 0;
		model.statusUnitId[fixedBuffTypeIndex] = model.statusUnitId[oldBuffTypeIndex];
		model.statusUnitId[oldBuffTypeIndex] = 0;
		model.statusSkillId[fixedBuffTypeIndex] = model.statusSkillId[oldBuffTypeIndex];
		model.statusSkillId[oldBuffTypeIndex] = 0;
		model.StatusCnt[fixedBuffTypeIndex] = model.statusCnt[oldBuffTypeIndex];
		model.statusCnt[oldBuffTypeIndex] = 0;
		model.StatusOpt[fixedBuffTypeIndex] = model.statusOpt[oldBuffTypeIndex];
		model.statusOpt[oldBuffTypeIndex] = 0;
		model.StatusOpt2[fixedBuffTypeIndex] = model.statusOpt2[oldBuffTypeIndex];
		model.statusOpt2[oldBuffTypeIndex] = 0;
		model.status.On(fixedBuffTypeIndex);
		model.status.Off(oldBuffTypeIndex);
	}

	/// <summary>
	/// Same migration for a leader table, except the attack major type is read from column 2 of the
	/// buff's row, and all LSValsNum columns move to the new row.
	/// </summary>
	private static void FixDmgAndDefLeaderStatus(BuffBitFlagHelper status, int[,] statusVal, BuffType oldBuffType)
	{
		if (!status.IsEnable(oldBuffType)) return;

		int oldBuffTypeIndex = (int)oldBuffType;
		GameUtility.AttackMajorType attackMajorType = (GameUtility.AttackMajorType)statusVal[oldBuffTypeIndex, 2];
		BuffType fixedBuffType = GetFixedDmgAndDefBuffType(oldBuffType, attackMajorType);

		if (fixedBuffType == BuffType.None) return;
		if (status.IsEnable(fixedBuffType)) return;

		int fixedBuffTypeIndex = (int)fixedBuffType;
		for (int j = 0; j < LSValsNum; j++)
		{
			statusVal[fixedBuffTypeIndex, j] = statusVal[oldBuffTypeIndex, j];
			statusVal[oldBuffTypeIndex, j] = 0;
		}
		status.On(fixedBuffTypeIndex);
		status.Off(oldBuffTypeIndex);
	}

	/// <summary>
	/// Melee and Skill map each of the four generic buffs to its matching variant. Any other attack
	/// type, or any other buff, returns None, which leaves the buff unchanged.
	/// </summary>
	private static BuffType GetFixedDmgAndDefBuffType(BuffType oldBuffType, GameUtility.AttackMajorType attacckMajorType)
	{
		if (oldBuffType == BuffType.DmgDown)
		{
			if (attacckMajorType == GameUtility.AttackMajorType.Melee) return BuffType.DmgDownMelee;
			if (attacckMajorType == GameUtility.AttackMajorType.Skill) return BuffType.DmgDownSkill;
		}
		else if (oldBuffType == BuffType.DmgUp)
		{
			if (attacckMajorType == GameUtility.AttackMajorType.Melee) return BuffType.DmgUpMelee;
			if (attacckMajorType == GameUtility.AttackMajorType.Skill) return BuffType.DmgUpSkill;
		}
		else if (oldBuffType == BuffType.DefInc)
		{
			if (attacckMajorType == GameUtility.AttackMajorType.Melee) return BuffType.DefIncMelee;
			if (attacckMajorType == GameUtility.AttackMajorType.Skill) return BuffType.DefIncSkill;
		}
		else if (oldBuffType == BuffType.DefDec)
		{
			if (attacckMajorType == GameUtility.AttackMajorType.Melee) return BuffType.DefDecMelee;
			if (attacckMajorType == GameUtility.AttackMajorType.Skill) return BuffType.DefDecSkill;
		}
		return BuffType.None;
	}

	/// <summary>
	/// Bit 0x2 of generic_flags. It is saved and restored with generic_flags, like the other flag
	/// bits.
	/// </summary>
	public bool IsMultiHpReset
	{
		get
		{
			return (0 != (generic_flags & 0x2));
		}
		set
		{
			if (value)
				generic_flags |= 0x2;
			else
				generic_flags &= ~(0x2);
		}
	}

	/// <summary>
	/// Bit 0x4 of generic_flags, set and cleared without touching the other bits.
	/// </summary>
	public bool IsMultiHpLastSkill
	{
		get
		{
			return (0 != (generic_flags & 0x4));
		}
		set
		{
			if (value)
				generic_flags |= 0x4;
			else
				generic_flags &= ~(0x4);
		}
	}
}

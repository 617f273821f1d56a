//***********************************************************
// ゲームユーティリティ：列挙と構造体
//***********************************************************
using UnityEngine;

public static partial class GameUtility
{
	#region 属性・陣営

	/// <summary>
	/// 属性。Fire から Dark の 0 から 4 が本来の属性で、属性フラグのビット位置、スプライト番号 - 1、
	/// 各テーブルの添字に使われる。None は -1 なので attr + 1 で引くテーブルの 0 番になる。
	/// </summary>
	public enum Attr
	{
		/// <summary>
		/// None is -1, so None + 1 selects entry 0 of the tables indexed by attr + 1. TOTAL and All
		/// are other names for Num (5), so Normal is 6 and Balance is 7, past any loop that stops
		/// at Num.
		/// </summary>
		None = -1,
		Fire,
		Water,
		Wood,
		Holy,
		Dark,
		/// <summary>属性の数。属性なしの宝石もこの値を持つ</summary>
		Num,
		/// <summary>属性の数（HomingType と揃う範囲の上限）</summary>
		TOTAL = Num,
		/// <summary>属性フィルタが効く範囲の上限</summary>
		All = Num,
		/// <summary>副属性を持たない</summary>
		Normal,
		/// <summary>バッジの宝石</summary>
		Balance,
	}

	/// <summary>
	/// 相性。DamageTextController のアニメテーブルの行順（弱点、等倍、半減）。
	/// </summary>
	public enum Affinity
	{
		/// <summary>
		/// Weak, Normal and Strong are 0, 1 and 2, matching the row order of the animation table.
		/// </summary>
		Weak,
		Normal,
		Strong,
	}

	/// <summary>
	/// 陣営。Player と Enemy は配列の添字、MAX はその数。None は中断データで値が無いときの 3。
	/// </summary>
	public enum UnitStand
	{
		/// <summary>
		/// Player is 0 and Enemy is 1. MAX is 2, so arrays sized by it hold both sides, and None
		/// (3) falls outside them.
		/// </summary>
		Player,
		Enemy,
		MAX,
		None,
	}

	public enum Size
	{
		Normal,
		Large,
	}

	/// <summary>
	/// 副属性の経験値の添字（属性と同じ並び）。Num はその数。
	/// </summary>
	public static class Markings
	{
		/// <summary>
		/// Weak1 to Strong2 are 0 to 4; Num (5) is the bound GetAttrString checks against.
		/// </summary>
		public const int Weak1 = 0;
		public const int Strong1 = 1;
		public const int Resist1 = 2;
		public const int Weak2 = 3;
		public const int Strong2 = 4;
		public const int Num = 5;
	}

	#endregion

	#region 方向

	/// <summary>
	/// 移動・攻撃方向。L, R, T, B の 0 から 3 はエリア移動方向（AreaMasterModel.nextDirec）と同じ値。
	/// </summary>
	public enum MoveDir
	{
		/// <summary>
		/// L to B are 0 to 3, shared with the area move directions; the diagonals TL to BR follow
		/// as 4 to 7.
		/// </summary>
		None = -1,
		L,
		R,
		T,
		B,
		TL,
		TR,
		BL,
		BR,
	}

	/// <summary>
	/// 弱点の向き。0 から 7 が通常サイズの 8 方向、0 から 11 が大型の 12 方向になるよう、
	/// 大型の上下左右の前半（T0 など）は通常の上下左右と同じ値を持つ。
	/// </summary>
	public enum CmnDir
	{
		/// <summary>
		/// TL to BR are 0 to 7 and the large-only T1 to B1 are 8 to 11. T0, L0, R0 and B0 reuse 1,
		/// 3, 4 and 6, so a large unit's twelve directions are the eight normal values plus T1 to
		/// B1.
		/// </summary>
		None = -1,
		TL,
		T,
		TR,
		L,
		R,
		BL,
		B,
		BR,
		T1,
		L1,
		R1,
		B1,
		T0 = T,
		L0 = L,
		R0 = R,
		B0 = B,
	}

	/// <summary>
	/// 上下左右。DIR_VECTOR3 と GameManager.TutorialArrowOffset の添字。
	/// </summary>
	public enum Dir
	{
		/// <summary>
		/// Top to Right are 0 to 3 and None is 4, one past the four directions.
		/// </summary>
		Top,
		Bottom,
		Left,
		Right,
		None,
	}

	#endregion

	#region 攻撃

	public enum AttackType
	{
		Same,
		Normal,
		Combo,
		Counter,
		CrossCounter,
		Skill,
		/// <summary>スキルの反射（スキルで受けたダメージを返す）</summary>
		SkillCounter,
		/// <summary>
		/// SkillReflect is another name for SkillCounter (6); SoulAddSkill continues at 7 and later
		/// members follow from it.
		/// </summary>
		SkillReflect = SkillCounter,
		SoulAddSkill,
		AddAttack,
		AddAttack2,
		AddKnockBack,
		Buff,
		Curse,
		Gimmick,
		Gravity,
		Gun,
		DefThroughTrap,
		EdgeArmor,
		ForceZero,
	}

	public enum AttackMajorType
	{
		All,
		Melee,
		Skill,
	}

	public enum DamageType
	{
		Val,
		HpPercent,
		MaxHpPercent,
	}

	/// <summary>
	/// ノックバックの種類。スキルの prm4 が 1 なら Normal(0)、それ以外は Blow(1)。
	/// </summary>
	public enum KnockBackType
	{
		Normal,
		Blow,
	}

	/// <summary>
	/// 対象条件（pairCond: 属性とタイプの組み合わせ、typeCond: 複数タイプの組み合わせ）
	/// </summary>
	public enum Condition
	{
		And,
		Or,
	}

	/// <summary>スキル範囲のビット</summary>
	public enum SkillRange
	{
		/// <summary>
		/// Values are 4096 and 8192, single flags at bits 12 and 13.
		/// </summary>
		SELF = 1 << 12,
		Handmade = 1 << 13,
	}

	/// <summary>回復スキルの prm5</summary>
	public enum SkillTarget
	{
		/// <summary>
		/// Values start at 1, so 0 matches none of these targets.
		/// </summary>
		Self = 1,
		Friendly = 2,
		Enemy = 3,
	}

	/// <summary>GetPartyTotalHp の種類（スキルの prm5）</summary>
	public enum PartySkillType
	{
		MaxHp,
		Hp,
		HpDmg,
	}

	/// <summary>
	/// 通常スキルのコンポーネント ID（スキルマスターの cid）
	/// </summary>
	public enum NormalSkillComponentID
	{
		/// <summary>
		/// Values follow the cid and leave gaps at 3, 9, 13, 16 and 17. 8 (AttackCharge) and 10
		/// (MovingAttack) exist here but not in LargeSkillComponentID.
		/// </summary>
		Recovery = 1,
		Buff = 2,
		Attack = 4,
		BindArrow = 5,
		AttackDetach = 6,
		PartyAttack = 7,
		AttackCharge = 8,
		MovingAttack = 10,
		Gravity = 11,
		HpReversal = 12,
		TurnCount = 14,
		TripleBuff = 15,
		SkillMove = 18,
	}

	/// <summary>
	/// 大型ユニットのスキル
	/// </summary>
	public static class KS20150804
	{
		/// <summary>
		/// 大型スキルのコンポーネント ID（通常スキルと同じ cid を使う）
		/// </summary>
		public enum LargeSkillComponentID
		{
			/// <summary>
			/// The shared ids 1, 2, 4 to 7, 11, 12, 14, 15 and 18 carry the same names as
			/// NormalSkillComponentID. 9, 13, 16 and 17 exist only here.
			/// </summary>
			Recovery = 1,
			Buff = 2,
			Attack = 4,
			BindArrow = 5,
			AttackDetach = 6,
			PartyAttack = 7,
			AttackReposition = 9,
			Gravity = 11,
			HpReversal = 12,
			PresentTurnToPlayers = 13,
			TurnCount = 14,
			TripleBuff = 15,
			AttackRemakedDetach = 16,
			CreateFieldObject = 17,
			SkillMove = 18,
		}
	}

	/// <summary>
	/// スキル・ユニットのカテゴリ。ColNNN の値は NNN（スキルの cid と比べる）。
	/// </summary>
	public enum CategoryId
	{
		/// <summary>
		/// Values are explicit and not contiguous, so neither casting a cid nor iterating by
		/// position skips or shifts a category.
		/// </summary>
		None = 0,
		Col001 = 1,
		Col004 = 4,
		Col005 = 5,
		Col007 = 7,
		Col008 = 8,
		Col010 = 10,
		Col011 = 11,
		Col012 = 12,
		Col013 = 13,
		Col015 = 15,
		Col017 = 17,
		Col018 = 18,
		Col019 = 19,
		Col020 = 20,
		Col021 = 21,
		Col022 = 22,
	}

	public enum ColSubId
	{
		None,
		Col013_Witch,
	}

	/// <summary>アビリティ（値は Ability のコード）</summary>
	public enum AbilityFlags
	{
		/// <summary>
		/// ABI_DAMAGE_INVALID, AbilityType.HyperRegistAbility and Abilitys.HpRecoveryAtkUp all hold
		/// the same code, Ability.HyperRegist.
		/// </summary>
		ABI_DAMAGE_INVALID = Ability.HyperRegist,
	}

	public static class AbilityType
	{
		/// <summary>
		/// AbilityType.Fly and UnitAbility.Fly are the same code, Ability.Flying.
		/// </summary>
		public const int Fly = Ability.Flying;
		public const int HyperRegistAbility = Ability.HyperRegist;
	}

	public static class UnitAbility
	{
		public const int Fly = Ability.Flying;
	}

	public enum Abilitys
	{
		TrampleUp = Ability.Trample1,
		TrampleUp2 = Ability.Trample2,
		TrampleKillerBonus = Ability.Trample2AndGiantKiller,
		DodgeUp = Ability.DodgeUp1,
		DodgeUp2 = Ability.DodgeUp2,
		DodgeUp3 = Ability.DodgeUp3,
		DodgeUp_H = Ability.SpeedMove1,
		DodgeUp_H2 = Ability.SpeedMove2,
		DodgeUp_H3 = Ability.SpeedMove3,
		BodyDodgeUp = Ability.PursuitDodge,
		CurseUp = Ability.CurseAttack1,
		CurseHardUp = Ability.CurseAttack2,
		CurseClock = Ability.CurseAttack3,
		/// <summary>
		/// Shares its value with AbilityFlags.ABI_DAMAGE_INVALID, so a switch on these codes cannot
		/// tell the two apart.
		/// </summary>
		HpRecoveryAtkUp = Ability.HyperRegist,
	}

	/// <summary>
	/// 1 マスのマーク
	/// </summary>
	public enum MarkType
	{
		None,
		Target,
		NoHit,
		TrapWithHit,
		TrapOnly,
		FieldObjWithHit,
		FieldObjOnly,
	}

	public enum BattleResult
	{
		Win,
		Lose,
		GiveUp,
	}

	/// <summary>
	/// Members take their values from their position, so inserting or reordering them shifts every
	/// later value and Length. The server, the resume data, FieldObjController's tables and
	/// StringUtility.FieldObjectExplains all follow this order.
	/// </summary>
	public enum FieldObject
	{
		None,
		Rock,           // 岩
		PoisonSwamp,    // どく沼
		FlyingStopper,  // 飛行止め
		AllStopper,     // 退却止め
		AroundAttack,
		Lava,           // 溶岩
		/// <summary>
		/// Length is 7, the count of the members before it including None, and it grows with every
		/// member inserted above it.
		/// </summary>
		Length
	}

	/// <summary>
	/// ドロップアイテム。GameFactory のスタック（8 個）の添字。
	/// </summary>
	public enum DropItem
	{
		/// <summary>
		/// Coin to EnemyAwakenPt are 0 to 7, exactly the eight stack slots.
		/// </summary>
		Coin,
		Ticket,
		Pawn01,
		Pawn02,
		Pawn03,
		Pawn04,
		PlayerAwakenPt,
		EnemyAwakenPt,
	}

	/// <summary>
	/// 宝箱のランク。1 から 4 が DropItem.Pawn01 から Pawn04 に対応する。
	/// </summary>
	public enum RarityRank
	{
		/// <summary>
		/// Gold 1 to Normal 4, while Pawn01 is 2, so a rank r maps to DropItem value r + 1.
		/// </summary>
		Gold = 1,
		Silver,
		Bronze,
		Normal,
	}

	public enum UnitRarity
	{
		PlatinumRare = 4,
	}

	#endregion

	#region ユニット

	/// <summary>
	/// ユニットタイプ（mtype のビット）。ビット位置は StringUtility.UNIT_TYPE_NAMES の添字。
	/// </summary>
	public enum UnitType
	{
		/// <summary>
		/// Composition to SoulSlotOpen (bits 0 to 4) and SkillUp onward (bits 13 to 17) lie outside
		/// the Attacker to Defense run (bits 5 to 12).
		/// </summary>
		None = 0,
		Composition = 1 << 0,
		Evolution = 1 << 1,
		Attributes = 1 << 2,
		Realization = 1 << 3,
		SoulSlotOpen = 1 << 4,
		Attacker = 1 << 5,
		Defender = 1 << 6,
		Balancer = 1 << 7,
		Attack = 1 << 8,
		SkillAttack = 1 << 9,
		Counter = 1 << 10,
		Assist = 1 << 11,
		Defense = 1 << 12,
		SkillUp = 1 << 13,
		SubAttr1 = 1 << 14,
		SubAttr2 = 1 << 15,
		Awaken = 1 << 16,
		Jewelizable = 1 << 17,
	}

	public enum UnitTypeFilter
	{
		/// <summary>素材用のタイプだけ</summary>
		OnlyMaterials,
		/// <summary>素材用以外のタイプだけ</summary>
		NonMaterials,
	}

	public enum ExceptUnit
	{
		None,
	}

	public enum BookStatus
	{
		None,
		Checked,
		Geted,
	}

	public enum NurtureType
	{
		None,
		HP,
		Atk,
		Crit,
	}

	public enum SynBonusType
	{
		BigSuccess = 1,
		SuperSuccess = 2,
		SkillUp = 3,
	}

	#endregion

	#region 位置

	/// <summary>
	/// フィールドのマス（列、行）
	/// </summary>
	public struct Number2
	{
		public int col;
		public int row;

		public Number2(int _col, int _row)
		{
			col = _col;
			row = _row;
		}

		/// <summary>
		/// Empty is (-1, -1), but IsEmpty is true for any negative coordinate, so (-1, 3) is empty
		/// yet not == Empty.
		/// </summary>
		public static readonly Number2 Empty = new Number2(-1, -1);
		public static readonly Number2 zero = new Number2(0, 0);

		public bool IsEmpty
		{
			get { return col < 0 || row < 0; }
		}

		public static bool operator ==(Number2 a, Number2 b)
		{
			return a.col == b.col && a.row == b.row;
		}

		public static bool operator !=(Number2 a, Number2 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			// Any object that is not a Number2, null included, compares unequal.
			return obj is Number2 && this == (Number2)obj;
		}

		public override int GetHashCode()
		{
			// Equal pairs always get equal hashes, as Equals requires. For example, (1, 2) hashes
			// to 65538, and Empty hashes to 65535.
			return (col << 16) ^ row;
		}
	}

	/// <summary>
	/// タッチ位置の記録（フリック判定用）
	/// </summary>
	public struct ST_POINT
	{
		public Vector3 worldPos;
		public Vector2 screenPos;
		public float time;

		public ST_POINT(Vector3 _worldPos, Vector2 _screenPos, float _time)
		{
			worldPos = _worldPos;
			screenPos = _screenPos;
			time = _time;
		}

		public static ST_POINT Zero()
		{
			// Gives the same value as default(ST_POINT), with every field zero.
			return new ST_POINT(Vector3.zero, Vector2.zero, 0f);
		}
	}

	#endregion

	#region メニュー

	/// <summary>
	/// メニューのタブ。UITabController のタブ番号。
	/// </summary>
	public enum TabType
	{
		/// <summary>
		/// None is -1, so Gacha is tab 0 and Etc is tab 6.
		/// </summary>
		None = -1,
		Gacha,
		Home,
		Monster,
		Battle,
		Shop,
		Guild,
		Etc,
	}

	public enum HomeDungeonType
	{
		Normal,
		Coop,
		Event,
		Technical,
		Challenge,
	}

	public enum DialogPosition
	{
		Middle,
		GameLower,
	}

	public enum DialogType
	{
		Advertisement,
	}

	/// <summary>ダイアログボタンの色（ImageDialogButtonColorSpriteName の添字）</summary>
	public enum DialogButtonColorType
	{
		Normal,
		Red,
		Green,
	}

	public static class MenuGuideType
	{
		public const int FROM_COUNTER = 1;
	}

	/// <summary>
	/// チュートリアルの進み具合。FinishTutorial は値が増える向きにしか進まない。
	/// SarBegin, SarQuestDecide, Max は旧データ（Max 未満）の変換の境目。
	/// </summary>
	public enum TutorialStateNew
	{
		None = 0,
		SarBegin = 200,
		SarQuestDecide = 700,
		/// <summary>
		/// Max and Begin share 1000, so a stored value below 1000 is old data and Begin is the
		/// first new state.
		/// </summary>
		Max = 1000,
		Begin = 1000,
		RuleExplain = 1100,
		RuleExplain2 = 1200,
		DeckEdit = 1300,
		DeckEditDone = 1400,
		DeckEditDone2 = 1500,
		StartToBreakDungeon = 1600,
		BreakDungeon = 1700,
		Naming = 1800,
		Finish = 9000,
		SkipTutorial = 9100,
	}

	public enum AgeType
	{
		None,
		NotSelect,
		Normal,
		Under16,
		Under20,
		Over20,
	}

	public enum OSType
	{
		Android,
		iOS,
	}

	public enum FontDataType
	{
		Game = 1,
	}

	/// <summary>
	/// アセットバンドルの種類。WWWAssetBundleOperation の SetURL_dir などの表はこの順に並ぶ。
	/// </summary>
	public enum AssetBundleType
	{
		/// <summary>
		/// Values come from position, Unit 0 to Dummy 21, so inserting a kind shifts every later
		/// value against the tables that follow this order.
		/// </summary>
		Unit,
		UnitIcon,
		Stage,
		StageIcon,
		Gacha,
		Sound,
		FontData,
		Collabo,
		Se,
		Emblem,
		Intruder,
		Dialog,
		Package,
		Tutorial,
		LoginBonusItem,
		GachaMission,
		MpMapTexture,
		MpStamp,
		MpWeather,
		MpWeatherIcon,
		Soul,
		Dummy,
	}

	#endregion

	#region ダンジョン・ミッション

	/// <summary>
	/// ダンジョンの種類。MasterManager の表の添字、Max はその数。
	/// </summary>
	public enum DungeonType
	{
		/// <summary>
		/// Normal to Mp are 0 to 9, and Max (10) sizes the tables.
		/// </summary>
		Normal,
		Special,
		Tutorial,
		Guerrilla,
		Technical,
		Challenge,
		Extra,
		Promo,
		Reward,
		Mp,
		Max,
	}

	/// <summary>
	/// 曜日のビット（DayOfWeek の値のビット）。0 は曜日の指定なし。
	/// </summary>
	public enum Week
	{
		/// <summary>
		/// Each day is 1 &lt;&lt; DayOfWeek, so Sunday is 1 and Saturday is 64; 0 matches no
		/// particular day.
		/// </summary>
		None = 0,
	}

	public enum BonusType
	{
		None,
		Stamina,
		Notorious,
		Soul,
	}

	/// <summary>
	/// 技巧派ダンジョンの条件を満たさない理由
	/// </summary>
	public enum TechnicalNgReason
	{
		None,
		CostError,
		MonCntError,
		/// <summary>
		/// RarityHighError (3) comes before RarityLowError (4) in value, so these reasons are
		/// identified by name, not by order.
		/// </summary>
		RarityHighError,
		RarityLowError,
		NecessaryAttrError,
		InhibitedAttrError,
		NecessaryTypeError,
		InhibitedTypeError,
		NecessaryAbilityError,
		InhibitedAbilityError,
		MonCntRarityError,
		MonCntCostError,
		MonCntTypeError,
		MonCntAbilityError,
	}

	public enum MissionType
	{
		/// <summary>
		/// Values run from User 1 to CoopEvt 14, following the order of the members.
		/// </summary>
		User = 1,
		NormalMission,
		TechnicalMission,
		Dungeon,
		Battle,
		Monster,
		RankingBattle,
		Guild,
		Challenge,
		Gvm,
		Etc,
		Evt,
		CoopDaily,
		CoopEvt,
	}

	public enum MissionStatus
	{
		None,
		Incomplete,
		InProgress,
		Achieved,
		Received,
	}

	/// <summary>
	/// ミッションの達成条件（ミッションマスターの cid）
	/// </summary>
	public enum MissionCtrlKey
	{
		/// <summary>
		/// Values run from Rank 1 to CoopTotalCp 36 by position and are compared with the mission
		/// cid, so a new key only keeps the existing values when it is added last.
		/// </summary>
		Rank = 1,
		Combo,
		DungeonClear,
		Explore,
		GuildJoin,
		GvmApConsum,
		GvmTotalDmg,
		ChallengDungeonTypeClear,
		NormalDungeonMultiClear,
		NormalDungeonClear,
		TechnicalDungeonClear,
		NormalDungeonTypeClear,
		TechnicalDungeonTypeClear,
		NormalDungeonAttrClear,
		TechnicalDungeonAttrClear,
		NormalDungeonUnitKill,
		TechnicalDungeonUnitKill,
		TechnicalDungeonMultiClear,
		EventDungeonClear,
		EventUnitKill,
		EventDungeonNoContinueClear,
		PremiumGacha,
		EventAttrClear,
		EventNoAttrClear,
		EventTypeClear,
		EventNoTypeClear,
		EventUnitClear,
		EventNoUnitClear,
		EventLeaderClear,
		EventLesserUnitClear,
		EventTurnClear,
		CoopDungeonClear,
		CoopDungeonChallenge,
		CoopSendYell,
		CoopReceiveYell,
		CoopTotalCp,
	}

	#endregion

	#region 報酬・ガチャ

	/// <summary>
	/// 報酬の種類。サーバーの値（MarketItemContentModel.type の説明の番号）。
	/// </summary>
	public enum RewardType
	{
		/// <summary>
		/// Values are explicit, and Invalid is another name for None (0).
		/// </summary>
		None = 0,
		Invalid = None,
		Coin = 1,
		Stone = 2,
		Crystal = 3,
		Monster = 4,
		BTicket = 5,
		StaDrug = 6,
		ApDrug = 7,
		BoxExpander = 8,
		Dungeon = 9,
		Gacha = 10,
		Point = 11,
		Bp = 12,
		MissionGacha = 13,
		TresureBox = 14,
		PremiumGacha = 15,
	}

	/// <summary>ログインボーナス（石版報酬）の種類。RewardType と同じ値。</summary>
	public enum LoginBonusType
	{
		/// <summary>
		/// Each member is the RewardType of the same name, which is what the casts in
		/// GetLoginBonusItemName and GetLoginBonusItemNumber rely on.
		/// </summary>
		StaDrug = RewardType.StaDrug,
		ApDrug = RewardType.ApDrug,
		BoxExpander = RewardType.BoxExpander,
	}

	public enum TradeItemType
	{
		Item = 1,
		Monster = 2,
		Dungeon = 3,
	}

	public enum PremiumGachaType
	{
		Day,
		Rank,
	}

	public enum GachaType
	{
		Normal,
		Fcoin,
	}

	/// <summary>
	/// ガチャ ID（ガチャマスターの id、ガチャのアセット ID）
	/// </summary>
	public enum GachaId
	{
		/// <summary>
		/// These ids are fixed values compared with the master ids, not positions.
		/// </summary>
		NormalAndroid = 12131024,
		RareAndroid = 22131024,
		Rare11Android = 32131024,
		SpecialAndroid = 42000000,
		Special11Android = 82000000,
		ExtraAndroid = 142000000,
		RealTtime = 152000000,
		RealTtimeNormal = 162000000,
	}

	public enum GachaTabType
	{
		/// <summary>
		/// Invalid is -1, so Gp is tab 0 and Extra is tab 3.
		/// </summary>
		Invalid = -1,
		Gp,
		Rare,
		Event,
		Extra,
	}

	#endregion

	#region ギルド

	/// <summary>
	/// ギルドのスタンス。1 から 3 が StringUtility.GUILD_STANCE_DIALOG_BUTTONS の並び。
	/// </summary>
	public enum GuildStance
	{
		/// <summary>
		/// None is 0, and Active 1, Normal 2 and MyPace 3 follow the order of the dialog buttons.
		/// </summary>
		None,
		Active,
		Normal,
		MyPace,
	}

	public enum GvmContType
	{
		Self,
		Guild,
	}

	/// <summary>討伐ログの種類</summary>
	public enum GvmLogDetailType
	{
		/// <summary>
		/// Values run from Attacked 1 to Rewarded 5, so 0 matches none of these log kinds.
		/// </summary>
		Attacked = 1,
		FirstAttacked,
		Defeated,
		Overkill,
		Rewarded,
	}

	#endregion
}

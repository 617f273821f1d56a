using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Skills, leader skills and awakening in battle (job 14): a leader skill put on the party by
/// LeaderSkillHelper, then the rules under it: the target of a leader skill, the counter and
/// reflect values packed into a buff, buff turns, ability areas and the HP rules of skills.
/// </summary>
public class SkillTests : IDisposable
{
	private const int FireUnit = 3000001;
	private const int WaterUnit = 3000011;

	public SkillTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// <summary>
	/// The master data of the party: a fire and a water unit, the fire leader's skill raising the
	/// attack of fire units (type1) and, for everyone, the HP (type2).
	/// </summary>
	private static void LoadMasters(int cond)
	{
		var units = new[] {
			new UnitMasterModel { id = FireUnit, name = "Fire Pup", attr = GameUtility.Attr.Fire, rarity = 1, lvMax = 20, hpMax = 1000, atkMax = 500, lSkill = 1 },
			new UnitMasterModel { id = WaterUnit, name = "Water Pup", attr = GameUtility.Attr.Water, rarity = 1, lvMax = 20, hpMax = 1000, atkMax = 500, lSkill = 0 },
		};
		var leaderSkills = new[] {
			new LeaderSkillMasterModel { id = 1, name = "Power Lead", ivl1 = 3, cond = cond,
				type1 = BuffType.AtkUp, target1 = 1 << (int)GameUtility.Attr.Fire, val11 = 120,
				type2 = BuffType.HpUp, target2 = 0x1f, val21 = 150 },
		};
		MasterManager master = MasterManager.Instance;
		Invoke(master, "SetUnitData", units, true);
		Invoke(master, "SetLeaderSkillData", leaderSkills, true);
	}

	private static void Invoke(object target, string name, params object[] args)
	{
		MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
			.First(m => m.Name == name && m.GetParameters().Length == args.Length && (args.Length == 0 || m.GetParameters()[0].ParameterType == args[0].GetType()));
		method.Invoke(target, args);
	}

	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// The user's active deck: uid 1 leads, then the given units.
	/// </summary>
	private static PlayerModel BuildParty(params int[] unitIds)
	{
		string units = string.Join(",", unitIds.Select((id, i) => "{\"mid\":" + id + ",\"muid\":" + (i + 1) + ",\"monLv\":1,\"monSlv\":1}"));
		UserManager.Instance.UpdateUser(JSONSerializer.Deserialize<LoadUserModel>(
			"{\"name\":\"Alice\",\"lv\":10,\"mission\":{},\"units\":[" + units + "]}"));
		// Not in a guild: its buffs (level, buff, limit break of each) are all zero.
		SetField(GuildManager.Instance, "user", JSONSerializer.Deserialize<GuildUserModel>("{\"guildSt\":0}"));
		SetField(GuildManager.Instance, "guild", JSONSerializer.Deserialize<GuildModel>("{\"hp\":[0,0,0,0,0,0],\"atk\":[0,0,0,0,0,0],\"critical\":[0,0,0,0,0,0]}"));
		DeckModel deck = UserManager.Instance.User.Deck;
		for (int i = 0; i < unitIds.Length; i++)
		{
			deck.SetDeck(deck.ActiveDeckIndex, i, i + 1);
		}
		GamePlayManager play = GamePlayManager.Instance;
		Invoke(play, "CreatePlayer");
		return play.Player;
	}

	private static GameUnitModel Unit(PlayerModel player, int uid)
	{
		return player.Units(0, true).First(u => u.Uid == uid);
	}

	[Fact]
	public void TheLeadersSkillBuffsThePartyUnitsItTargets()
	{
		LoadMasters(0);
		PlayerModel player = BuildParty(FireUnit, FireUnit, WaterUnit);

		LeaderSkillHelper.Build().DoSetPlayer(false);

		int atkUp = GameUtility.GetBuffTypeIndex(BuffType.AtkUp);
		int hpUp = GameUtility.GetBuffTypeIndex(BuffType.HpUp);
		Assert.True(Unit(player, 1).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, 2).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.Equal(120, Unit(player, 2).LeaderStatusVal[atkUp, 0]);
		Assert.False(Unit(player, 3).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, 3).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.Equal(150, Unit(player, 3).LeaderStatusVal[hpUp, 0]);
		Assert.Equal(3, player.LeaderSkillInterval);
	}

	/// <summary>
	/// cond 1: every skill of the leader's needs its target, so a unit outside one gets none; on a
	/// resumed battle the saved buffs stand and none is written again.
	/// </summary>
	[Fact]
	public void AnAllOrNothingLeaderSkillSkipsAUnitOutsideOneTargetAndAResumeWritesNone()
	{
		LoadMasters(1);
		PlayerModel player = BuildParty(FireUnit, WaterUnit);
		LeaderSkillHelper helper = LeaderSkillHelper.Build();

		helper.DoSetPlayer(true);
		Assert.False(Unit(player, 1).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.Equal(0, player.LeaderSkillInterval);

		helper.DoSetPlayer(false);
		Assert.True(Unit(player, 1).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, 1).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.False(Unit(player, 2).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.False(Unit(player, 2).LeaderStatus.IsEnable(BuffType.HpUp));
	}

	/// <summary>
	/// A skill-damage counter packs its guard rate in the low three digits and its reflect rate
	/// above; a counter from 100000 up answers the attacker's own attack at the rest as a rate.
	/// A buff counts its turns in halves and goes when they run out.
	/// </summary>
	[Fact]
	public void ABuffPacksItsCounterAndReflectRatesAndCountsItsTurnsInHalves()
	{
		Assert.Equal(30, UnitBuffHelper.SkillDamageCounterGuardVal(12030));
		Assert.Equal(12, UnitBuffHelper.SkillDamageCounterReflectVal(12030));
		Assert.True(UnitBuffHelper.IsTargetAtkRefCounter(100025));
		Assert.Equal(25, UnitBuffHelper.GetTargetAtkRefCounterRate(100025));
		Assert.False(UnitBuffHelper.IsTargetAtkRefCounter(99999));

		LoadMasters(0);
		UnitBuffHelper buffs = UnitBuffHelper.Build(Unit(BuildParty(FireUnit), 1));
		buffs.Attach(1, 2, BuffType.Counter, 12030, 2);
		Assert.Equal(2, buffs.GetRefreshCount(BuffType.Counter, BuffTypeOnlyIcon.None));
		buffs.Dec();
		Assert.Equal(2, buffs.GetRefreshCount(BuffType.Counter, BuffTypeOnlyIcon.None));
		buffs.Dec();
		buffs.Dec();
		Assert.Equal(1, buffs.GetRefreshCount(BuffType.Counter, BuffTypeOnlyIcon.None));
		Assert.Equal(12030, buffs.GetValue<int>(BuffType.Counter));
		buffs.Dec();
		Assert.False(buffs.Status.IsEnable(BuffType.Counter));
		Assert.Equal(0, buffs.GetValue<int>(BuffType.Counter));
	}

	/// <summary>
	/// Ability areas around a unit: the defence raise of size S is the unit's own cell, of size M
	/// a cross; item absorb reaches the 5x5 square without the unit itself, and around a large
	/// unit the 6x6 square without its 2x2 body.
	/// </summary>
	[Fact]
	public void AbilityAreasLeaveTheUnitsOwnCellsOutOfItemAbsorb()
	{
		var normal = AbilityRangeHelper.GetAreaOffsets(false);
		var large = AbilityRangeHelper.GetAreaOffsets(true);

		Assert.Equal(new[] { new GameUtility.Number2(0, 0) }, normal[Ability.DefIncS]);
		Assert.Equal(5, normal[Ability.DefIncM].Length);
		Assert.DoesNotContain(new GameUtility.Number2(1, 1), normal[Ability.DefIncM]);
		Assert.Equal(24, normal[Ability.ItemAbsorb3].Length);
		Assert.DoesNotContain(new GameUtility.Number2(0, 0), normal[Ability.ItemAbsorb3]);
		Assert.Equal(32, large[Ability.ItemAbsorb3].Length);
		Assert.DoesNotContain(new GameUtility.Number2(1, 1), large[Ability.ItemAbsorb3]);
		Assert.Contains(new GameUtility.Number2(3, 3), large[Ability.ItemAbsorb3]);
	}

	/// <summary>
	/// The skill area panel (5x5 around the unit, row by row): L1 and R1 are the row left and
	/// right of the unit, L3 and R3 the three rows there; an attack never marks the unit's cell.
	/// </summary>
	[Fact]
	public void TheLineShapesMarkTheRowsBesideTheUnitOnTheSkillPanel()
	{
		var root = new GameObject("SkillArea");
		root.SetActive(false);
		SkillAreaController area = root.AddComponent<SkillAreaController>();
		area.titleObj = new GameObject("title");
		area.titleObj.AddComponent<tk2dTextMesh>();
		for (int i = 0; i < area.cellObjs.Length; i++)
		{
			area.cellObjs[i] = new GameObject("cell" + i);
			var sprite = new GameObject("sprite");
			sprite.AddComponent<tk2dSlicedSprite>();
			sprite.transform.parent = area.cellObjs[i].transform;
		}
		root.SetActive(true);
		var skill = new SkillMasterModel { cid = 4, name = "Slash" };

		Assert.Equal(new[] { 10, 11 }, Marked(area, skill, 1 << 16));
		Assert.Equal(new[] { 13, 14 }, Marked(area, skill, 1 << 17));
		Assert.Equal(new[] { 5, 6, 10, 11, 15, 16 }, Marked(area, skill, 1 << 14));
		Assert.Equal(new[] { 8, 9, 13, 14, 18, 19 }, Marked(area, skill, 1 << 15));
		Assert.Equal(new[] { 7, 11, 13, 17 }, Marked(area, skill, (1 << 2) | (1 << 4) | (1 << 5) | (1 << 7) | 1));
	}

	private static int[] Marked(SkillAreaController area, SkillMasterModel skill, int range)
	{
		area.Setup(skill, range, 0, true, false);
		return Enumerable.Range(0, area.cellObjs.Length)
			.Where(i => area.cellObjs[i].GetComponentInChildren<tk2dSlicedSprite>().color == area.attackBgColor)
			.ToArray();
	}
}

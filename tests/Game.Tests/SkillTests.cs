using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Skills, leader skills and awakening in battle: a leader skill put on the party by
/// LeaderSkillHelper, then the rules under it: the target of a leader skill, the counter and
/// reflect values packed into a buff, buff turns, ability areas and the HP rules of skills.
/// </summary>
public class SkillTests : ServerTestBase
{
	/// <summary>The player's units in the server's seed: two Fire Pups (the leader skill Power Lead) and a Water Imp.</summary>
	private const int FirePup = 1;
	private const int FirePup2 = 5;
	private const int WaterImp = 2;

	/// <summary>
	/// The masters as the title loads them from the game server stand-in, after registering, logging in and
	/// loading the user and its guild (not in one: its buffs are all zero). The fire leader's skill, Power Lead,
	/// raises the attack of fire units (type1) and, for everyone, the HP (type2); cond is its all-or-nothing flag.
	/// </summary>
	private void LoadMasters(int cond)
	{
		server.State.Master["leaderSkills"][0]["cond"] = cond;
		WWWManager.Instance.serverURL = server.BaseUrl;
		SocialTests.Login();
	}

	/// <summary>
	/// The user's active deck: the given units in order, the first leading.
	/// </summary>
	private static PlayerModel BuildParty(params int[] uids)
	{
		DeckModel deck = UserManager.Instance.User.Deck;
		for (int i = 0; i < 4; i++)
		{
			deck.SetDeck(deck.ActiveDeckIndex, i, i < uids.Length ? uids[i] : 0);
		}
		// The floor is broken and the game scene downloads it, as SceneManager.GoToGame starts it: the party is built.
		Assert.True(GamePlayManager.Instance.BreakDungeon(1000001, 2000001, false));
		SocialTests.DownloadGame();
		return GamePlayManager.Instance.Player;
	}

	private static GameUnitModel Unit(PlayerModel player, int uid)
	{
		return player.Units(0, true).First(u => u.Uid == uid);
	}

	[Fact]
	public void TheLeadersSkillBuffsThePartyUnitsItTargets()
	{
		LoadMasters(0);
		PlayerModel player = BuildParty(FirePup, FirePup2, WaterImp);

		LeaderSkillHelper.Build().DoSetPlayer(false);

		int atkUp = GameUtility.GetBuffTypeIndex(BuffType.AtkUp);
		int hpUp = GameUtility.GetBuffTypeIndex(BuffType.HpUp);
		Assert.True(Unit(player, FirePup).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, FirePup2).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.Equal(120, Unit(player, FirePup2).LeaderStatusVal[atkUp, 0]);
		Assert.False(Unit(player, WaterImp).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, WaterImp).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.Equal(150, Unit(player, WaterImp).LeaderStatusVal[hpUp, 0]);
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
		PlayerModel player = BuildParty(FirePup, WaterImp);
		LeaderSkillHelper helper = LeaderSkillHelper.Build();

		helper.DoSetPlayer(true);
		Assert.False(Unit(player, FirePup).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.Equal(0, player.LeaderSkillInterval);

		helper.DoSetPlayer(false);
		Assert.True(Unit(player, FirePup).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.True(Unit(player, FirePup).LeaderStatus.IsEnable(BuffType.HpUp));
		Assert.False(Unit(player, WaterImp).LeaderStatus.IsEnable(BuffType.AtkUp));
		Assert.False(Unit(player, WaterImp).LeaderStatus.IsEnable(BuffType.HpUp));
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
		UnitBuffHelper buffs = UnitBuffHelper.Build(Unit(BuildParty(FirePup), FirePup));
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

	/// <summary>
	/// A derivation skill's percent scales its user's attack as it stands: 150 gives 1.5 times
	/// the attack, and 50 (the high part of prm1) half of it.
	/// </summary>
	[Fact]
	public void ADerivationSkillsPercentScalesTheAttackByItsFraction()
	{
		var skill = new GameObject("Skill").AddComponent<SkillBuffController>();
		typeof(SkillController).GetField("model", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skill, new SkillMasterModel { prm1 = 50 * SkillController.DerivationRate + 150, prm2 = 2 });
		typeof(SkillController).GetField("handler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skill, AttackOf(1000));
		MethodInfo derive = typeof(SkillController).GetMethod("GetDamageDerivation", BindingFlags.Instance | BindingFlags.NonPublic);

		Assert.Equal(1500L, (long)((Dmg)derive.Invoke(skill, new object[] { false, 2 })).Val);
		Assert.Equal(500L, (long)((Dmg)derive.Invoke(skill, new object[] { true, 2 })).Val);
	}

	/// <summary>A skill's user that answers only its attack (with the leader skill).</summary>
	private static ISkillHandler AttackOf(long atk)
	{
		ISkillHandler handler = DispatchProxy.Create<ISkillHandler, AttackOnly>();
		((AttackOnly)(object)handler).Atk = atk;
		return handler;
	}

	public class AttackOnly : DispatchProxy
	{
		public long Atk;

		protected override object Invoke(MethodInfo method, object[] args)
		{
			if (method.Name == "get_AtkWithLSkill")
			{
				return new Dmg(Atk);
			}
			return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
		}
	}

	private static int[] Marked(SkillAreaController area, SkillMasterModel skill, int range)
	{
		area.Setup(skill, range, 0, true, false);
		return Enumerable.Range(0, area.cellObjs.Length)
			.Where(i => area.cellObjs[i].GetComponentInChildren<tk2dSlicedSprite>().color == area.attackBgColor)
			.ToArray();
	}
}

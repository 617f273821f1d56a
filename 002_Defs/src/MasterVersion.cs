/*
 * Holds one integer version per master-data category. SetZero resets every counter, and Copy
 * produces a separate instance with the same values. GetLocalVersionString turns eighteen integer
 * arguments into a JSON object keyed by the same names as the fields.
 */
using System.Text;

public sealed class MasterVersion
{
	public int t_dungeon;
	public int n_dungeon;
	public int tech_dungeon;
	public int c_dungeon;
	public int ex_dungeon;
	public int fieldItems;
	public int fieldGimmicks;
	public int skills;
	public int leaderSkills;
	public int slateRewards;
	public int missions;
	public int badges;
	public int units;
	public int buffs;
	public int ability;
	public int cogs;
	public int embs;
	public int purches;

	public MasterVersion ()
	{
	}

	/// <summary>
	/// Resets all eighteen counters, which gives the same state as a new instance.
	/// </summary>
	public void SetZero ()
	{
		t_dungeon = 0;
		n_dungeon = 0;
		tech_dungeon = 0;
		c_dungeon = 0;
		ex_dungeon = 0;

		fieldItems = 0;
		fieldGimmicks = 0;
		skills = 0;
		leaderSkills = 0;
		slateRewards = 0;
		missions = 0;
		badges = 0;

		units = 0;
		buffs = 0;
		ability = 0;
		cogs = 0;
		embs = 0;
		purches = 0;
	}

	/// <summary>
	/// All fields are ints, so the copy shares nothing with the source, and later changes to either
	/// object leave the other unchanged.
	/// </summary>
	public MasterVersion Copy ()
	{
		return new MasterVersion {
			t_dungeon = this.t_dungeon,
			n_dungeon = this.n_dungeon,
			tech_dungeon = this.tech_dungeon,
			c_dungeon = this.c_dungeon,
			ex_dungeon = this.ex_dungeon,
			fieldItems = this.fieldItems,
			fieldGimmicks = this.fieldGimmicks,
			skills = this.skills,
			leaderSkills = this.leaderSkills,
			slateRewards = this.slateRewards,
			missions = this.missions,
			badges = this.badges,
			units = this.units,
			buffs = this.buffs,
			ability = this.ability,
			cogs = this.cogs,
			embs = this.embs,
			purches = this.purches
		};
	}

	/// <summary>
	/// Some parameter names differ from their keys: friendBuffVer is written as "buffs", slateVer
	/// as "slateRewards", userCogVer as "cogs" and userEmbVer as "embs". The keys follow their own
	/// fixed order rather than the parameter order.
	/// </summary>
	public static string GetLocalVersionString (
		MasterVersion versions,
		int tDungVer,
		int nDungVer,
		int techDungVer,
		int cDungVer,
		int exDungVer,
		int unitVer,
		int skillVer,
		int leaderSkillVer,
		int slateVer,
		int fieldItemVer,
		int fieldGimmickVer,
		int badgeVer,
		int friendBuffVer,
		int missionVer,
		int abilityVer,
		int userCogVer,
		int userEmbVer,
		int purchesVer)
	{
		if (versions == null) {
			versions = new MasterVersion ();
		}
		
		StringBuilder builder = new StringBuilder ();
		// Only integers are inserted, so no escaping is needed; tDungVer 3 and nDungVer 1 start
		// the output as {"t_dungeon":3,"n_dungeon":1.
		builder.Append ("{");
		builder.AppendFormat ("\"t_dungeon\":{0}", tDungVer);
		builder.AppendFormat (",\"n_dungeon\":{0}", nDungVer);
		builder.AppendFormat (",\"tech_dungeon\":{0}", techDungVer);
		builder.AppendFormat (",\"c_dungeon\":{0}", cDungVer);
		builder.AppendFormat (",\"ex_dungeon\":{0}", exDungVer);
		builder.AppendFormat (",\"fieldItems\":{0}", fieldItemVer);
		builder.AppendFormat (",\"fieldGimmicks\":{0}", fieldGimmickVer);
		builder.AppendFormat (",\"skills\":{0}", skillVer);
		builder.AppendFormat (",\"leaderSkills\":{0}", leaderSkillVer);
		builder.AppendFormat (",\"slateRewards\":{0}", slateVer);
		builder.AppendFormat (",\"missions\":{0}", missionVer);
		builder.AppendFormat (",\"units\":{0}", unitVer);
		builder.AppendFormat (",\"badges\":{0}", badgeVer);
		builder.AppendFormat (",\"buffs\":{0}", friendBuffVer);
		builder.AppendFormat (",\"ability\":{0}", abilityVer);
		builder.AppendFormat (",\"cogs\":{0}", userCogVer);
		builder.AppendFormat (",\"embs\":{0}", userEmbVer);
		builder.AppendFormat (",\"purches\":{0}", purchesVer);
		builder.Append ("}");
		
		return builder.ToString ();
	}
}

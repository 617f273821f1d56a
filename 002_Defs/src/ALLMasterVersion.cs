/*
 * Holds one version number for each of thirteen master tables and turns a set of versions into the
 * JSON object the server expects. SetZero resets every field to 0, and Copy returns a new instance
 * with the same numbers. GetLocalVersionString works from its parameters, not from an instance,
 * and writes the keys in one fixed order.
 */
using System;
using System.Text;

/// <summary>
/// Versions of the tables getAllMaster returns; field names match the JSON keys.
/// </summary>
[Serializable]
public sealed class ALLMasterVersion
{
	public int skills;
	public int leaderSkills;
	public int slateRewards;
	public int badges;
	public int buffs;
	public int ability;
	public int cogs;
	public int embs;
	public int purches;
	public int awakenAbility;
	public int skillEffects;
	public int collabo;
	public int googlePointReward;

	/// <summary>
	/// One builder, capacity 512, is shared by every call to GetLocalVersionString, so two calls
	/// running at the same time would write into the same buffer.
	/// </summary>
	private static StringBuilder sb_GetLocalVersionString = new StringBuilder(512);

	public void SetZero()
	{
		skills = 0;
		leaderSkills = 0;
		slateRewards = 0;
		badges = 0;
		buffs = 0;
		ability = 0;
		cogs = 0;
		embs = 0;
		purches = 0;
		awakenAbility = 0;
		skillEffects = 0;
		collabo = 0;
		googlePointReward = 0;
	}

	/// <summary>
	/// All fields are ints, so changing the copy never changes the original.
	/// </summary>
	public ALLMasterVersion Copy()
	{
		return new ALLMasterVersion {
			skills = this.skills,
			leaderSkills = this.leaderSkills,
			slateRewards = this.slateRewards,
			badges = this.badges,
			buffs = this.buffs,
			ability = this.ability,
			cogs = this.cogs,
			embs = this.embs,
			purches = this.purches,
			awakenAbility = this.awakenAbility,
			skillEffects = this.skillEffects,
			collabo = this.collabo,
			googlePointReward = this.googlePointReward
		};
	}

	/// <summary>
	/// ローカルバージョン規定の文字列.
	/// 例：{"skills":1,"leaderSkills":1,...,"googlePointReward":1}
	/// </summary>
	public static string GetLocalVersionString(
		int skillVer,
		int leaderSkillVer,
		int slateVer,
		int badgeVer,
		int friendBuffVer,
		int abilityVer,
		int userCogVer,
		int userEmbVer,
		int purchesVer,
		int awakenPowerVer,
		int skillEffectVer,
		int collaboVer,
		int googlePointRewardVer)
	{
		var sb = sb_GetLocalVersionString;
		// Clearing Length drops the text left by the previous call but keeps the buffer's
		// capacity.
		sb.Length = 0;
		sb.Append("{");
		// Only the first pair has no leading comma. Some parameter names differ from their keys:
		// friendBuffVer is written as "buffs", userCogVer as "cogs", and awakenPowerVer as
		// "awakenAbility".
		sb.AppendFormat("\"skills\":{0}", skillVer);
		sb.AppendFormat(",\"leaderSkills\":{0}", leaderSkillVer);
		sb.AppendFormat(",\"slateRewards\":{0}", slateVer);
		sb.AppendFormat(",\"badges\":{0}", badgeVer);
		sb.AppendFormat(",\"buffs\":{0}", friendBuffVer);
		sb.AppendFormat(",\"ability\":{0}", abilityVer);
		sb.AppendFormat(",\"cogs\":{0}", userCogVer);
		sb.AppendFormat(",\"embs\":{0}", userEmbVer);
		sb.AppendFormat(",\"purches\":{0}", purchesVer);
		sb.AppendFormat(",\"awakenAbility\":{0}", awakenPowerVer);
		sb.AppendFormat(",\"skillEffects\":{0}", skillEffectVer);
		sb.AppendFormat(",\"collabo\":{0}", collaboVer);
		sb.AppendFormat(",\"googlePointReward\":{0}", googlePointRewardVer);
		sb.Append("}");
		// ToString returns a separate string, so reusing the builder on the next call does not
		// change a result already returned.
		return sb.ToString();
	}
}

/*
 * Maps lap counts, ids, enum members and flags to sprite name strings, using fixed literals,
 * tables indexed by an integer or enum value, or zero-padded format strings. The gacha methods
 * each reuse one static StringBuilder, clearing it before building and copying the result out with
 * ToString, so a returned string is unaffected by later calls. Lookups that index a table directly
 * with an enum value throw IndexOutOfRangeException for values past the table's end.
 */
using System.Text;

public static class SpriteNameHelper
{
	private static readonly string TAG = "SpriteNameHelper";

	/// <summary>
	/// Indexed by type id; the position in the array, not the text, is the id, so id 4 gives
	/// "ico_type14".
	/// </summary>
	private static string[] names_GetMtypeById = new string[]
	{
		"01",
		"02",
		"03",
		"11",
		"14",
		"13",
		"12",
		"10"
	};

	/// <summary>
	/// Indexed by the HomeDungeonType value; positions 0 and 1 share the same name.
	/// </summary>
	private static string[] names_GetHomeDungeonTitle = new string[]
	{
		"mhd_f_nd",
		"mhd_f_nd",
		"mhd_f_ed",
		"mhd_f_td",
		"mhd_f_sd"
	};

	private static string[] names_GetHomeDungeonButton = new string[]
	{
		"mhd_b_nomal",
		"mhd_b_nomal",
		"mhd_b_event",
		"mhd_b_technical",
		"mhd_b_dojyo"
	};

	private static StringBuilder sb_GetGachaButton = new StringBuilder(32);

	private static StringBuilder sb_GetGachaBg = new StringBuilder(32);

	private static StringBuilder sb_GetGachaTab = new StringBuilder(32);

	private static StringBuilder sb_GetGachaArrow = new StringBuilder(32);

	private static StringBuilder sb_GetGachaLogo = new StringBuilder(32);

	public static class Coop
	{
		public static string GetLapsIcon(int laps)
		{
			// Counts of three or more share the last icon, so 5 laps gives "map_laps03"; zero or
			// negative gives null.
			if (laps <= 0)
			{
				return null;
			}
			if (laps == 1)
			{
				return "map_laps01";
			}
			if (laps == 2)
			{
				return "map_laps02";
			}
			return "map_laps03";
		}

		public static string GetLapsIconLarge(int laps)
		{
			if (laps <= 0)
			{
				return null;
			}
			if (laps == 1)
			{
				return "map_laps01_l";
			}
			if (laps == 2)
			{
				return "map_laps02_l";
			}
			return "map_laps03_l";
		}

		public static string GetWeatherIcon(int weatherId)
		{
			// Pads to four digits: id 7 gives "map_wth0007".
			return string.Format("map_wth{0:D4}", weatherId);
		}

		public static string GetStampIcon(int stampId)
		{
			// Only the last three digits are kept: 12345 gives "345" and 7 gives "007".
			return string.Format("{0:D3}", stampId % 1000);
		}
	}

	public static class Badge
	{
		public static string GetJoint(BadgeKind kind)
		{
			// Uses the enum's numeric value padded to two digits.
			return string.Format("mmk_s_joint{0:D2}", (int)kind);
		}
	}

	public static string RarityStar
	{
		get
		{
			return "mms_star";
		}
	}

	public static string GetAreaSize(int mType)
	{
		// Only type 5 selects the second icon; every other value falls back to the first.
		if (mType == 4)
		{
			return "mhf_icon01";
		}
		if (mType == 5)
		{
			return "mhf_icon02";
		}
		return "mhf_icon01";
	}

	public static string GetAp(bool isNormal)
	{
		return (!isNormal) ? "mbg_icon03" : "mbg_icon02";
	}

	public static string GetFavorite(bool isFavorite)
	{
		return (!isFavorite) ? "mms_b_fav_b" : "mms_b_fav_a";
	}

	public static string GetLvSwitch(bool isLevelMax)
	{
		return (!isLevelMax) ? "mms_lvchange01" : "mms_lvchange02";
	}

	public static string GetGuildStance(GameUtility.GuildStance stance)
	{
		switch (stance)
		{
		case GameUtility.GuildStance.MyPace:
			return "mbg_icon_mypace";
		case GameUtility.GuildStance.Normal:
			return "mbg_icon_normal";
		default:
			return "mbg_icon_active";
		}
	}

	public static string GetLeaderSkill(int lSkill)
	{
		LeaderSkillMasterModel leaderSkill = MasterManager.Instance.GetLeaderSkill(lSkill);
		if (leaderSkill == null)
		{
			// A missing master entry falls back to the same icon as non-static leader skills.
			return "mmi_icon04";
		}
		if (leaderSkill.sType == LeaderSkillType.Static)
		{
			return "mmi_icon05";
		}
		return "mmi_icon04";
	}

	public static string GetAbilityById(int abid)
	{
		// -1 means no ability; other ids are zero-based and shown one-based, so 0 gives
		// "mmi_nicon01".
		if (abid == -1)
		{
			return null;
		}
		return string.Format("mmi_nicon{0:D2}", abid + 1);
	}

	public static string GetAbility(int abid)
	{
		if (abid == -1)
		{
			return null;
		}
		return SpriteNameHelper.GetAbilityById(abid);
	}

	public static string GetMtypeById(int mtypeId)
	{
		// Out-of-range ids return null instead of throwing.
		if (mtypeId < 0 || mtypeId >= SpriteNameHelper.names_GetMtypeById.Length)
		{
			return null;
		}
		return string.Format("ico_type{0}", SpriteNameHelper.names_GetMtypeById[mtypeId]);
	}

	public static string GetLoginRouletteReward(GameUtility.RewardType type)
	{
		// Indexed by the RewardType value; types without their own picture use item 00, position 6
		// gives item 06 and position 7 gives item 05, and a value past 13 throws.
		int[] spriteNumbers = new int[]
		{
			0,
			0,
			1,
			2,
			3,
			4,
			6,
			5,
			0,
			0,
			0,
			0,
			0,
			0
		};
		return string.Format("login_r_item{0:D2}", spriteNumbers[(int)type]);
	}

	public static string GetBattleClass(int cls)
	{
		// Class 0 is shown with the rank 01 sprite, so 0 and 1 both give "mbh_rank01".
		if (cls == 0)
		{
			cls = 1;
		}
		return string.Format("mbh_rank{0:D2}", cls);
	}

	public static string GetHomeDungeonTitle(GameUtility.HomeDungeonType _type)
	{
		// Throws IndexOutOfRangeException for a value of 5 or more.
		return SpriteNameHelper.names_GetHomeDungeonTitle[(int)_type];
	}

	public static string GetHomeDungeonButton(GameUtility.HomeDungeonType _type)
	{
		return SpriteNameHelper.names_GetHomeDungeonButton[(int)_type];
	}

	public static void AppendGachaTabString(StringBuilder sb, GameUtility.GachaTabType tab)
	{
		// Tab types not listed append nothing, leaving the prefix unchanged.
		switch (tab)
		{
		case GameUtility.GachaTabType.Gp:
			sb.Append("n");
			break;
		case GameUtility.GachaTabType.Rare:
			sb.Append("r");
			break;
		case GameUtility.GachaTabType.Event:
			sb.Append("e");
			break;
		case GameUtility.GachaTabType.Extra:
			sb.Append("s");
			break;
		}
	}

	public static string GetGachaButton(GameUtility.GachaId buttonGachaId, bool isAssetBundle)
	{
		// Clearing the shared builder first keeps text from the previous call out of the result.
		SpriteNameHelper.sb_GetGachaButton.Length = 0;
		SpriteNameHelper.sb_GetGachaButton.Append("mg_");
		switch (buttonGachaId)
		{
		case GameUtility.GachaId.NormalAndroid:
			SpriteNameHelper.sb_GetGachaButton.Append("bn01");
			break;
		case GameUtility.GachaId.RareAndroid:
			SpriteNameHelper.sb_GetGachaButton.Append("br01");
			break;
		case GameUtility.GachaId.Rare11Android:
			SpriteNameHelper.sb_GetGachaButton.Append("brs01");
			break;
		case GameUtility.GachaId.SpecialAndroid:
			SpriteNameHelper.sb_GetGachaButton.Append("be01");
			break;
		case GameUtility.GachaId.Special11Android:
			SpriteNameHelper.sb_GetGachaButton.Append("bes01");
			break;
		case GameUtility.GachaId.ExtraAndroid:
			SpriteNameHelper.sb_GetGachaButton.Append("bs01");
			break;
		}
		// An id not in the switch still gets this suffix, giving just "mg_d" or "mg_u"; it is "u"
		// when isAssetBundle is true and "d" otherwise.
		SpriteNameHelper.sb_GetGachaButton.Append((!isAssetBundle) ? "d" : "u");
		return SpriteNameHelper.sb_GetGachaButton.ToString();
	}

	public static string GetGachaBg(GameUtility.GachaTabType tab, bool isAssetBundle)
	{
		SpriteNameHelper.sb_GetGachaBg.Length = 0;
		SpriteNameHelper.sb_GetGachaBg.Append("mg_");
		switch (tab)
		{
		case GameUtility.GachaTabType.Gp:
			SpriteNameHelper.sb_GetGachaBg.Append("bgn01");
			break;
		case GameUtility.GachaTabType.Rare:
			SpriteNameHelper.sb_GetGachaBg.Append("bgr01");
			break;
		case GameUtility.GachaTabType.Event:
			SpriteNameHelper.sb_GetGachaBg.Append("bge01");
			break;
		case GameUtility.GachaTabType.Extra:
			// Without asset bundles the Extra tab reuses the Event background, giving "mg_bge01d".
			SpriteNameHelper.sb_GetGachaBg.Append((!isAssetBundle) ? "bge01" : "bgs01");
			break;
		}
		SpriteNameHelper.sb_GetGachaBg.Append((!isAssetBundle) ? "d" : "u");
		return SpriteNameHelper.sb_GetGachaBg.ToString();
	}

	public static string GetGachaTab(GameUtility.GachaTabType tab, int tabCount, bool isAssetBundle)
	{
		SpriteNameHelper.sb_GetGachaTab.Length = 0;
		SpriteNameHelper.sb_GetGachaTab.Append("mg_");
		switch (tab)
		{
		case GameUtility.GachaTabType.Gp:
			SpriteNameHelper.sb_GetGachaTab.Append("tabn0");
			break;
		case GameUtility.GachaTabType.Rare:
			SpriteNameHelper.sb_GetGachaTab.Append("tabr0");
			break;
		case GameUtility.GachaTabType.Event:
			SpriteNameHelper.sb_GetGachaTab.Append("tabe0");
			break;
		case GameUtility.GachaTabType.Extra:
			SpriteNameHelper.sb_GetGachaTab.Append("tabs0");
			break;
		}
		// Four tabs select variant 3, any other count variant 1; unlike the other gacha names only
		// the asset-bundle form gets a suffix, so Rare with four tabs gives "mg_tabr03u" or
		// "mg_tabr03".
		if (tabCount == 4)
		{
			SpriteNameHelper.sb_GetGachaTab.Append("3");
		}
		else
		{
			SpriteNameHelper.sb_GetGachaTab.Append("1");
		}
		if (isAssetBundle)
		{
			SpriteNameHelper.sb_GetGachaTab.Append("u");
		}
		return SpriteNameHelper.sb_GetGachaTab.ToString();
	}

	public static string GetGachaArrow(GameUtility.GachaTabType tab, bool isAssetBundle)
	{
		SpriteNameHelper.sb_GetGachaArrow.Length = 0;
		SpriteNameHelper.sb_GetGachaArrow.Append("mg_b");
		// Event with isAssetBundle true builds "mg_be_label01u".
		SpriteNameHelper.AppendGachaTabString(SpriteNameHelper.sb_GetGachaArrow, tab);
		SpriteNameHelper.sb_GetGachaArrow.Append("_label01");
		SpriteNameHelper.sb_GetGachaArrow.Append((!isAssetBundle) ? "d" : "u");
		return SpriteNameHelper.sb_GetGachaArrow.ToString();
	}

	public static string GetGachaLogo(GameUtility.GachaTabType tab, bool isAssetBundle)
	{
		SpriteNameHelper.sb_GetGachaLogo.Length = 0;
		SpriteNameHelper.sb_GetGachaLogo.Append("mg_b");
		// Same pattern as the arrow: Gp without asset bundles gives "mg_bn_logo01d".
		SpriteNameHelper.AppendGachaTabString(SpriteNameHelper.sb_GetGachaLogo, tab);
		SpriteNameHelper.sb_GetGachaLogo.Append("_logo01");
		SpriteNameHelper.sb_GetGachaLogo.Append((!isAssetBundle) ? "d" : "u");
		return SpriteNameHelper.sb_GetGachaLogo.ToString();
	}
}

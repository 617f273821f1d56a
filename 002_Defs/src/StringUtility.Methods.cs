//***********************************************************
// 文字列ユーティリティ：報酬などの文言を組み立てる
//***********************************************************
using System.Text;

public static partial class StringUtility
{
	// 報酬を受け取ったときの文言
	public static readonly string REWARD_GET_FORMAT = "{0} {1}をGET!";
	/// <summary>
	/// Used by GetRewardGetMessage when the reward's count text is null or empty, so only the name
	/// shows.
	/// </summary>
	public static readonly string REWARD_GET_NAME_ONLY_FORMAT = "{0}をGET!";
	// A property, so that it reads REWARD_TYPE_DUNGEON_GET whichever file of the class is initialized first.
	public static string REWARD_DUNGEON_GET_FORMAT => "{0}を" + REWARD_TYPE_DUNGEON_GET;

	/// <summary>
	/// 報酬の名前
	/// </summary>
	public static string GetRewardName(GameUtility.RewardType type)
	{
		// Gacha and MissionGacha share one name; a type not listed here falls through to an empty
		// string.
		switch (type)
		{
		case GameUtility.RewardType.Coin: return REWARD_TYPE_COIN;
		case GameUtility.RewardType.Stone: return REWARD_TYPE_STONE;
		case GameUtility.RewardType.Crystal: return REWARD_TYPE_CRYSTAL;
		case GameUtility.RewardType.Monster: return REWARD_TYPE_MONSTER;
		case GameUtility.RewardType.BTicket: return REWARD_TYPE_BTICKET;
		case GameUtility.RewardType.StaDrug: return REWARD_TYPE_STA_DRUG;
		case GameUtility.RewardType.ApDrug: return REWARD_TYPE_AP_DRUG;
		case GameUtility.RewardType.BoxExpander: return REWARD_TYPE_BOX_EXPANDER;
		case GameUtility.RewardType.Dungeon: return REWARD_TYPE_DUNGEON;
		case GameUtility.RewardType.Gacha: return REWARD_TYPE_GACHA;
		case GameUtility.RewardType.MissionGacha: return REWARD_TYPE_GACHA;
		case GameUtility.RewardType.PremiumGacha: return REWARD_TYPE_PREMIUM_GACHA;
		case GameUtility.RewardType.Point: return REWARD_TYPE_POINT;
		case GameUtility.RewardType.Bp: return REWARD_TYPE_BP;
		}
		return string.Empty;
	}

	/// <summary>
	/// 報酬を受け取ったときの文言（名前と数）
	/// </summary>
	public static string GetRewardGetMessage(GameUtility.RewardType type, int cnt)
	{
		// A dungeon reward ignores cnt and is named by REWARD_TYPE_DUNGEON inside its own dungeon
		// format.
		if (type == GameUtility.RewardType.Dungeon)
		{
			return string.Format(REWARD_DUNGEON_GET_FORMAT, REWARD_TYPE_DUNGEON);
		}
		// The count text comes from GameUtility; when it is null or empty the message drops the
		// number instead of showing a blank slot.
		string number = GameUtility.GetRewardItemNumber(type, cnt, true);
		if (string.IsNullOrEmpty(number))
		{
			return string.Format(REWARD_GET_NAME_ONLY_FORMAT, GetRewardName(type));
		}
		return string.Format(REWARD_GET_FORMAT, GetRewardName(type), number);
	}

	/// <summary>
	/// 時刻の「時」（5 なら "5時"）
	/// </summary>
	public static string GetHour(int hour)
	{
		return hour + TIME_HOUR;
	}

	/// <summary>
	/// ランキングバトルのクラスの表記。クラス 0 はクラス 1 と同じ（SpriteNameHelper.GetBattleClass）。
	/// </summary>
	public static string GetBattleClass(int cls)
	{
		// Negative classes read as 1 too: -2 gives "1", while 4 gives "4".
		return ((cls <= 0) ? 1 : cls).ToString();
	}

	/// <summary>
	/// JSON の文字列の中に書けるようにする（\ と " と制御文字をエスケープ）。null は空文字。
	/// </summary>
	public static string ValidateJsonEscape(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		// Eight spare chars is only a starting capacity; the builder grows when more escapes are
		// added.
		StringBuilder sb = new StringBuilder(text.Length + 8);
		// Each char is read once from the input, so backslashes written by an escape are never
		// escaped again.
		foreach (char c in text)
		{
			switch (c)
			{
			case '\\': sb.Append("\\\\"); break;
			case '"': sb.Append("\\\""); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			default:
				if (c < ' ')
				{
					sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					sb.Append(c);
				}
				break;
			}
		}
		return sb.ToString();
	}
}

//***********************************************************
// ゲームユーティリティ
//***********************************************************
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static partial class GameUtility
{
	/// <summary>
	/// ゲームが開くページのアドレス。アドレスはコードに持たず、シーン（起動）が設定する。
	/// </summary>
	public static string URL_HELP = string.Empty;

	public static string URL_NEWS = string.Empty;

	public static string URL_RULES = string.Empty;

	public static string URL_POLICY = string.Empty;

	public static string URL_PRIVACY_POLICY = string.Empty;

	public static string URL_FAQ = string.Empty;

	public static string URL_SHIKIN = string.Empty;

	public static string URL_TOKUSHOHO = string.Empty;

	public static string URL_COOP_MAP = string.Empty;

	public static string URL_REVIEW_SITE = string.Empty;

	public static string URL_GOOGLE_PLAY = string.Empty;

	/// <summary>再起動（ストア）ページ</summary>
	public static string REBOOT_URL = string.Empty;

	/// <summary>攻略サイト。StringUtility.ETC_CONQUEST_INFOS と同じ並び。</summary>
	public static string[] URL_CONQUEST_SITES = new string[] { string.Empty, string.Empty, string.Empty };

	/// <summary>広告計測の ID とキー</summary>
	public static int APP_ID;

	public static string APP_KEY = string.Empty;

	/// <summary>
	/// Zero marks an empty deck slot in GetMonCnt. It is also the failure result of UserIdDecode
	/// and the bound IsValidUid compares against.
	/// </summary>
	public const int INVALID_UID = 0;

	public const int INVALID_MAIL_ID = 0;

	/// <summary>フロアの魔女（詳細のないモンスター）</summary>
	public const int INVALID_UNIT_ID = 9999999;

	/// <summary>サーバーの uid を持たないユニットの uid はここから負の側に振る</summary>
	public const int UNIT_SUID_BEGIN = int.MinValue / 2;

	/// <summary>
	/// Built from year, month and day only, so its Kind is Unspecified.
	/// </summary>
	public static readonly DateTime VERY_OLD_DATE_TIME = new DateTime(1970, 1, 1);

	/// <summary>日付が変わる時刻</summary>
	public const int DATE_LINE = 4;

	public const int CHECK_UPDATE_INTERVAL = 30;

	public const float CHECK_UPDATE_TIMEOUT = 10f;

	public const int CACHE_TIME_ACHIEVEMENT = 5;

	public const int CACHE_TIME_MAIL = 1;

	public const string DISK_FULL_SEARCH = "Disk full";

	public const int COIN_COUNT_MAX = 999999999;

	public const int COIN_COUNT_LIMIT = 999999999;

	public const int SCOIN_COUNT_MAX = 9999999;

	public const int MSTONE_COUNT_MAX = 99999;

	public const int POINT_COUNT_MAX = 9999999;

	public const int VS_TICKET_COUNT_MAX = 999;

	public const int STA_DRUG_NUM_MAX = 999;

	public const int STA_DRUG_NUM_MAX_IN_VIEW = 99;

	public const int AP_DRUG_NUM_MAX = 999;

	public const int AP_DRUG_NUM_MAX_IN_VIEW = 99;

	public const int EXT_MONSTER_BOX_NUM = 5;

	public const int EXT_MONSTER_BOX_LIMIT = 1000;

	public const int MAIL_NUM_MAX = 200;

	public const int MISSION_NUM_MAX = 200;

	public const int COST_EXT_MONSTER_BOX_STONE = 1;

	public const int COST_RECOVER_STAMINA_STONE = 1;

	public const int COST_RECOVER_AP_STONE = 1;

	public const int COST_RANKINGBATTLE_STONE = 1;

	public const int COST_POINT_GACHA = 200;

	/// <summary>ギルドバトルの AP の最大</summary>
	public const int AP_NUM_MAX = 3;

	/// <summary>AP が 1 回復する分数</summary>
	public const int ApRecoverDuration = 60;

	public const int GvmComboEffectiveTime = 10;

	public const int OVER_KILL_BUFF = 2;

	/// <summary>
	/// A single-bit flag; test it with (status &amp; GuildStatusJoining) != 0.
	/// </summary>
	public const int GuildStatusJoining = 1 << 0;

	/// <summary>ランキングバトルのベット数。ストーンベットは BetStoneTicketNum 枚分。</summary>
	public static readonly int[] BetCounts = new int[] { 1, 2, 3 };

	/// <summary>
	/// ClampBetCount uses this table instead of BetCounts during BP fever, so only a bet of 1 is
	/// possible then.
	/// </summary>
	public static readonly int[] BpFeverBetCounts = new int[] { 1 };

	/// <summary>
	/// ClampBetCount treats a bet equal to this value as the stone bet. Outside fever, and without
	/// a reset request, it leaves that bet unchanged.
	/// </summary>
	public const int BetStoneTicketNum = 5;

	public const int BP_FEVER_BONUS_MULTIPLE = 4;

	public const int MaxBattleClass = 10;

	public const int EXPLORE_NUM_MAX = 3;

	public static readonly int[] EXPLORE_UNLOCK_RANK = new int[] { 1, 20, 50 };

	public const int EVOLUTION_MATERIAL_NUM_MAX = 5;

	public const int EVO_PACK_NUM = 3;

	public const int SUB_ATTR_LV_MAX = 4;

	public const int NOVICE_BOOST_LV = 30;

	/// <summary>最初のダンジョン（チュートリアル）</summary>
	public const int TutorialDungeon = 1000001;

	public const int REVIEW_DIALOG_DUNGEON_ID = 1000003;

	/// <summary>[n]: クリアすると [n + 1] の技巧派ダンジョンが開くダンジョン</summary>
	public static readonly int[] TECHNICAL_DUNGEON_UNLOCK_IDS = new int[] { 1000005, 1300001, 1000010, 1300002 };

	/// <summary>技巧派条件の prm1 がこの値なら「禁止」、それ以外は「のみ」</summary>
	public const int TECHNICAL_CONDITION_DISABLE = 1;

	public const int UI_INFO_BAR_RELEASED_DUNGEON_NUM_MAX = 5;

	public const int LOGIN_BONUS_INTRUDER_UNIT_ID = 3000001;

	public const int BattleStageId = 9001;

	public const int GVMStageId = 9002;

	public const int BATTLE_MUSIC_ID = 90;

	public const int GVM_MUSIC_ID = 91;

	public const int UNIT_MAX_NUM = 5;

	public const int LeaderSkillNumMax = 3;

	public const int UnitAllSkillNumMax = 4;

	public const int MaxCombo = 99;

	public const int MaxComboUnit = 8;

	public const int SkillDecTurn = 1;

	public const int WarningZanTurn = 3;

	public const long PlayerMaxHp = 99999999L;

	public const long EnemyMaxHp = 999999999999L;

	public const long CountStopValue = 999999999999999L;

	public const long CountStopDamageValue = 99999999999L;

	/// <summary>HP の残りがこの割合より少ないとゲージが点滅する</summary>
	public const float DodgeUpHpRate = 0.2f;

	/// <summary>フィールドオブジェクトの位置でこれ以上は 1 マスを指す</summary>
	public const int FIELDOBJ_POS_OFFSET = 100;

	public const float PARTYSKILL_EFF_DELAY = 0.6f;

	public const float PARTYSKILL_USER_EFF_DELAY = 0.6f;

	public const float MENU_UNIT_ANIM_SCALE = 0.8f;

	public const float INFOMATION_BAR_CUTIN_TIME = 0.3f;

	public const float INFOMATION_BAR_SCROLL_SPEED = 120f;

	public const float INFOMATION_BAR_WAIT_TIME = 3f;

	public const float INFOMATION_BAR_LEFT_HAND_ASPECT = 0.25f;

	/// <summary>スキルの optionbit</summary>
	public const int SKILL_OPTBIT_MELEE_DAMAGE = 1 << 0;

	/// <summary>
	/// The SKILL_OPTBIT_ constants take bits 0 through 7, one each (values 1 to 128), so several
	/// can be combined in one optionbit and tested with &amp;.
	/// </summary>
	public const int SKILL_OPTBIT_REVERSE_TARGET = 1 << 1;

	public const int SKILL_OPTBIT_TRAP_ONUNIT = 1 << 2;

	public const int SKILL_OPTBIT_SPECIAL_EFFECT_JUDGE = 1 << 3;

	public const int SKILL_OPTBIT_RELIEF_PENETRATION = 1 << 4;

	public const int SKILL_OPTBIT_IGNORE_BUFF = 1 << 5;

	public const int SKILL_OPTBIT_BARRIER_BREAK = 1 << 6;

	public const int SKILL_OPTBIT_CHARGE_USE_DOUBLESKILL = 1 << 7;

	public const string AssetBundleExt = ".unity3d";

	/// <summary>アプリに同梱のアセットバンドル（バージョン 0）の場所</summary>
	public static string LocalAssetBundlePath
	{
		get { return "file://" + Application.dataPath + "/AssetBundles"; }
	}

	/// <summary>Dir の順（上、下、左、右）</summary>
	public static readonly Vector3[] DIR_VECTOR3 = new Vector3[]
	{
		Vector3.up,
		Vector3.down,
		Vector3.left,
		Vector3.right,
	};

	/// <summary>
	/// Dir の順の矢印の向き（z 軸の回転）。下向きの矢印を、対象の上からは下へ、下からは上へ、
	/// 左からは右へ、右からは左へ向ける。
	/// </summary>
	public static readonly Vector3[] DIR_LOTATION = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 180f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, 270f),
	};

	/// <summary>DialogPosition の順のチュートリアルダイアログの位置</summary>
	public static readonly Vector3[] TutorialDialogPosition = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, -220f, 0f),
	};

	/// <summary>DialogButtonColorType の順のボタンの絵</summary>
	public static readonly string[] ImageDialogButtonColorSpriteName = new string[]
	{
		"mhf_balloon03",
		"mhf_balloon04",
		"mhf_balloon05",
	};

	/// <summary>属性の色（Attr の 0 から 4）</summary>
	public static readonly Color[] AttrColorTable = new Color[]
	{
		new Color32(255, 96, 64, 255),
		new Color32(64, 160, 255, 255),
		new Color32(96, 208, 64, 255),
		new Color32(255, 232, 96, 255),
		new Color32(176, 96, 255, 255),
	};

	/// <summary>ギルドバトルの 2 本目以降のゲージの色</summary>
	public static readonly Color[] AttrGvmColorTable = new Color[]
	{
		new Color32(192, 48, 32, 255),
		new Color32(32, 96, 192, 255),
		new Color32(48, 144, 32, 255),
		new Color32(208, 176, 32, 255),
		new Color32(112, 48, 192, 255),
	};

	/// <summary>HP アップで重なるゲージ（1 本目から）の色</summary>
	public static readonly Color[][] AttrColorTableHpUp = new Color[][]
	{
		new Color[]
		{
			new Color32(255, 160, 128, 255),
			new Color32(128, 200, 255, 255),
			new Color32(160, 240, 128, 255),
			new Color32(255, 248, 160, 255),
			new Color32(208, 160, 255, 255),
		},
		new Color[]
		{
			new Color32(255, 208, 192, 255),
			new Color32(192, 232, 255, 255),
			new Color32(208, 255, 192, 255),
			new Color32(255, 255, 208, 255),
			new Color32(232, 208, 255, 255),
		},
	};

	/// <summary>
	/// 数字のグラデーションの位置 [属性, x/y]。5 行目は属性なし。
	/// </summary>
	public static readonly int[,] AttrGradieTable = new int[,]
	{
		{ 2, 0 },
		{ 3, 0 },
		{ 5, 0 },
		{ 6, 0 },
		{ 8, 0 },
		{ 7, 0 },
	};

	/// <summary>
	/// 条件が偽ならエラーを記録する（処理は続ける）
	/// </summary>
	public static void Assert(bool condition, string tag, string message)
	{
		if (!condition)
		{
			// For example, tag "Net" and message "x" log "[Net] Assert: x" as an error.
			Debug.LogError(string.Format("[{0}] Assert: {1}", tag, message));
		}
	}

	/// <summary>
	/// 起きてはならないことを記録する（処理は続ける）
	/// </summary>
	public static void FatalError(string tag, string message)
	{
		Debug.LogError(string.Format("[{0}] Fatal: {1}", tag, message));
	}

	public static void ChangeLayersRecursively(GameObject obj, string layerName)
	{
		// LayerMask.NameToLayer returns -1 for a name that is not defined, and that value is
		// passed on unchanged.
		ChangeLayersRecursively(obj, LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// obj とその子孫すべてのレイヤーを変える
	/// </summary>
	public static void ChangeLayersRecursively(GameObject obj, int layer)
	{
		if (obj == null)
		{
			return;
		}
		// The object is set before its children, and each child recurses, so every descendant at
		// any depth gets the layer.
		obj.layer = layer;
		// Enumerating a Transform yields only its direct children; the recursion reaches the
		// deeper levels.
		foreach (Transform child in obj.transform)
		{
			ChangeLayersRecursively(child.gameObject, layer);
		}
	}

	public static T[] CopyArray<T>(T[] src)
	{
		if (src == null)
		{
			return null;
		}
		// Array.Clone is shallow: the array is new, but reference-type elements are shared with
		// src.
		return (T[])src.Clone();
	}

	public static T[,] Copy2Array<T>(T[,] src)
	{
		if (src == null)
		{
			return null;
		}
		return (T[,])src.Clone();
	}

	/// <summary>
	/// dst が同じ大きさなら dst に写して返し、違えば新しく作る
	/// </summary>
	public static T[,] Copy2ArrayWithoutAlloc<T>(T[,] src, T[,] dst)
	{
		if (src == null)
		{
			return null;
		}
		// Both dimensions must match. A dst of the same total length but another shape still gets
		// a fresh clone, so callers must use the returned array rather than assume dst was filled.
		if (dst == null || dst.GetLength(0) != src.GetLength(0) || dst.GetLength(1) != src.GetLength(1))
		{
			return (T[,])src.Clone();
		}
		// Array.Copy walks a 2D array in row-major order, so with equal shapes every [i, j] lands
		// in the same [i, j] of dst.
		Array.Copy(src, dst, src.Length);
		return dst;
	}

	/// <summary>
	/// 前後の空白（全角を含む）と改行を取り除く。null は空文字。
	/// </summary>
	public static string TrimString(string text)
	{
		if (text == null)
		{
			return string.Empty;
		}
		// Trim removes Unicode white space at both ends, which includes the full-width space. The
		// Replace calls then drop CR and LF anywhere, so " a\r\nb " becomes "ab", while an inner
		// space stays.
		return text.Trim().Replace("\r", string.Empty).Replace("\n", string.Empty);
	}

	/// <summary>
	/// 小文字の 16 進の MD5
	/// </summary>
	public static string MD5(string text)
	{
		using (var md5 = System.Security.Cryptography.MD5.Create())
		{
			// Null is hashed as the empty string. The text is encoded as UTF-8, and each of the 16
			// hash bytes becomes two lowercase hex digits, giving 32 characters.
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			var sb = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// 名前に使えない文字列か（空、制御文字、JSON や表示の書式に使う文字を含む）
	/// </summary>
	public static bool IsNgWord(string word)
	{
		if (string.IsNullOrEmpty(TrimString(word)))
		{
			return true;
		}
		// The loop runs on the untrimmed word. So "\tabc" passes the trim check as "abc" but is
		// still rejected for the leading tab, which is a control character.
		foreach (char c in word)
		{
			if (char.IsControl(c) || c == '^' || c == '"' || c == '\\' || c == '<' || c == '>')
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 画面に出すコードのけた数（UserIdDialogController は 9 けたで表示する）。
	/// コードは ID を 8 けたの中で混ぜた数の後ろに、打ち間違いを見つける 1 けたを付けたもの。
	/// </summary>
	private const int USER_ID_CODE_DIGITS = 9;

	/// <summary>
	/// Ids from 1 to 99999999 are mixed within this 8-digit range before the check digit is
	/// appended.
	/// </summary>
	private const int USER_ID_CODE_MOD = 100000000;

	/// <summary>USER_ID_CODE_MOD と互いに素な掛ける数と、その逆数（mod USER_ID_CODE_MOD）</summary>
	private const long USER_ID_CODE_MUL = 43046721;

	/// <summary>
	/// USER_ID_CODE_MUL times this value is 1 modulo USER_ID_CODE_MOD, which lets UserIdDecode undo
	/// the multiplication.
	/// </summary>
	private const long USER_ID_CODE_INV = 18623681;

	/// <summary>
	/// Added after the multiplication in UserIdEncode and subtracted again in UserIdDecode.
	/// </summary>
	private const long USER_ID_CODE_ADD = 24681357;

	/// <summary>
	/// 8 けたの数のチェック数字（けたに交互に 3 と 1 を掛けた和を 10 の倍数にする数）
	/// </summary>
	private static int UserIdCheckDigit(long value)
	{
		int sum = 0;
		for (int i = 0; i < USER_ID_CODE_DIGITS - 1; i++)
		{
			// Digits are read from the lowest, with i from 0 to 7, and odd positions weigh 3. For
			// 67728078 the sum is 8 + 7*3 + 0 + 8*3 + 2 + 7*3 + 7 + 6*3 = 101, so the digit is (10
			// - 1) % 10 = 9.
			int digit = (int)(value % 10);
			value /= 10;
			sum += ((i % 2) == 1) ? digit * 3 : digit;
		}
		// The outer % 10 maps a sum that is already a multiple of 10 to 0 instead of 10.
		return (10 - sum % 10) % 10;
	}

	/// <summary>
	/// ユーザー ID をプレイヤーに見せるコード（9 けたまで）にする。UserIdDecode がもとに戻す。
	/// 0 以下や 8 けたを超える ID はコードにできないのでそのまま返す。
	/// </summary>
	public static int UserIdEncode(int userId)
	{
		if (userId <= 0 || USER_ID_CODE_MOD <= userId)
		{
			return userId;
		}
		// USER_ID_CODE_MUL is a long, so the product is computed in 64 bits and cannot overflow.
		// For userId 1: 43046721 + 24681357 = 67728078, check digit 9, code 677280789, which still
		// fits an int.
		long mixed = (userId * USER_ID_CODE_MUL + USER_ID_CODE_ADD) % USER_ID_CODE_MOD;
		return (int)(mixed * 10 + UserIdCheckDigit(mixed));
	}

	/// <summary>
	/// プレイヤーが入力したコードをユーザー ID に戻す。コードにならない数（負、けたが多い、
	/// チェック数字が合わない）は INVALID_UID。
	/// </summary>
	public static int UserIdDecode(int code)
	{
		// Codes have at most 9 digits. The 10L keeps the bound 1000000000 in long arithmetic.
		if (code < 0 || USER_ID_CODE_MOD * 10L <= code)
		{
			return INVALID_UID;
		}
		long mixed = code / 10;
		// Changing any one digit moves the weighted sum by d or 3d for d from 1 to 9, which is
		// never a multiple of 10, so a single mistyped digit is rejected.
		if (code % 10 != UserIdCheckDigit(mixed))
		{
			return INVALID_UID;
		}
		// Subtracting the offset can go negative; adding USER_ID_CODE_MOD before the second %
		// keeps the value in 0 to 99999999. Continuing the example: 677280789 gives mixed
		// 67728078, then 43046721, and times the inverse modulo 10^8 that gives 1.
		long value = ((mixed - USER_ID_CODE_ADD) % USER_ID_CODE_MOD + USER_ID_CODE_MOD) % USER_ID_CODE_MOD;
		return (int)(value * USER_ID_CODE_INV % USER_ID_CODE_MOD);
	}

	/// <summary>
	/// 入力中のユーザー ID（コード）の文字列として受け付けるか。数字だけで 9 けたまで。
	/// </summary>
	public static bool IsValidUserIdString(string text)
	{
		// Nine characters is the longest a code can be. Any nine-digit string is below
		// int.MaxValue, so it fits in an int.
		if (string.IsNullOrEmpty(text) || USER_ID_CODE_DIGITS < text.Length)
		{
			return false;
		}
		foreach (char c in text)
		{
			if (c < '0' || '9' < c)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 移行コードの文字列として受け付けるか。英数字だけ。
	/// </summary>
	public static bool IsValidMdCodeString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		foreach (char c in text)
		{
			// Only ASCII letters and digits pass, so full-width or accented letters fail. There is
			// no length limit beyond being non-empty.
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
			{
				return false;
			}
		}
		return true;
	}

	public static bool IsValidUid(int uid)
	{
		// Only positive ids pass. Local units numbered downward from UNIT_SUID_BEGIN are negative
		// and fail.
		return INVALID_UID < uid;
	}

	/// <summary>
	/// サーバーとやりとりする日時の書式。保存するときは先頭 12 文字（分まで）に切り詰めることがある
	/// （UserAchievedMisModel）ので、数字だけで大きい単位から並べる。
	/// </summary>
	private const string DATE_FORMAT = "yyyyMMddHHmmss";

	/// <summary>
	/// 読める日時の書式。先頭 12 文字に切り詰めたもの、区切りのある書式も読む。
	/// </summary>
	private static readonly string[] DATE_FORMATS = new string[]
	{
		DATE_FORMAT,
		"yyyyMMddHHmm",
		"yyyy-MM-dd HH:mm:ss",
		"yyyy/MM/dd HH:mm:ss",
		"yyyy-MM-dd HH:mm",
		"yyyy/MM/dd HH:mm",
		"yyyy-MM-dd",
		"yyyy/MM/dd",
	};

	/// <summary>
	/// サーバーの日時の文字列を読む。空なら DateTime.MinValue。
	/// </summary>
	public static DateTime ParseDate(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return DateTime.MinValue;
		}
		DateTime result;
		// The exact formats are tried with the invariant culture. A 14-digit server string, its
		// 12-digit form cut at minutes, and the dash or slash forms all parse, and white space
		// around the text is allowed.
		if (DateTime.TryParseExact(text, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
		{
			return result;
		}
		// Any other text goes to DateTime.Parse, which throws FormatException when it cannot read
		// the text. AdjustToUniversal converts to UTC when the text carries zone information.
		return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal);
	}

	/// <summary>
	/// 日時をサーバーの書式の文字列にする
	/// </summary>
	public static string ParseDate(DateTime time)
	{
		// Writes the 14-digit form that the first entry of DATE_FORMATS reads back.
		return time.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// 数字の日時を読む。12 けたまでは DateTimeToYYMMDDhhmmss の書式、それより長いものはサーバーの書式。
	/// </summary>
	public static DateTime ParseDate(long digits)
	{
		// Values below 10^12 have at most 12 digits and are zero-padded to 12, which restores a
		// leading 0 in the two-digit year. Longer values must match DATE_FORMAT's 14 digits.
		// Either path throws FormatException when the digits do not form a valid time.
		if (digits < 1000000000000L)
		{
			return DateTime.ParseExact(digits.ToString("D12"), "yyMMddHHmmss", CultureInfo.InvariantCulture);
		}
		return DateTime.ParseExact(digits.ToString(), DATE_FORMAT, CultureInfo.InvariantCulture);
	}

	public static string DateTimeToYYMMDDhhmmss(DateTime time)
	{
		// The 12-digit form that ParseDate(long) reads once it has been stored as a number.
		return time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// サーバーの時刻の数値（1970 年からのミリ秒）
	/// </summary>
	private static DateTime FromUnixMilliseconds(long msec)
	{
		// The result is in the device's local time zone, not UTC.
		return DateTimeOffset.FromUnixTimeMilliseconds(msec).LocalDateTime;
	}

	/// <summary>
	/// 1970 年からのミリ秒を日付の文字列にする
	/// </summary>
	public static string ToDateString(long msec)
	{
		return FromUnixMilliseconds(msec).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// beginAt から endAt の前まで（文字列が空ならその側は限りなし）に now が入っているか
	/// </summary>
	public static bool IsInPeriod(string beginAt, string endAt, DateTime now)
	{
		// Both bounds are parsed on each call. Now equal to beginAt counts as inside, and now
		// equal to endAt counts as outside.
		if (!string.IsNullOrEmpty(beginAt) && now < ParseDate(beginAt))
		{
			return false;
		}
		if (!string.IsNullOrEmpty(endAt) && ParseDate(endAt) <= now)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// begin から end の前までに now が入っているか。DateTime.MinValue の終わりは限りなし。
	/// </summary>
	public static bool IsInPeriod(DateTime begin, DateTime end, DateTime now)
	{
		// Passing DateTime.MinValue as begin also opens the start, since every now is at or after
		// it. ParseDate gives MinValue for an empty string.
		return begin <= now && (end == DateTime.MinValue || now < end);
	}

	/// <summary>
	/// from から to を向く角度（度、x 軸から反時計回り）
	/// </summary>
	public static float GetAngle(Vector3 from, Vector3 to)
	{
		// Atan2 gives -180 to 180. From (0,0) to (0,1) the angle is 90, and to (0,-1) it is -90.
		// ValidateDegree then brings the value into 0 to 360.
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// 角度を 0 から 360 に入れる
	/// </summary>
	public static float ValidateDegree(float degree)
	{
		// The limits are inclusive at both ends, so 360 stays 360 and 0 stays 0. For example, -90
		// becomes 270 and 725 becomes 5.
		while (degree > 360f)
		{
			degree -= 360f;
		}
		while (degree < 0f)
		{
			degree += 360f;
		}
		return degree;
	}

	/// <summary>
	/// start から end まで、off を制御点とする 2 次の曲線の t（0 から 1）の位置
	/// </summary>
	public static Vector3 BSplineCurve(Vector3 start, Vector3 end, Vector3 off, float t)
	{
		float u = 1f - t;
		// Quadratic Bézier form with weights u², 2ut and t². For example, t = 0.5 gives 0.25*start
		// + 0.5*off + 0.25*end. The curve passes through start and end but not through off.
		return u * u * start + 2f * u * t * off + t * t * end;
	}

	/// <summary>
	/// 点 c から線分 ab への最も近い点 d と、その位置 t（0 から 1）。
	/// 線分の内側（両端を除く）に垂線が落ちるなら true。
	/// </summary>
	public static bool ClosestPtPointSegment(Vector3 c, Vector3 a, Vector3 b, out float t, out Vector3 d)
	{
		Vector3 ab = b - a;
		float denom = Vector3.Dot(ab, ab);
		// A zero-length segment has no direction, so d falls back to a with t = 0 and the result
		// is false.
		if (denom <= 0f)
		{
			t = 0f;
			d = a;
			return false;
		}
		// t is the projection of c onto ab as a fraction of its length. With a = (0,0,0) and b =
		// (10,0,0), c = (4,3,0) gives t = 0.4, d = (4,0,0) and true. c = (15,3,0) gives t = 1.5,
		// clamped to 1, d = b and false.
		t = Vector3.Dot(c - a, ab) / denom;
		bool inside = 0f < t && t < 1f;
		t = Mathf.Clamp01(t);
		d = a + t * ab;
		return inside;
	}

	/// <summary>
	/// 3x3 の範囲の [col, row]（0 から 2）の方向
	/// </summary>
	public static MoveDir GetDir(int col, int row)
	{
		// The table is built on every call. Its first index selects a row as written, so col 0 is
		// the top band. GetDir(0, 2) is TR, GetDir(2, 0) is BL, and [1, 1] is None.
		MoveDir[,] table =
		{
			{ MoveDir.TL, MoveDir.T, MoveDir.TR },
			{ MoveDir.L, MoveDir.None, MoveDir.R },
			{ MoveDir.BL, MoveDir.B, MoveDir.BR },
		};
		if (col < 0 || 2 < col || row < 0 || 2 < row)
		{
			return MoveDir.None;
		}
		return table[col, row];
	}

	public static MoveDir GetInvertDir(MoveDir dir)
	{
		switch (dir)
		{
		case MoveDir.L: return MoveDir.R;
		case MoveDir.R: return MoveDir.L;
		case MoveDir.T: return MoveDir.B;
		case MoveDir.B: return MoveDir.T;
		case MoveDir.TL: return MoveDir.BR;
		case MoveDir.BR: return MoveDir.TL;
		case MoveDir.TR: return MoveDir.BL;
		case MoveDir.BL: return MoveDir.TR;
		}
		// None, and any value not listed, maps to None.
		return MoveDir.None;
	}

	/// <summary>
	/// 編成は 1 スロット 4 ビットで並び位置を詰めた値（既定 0x3210 は並び替えなし）
	/// </summary>
	private const int FORMATION_SLOT_BITS = 4;

	private const int FORMATION_SLOT_NUM = 4;

	/// <summary>
	/// 表示の slot に置くデッキの位置
	/// </summary>
	public static int GetUnitPosition(int slot, int formation)
	{
		// Slot 0 is the lowest 4 bits. For formation 0x3120, slot 1 holds 2 and slot 2 holds 1.
		// Each result is 0 to 15.
		return (formation >> (slot * FORMATION_SLOT_BITS)) & ((1 << FORMATION_SLOT_BITS) - 1);
	}

	public static int[] FormationToArray(int formation)
	{
		// Always four entries, read from the low 16 bits; higher bits of formation are ignored.
		int[] positions = new int[FORMATION_SLOT_NUM];
		for (int i = 0; i < positions.Length; i++)
		{
			positions[i] = GetUnitPosition(i, formation);
		}
		return positions;
	}

	/// <summary>
	/// 表示の slot1 と slot2 の位置を入れ替えた編成
	/// </summary>
	public static int SwapFormation(int slot1, int slot2, int formation)
	{
		int pos1 = GetUnitPosition(slot1, formation);
		int pos2 = GetUnitPosition(slot2, formation);
		int mask = (1 << FORMATION_SLOT_BITS) - 1;
		// Both nibbles are cleared before either new value is written, so the slots can be given
		// in either order. Swapping slots 0 and 2 of 0x3210 gives 0x3012. Equal slots leave the
		// value unchanged.
		formation &= ~(mask << (slot1 * FORMATION_SLOT_BITS));
		formation &= ~(mask << (slot2 * FORMATION_SLOT_BITS));
		formation |= pos2 << (slot1 * FORMATION_SLOT_BITS);
		formation |= pos1 << (slot2 * FORMATION_SLOT_BITS);
		return formation;
	}

	/// <summary>
	/// デッキ（uid の並び）の空でないスロットの数
	/// </summary>
	public static int GetMonCnt(int[] deck)
	{
		int count = 0;
		if (deck != null)
		{
			for (int i = 0; i < deck.Length; i++)
			{
				// Any non-zero uid counts, including negative local uids.
				if (deck[i] != INVALID_UID)
				{
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>デッキ番号の色</summary>
	private static readonly Color[] DeckColors = new Color[]
	{
		new Color32(255, 112, 96, 255),
		new Color32(96, 176, 255, 255),
		new Color32(112, 224, 96, 255),
		new Color32(255, 216, 80, 255),
		new Color32(200, 120, 255, 255),
	};

	private static readonly Color[] DeckLineColors = new Color[]
	{
		new Color32(160, 48, 40, 255),
		new Color32(40, 96, 160, 255),
		new Color32(48, 128, 40, 255),
		new Color32(160, 128, 32, 255),
		new Color32(112, 56, 160, 255),
	};

	public static Color GetDeckColor(int deckIndex)
	{
		// Abs followed by modulo wraps any index onto the five colors: 5 reads entry 0 and -2
		// reads entry 2.
		return DeckColors[Mathf.Abs(deckIndex) % DeckColors.Length];
	}

	public static Color GetDeckLineColor(int deckIndex)
	{
		return DeckLineColors[Mathf.Abs(deckIndex) % DeckLineColors.Length];
	}

	/// <summary>
	/// ベット数を、そのときの表（フィーバー中かどうか）にあって持っている枚数以下の一番大きい値にする。
	/// ストーンベットはフィーバー中でなく、やめる指定もなければそのまま。
	/// </summary>
	public static int ClampBetCount(int bet, int ownedTicket, bool isBpFever, bool needResetBetStone)
	{
		// A stone bet is kept without checking tickets. It is clamped like any other bet when
		// fever is on or needResetBetStone is set.
		if (bet == BetStoneTicketNum && !isBpFever && !needResetBetStone)
		{
			return bet;
		}
		int[] table = isBpFever ? BpFeverBetCounts : BetCounts;
		// Both tables are ascending, so the last entry that fits both bet and ownedTicket is the
		// largest. Bet 3 with 2 tickets gives 2, and a stone bet with a reset and 10 tickets gives
		// 3. With 0 tickets nothing fits, and table[0], which is 1, is returned anyway.
		int result = table[0];
		for (int i = 0; i < table.Length; i++)
		{
			if (table[i] <= bet && table[i] <= ownedTicket)
			{
				result = table[i];
			}
		}
		return result;
	}

	/// <summary>レアリティ 1 から 8 の攻撃回数</summary>
	private static readonly int[] AtkCntTable = new int[] { 1, 1, 1, 2, 2, 3, 3, 4, 4 };

	/// <summary>レアリティ 1 から 8 の追加の攻撃回数（+ のレアリティ）</summary>
	private static readonly int[] PlusAtkCntTable = new int[] { 0, 0, 1, 0, 0, 0, 1, 0, 1 };

	public static int RarityToAtkCnt(int rarity)
	{
		// The rarity itself is the index, clamped: 0 or below reads entry 0, and above 8 reads the
		// rarity 8 entry. Rarity 6 gives 3 attacks plus 1 from PlusAtkCntTable, while rarity 5
		// gives 3 plus 0.
		return AtkCntTable[Mathf.Clamp(rarity, 0, AtkCntTable.Length - 1)];
	}

	public static int RarityToPlusAtkCnt(int rarity)
	{
		return PlusAtkCntTable[Mathf.Clamp(rarity, 0, PlusAtkCntTable.Length - 1)];
	}

	/// <summary>
	/// 宝箱のランク：★5 以上は金、★4 は銀、★3 は銅、それより下は通常
	/// </summary>
	public static RarityRank RarityToRarityRank(int rarity)
	{
		if (5 <= rarity)
		{
			return RarityRank.Gold;
		}
		if (4 == rarity)
		{
			return RarityRank.Silver;
		}
		if (3 == rarity)
		{
			return RarityRank.Bronze;
		}
		return RarityRank.Normal;
	}

	/// <summary>
	/// コンボ数のダメージ倍率。1 コンボごとに 0.1 倍ずつ上がり、0 以下は 1 倍、MaxCombo で止まる。
	/// </summary>
	public static float ComboPow(int combo)
	{
		int count = Mathf.Clamp(combo, 1, MaxCombo);
		// Combo 5 gives 1.4. Zero or a negative combo clamps to 1 and gives 1.0. 99 or more gives
		// 1 + 0.1*98 = 10.8.
		return 1f + 0.1f * (count - 1);
	}

	/// <summary>
	/// ギルドの攻撃力強化（100 倍で持つ）を攻撃力の加算値にする
	/// </summary>
	public static int CalcIncreasedAtk(int buff)
	{
		// Integer division truncates toward zero: 250 gives 2, 99 gives 0 and -150 gives -1.
		return buff / 100;
	}

	/// <summary>
	/// HP and crit buffs are shown as stored; only the attack buff goes through CalcIncreasedAtk.
	/// </summary>
	public static string GetHpBuffString(int buff)
	{
		return string.Format("+{0}", buff);
	}

	public static string GetAtkBuffString(int buff)
	{
		return string.Format("+{0}", CalcIncreasedAtk(buff));
	}

	public static string GetCritBuffString(int buff)
	{
		return string.Format("+{0}%", buff);
	}

	/// <summary>ギルド強化の種類の色</summary>
	public static Color GetNutureColor(NurtureType type)
	{
		switch (type)
		{
		case NurtureType.HP:
			return new Color32(96, 224, 96, 255);
		case NurtureType.Atk:
			return new Color32(255, 112, 80, 255);
		case NurtureType.Crit:
			return new Color32(255, 216, 64, 255);
		}
		// Any other type gives white.
		return Color.white;
	}

	/// <summary>
	/// ユニットがスキルやリーダースキルの対象か。targetAttr は属性のビット（0 は属性の指定なし）、
	/// targetType はタイプ（mtype）のビット（0 は指定なし）、targetRarity はレアリティのビット
	/// （★n はビット n - 1、0 は指定なし）。typeCond は複数のタイプを全部持つか（And）どれかを
	/// 持つか（Or）、pairCond は属性とタイプの両方か（And）どちらかか（Or）。
	/// </summary>
	public static bool IsTargetByTypeAttr(int mtype, Attr attr, int rarity, int targetType, int targetAttr, int targetRarity, Condition pairCond, Condition typeCond)
	{
		// ★n is bit n - 1, so targetRarity 0b110000 accepts ★5 and ★6. A unit with rarity below 1
		// fails any non-zero rarity filter. This filter is applied before, and independently of,
		// the type and attribute tests.
		if (targetRarity != 0 && (rarity < 1 || (targetRarity & (1 << (rarity - 1))) == 0))
		{
			return false;
		}
		bool hasAttr = targetAttr != 0;
		bool hasType = targetType != 0;
		// The attribute bit sits at the Attr value. Attr.None never matches, even when targetAttr
		// is set.
		bool attrOk = hasAttr && attr != Attr.None && (targetAttr & (1 << (int)attr)) != 0;
		// Example: mtype 0b101 against targetType 0b011. And needs both bits and fails with 0b001,
		// while Or needs only one and passes.
		bool typeOk = hasType && (typeCond == Condition.And ? (mtype & targetType) == targetType : (mtype & targetType) != 0);
		if (hasAttr && hasType)
		{
			return (pairCond == Condition.And) ? (attrOk && typeOk) : (attrOk || typeOk);
		}
		if (hasAttr)
		{
			return attrOk;
		}
		if (hasType)
		{
			return typeOk;
		}
		// With neither an attribute nor a type given, only the rarity filter applies.
		return true;
	}

	/// <summary>
	/// レアリティだけで対象を決める条件か（タイプも属性も指定なし）
	/// </summary>
	public static bool IsTargetRareOnly(int targetType, int targetAttr)
	{
		return targetType == 0 && targetAttr == 0;
	}

	/// <summary>
	/// 経験値が一番増えた副属性。どれも増えていなければ None。
	/// </summary>
	public static Attr GetIncreasedSubAttr(int[] before, int[] after)
	{
		Attr result = Attr.None;
		int most = 0;
		if (before == null || after == null)
		{
			return result;
		}
		// The loop stops at the shortest of Markings.Num and the two arrays. A drop or no change
		// is ignored. On a tie the lower index is kept, because only a strictly larger gain
		// replaces it.
		for (int i = 0; i < Markings.Num && i < before.Length && i < after.Length; i++)
		{
			int diff = after[i] - before[i];
			if (most < diff)
			{
				most = diff;
				// The array index is cast straight to Attr.
				result = (Attr)i;
			}
		}
		return result;
	}

	/// <summary>ランクがこの値以上なら王冠を出す</summary>
	private const int CROWN_RANK = 1000;

	public static bool IsCrownRank(int rank)
	{
		return CROWN_RANK <= rank;
	}

	/// <summary>タイプのビットの位置</summary>
	public static int GetUnitTypeIndex(UnitType type)
	{
		int bits = (int)type;
		// Returns the lowest set bit: 0b100 gives 2 and 0 gives -1. With several bits set, only
		// the first is reported.
		for (int i = 0; i < 32; i++)
		{
			if ((bits & (1 << i)) != 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>ステージのオブジェクトの絵の番号（"st000_o00" の後ろ）</summary>
	public static int GetSpriteIdFromFieldObject(FieldObject fieldObject)
	{
		return (int)fieldObject;
	}

	public static string FontAssetName(FontDataType type)
	{
		// D2 pads to two digits, so type 3 gives "font03", and 100 or above gets three digits.
		return string.Format("font{0:D2}", (int)type);
	}

	public static string GachaAssetName(GachaId id)
	{
		// Paired ids share one asset. Any id without a case, including the normal ones, gives
		// "ga01".
		switch (id)
		{
		case GachaId.RareAndroid:
		case GachaId.Rare11Android:
			return "ga02";
		case GachaId.SpecialAndroid:
		case GachaId.Special11Android:
			return "ga03";
		case GachaId.ExtraAndroid:
			return "ga04";
		}
		return "ga01";
	}

	public static string CollaboAssetName()
	{
		return "collabo";
	}

	public static GachaId GachaTabTypeToGachaId(GachaTabType tab)
	{
		switch (tab)
		{
		case GachaTabType.Rare:
			return GachaId.RareAndroid;
		case GachaTabType.Event:
			return GachaId.SpecialAndroid;
		case GachaTabType.Extra:
			return GachaId.ExtraAndroid;
		}
		// Tabs without a case map to NormalAndroid.
		return GachaId.NormalAndroid;
	}

	public static OSType GetOSType()
	{
		// Anything other than the iPhone player, including the editor, reports Android.
		return (Application.platform == RuntimePlatform.IPhonePlayer) ? OSType.iOS : OSType.Android;
	}

	/// <summary>
	/// 見せる数。モンスターBOX拡張は 1 回で EXT_MONSTER_BOX_NUM 枠。
	/// </summary>
	public static int GetRewardCount(int type, int cnt)
	{
		// For BoxExpander, cnt 2 shows 10 slots; other types show cnt unchanged.
		return (type == (int)RewardType.BoxExpander) ? cnt * EXT_MONSTER_BOX_NUM : cnt;
	}

	public static int GetLoginBonusCount(int type, int cnt)
	{
		return GetRewardCount(type, cnt);
	}

	public static bool IsLoginBonusTypeUnit(int type)
	{
		return type == (int)RewardType.Monster;
	}

	/// <summary>
	/// メールのボーナス ID の報酬の種類。10000 より大きい ID はモンスター。
	/// </summary>
	public static RewardType BonusTypeToRewardType(int bonusId)
	{
		// Exactly 10000 is still cast to RewardType; only larger ids become Monster.
		return (10000 < bonusId) ? RewardType.Monster : (RewardType)bonusId;
	}

	public static bool IsCoopMissionCategory(MissionType type)
	{
		return type == MissionType.CoopDaily || type == MissionType.CoopEvt;
	}

	public static bool IsEventMissionCategory(MissionType type)
	{
		return type == MissionType.Evt || type == MissionType.CoopEvt;
	}

	/// <summary>
	/// スタンスごとの、除名できるようになるまでログインしていない期間
	/// （StringUtility.GUILD_STANCE_DIALOG_EXPLAINS の日数）
	/// </summary>
	public static TimeSpan GetGuildKickProbation(GuildStance stance)
	{
		switch (stance)
		{
		case GuildStance.Active:
			return TimeSpan.FromDays(3);
		case GuildStance.MyPace:
			return TimeSpan.FromDays(30);
		}
		// Any stance other than Active and MyPace gets 14 days.
		return TimeSpan.FromDays(14);
	}

	/// <summary>
	/// ダンジョン ID の 100000 の位から上は種類を表す：100 通常（最初のチュートリアルを含む）、
	/// 110 スペシャル、120 ゲリラ、130 技巧派、140 チャレンジ、150 エクストラ、160 プロモ、
	/// 170 報酬、180 協力（1 対 1）。下の 2 つは getDungeonData の種類の番号と同じ並び。
	/// </summary>
	private const int DUNGEON_ID_KIND_UNIT = 100000;

	private const int DUNGEON_ID_KIND_BASE = 10;

	/// <summary>
	/// Declared in kind-number order: each position equals the id's leading digits minus
	/// DUNGEON_ID_KIND_BASE, so the entries must not be reordered.
	/// </summary>
	private enum DungeonIdKind
	{
		Normal,
		Special,
		Guerrilla,
		Technical,
		Challenge,
		Extra,
		Promo,
		Reward,
		Mp1x1,
	}

	private static bool IsDungeonIdKind(int dungeonId, DungeonIdKind kind)
	{
		// Integer division drops the low five digits, then the base 10 is subtracted. 1000001
		// gives 10 - 10 = 0 (Normal), 1300001 gives 3 (Technical) and 1800005 gives 8 (Mp1x1). Ids
		// from 1 to 999999 give a negative value and match no kind. Zero and negatives are
		// rejected before dividing.
		return 0 < dungeonId && dungeonId / DUNGEON_ID_KIND_UNIT - DUNGEON_ID_KIND_BASE == (int)kind;
	}

	public static bool IsNormalDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Normal);
	}

	public static bool IsSpecialDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Special);
	}

	public static bool IsGuerrillaDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Guerrilla);
	}

	public static bool IsTechnicalDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Technical);
	}

	public static bool IsChallengeDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Challenge);
	}

	public static bool IsExtraDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Extra);
	}

	public static bool IsPromoDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Promo);
	}

	public static bool IsRewardDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Reward);
	}

	public static bool IsMp1x1Dungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Mp1x1);
	}

	/// <summary>期間で開くダンジョン（スペシャル、ゲリラ、エクストラ、プロモ、報酬）</summary>
	public static bool IsEventDungeon(int dungeonId)
	{
		// Normal, technical, challenge and 1-on-1 co-op ids are not counted here.
		return IsSpecialDungeon(dungeonId) || IsGuerrillaDungeon(dungeonId) || IsExtraDungeon(dungeonId)
			|| IsPromoDungeon(dungeonId) || IsRewardDungeon(dungeonId);
	}

	/// <summary>フロアを順に開いていくダンジョン（通常、技巧派）</summary>
	public static bool IsSequentialDungeon(int dungeonId)
	{
		return IsNormalDungeon(dungeonId) || IsTechnicalDungeon(dungeonId);
	}

	/// <summary>
	/// dwDay（曜日のビット、DayOfWeek の値の位置。0 は毎日）に dayOfWeek が入っているか
	/// </summary>
	public static bool IsTargetWeek(int dwDay, DayOfWeek dayOfWeek)
	{
		// Bit positions follow DayOfWeek, where Sunday is 0, so dwDay 34 (bits 1 and 5) matches
		// Monday and Friday.
		return dwDay == (int)Week.None || (dwDay & (1 << (int)dayOfWeek)) != 0;
	}
}

/*
 * Holds one challenge floor and converts it to and from flat memory blocks. GetRuleString writes a
 * line for each constraint flag that has text. Save puts the fixed block, including the number of
 * deck units and rewards, into unmanaged memory, then adds one saved entry per unit and per reward
 * to the ChallengeStab lists. Load reads a block from a byte array at offset, then reads exactly
 * that many units and then rewards after it, moving offset past each one. The bytes must therefore
 * come in the order block, units, rewards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// チャレンジダンジョン（師範代★道場）のフロアの条件：決まったデッキ、制約、文言、報酬。
/// 制約の旗は 0 で制約なし、正で必ず起きる（MAX）、負で起きない。
/// </summary>
[Serializable]
public class ChallengeModel
{
	public string txtBeg;	// 開始時の師範代の言葉
	public string txtCon;	// クリア条件
	public string txtHnt;	// ヒント
	public string txtWin;	// クリア時
	public string txtLos;	// 失敗時

	public int criFlg;		// クリティカル
	public int dodFlg;		// 回避
	public int atk4Flg;		// 4回攻撃
	public int sbFlg;		// スキルMAX
	public int awkFlg;		// TPMAX

	public GameUnitMasterModel[] decks;
	public RewardModel[] rewards;

	/// <summary>
	/// 制約の表記（一行に一つ）。制約が無ければ空文字。
	/// </summary>
	public string GetRuleString()
	{
		StringBuilder sb = new StringBuilder();
		AppendRule(sb, criFlg, StringUtility.CHALLENGE_RULE_CRITICAL_OK, StringUtility.CHALLENGE_RULE_CRITICAL_NG);
		AppendRule(sb, dodFlg, StringUtility.CHALLENGE_RULE_DODGE_OK, StringUtility.CHALLENGE_RULE_DODGE_NG);
		AppendRule(sb, atk4Flg, StringUtility.CHALLENGE_RULE_4ATK_OK, StringUtility.CHALLENGE_RULE_4ATK_NG);
		// Skill and TP rules have no "NG" text, so a negative sbFlg or awkFlg adds no line. For
		// example, criFlg 1, dodFlg -1 and the rest 0 give the critical OK text, a newline, then
		// the dodge NG text.
		AppendRule(sb, sbFlg, StringUtility.CHALLENGE_RULE_SKILL_BOOST, null);
		AppendRule(sb, awkFlg, StringUtility.CHALLENGE_RULE_AWAKE_BOOST, null);
		return sb.ToString();
	}

	private static void AppendRule(StringBuilder sb, int flg, string ok, string ng)
	{
		// A zero flag, or a side with null or empty text, adds nothing.
		string rule = (0 < flg) ? ok : ((flg < 0) ? ng : null);
		if (string.IsNullOrEmpty(rule))
		{
			return;
		}
		// Newlines go only between lines, never at the end.
		if (0 < sb.Length)
		{
			sb.Append("\n");
		}
		sb.Append(rule);
	}

	private struct StStab
	{
		/// <summary>
		/// Each text takes a fixed 256-slot field, including its terminator, so longer text is cut
		/// when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
		public string txtBeg;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
		public string txtCon;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
		public string txtHnt;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
		public string txtWin;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
		public string txtLos;
		public int criFlg;
		public int dodFlg;
		public int atk4Flg;
		public int sbFlg;
		public int awkFlg;
		/// <summary>
		/// These counts tell Load how many unit and reward blocks follow this one.
		/// </summary>
		public int deckLen;
		public int rewardLen;
	}

	public static int StabSize
	{
		get { return Marshal.SizeOf(typeof(StStab)); }
	}

	/// <summary>
	/// デッキのユニット、報酬の順にこのブロックの後に続く（ChallengeStab.Copy の順）
	/// </summary>
	public void Save(ChallengeStab c)
	{
		// Null arrays are saved as length 0, so Load gives back empty arrays, not null.
		int deckLen = (decks != null ? decks.Length : 0);
		int rewardLen = (rewards != null ? rewards.Length : 0);
		StStab st = new StStab();
		st.txtBeg	= txtBeg;
		st.txtCon	= txtCon;
		st.txtHnt	= txtHnt;
		st.txtWin	= txtWin;
		st.txtLos	= txtLos;
		st.criFlg	= criFlg;
		st.dodFlg	= dodFlg;
		st.atk4Flg	= atk4Flg;
		st.sbFlg	= sbFlg;
		st.awkFlg	= awkFlg;
		st.deckLen	= deckLen;
		st.rewardLen = rewardLen;

		// The memory is allocated here and not freed in this method; it stays with c.
		c.ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, c.ptr, false);
		for (int i = 0; i < deckLen; ++i)
		{
			GameUnitStab u = new GameUnitStab();
			decks[i].Save(u);
			c.units.Add(u);
		}
		for (int i = 0; i < rewardLen; ++i)
		{
			RewardStab r = new RewardStab();
			rewards[i].Save(r);
			c.rewards.Add(r);
		}
	}

	public static ChallengeModel Load(byte[] bytes, ref int offset)
	{
		ChallengeModel model = new ChallengeModel();
		int size = StabSize;
		// bytes must hold StabSize bytes from offset, or Marshal.Copy throws. The temporary buffer
		// exists only so PtrToStructure can read it, and it is freed right after.
		IntPtr ptr = Marshal.AllocHGlobal(size);
		Marshal.Copy(bytes, offset, ptr, size);
		offset += size;
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));
		Marshal.FreeHGlobal(ptr);

		model.txtBeg	= st.txtBeg;
		model.txtCon	= st.txtCon;
		model.txtHnt	= st.txtHnt;
		model.txtWin	= st.txtWin;
		model.txtLos	= st.txtLos;
		model.criFlg	= st.criFlg;
		model.dodFlg	= st.dodFlg;
		model.atk4Flg	= st.atk4Flg;
		model.sbFlg		= st.sbFlg;
		model.awkFlg	= st.awkFlg;
		// Arrays are sized from the stored counts. Each nested Load moves offset on, in the same
		// order Save added the entries.
		model.decks = new GameUnitMasterModel[st.deckLen];
		for (int i = 0; i < st.deckLen; ++i)
		{
			model.decks[i] = GameUnitMasterModel.Load(bytes, ref offset);
		}
		model.rewards = new RewardModel[st.rewardLen];
		for (int i = 0; i < st.rewardLen; ++i)
		{
			model.rewards[i] = RewardModel.Load(bytes, ref offset);
		}
		return model;
	}
}

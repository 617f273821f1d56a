/*
 * Defines the mission master data that arrives inside a WWWModel response, its version number, and
 * a way to store each mission record in unmanaged memory. Save copies a model's fields into the
 * fixed-layout StStab struct, flattening the badge list into five id/level pairs, and appends the
 * allocated pointer to the caller's list. Load reads such a pointer back into a new model. The
 * remaining properties turn raw fields into dates, a reward enum, flags and indexed parameter
 * access.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// ミッションマスタ
/// </summary>
[Serializable]
public class WWWMissionModel : WWWModel
{
	public MissionsModel vals;
}

[Serializable]
public class MissionsModel
{
	public MissionMasterVersion versions;
	public MissionMasterModel[] missions;
}

/// <summary>
/// ミッションマスタバージョン用.
/// </summary>
[Serializable]
public sealed class MissionMasterVersion
{
	public int missions;

	public void SetZero()
	{
		missions = 0;
	}

	/// <summary>
	/// Returns a separate instance with the same version number, so changing the copy leaves this
	/// one untouched.
	/// </summary>
	public MissionMasterVersion Copy()
	{
		var result = new MissionMasterVersion();
		result.missions = missions;
		return result;
	}

	/// <summary>
	/// Shared buffer reused by every GetLocalVersionString call; its Length is reset to 0 before
	/// each use, so earlier output never carries into the next string.
	/// </summary>
	private static System.Text.StringBuilder sb_GetLocalVersionString = new System.Text.StringBuilder(32);

	/// <summary>
	/// ローカルバージョン規定の文字列.
	/// 例：{"missions":1500149865}
	/// </summary>
	public static string GetLocalVersionString(int missionVer)
	{
		// Builds a JSON-style object with the single key missions; for example missionVer 7 yields
		// {"missions":7}.
		var sb = sb_GetLocalVersionString;
		sb.Length = 0;

		sb.Append("{");
		sb.AppendFormat("\"missions\":{0}", missionVer);
		sb.Append("}");

		return sb.ToString();
	}
}

[Serializable]
public class MissionMasterModel : ICacheModel
{
#region For Compatibility
	/// <summary>
	/// Fixed-layout mirror of the public fields, used only for marshaling; the ByValTStr strings
	/// are held inline with a constant capacity, so Marshal.SizeOf gives one size for every record,
	/// which StabSize reports.
	/// </summary>
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string expTxt;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string beginAt;	// 開始日(なしはNULL)
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string endAt;	// 終了日(なしはNULL)
		
		public int id;
		public int type;
		public int cid;
		public int seq;

		public long prm1;
		public long prm2;
		public long prm3;
		public long prm4;
		public long prm5;
		public long prm6;
		public long prm7;
		public long prm8;

		public int reType;
		public int reId;
		public int reCnt;
		public int reOpt1;
		public int reOpt2;

		public int dwDay;
		public int dailyFlg;
		public int groupId;
		
		public int b_id_1;
		public int b_lv_1;
		public int b_id_2;
		public int b_lv_2;
		public int b_id_3;
		public int b_lv_3;
		public int b_id_4;
		public int b_lv_4;
		public int b_id_5;
		public int b_lv_5;
	}
	
	/// <summary>
	/// Copies this model into a StStab, writes it into newly allocated unmanaged memory of StabSize
	/// bytes and appends the pointer to bytePtrs. Nothing here releases that memory, so whoever
	/// owns the list must free each pointer.
	/// </summary>
	public void Save(List<IntPtr> bytePtrs)
	{
		StStab stab = new StStab();
		
		stab.expTxt = expTxt;
		stab.beginAt = beginAt;
		stab.endAt = endAt;

		stab.id = id;
		stab.type = (int)type;
		stab.cid = (int)cid;
		stab.seq = seq;

		stab.prm1 = prm1;
		stab.prm2 = prm2;
		stab.prm3 = prm3;
		stab.prm4 = prm4;
		stab.prm5 = prm5;
		stab.prm6 = prm6;
		stab.prm7 = prm7;
		stab.prm8 = prm8;

		stab.reType = reType;
		stab.reId = reId;
		stab.reCnt = reCnt;
		stab.reOpt1 = reOpt1;
		stab.reOpt2 = reOpt2;

		stab.dwDay = dwDay;
		stab.dailyFlg = dailyFlg;
		stab.groupId = groupId;

		// All five badge slots start at zero so that unused slots read back as empty; Load treats
		// an id of 0 or less as no badge.
		stab.b_id_1 = 0;
		stab.b_lv_1 = 0;
		stab.b_id_2 = 0;
		stab.b_lv_2 = 0;
		stab.b_id_3 = 0;
		stab.b_lv_3 = 0;
		stab.b_id_4 = 0;
		stab.b_lv_4 = 0;
		stab.b_id_5 = 0;
		stab.b_lv_5 = 0;
		if (reBadges != null)
		{
			// The list position picks the slot: index 0 fills slot 1, and so on. Badges beyond the
			// fifth reach the default case and are not stored, so three badges fill slots 1 to 3
			// and leave slots 4 and 5 at zero.
			for (int j = 0; j < reBadges.Count; ++j)
			{
				BadgeModel badge = reBadges[j];
				switch (j)
				{
				case 0:
					stab.b_id_1 = badge.id;
					stab.b_lv_1 = badge.lv;
					break;
				case 1:
					stab.b_id_2 = badge.id;
					stab.b_lv_2 = badge.lv;
					break;
				case 2:
					stab.b_id_3 = badge.id;
					stab.b_lv_3 = badge.lv;
					break;
				case 3:
					stab.b_id_4 = badge.id;
					stab.b_lv_4 = badge.lv;
					break;
				case 4:
					stab.b_id_5 = badge.id;
					stab.b_lv_5 = badge.lv;
					break;
				default:
					break;
				}
			}
		}

		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		// fDeleteOld is false because the block was just allocated and holds no earlier structure
		// whose contents would need freeing.
		Marshal.StructureToPtr(stab, ptr, false);
		bytePtrs.Add(ptr);
	}

	/// <summary>
	/// Rebuilds a model from memory that Save wrote; the pointer must reference a StStab layout,
	/// and the enum fields are restored by casting the stored ints back.
	/// </summary>
	public static MissionMasterModel Load(IntPtr p)
	{
		MissionMasterModel model = new MissionMasterModel();
		StStab stab = (StStab)Marshal.PtrToStructure(p, typeof(StStab));

		model.expTxt = stab.expTxt;
		model.beginAt = stab.beginAt;
		model.endAt = stab.endAt;
		model.id = stab.id;
		model.type = (GameUtility.MissionType)stab.type;
		model.cid = (GameUtility.MissionCtrlKey)stab.cid;
		model.seq = stab.seq;
		
		model.prm1 = stab.prm1;
		model.prm2 = stab.prm2;
		model.prm3 = stab.prm3;
		model.prm4 = stab.prm4;
		model.prm5 = stab.prm5;
		model.prm6 = stab.prm6;
		model.prm7 = stab.prm7;
		model.prm8 = stab.prm8;
		model.reType = stab.reType;
		model.reId = stab.reId;
		model.reCnt = stab.reCnt;
		model.reOpt1 = stab.reOpt1;
		model.reOpt2 = stab.reOpt2;
		model.dwDay = stab.dwDay;
		model.dailyFlg = stab.dailyFlg;
		model.groupId = stab.groupId;
		
		// The badge list is always created, and it stays empty when no slot has a positive id.
		// Slots are read in order, so two badges saved earlier come back as the same two in the
		// same order.
		model.reBadges = new List<BadgeModel>();
		if (stab.b_id_1 > 0) 
        {
			model.reBadges.Add(new BadgeModel(stab.b_id_1, stab.b_lv_1));
		}
		if (stab.b_id_2 > 0) 
        {
			model.reBadges.Add(new BadgeModel(stab.b_id_2, stab.b_lv_2));
		}
		if (stab.b_id_3 > 0) 
        {
			model.reBadges.Add(new BadgeModel(stab.b_id_3, stab.b_lv_3));
		}
		if (stab.b_id_4 > 0) 
        {
			model.reBadges.Add(new BadgeModel(stab.b_id_4, stab.b_lv_4));
		}
		if (stab.b_id_5 > 0) 
        {
			model.reBadges.Add(new BadgeModel(stab.b_id_5, stab.b_lv_5));
		}
		
		return model;
	}
#endregion

	/// <summary>ミッションID</summary>
	public int id;
	/// <summary>ミッション種類 1:通常ミッション,2:特殊ミッション</summary>
	public GameUtility.MissionType type;
	/// <summary>監視对象</summary>
	public GameUtility.MissionCtrlKey cid;
	/// <summary>監視対象の名を持つ複数ミッションの順位決定用</summary>
	public int seq;
	/// <summary>開始日(なしはNULL)</summary>
	public string beginAt;
	/// <summary>終了日(なしはNULL)</summary>
	public string endAt;
	/// <summary>発展テキスト</summary>
	public string expTxt;

	/// <summary>ミッション設定凝ﾗｽ1</summary>
	public long prm1;
	/// <summary>ミッション設定凝ﾗｽ2</summary>
	public long prm2;
	/// <summary>ミッション設定凝ﾗｽ3</summary>
	public long prm3;
	/// <summary>ミッション設定凝ﾗｽ4</summary>
	public long prm4;
	/// <summary>ミッション設定凝ﾗｽ5</summary>
	public long prm5;
	/// <summary>ミッション設定凝ﾗｽ6</summary>
	public long prm6;
	/// <summary>ミッション設定凝ﾗｽ7</summary>
	public long prm7;
	/// <summary>ミッション設定凝ﾗｽ8</summary>
	public long prm8;

	/// <summary>報酬タイプ</summary>
	public int reType;
	/// <summary>報酬付属対象</summary>
	public int reId;
	/// <summary>報酬数</summary>
	public int reCnt;
	/// <summary>報酬オプション凝ﾗｽ1</summary>
	public int reOpt1;
	/// <summary>報酬オプション凝ﾗｽ2</summary>
	public int reOpt2;
	
	/// <summary>報酬付属バッジ</summary>
	public List<BadgeModel> reBadges;

	/// <summary>スケジュール</summary>
	public int dwDay;
	/// <summary>デイリー設定ﾌﾗｸﾞ 0固定</summary>
	public int dailyFlg;
	/// <summary>ﾐｯｼｮﾝグループID</summary>
	public int groupId;

	public GameUtility.RewardType ReType { get { return (GameUtility.RewardType)reType; } }
	public bool IsDaily { get { return !(dailyFlg == 0); } }

	/// <summary>
	/// 開始日.
	/// </summary>
	public DateTime BeginAt
	{
		get
		{
			// A missing start date becomes DateTime.MinValue instead of being parsed. EndAt does
			// the same, so MinValue from EndAt means no end date, which IsEndless reports
			// directly.
			if (string.IsNullOrEmpty(beginAt))
			{
				return DateTime.MinValue;
			}

			return GameUtility.ParseDate(beginAt);
		}
	}

	/// <summary>
	/// 終了日.
	/// </summary>
	public DateTime EndAt
	{
		get
		{
			if (string.IsNullOrEmpty(endAt))
			{
				return DateTime.MinValue;
			}

			return GameUtility.ParseDate(endAt);
		}
	}

	/// <summary>
	/// prmを取得.
	/// </summary>
	public long GetPrm(int index)
	{
		// Gathers the eight parameters so that index 0 returns prm1 and index 7 returns prm8; an
		// index of 8 or more returns 0. For example GetPrm(2) gives prm3 and GetPrm(9) gives 0.
		long[] prms = { prm1, prm2, prm3, prm4, prm5, prm6, prm7, prm8 };
		if (index >= prms.Length)
		{
			return 0;
		}
		return prms[index];
	}

	/// <summary>プレミアムガチャミッションの可否</summary>
	public bool IsPremiumGacha { get { return cid == GameUtility.MissionCtrlKey.PremiumGacha; }}

	/// <summary>無期限達成可？</summary>
	public bool IsEndless { get { return string.IsNullOrEmpty(endAt); } }

	/// <summary> 構造体サイズ </summary>
	public static int StabSize { get { return Marshal.SizeOf(typeof(StStab)); } }
}

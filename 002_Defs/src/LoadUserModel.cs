/*
 * Serializable shapes of the user payload: LoadUserModel gathers player stats, messages, gacha
 * state, units, hashes and progress, and the smaller classes below it describe nested entries.
 * Most members are plain fields filled by deserialization. The few computed ones either parse date
 * strings on each read or, in LoadUserFloorModel, look up and cache a dungeon id through
 * MasterManager.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザー情報
/// </summary>
[Serializable]
public sealed class LoadUserModel
{
	public string name;
	public int lv;
	public long exp;
	public GameUtility.Attr attr;
	public int costMax;
	public int staMax;
	public int sta;
	public string staRecTime;
	public int staDrug;
	public int apDrug;
	public long coin;
	public long scoin;
	public int point;
	public int mstone;
	public int reviews;
	public int slate;
	public int bTicket;
	public int[] bDeck;
	public long nowLvExp;
	public long nextLvExp;
	public int[] vCogs;
	public int[] vEmbs;
	public RgeModel rewardRge;
	public GvmRgeModel gvmRge;
	public int[] slateReHis;
	public SynBonusModel[] synBonuses;
	public string lmsg;
	public string nLmsg;
	public string nLmsgDate;
	public ScrollInfoModel[] imsg;
	public string gmsg;
	public string nGmsg;
	public string nGmsgDate;
	public string emsg;
	public string emsgBegin;
	public string emsgEnd;
	/// <summary>
	/// The f, r and e gacha groups each pair their gacha data with a mission list and a history
	/// list of the same element types.
	/// </summary>
	public GpGachaModel fGacha;
    public List<GachaMission> fGachaMissions;
	public List<GachaMissionHistory> fGachaMissionHistories;
	public RareGachaModel rGacha;
	public RareGachaModel rEGacha;
    public List<GachaMission> rGachaMissions;
	public List<GachaMissionHistory> rGachaMissionHistories;
	public EventGachaModel[] eGacha;
	public EventGachaModel[] eEGacha;
	public ExtraGachaModel[] spGacha;
    public List<GachaMission> eGachaMissions;
	public List<GachaMissionHistory> eGachaMissionHistories;
	public UserBookModel[] books;
	public AddUnitModel[] units;
	public JewelModel[] jewels;
	public int monMax;
	public string dHash;
	public int dDungId;
	public int dFid;
	public string bHash;
	public string cDHash;
	public string gHash;
	public string mpDHash;
	public string mpCDHash;
	public string mpFHash;
	public int mpEventId;
	public int mpPoint;
	public GRuleModel[] gRules;
	public LoadUserFloorModel[] dHis;
	public LoadUserExFloorModel[] exHis;
	public int[] pDungs;
	public int[] rDungs;
	public string bpBonusEnd;
	public LoadUserMissionModel mission;
	public LoginBonusModel loginBonus;
	public DialogModel[] dialogs;
	public int[] tutorials;
	public List<UserFloorLimitation> lHis;
}

/// <summary>クエスト受注開始条件</summary>
[Serializable]
public sealed class GRuleModel
{
	/// <summary>曜日</summary>
	public GameUtility.Week gid;
	/// <summary>受注可能開始時刻</summary>
	public int hours;
	/// <summary>整列済みの受注スケジュール</summary>
	public GScheduleModel schedule;
}

/// <summary>クエスト受注時間</summary>
[Serializable]
public sealed class GScheduleModel
{
	/// <summary>受注可能開始時刻から一定時間後に新規クエスト受注可能になる</summary>
	public int[] S1;
	/// <summary>受注可能開始時刻から一定時間後に新規クエスト受注可能になる</summary>
	public int[] S2;
	/// <summary>受注可能開始時刻から一定時間後に新規クエスト受注可能になる</summary>
	public int[] S3;
	/// <summary>受注可能開始時刻から一定時間後に新規クエスト受注可能になる</summary>
	public int[] S4;
	/// <summary>受注可能開始時刻から一定時間後に新規クエスト受注可能になる</summary>
	public int[] S5;
}

/// <summary>
/// ユーザー情報に含まれる図鑑データ
/// </summary>
[Serializable]
public sealed class UserBookModel
{
	public int mid;
	public GameUtility.BookStatus status;

	public UserBookModel() { }

	/// <summary>
	/// Sets both fields at once; the empty constructor above leaves mid at 0 and status at the
	/// enum's zero value.
	/// </summary>
	public UserBookModel(int _mid, GameUtility.BookStatus _status)
	{
		this.mid = _mid;
		this.status = _status;
	}
}

/// <summary>
/// ユーザー情報に含まれるランキング報酬情報
/// </summary>
[Serializable]
public class RgeModel
{
	public string beginAt;
	public string endAt;

	/// <summary>
	/// Both dates are parsed again from the strings on every read, so a changed string takes effect
	/// at once; GvmRgeModel inherits both properties.
	/// </summary>
	public DateTime BeginAt { get { return GameUtility.ParseDate(this.beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(this.endAt); } }
}

/// <summary>
/// ユーザー情報に含まれるGvM報酬情報
/// </summary>
[Serializable]
public class GvmRgeModel : RgeModel
{
	public int status;
}

/// <summary>
/// ユーザー情報に含まれるフロア攻略履歴
/// </summary>
[Serializable]
public sealed class LoadUserFloorModel
{
	public int fid;
	public int breaked;
	public int cleared;

	/// <summary>
	/// -1 marks the dungeon id as not yet resolved; any value of 0 or more is returned without
	/// another lookup.
	/// </summary>
	private int dungId = -1;

	/// <summary>ダンジョンIDキャッシュ読み込みプロパティ</summary>
	public int DungId
	{
		get
		{
			// Resolves the id through MasterManager by floor id on the first read. When no dungeon
			// is found the field stays -1, so the lookup repeats on every later read and -1 is
			// returned.
			if (this.dungId < 0)
			{
				DungeonMasterModel model = MasterManager.Instance.GetDungeonFromFloor(this.fid);
				if (model != null) this.dungId = model.id;
			}
			return this.dungId;
		}
	}
}

/// <summary>
/// ユーザー情報に含まれる特殊強化クエストデータ
/// </summary>
[Serializable]
public sealed class LoadUserExFloorModel
{
	/// <summary>ダンジョンID</summary>
	public int did;
	/// <summary>フロアID</summary>
	public int fid;
}

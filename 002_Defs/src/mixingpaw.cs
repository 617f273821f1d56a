/*
 * Holds the data models for the multiplayer mode: received missions, lobby lists and status, event
 * dates, weather rotation, player status, and the master records. Each master record that
 * implements ICacheModel mirrors its public fields in a private fixed-layout StStab struct. Save
 * marshals that struct into newly allocated unmanaged memory and appends the pointer to the
 * caller's list. The static Load reads a struct back from a pointer into a new instance, and
 * StabSize gives the byte size of one record. Date strings are parsed by GameUtility.ParseDate,
 * and color strings by Unity's ColorUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

[System.Serializable]
public class UserReceivedMisModel
{
	public int id;							// [.id] ミッションID
	public string received;     // [.id] 受領日
	public string achieved;     // [.id] 達成日

	public UserReceivedMisModel()
	{

	}
	/// <summary>
	/// received_ must not be null, because its Length is read before any check.
	/// </summary>
	public UserReceivedMisModel( int misId, string received_, string achieved_ )
	{
		id = misId;

		// 上限は12文字.
		received = ( 12 < received_.Length ) ? received_.Substring(0, 12) : received_;

		// When achieved_ is null or empty, achieved stays null, and AchievedAt then parses that
		// null.
		if ( ! UnityUtility.IsNullOrEmpty(achieved_) )
		{
			achieved = ( 12 < achieved_.Length ) ? achieved_.Substring(0, 12) : achieved_;
		}
	}
	public System.DateTime AchievedAt
	{
		// The string is parsed again on every access, with no caching.
		get { return GameUtility.ParseDate(achieved); }
	}
}

[System.Serializable]
public class MpLobbyListModel
{
	public int		type;			// [.] ロビータイプ.
	public string	name;       	// [.] ロビー名.
	public int		waitings;   	// [.] 待機中プレイヤー数.
	public int		limit_type; 	// [.] ルームの条件タイプ.
	public int		limit_number;	// [.] ルームの条件のmasterIdの値.
	public int		valid;			// [.] ルームの条件が有効フラグ.

	public MpLobbyListModel()
	{

	}
	/// <summary>
	/// Any non-zero flag counts as valid, not just 1.
	/// </summary>
	public bool IsValid{
		get { return valid != 0; }
	}
	public Defs.Coop.LobbyConditionType LimitType {
		// The raw int is cast without a range check, so unknown numbers still produce an enum
		// value.
		get { return (Defs.Coop.LobbyConditionType)limit_type; }
	}
}

// ここから追加/coopApp/lobby/status/.
[System.Serializable]
public class MpLobbyStatusModel
{
	public MpMatchingLobbyStat	status;		// [.] 逐次処理（待機、遷移直前など）.
	public int					waitings;   // [.] 待機中プレイヤー数.
	public long					room_id;    // [.] 遷移先の部屋のID.
	public MpLobbyStatusModel()
	{

	}
}
[System.Serializable]
public class RoomLimitMasterModel
{
	public int id;			// [apply] ID.
	public string name; 	// [apply] 条件名（サーバー上では使用しない）.
	public int type;    	// [apply] 条件種別.
	public int val; 		// [apply] 条件による値.
	public int order;   	// [apply] ロビーに表示する条件の優先インデックス.
	public RoomLimitMasterModel()
	{

	}
}

[System.Serializable]
public class MpEventDateMasterModel : MasterModel
{
	public string	name;               	// [] 名称.
	public int		id;			        	// [] ID.
	public string	beginAt;            	// [] 開催開始日時.
	public string	endAt;              	// [] 開催終了日時.
	public string	bossName;           	// [] ボスの名称フォルダ名.
	public int		bossId;	            	// [] ボスのID.
	public int		bossAid;	            // [] ボスの会話データのAI番号.
	public int		bossDetailAid;        // [] ボスの詳細会話データのAI番号.
	public int		bgm;                	// [] BGM変更フラグ（1が設定されているときのみ使用する）.

	public MpEventDateMasterModel()
	{

	}
	/// <summary>
	/// A date string of "0" means "no date", the same as null or empty.
	/// </summary>
	private const string	AT_EMPTY_ID	= "0";
	/// <summary>
	/// A null array means "not parsed yet". A one-element array holds the parsed DateTime, so
	/// parsing happens once per instance.
	/// </summary>
	private DateTime[]		atBeginCache;
	private DateTime[]		atEndCache;

	public bool isEmptyBeginAt{
		get{ return CheckAtValue( beginAt );}
	}
	public bool isEmptyEndAt{
		get{ return CheckAtValue( endAt );}
	}
	private bool CheckAtValue( string check_value )
	{
		// For example, "0", "" and null count as empty, while any other text, even "00", does not.
		return check_value==AT_EMPTY_ID || string.IsNullOrEmpty( check_value );
	}

	public DateTime BeginAt
	{
		get {
			// The cache is filled on first access. Changing beginAt afterwards does not change the
			// returned value.
			if ( atBeginCache == null )
			{
				atBeginCache = new DateTime[]{
					GameUtility.ParseDate(beginAt)
				};
			}
			return atBeginCache[0];
		}
	}
	public DateTime EndAt
	{
		get {
			// Like BeginAt, the end time is parsed once. Later edits to endAt are ignored after
			// the first read.
			if ( atEndCache == null )
			{
				atEndCache = new DateTime[]{
					GameUtility.ParseDate(endAt)
				};
			}
			return atEndCache[0];
		}
	}

	/// <summary>
	/// Only a non-zero bgm value turns on the BGM change.
	/// </summary>
	public bool HasBgm()
	{
		return bgm != 0;
	}
}

[System.Serializable]
public class MpMasterModel : MasterModel
{
	public MpNoneDateMasterVersion	versions;	// マスターアセットのバージョン情報.
	public MpStampMasterModel[]		stamps;	    // [apply] スタンプマスター.
	public MpMsgMasterModel[]		messages;   // [apply] メッセージマスター.
	public MpDmyMasterModel[]		dmy;        // [apply] AIが使用する台詞番号マスター.
	public MpYellMasterModel[]		yells;      // [apply] 叫びマスター.
	public MpPlayerColorMasterModel[]pcolors;  	// [apply] プレイヤーの頭、本体の色マスター.
	public MpTickerMasterModel[]	tickers;    // [apply] チッカーマスター.
	public MpLockMasterModel[]		locks; 	    // [apply] ルームロック条件マスター.
	public MpWeatherMasterModel[]	weather;    // [apply] 天候マスター.
	public MpMasterModel()
	{

	}
}


[System.Serializable]
public class MpStaRankModel
{
	public int	rank;				// 順位（1～）.
	public int	value;				// スコア

	public MpStaRankModel()
	{

	}
}

[System.Serializable]
public class MpStatusModel : IDisposable
{
	public	int						event_id;       // [] イベントのID.
	public	MpPlayStat				status;         // [] ステータス状態.
	public	int						complete;       // [] ミニバトルなどのクエストの達成フラグ（1=完了）.
	public	int						point;          // [] 獲得ポイント（20000ポイント固定加算）.
	public	MpStatusRestoreMessages[]messages;      // [] 通知送信済みリスト.
	public	string					lbyname;		// [] ルーム名(coop/lobby/status経由でのみ更新される).

	public MpStatusModel()
	{

	}
	/// <summary>
	/// An event id of 0 means no event status has been set. Dispose resets the id to that value.
	/// </summary>
	public bool Validate()
	{
		return event_id != 0;
	}

	/// <summary>
    /// オブジェクトの後始末処理。明示的な開放命令.
    /// </summary>
	public void Dispose()
	{
		
		// Every field goes back to its empty state. The status becomes Disconnected and the
		// message list is dropped.
		event_id = 0;
		status = MpPlayStat.Disconnected;
		complete = 0;
		point = 0;
		messages = null;
		lbyname = string.Empty;
	}
}

[System.Serializable]
public class MpWeatherRotationModel
{
	public int		id;				// [.id] ID
	public string	beginAt;		// [.id] ローテーション開始時刻.
	public string	endAt;			// [.id] ローテーション終了時刻.

	public MpWeatherRotationModel()
	{

	}
	public DateTime BeginAt
	{
		// The start time is parsed on every access and is not cached.
		get { return GameUtility.ParseDate(beginAt); }
	}
	public DateTime EndAt
	{
		// The end is moved one second later so that the whole last second counts. For example, a
		// parsed 12:00:00 is returned as 12:00:01.
		get { return GameUtility.ParseDate(endAt).AddSeconds(1); }
	}
}

[System.Serializable]
public class MpWeatherMasterModel : ICacheModel
{
	public	int		id;             // [apply] ID.
	public	int		group_id;       // [apply] ローテーション内の天候パターンのグループ.
	public	string	name;           // [apply] 名称.
	public	int		strength;       // [apply] 天候の強さ（1～99の任意の値、または100固定）.
	public	int		target_1;       // [apply] ダメージ対象（1=アカネより大きい、2=小さい、3=以上、4=以下、5=等しい）.
	public	int		damage_ratio_1; // [apply] ダメージ対象となったときにプレイヤーに与えるダメージ割合（独自計算のカウントダウンゲージ）.
	public	int		target_2;       // [apply] ダメージ対象（1=アカネより大きい、2=小さい、3=以上、4=以下、5=等しい）.
	public	int		damage_ratio_2; // [apply] ダメージ対象となったときにプレイヤーに与えるダメージ割合（独自計算のカウントダウンゲージ）.

	public MpWeatherMasterModel()
	{

	}

	/// <summary>
	/// Marshal.SizeOf gives the unmanaged byte size of one StStab, including the fixed string
	/// buffer. This is the amount Save allocates per record.
	/// </summary>
	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	/// <summary>
	/// The field order here sets the unmanaged byte layout, so Save and Load must use the same
	/// struct.
	/// </summary>
	private struct StStab
	{
		/// <summary>
		/// The name is stored in a fixed 64-character buffer, so a longer name does not fit whole.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string name; 	// [apply] 名称.
		public int id;			// [apply] ID.
		public int group_id;   	// [apply] ローテーション内の天候パターンのグループ.
		public int strength;   	// [apply] 天候の強さ（1～99の任意の値、または100固定）.
		public int target_1;    // [apply] ダメージ対象（1=アカネより大きい、2=小さい、3=以上、4=以下、5=等しい）.
		public int damage_ratio_1;// [apply] ダメージ対象となったときにプレイヤーに与えるダメージ割合（独自計算のカウントダウンゲージ）.
		public int target_2;    // [apply] ダメージ対象（1=アカネより大きい、2=小さい、3=以上、4=以下、5=等しい）.
		public int damage_ratio_2;// [apply] ダメージ対象となったときにプレイヤーに与えるダメージ割合（独自計算のカウントダウンゲージ）.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	public void Save( List<IntPtr> bytePtrs )
	{
		// Every public field is copied into the struct before marshaling.
		StStab tmp	= new StStab()
		{
			name    		= name,
			id				= id,
			group_id		= group_id,
			strength		= strength,
			target_1		= target_1,
			damage_ratio_1	= damage_ratio_1,
			target_2		= target_2,
			damage_ratio_2	= damage_ratio_2,
		};
		// Memory from AllocHGlobal is not managed by the garbage collector. The pointers collected
		// in bytePtrs must be released with Marshal.FreeHGlobal.
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		// The false argument means no old structure at dest is released first, which fits freshly
		// allocated memory.
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	public static MpWeatherMasterModel Load( IntPtr p )
	{
		MpWeatherMasterModel data	= new MpWeatherMasterModel();
		// p must point to a block written with this same StStab layout, such as one produced by
		// Save.
		StStab      tmp             = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.name               	= tmp.name;
		data.id                 	= tmp.id;
		data.group_id           	= tmp.group_id;
		data.strength           	= tmp.strength;
		data.target_1           	= tmp.target_1;
		data.damage_ratio_1     	= tmp.damage_ratio_1;
		data.target_2           	= tmp.target_2;
		data.damage_ratio_2     	= tmp.damage_ratio_2;
		return data;
	}
}

[System.Serializable]
public class MpYellMasterModel : ICacheModel
{
	public int		id;       		// [apply ID].
	public int		seq;       		// [apply 集計順].
	public int		type;       	// [apply 集計順].
	public string	name;       	// [apply 名称]【文字列13文字】.
	public string	comment;    	// [apply 発言内容]【文字列42文字】.
	public int[]	effects;        // [apply 効果ID3つ].

	public MpYellMasterModel()
	{

	}

	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string name; 		// [apply] 名称.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string comment;    	// [apply] 発言内容
		public int id;       		// [apply] ID.
		public int seq;				// [apply] 集計順.
		public int type;			// [apply] 集計順.
		public int effects1;		// [apply] 効果ID1.
		public int effects2;		// [apply] 効果ID2
		public int effects3;		// [apply] 効果ID3
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		// The variable-length effects array is flattened to three fixed slots, and missing entries
		// become 0. For example, {5} is saved as 5, 0, 0.
		StStab tmp	= new StStab()
		{
			name    = name,
			comment = comment,
			id 		= id,
			seq 	= seq,
			type 	= type,
			effects1= (effects != null) && (1 <= effects.Length) ? effects[0] : 0,
			effects2= (effects != null) && (2 <= effects.Length) ? effects[1] : 0,
			effects3= (effects != null) && (3 <= effects.Length) ? effects[2] : 0,
		};
		// As with the other masters, each call allocates one unmanaged block, which the owner of
		// bytePtrs must free later.
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpYellMasterModel Load( IntPtr p )
	{
		MpYellMasterModel data	= new MpYellMasterModel();
		StStab      tmp     	= (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.name   		= tmp.name;
		data.comment		= tmp.comment;
		data.id 			= tmp.id;
		data.seq 			= tmp.seq;
		data.type 			= tmp.type;
		// Load always builds exactly three effects, so an array saved as {5} comes back as
		// {5,0,0}.
		data.effects		= new int[]{
			tmp.effects1,
			tmp.effects2,
			tmp.effects3,
		};
		return data;
	}

}

[System.Serializable]
public class MpStampMasterModel : ICacheModel
{
	public int	id;				// [apply] ID.
	public int	seq;			// [apply] 集計順.
	public int	aid;			// [apply] AI番号.
	public int	type;			// [apply] タイプ（0=通常のスタンプ、1=レスキュー要請スタンプ）.
	public StampSendType send_type;	// スタンプ番号の受け渡し方法（cat_user_stamps_*.json を参照）

	public MpStampMasterModel()
	{

	}
	public bool IsRescue
	{
		// Any non-zero type counts as a rescue request, not only 1.
		get { return type != 0; }
	}

	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	private struct StStab
	{
		public int id;	// [apply] ID.
		public int seq;	// [apply] 集計順.
		public int aid;	// [apply] AI番号.
		public int type;// [apply] タイプ（0=通常のスタンプ、1=レスキュー要請スタンプ）.
		public int send_type;	// スタンプ番号の受け渡し方法（cat_user_stamps_*.json を参照）
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		// send_type is stored as a plain int in the struct and cast back to StampSendType in Load.
		StStab tmp	= new StStab()
		{
			id 		= id,
			seq 	= seq,
			aid 	= aid,
			type 	= type,
			send_type = (int)send_type
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpStampMasterModel Load( IntPtr p )
	{
		MpStampMasterModel data    = new MpStampMasterModel();
		StStab      tmp     = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.seq 			= tmp.seq;
		data.aid 			= tmp.aid;
		data.type 			= tmp.type;
		data.send_type		= (StampSendType)tmp.send_type;
		return data;
	}
}

[System.Serializable]
public class MpTickerMasterModel : ICacheModel
{
	/// <summary>
	/// Where a ticker of this master shows, as its type holds it: the title and menus
	/// (TITLE_GLOBAL), the home screen (HOME), home and menus (HOME_AND_MENU), every battle
	/// (BATTLE_GLOBAL) or the player's own battle (BATTLE). 0 shows it nowhere.
	/// </summary>
	public enum eType
	{
		NONE,
		TITLE_GLOBAL,
		HOME,
		HOME_AND_MENU,
		BATTLE_GLOBAL,
		BATTLE,
	}

	public int	id;				// [apply] チッカー番号.
	public int	type;			// [apply] 表示種別（1：独占、2：併記可、3：即時表示単発、4：即時表示継続）.
	public int	prio_btl;	    // [apply] バトル中の優先度.
	public int	prio_menu;	    // [apply] 画面遷移中の優先度.
	public TickerDir	dir;		// 表示方向.
	public int	cli_ver;		// 表示可能なバージョン.
	public string se;			// 表示時に鳴らすシード名.
	public string content;		// messages.content に埋め込んで表示する文字列，参照IDを含むことを想定.

	public MpTickerMasterModel()
	{

	}

	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	/// <summary>
	/// Both strings come first in a fixed layout: 64 characters for se and 512 for content. Longer
	/// text does not fit whole.
	/// </summary>
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string se;			// [apply] 表示時に鳴らすシード名.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
		public string content;	// [apply] messages.content に埋め込んで表示する文字列，参照IDを含むことを想定.
		public int		id;		// [apply] チッカー番号.
		public int		type;	// [apply] 表示種別（1：独占、2：併記可、3：即時表示単発、4：即時表示継続）.
		public int		prio_btl;	// [apply] バトル中の優先度.
		public int		prio_menu;	// [apply] 画面遷移中の優先度.
		public TickerDir dir;		// [apply] チッカーが表示される方向.
		public int		cli_ver;	// [apply] 表示可能なバージョン.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	public void Save( List<IntPtr> bytePtrs )
	{
		// Every public field is copied into the struct, including the TickerDir direction.
		StStab tmp	= new StStab()
		{
			id 		= id,
			type 	= type,
			prio_btl 	= prio_btl,
			prio_menu = prio_menu,
			cli_ver 	= cli_ver,
			dir 		= dir,
			content		= content,
			se 			= se,
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	public static MpTickerMasterModel Load( IntPtr p )
	{
		MpTickerMasterModel data	= new MpTickerMasterModel();
		StStab      tmp     	= (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.type 			= tmp.type;
		data.prio_btl 		= tmp.prio_btl;
		data.prio_menu 		= tmp.prio_menu;
		data.cli_ver 		= tmp.cli_ver;
		data.dir 			= tmp.dir;
		data.content		= tmp.content;
		data.se 			= tmp.se;

		return data;
	}
}

[System.Serializable]
public class MpMsgMasterModel : ICacheModel
{
	public int		id;         // [apply] 識別ID.
	public int		priority;   // [apply] トレーナー間メッセージの優先度.
	public string	content;    // [apply] 表示する文言.

	public MpMsgMasterModel()
	{

	}

	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	/// <summary>
	/// The content is held in a fixed 128-character buffer.
	/// </summary>
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string content;    // [apply] 表示する文言.
		public int id;			// [apply] 識別ID.
		public int priority;	// [apply] トレーナー間メッセージの優先度.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		StStab tmp	= new StStab()
		{
			id 			= id,
			priority 	= priority,
			content    	= content,
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpMsgMasterModel Load( IntPtr p )
	{
		MpMsgMasterModel data    	= new MpMsgMasterModel();
		StStab      tmp     = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.priority 		= tmp.priority;
		data.content   		= tmp.content;
		return data;
	}
}
[System.Serializable]
public class MpStatusRestoreMessages
{
	public	int		message_id;			// [.] メッセージのID.
	public	int		map_path_id;		// [.] メッセージが送信されたときのマップのパスの位置.
	public	string	sent_at;			// [.] メッセージが送信された日時.
	public MpStatusRestoreMessages()
	{

	}
}

[System.Serializable]
public class MpPlayerColorMasterModel : ICacheModel
{
	public int		id;		   			// [apply] 色ID.
	public string	head_t;    			// [apply] 頭の色[上].
	public string	head_b;    			// [apply] 頭の色[下].
	public string	body_t;     		// [apply] 体の色[上].
	public string	body_b;     		// [apply] 体の色[下].

	/// <summary>
	/// A fully transparent color in a cache field means "not yet parsed", so each getter parses
	/// again while the alpha stays about 0.
	/// </summary>
	private Color	head_t_col = Color.clear;
	private Color	head_b_col = Color.clear;
	private Color	body_t_col = Color.clear;
	private Color	body_b_col = Color.clear;

	public MpPlayerColorMasterModel()
	{

	}
	public Color	headColorTop
	{
		get {
			// Parsing happens only while the cached alpha is about zero. A color that really
			// parses with alpha 0 is therefore parsed on every call.
			if( Mathf.Approximately(head_t_col.a, 0.0f) )
			{
				// A missing '#' is added and written back into the field. For example, "FF0000"
				// becomes "#FF0000" before TryParseHtmlString reads it.
				if( !UnityUtility.IsNullOrEmpty(head_t) && !head_t.StartsWith("#") ){
					head_t	= string.Format("#{0}", head_t );
				}
				if( ColorUtility.TryParseHtmlString( head_t, out head_t_col ) )
				{
				}
			}
			return head_t_col;
		}
	}
	public Color	headColorBottom
	{
		get {
			if( Mathf.Approximately(head_b_col.a, 0.0f) )
			{
				if( !UnityUtility.IsNullOrEmpty(head_b) && !head_b.StartsWith("#") ){
					head_b	= string.Format("#{0}", head_b );
				}
				if( ColorUtility.TryParseHtmlString( head_b, out head_b_col ) )
				{
				}
			}
			return head_b_col;
		}
	}
	public Color	bodyColorTop
	{
		get {
			// Unlike the head getters, the '#' prefix is added on every call before the cache
			// check, but it is added only once.
			if( !UnityUtility.IsNullOrEmpty(body_t) && !body_t.StartsWith("#") ){
				body_t	= string.Format("#{0}", body_t );
			}
			if( Mathf.Approximately(body_t_col.a, 0.0f) )
			{
				if( ColorUtility.TryParseHtmlString( body_t, out body_t_col ) )
				{
				}
			}
			return body_t_col;
		}
	}
	public Color	bodyColorBottom
	{
		get {
			if( !UnityUtility.IsNullOrEmpty(body_b) && !body_b.StartsWith("#") ){
				body_b	= string.Format("#{0}", body_b );
			}
			if( Mathf.Approximately(body_b_col.a, 0.0f) )
			{
				if( ColorUtility.TryParseHtmlString( body_b, out body_b_col ) )
				{
				}
			}
			return body_b_col;
		}
	}


	public bool	IsValid
	{
		// The id 0 counts as valid. Only negative ids are invalid.
		get { return 0<=id; }
	}
	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	private struct StStab
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string head_t;    // [apply] 頭の色[上].
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string head_b;    // [apply] 頭の色[下].
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string body_t;     // [apply] 体の色[上].
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string body_b;     // [apply] 体の色[下].
		public int id;	// [apply] 色ID.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		StStab tmp	= new StStab()
		{
			id 			= id,
			head_t 		= head_t,
			head_b    	= head_b,
			body_t 		= body_t,
			body_b 		= body_b,
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpPlayerColorMasterModel Load( IntPtr p )
	{
		MpPlayerColorMasterModel data	= new MpPlayerColorMasterModel();
		StStab      tmp     = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.head_t 		= tmp.head_t;
		data.head_b   		= tmp.head_b;
		data.body_t 		= tmp.body_t;
		data.body_b 		= tmp.body_b;
		return data;
	}
}

[System.Serializable]
public class MpLockMasterModel : ICacheModel
{
	public int		id;			// [apply] ID.
	public int		type;		// [apply] ロック種別（1=見た目、2=ランク）.
	public int		required;   // [apply] 1=表示してもよい、2=受付してもよい、3=表示か受付するどちらか.
	public int		condition_type;
	public int		prm_1;		// 条件値.
	public int		prm_2;      // [apply] イベントやビーコンのレギオンランク.

	public MpLockMasterModel()
	{

	}
	public Defs.Coop.LockType		LockType{
		// The raw type is cast to the enum without checking that the value is defined.
		get{ return (Defs.Coop.LockType)type;}
	}
	public Defs.Coop.LockConditionType		ConditionType{
		get{ return (Defs.Coop.LockConditionType)condition_type;}
	}

	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	private struct StStab
	{
		public int id;	    		// [apply] ID.
		public int type;	    	// [apply] ロック種別（1=見た目、2=ランク）.
		public int required;    	// [apply] 1=表示してもよい、2=受付してもよい、3=表示か受付するどちらか.
		public int condition_type;	// 条件種類.
		public int prm_1;    		// 条件値.
		public int prm_2;     		// [apply] イベントやビーコンのレギオンランク.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		StStab tmp	= new StStab()
		{
			id 			= id,
			type 		= type,
			required 	= required,
			condition_type = condition_type,
			prm_1 		= prm_1,
			prm_2     	= prm_2,
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpLockMasterModel Load( IntPtr p )
	{
		MpLockMasterModel data	= new MpLockMasterModel();
		StStab      tmp     = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.type 			= tmp.type;
		data.required 		= tmp.required;
		data.condition_type = tmp.condition_type;
		data.prm_1 			= tmp.prm_1;
		data.prm_2 			= tmp.prm_2;
		return data;
	}
}

[System.Serializable]
public class MpDmyMasterModel : ICacheModel
{
	public int		id;	// [apply] AIが使用する台詞番号.
	/// <summary>
	/// This is the weight of this line in a weighted random draw.
	/// </summary>
	public int		prob;	// [apply] 加重抽選用.

	public MpDmyMasterModel()
	{

	}
	public static int StabSize{
		get { return Marshal.SizeOf( typeof(StStab) ); }
	}
	private struct StStab
	{
		public int id;	// [apply] ID.
		public int prob;	// [apply] 加重抽選用.
	}

	/// <summary>
	/// 構造体をバイト列へ変換.
	/// </summary>
	/// <param name="bytePtrs">バイト列</param>
	public void Save( List<IntPtr> bytePtrs )
	{
		// The record is marshaled into one unmanaged block, which the caller must free through the
		// pointer list.
		StStab tmp	= new StStab()
		{
			id 		= id,
			prob 	= prob,
		};
		IntPtr dest	= Marshal.AllocHGlobal( StabSize );
		Marshal.StructureToPtr( tmp, dest, false );
		bytePtrs.Add( dest );
	}
	/// <summary>
	/// バイト列から構造体へ変換.
	/// </summary>
	/// <param name="p">バイト列</param>
	public static MpDmyMasterModel Load( IntPtr p )
	{
		MpDmyMasterModel data    = new MpDmyMasterModel();
		StStab      tmp     = (StStab)Marshal.PtrToStructure( p, typeof(StStab) );
		data.id 			= tmp.id;
		data.prob 			= tmp.prob;
		return data;
	}

}

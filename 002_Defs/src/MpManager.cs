/*
 * Keeps one lazily created MpManager holding the multiplayer session state: the current event, the
 * lobby and room status, the member list, the player-color reservations, the map node lookup,
 * received yells, the battler slots and the ticker read state. Update runs every frame and adds up
 * wait time while polling is allowed. Once CONNECTABLE_TIME is reached, StartConnect hands the
 * request to MpConnectManager.DoConnect, and its finalize step resets the timer. Response data
 * comes back through UpdateUsers, UpdateBattlers, UpdateGotYells and the
 * UpdateMapData/UpdateTicker/UpdateStamp forwarders, which call the handlers in Callbacks. The
 * constructor points the ticker and stamp handlers at this class's own methods. Color reservations
 * are saved through SaveManager as tab/newline text on pause and on Dispose, and loaded when
 * Instance is created. Dispose resets the fields and clears the singleton, so the next Instance
 * access builds a new manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ext;

// ネットワーク通信を行い、マルチプレイを進行させるクラス

#region クラス定義

[System.Serializable]
public class MpManager : IDisposable
{

    #region クラス定義

	// 非初期化(または無効な値を指定) 用
	public static class Def
	{
        // 接続待ち時間
		public const int CONNECT_WAIT_TIME = 0;
		// ロビーバトルの種類 : -1
		public const int LOBBY_TYPE = -1;
		// ユーザー削除（キック）ID
		public const int KICK_USER_ID = 0;
		// マイユーザー
		public const MpRtMemberModel ME = null;
		// 待機中のロビー数
		public const int N_WAITING_LOBBY = 0;
		// ルームコード
		public const string ROOM_CODE = "";
		// 時間のみの停止
		public const bool STOP_TIME_COUNT = false;
		// 選ばれたエール
		public const int SELECTED_YELL_ID = 0;
		// マップ
		public const FmMapCore FMMAP_CORE = null;
		// プレイヤーカラー（フラッグ）予約 : (empty)
		public const int NEXT_PCOLOR_EMPTY_IDX = 0;
		// RTを無条件で許可 : false
		public const bool IS_ALLOW_ONCE_CONNECT = false;
        // 最後に読んだティッカーID : 0
        public const ulong LASTREAD_TICKER_ID = 0;
        // マップシーンでの通信を継続 : false
        public const bool IS_STAY_MAP = false;
        // ロビーでの状態チェックを許可 : false
        public const bool IS_LOBBY_CHECKABLE = false;
        // 最初のマップパスID : 0
        public const int FIRST_MAPPATH_ID = 0;
        // 最終更新時間 : DateTime.MinValue
        public static readonly DateTime LAST_UPDATE_TIME = DateTime.MinValue;
    }

	// ゲーム中のバトラーのボーナス効果種類
	public static class BattlerBonusEffType
	{
		public const int ATK_UP = 0;	// 攻撃力アップ
		public const int RECV_DMG = 1;	// 受けるダメージ減少
		public const int SKILL_BOOST = 2;	// スキル連続ダメージ加算
		/// <summary>
		/// Count of the bonus kinds above, so it can size an array indexed by them.
		/// </summary>
		public const int LENGTH = 3;	// 要素数
	}

	// 設定値
	public static class Config
	{
		/// <summary>
		/// Used only as the starting capacity of m_added_uid_list.
		/// </summary>
		public const int ENTRY_MAX = 20;	// バトルエントリー情報取得数
		/// <summary>
		/// Sizes m_update_battlers_ary and sets the loop count in GetUpdatedBattlers, so any array
		/// passed there needs at least this many non-null elements.
		/// </summary>
		public const int BATTLER_MAX = 3;	// 一緒に戦うユーザー数
		/// <summary>
		/// isConnectableTime compares m_connect_wait_time against this. Update adds deltaTime
		/// divided by Time.timeScale each eligible frame.
		/// </summary>
		public const float CONNECTABLE_TIME = 5f;		// 通信可能な経過時間
		public const double OFFLINE_SECONDS = 60;		// オフラインとみなす経過秒数（1分=60秒）
		public const int BATTLER_BONUS_MAX = 20;	// ゲーム中のバトラーのボーナス効果最大個数
	}

    // 受け取ったエールの情報
    public struct GotYellData
    {
        public int uid;
        public int yell_id;
        public int map_path_id;
        public System.DateTime addedTime;

        /// <summary>
        /// AddYellList uses this to skip duplicates. All four fields must match, so the same yell
        /// from the same user with a different time counts as a new entry.
        /// </summary>
        public bool Equals(int _uid, int _yell_id, int _map_path_id, System.DateTime _addedTime)
        {
            return (uid == _uid && yell_id == _yell_id && map_path_id == _map_path_id && addedTime == _addedTime);
        }
    }
    
    // 接続状態
	public static class ConnectionStatusType
	{
		/// <summary>
		/// RestartTimeCounts unpauses polling only while the status is NORMAL. LeaveRoom sets
		/// NORMAL before it restarts.
		/// </summary>
		public const int NORMAL = 0;						// 通常接続
		public const int STOP_BY_DUNGEON_OVER = 1;	// マップまわりの問題で停止
        public const int STOP_BY_ERROR = 2;         // エラーで停止
    }

	// ティッカー
	public static class TickerType
	{
		public const int NONE = 0;						// なし
		public const int BATTLE = 1;					// バトル
		public const int MENU = 2;						// メニュー画面
		public const int BATTLE_AND_MENU = 3;			// バトル+メニュー画面
		public const int NOT_FOR_MP = 4;				// マルチ以外
	}

	// コールバック
	public class Callbacks : IDisposable
	{
		/// <summary>
		/// Each property below just reads or writes one of these fields. The MpManager forwarders
		/// invoke them through SafeInvoke.
		/// </summary>
		System.Action<List<MpRtMemberModel>>											m_on_success;				// ルーム参加できた時
		System.Action<List<MpRtMemberModel>>											m_getmember_all_on_success;	// ユーザー全員のデータを取得できた時		
		System.Action<MpRtMemberModel>													m_on_finished_comp_count_member;	// メンバーの達成数の実数を取得した時
		System.Action<WWWOperation>														m_on_failed;				// 失敗した時
		System.Action<WWWOperation>														m_on_need_back_to_title;	// マルチから抜けてゲームタイトルへ戻るべき状態
        System.Action<WWWOperation>                                                     m_on_kicked;                // キックされた時
        System.Action<WWWOperation>                                                     m_on_need_back_to_coop_top; // 協力トップへ戻るべき状態
		System.Action<WWWOperation>														m_on_cancel;				// 中断された
		System.Action<MpRtMemberModel>													m_user_added;				// ユーザーを追加
		System.Action<MpRtMemberModel>													m_user_deleted;				// ユーザーを削除
		System.Action<MpRtMapPointModel[]>												m_updated_map;				// ユーザー更新後のマップ位置情報
		System.Action<MpRtTickerModel[]>												m_updated_ticker;			// ユーザー更新後のティッカー情報
		System.Action<Dictionary<int, MpRtUserStampStructModel>>						m_updated_stamp;			// ユーザー更新後のスタンプ情報
		System.Action<MpLobbyStatusModel>												m_updated_lobby_match;		// ロビーマッチング中の通信
		System.Action<MpLobbyStatusModel>												m_finished_lobby_match;		// ロビーマッチングが終了
        System.Action<WWW_ERROR_CODE>													m_need_handling_force_leave_room_error;	// ルームから自動退室（エラー通信時に抜けた時)


        /// <summary>
        /// コールバックをクリア
        /// </summary>
        public void Clear()
		{
			// Also clears UpdateTicker and UpdateStamp, which the MpManager constructor pointed at
			// its own handlers. After Clear, ticker and stamp data reach nothing until
			// SetTickerCallback and SetStampCallback run again.
			OnSuccess					= null;
			OnFailed					= null;
			OnCancel					= null;
			OnKicked					= null;
			UserAdded					= null;
			UserDeleted					= null;
			OnGetMemberDetailSuccess	= null;
			OnFinishedCompleteCountOfMember = null;
			OnNeedBackToTitle			= null;
            OnNeedBackToCoopTop         = null;
			OnForceLeavedRoomError		= null;
			UpdateMap					= null;
			UpdateTicker				= null;
			UpdateStamp					= null;
			UpdatedLobbyMatch			= null;
			FinishedLobbyMatch			= null;
		}

		// 入室成功
		public System.Action<List<MpRtMemberModel>> OnSuccess
		{
			get { return m_on_success; }
			set { m_on_success = value; }
		}

		// ユーザー全員のデータを取得成功
		public System.Action<List<MpRtMemberModel>> OnGetMemberDetailSuccess
		{
			get { return m_getmember_all_on_success; }
			set { m_getmember_all_on_success = value; }
		}

		// 戦っているメンバー数の詳細な達成数を取得
		public System.Action<MpRtMemberModel> OnFinishedCompleteCountOfMember
		{
			get { return m_on_finished_comp_count_member; }
			set { m_on_finished_comp_count_member = value; }
		}

		// 失敗したら
		public System.Action<WWWOperation> OnFailed
		{
			get { return m_on_failed; }
			set { m_on_failed = value; }
		}

		// マルチ進行を中止してゲームタイトルに戻す処理
		public System.Action<WWWOperation> OnNeedBackToTitle
		{
			get { return m_on_need_back_to_title; }
			set { m_on_need_back_to_title = value; }
		}

		// キックされた
		public System.Action<WWWOperation> OnKicked
		{
			get { return m_on_kicked; }
			set { m_on_kicked = value; }
		}

		// 協力トップへ戻る
		public System.Action<WWWOperation> OnNeedBackToCoopTop
		{
			get { return m_on_need_back_to_coop_top; }
			set { m_on_need_back_to_coop_top = value; }
		}

		// 中断
		public System.Action<WWWOperation> OnCancel
		{
			get { return m_on_cancel; }
			set { m_on_cancel = value; }
		}

		// ユーザーの追加
		public System.Action<MpRtMemberModel> UserAdded
		{
			get { return m_user_added; }
			set { m_user_added = value; }
		}

		// ユーザーの削除
		public System.Action<MpRtMemberModel> UserDeleted
		{
			get { return m_user_deleted; }
			set { m_user_deleted = value; }
		}

		// マップ更新
		public System.Action<MpRtMapPointModel[]> UpdateMap
		{
			get { return m_updated_map; }
			set { m_updated_map = value; }
		}

		// ティッカー更新
		public System.Action<MpRtTickerModel[]> UpdateTicker
		{
			get { return m_updated_ticker; }
			set { m_updated_ticker = value; }
		}

		// スタンプ更新
		public System.Action<Dictionary<int, MpRtUserStampStructModel>> UpdateStamp
		{
			get { return m_updated_stamp; }
			set { m_updated_stamp = value; }
		}

		// ロビーマッチング中
		public System.Action<MpLobbyStatusModel> UpdatedLobbyMatch
		{
			get { return m_updated_lobby_match; }
			set { m_updated_lobby_match = value; }
		}

		// ロビーマッチング終了
		public System.Action<MpLobbyStatusModel> FinishedLobbyMatch
		{
			get { return m_finished_lobby_match; }
			set { m_finished_lobby_match = value; }
		}

		// ルーム強制退室
		public System.Action<WWW_ERROR_CODE> OnForceLeavedRoomError
		{
			get { return m_need_handling_force_leave_room_error; }
			set { m_need_handling_force_leave_room_error = value; }
		}

		/// <summary>
		/// Only the UserDeleted and UpdateMap handlers are released here. Every other handler stays
		/// assigned.
		/// </summary>
		public void Dispose()
		{
			m_user_deleted = null;
			m_updated_map = null;
		}
	}

	#endregion // クラス定義

	// ----------------------------------------------------------------------------
	// メンバ変数
	// ----------------------------------------------------------------------------

	Callbacks									m_callback		= null;				// コールバック

	/// <summary>
	/// Created once by ReloadMap and then reused, and set back to null by Dispose.
	/// </summary>
	FmMapCore									m_fmmap			= null;				// マップ

	/// <summary>
	/// Built by ReloadMap and keyed by map path id. It stays null until the first reload, which is
	/// why the getters below check for null.
	/// </summary>
	Dictionary<int, FmNode>						nodeDic = null;             // マップパスIDごとのノード
	Dictionary<int, int>						nodeDistanceDic = null;		// ノードごとの距離

	/// <summary>
	/// Maps a user id to an index into m_pcolor_ary. A stored index can be at or beyond the array
	/// length, because SearchPcolNextEmptyIndex returns max+1 when every slot is taken, so readers
	/// wrap it with a modulo.
	/// </summary>
	Dictionary<int, int>						m_reserved_pcols = new Dictionary<int, int>(32, UnityUtility.IntComparer);	// プレイヤーカラー（またはフラッグ）：ユーザーID→カラー配列のインデックスの接続
	MpPlayerColorMasterModel[]					m_pcolor_ary	= null;				// プレイヤーカラー（またはフラッグ）配列
	/// <summary>
	/// The preferred slot for the next new user. Assigning a user does not move it. GetColorModel
	/// searches again when the slot is taken, and RemoveUserInPcolReserve rewinds it to the slot
	/// just freed.
	/// </summary>
	int											m_next_pcolor_empty_index	= 0;// プレイヤーカラー（またはフラッグ）配列での次の空きインデックス
    int                                         m_1st_map_path_id  = 0;      // 最初のマップパスID
    int											m_selected_yell_id	= 0;				// 選ばれたエール
	/// <summary>
	/// A shared fallback with id -1. It is returned whenever no real color can be given and is
	/// never stored in the reservations.
	/// </summary>
	readonly MpPlayerColorMasterModel			INVALID_PCOLOR = new MpPlayerColorMasterModel() { id=-1, head_t="#FFFFFF", head_b="#FFFFFF", body_t = "#FFFFFF", body_b = "#FFFFFF" };
	/// <summary>
	/// Reused buffer, so each save rebuilds the text without allocating a new builder.
	/// </summary>
	readonly System.Text.StringBuilder			sb_pcol_io	= new System.Text.StringBuilder(256);	// プレイヤーカラー予約一覧の入出力用

	MpStatusModel								m_mp_status			= new MpStatusModel();	// 状態
	int											m_selected_lobby_type	= Def.LOBBY_TYPE;	// 選ばれたロビータイプ
	int											_event_id		= 0;				// イベントID

	System.DateTime								lastUpdateTime	= Def.LAST_UPDATE_TIME;	// 最終更新時間

	/// <summary>
	/// Only the Instance getter calls this, and it runs LoadPcolReserve right after. Field
	/// initializers run first, so the battler array already exists when its slots are filled here.
	/// </summary>
	private MpManager()
	{
		for (int i = 0; i < m_update_battlers_ary.Length; i++)
		{
			m_update_battlers_ary[i]	= new MpBattlersModel();
		}

		// Restores the persisted ticker read marker, so tickers already read in an earlier session
		// stay hidden.
		m_lastread_ticker_id	= SaveManager.Instance.LoadLastReadTickerId();

		SetStampCallback();
		SetTickerCallback();

		// The ticker check time is seeded only when WWWManager already exists. Otherwise it stays
		// at MinValue until a later SetTickerCheckTime call.
		if (!WWWManager.IsNull())
		{
			SetTickerCheckTime(WWWManager.Instance.Now);
		}
	}

	/// <summary>
	/// 現在のイベントIDをチェックして補正する
	/// </summary>
	public void CheckCurrentEventId()
	{
		// イベントIDが未設定なら開催中のイベントIDを設定
		if (Instance.event_id == 0)
		{
			// Runs only when no event is set. If no event is current at the server time, event_id
			// stays 0, and isNotUpdatable then blocks every connection.
			System.DateTime now = WWWManager.Instance.Now;
			MpEventDateMasterModel	event_model	= MasterManager.Instance.GetCurrentMp(now);
			if (event_model != null)
			{
				Instance.event_id	= event_model.id;
			}
		}
	}

	/// <summary>
	/// イベントから抜ける
	/// </summary>
	public void LeaveEvent()
	{
		// Disposes the status object in place, so the same MpStatusModel instance is reused
		// afterward.
		Instance.m_mp_status.Dispose();
	}

	string										m_in_and_search_room_code		= string.Empty;		// 入室画面で入力した部屋コード／ルーム検索画面で入力したコードの一時保存
	MpRoomStatusModel							m_room_stat			= new MpRoomStatusModel();// 現在の部屋の状態

	int					m_kick_user_id			= Def.KICK_USER_ID;	// キック対象のユーザーID
	bool				m_is_pause_rt			= false;// RTが停止しているか
	bool				m_is_stay_map			= false;// マップ停止中もRTを実施するか？
	bool				m_is_lobby_checkable	= false;// ロビー待機中にRTを実施するか？
	float				m_connect_wait_time		= Def.CONNECT_WAIT_TIME;	// 通信の間隔を測る時間
	int					m_connect_status		= ConnectionStatusType.NORMAL;	// 接続制御中の状態
	MpLobbyListModel[]	lobbyList				= null;			// ロビー一覧
	int					m_num_waiting_lobby		= Def.N_WAITING_LOBBY;	// 待機中のロビー数
	MpRtMemberModel		m_me					= Def.ME;	// マイユーザー
	List<MpRtMemberModel> m_users				= new List<MpRtMemberModel>(32);// ユーザー一覧
	int					m_list_yell_read_idx	= 0;		// エールリストを読んだインデックス
	bool				m_is_battlers_updating	= false;	// バトラーリストが不安定な状態か？
	ulong				m_lastread_ticker_id	= Def.LASTREAD_TICKER_ID;				// 最後に読んだティッカーID

	// ----------------------------------------------------------------------------
	// プロパティ
	// ----------------------------------------------------------------------------

	public Callbacks Callback
	{
		get
		{
			if(m_callback == null)
			{
				m_callback	= new Callbacks();
			}
			return m_callback;
		}
	}
	public FmMapCore fmmap
	{
		get
		{
			return m_fmmap;
		}
	}
	public Dictionary<int, FmNode> NodeDic
	{
		get { return nodeDic; }
	}

	/// <summary>
	/// マップパスのインデックス番号からマップパス番号を獲得
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public int GetMapPathId(int index)
	{
		// Returns -1 when no map master exists for the current event_id. Otherwise the master
		// resolves the index.
		MpEventMapMasterModel	mapModel	= MasterManager.Instance.GetMapMaster(event_id);
		if (mapModel == null)	{ return -1; }

		return mapModel.GetMapPathId(index);
	}

	/// <summary>
	/// マップパス番号からマップパスのインデックス番号を獲得
	/// </summary>
	/// <param name="mapPathId"></param>
	/// <returns></returns>
	public int GetIndexFromMapPathId(int mapPathId)
	{
		MpEventMapMasterModel	mapModel	= MasterManager.Instance.GetMapMaster(event_id);
		if (mapModel == null)	{ return -1; }

		return mapModel.GetIndexFromMapPathId(mapPathId);
	}

	/// <summary>
	/// mapPathIdからノードを取得
	/// </summary>
	/// <param name="mapPathId"></param>
	public FmNode GetNodeByMapPathId(int mapPathId)
	{
		if (nodeDic == null)	{ return null; }

		return UnityUtility.GetValue(nodeDic, mapPathId, null);
	}

	/// <summary>
	/// ノードのidからdistanceを取得
	/// </summary>
	/// <param name="mapPathId"></param>
	public int GetNodeDistance(int mapPathId)
	{
		if (nodeDistanceDic == null)	{ return 0; }

		return UnityUtility.GetValue(nodeDistanceDic, mapPathId, 0);
	}

	/// <summary>
	/// マップの再読み込みを試みる
	/// </summary>
	/// <returns></returns>
	public bool ReloadMap()
	{
		// With no map master, returns false and leaves the map, the colors and both dictionaries
		// untouched.
		MpEventMapMasterModel	mapModel	= MasterManager.Instance.GetMapMaster(event_id);
		if (mapModel == null) { return false; }

		//マッピングデータのロード
		if(m_fmmap == null)
		{
			m_fmmap = new FmMapCore(UnityEngine.Vector3.zero, null);
		}

		// プレイヤーカラーの一覧を読み込む
		m_pcolor_ary	= MasterManager.Instance.CreatePlayerColorArray();

		// FmMapの生成
		bool isSuccess	= fmmap.LoadNodeDataFromJson(mapModel.map);
		// Node indices are turned into map path ids through this master, which is looked up
		// separately from mapModel.
		MpEventMapMasterModel mapMaster = MpUtility.GetMapMaster();

		// Both dictionaries are replaced on each reload, so no nodes from an earlier map remain.
		// Dictionary.Add throws ArgumentException if two nodes resolve to the same map path id.
		nodeDic = new Dictionary<int, FmNode>();
		nodeDistanceDic = new Dictionary<int, int>();

		for (int i = 0; i < fmmap.m_nodeCtrlList.Count; ++i) {
			FmNodeCtrl c = fmmap.m_nodeCtrlList[i];
			foreach (FmNode node in c.m_nodeDic.Values) {
				int mapPathId = mapMaster.GetMapPathId(node.m_index);
				nodeDic.Add(mapPathId, node);
				nodeDistanceDic.Add(mapPathId, MpUtility.GetDistance(node));
			}
		}

		// Returns the result of the JSON load, but the dictionaries are rebuilt from whatever
		// nodes the map holds either way.
		return isSuccess;
	}

	/// <summary>
	/// プレイヤーカラーの割り当てを決めたユーザーか判定
	/// </summary>
	/// <param name="user_id"></param>
	/// <returns></returns>
	public bool HasConfiguredColorUser(int user_id)
	{
		return m_reserved_pcols.ContainsKey(user_id);
	}

	/// <summary>
	/// プレイヤーカラー（またはフラッグ）のマスターモデルを取得（指定したユーザーがいなければ無効モデルを返却）
	/// </summary>
	/// <param name="user_id"></param>
	/// <returns></returns>
	public MpPlayerColorMasterModel GetFlagColorModel(int user_id)
	{
		// Unlike GetColorModel, this never creates a reservation. A user without one gets
		// INVALID_PCOLOR instead of a new slot.
		if (HasConfiguredColorUser(user_id))
		{
			return GetColorModel(user_id);
		}
		else
		{
			return INVALID_PCOLOR;
		}
	}

	/// <summary>
	/// プレイヤーカラー（またはフラッグ）のマスターモデルを取得
	/// </summary>
	/// <param name="user_id"></param>
	/// <returns></returns>
	public MpPlayerColorMasterModel GetColorModel(int user_id)
	{
		// If the color array has not been loaded by ReloadMap yet, the fallback is returned and no
		// reservation is recorded.
		if (UnityUtility.IsNullOrEmpty(m_pcolor_ary))
		{
			return INVALID_PCOLOR;
		}

		if (m_reserved_pcols.ContainsKey(user_id))
		{
			// すでに割り当て済みの場合
			int		idx	= m_reserved_pcols[user_id];
			if(idx < 0)
			{
				return INVALID_PCOLOR;
			}
			// A stored index past the end wraps around. With 8 colors, a stored 10 gives 10 % 8 =
			// 2.
			if(idx >= m_pcolor_ary.Length)
			{
				idx	%= m_pcolor_ary.Length;
			}
			return m_pcolor_ary[idx];
		}

		// 次の優先空きインデックスがすでに割り当て済みなら空きを検索
		if (m_reserved_pcols.ContainsValue(m_next_pcolor_empty_index))
		{
			int		next_empty_idx	= SearchPcolNextEmptyIndex();
			if (next_empty_idx < 0)		{ return INVALID_PCOLOR; }

			// 見つかった空きインデックスを新たな優先空きインデックスにする
			m_next_pcolor_empty_index = next_empty_idx;
		}

		// 新規割り当て
		m_reserved_pcols[user_id]	= m_next_pcolor_empty_index;
		// The index is stored unwrapped and wrapped only when read. In the full case with 4
		// colors, the new user stores 4 and gets color 4 % 4 = 0, the same as slot 0.
		return m_pcolor_ary[m_next_pcolor_empty_index % m_pcolor_ary.Length];
	}

	/// <summary>
	/// プレイヤーカラー予約一覧を保存
	/// </summary>
	void SavePcolReserve()
	{
		// With no reservations nothing is written, so whatever cache SaveManager already holds is
		// kept.
		if (UnityUtility.IsNullOrEmpty(m_reserved_pcols))	{ return; }

		// 一覧を作成
		sb_pcol_io.Length	= 0;
		for (var e = m_reserved_pcols.GetEnumerator(); e.MoveNext(); )
		{
			// Writes one "userId<TAB>index<NEWLINE>" line per reservation, for example "123\t2\n".
			// LoadPcolReserve reads this exact format.
			sb_pcol_io.AppendFormat("{0}{1}{2}{3}", e.Current.Key, TAB_CHAR[0], e.Current.Value, NEWLINE_CHAR[0]);
		}

		// キャッシュが作成されていれば一覧を保存
		if (sb_pcol_io.Length > 0)
		{
			SaveManager.Instance.SavePcolCache(sb_pcol_io.ToString());
		}
	}

	/// <summary>
	/// プレイヤーカラー予約一覧を読み込み
	/// </summary>
	void LoadPcolReserve()
	{
		string		cache_data	= SaveManager.Instance.LoadPcolCache();
		// A missing or empty cache leaves the current reservations as they are.
		if (UnityUtility.IsNullOrEmpty(cache_data))		{ return; }

		// 読み込んでしまって良いので予約リストを初期化
		m_reserved_pcols.Clear();

		// 改行区切りの行
		string[]	lines	= cache_data.Split(NEWLINE_CHAR);
		for(int i = 0; i < lines.Length; i++)
		{
			// タブ区切りのキー・値の組
			string[]	col	= lines[i].Split(TAB_CHAR);
			if (UnityUtility.IsNullOrEmpty(col) || col.Length != 2)		{ continue; }

			int			uid	= 0;
			// Lines whose fields are not integers are skipped. If a user id repeats, the later
			// line wins through the indexer assignment.
			if (!int.TryParse(col[0], out uid))		{ continue; }

			int			val	= 0;
			if (!int.TryParse(col[1], out val))		{ continue; }

			m_reserved_pcols[uid]	= val;
		}
	}

	/// <summary>
	/// プレイヤーの予約一覧からプレイヤーを削除
	/// </summary>
	/// <param name="user_id"></param>
	void RemoveUserInPcolReserve(int user_id)
	{
		if (m_reserved_pcols.ContainsKey(user_id))
		{
			// 優先空きインデックスを切り戻す
			m_next_pcolor_empty_index	= m_reserved_pcols[user_id];

			m_reserved_pcols.Remove(user_id);
		}
	}

	/// <summary>
	/// 次の空きインデックスを検索
	/// </summary>
	/// <returns></returns>
	int SearchPcolNextEmptyIndex()
	{
		// 配列範囲内で空いているインデックスを探す
		for(int i = 0; i < m_pcolor_ary.Length; i++)
		{
			// Returns the lowest index in [0, Length) that no user holds.
			if(!m_reserved_pcols.ContainsValue(i))		{ return i; }
		}

		// どうしようもないので、予約一覧の最大値を探して+1して返す
		int		max_val	= 0;
		for (var e = m_reserved_pcols.GetEnumerator(); e.MoveNext(); )
		{
			var		val	= e.Current.Value;
			if(max_val < val)	{ max_val = val; }
		}

		// With every slot taken, returns one past the highest stored index. For 3 colors held as
		// {0,1,2}, this returns 3.
		return max_val + 1;
	}

    #region プロパティ

    //最初のパスを得る
    public int FirstMapPathId
    {
        // UpdateUsers puts this id in place of any incoming map_path_id of 0.
        get { return m_1st_map_path_id; }
        set { m_1st_map_path_id = value; }
    }

    public MpStatusModel mp_status
	{
		get { return m_mp_status; }
		set { m_mp_status = value; }
	}

	public int my_cp
	{
		get { return m_mp_status.point; }
	}

	public int selectedYellId
	{
		get { return m_selected_yell_id; }
		set { m_selected_yell_id = value; }
	}

	/// <summary>
	/// 選択した（予定中の）エールが0の場合の補正。
	/// エールIDが0で有効なことはあり得ないのでMasterManagerからリストを参照して補正する。
	/// </summary>
	public bool FixSelectedYellZeroID()
	{
		// Does nothing and returns false when a yell is already chosen. It returns true only when
		// it sets one.
		if (Instance.selectedYellId != 0)
			return false;

		List<MpYellMasterModel> yell_master = MasterManager.Instance.GetYellAll();
		if (!UnityUtility.IsNullOrEmpty(yell_master))
		{
            // 最小IDのエールを選択する
            System.Int32 id_sum = System.Int32.MaxValue;

            // Finds the smallest yell id, with Int32.MaxValue as the "none found" marker. Ids {5,
            // 2, 9} select 2.
            for (System.Int32 m = 0; m < yell_master.Count; m++) {
                if(yell_master[m].id < id_sum) {
                    id_sum = yell_master[m].id;
                }
            }
             if (id_sum != System.Int32.MaxValue)
            {
               Instance.selectedYellId = id_sum;
               return true;
            }
		}
		return false;
	}


    public int event_id
	{
		get { return _event_id; }
		set { _event_id = value; }
	}

	public bool isPauseRT
	{
		get { return m_is_pause_rt; }
	}

	public bool isStayMap
	{
		get { return m_is_stay_map; }
		set { m_is_stay_map = value; }
	}

	public bool isLobbyCheckable
	{
		get { return m_is_lobby_checkable; }
		set { m_is_lobby_checkable = value; }
	}

	public float connectWaitTime
	{
		get { return m_connect_wait_time; }
	}

	public int ConnectStatus
	{
		get { return m_connect_status; }
		set { m_connect_status = value; }
	}

	public int selectedLobbyType
	{
		get { return m_selected_lobby_type; }
		set { m_selected_lobby_type = value; }
	}

	public MpLobbyListModel[] LobbyList
	{
		get { return lobbyList; }
		set { lobbyList = value; }
	}

	/// <summary>
	/// ロビーに入る
	/// </summary>
	public void EnterLobby()
	{
		// Only the play status changes here. Polling in Waiting also depends on isLobbyCheckable
		// and on the Menu scene.
		Instance.m_mp_status.status	= MpPlayStat.Waiting;
	}

	/// <summary>
	/// ロビーから抜ける（イベントIDとポイントは保持）
	/// </summary>
	public void LeaveLobby()
	{
		// Saves the event id and point before Dispose clears them, then puts them back. The event
		// id written to SaveManager is the manager's own event_id, not the status copy.
		int		keep_event_id	= Instance.m_mp_status.event_id;
		int		keep_point		= Instance.m_mp_status.point;
		Instance.m_mp_status.Dispose();
		Instance.m_mp_status.event_id	= keep_event_id;
		Instance.m_mp_status.point		= keep_point;
		SaveManager.Instance.SaveMyJoinedEventId(Instance.event_id);
		// The waiting-lobby count goes back to its default of 0.
		m_num_waiting_lobby	= Def.N_WAITING_LOBBY;
	}

    public string enteredRoomCodeForInRoomAndSearch
    {
        get { return m_in_and_search_room_code; }
        set { m_in_and_search_room_code = value; }
    }

    // 現在、自分がいる部屋コード
    public string currentRoomCode
    {
        get
        {
            // Both the getter and the setter need a room object. Without one, reads give an empty
            // string and writes are dropped.
            if (m_room_stat == null || m_room_stat.room == null) return string.Empty;
            return m_room_stat.room.code;
        }
        set
        {
            if (m_room_stat == null || m_room_stat.room == null) return;
            m_room_stat.room.code   = value;
        }
    }

    public int nWaitingLobby
	{
		get { return m_num_waiting_lobby; }
		set { m_num_waiting_lobby = value; }
	}

	public MpRoomStatusModel roomStat
	{
		get { return m_room_stat; }
		set { m_room_stat = value; }
	}

	public int room_cp
	{
		// Requires m_room_stat and its room to be non-null. There is no guard here, unlike
		// currentRoomCode.
		get { return m_room_stat.room.points; }
		set { m_room_stat.room.points = value; }
	}

	/// <summary>
	/// 部屋に入る
	/// </summary>
	/// <param name="room_id"></param>
	public void EnterRoom(string room_id)
	{
		// The code is stored only if a room object already exists, because the setter drops it
		// otherwise. Me must be set before this call, since FixPosition is called on it.
		currentRoomCode		= room_id;
		m_mp_status.status	= MpPlayStat.InRoom;
		Me.FixPosition();

		// ティッカーの既読情報をリセット
		lastread_ticker_id	= Def.LASTREAD_TICKER_ID;
		SaveLastReadTickerId();
		ResetTickerHandledId();
		SetTickerCheckTime(WWWManager.Instance.Now);
	}

	/// <summary>
	/// 部屋に関するバッファをクリア
	/// </summary>
	public void ClearRoomBuffers()
	{
		m_num_waiting_lobby	= Def.N_WAITING_LOBBY;

		if (Instance.Me != null)
		{
			// Clears the three message slots of the own user.
			for (int i = 0; i < 3; i++)
			{
				Instance.Me.SetMsg(i, 0, 0, System.DateTime.MinValue);
			}
		}

		lastread_ticker_id	= Def.LASTREAD_TICKER_ID;
		SaveLastReadTickerId();
		ResetTickerHandledId();

		// GameManager is notified first, then every user is removed through DeleteMpUser, which
		// fires UserDeleted and releases colors, and MenuManager is notified last.
		GameManager.Instance.OnRequestClearMapPathId();
		ResetMpUsers();
		MenuManager.Instance.OnRequestClearCoopMap();
	}

	/// <summary>
	/// 部屋から抜ける
	/// </summary>
	/// <param name="isKicked"></param>
	public void LeaveRoom(bool isKicked = false)
	{
		// Zero is saved as the joined event. CheckCurrentEventId then runs later in this method
		// and may set event_id to whatever event is being held at that moment.
		Instance.event_id	= 0;
		SaveManager.Instance.SaveMyJoinedEventId(Instance.event_id);
		Instance.currentRoomCode					= string.Empty;
		Instance.enteredRoomCodeForInRoomAndSearch	= string.Empty;
		Instance.m_mp_status.status	= isKicked ? MpPlayStat.Kicked : MpPlayStat.Default;
		Instance.m_room_stat.Dispose();

		ClearRoomBuffers();
		CheckCurrentEventId();

		// The status must be NORMAL before RestartTimeCounts, because that method returns early
		// for any other status.
		ConnectStatus	= ConnectionStatusType.NORMAL;
		RestartTimeCounts();
	}

	public int kickTargetId
	{
		get { return m_kick_user_id; }
		set { m_kick_user_id = value; }
	}

	public string msgJson
	{
		get
		{
			if (m_me != null) return m_me.msgJson;
			else return string.Empty;
		}
	}

    // ユーザーのリスト
	public List<MpRtMemberModel> UsersList
	{
		get { return m_users; }
	}

    // マイユーザー
    public MpRtMemberModel Me
	{
		get { return m_me; }
	}


	string			m_myUpdateDateStr = string.Empty;       // マイユーザーの更新日（文字列）
	/// <summary>
	/// Starts at the server time when the manager is built. UpdateMyUpdateDate replaces it once the
	/// own user reports a timestamp.
	/// </summary>
	System.DateTime m_myUpdateDate    = WWWManager.Instance.Now;    // マイユーザーの更新日（DateTime）

	/// <summary>
	/// マイユーザーの更新日を取得
	/// </summary>
	public System.DateTime MyUpdateDate
	{
		get { return m_myUpdateDate; }
	}

	/// <summary>
	/// マイユーザーの更新日の更新
	/// </summary>
	void UpdateMyUpdateDate()
	{
		if (m_me == null)	{ return; }
		if (UnityUtility.IsNullOrEmpty(m_me.updatedat))		{ return; }
		// Parses only when the string has changed, so repeated responses with the same timestamp
		// skip ParseDate.
		if (m_me.updatedat == m_myUpdateDateStr)	{ return; }

		m_myUpdateDateStr	= m_me.updatedat;
		m_myUpdateDate		= GameUtility.ParseDate(m_myUpdateDateStr);
	}

	/// <summary>
	/// Holds the newest stamp per user and is passed to UpdateStamp. The Menu-scene handler empties
	/// it after reading. In the Game scene it is handed to BattlerRoot and kept.
	/// </summary>
	Dictionary<int, MpRtUserStampStructModel> m_new_stamp_list = new Dictionary<int, MpRtUserStampStructModel>(20, UnityUtility.IntComparer);
	// 追加したユーザーのIDリスト
	List<int>				m_added_uid_list	= new List<int>(Config.ENTRY_MAX);

	/// <summary>
	/// 抜けたメンバーを見つけるために追加したユーザーのIDリスト取得
	/// </summary>
	public List<int> AddedUidList
	{
		get { return m_added_uid_list; }
	}

	/// <summary>
	/// ユーザー情報の更新と、抜けたユーザーを見つけるために追加したユーザーインデックス情報の取得
	/// </summary>
	/// <param name="new_users_list"></param>
	/// <returns></returns>
	public bool UpdateUsers(MpRtMemberModel[] new_users_list)
	{
		// A null or empty list returns false at once, so no members are removed and no
		// notifications are sent.
		if (UnityUtility.IsNullOrEmpty(new_users_list))	{ return false; }

		// 抜けたメンバーを削除する
		DeleteMpUser(new_users_list);

		// 抜けたメンバーを見つけるために追加したユーザーのIDリスト
		m_added_uid_list.Clear();

		// ユーザー情報更新
		for (int i = 0; i < new_users_list.Length; ++i)
		{
			MpRtMemberModel new_user = new_users_list[i];
			MpRtMemberModel exist_user = GetMpUser(new_user.uid);

            // Changes the incoming object, so the copy below already carries the first map path id
            // instead of 0.
            if (new_user.map_path_id == 0) new_user.map_path_id = Instance.FirstMapPathId;

			if (exist_user == null)
			{
				// 新規ユーザーならプールから取り出してリストへ追加
				MpRtMemberModel member    = MpFactory.Instance.rt_member;
				new_user.CopyTo(member, true);
				m_users.Add(member);

				// スタンプ情報
				if (!UnityUtility.IsEmpty(new_user.stamp))
				{
					if (m_new_stamp_list.ContainsKey(new_user.uid))
					{
						m_new_stamp_list[new_user.uid]	= new_user.stamp;
					}
					else
					{
						m_new_stamp_list.Add(new_user.uid, new_user.stamp);
					}
				}

				// プレイヤーカラー情報
				GetColorModel(member.uid);

				// 自身の情報なら通知しない
				if (!SetMe(member))
				{
					m_added_uid_list.Add(member.uid);
				}

				// アクション実行
				Instance.Callback.UserAdded.SafeInvoke(member);
			}
			else
			{
				// 既存ユーザーなら上書き更新
				if (exist_user.uid != WWWManager.Instance.Uid && !exist_user.isDetailLoaded)
				{
					m_added_uid_list.Add(exist_user.uid);
				}

				// スタンプ情報
				if (!UnityUtility.IsEmpty(new_user.stamp))
				{
					bool	copy = true;
					if (!UnityUtility.IsEmpty(exist_user.stamp))
					{
						// もっと新しい場合上書きする
						System.DateTime new_stamp_time = GameUtility.ParseDate(new_user.stamp.time);
						System.DateTime stamp_time     = GameUtility.ParseDate(exist_user.stamp.time);
						// A stamp is taken only if strictly newer. The same time as the stored
						// stamp is not sent again.
						copy = new_stamp_time > stamp_time;
					}
					if (copy)
					{
						if (m_new_stamp_list.ContainsKey(new_user.uid))
						{
							m_new_stamp_list[new_user.uid] = new_user.stamp;
						}
						else
						{
							m_new_stamp_list.Add(new_user.uid, new_user.stamp);
						}
					}

				}
				// 基本情報の上書き
				new_user.CopyTo(exist_user, true);

			}
		}

		// スタンプ情報
		if (!UnityUtility.IsNullOrEmpty(m_new_stamp_list))
		{
			UpdateStamp(m_new_stamp_list);
		}

		// マイユーザーの更新日を更新
		UpdateMyUpdateDate();

		// True when at least one other user needs a detail fetch.
		return m_added_uid_list.Count > 0;
	}

	public bool SetMe(MpRtMemberModel u, bool forMpStat=false)
	{
		// Does nothing for other users. For the own user, forMpStat with an existing m_me copies
		// only uid, name and Complete, and every other case replaces the reference.
		if ( WWWManager.Instance.Uid == u.uid)
		{
			if (forMpStat && m_me != null)
			{
				// ステータス用なら名前などだけコピー
				m_me.uid	= u.uid;
				m_me.name	= u.name;
				m_me.Complete	= u.Complete;
			}
			else
			{
				// それ以外は新規かRTの取得情報を登録
				m_me = u;
			}

            // マップ番号の優先度をフォロー
            m_me.FixPosition();

            bool	found	= false;
			// There is no break, so every list entry with the own uid is replaced by m_me. It is
			// appended only if none was found.
			for (int i = 0; i < m_users.Count; ++i)
			{
				if (m_me.uid == m_users[i].uid)
				{
					m_users[i]  = m_me;
					found       = true;
				}
			}

			if (!found)
			{
				m_users.Add(m_me);
			}
		}

		// Reports whether u is the logged-in user, whatever branch ran above.
		return u != null && WWWManager.Instance.Uid == u.uid;
	}

	public MpRtMemberModel GetMpUser(int uid)
	{
		return GetMpUser(m_users, uid);
	}

	/// <summary>
	/// 指定IDのユーザー情報を取得
	/// </summary>
	/// <param name="list"></param>
	/// <param name="uid"></param>
	/// <returns></returns>
	public MpRtMemberModel GetMpUser(MpRtMemberModel[] list, int uid)
	{
		// Linear scan that returns the first match, or null. Every element must be non-null, since
		// uid is read directly.
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i].uid == uid)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 指定IDのユーザー情報を取得
	/// </summary>
	/// <param name="list"></param>
	/// <param name="uid"></param>
	/// <returns></returns>
	public MpRtMemberModel GetMpUser(List<MpRtMemberModel> list, int uid)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].uid == uid)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// ターゲット以外を削除
	/// </summary>
	/// <param name="targetAry"></param>
	/// <returns></returns>
	public int DeleteMpUser(MpRtMemberModel[] targetAry)
	{
		int count = 0;
		// Walks backward because DeleteMpUser removes from m_users. The own user is always kept.
		// For example, users {me, 5, 7} with targets {me, 7} remove 5 and return 1.
		for (int i = m_users.Count - 1; i >= 0; i--)
		{
			if (m_users[i].uid == WWWManager.Instance.Uid) continue;
			bool find = false;
			for (int j = 0; j < targetAry.Length; j++)
			{
				if (m_users[i].uid == targetAry[j].uid)
				{
					find = true;
					break;
				}
			}
			if (!find)
			{
				DeleteMpUser(m_users[i]);
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// アクションで通知してリストからユーザーを削除する
	/// </summary>
	/// <param name="targetMember"></param>
	public void DeleteMpUser(MpRtMemberModel targetMember)
	{
		if (targetMember == null) return;

		// アクション実行
		Instance.Callback.UserDeleted.SafeInvoke(targetMember);

		// 削除予定のユーザーのプレイヤーカラー予約情報を削除
		RemoveUserInPcolReserve(targetMember.uid);

		// プールに入れる
		MpFactory.Instance.rt_member = targetMember;

		// リストから削除
		m_users.Remove(targetMember);
	}

	/// <summary>
	/// ユーザーリストからユーザーを削除する
	/// </summary>
	void ResetMpUsers()
	{
		// Unlike the array overload, this also removes the own user. m_me is then cleared, so Me
		// is null afterward.
		for (int i = m_users.Count - 1; i >= 0; i--)
		{
			DeleteMpUser(m_users[i]);
        }
		m_me	= Def.ME;
	}

	// ------------------------------------------------------------------------
	// ゲーム情報（バトラー、ティッカー、攻撃）
	// ------------------------------------------------------------------------

	public void UpdateGotYells(MpBattlersModel[] new_battlers_ary, MpRtMemberModel[] new_members_ary)
	{
		// The sent-yell success is reported even when the arrays below are empty.
		GamePlayManager.Instance.SucceedSentYell();

		if (UnityUtility.IsNullOrEmpty(new_battlers_ary))		return;
		if (UnityUtility.IsNullOrEmpty(new_members_ary))		return;

		// 戦闘中のユーザーのみ処理
		for (int i = 0; i < new_members_ary.Length; ++i)
		{
			MpRtMemberModel member = new_members_ary[i];

			// 無効なユーザー、マイユーザーはスキップ
			if (member == null)									continue;
			if (member.uid <= 0)								continue;
			if (member.uid == WWWManager.Instance.Uid)			continue;

			System.DateTime y_datetime = System.DateTime.MinValue;
			MpRtYellModel yell = member.yell;

			if (yell == null)													continue;	// ないエールや別マップのデータは処理しない
			if (yell.time == string.Empty)										continue;
			if (yell.map_path_id != GameManager.Instance.MapPathId)				continue;
			// yell.time must be an integer string, because long.Parse throws FormatException
			// otherwise. Only yells dated at or after the battle start get through.
			y_datetime = GameUtility.ParseDate(long.Parse(yell.time));		// バトル開始より新しいエールのみ処理する
			if (y_datetime < GamePlayManager.Instance.MpBattleStartTime)		continue;

			// Only members who are in the current battler list are recorded.
			for (int j = 0; j < new_battlers_ary.Length; ++j)
			{
				// バトラーに含まれるユーザーかチェック
				if (member.uid == new_battlers_ary[j].uid)
				{
					AddYellList(member.uid, yell.id, yell.map_path_id, y_datetime);
					break;
				}
			}
		}
	}

    //受け取ったエールのリスト。[0]が一番古い
    public List<GotYellData> YellList
    {
        // Entries are never removed one by one. Readers keep their position in YellListReadIndex,
        // and ResetGameInfo clears both.
        get { return m_list_yell; }
    }

    /// <summary>
    /// When set, tickers and Game-scene stamps go to this controller instead of UITickerController.
    /// </summary>
    public MpBattlerRootController BattlerRoot
    {
        get;
        set;
    }

    List<GotYellData>   m_list_yell = new List<GotYellData>(32);

    /// <summary>
    /// 受け取ったエールをリストに追加する
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="yell_id"></param>
    void AddYellList(int _uid, int _yell_id, int _map_path_id, System.DateTime _addedTime)
    {
        //すでに追加していたら追加無し
        for (int i = 0; i < m_list_yell.Count; i++)
        {
            // Responses repeat the same yell, so an exact four-field match is skipped. Only new
            // entries reach AddYellRecvId.
            if (m_list_yell[i].Equals(_uid , _yell_id , _map_path_id , _addedTime)) return;
        }

        GotYellData msg = new GotYellData();
        {
            msg.uid       = _uid;
            msg.yell_id   = _yell_id;
            msg.map_path_id  = _map_path_id;
            msg.addedTime = _addedTime;
        }
        m_list_yell.Add(msg);

        GamePlayManager.Instance.AddYellRecvId(_yell_id);
    }   

    //エールリストを読んだindex
    public int YellListReadIndex
    {
        get { return m_list_yell_read_idx; }
        set { m_list_yell_read_idx = value; }
    }

    // ------------------------------------------------------------------------
    // 参加メンバー更新（ユーザー番号・ユーザー名）
    // ------------------------------------------------------------------------

    //バトラーリスト更新中か
    public bool IsBattlersUpdating
    {
        get { return m_is_battlers_updating; }
    }

    //ほぼゲームシーン用
    public void UpdateBattlerChangeTime()
    {
        m_battlers_changed_time = WWWManager.Instance.Now;
    }

    System.DateTime m_battlers_changed_time = System.DateTime.MinValue; // バトラーリストの更新時刻
    
    //バトラー分作成しておく
    MpBattlersModel[] m_update_battlers_ary = new MpBattlersModel[Config.BATTLER_MAX];

    //レスポンスで受け取ったバトラーリストを更新
	public void UpdateBattlers(MpBattlersModel[] update_battlers_ary , bool needGetMemberDetail)
	{
        // Set while the slots are being rewritten, so GetUpdatedBattlers returns false and does
        // not copy half-written data.
        m_is_battlers_updating = true;

        int append_count = 0;
        if (update_battlers_ary != null && update_battlers_ary.Length > 0)
        {
            int uid = WWWManager.Instance.Uid;
            for (int i = 0; i < update_battlers_ary.Length; ++i)
            {
                // The own user is skipped, and at most BATTLER_MAX others are copied. With five
                // entries including self, the first three others fill the slots and the fourth is
                // ignored.
                if (update_battlers_ary[i].uid == uid) continue; //自分は除外
                m_update_battlers_ary[append_count++].Copy(update_battlers_ary[i]);

                GamePlayManager.Instance.AddBattlerMids( update_battlers_ary[i].lMid );

                if (append_count >= m_update_battlers_ary.Length) break;
            }
        }

        //セットされなかった分は初期化
        for (int i = append_count; i < m_update_battlers_ary.Length; ++i)
        {
            // Slots not filled this time are reset, so battlers who left do not linger.
            m_update_battlers_ary[i].Reset();
        }

        //メンバー詳細の取得が不要な場合のみ更新時刻を更新
        if ( ! needGetMemberDetail) UpdateBattlerChangeTime();

        m_is_battlers_updating = false;
    }


    //更新されたバトラー情報を取得
    public bool GetUpdatedBattlers(MpBattlersModel[] outBattlers, ref System.DateTime lastUpdateTime)
    {
        // Each caller keeps its own lastUpdateTime. A caller at MinValue with a change at time T
        // gets a copy and T. Later calls with T return false until the change time moves past T.
        if (m_is_battlers_updating || lastUpdateTime >= m_battlers_changed_time) return false;

        for (int i = 0; i < Config.BATTLER_MAX; ++i)
        {
            outBattlers[i].Copy(m_update_battlers_ary[i]);
        }

        lastUpdateTime = m_battlers_changed_time;

        return true;
    }


    // ------------------------------------------------------------------------
    // ティッカー
    // ------------------------------------------------------------------------

    public ulong lastread_ticker_id
    {
        get { return m_lastread_ticker_id; }
        set { m_lastread_ticker_id = value; }
    }

    // 保存
	public void SaveLastReadTickerId()
	{
		SaveManager.Instance.SaveLastReadTickerId(m_lastread_ticker_id);
	}

    /// <summary>
    /// Only moves forward. Tickers created before this time are not shown.
    /// </summary>
    System.DateTime tickerCheckTime = System.DateTime.MinValue;      // チェック済みのティッカーの時間

    ulong m_tickerHandledId = 0;    //処理済みのティッカーID

	public void SetTickerCheckTime(System.DateTime time)
	{
		// A later-or-equal stored time is kept, so passing an older time has no effect.
		if (tickerCheckTime < time)
		{
			tickerCheckTime = time;
		}
	}

	public void ResetTickerHandledId()
	{
		m_tickerHandledId = 0;
	}

	// ------------------------------------------------------------------------
	// ティッカー処理
	// ------------------------------------------------------------------------

	// ティッカーのコールバック
	public void SetTickerCallback()
	{
		Callback.UpdateTicker = new System.Action<MpRtTickerModel[]>(UpdateTickerCallback);
	}

	void UpdateTickerCallback(MpRtTickerModel[] _mdl)
	{
		// During a skill move the whole batch is skipped and the handled id does not move, so
		// these tickers are looked at again next time.
		if (GamePlayManager.Instance.SkillMovingPhase != GamePlayManager.SkillMoving.NONE)
		{
			return;
		}

		// 10分ほどズレの余裕をもたせる
		SetTickerCheckTime(WWWManager.Instance.Now.AddMinutes(-10));

		for (int i = 0; i < _mdl.Length; ++i)
		{
			MpRtTickerModel mdl = _mdl[i];
			// The id must be newer than both the persisted read marker and the highest id handled
			// this session.
			if (mdl.id > lastread_ticker_id && mdl.id > m_tickerHandledId)
			{
				UITickerController.eType type = UITickerController.GetType(mdl.ticker_id);

				if (type != UITickerController.eType.None && UITickerController.TickerShowCheck(mdl, type))
				{
					System.DateTime showTime = GameUtility.ParseDate(mdl.createdat);
					// A shown ticker moves the check time up to its own creation time. Later
					// tickers created earlier than that are then suppressed.
					if (showTime >= tickerCheckTime)
					{
						if (BattlerRoot != null)
						{
							BattlerRoot.SetTickerData(mdl, type);
						}
						else
						{
							UITickerController.Request(type, mdl.id, mdl.prm0, mdl.prm1, mdl.prm2, mdl.prm3);
						}

						SetTickerCheckTime(showTime);
					}
				}
			}

			// 表示の有無に関わらずチェック済み状態にする
			if (m_tickerHandledId < mdl.id)
			{
				// The handled id becomes the highest id in the batch, even for tickers that were
				// filtered out.
				m_tickerHandledId = mdl.id;
			}
		}
	}

    // ------------------------------------------------------------------------
    // スタンプコールバック
    // ------------------------------------------------------------------------

    public void SetStampCallback()
	{
		Callback.UpdateStamp = new System.Action<Dictionary<int, MpRtUserStampStructModel>>(UpdateStampCallback);
	}

	/// <summary>
	/// While true, rescue tickers from stamps are not shown. ResetRescueTickerOnceThrough sets it
	/// back to false.
	/// </summary>
	bool	_rescueTickerOnceThrough = false;		// レスキューティッカーを一度だけ出すためのフラグ

	public bool rescueTickerOnceThrough
	{
		get { return _rescueTickerOnceThrough; }
		set { _rescueTickerOnceThrough = value; }
	}

	public void ResetRescueTickerOnceThrough()
	{
		if(rescueTickerOnceThrough)
		{
			rescueTickerOnceThrough = false;
		}
	}

	void UpdateStampCallback(Dictionary<int, MpRtUserStampStructModel> stampDic)
	{
		if (SceneManager.Instance.Scene == SceneName.Menu)
		{
			// レスキュースタンプを受け取った場合は送信したユーザーをレスキューのティッカーで表示
			foreach (int uid in stampDic.Keys)
			{
				if (uid == WWWManager.Instance.Uid)			{ continue; }

				var		st	= stampDic[uid];

				if (MenuManager.Instance.IsNewStamp(uid, st))
				{
					MpStampMasterModel	stamp_	= MasterManager.Instance.GetMpStampModel(st.id);
					// Only stamps whose master type is 1 raise a ticker. The sender must be in the
					// member list, and the once-through flag must be false.
					if(stamp_ != null && stamp_.type == 1)	// レスキュー
					{
						MpRtMemberModel	member	= GetMpUser(uid);
						if(member != null && !rescueTickerOnceThrough)
						{
							UITickerController.Request(UITickerController.eType.MAP_MEMBER_RESCUE, 0, member.map_path_id.ToString(), member.Name, string.Empty, string.Empty);
						}
					}
				}
			}

			// Emptying the dictionary here also empties m_new_stamp_list when that list is what
			// UpdateUsers passed in, so the next update starts from nothing.
			stampDic.Clear();
		}
        else if (SceneManager.Instance.Scene == SceneName.Game)
        {
            // In the Game scene, stamps are dropped during a skill move, and the dictionary is not
            // cleared.
            if (GamePlayManager.Instance.SkillMovingPhase != GamePlayManager.SkillMoving.NONE) return;

            if (BattlerRoot != null)
            {
                BattlerRoot.UpdateStamp(stampDic);
            }
        }

	}

    // -----------------------------------------
    // ダイアログ制御
    // -----------------------------------------

    // 開催期間外ダイアログの表示判定
    bool isMpEventNotBeingHeldDlgShowed = false;

    public bool IsMpEventNotBeingHeldDlgShowed
	{
		get { return isMpEventNotBeingHeldDlgShowed; }
		set { isMpEventNotBeingHeldDlgShowed = value; }
	}

	// 各種更新情報をゲームごとのシーンに通知
	public void UpdateMapData(MpRtMapPointModel[] update_map_ary)
	{
		// These forwarders only call whatever handler is currently assigned in Callbacks.
		Instance.Callback.UpdateMap.SafeInvoke(update_map_ary);
	}
	public void UpdateTicker(MpRtTickerModel[] update_ticker_ary)
	{
		Instance.Callback.UpdateTicker.SafeInvoke(update_ticker_ary);
	}
	public void UpdateStamp(Dictionary<int, MpRtUserStampStructModel> update_stamp_dic)
	{
		Instance.Callback.UpdateStamp.SafeInvoke(update_stamp_dic);
	}

	/// <summary>
	/// 通信のための時間が経過したか
	/// </summary>
	public bool isConnectableTime
	{
		get { return m_connect_wait_time >= Config.CONNECTABLE_TIME; }
	}

	// 通信の間隔を測る定数時間のリセット
	public void ResetWaitTime(bool soonConnectable = false)
	{
		// With soonConnectable the timer is set straight to the threshold, so the next
		// StartConnect passes the time check at once.
		m_connect_wait_time = soonConnectable ? Config.CONNECTABLE_TIME : Def.CONNECT_WAIT_TIME;
	}

	/// <summary>
	/// 通信の一時停止を解除
	/// </summary>
	public void RestartTimeCounts(bool forResumeGameScene = false)
	{
		// Has no effect while the connection status is not NORMAL, or while the in-game menu is
		// open.
		if (ConnectStatus != ConnectionStatusType.NORMAL) { return; }
		if (SceneManager.Instance.Scene == SceneName.Game && GamePlayManager.Instance.IsShowingGameMenu) { return; }

		if (forResumeGameScene && SceneManager.Instance.Scene == SceneName.Game)
			Instance.mp_status.status = MpPlayStat.InRoom;

		m_is_pause_rt = false;
	}

	// 通信の一時停止
	public void PauseTimeCounts(bool resetWaitTime = true, bool isCancelOp = true)
	{
		// While paused, Update resets the wait time every frame, so after RestartTimeCounts a full
		// interval must pass before the next connection.
		m_is_pause_rt = true;
		if (resetWaitTime)
		{
			ResetWaitTime();
		}

		if (isCancelOp)
		{
			// 処理中の通信を中断
			WWWManager.Instance.CancelOperations(true);
		}
	}

	/// <summary>
	/// すべての通信ができない状態
	/// </summary>
	public bool isNotUpdatable
	{
		get
		{
			// Any WWW activity, any dialog, or an unset event blocks connecting, even when
			// StartConnect is forced.
			return isWWWConnecting || isDialogActive || event_id == 0;
		}
	}

    // WWWが実行中の場合は通信処理が止まっている時とみなす
    public bool isWWWConnecting
	{
		// Counts pooled and queued operations as well as a load in progress.
		get { return WWWManager.Instance.PoolCount > 0 || WWWManager.Instance.Count > 0 || WWWManager.Instance.IsLoading; }
	}

	private bool isDialogActive
	{
		get { return DialogManager.Instance.IsShowDialog; }
	}

	bool m_is_allow_once_connect = Def.IS_ALLOW_ONCE_CONNECT;

	/// <summary>
	/// 無条件で通信実施を許可
	/// </summary>
	public bool isAllowOnceConnect
	{
		get { return m_is_allow_once_connect; }
		set { m_is_allow_once_connect = value; }
	}

	// 通信の実行可能状態の場合適切な時間を経過していたら実施
	public void Update(float deltaTime)
	{
		// Only the Menu (home) and Game scenes poll, and only while the status is InRoom or Waiting.
		// Every other state returns without touching the wait time.
		if ((SceneManager.Instance.Scene != SceneName.Menu && SceneManager.Instance.Scene != SceneName.Game)		// ネットワークを制御するシーンでなければストップ
			|| (Instance.m_mp_status.status != MpPlayStat.InRoom && Instance.m_mp_status.status != MpPlayStat.Waiting))
		{
			return;
		}

		// 通信禁止中は時間も停止（復帰直後に間隔分ラグを作らない）
		bool isStop = false;
		// While waiting in the lobby, polling runs only on the Menu scene with isLobbyCheckable set and no
		// WWW request in flight.
		if (Instance.mp_status.status == MpPlayStat.Waiting)
		{
			if (isWWWConnecting				// WWW実行中であるか
				|| !isLobbyCheckable		// 許可されているシーンではない
				|| SceneManager.Instance.Scene != SceneName.Menu)
			{
				isStop = true;
			}
		}
		else
		{
			// In a room on the Menu scene, polling needs MpRate or the one-shot allow flag. It
			// also needs isStayMap. Because && binds tighter than ||, either missing condition
			// stops polling.
			if (isWWWConnecting				// WWW実行中であるか
				|| (SceneManager.Instance.Scene == SceneName.Menu
                    && (!GameManager.Instance.MpRate && !isAllowOnceConnect
						|| Instance.m_mp_status.status == MpPlayStat.InRoom && !isStayMap)))
			{
				isStop = true;
			}
		}

		// ほとんど起こり得ないがGameSceneで一人プレイ中なら
		if(SceneManager.Instance.Scene == SceneName.Game && GamePlayManager.Instance.IsMpMode == false)
		{
			// A solo game in the Game scene stops polling.
			isStop = true;
		}

		if (isStop)
		{
			// Stopping resets the accumulated time, so counting starts again from zero when
			// polling resumes.
			ResetWaitTime();
			return;
		}

		// 通信の一時停止中
		if (m_is_pause_rt)
		{
			ResetWaitTime();
			return;
		}

		// ダイアログ表示中は待機
		if(DialogManager.Instance.IsShowDialog)
		{
			// Unlike the stop cases, the accumulated time is kept but does not grow while a dialog
			// is shown.
			return;
		}

		if(UnityEngine.Time.timeScale > 0.0f)
		{
			// Time.timeScale of 0 is skipped to avoid dividing by zero. With deltaTime 0.008 and
			// timeScale 0.5, this adds 0.016.
			m_connect_wait_time	+= deltaTime / UnityEngine.Time.timeScale;
		}

		// Called on every eligible frame. It connects only once the threshold is reached.
		StartConnect();
	}

	public bool StartConnect(bool isForce = false
	                       , System.Action<WWWOperation> callback_ok = null
	                       , System.Action<WWW_ERROR_CODE> callback_err = null
	                       , System.Action callback_cancel = null
	                       , System.Action callback_finalize = null)
	{
		// isForce skips only the time check. isNotUpdatable still applies.
		if (isConnectableTime || isForce) // 通信できる状態なら
		{
			if (!isNotUpdatable)
			{
				// 開始
				MpConnectManager.Instance.DoConnect(ope => callback_ok.SafeInvoke(ope),
				                                    err_code => callback_err.SafeInvoke(err_code),
				                                    () => callback_cancel.SafeInvoke(),
				                                    () => { ResetWaitTime(); RestartTimeCounts(); isAllowOnceConnect = false; callback_finalize.SafeInvoke(); },
				                                    false);

				// The timer is also reset right after the request is sent, so it starts counting
				// from this point.
				ResetWaitTime();
				return true;
			}
		}
		return false;
	}

    //ロビー名を更新
    public void UpdateLobbyName(string lobbyName)
    {
        if (mp_status == null) return;
        mp_status.lbyname = lobbyName;
    }


	static bool m_disposing = false;
	static MpManager m_instance = null;
	public static MpManager Instance
	{
		get
		{
			// No instance is created while the application is quitting, so this can return null
			// then. The color cache is loaded only after the constructor has finished.
			if (m_instance == null && !UnityUtility.IsQuitting)
			{
				m_instance = new MpManager();
				Instance.LoadPcolReserve();

				// The quit and pause handlers are added each time a new instance is created.
				UnityUtility.OnApplicationQuit += Destroy;
				UnityUtility.OnApplicationPause += Pause;
			}
			return m_instance;
		}
	}

	public static bool IsNullInstance
	{
		get { return m_instance == null; }
	}

	public static void Destroy()
	{
		if (!IsNullInstance)
		{
			m_instance.Dispose();
		}
	}

	public static void Pause()
	{
		if (!IsNullInstance)
		{
			m_instance.OnApplicationPause();
		}
	}

	public void Dispose()
	{
		m_disposing = true;

		m_is_allow_once_connect		= false;

		// Reservations are saved before they are cleared below. Reversing the order would leave
		// nothing to save.
		SavePcolReserve();

		if (m_callback != null)	{ m_callback.Dispose(); }

		m_mp_status.Dispose();

		// 以下、メンバを初期値に戻す
		lastUpdateTime				= Def.LAST_UPDATE_TIME;				// 最終更新時間
		m_connect_wait_time			= Def.CONNECT_WAIT_TIME;			// 接続待ち時間
		m_is_pause_rt				= Def.STOP_TIME_COUNT;				// RT中断
		m_kick_user_id				= Def.KICK_USER_ID;					// ユーザー排除ID
		m_selected_lobby_type		= Def.LOBBY_TYPE;					// ロビータイプ
		m_me						= Def.ME;							// 自分モデル
		// Goes through the property, so it takes effect only if a room object exists. It runs
		// before m_room_stat is disposed further down.
		currentRoomCode				= Def.ROOM_CODE;					// 部屋コード
		m_num_waiting_lobby			= Def.N_WAITING_LOBBY;				// 待機人数クリア

		m_selected_yell_id			= Def.SELECTED_YELL_ID;				// 選択したエール
		m_fmmap						= Def.FMMAP_CORE;					// マップ
		m_reserved_pcols.Clear();										// プレイヤーカラー（またはフラッグ）予約一覧
        // The read marker is persisted before it is zeroed, so the saved value is kept for the
        // next session.
        SaveLastReadTickerId();
		m_lastread_ticker_id        = Def.LASTREAD_TICKER_ID;			// 最後に読んだティッカー番号
        m_tickerHandledId           = 0;
        m_next_pcolor_empty_index	= Def.NEXT_PCOLOR_EMPTY_IDX;		// 次のプレイヤーカラー（またはフラッグ）の予約番号
		m_room_stat.Dispose();												// 部屋情報
		m_is_stay_map				= Def.IS_STAY_MAP;					// ステイマップ
		m_is_lobby_checkable		= Def.IS_LOBBY_CHECKABLE;			// ロビーチェックＢＯＯＬ
		m_1st_map_path_id			= Def.FIRST_MAPPATH_ID;				// 最初のマップ

		if (m_users != null)
		{
			for (int i = 0; i < m_users.Count; i++)
			{
				// Each member is disposed and returned to the MpFactory pool before the list is
				// emptied.
				m_users[i].Dispose();
				MpFactory.Instance.rt_member = m_users[i];
				m_users[i] = null;
			}
			m_users.Clear();
		}

		ResetGameInfo();
		isMpEventNotBeingHeldDlgShowed				= false;

		// Once cleared, the next Instance access builds a new manager and reloads the saved color
		// cache.
		m_instance = null;
		m_disposing = false;
	}

	public void ResetGameInfo()
	{
		// ゲーム情報
		m_list_yell.Clear();
		// The yell read index goes back to 0 together with the cleared yell list, so readers do
		// not index past the new end.
		m_list_yell_read_idx		= 0;
		m_is_battlers_updating		= false;
		m_battlers_changed_time 	= System.DateTime.MinValue;
		for (int i = 0; i < m_update_battlers_ary.Length; i++)
		{
			m_update_battlers_ary[i].Reset();
		}
	}

	public void OnApplicationPause()
	{
		// Saves both persisted values without resetting anything in memory.
		SavePcolReserve();
		SaveLastReadTickerId();
	}


    #endregion

    #endregion // クラス定義
    /// <summary>
    /// Separators for the color reservation cache. SavePcolReserve writes with them and
    /// LoadPcolReserve splits with them.
    /// </summary>
    private static readonly char[] NEWLINE_CHAR	= new char[] { '\n' };
	private static readonly char[] TAB_CHAR		= new char[] { '\t' };
}

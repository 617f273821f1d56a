/*
 * Static helpers for multiplayer (co-op) rooms. They cover error recovery that leaves the room and
 * routes the UI, and queries over the room state held by MpManager: status, members, CP, treasures
 * and leave time. They also look up master data for the current event and add extension methods on
 * map nodes, WWW forms and play states. Most helpers read MpManager.Instance's roomStat,
 * mp_status, fmmap or event_id and return a neutral value (false, 0, -1, an empty string or
 * DateTime.MinValue) when that state is missing. Error handling runs in a fixed order: leave the
 * room, clear WWWManager, reset the map return fields, then choose a destination, either at once
 * or after the refresh chain in PrepareGotoCoopRoot. After the class come serializable RT models
 * and two send-time trackers whose reserved values are committed by FlushSucceedTime.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Ext;

/// <summary>
/// マルチプレイ共通の static クラス
/// </summary>
public static class MpUtility
{
    /// <summary>
    /// 通常エラー処理
    /// </summary>
    /// <param name="errorCode">WWWから返ってきたエラーコード</param>
    /// <param name="whenGotoCoopRootOnKicked"> ソロからキックされたときに実行するユーザー定義の処理</param>
    /// <param name="ignoreCheckRT">絶対にヒエラルキー最上部に移動　成功報酬の表示などに</param>
    public static void ErrorHandling(WWW_ERROR_CODE errorCode, Action whenGotoCoopRootOnKicked = null, bool ignoreCheckRT = false)
    {
        // The kick flag passed to LeaveRoom is true only for MpMatchingStatusIsKicked; every other
        // error code leaves the room the same way before any routing happens.
        MpManager.Instance.LeaveRoom(errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
        WWWManager.Instance.Clear();

        // ロビーバナーで遷移された場合
        GameManager.Instance.needBackToMapUI = false;
        // Clears the remembered dungeon id along with the flag above, so neither carries into
        // whichever screen is chosen below.
        GameManager.Instance.LastSelectedDungId = 0;

        // Three routes. Errors that need a return to the title, plus MpDungeonAlreadyBreaking, go
        // to the title. A kick shows the kicked result and runs the caller's action. Anything else
        // goes to the home view. In every route, ignoreCheckRT true runs the destination
        // immediately; otherwise it is passed as the final callback of PrepareGotoCoopRoot.
        if (WWWManager.isMpNeedReturnToTitle(errorCode) || errorCode == WWW_ERROR_CODE.MpDungeonAlreadyBreaking)
        {
            // マルチを使えない状態になった場合はタイトルに戻す
            if (ignoreCheckRT)
            {
                SceneManager.Instance.GoToTitle();
            }
            else
            {
                PrepareGotoCoopRoot(() => SceneManager.Instance.GoToTitle());
            }
        }
        else if (errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked)
        {
            // キックされていたらリザルトへ
            MenuManager.Instance.OnKickedOut();

            // OnKickedOut has already run by this point in both branches; only the timing of the
            // caller's action differs.
            if (ignoreCheckRT)
            {
                // 必ずキックされた時の挙動をしたい場合はユーザー定義を直ぐに実行
                whenGotoCoopRootOnKicked.SafeInvoke();
            }
            else
            {
                PrepareGotoCoopRoot(whenGotoCoopRootOnKicked);
            }
        }
        else
        {
            if (ignoreCheckRT)
            {
                MenuUtility.GotoHomeView();
            }
            else
            {
                PrepareGotoCoopRoot(MenuUtility.GotoHomeView);
            }
        }
    }

    /// <summary>
    /// ダンジョン中断
    /// </summary>
    public static void ErrorHandlingWithDeleteResume(WWW_ERROR_CODE errorCode, Action whenGotoCoopRootOnKicked, bool ignoreCheckRT = false)
    {
        // The resume data is deleted before routing, so it is gone even when the destination is
        // deferred behind the RT refresh; everything after that matches ErrorHandling.
        SaveManager.Instance.DeleteResume();
        ErrorHandling(errorCode, whenGotoCoopRootOnKicked, ignoreCheckRT);
    }

    public static void PrepareGotoCoopRoot(Action whenEnd)
    {
        // Chains three steps before whenEnd runs. CheckRTData runs first, in OnlyMp mode with
        // CHECK_UPDATE_TIMEOUT; its callback hides the dialog, and the hide callback runs
        // CheckUserInfoUpdate. The positional booleans (true, true, false) carry meanings defined
        // by CheckRTData.
        MenuManager.Instance.CheckRTData(
            () => DialogManager.Instance.Hide(() => MenuManager.Instance.CheckUserInfoUpdate(whenEnd)),
            true,
            true,
            GameUtility.CHECK_UPDATE_TIMEOUT,
            false,
            CheckRTMode.OnlyMp
            );
    }

    public const string EmptyAryJson = "[]"; // 空集合のJSON

    // 今開いてる Map の情報が hot fix されていた場合対処する
    public static int FixMapPathId(int currentMapPathId)
    {
        // A result of 0 means no correction, which also covers an event with no map master. A
        // nonzero result is the map master's first path id, returned when the current id is not in
        // the map. Example: current id 1005 missing from the map gives GetMapPathId(0).
        int fixed_id = 0;

        MpEventMapMasterModel mp_map = MasterManager.Instance.GetMapMaster(MpManager.Instance.event_id);
        if (mp_map != null && !mp_map.ContainMapPathId(currentMapPathId))
        {
            fixed_id = mp_map.GetMapPathId(0);
        }

        return fixed_id;
    }

    /// <summary>
    /// MP基盤が初期化されたかどうか
    /// 主にBootContentで、MPbootを呼ぶかどうか判定する用
    /// </summary>
    public static bool RoomStatusExists()
    {
        // Only checks roomStat itself; the room object inside it may still be null, which
        // IsRoomStatusValid checks separately.
        return MpManager.Instance.roomStat != null;
    }

    /// <summary>
    /// 参加しているルームの情報が有効かどうか
    /// </summary>
    public static bool IsRoomStatusValid()
    {
        if (!RoomStatusExists())
        {
            return false;
        }


        if (MpManager.Instance.roomStat.room == null)
        {
            // 本来は起こり得ないはず
            // １回でもサーバと通信を行った後のみ、特に前回エラーで終わったら TitleView から再度 coop を押したりしない限りありえない
            return false;
        }

        if (MpManager.Instance.roomStat.room.code.IsNullOrEmpty())
        {
            // roomCode が空の場合は入室していなかったと判定する
            return false;
        }

        // The sentinel is built from DateTime.MinValue, not from the current time, so it matches
        // only an EndAt written with exactly MinValue plus seven days.
        DateTime defTime = DateTime.MinValue;
        DateTime clearTime = defTime.AddDays(7);

        // RoomLimitClear メソッドで room.EndAt を 初期日付 + 7 で上書きしない限りは起こりえないが念の為チェック
        if (MpManager.Instance.roomStat.room.EndAt == clearTime)
        {
            return false;
        }

        // All four checks passed: status present, room present, room code non-empty, and EndAt not
        // the cleared sentinel.
        return true;
    }

    public static bool IsRoomMaster()
    {
        // ルームの情報がないと比較できない
        if (!RoomStatusExists())
        {
            return false;
        }
        // Auto-matched rooms never report a master here, even when created_by equals the local
        // uid.
        if (IsAutoMatching())
        {
            return false;
        }
        // roomStat.room は存在するはず
        return MpManager.Instance.roomStat.room.created_by == WWWManager.Instance.Uid;
    }

    /// <summary>
    /// Unlike the parameterless overload, this one does not exclude auto-matching rooms, so the
    /// creator of an auto-matched room gets true.
    /// </summary>
    public static bool IsRoomMaster(int uid)
    {
        if (!RoomStatusExists())
        {
            return false;
        }
        return MpManager.Instance.roomStat.room.created_by == uid;
    }

    public static bool IsAutoMatching()
    {
        if (!RoomStatusExists())
        {
            return false;
        }
        return MpManager.Instance.roomStat.room.isAutoMatching;
    }

    public static int GetRoomMemberCount()
    {
        // Counts UsersList, not roomStat.members, and returns 0 when that list is null.
        if (MpManager.Instance.UsersList == null)
        {
            return 0;
        }
        return MpManager.Instance.UsersList.Count;
    }

    /// マルチルームを中断できる時刻
    public static DateTime GetRoomLeavableAt()
    {
        // MinValue stands for "leavable now": IsRoomLeavable sees it as earlier than Now, and
        // GetRoomLeavableAtBody then returns an empty string.
        if (!IsRoomStatusValid())
        {
            return DateTime.MinValue;
        }

        // ラウンジ爆破中に落ちた時のために、別で見る
        int mapPathId = MpManager.Instance.GetMapPathId(GetMapCore().m_endNodeIdx);
        MpRtMapPointModel mpPoint = MenuManager.Instance.GetRtMapPoint(mapPathId);
        if (mpPoint.IsCleared) return DateTime.MinValue;

        // 部屋作成日時
        DateTime roomCreatedAt = MpManager.Instance.roomStat.room.CreatedAt;
        // 部屋の寿命はどうやっても24時間
        DateTime roomLifetimeLimit = roomCreatedAt.Add(TimeSpan.FromDays(1));
        // 集合時刻
        DateTime roomTimeLimit = MenuUtility.GetCoopRoomTimeLimit(roomCreatedAt, WWWManager.Instance.Now);
        // Takes the earlier of the gathering limit and creation plus one day. Example: created
        // 10:00 with limit 18:00 the same day gives 18:00; a limit of 11:00 the next day is capped
        // at 10:00 the next day.
        return roomTimeLimit < roomLifetimeLimit ?
            roomTimeLimit : roomLifetimeLimit;
    }

    public static bool IsRoomLeavable()
    {
        // The comparison is strict, so at exactly the leave time the room still counts as not
        // leavable.
        return GetRoomLeavableAt() < WWWManager.Instance.Now;
    }

    public static string GetRoomLeavableAtTitle()
    {
        // Returns an empty title when leavable, otherwise the fixed RoomLeaveTitle text.
        if (IsRoomLeavable())
        {
            return string.Empty;
        }

        return StringUtility.Menu.Coop.RoomLeaveTitle;
    }

    public static string GetRoomLeavableAtBody()
    {
        DateTime leaveAt = GetRoomLeavableAt();
        DateTime now = WWWManager.Instance.Now;

        if (leaveAt < now)
        {
            return string.Empty;
        }

        // Example: leaveAt 15:30 and now 13:05 give 2h25m, passed to GetHourMinuteString with the
        // "^02" prefix. Only the Hours and Minutes components of the span are used, so seconds are
        // dropped.
        TimeSpan ts = leaveAt.Subtract(now);

        return string.Format("^02{0}", MenuUtility.GetHourMinuteString(ts.Hours, ts.Minutes));
    }

    #region WWWFormExtention

    /// <summary>
    /// エール送受信のセット
    /// </summary>
    /// <param name="c"></param>
    /// <param name="sent_list">送信リスト</param>
    /// <param name="received_list">受信リスト</param>
    /// <returns></returns>
    public static bool SetSentAndReceivedYell(this UnityEngine.WWWForm c, List<int> sent_list, List<int> received_list)
    {
        // Returns false and adds no field when both lists hit IsNullOrEmpty. Otherwise each
        // non-empty list is added on its own, formatted by MkString with "[", "," and "]" as
        // start, separator and end.
        if (sent_list.IsNullOrEmpty() && received_list.IsNullOrEmpty())
        {
            return false;
        }

        if (!sent_list.IsNullOrEmpty())
        {
            c.AddField("yells_sent", sent_list.MkString("[", ",", "]"));
        }

        if (!received_list.IsNullOrEmpty())
        {
            c.AddField("yells_received", received_list.MkString("[", ",", "]"));
        }

        return true;
    }

    /// <summary>
    /// ルームレベル取得用ユーザーリストのセット
    /// </summary>
    /// <param name="c"></param>
    /// <param name="id_list">送信リスト</param>
    /// <returns></returns>
    public static bool SetBattlersId(this UnityEngine.WWWForm c, List<int> id_list)
    {
        // Same pattern as the yell setter: returns false without adding battler_mids when the list
        // hits IsNullOrEmpty.
        if (id_list.IsNullOrEmpty())
        {
            return false;
        }

        c.AddField("battler_mids", id_list.MkString("[", ",", "]"));

        return true;
    }

    #endregion

    /// <summary>
    /// サーバから叩かれて、メンバーの情報が変更されていたら更新
    ///
    /// 主に隊長のユーザ名を変更する用途で作ったけど、ルーム画面を開いているときに叩かれると書き換わる
    /// 恐らく不具合になることはないと思うけど、気になったら_にして画面をクローズ参照させて使う
    /// </summary>
    /// <param name="member"></param>
    public static void OnUpdateRoomStatusMemberInfo(MpRoomStatusMemberInfo member)
    {
        // Null members and the local user are ignored; the local user's name is read from
        // UserManager in GetMemberName instead. For others, only the name of an existing RT member
        // is overwritten, and unknown uids change nothing.
        if (member == null)
        {
            return;
        }

        // 自身であれば最新のUserManager使う
        if (member.uid == WWWManager.Instance.Uid)
        {
            return;
        }

        MpRtMemberModel mem = GetRtMember(member.uid);

        if (mem != null)
        {
            mem.name = member.name;
        }
    }

    /// <summary>
    /// 現在開かれているイベントがあるか
    /// </summary>
    public static bool CurrentEventExists()
    {
        return GetEventMaster() != null;
    }

    /// <summary>
    /// そのイベント情報が存在し、今開催されているイベントか
    /// </summary>
    public static bool EventExists(DateTime now)
    {
        // The window is half-open: BeginAt is inclusive and EndAt exclusive. Example: an event
        // ending at 12:00 is no longer running at 12:00 exactly.
        MpEventDateMasterModel mp = MpUtility.GetEventMaster();
        if (mp == null)
        {
            return false;
        }

        return mp.BeginAt <= now && now < mp.EndAt;
    }

    /// <summary>
    /// そのイベント情報が存在し、今開催されているイベントか
    /// </summary>
    public static bool EventExists()
    {
        return EventExists(WWWManager.Instance.Now);
    }

    /// <summary>
    /// FMmapのObjectを取得
    /// </summary>
    public static FmMapCore GetMapCore()
    {
        return MpManager.Instance.fmmap;
    }

    /// <summary>
    /// FmMapPathIdの補正
    /// </summary>
    public static void AdjustMapPathId()
    {
        // Does nothing without a loaded fmmap. If GameManager's map path id resolves to a node, it
        // is left untouched; otherwise the start node's path id is stored in its place.
        FmMapCore fmmap = MpManager.Instance.fmmap;
        if (fmmap == null)
        {
            return;
        }

        int map_path_id = GameManager.Instance.MapPathId;
        FmNode node = MpManager.Instance.GetNodeByMapPathId(map_path_id);
        if (node == null)
        {
            map_path_id = MpManager.Instance.GetMapPathId(fmmap.m_startNodeIdx);
            MpUtility.SetMapPathId(map_path_id);
        }
    }

    /// <summary>
    /// 宝箱を開けたか
    /// </summary>
    public static bool IsTreasureOpened(int mapPathId)
    {
        MpRoomStatusModel roomStat = MpManager.Instance.roomStat;
        if (roomStat == null) return false;
        if (roomStat.treasures == null) return false;

        int i;
        // Linear scan over the path ids of treasures opened in the room; returns false when the
        // room status or treasure array is absent.
        for (i = 0; i < roomStat.treasures.Length; i++)
        {
            if (roomStat.treasures[i] == mapPathId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 成功報酬を表示するために使うイベントIDを取得
    /// １、現在開催中のイベント月を取得する
    /// ２、現在開催中のイベントがない場合は、　直前のイベント月を取得
    /// </summary>
    public static int GetRewardEventId(DateTime now)
    {
        int eventId;
        // A zero from GetCurrentMpId means no event is running, so the most recent past event id
        // is used instead.
        eventId = MasterManager.Instance.GetCurrentMpId(now);
        if (eventId != 0)
        {
            return eventId;
        }
        return MasterManager.Instance.GetLastMpId(now);
    }

    /// <summary>
    /// 集会所に残ったCPを引いてきて CP を用意する
    /// </summary>
    public static int GetUserCP(int eventId)
    {
        // 今のイベントでプレイしていれば レスポンスの CP を返す
        if (MpManager.Instance.mp_status != null &&
            MpManager.Instance.mp_status.event_id == eventId)
        {
            // The live status is used only when it belongs to the requested event. Otherwise the
            // CP saved in UserManager for that event is used, and 0 when neither matches.
            return MpManager.Instance.mp_status.point;
        }

        // ちゃんとタイトル画面でイベント検知できてればここでここを通ることはない
        if (UserManager.Instance.MpEventId == eventId)
        {
            return UserManager.Instance.MpLastCP;
        }

        return 0;
    }

    /// <summary>
    /// MaxCPはMpInventoryManager.GetMaxCp()
    /// </summary>
    public static int GetUserCP()
    {
        // Unlike the overload above, returns mp_status.point regardless of which event the status
        // belongs to.
        if (MpManager.Instance.mp_status != null)
        {
            return MpManager.Instance.mp_status.point;
        }

        return 0;
    }

    /// <summary>
    /// ルーム集会所内で共有して良い筈のCp 自分のもの
    /// そうでなかったら 0 返します
    /// </summary>
    /// <returns></returns>
    public static int GetRoomCp()
    {
        // Returns the local user's cp from the room member list, using the first entry whose uid
        // matches. Missing room status, members or a matching entry each give 0.
        if (MpManager.Instance.roomStat == null)
        {
            return 0;
        }

        MpRoomStatusMemberInfo[] members = MpManager.Instance.roomStat.members;
        if (members == null)
        {
            return 0;
        }

        int uid = WWWManager.Instance.Uid;
        for (int i = 0; i < members.Length; ++i)
        {
            if (members[i].uid == uid)
            {
                return members[i].cp;
            }
        }

        return 0;
    }

    /// <summary>
    /// EventMapMasterを取得
    /// </summary>
    public static MpEventMapMasterModel GetMapMaster()
    {
        return MasterManager.Instance.GetMapMaster(MpManager.Instance.event_id);
    }

    /// <summary>
    /// Evetマスターを取得
    /// </summary>
    /// <returns></returns>
    public static MpEventDateMasterModel GetEventMaster()
    {
        return MasterManager.Instance.GetMp(MpManager.Instance.event_id);
    }

    /// <summary>
    /// 現在開催しているマルチを取得
    /// </summary>
    public static MpEventDateMasterModel GetCurrentEventMaster(DateTime now)
    {
        return MasterManager.Instance.GetCurrentMp(now);
    }

    /// <summary>
    /// 現在開催しているマルチを取得
    /// </summary>
    public static MpEventDateMasterModel GetCurrentEventMaster()
    {
        return GetCurrentEventMaster(WWWManager.Instance.Now);
    }

    /// <summary>
    /// 直前に開催したマルチを取得
    /// </summary>
    public static MpEventDateMasterModel GetLastEventMaster(DateTime now)
    {
        return MasterManager.Instance.GetLastMp(now);
    }

    /// <summary>
    /// 直前に開催したマルチを取得
    /// </summary>
    public static MpEventDateMasterModel GetLastEventMaster()
    {
        return GetLastEventMaster(WWWManager.Instance.Now);
    }

    public static string GetLobbyName()
    {
        if (MpManager.Instance.mp_status == null)
        {
            return string.Empty;
        }
        return MpManager.Instance.mp_status.lbyname;
    }

    public static int GetUserLaps()
    {
        if (MpManager.Instance.mp_status == null)
        {
            return 0;
        }
        // The completed count is capped at Defs.Coop.LapsNumMax, so any count above the cap
        // returns the cap.
        return Math.Min(MpManager.Instance.mp_status.complete, Defs.Coop.LapsNumMax);
    }

    public static int GetEndNodeIndex()
    {
        FmMapCore MpMap = MpUtility.GetMapCore();
        if (MpMap == null)
        {
            // Returns -1 when no map core is loaded.
            return -1;
        }
        return MpMap.m_endNodeIdx;
    }

    /// <summary>
    /// MpEventMapMasterRewardModel の取得
    /// </summary>
    public static MpEventMapMasterRewardModel[] GetMapRewards(int eventId)
    {
        return MasterManager.Instance.GetMpRewardMaster(eventId);
    }

    /// <summary>
    /// GameManager.MapPathId の設定
    /// </summary>
    public static void SetMapPathId(int mapPathId)
    {
        GameManager.Instance.MapPathId = mapPathId;
    }

    /// <summary>
    /// BossAssetId の取得
    /// </summary>
    public static int GetBossAssetId(int mapPathId)
    {
        MpEventMapMasterModel mapMst = GetMapMaster();
        if (mapMst != null)
        {
            // Returns 0 when the current event has no map master.
            return mapMst.GetBossAssetId(mapPathId);
        }
        return 0;
    }

    /// <summary>
    /// 名前を取得
    /// </summary>
    /// <param name="uid">ユーザーIDを指定する</param>
    /// <param name="alternativeName">名前が得られなかった場合に代替する名前</param>
    /// <returns></returns>
    public static string GetMemberName(int uid, string alternativeName = "")
    {
        // The local user's name always comes from UserManager. Other names come from RT members,
        // with alternativeName used when the member is missing or its name is empty.
        if (uid == WWWManager.Instance.Uid)
        {
            // エール送ったのが自分だったら
            return UserManager.Instance.User.Name;
        }
        MpRtMemberModel mem = GetRtMember(uid);
        return mem != null && !mem.name.IsNullOrEmpty() ? mem.name : alternativeName;
    }

    /// <summary>
    /// RtMemberを取得
    /// </summary>
    public static MpRtMemberModel GetRtMember(int uid)
    {
        return MpManager.Instance.GetMpUser(uid);
    }

    /// <summary>
    /// 指定ユーザーのRtMemberが存在しているか
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static bool IsRtMemberExists(int uid)
    {
        return GetRtMember(uid) != null;
    }

    /// <summary>
    /// マルチのレートの設定
    /// </summary>
    /// <param name="highRate"></param>
    public static void SetMpRate(bool highRate)
    {
        // The flag is always stored, but MpManager time counts are restarted only when switching
        // to high rate; setting low rate leaves MpManager untouched.
        GameManager.Instance.MpRate = highRate;
        if (highRate)
        {
            MpManager.Instance.RestartTimeCounts(false);
        }
    }

    /// <summary>
    /// 指定したノードのMapPos文字列を取得
    /// </summary>
    /// <param name="mapIndex">ノードインデックス</param>
    public static string GetMapPosStr(int mapIndex)
    {
        // Reads from the loaded map core through GetMapCore.
        return GetMapCore().GetMapPosStr(mapIndex);
    }

    /// <summary>
    /// 宝箱のステータスを取得
    /// </summary>
    /// <param name="treasureModel">MpEventMapTreasureModel</param>
    public static Defs.Coop.TreasureStatus GetTreasureStatus(MpEventMapTreasureModel treasureModel)
    {
        // Only condition type 1, the CP condition, is evaluated, comparing RequiredCp with the
        // local room CP from GetRoomCp; every other type reports Ok. Example: required 300 and
        // room CP 250 give NgCp.
        switch (treasureModel.cond_type)
        {
            case 1:
                {
                    // CP条件 必要CPを満たしているか？
                    int requireCp = treasureModel.RequiredCp;
                    int userCp = GetRoomCp();
                    if (userCp < requireCp)
                    {
                        return Defs.Coop.TreasureStatus.NgCp;
                    }
                    break;
                }
        }
        return Defs.Coop.TreasureStatus.Ok;
    }

    /// <summary>
    /// 残っている宝箱に 鍵が足りていない物が含まれているかチェックする
    /// 足りていると判定されたが見に行ったら実は足りていなかった場合にfalseを返す
    /// </summary>
    public static bool AnyOpenableTreasureLeft()
    {
        // Returns false without a map master or a field map. Otherwise it skips non-treasure
        // nodes, opened points and non-movable points, and returns true at the first remaining box
        // whose status is Ok.
        MpEventMapMasterModel mp_map = GetMapMaster();
        if(mp_map == null) { return false; }
        CoopFieldMapController field_map = MenuManager.Instance.GetFieldMap();
        if (field_map == null) { return false; }

        foreach (FieldMapPointController map_point in field_map.FieldMapPoints.Values)
        {
            FmNode node = map_point.Node;
            if (!IsTreasureBox(node))
            {
                continue;
            }

            if (map_point.Opened)
            {
                continue;
            }

            if (!map_point.Movable)
            {
                continue;
            }


            // The node's treasure data supplies m_treasureBoxId, which selects the master treasure
            // entry whose condition is checked next.
            FmMapData.NodeTreasure box = GetNodeBase<FmMapData.NodeTreasure>(node);
            MpEventMapTreasureModel treasure_data = mp_map.GetTreasure(box.m_treasureBoxId);
            Defs.Coop.TreasureStatus status = GetTreasureStatus(treasure_data);

            if (status == Defs.Coop.TreasureStatus.Ok)
            {
                // 開くことの出来そうな宝箱が残っているなら true
                // map_point.Opened が修正されるのはリザルト画面開くあたりで、
                // サーバの統計情報は先に書き換わってしまうので、
                // ちゃんと中で出来てるかチェックする必要がある
                // リザルト画面開く直前なら上で絞り込んでいるので、実際開けられる数になってる
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ルームから退室しているか
    /// </summary>
    public static bool IsOutOfMatching(this MpPlayStat self)
    {
        // Disconnected, Default and Kicked count as out of matching; every other state counts as
        // still in a room.
        return self == MpPlayStat.Disconnected ||
               self == MpPlayStat.Default ||
               self == MpPlayStat.Kicked;
    }

    /// <summary>
    /// スタート地点か
    /// </summary>
    public static bool IsStartNode(this FmNode self)
    {
        return self.m_index == self.m_core.m_startNodeIdx;
    }

    /// <summary>
    /// エンド地点か
    /// </summary>
    public static bool IsEndNode(this FmNode self)
    {
        return self.m_index == self.m_core.m_endNodeIdx;
    }

    /// <summary>
    /// ワープ地点か
    /// </summary>
    public static bool IsWarp(this FmNode self)
    {
        // A negative m_warp means no warp; zero and above mark a warp node.
        return 0 <= self.m_warp;
    }

    /// <summary>
    /// ワープの入り口か
    /// </summary>
    public static bool IsWarpOrigin(this FmNode self)
    {
        // A warp node is an entrance when its target differs from its parent and an exit when its
        // target is its parent, so every warp node is exactly one of the two.
        return self.IsWarp() && self.m_warp != self.m_parent;
    }

    /// <summary>
    /// ワープの出口か
    /// </summary>
    public static bool IsWarpDestination(this FmNode self)
    {
        return self.IsWarp() && self.m_warp == self.m_parent;
    }

    /// <summary>
    /// ノードが宝箱か
    /// </summary>
    public static bool IsTreasureBox(this FmNode self)
    {
        return self.m_info.m_eType == FmNodeInfo.eNodeType.TreasureBox;
    }

    /// <summary>
    /// VTypeを取得
    /// </summary>
    /// <param name="self"></param>
    /// <returns></returns>
    public static int GetVType(this FmNode self)
    {
        // Only Boss and Empty nodes carry vtype data; every other type returns 0. GetVPrm below
        // follows the same split.
        if (self.m_info.m_eType == FmNodeInfo.eNodeType.Boss)
        {
            FmMapData.NodeBoss boss = self.GetNodeBase<FmMapData.NodeBoss>();
            return boss.m_vtype;
        }
        else if (self.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
        {
            FmMapData.NodeEmpty empty = self.GetNodeBase<FmMapData.NodeEmpty>();
            return empty.m_vtype;
        }
        return 0;
    }

    /// <summary>
    /// VPrmの取得
    /// </summary>
    /// <param name="self"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public static int GetVPrm(this FmNode self, int index)
    {
        if (self.m_info.m_eType == FmNodeInfo.eNodeType.Boss)
        {
            FmMapData.NodeBoss boss = self.GetNodeBase<FmMapData.NodeBoss>();
            return boss.GetVPrm(index);
        }
        else if (self.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
        {
            FmMapData.NodeEmpty empty = self.GetNodeBase<FmMapData.NodeEmpty>();
            return empty.GetVPrm(index);
        }
        return 0;
    }

    /// <summary>
    /// ノードの深さを算出
    /// </summary>
    /// <param name="self">FmNode</param>
    public static int GetDistance(this FmNode self)
    {
        if (self == null)
        {
            return -1;
        }

        int distance = 0;

        // Counts steps up the parent chain until a negative parent index. Example: a root with
        // parent -1 gives 0, and its direct child gives 1. If a parent index resolves to no node,
        // the steps counted so far are returned. A null node gives -1.
        while (0 <= self.m_parent)
        {
            distance++;
            self = self.m_core.GetNode(self.m_parent);
            if (self == null)
            {
                break;
            }
        }

        return distance;
    }

    /// <summary>
    /// ノードの特定型を取得
    /// 取得できない場合は null
    /// </summary>
    /// <param name="self">FmNode</param>
    public static T GetNodeBase<T>(this FmNode self) where T : FmMapData.NodeBase
    {
        if (self == null)
        {
            return default(T);
        }

        // The core looks the data up by node type and data id; the as cast yields null when that
        // data is not of type T.
        return self.m_core.GetNodeBase(self.m_info.m_eType, self.m_info.m_dataId) as T;
    }

    /// <summary>
    /// ダンジョン系か
    /// </summary>
    /// <returns>The dungeon type.</returns>
    public static bool IsDungeonType(this FmNodeInfo self)
    {
        // Boss and Empty are the same two types that carry vtype and vprm data above.
        return self.m_eType == FmNodeInfo.eNodeType.Boss || self.m_eType == FmNodeInfo.eNodeType.Empty;
    }

    /// <summary>
    /// message出す時の名前をとる
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static string GetUserName(int uid)
    {
        MpRtMemberModel member = MpManager.Instance.GetMpUser(uid);
        // Unknown uids get a fixed fallback label. Known members are read through the Name
        // property, whereas GetMemberName reads the name field.
        return member != null ? member.Name : "ルームメンバー";
    }

    /// <summary>
    /// マップの画像リソースを取得する
    /// </summary>
    /// <param name="mapSpriteCollections">タイルセット画像群</param>
    /// <param name="mapSize">マップの総サイズ</param>
    /// <param name="mapScale">マップのスケール</param>
    /// <returns>マップ画像リソーステーブル</returns>
    public static UnityEngine.Sprite[] CreateSpriteBySpriteCollectionData(tk2dSpriteCollectionData[] mapSpriteCollections, UnityEngine.Vector2 mapSize, UnityEngine.Vector2 mapScale)
    {
        // The table holds one slot per collection. A width over 4096 splits the map horizontally
        // and a height over 4096 splits it vertically; otherwise one sprite is made. Width is
        // checked first, so a map over 4096 in both directions splits only by width. Slots not
        // filled stay null.
        int allTextureSize = mapSpriteCollections.Length;
        UnityEngine.Sprite[] mapSpriteTable = new UnityEngine.Sprite[allTextureSize];

        if (4096f < mapSize.x)
        {
            // The first sprite covers the part beyond 4096 and the second covers 4096. Example:
            // width 6000 gives 1904 and 4096, each times mapScale.x. Both sprites use a centred
            // pivot and 1 pixel per unit.
            mapSpriteTable[0] = UnityEngine.Sprite.Create(
                (UnityEngine.Texture2D)mapSpriteCollections[0].textures[0],
                new UnityEngine.Rect(0, 0, (mapSize.x - 4096f) * mapScale.x, mapSize.y * mapScale.y),
                new UnityEngine.Vector2(0.5f, 0.5f),
                1
            );

            mapSpriteTable[1] = UnityEngine.Sprite.Create(
                (UnityEngine.Texture2D)mapSpriteCollections[1].textures[0],
                new UnityEngine.Rect(0, 0, 4096f * mapScale.x, mapSize.y * mapScale.y),
                new UnityEngine.Vector2(0.5f, 0.5f),
                1
            );
        }
        else if (4096f < mapSize.y)
        {
            mapSpriteTable[0] = UnityEngine.Sprite.Create(
                (UnityEngine.Texture2D)mapSpriteCollections[0].textures[0],
                new UnityEngine.Rect(0, 0, mapSize.x * mapScale.x, (mapSize.y - 4096f) * mapScale.y),
                new UnityEngine.Vector2(0.5f, 0.5f),
                1
            );

            mapSpriteTable[1] = UnityEngine.Sprite.Create(
                (UnityEngine.Texture2D)mapSpriteCollections[1].textures[0],
                new UnityEngine.Rect(0, 0, mapSize.x * mapScale.x, 4096f * mapScale.y),
                new UnityEngine.Vector2(0.5f, 0.5f),
                1
            );
        }
        else
        {
            mapSpriteTable[0] = UnityEngine.Sprite.Create(
                (UnityEngine.Texture2D)mapSpriteCollections[0].textures[0],
                new UnityEngine.Rect(0, 0, mapSize.x * mapScale.x, mapSize.y * mapScale.y),
                new UnityEngine.Vector2(0.5f, 0.5f),
                1
            );
        }

        return mapSpriteTable;
    }

    /// <summary>
    /// ダンジョンの属性ボーナスによるダメージ倍率を取得する
    /// </summary>
    /// <param name="lv">マルチの段階 0,1,2,3</param>
    /// <returns>ダメージ倍率</returns>
    public static double GetDungeonAttrRate(int lv)
    {
        // Maps stage to multiplier: 1 gives 2, 2 gives 4, 3 gives 6, and 0 or any other value
        // gives 1.
        switch (lv)
        {
            case 1: return 2;
            case 2: return 4;
            case 3: return 6;
            default: return 1;
        }
    }

    /// <summary>
    /// The row index is matched against the weather attribute cast from int, so row i serves
    /// attribute value i. Each row holds three ability ids checked by position.
    /// </summary>
    readonly static int[][] weatherAttrSetTbl = new int[][]
    {
        new int[] { 89, 90, 91 },
        new int[] { 92, 93, 94 },
        new int[] { 96, 97, 98 },
        new int[] { 99, 100, 101 },
        new int[] { 102, 103, 104 },
    };
    /// <summary>
    /// Indexed by the position of the held ability within its row, so these rates align with the
    /// three columns of weatherAttrSetTbl.
    /// </summary>
    readonly static double[] weatherAbilityRateTbl = { 1.5, 2.0, 3.0 };

    /// <summary>
    /// 天候によるダメージ倍率を取得する
    /// </summary>
    /// <param name="_handler">スキル多少考慮</param>
    /// <param name="_weatherAttr">属性</param>
    /// <param name="_dmgRatio">元のダメ倍率</param>
    /// <param name="_unitRoot">戦闘UnitRootController</param>
    /// <returns>オーバーダメージ倍率</returns>
    public static double GetWeatherAbilityRate(ISkillHandler _handler, GameUtility.Attr _weatherAttr, int _dmgRatio, UnitRootController _unitRoot)
    {
        // Returns 1 with no handler or when the damage ratio is 100 or less.
        if (_handler == null || _dmgRatio <= 100)
        {
            return 1;
        }

        for (int i = 0; i < weatherAttrSetTbl.Length; i++)
        {
            if (_weatherAttr != (GameUtility.Attr)i)
            {
                continue;
            }

            var targerSklSet = weatherAttrSetTbl[i];

            // The whole set is checked first. Then the last id in the row that the unit holds
            // picks the rate. Example: holding the first and third ids gives index 2 and a rate of
            // 3.0.
            if (_handler.HasUnitAbilityWithoutDeadCheck(targerSklSet, _unitRoot))
            {
                int rateIdx = 0;
                for (int j = 0; j < targerSklSet.Length; j++)
                {
                    if (_handler.HasUnitAbilityWithoutDeadCheck(targerSklSet[j], _unitRoot))
                    {
                        rateIdx = j;
                    }
                }
                return weatherAbilityRateTbl[rateIdx];
            }
        }

        return 1;
    }

    public static string GetMapPosStr(string strMapPathId)
    {
        int intMapPathId = 0;
        if( int.TryParse(strMapPathId, out intMapPathId ))
        {
            // The last three digits become the node index. Example: "12034" gives 34. Input that
            // does not parse as an int is returned unchanged.
            int mapIndex = intMapPathId % 1000;
            return GetMapPosStr(mapIndex);
        }

        return strMapPathId;
    }

    /// <summary>
    /// 属性ボーナス倍率を表示用ダメージ倍率に整形
    /// </summary>
    public static string GetMpBonusString(double bonus)
    {
        // Up to three decimals with trailing zeros dropped. Examples: 2.0 gives "2", 1.5 gives
        // "1.5", and 1.23456 gives "1.235".
        return string.Format("{0:0.###}", bonus);
    }

    private static StringBuilder sb = new StringBuilder(20 * 1024);

    public enum YellGainType
    {
        AreaClear,
        EnemyKill,
        TurnPassed,
        AttackHit,
        SkillUse,
        ItemGet
    }
}


/// <summary>
/// RT情報の管理モデル
/// </summary>
[Serializable]
public class MpRTCommonModel
{
    /// <summary>
    /// Tickers and members are shared by the menu and game RT payloads; each subclass adds its own
    /// data.
    /// </summary>
    public MpRtTickerModel[] tickers;
    public MpRtMemberModel[] members;
}

/// <summary>
/// RT情報のメニューの管理モデル
/// </summary>
[Serializable]
public class MpRTMenuModel : MpRTCommonModel
{
    public int points;
    public MpRtMapPointModel[] paths;
}

[Serializable]
public class MpRTGameModel : MpRTCommonModel
{
    public MpBattlersModel[] battlers;
}

[Serializable]
public class MpBattlersModel
{
    public int uid;
    public int lMid;

    public MpBattlersModel()
    {
    }

    public void Copy(MpBattlersModel srcModel)
    {
        this.uid = srcModel.uid;
        this.lMid = srcModel.lMid;
    }

    public void Reset()
    {
        this.uid = 0;
        this.lMid = 0;
    }

    public bool Equals(MpBattlersModel model)
    {
        // Compares both fields; this overload takes MpBattlersModel and does not override
        // object.Equals.
        return this.uid == model.uid && this.lMid == model.lMid;
    }
}

[Serializable]
public class MpRtTickerModel
{
    public ulong id;
    public int uid;
    public int ticker_id;
    public string prm0;
    public string prm1;
    public string prm2;
    public string prm3;
    public string createdat;

    public bool isEnable
    {
        get
        {
            // A ticker is enabled only when its master entry exists and that entry's cli_ver is no
            // higher than the running client version.
            MpTickerMasterModel tickerModel = MasterManager.Instance.GetMpTickerModel(this.ticker_id);
            if (tickerModel == null)
            {
                return false;
            }
            return tickerModel.cli_ver <= BuildManager.Instance.ClientVersion;
        }
    }
}

[Serializable]
public class SendTimeManager
{
    /// <summary>
    /// The reserved time is staged before a send, and FlushSucceedTime copies it into
    /// m_last_succeed once the send succeeds.
    /// </summary>
    public DateTime m_last_reserved = DateTime.MinValue;
    public DateTime m_last_succeed = DateTime.MinValue;

    public void FlushSucceedTime()
    {
        // MinValue means nothing was reserved, so the previous success time is kept.
        if (m_last_reserved != DateTime.MinValue)
        {
            m_last_succeed = m_last_reserved;
        }
    }
}

[Serializable]
public class ReadTickerManager : SendTimeManager
{
    public ulong m_id_reserved = 0;

    public ulong m_id = 0;

    /// <summary>
    /// Declared with new, so it hides rather than overrides the base method. A call through a
    /// SendTimeManager reference runs only the base version and leaves m_id unchanged.
    /// </summary>
    public new void FlushSucceedTime()
    {
        base.FlushSucceedTime();
        // A reserved id of 0 means nothing was reserved, so the committed id is kept.
        if (m_id_reserved != 0)
        {
            m_id = m_id_reserved;
        }
    }
}

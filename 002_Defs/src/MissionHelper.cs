/*
 * Builds display text for missions and orders mission lists for display. MakeExplain,
 * GetMissionProgressFormat and GetMissionProgressTotal each branch on the mission's control key
 * and read the same generic parameters: prm1 is usually the target count, prm2 goes to GetDungeon
 * in the dungeon cases, and prm3 is a floor id or a day count. A change to how one key uses its
 * parameters therefore has to be made in all three. The sort helpers first drop ids that have no
 * master record, then sort the rest with comparers that look the masters up again. The term checks
 * compare a mission's begin and end times with a given time or with WWWManager's server clock.
 */
using System;
using System.Collections.Generic;

public static class MissionHelper {
    /// <summary>
    /// ミッション説明文作成
    /// </summary>
    /// <returns></returns>
    public static string MakeExplain(MissionMasterModel model, GameUtility.MissionStatus status, DateTime eventAt) {
        // Picks the text by control key, and each case fills its format string with parameters
        // from the master. Any key not listed returns an empty string. status and eventAt are read
        // only by the three cooperative daily keys further down.
        switch( model.cid ) {
        case GameUtility.MissionCtrlKey.Rank:
            // ランクN達成
            return string.Format(StringUtility.MISSION_EXPLAIN_RANK, UnityUtility.NumString(model.prm1));

        case GameUtility.MissionCtrlKey.Combo:
            // 戦友N人達成
            return string.Format(StringUtility.MISSION_EXPLAIN_COMBO, UnityUtility.NumString(model.prm1));

        case GameUtility.MissionCtrlKey.DungeonClear:
            // N個のダンジョンをクリアする
            return string.Format(StringUtility.MISSION_EXPLAIN_DUNGEON_CLEAR, UnityUtility.NumString(model.prm1));

        case GameUtility.MissionCtrlKey.Explore:
            // N回主線探索を行う
            return string.Format(StringUtility.MISSION_EXPLAIN_EXPLORE, UnityUtility.NumString(model.prm1));

        case GameUtility.MissionCtrlKey.GuildJoin:
            // ギルドに参加する
            return StringUtility.MISSION_EXPLAIN_GUILD_JOIN;

        // Both GVM cases put expTxt in the first slot, ahead of the target count from prm1.
        case GameUtility.MissionCtrlKey.GvmApConsum:
            // GVMの開催期間内にAPをN以上消費
            return string.Format(StringUtility.MISSION_EXPLAIN_GVM_AP_CONSUM, model.expTxt, UnityUtility.NumString(model.prm1));

        case GameUtility.MissionCtrlKey.GvmTotalDmg:
            // GVMの開催期間内に{0}ダメージN以上与える
            return string.Format(StringUtility.MISSION_EXPLAIN_GVM_TOTAL_DAMAGE, model.expTxt, model.prm1);

        case GameUtility.MissionCtrlKey.ChallengDungeonTypeClear:
            // N回チャレンジダンジョンを行う
            return string.Format(StringUtility.MISSION_EXPLAIN_CHALLENGE_DUNGEON_TYPE_CLEAR, UnityUtility.NumString(model.prm1));

        // 通常ダンジョン
        case GameUtility.MissionCtrlKey.NormalDungeonMultiClear:
            return string.Format(StringUtility.Menu.Mission.NormalDungeonMultiClear, UnityUtility.NumString(model.prm1));
        // The normal and technical variants share one format. prm2 is cast to int and looked up as
        // a dungeon, and if no dungeon is found the method returns an empty string.
        case GameUtility.MissionCtrlKey.NormalDungeonClear:
        case GameUtility.MissionCtrlKey.TechnicalDungeonClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.Menu.Mission.NormalDungeonClear, dungeon.name, model.expTxt, model.prm1);
            }

        // prm8 fills the third slot, between expTxt and the target count prm1.
        case GameUtility.MissionCtrlKey.NormalDungeonTypeClear:
        case GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.Menu.Mission.NormalDungeonTypeClear, dungeon.name, model.expTxt, model.prm8, model.prm1);
            }
        // Uses the same format string and argument order as the type-clear case above.
        case GameUtility.MissionCtrlKey.NormalDungeonAttrClear:
        case GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.Menu.Mission.NormalDungeonTypeClear, dungeon.name, model.expTxt, model.prm8, model.prm1);
            }

        // Shows the name of the floor given by prm3 if the dungeon has it, and the dungeon's own
        // name if not. If the dungeon is missing, or the chosen name is null or empty, the name
        // becomes an empty string and the sentence is still built. The other dungeon cases return
        // an empty string instead.
        case GameUtility.MissionCtrlKey.NormalDungeonUnitKill:
        case GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill: {
                string str = null;
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon != null ) {
                    FloorMasterModel floor = dungeon.GetFloor((int)model.prm3);
                    if( floor != null ) {
                        str = floor.name;
                    } else {
                        str = dungeon.name;
                    }
                }
                if( string.IsNullOrEmpty(str) ) {
                    str = string.Empty;
                }
                return string.Format(StringUtility.Menu.Mission.NormalDungeonUnitKill, str, model.expTxt, model.prm1);
            }

        // 技巧ダンジョン
        case GameUtility.MissionCtrlKey.TechnicalDungeonMultiClear:
            return string.Format(StringUtility.Menu.Mission.TechnicalDungeonMultiClear, model.prm1);

        // Every event dungeon case from here to EventTurnClear resolves prm2 to a dungeon and
        // returns an empty string when there is none.
        case GameUtility.MissionCtrlKey.EventDungeonClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_DUNGEON, dungeon.name, model.expTxt, model.prm1);
            }

        case GameUtility.MissionCtrlKey.EventUnitKill: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_UNIT, dungeon.name, model.expTxt, model.prm1);
            }

        case GameUtility.MissionCtrlKey.EventDungeonNoContinueClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_NO_CONTINUE_DUNGEON, dungeon.name, model.expTxt, model.prm1);
            }

        // prm3 picks the variant. Nonzero means a day-based goal that shows prm3, and zero means a
        // rank-based goal that shows prm2. Example: prm3 = 7 gives the day text with 7, while prm3
        // = 0 and prm2 = 10 gives the rank text with 10. GetMissionProgressFormat and
        // GetMissionProgressTotal split on prm3 the same way.
        case GameUtility.MissionCtrlKey.PremiumGacha:
            if( model.prm3 != 0 ) {
                // x日間プレミアムガチャで合計y回ガチャを引いた
                return string.Format(StringUtility.MISSION_EXPLAIN_PREMIUM_GACHA_DAY, UnityUtility.NumString(model.prm3));
            }
            // ランク「10」のプレミアムガチャで合計x回ガチャを引いた
            return string.Format(StringUtility.MISSION_EXPLAIN_PREMIUM_GACHA_RANK, UnityUtility.NumString(model.prm2));

        case GameUtility.MissionCtrlKey.EventAttrClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                // Both numeric slots here pass through NumString, prm8 as the condition value and
                // prm1 as the target.
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_ATTR_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm8), UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventNoAttrClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_NO_ATTR_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm8), UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventTypeClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_TYPE_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm8), UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventNoTypeClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_NO_TYPE_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm8), UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventLeaderClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                // {0}のキャラを{1}体指定してクリアする
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_LEADER_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventUnitClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_UNIT_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventNoUnitClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_NO_UNIT_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm1));
            }

        case GameUtility.MissionCtrlKey.EventLesserUnitClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_LESSER_UNIT_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm8), UnityUtility.NumString(model.prm1));
            }

        // This case puts prm7 in the third slot, not prm8.
        case GameUtility.MissionCtrlKey.EventTurnClear: {
                var dungeon = MasterManager.Instance.GetDungeon((int)model.prm2);
                if( dungeon == null ) {
                    return string.Empty;
                }
                return string.Format(StringUtility.MISSION_EXPLAIN_EVENT_TURN_CLEAR, dungeon.name, model.expTxt, UnityUtility.NumString(model.prm7), UnityUtility.NumString(model.prm1));
            }
        // The cooperative daily keys add a status phrase after the count from prm1. Achieved and
        // Received both format eventAt's year, month and day into the achieved phrase, and every
        // other status gets the in-progress phrase.
        case GameUtility.MissionCtrlKey.CoopSendYell:
            if( status == GameUtility.MissionStatus.Achieved ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_SEND_YELL, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else if( status == GameUtility.MissionStatus.Received ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_SEND_YELL, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else {
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_SEND_YELL, model.prm1, StringUtility.MISSION_EXPLAIN_DAILY_IN_PROGRESS);
            }
        // Same three-way status handling as CoopSendYell, with the receive format.
        case GameUtility.MissionCtrlKey.CoopReceiveYell:
            if( status == GameUtility.MissionStatus.Achieved ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_RECEIVE_YELL, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else if( status == GameUtility.MissionStatus.Received ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_RECEIVE_YELL, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else {
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_RECEIVE_YELL, model.prm1, StringUtility.MISSION_EXPLAIN_DAILY_IN_PROGRESS);
            }
        // Same three-way status handling, with the total CP format.
        case GameUtility.MissionCtrlKey.CoopTotalCp:
            if( status == GameUtility.MissionStatus.Achieved ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_TOTAL_CP, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else if( status == GameUtility.MissionStatus.Received ) {
                DateTime time = eventAt;
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_TOTAL_CP, model.prm1, string.Format(StringUtility.MISSION_EXPLAIN_DAILY_ACHIEVED, time.Year, time.Month, time.Day));
            } else {
                return string.Format(StringUtility.MISSION_EXPLAIN_COOP_TOTAL_CP, model.prm1, StringUtility.MISSION_EXPLAIN_DAILY_IN_PROGRESS);
            }
        // These two cooperative keys take expTxt and the raw prm1 and add no status phrase.
        case GameUtility.MissionCtrlKey.CoopDungeonClear:
            return string.Format(StringUtility.MISSION_EXPLAIN_COOP_DUNGEON_CLEAR, model.expTxt, model.prm1);
        case GameUtility.MissionCtrlKey.CoopDungeonChallenge:
            return string.Format(StringUtility.MISSION_EXPLAIN_COOP_DUNGEON_CHALLENGE, model.expTxt, model.prm1);
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// 進行状態の一致したミッション一覧の取得
    /// </summary>
    /// <returns></returns>
    public static List<UserAchievedMisModel> GetSortedMissionAchieved() {
        // Takes UserManager's list of missions that are achieved but not yet received.
        return GetSortedMissionAchieved(UserManager.Instance.AchievedMissionWithoutReceived);
    }

    /// <summary>
    /// A null input gives an empty list. Entries whose id has no master record are dropped here.
    /// The comparer below reads cid, prm1 and id from both masters without null checks, so this
    /// filter has to run before Sort.
    /// </summary>
    private static List<UserAchievedMisModel> GetSortedMissionAchieved(IList<UserAchievedMisModel> missionIds) {
        List<UserAchievedMisModel> achievedList = new List<UserAchievedMisModel>();

        if( missionIds != null ) {
            for( int i = 0 ; i < missionIds.Count ; i++ ) {
                UserAchievedMisModel model = missionIds[i];
                int id = model.id;

                MissionMasterModel master = MasterManager.Instance.GetMission(id);
                if( master == null ) {
                    continue;
                }
                achievedList.Add(missionIds[i]);
            }
        }

        // Sorts by the achieved string in descending order, so the larger string comes first.
        // string.Compare with no comparison type uses the current culture. Equal strings fall
        // through to the master data.
        achievedList.Sort(( x , y ) => {
            int comp = string.Compare(x.achieved, y.achieved);
            if( comp > 0 ) {
                return -1;
            } else if( comp < 0 ) {
                return 1;
            } else {
                MissionMasterModel left = MasterManager.Instance.GetMission(x.id);
                MissionMasterModel right = MasterManager.Instance.GetMission(y.id);

                // prm1 is compared only when both sides have the same one of these three keys, and
                // the higher value comes first. Example: two Rank missions with prm1 of 20 and 10
                // put 20 first. Mixed keys, or equal prm1, go on to the id check.
                if( ( left.cid == GameUtility.MissionCtrlKey.Rank && right.cid == GameUtility.MissionCtrlKey.Rank )
                 || ( left.cid == GameUtility.MissionCtrlKey.GvmTotalDmg && right.cid == GameUtility.MissionCtrlKey.GvmTotalDmg )
                 || ( left.cid == GameUtility.MissionCtrlKey.GvmApConsum && right.cid == GameUtility.MissionCtrlKey.GvmApConsum ) ) {
                    if( left.prm1 > right.prm1 ) {
                        return -1;
                    } else if( left.prm1 < right.prm1 ) {
                        return 1;
                    }
                }

                // Any remaining tie puts the higher mission id first.
                return right.id - left.id;
            }
        });
        return achievedList;
    }

    /// <summary>
    /// 既読状態の一致したミッション一覧の取得
    /// </summary>
    /// <returns></returns>
    public static List<UserReceivedMisModel> GetSortedMissionReceived(UserReceivedMisModel[] missionIds) {
        // A null array gives an empty list. As with the achieved list, ids without a master record
        // are skipped.
        List<UserReceivedMisModel> receivedList = new List<UserReceivedMisModel>();

        if( missionIds != null ) {
            for( int i = 0 ; i < missionIds.Length ; i++ ) {
                UserReceivedMisModel model = missionIds[i];
                int id = model.id;

                MissionMasterModel master = MasterManager.Instance.GetMission(id);
                if( master == null ) {
                    continue;
                }
                receivedList.Add(missionIds[i]);
            }
        }

        // Sorts by the received string in descending order. Equal strings return 0, and List.Sort
        // is not stable, so items with equal strings may not keep their input order.
        receivedList.Sort(( x , y ) => {
            int comp = string.Compare(x.received, y.received);
            if( comp > 0 ) {
                return -1;
            } else if( comp < 0 ) {
                return 1;
            } else {
                return 0;
            }
        });
        return receivedList;
    }

    /// <summary>
    /// 進行中ミッション一覧の取得
    /// </summary>
    /// <returns></returns>
    public static List<MissionMasterModel> GetSortedMissionProgress(IList<int> missionIds, bool validation = false) {
        // Null ids give an empty list and no sort. Ids without a master are skipped. When
        // validation is true, only missions InTerm at the server's current time are kept.
        List<MissionMasterModel> progressList = new List<MissionMasterModel>();

        if( missionIds != null ) {
            for( int i = 0 ; i < missionIds.Count ; i++ ) {
                int id = missionIds[i];

                MissionMasterModel master = MasterManager.Instance.GetMission(id);
                if( master == null ) {
                    continue;
                }

                if( validation ) {
                    if( MissionHelper.InTerm(master) ) {
                        progressList.Add(master);
                    }
                } else {
                    progressList.Add(master);
                }
            }
            // The result follows ProgressMissionSorter, not the input order.
            progressList.Sort(ProgressMissionSorter);
        }

        return progressList;
    }

    /// <summary> 進行状況のソート </summary>
    private static int ProgressMissionSorter(MissionMasterModel x, MissionMasterModel y) {
        // A null on either side counts as equal.
        if( x == null || y == null ) {
            return 0;
        }

        // The tiers come in this order: premium gacha, daily, event category, then everything
        // else. A mission in an earlier tier always comes before one in a later tier, so a premium
        // gacha mission sorts ahead of a daily one whatever their ids.
        bool left = x.IsPremiumGacha;
        bool right = y.IsPremiumGacha;

        // Premium gacha missions are compared by seq in ascending order.
        if( left && right ) {
            // PG主キー順が先
            return x.seq - y.seq;
        } else if( left && !right ) {
            return -1;
        } else if( !left && right ) {
            return 1;
        }

        left = x.IsDaily;
        right = y.IsDaily;

        if( left && right ) {
            // id降順
            return y.id - x.id;
        } else if( left && !right ) {
            return -1;
        } else if( !left && right ) {
            return 1;
        }

        left = GameUtility.IsEventMissionCategory(x.type);
        right = GameUtility.IsEventMissionCategory(y.type);

        // When both are event missions, the one that ends sooner comes first. Equal EndAt values
        // are passed to EventMissionComparer.
        if( left && right ) {
            int result = x.EndAt.CompareTo(y.EndAt);
            if( result != 0 ) {
                return result;
            }
            return EventMissionComparer(x, y);
        } else if( left && !right ) {
            return -1;
        } else if( !left && right ) {
            return 1;
        }

        // All other missions sort by GetMissionTypePriority, lower value first, then by id in
        // ascending order. Example: User (0) comes before Gvm (9).
        int xPriority = GetMissionTypePriority(x.type);
        int yPriority = GetMissionTypePriority(y.type);

        // ミッションの分類優先度
        if( xPriority != yPriority ) {
            return xPriority - yPriority;
        }

        // 主キー順
        return x.id - y.id;
    }

    /// <summary> イベントミッションの比較 </summary>
    private static int EventMissionComparer(MissionMasterModel x, MissionMasterModel y) {
        // First compares control-key priority in ascending order: GvmApConsum, then GvmTotalDmg,
        // then every other key.
        int xPriority = getMissionCtrlPriority(x.cid);
        int yPriority = getMissionCtrlPriority(y.cid);
        if( xPriority != yPriority ) {
            return xPriority - yPriority;
        }

        // Type priority is reversed here compared with ProgressMissionSorter, so the higher index
        // comes first. Example: Evt (12) sorts before CoopEvt (11). A tie then puts the higher id
        // first.
        xPriority = GetMissionTypePriority(x.type);
        yPriority = GetMissionTypePriority(y.type);

        if( xPriority != yPriority ) {
            return yPriority - xPriority;
        }
        // id降順
        return y.id - x.id;
    }

    /// <summary> ミッション制御キー優先度 </summary>
    private static int getMissionCtrlPriority(GameUtility.MissionCtrlKey cid) {
        // Every key not named here gets 2, so all keys other than the two GVM keys tie at this
        // step.
        int priority = 0;
        switch( cid ) {
        case GameUtility.MissionCtrlKey.GvmApConsum: priority = 0; break;
        case GameUtility.MissionCtrlKey.GvmTotalDmg: priority = 1; break;
        default: priority = 2; break;
        }
        return priority;
    }

    /// <summary>
    /// ミッション進行度をApiから返ってきたモデルから取得
    /// </summary>
    /// <returns></returns>
    public static long GetMissionProgress(int missionId, IList<MissionInProgressModel> inProgress) {

        // Returns progress1 from the first entry whose misId matches. A null list and a missing id
        // both give 0, the same as real zero progress.
        if( inProgress != null ) {
            foreach( var mis in inProgress ) {
                if( mis.misId == missionId ) {
                    return mis.progress1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// ミッション進行度の表示文言を取得
    /// </summary>
    /// <returns></returns>
    public static string GetMissionProgressFormat(MissionMasterModel missionMaster) {
        // A null master returns null, and so does any key not listed below. Callers get either a
        // format string or null.
        if( missionMaster == null ) {
            return null;
        }

        switch( missionMaster.cid ) {
        case GameUtility.MissionCtrlKey.DungeonClear:
            // ダンジョンクリア回数進行度
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.Explore:
            // 探索回数進行度
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.GvmApConsum:
            // 消費した合計AP進行度
            return StringUtility.MISSION_IN_PROGRESS_AP;
        case GameUtility.MissionCtrlKey.GvmTotalDmg:
            // 与えた合計ダメージ進行度
            return StringUtility.MISSION_IN_PROGRESS_DAMAGE;
        case GameUtility.MissionCtrlKey.EventDungeonClear:
            // イベントダンジョンクリア回数進行度
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventDungeonNoContinueClear:
            // イベントダンジョンコンティニューなしクリア回数進行度
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventUnitKill:
            // イベントダンジョン体モンスター討伐進行度
            return StringUtility.MISSION_IN_PROGRESS_UNIT;
        case GameUtility.MissionCtrlKey.ChallengDungeonTypeClear:
            // チャレンジダンジョンクリア型回数進行度
            return StringUtility.MISSION_IN_PROGRESS_TYPE;

        // 通常
        case GameUtility.MissionCtrlKey.NormalDungeonMultiClear:
            return StringUtility.MISSION_IN_PROGRESS_TYPE;
        case GameUtility.MissionCtrlKey.NormalDungeonClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.NormalDungeonTypeClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.NormalDungeonAttrClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.NormalDungeonUnitKill:
            return StringUtility.MISSION_IN_PROGRESS_UNIT;

        // 技巧
        case GameUtility.MissionCtrlKey.TechnicalDungeonMultiClear:
            return StringUtility.MISSION_IN_PROGRESS_TYPE;
        case GameUtility.MissionCtrlKey.TechnicalDungeonClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill:
            return StringUtility.MISSION_IN_PROGRESS_UNIT;
        case GameUtility.MissionCtrlKey.PremiumGacha:
            // Same prm3 split as MakeExplain: the day text when prm3 is nonzero, the rank text
            // otherwise.
            return missionMaster.prm3 != 0 ? StringUtility.MISSION_IN_PROGRESS_DAY : StringUtility.MISSION_IN_PROGRESS_RANK;
        case GameUtility.MissionCtrlKey.EventAttrClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventNoAttrClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventTypeClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventNoTypeClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventLeaderClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventUnitClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventNoUnitClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventLesserUnitClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.EventTurnClear:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.CoopSendYell:
        case GameUtility.MissionCtrlKey.CoopReceiveYell:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        case GameUtility.MissionCtrlKey.CoopTotalCp:
            return StringUtility.MISSION_IN_PROGRESS_CP;
        case GameUtility.MissionCtrlKey.CoopDungeonClear:
        case GameUtility.MissionCtrlKey.CoopDungeonChallenge:
            return StringUtility.MISSION_IN_PROGRESS_COUNT;
        default: return null;
        }
    }

    /// <summary>
    /// ミッション進行度のトータルを取得
    /// </summary>
    /// <returns></returns>
    public static long GetMissionProgressTotal(MissionMasterModel missionMaster) {
        // A null master gives 0.
        if( missionMaster == null ) {
            return 0;
        }

        switch( missionMaster.cid ) {
        case GameUtility.MissionCtrlKey.PremiumGacha:
            // Example: prm3 = 7 gives 7, and prm3 = 0 with prm2 = 10 gives 10. In both cases this
            // is the parameter MakeExplain shows for that variant. Every other key uses prm1 as
            // its target.
            return missionMaster.prm3 != 0 ? missionMaster.prm3 : missionMaster.prm2;
        default:
            return missionMaster.prm1;
        }
    }

    /// <summary>
    /// Missions that are not time-limited always pass. For a time-limited mission, an empty beginAt
    /// string skips both time checks and passes. Otherwise the term runs from BeginAt, included, to
    /// EndAt, excluded, and the end is not checked when IsEndless is true. Example: if EndAt is
    /// noon, a now of exactly noon is out of term.
    /// </summary>
    public static bool InTerm(MissionMasterModel model, DateTime now) {
        if( model == null ) {
            return false;
        }

        if( !GameUtility.IsTimeLimitedMission(model) ) {
            // 常設は判定しない
            return true;
        }

        if( string.IsNullOrEmpty(model.beginAt) == false ) {
            if( now < model.BeginAt ) {
                return false;
            }

            if( model.IsEndless == false && model.EndAt <= now ) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Uses WWWManager's current time as now.
    /// </summary>
    public static bool InTerm(MissionMasterModel model) {
        System.DateTime now = WWWManager.Instance.Now;
        return InTerm(model, now);
    }

    /// <summary>
    /// Gives the same result as InTerm for the same model and time.
    /// </summary>
    public static bool IsValid(MissionMasterModel model, DateTime now) {
        return InTerm(model, now);
    }

    /// <summary>
    /// 協力ミッションの周回数による抽選条件判定
    /// </summary>
    /// <param name="model"></param>
    /// <param name="laps"></param>
    public static bool IsValidCoopLaps(MissionMasterModel model, int laps) {
        // Only CoopEvt missions are limited by laps, and every other type passes. model is read
        // without a null check.
        if ( !IsCoopLapsMission(model.type) ) {
            // 周回数のチェックを行わないmissionなら
            return true;
        }

        // prm7 holds the required lap count, and a value of zero or less is treated as no limit.
        int limit = (int)model.prm7;
        if( limit <= 0 ) {
            // Error値なら
            return true;
        }

        // laps is counted as one more than the value passed in. Example: with a limit of 3, laps =
        // 2 passes (3 <= 3) and laps = 1 fails (3 <= 2 is false).
        return limit <= laps + 1;
    }

    /// <summary>
    /// ミッション矢期間状態の取得
    /// </summary>
    public static TermStatus GetTermStatus(MissionMasterModel model, DateTime now) {
        // Runs the same checks in the same order as InTerm but reports which one decided. A null
        // model gives InvalidTerm, a mission that is not time-limited gives Termless, and an empty
        // beginAt gives InTerm.
        if( model == null ) {
            return TermStatus.InvalidTerm;
        }

        if( !GameUtility.IsTimeLimitedMission(model) ) {
            // 無期限ならチェック不要
            return TermStatus.Termless;
        }

        if( string.IsNullOrEmpty(model.beginAt) == false ) {
            if( now < model.BeginAt ) {
                return TermStatus.BeforeTerm;
            }

            // The end bound is excluded here, as in InTerm, so now equal to EndAt gives AfterTerm.
            if( model.IsEndless == false && model.EndAt <= now ) {
                return TermStatus.AfterTerm;
            }
        }
        return TermStatus.InTerm;
    }

    /// <summary>
    /// Uses WWWManager's current time as now.
    /// </summary>
    public static TermStatus GetTermStatus(MissionMasterModel model) {
        System.DateTime now = WWWManager.Instance.Now;
        return GetTermStatus(model, now);
    }

    /// <summary>
    /// True for exactly seven mission types. Challenge, Dungeon and User, for example, return
    /// false.
    /// </summary>
    public static bool IsGroupCategory(GameUtility.MissionType type) {
        return type == GameUtility.MissionType.Evt ||
               type == GameUtility.MissionType.Gvm ||
               type == GameUtility.MissionType.RankingBattle ||
               type == GameUtility.MissionType.NormalMission ||
               type == GameUtility.MissionType.TechnicalMission ||
               type == GameUtility.MissionType.CoopDaily ||
               type == GameUtility.MissionType.CoopEvt;
    }

    /// <summary>
    /// Lists the normal, technical and event clear and kill keys. EventUnitKill, the two
    /// multi-clear keys and the cooperative keys are not in the list. mission is read without a
    /// null check.
    /// </summary>
    public static bool IsDungeonFloorMission(MissionMasterModel mission) {
        return (mission.cid == GameUtility.MissionCtrlKey.NormalDungeonClear
            || mission.cid == GameUtility.MissionCtrlKey.NormalDungeonTypeClear
            || mission.cid == GameUtility.MissionCtrlKey.NormalDungeonAttrClear
            || mission.cid == GameUtility.MissionCtrlKey.NormalDungeonUnitKill
            || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonClear
            || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear
            || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear
            || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill
            || mission.cid == GameUtility.MissionCtrlKey.EventDungeonClear
            || mission.cid == GameUtility.MissionCtrlKey.EventDungeonNoContinueClear
            || mission.cid == GameUtility.MissionCtrlKey.EventAttrClear
            || mission.cid == GameUtility.MissionCtrlKey.EventNoAttrClear
            || mission.cid == GameUtility.MissionCtrlKey.EventTypeClear
            || mission.cid == GameUtility.MissionCtrlKey.EventNoTypeClear
            || mission.cid == GameUtility.MissionCtrlKey.EventLeaderClear
            || mission.cid == GameUtility.MissionCtrlKey.EventUnitClear
            || mission.cid == GameUtility.MissionCtrlKey.EventNoUnitClear
            || mission.cid == GameUtility.MissionCtrlKey.EventLesserUnitClear
            || mission.cid == GameUtility.MissionCtrlKey.EventTurnClear);
    }

    /// <summary>
    /// Reads prm3, the same parameter MakeExplain uses to look up a floor in the unit-kill text.
    /// </summary>
    public static int GetDungeonFloorId(MissionMasterModel mission) {
        return (int)mission.prm3;
    }

    public static bool IsCoopLapsMission(GameUtility.MissionType type) {
        return type == GameUtility.MissionType.CoopEvt;
    }

    /// <summary>
    /// Filled on the first GetMissionTypePriority call. The field is public, so anything that
    /// assigns it changes the type ordering for every sort in this class.
    /// </summary>
    public static Dictionary<GameUtility.MissionType, int> missionTypePriorities = null;

    /// <summary>
    /// ミッション種別優先度
    /// </summary>
    public static int GetMissionTypePriority(GameUtility.MissionType missionType) {
        // Priorities are assigned from 0 in insertion order, so reordering these lines reorders
        // the sorts. The indexer throws KeyNotFoundException for any MissionType not added here.
        if( missionTypePriorities == null ) {
            missionTypePriorities = new Dictionary<GameUtility.MissionType, int>();
            int index = 0;
            missionTypePriorities[GameUtility.MissionType.User] = index++;
            missionTypePriorities[GameUtility.MissionType.NormalMission] = index++;
            missionTypePriorities[GameUtility.MissionType.TechnicalMission] = index++;
            missionTypePriorities[GameUtility.MissionType.Dungeon] = index++;
            missionTypePriorities[GameUtility.MissionType.Battle] = index++;
            missionTypePriorities[GameUtility.MissionType.Monster] = index++;
            missionTypePriorities[GameUtility.MissionType.RankingBattle] = index++;
            missionTypePriorities[GameUtility.MissionType.Guild] = index++;
            missionTypePriorities[GameUtility.MissionType.Challenge] = index++;
            missionTypePriorities[GameUtility.MissionType.Gvm] = index++;
            missionTypePriorities[GameUtility.MissionType.Etc] = index++;
            missionTypePriorities[GameUtility.MissionType.CoopEvt] = index++;
            missionTypePriorities[GameUtility.MissionType.Evt] = index++;
            missionTypePriorities[GameUtility.MissionType.CoopDaily] = index++;
        }
        return missionTypePriorities[missionType];
    }

    /// <summary>
    /// デイリーミッションか
    /// </summary>
    public static bool IsDailyMission(int missionId) {
        // A mission is daily only when its id is a key in MasterManager's DailyMissionDictionary.
        return MasterManager.Instance.DailyMissionDictionary.ContainsKey(missionId);
    }
}

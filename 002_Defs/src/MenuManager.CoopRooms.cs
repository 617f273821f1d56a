/*
 * Drives the co-op room and map flow of the menu: each Request method shows a loading dialog,
 * installs its handlers in the shared whenSuccess, failedCallBack and successCallback fields, then
 * either calls WWWManager.Retry or builds a new operation and starts it with this object as
 * delegate. Because those handler fields are shared, starting a request replaces whatever handlers
 * an earlier one left, and success handlers often reassign successCallback and failedCallBack from
 * inside themselves for the next stage. Joining a room runs three operations in one batch and
 * re-enters MpRoomInComplete after each one. Map updates from MpManager are merged into mapPoints
 * and sortedMapPoints, saved, and used to decide which points open. Initialization, save and load
 * helpers, and a ranked jump state hold the rest of the coop menu state.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Ext;
using UnityEngine;
using UnityEngine.SocialPlatforms;

#endregion

public partial class MenuManager : SingletonMonoBehaviour
    , WWWOperationDelegate
    , WWWManagerDelegate
{
    #region Matching Room

    /// <summary>
    /// Looks up a room by code and passes the parsed MpRoomSearchModel to whenSuccess_ after the
    /// loading dialog closes. With retry true, no operation is built and WWWManager retries using
    /// the handlers just installed, so roomCode is not used on that path.
    /// </summary>
    public void RequestMpRoomSearch(
        string roomCode,
        Action<MpRoomSearchModel> whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        // Runs when the operation completes. It parses the result at once but defers the caller's
        // callback into successCallback, and also replaces failedCallBack so a failure reported
        // after this point still hides the dialog before calling whenFailed_.
        whenSuccess = (op) =>
        {
            var res = op.GetVals<MpRoomSearchModel>();
            successCallback = () =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenSuccess_, res);
                });
            };
            failedCallBack = (errCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenFailed_, errCode);
                });
            };
        };

        failedCallBack = (errorCode) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errorCode);
            });
        };

        // The dialog is shown before either branch, because every handler above closes it with
        // Hide.
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            // The early return stops a second operation from being queued on top of the retried
            // one.
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpRoomSearchOperation>(this, this);
            opration.Setup(roomCode);
            wwwManager.SetAndStartOperation(opration, this);
        }
    }

    /// <summary>
    /// Called once per finished operation of the batch queued by RequestMpRoomIn. It dispatches on
    /// the exact runtime type, so a subclass of one of these operations would match no branch. The
    /// room-in step rearms whenSuccess for the next operation or reports a mismatch. The status
    /// step applies the status and rearms again. The room-status step enters the room and finally
    /// closes the dialog into whenSuccess_.
    /// </summary>
    public void MpRoomInComplete(
        WWWOperation op,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        Action<WWWMpRoomInResponseModel> whenConditionMismatch
    )
    {
        if (op.GetType() == typeof(WWWMpRoomInOperation))
        {
            var roomInOpe = op as WWWMpRoomInOperation;
            if (roomInOpe != null)
            {
                // Room buffers are cleared, the joined state is recorded and the event id is saved
                // before the response is checked, so these side effects also happen when the
                // result is a condition mismatch.
                MpManager.Instance.ClearRoomBuffers();

                OnRoomJoined();

                SaveManager.Instance.SaveMyJoinedEventId(MpManager.Instance.event_id);

                var res = roomInOpe.GetVals<WWWMpRoomInResponseModel>();
                // On success, whenSuccess is pointed back at this method so the following status
                // operation of the batch also lands here. On mismatch, the response goes to
                // whenConditionMismatch and whenSuccess_ is never called.
                if (res.IsSuccess)
                {
                    whenSuccess = (ope) => {
                        MpRoomInComplete(
                            ope, 
                            whenSuccess_,
                            whenFailed_,
                            whenConditionMismatch);
                    };

                    failedCallBack = (errCode) =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            ActionUtility.SafeInvoke(whenFailed_, errCode);
                        });
                    };
                }
                else
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        ActionUtility.SafeInvoke(whenConditionMismatch, res);
                    });
                }
            }
            else
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenFailed_, WWW_ERROR_CODE.MpRoomNotFound);
                });
            }
        }
        else if (op.GetType() == typeof(WWWMpStatusOperation))
        {
            // Null is passed as the kick action, so no kick handler is supplied from the join
            // flow.
            MpStatOkAction(op.GetVals<MpStatusModel>(), null);
            whenSuccess = (ope) =>
            {
                MpRoomInComplete(
                    ope,
                    whenSuccess_,
                    whenFailed_,
                    whenConditionMismatch);
            };

            failedCallBack = (err) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenFailed_, err);
                });
            };
        }
        else if (op.GetType() == typeof(WWWMpRoomStatusOperation))
        {
            // Last step of the batch: applies the room status, starts the new map, enters the room
            // under MpManager's enteredRoomCodeForInRoomAndSearch, then passes whenSuccess_
            // straight to Hide as its completion action.
            MpRoomStatOkAction(op, null);

            OnNewMapStarted();

            MpManager.Instance.EnterRoom(MpManager.Instance.enteredRoomCodeForInRoomAndSearch);

            DialogManager.Instance.Hide(whenSuccess_);
        }
    }

    /// <summary>
    /// Joins a room by code. Unlike the single-operation requests, it queues three operations and
    /// starts them together. Every completion routes through MpRoomInComplete, and a failure at any
    /// stage hides the dialog and calls whenFailed_.
    /// </summary>
    public void RequestMpRoomIn(
        string roomCode,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        Action<WWWMpRoomInResponseModel> whenConditionMismatch,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) => {
            MpRoomInComplete(
                op, 
                whenSuccess_,
                whenFailed_,
                whenConditionMismatch);
        };

        failedCallBack = (errCode) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpRoomInOperation>(this, this);
            opration.Setup(roomCode);

            // The room-in, status and room-status operations run in order in one batch, and
            // MpRoomInComplete is called once per finished operation, telling them apart by type.
            wwwManager.SetOperation(opration);
            {
                var opration2 = WWWManager.GetOperation<WWWMpStatusOperation>(this, this);
                wwwManager.SetOperation(opration2);

                var opration3 = WWWManager.GetOperation<WWWMpRoomStatusOperation>(this, this);
                wwwManager.SetOperation(opration3);

                wwwManager.StartOperations(this);
            }
        }
    }

    /// <summary>
    /// Leaves the current room. On success, MpManager leaves the room inside whenSuccess, before
    /// the dialog is closed and whenSuccess_ runs.
    /// </summary>
    public void RequestMpRoomOut(
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) =>
        {
            MpManager.Instance.LeaveRoom();
            successCallback = () =>
            {
                DialogManager.Instance.Hide(whenSuccess_);
            };
        };

        failedCallBack = (errorCode) =>
        {
            // Errors that need a return to title or coop top, and MpRoomNotFound, still make
            // MpManager leave the room locally. The flag passed is true only for
            // MpMatchingStatusIsKicked. Any other error keeps the local room.
            if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
            {
                MpManager.Instance.LeaveRoom(errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
            }

            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errorCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpRoomOutOperation>(this, this);
            if (!wwwManager.SetAndStartOperation(opration, this))
            {
            }
        }
    }

    /// <summary>
    /// Reconnects through MpConnectManager. Completion and cancel both close the dialog into the
    /// caller's action. A failure that needs a return to title or coop top closes into onCanceled.
    /// Any other code shows a retry dialog whose retry button calls this method again with the same
    /// two actions.
    /// </summary>
    public void RequestMpUpdate(Action onCompleted, Action onCanceled)
    {
        Action<WWWOperation> WHEN_COMPLETED =
            (op) => DialogManager.Instance.Hide(onCompleted);
        Action<WWW_ERROR_CODE> WHEN_FAILED =
            (errorCode) => DialogManager.Instance.Hide(() =>
            {
                if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
                {
                    DialogManager.Instance.Hide(onCanceled);
                }
                else
                {
                    DialogManager.Instance.ShowRetryDialog(
                        StringUtility.ERROR_COMMUNICATION_TITLE,
                        StringUtility.COMMUNICATION_RETRY,
                        errorCode,
                        () => { RequestMpUpdate(onCompleted, onCanceled); },
                        onCanceled);
                }
            });

        MpConnectManager.Instance.DoConnect(
            WHEN_COMPLETED,
            WHEN_FAILED,
            () => DialogManager.Instance.Hide(onCanceled),
            null);

        // The loading dialog is opened only after DoConnect has been started, and only when the
        // play status is not Default.
        if (MpManager.Instance.mp_status.status != MpPlayStat.Default)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        }
    }

    /// <summary>
    /// Toggles whether others may join. The local DenyJoining flag is set to the inverse of
    /// joinAllow only once the server reports success; for example, joinAllow false sets
    /// DenyJoining true.
    /// </summary>
    public void RequestMpChangeStatus(
        bool joinAllow,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) =>
        {
            MpManager.Instance.roomStat.room.DenyJoining = !joinAllow;
            successCallback = () =>
            {
                DialogManager.Instance.Hide(whenSuccess_);
            };
        };

        failedCallBack = (errorCode) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errorCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpRoomStatusChangeOperation>(this, this);
            opration.Setup(joinAllow);

            if (!wwwManager.SetAndStartOperation(opration, this))
            {
            }
        }
    }

    /// <summary>
    /// Kicks a member. On success the member is removed from roomStat.members and from UsersList.
    /// The same local cleanup runs when the error is MpRoomMemberNotFound, while any other failure
    /// leaves both lists untouched.
    /// </summary>
    public void RequestMpKickMember(
        int kickUserId,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) =>
        {
            var memberList = new List<MpRoomStatusMemberInfo>();

            // Builds a new array instead of removing in place. With member uids [1,2,3] and
            // kickUserId 2 the result is [1,3]. Every entry with that uid is dropped, not only the
            // first.
            for (var i = 0; i < MpManager.Instance.roomStat.members.Length; ++i)
            {
                var member = MpManager.Instance.roomStat.members[i];
                if (member.uid != kickUserId)
                {
                    memberList.Add(member);
                }
            }
            MpManager.Instance.roomStat.members = memberList.ToArray();

            // UsersList is searched separately, and the break stops after the first matching user
            // is deleted.
            for (int i = 0; i < MpManager.Instance.UsersList.Count; ++i)
            {
                var member = MpManager.Instance.UsersList[i];
                if (member.uid == kickUserId)
                {
                    MpManager.Instance.DeleteMpUser(member);
                    break;
                }
            }

            successCallback = () =>
            {
                DialogManager.Instance.Hide(whenSuccess_);
            };

            // Installed only after success, so a failure reported later skips the member cleanup
            // of the outer failure handler and only hides the dialog.
            failedCallBack = (errorCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenFailed_, errorCode);
                });
            };
        };

        failedCallBack = (errorCode) =>
        {
            // Pending operations are cancelled first, whatever the error code.
            WWWManager.Instance.CancelOperations();

            if (errorCode == WWW_ERROR_CODE.MpRoomMemberNotFound)
            {
                var memberList = new List<MpRoomStatusMemberInfo>();

                for (var i = 0; i < MpManager.Instance.roomStat.members.Length; ++i)
                {
                    MpRoomStatusMemberInfo member = MpManager.Instance.roomStat.members[i];
                    if (member.uid != kickUserId)
                    {
                        memberList.Add(member);
                    }
                }
                MpManager.Instance.roomStat.members = memberList.ToArray();

                for (int i = 0; i < MpManager.Instance.UsersList.Count; ++i)
                {
                    var member = MpManager.Instance.UsersList[i];
                    if (member.uid == kickUserId)
                    {
                        MpManager.Instance.DeleteMpUser(member);
                        break;
                    }
                }
            }

            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errorCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpRoomKickMemberOperation>(this, this);
            opration.Setup(kickUserId);

            if (!wwwManager.SetAndStartOperation(opration, this))
            {
            }
        }
    }

    #endregion

    #region Matching Map

    /// <summary>
    /// Opens a treasure at mapPathId. The operation is configured with Build rather than Setup.
    /// Success changes no local state here and only closes the dialog into whenSuccess_.
    /// </summary>
    public void RequestMpTresureOpen(
        int mapPathId,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) =>
        {
            successCallback = () =>
            {
                DialogManager.Instance.Hide(whenSuccess_);
            };
        };

        failedCallBack = (errorCode) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(whenFailed_, errorCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpTreasureOpenOperation>(this, this);
            opration.Build(mapPathId);

            if (!wwwManager.SetAndStartOperation(opration, this))
            {
            }
        }
    }

    /// <summary>
    /// Selects a yell. When yellId already equals selectedYellId, whenSuccess_ is called at once,
    /// with no request and no dialog.
    /// </summary>
    public void RequestMpSetYell(
        int yellId,
        Action whenSuccess_,
        Action<WWW_ERROR_CODE> whenFailed_,
        bool retry
    )
    {
        if (MpManager.Instance.selectedYellId == yellId)
        {
            ActionUtility.SafeInvoke(whenSuccess_);
            return;
        }

        var wwwManager = WWWManager.Instance;

        whenSuccess = (op) =>
        {
            // selectedYellId is updated only after the server accepts the change, so a failed
            // request keeps the previous selection.
            MpManager.Instance.selectedYellId = yellId;

            successCallback = () =>
            {
                DialogManager.Instance.Hide(whenSuccess_);
            };
        };

        // failedCallBack is replaced only when a handler is given. With whenFailed_ null, the
        // field keeps whatever an earlier request installed.
        if (whenFailed_ != null)
        {
            failedCallBack = (errorCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(whenFailed_, errorCode);
                });
            };
        }

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpSetYellOperation>(this, this);
            opration.Setup(yellId);

            if (!wwwManager.SetAndStartOperation(opration, this))
            {
            }
        }
    }

    #endregion

    #region Matching Asset Bundle

    /// <summary>
    /// Delivers the map sprite collections for eventId. A cached texture is returned synchronously,
    /// with no dialog, and onCompleted is called directly instead of through SafeInvoke. A retry
    /// always skips the cache and goes to WWWManager.Retry.
    /// </summary>
    public void RequestDownloadMapTexture(
        int eventId,
        Action<tk2dSpriteCollectionData[]> onCompleted,
        Action<WWW_ERROR_CODE> onFailed,
        bool retry
    )
    {
        if (!retry &&
            MpFactory.Instance.CachedMapTexture(eventId))
        {
            var tex = MpFactory.Instance.GetMapTextureObject(eventId);
            onCompleted(tex);
            return;
        }

        failedCallBack = (errorCode) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                ActionUtility.SafeInvoke(onFailed, errorCode);
            });
        };

        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        if (retry)
        {
            WWWManager.Instance.Retry(this);
            return;
        }
        else
        {
            // The download is registered through MpFactory with this object as delegate, and
            // StartOperations then runs it. When it finishes, the texture is read back from
            // MpFactory by eventId and delivered after the dialog hides.
            MpFactory.Instance.AssetBundleMapTextureDownload(eventId, this, (id, type) => {
                var tex = MpFactory.Instance.GetMapTextureObject(eventId);
                DialogManager.Instance.Hide(() =>
                {
                    ActionUtility.SafeInvoke(onCompleted, tex);
                });
            });

            WWWManager.Instance.StartOperations(this);
        } 
    }

    #endregion

    /// <summary>
    /// Shows how long the room still cannot be left: elapsed = Now − CreatedAt, remaining =
    /// RoomUnleavableTime − elapsed. If the unleavable time were 3h and the room was created 1h20m
    /// ago, the body would show 1 hour 40 minutes. Only the Hours and Minutes components are used,
    /// so days and seconds are dropped. Without room status the body shows zero.
    /// </summary>
    public void ShowRoomLeaveNotAllowTimeErrorDialog()
    {
        string bodyText = null;
        if (MpUtility.RoomStatusExists())
        {
            var startTimeSpan = WWWManager.Instance.Now.Subtract(MpManager.Instance.roomStat.room.CreatedAt);
            var restTimeSpan = Defs.Coop.RoomUnleavableTime.Subtract(startTimeSpan);
            var hour = restTimeSpan.Hours;
            var minute = restTimeSpan.Minutes;
            bodyText = string.Format(
                StringUtility.Dialogs.CoopErrorDialog.BodyRoomLeaveNotAllowTime,
                MenuUtility.GetHourMinuteString(hour, minute));
        }
        else
        {
            bodyText = string.Format(
                StringUtility.Dialogs.CoopErrorDialog.BodyRoomLeaveNotAllowTime,
                MenuUtility.GetHourMinuteString(0, 0));
        }

        DialogManager.Instance.ShowDialog(
            StringUtility.Dialogs.CoopErrorDialog.TitleRoomLeaveNotAllowTime,
            bodyText,
            StringUtility.OK, null, true);
    }

    /// <summary>
    /// EveryTime resets per-session coop fields, reinstalls the MpManager callbacks and clears the
    /// room-status cache. FirstTime only loads persisted values. AfterTitle also marks MP as
    /// uninitialized and clears the jump state before loading the same values.
    /// </summary>
    private void OnCoopInitialize(InitializeType type)
    {
        switch (type)
        {
            case InitializeType.EveryTime:
                mapEnterSemaphore = 0;
                isCoopMenu = false;
                ResetMpCallbacks();
                ClearMpCaches();
                break;
            case InitializeType.FirstTime:
                LoadLastRewardCp();
                LoadMatchingEntered();
                LoadLastEventId();
                break;
            case InitializeType.AfterTitle:
                isMpInitialized = false;
                ClearJumpState();
                LoadLastRewardCp();
                LoadMatchingEntered();
                LoadLastEventId();
                break;
        }
    }

    /// <summary>
    /// Points each MpManager callback at this object's handlers. Calling it again overwrites them,
    /// so handlers never pile up.
    /// </summary>
    private void ResetMpCallbacks()
    {
        MpManager.Instance.Callback.UpdateMap = OnUpdateMap;
        MpManager.Instance.Callback.OnSuccess = OnUpdateMember;
        MpManager.Instance.Callback.OnGetMemberDetailSuccess = OnGetMemberDetails;
        MpManager.Instance.Callback.OnKicked = OnKicked;
        MpManager.Instance.Callback.OnNeedBackToTitle = OnNeedReturnToTitle;
        MpManager.Instance.Callback.OnNeedBackToCoopTop = OnNeedLeaveFromRoom;
    }

    /// <summary>
    /// Restores the player's message slots. Saved settings are used when LoadUserMsgs returns them.
    /// Otherwise the messages from the server status are copied into slots by index and then saved,
    /// so the next start reads the saved copy. Map points and stamps are loaded afterwards on both
    /// paths.
    /// </summary>
    private void OnMpInitialize()
    {
        isMpInitialized = true;
        var savedMsgs = LoadUserMsgs();
        if (savedMsgs == null)
        {
            var msgs = MpManager.Instance.mp_status.messages;
            if (!UnityUtility.IsNullOrEmpty(msgs))
            {
                for (int i = 0; i < msgs.Length; ++i)
                {
                    var srcMsg = msgs[i];   // MpStatusRestoreMessages
                    MpManager.Instance.Me.SetMsg(
                        i,
                        srcMsg.message_id,
                        srcMsg.map_path_id,
                        GameUtility.ParseDate(srcMsg.sent_at));
                }

                SaveUserMsgs();
            }
            else
            {
            }
        }
        else
        {
            // AllowOnceConnect runs only on the saved-settings path, not when messages come from
            // the server status.
            AllowOnceConnect();
            for (int i = 0; i < savedMsgs.Length; ++i)
            {
                var limitMsg = savedMsgs[i];    // MpMsgSettings
                MpManager.Instance.Me.SetMsg(
                    i,
                    limitMsg.m_id,
                    limitMsg.m_map_pos,
                    limitMsg.m_lasttime);
            }
        }

        LoadCoopMap();
        LoadLastStamps();
    }

    private void SaveLastRewardCp()
    {
        SaveManager.Instance.SaveLastRewardCp(lastRewardCp);
    }

    private void LoadLastRewardCp()
    {
        lastRewardCp = SaveManager.Instance.LoadLastRewardCp();
    }

    private void SaveMatchingEntered()
    {
        SaveManager.Instance.SaveMatchingEntered(matchingEntered);
    }

    private void LoadMatchingEntered()
    {
        // When no value has been saved yet, both matchingPreparing and matchingEntered are set
        // true. Otherwise only matchingEntered is loaded, and matchingPreparing keeps its current
        // value.
        if (!SaveManager.Instance.IsMatchingEnteredExists())
        {
            matchingPreparing = true; // 最初の一回はMatchingに入る必要がある．
            matchingEntered = true;
        }
        else
        {
            matchingEntered = SaveManager.Instance.LoadMatchingEntered();
        }
    }

    private void LoadLastEventId()
    {
        lastEventId = SaveManager.Instance.LoadLastCoopEvent();
    }

    private void SaveUserMsgs()
    {
        SaveManager.Instance.SaveUserMsgs(MpManager.Instance.Me.GetMsgs());
    }

    private MpMsgSettings[] LoadUserMsgs()
    {
        var msgs = SaveManager.Instance.LoadUserMsgs();
        // A null array, or one whose length differs from NumMax, counts as no saved messages. For
        // example, a saved array of 3 would be discarded if NumMax were 4.
        if (msgs == null || msgs.Length != Defs.Coop.Message.NumMax)
        {
            return null;
        }
        return msgs;
    }

    /// <summary>
    /// Rebuilds both lookups from the saved list. In mapPoints, keyed by map_path_id, a later
    /// duplicate id overwrites an earlier one. sortedMapPoints holds every saved entry, duplicates
    /// included, ordered by coopRtMapPointSorter. All three collections share the same instances.
    /// </summary>
    private void LoadCoopMap()
    {
        savedMapPoints = SaveManager.Instance.LoadCoopMap();
        mapPoints = new Dictionary<int, MpRtMapPointModel>();
        sortedMapPoints = new List<MpRtMapPointModel>(savedMapPoints.Count);
        for (int i = 0; i < savedMapPoints.Count; i++)
        {
            var inst = savedMapPoints[i];
            mapPoints[inst.map_path_id] = inst;
            sortedMapPoints.Add(inst);
        }
        sortedMapPoints.Sort(SortUtility.coopRtMapPointSorter);
    }

    /// <summary>
    /// Deletes the saves and empties the in-memory collections but keeps the collection objects.
    /// Each one is null-checked because this can run before LoadCoopMap has created them.
    /// </summary>
    private void ClearCoopMap()
    {
        ClearJumpState();
        SaveManager.Instance.DeleteCoopMapSaves();
        if (savedMapPoints != null) savedMapPoints.Clear();
        if (mapPoints != null) mapPoints.Clear();
        if (sortedMapPoints != null) sortedMapPoints.Clear();
        if (lastStamps != null) lastStamps.Clear();
        if (showingStamps != null) showingStamps.Clear();
    }

    private void ClearMpCaches()
    {
        cacheRequestMpRoomStatus.Clear();
    }

    private CoopNewViewController CreateCoopNewView()
    {
        var gb = MenuFactory.Instance.CreateCoopNewView();
        var ctrl = gb.GetComponent<CoopNewViewController>();
        gb.SetActive(false);   // 一度無効にしてから初期化処理をさせる
        return ctrl;
    }

    private CoopLobbyViewController CreateCoopLobbyView()
    {
        var gb = MenuFactory.Instance.CreateCoopLobbyView();
        var ctrl = gb.GetComponent<CoopLobbyViewController>();
        gb.SetActive(false);   // 一度無効にしてから初期化処理をさせる
        return ctrl;
    }

    private CoopMapViewController CreateCoopMapView()
    {
        // Any previous field map is destroyed and the reference cleared before a new map view is
        // created, so at most one field map is referenced.
        if (fieldMap != null) Destroy(fieldMap.gameObject);
        fieldMap = null;
        var gb = MenuFactory.Instance.CreateCoopMapView();
        var ctrl = gb.GetComponent<CoopMapViewController>();
        gb.SetActive(false);   // 一度無効にしてから初期化処理をさせる
        return ctrl;
    }

    /// <summary>
    /// Merges a server batch into local map state. Incoming points are sorted first and processed
    /// in sorter order. Known ids are merged into the existing instance, and unknown ids are added
    /// to both collections. Every point, changed or not, has its open state re-evaluated and is
    /// pushed to the field map when one exists. The map is saved once at the end if anything
    /// changed, and sortedMapPoints is re-sorted only when a point was added.
    /// </summary>
    private void OnUpdateMap(MpRtMapPointModel[] newMapPoints)
    {
        bool needSave = false;
        bool needSort = false;

        var sortedPoints = new List<MpRtMapPointModel>(newMapPoints);
        sortedPoints.Sort(SortUtility.coopRtMapPointSorter);

        for (int i = 0; i < sortedPoints.Count; i++)
        {
            var newPoint = sortedPoints[i];
            MpRtMapPointModel instance = null;
            bool updated = false;
            if (mapPoints.TryGetValue(newPoint.map_path_id, out instance))
            {
                // The result of Merge decides whether this point is saved. An unchanged point is
                // still re-evaluated below.
                updated = instance.Merge(newPoint);
            }
            else
            {
                updated = true;
                needSort = true;
                instance = newPoint;
                mapPoints.Add(instance.map_path_id, instance);
                sortedMapPoints.Add(instance);

                // A newly seen point picks up the TreasureOpened flag if MpUtility already records
                // its treasure as opened.
                if (MpUtility.IsTreasureOpened(instance.map_path_id))
                {
                    instance.SetStatusFlag(Defs.Coop.PointStatusFlag.TreasureOpened);
                }
            }

            if (updated)
            {
                // Each changed point is saved on its own with false, and SaveCoopMap then runs
                // once after the loop, so a batch with several changed points still triggers a
                // single full save.
                SaveCoopMapPoint(instance, false);
                needSave = true;
            }

            UpdateMapPoint(instance);

            if (fieldMap != null)
            {
                fieldMap.OnUpdateMapPoint(instance);
            }
        }

        if (needSave)
        {
            Instance.SaveCoopMap();
        }

        if (needSort)
        {
            sortedMapPoints.Sort(SortUtility.coopRtMapPointSorter);
        }
    }

    /// <summary>
    /// Stores the member list and queues stamps for display. Another player's valid stamp goes into
    /// showingStamps unless lastStamps already holds one with the same time; a stamp whose time
    /// equals the last seen one is skipped. The local player is always skipped. A null list is
    /// still stored, but the method returns before OnMemberUpdate fires.
    /// </summary>
    private void OnUpdateMember(List<MpRtMemberModel> member)
    {
        latestMembers = member;
        if (latestMembers == null) return;
        int myUid = WWWManager.Instance.Uid;
        for (int i = 0; i < latestMembers.Count; i++)
        {
            var user = latestMembers[i];
            if (user.uid == myUid) continue;
            var latestStamp = user.stamp;
            if (!latestStamp.IsValid) continue;
            MpUserStampModel lastStamp = null;
            if (lastStamps.TryGetValue(user.uid, out lastStamp)
                && latestStamp.time == lastStamp.time) { continue; }
            showingStamps[user.uid] = latestStamp;
        }

        if (OnMemberUpdate != null)
        {
            OnMemberUpdate(latestMembers);
        }
    }

    /// <summary>
    /// Same as OnUpdateMember without stamp handling: it stores the list and notifies listeners
    /// when it is not null.
    /// </summary>
    private void OnGetMemberDetails(List<MpRtMemberModel> member)
    {
        latestMembers = member;
        if (latestMembers == null) return;

        if (OnMemberUpdate != null)
        {
            OnMemberUpdate(latestMembers);
        }
    }

    /// <summary>
    /// Derives open and clear requests for one point from the map node tree. Empty and Boss nodes
    /// with at least one success request a dungeon clear. A root node (negative m_parent) is
    /// flagged Opened directly. Otherwise a point not yet opened requests opening according to its
    /// parent's type and state.
    /// </summary>
    private void UpdateMapPoint(MpRtMapPointModel mapPoint)
    {
        var node = MpManager.Instance.GetNodeByMapPathId(mapPoint.map_path_id);
        switch (node.m_info.m_eType)
        {
            case FmNodeInfo.eNodeType.Empty:
            case FmNodeInfo.eNodeType.Boss:
                if (0 < mapPoint.succeeded)
                {
                    mapPoint.RequestDungeonClear();
                }
                break;
        }

        // A parent with no runtime point leaves this point unchanged.
        if (0 <= node.m_parent)
        {
            var parentNode = node.m_core.GetNode(node.m_parent);
            var parentMapPathObj = MpManager.Instance.GetMapPathId(parentNode.m_index);
            var parent = Instance.GetRtMapPoint(parentMapPathObj);
            if (parent != null && parentNode != null)
            {
                if (!mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.Opened))
                {   // ウォープ設定
                    // A warp-origin portal needs its parent to be passable as judged by
                    // IsNodeThroughable. Under an Empty or Boss parent, the parent must have
                    // succeeded. Under a Key parent, it must be unlocked and opened or opening.
                    // Under a Portal parent, it must be opened or opening.
                    if (node.m_info.m_eType == FmNodeInfo.eNodeType.Portal
                        && MpUtility.IsWarpOrigin(node))
                    {
                        if (IsNodeThroughable(parentNode, parent))
                        {
                            mapPoint.RequestOpen();
                        }
                    }
                    // 移動条件設定
                    else if (parentNode.m_info.m_eType == FmNodeInfo.eNodeType.Empty
                        || parentNode.m_info.m_eType == FmNodeInfo.eNodeType.Boss)
                    {
                        if (0 < parent.succeeded)
                        {
                            mapPoint.RequestOpen();
                        }
                    }
                    else if (parentNode.m_info.m_eType == FmNodeInfo.eNodeType.Key)
                    {
                        if (parent.Unlocked && parent.IsOpenedOrOpening)
                        {
                            mapPoint.RequestOpen();
                        }
                    }
                    else if (parentNode.m_info.m_eType == FmNodeInfo.eNodeType.Portal
                        && parent.IsOpenedOrOpening)
                    {
                        mapPoint.RequestOpen();
                    }
                }
            }
        }
        else
        {
            mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.Opened);
        }
    }

    /// <summary>
    /// A point can be passed only if it is opened or opening and the condition for its type holds.
    /// Empty and Boss need a nonzero succeeded count, TreasureBox needs the TreasureOpened flag,
    /// Key needs Unlocked, and Portal needs nothing more. Any other type falls through to true.
    /// </summary>
    private bool IsNodeThroughable(FmNode node, MpRtMapPointModel rtMapPoint)
    {
        if (!rtMapPoint.IsOpenedOrOpening)
        {
            return false;
        }

        switch (node.m_info.m_eType)
        {
            case FmNodeInfo.eNodeType.Empty:
            case FmNodeInfo.eNodeType.Boss:
                if (rtMapPoint.succeeded == 0)
                {
                    return false;
                }
                break;
            case FmNodeInfo.eNodeType.TreasureBox:
                if (!rtMapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.TreasureOpened))
                {
                    return false;
                }
                break;
            case FmNodeInfo.eNodeType.Key:
                if (!rtMapPoint.Unlocked)
                {
                    return false;
                }
                break;
            case FmNodeInfo.eNodeType.Portal:
                break;
        }

        return true;
    }

    /// <summary>
    /// A null op is reported with MpRoomNotFound as its error.
    /// </summary>
    private void OnKicked(WWWOperation op)
    {
        UpdateJumpState(JumpState.Kicked,
            op == null ? WWW_ERROR_CODE.MpRoomNotFound : op.ErrorCode);
    }

    private void OnNeedReturnToTitle(WWWOperation op)
    {
        UpdateJumpState(JumpState.BackToTitle, op.ErrorCode);
    }

    private void OnNeedLeaveFromRoom(WWWOperation op)
    {
        UpdateJumpState(JumpState.BackToCoopRootOrTitle, op.ErrorCode);
    }

    private void OnRoomCreated()
    {
        MatchingEntered = true;
        OnNewMapConfirmed();
    }

    private void OnRoomJoined()
    {
        MatchingEntered = true;
        OnNewMapConfirmed();
    }

    /// <summary>
    /// Lobby entry starts a new map before clearing MatchingEntered, whereas room creation and
    /// joining only set it to true. All three then call OnNewMapConfirmed.
    /// </summary>
    private void OnLobbyIn()
    {
        OnNewMapStarted();

        MatchingEntered = false;
        OnNewMapConfirmed();
    }

    private void ClearJumpState()
    {
        jumpState = JumpState.None;
        jumpStateError = WWW_ERROR_CODE.Normal;
    }

    /// <summary>
    /// Only escalates. The state changes when the new value is greater than the current one in enum
    /// order, and its error code is stored with it. Equal or lower states are ignored, so the first
    /// error recorded at the highest state is kept until ClearJumpState resets to None.
    /// </summary>
    private void UpdateJumpState(JumpState newState, WWW_ERROR_CODE errorCode)
    {
        if (jumpState < newState)
        {
            jumpState = newState;
            jumpStateError = errorCode;
        }
    }

    /// <summary>
    /// Polls MP status without a loading dialog, and whenStart_ runs before the request is sent.
    /// Success applies the status with whenKick_ and sets successCallback only when whenSuccess_ is
    /// given. failedCallBack is replaced only when whenFailed_ is given, and it calls that handler
    /// without hiding any dialog.
    /// </summary>
    private void RequestMpStat(Action whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, Action whenStart_, Action whenKick_, float timeout, bool retry)
    {
        var wwwManager = WWWManager.Instance;
        whenSuccess = (op) =>
        {
            MpStatOkAction(op.GetVals<MpStatusModel>(), whenKick_);

            if (whenSuccess_ != null)
            {
                successCallback = () =>
                {
                    whenSuccess_();
                };
            }
        };

        if (whenFailed_ != null)
        {
            failedCallBack = (errCode) =>
            {
                whenFailed_(errCode);
            };
        }

        ActionUtility.SafeInvoke(whenStart_);
        if (retry)
        {
            wwwManager.Retry(this);
            return;
        }
        else
        {
            var opration = WWWManager.GetOperation<WWWMpStatusOperation>(this, this);
            // A positive timeout overrides the operation's timeout. Zero or a negative value keeps
            // the operation's own timeout.
            if (0 < timeout)
            {
                opration.Timeout = timeout;
            }
            wwwManager.SetAndStartOperation(opration, this);
        }
    }
}

/*
 * Runs the multiplayer polling requests through WWWManager and applies their responses to
 * MpManager. A DoConnect* or DoGet* call picks one request from the current MpManager play status
 * and scene: lobby status, room menu, game, member details or fortress HP. It stores the caller's
 * callbacks in three shared fields and starts the operation with this object as both delegates.
 * WWWSuccess and WWWFailed handle each operation by its exact type, update MpManager state and
 * raise events on MpManager.Instance.Callback. Complete then clears the shared fields and runs the
 * finalize callback. Starting a new request overwrites whatever callbacks an earlier request
 * stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext;

/// <summary>
/// MpManager用の通信用クラス
/// </summary>
public class MpConnectManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// Cached instance, looked up on first access to Instance and reset to null in OnDestroy so the
	/// next access looks it up again.
	/// </summary>
	private static MpConnectManager m_instance = null;

	public static MpConnectManager Instance
	{
		get {
			if(m_instance == null) {
				m_instance = MpConnectManager.GetManager<MpConnectManager>();
			}
			return m_instance;
		}
	}

	// Singletonじゃないと動的に削除されるかもしれないのでそのとき用の処理
	protected override void OnDestroy()
	{
		// Pending operations are canceled while WWWManager still exists, and the stored callbacks
		// are dropped, so none of them fire for a destroyed manager.
		if( !WWWManager.IsNull() ) {
			WWWManager.Instance.CancelOperations(true);
		}
		this.ClearCallback();
		m_instance = null;
	}

	private const string TAG = "MpManager";

	/// <summary>
	/// These three fields are the only place callbacks are kept. Each DoConnect* or DoGet*Exec call
	/// overwrites all of them, so the set that runs belongs to the most recently started request.
	/// </summary>
	private System.Action<WWWOperation> whenSuccess;
	private System.Action<WWW_ERROR_CODE> whenFailed;
	private System.Action whenFinalize;

	//=========================================================================
	// stubとの通信
	//=========================================================================
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// On OK, only whenFinalize runs here, because WWWSuccess has already consumed whenSuccess.
		// The fields are cleared before the call so that a finalize callback that starts a new
		// request keeps the callbacks it stores.
		if(rCode == WWW_RESULT.OK) {
			if(whenFinalize != null) {
				var tmp = whenFinalize;
				this.ClearCallback();
				tmp();
			} else {
				this.ClearCallback();
			}
		} else {
			// Both callbacks are copied before clearing, for the same reason. whenFailed receives
			// the error code, and finalize runs unless the result is Cancel, so a canceled request
			// only gets whenFailed.
			System.Action<WWW_ERROR_CODE> tmpFailed = whenFailed;
			System.Action tmpFinalize = whenFinalize;
			this.ClearCallback();
			if( tmpFailed != null ) {
				tmpFailed(errorCode);
			}

			if(rCode != WWW_RESULT.Cancel) {
				if(tmpFinalize != null) {
					tmpFinalize();
				}
			}
		}
	}
	//=========================================================================
	// WWWOperationDelegateの実装
	//=========================================================================
	public void WWWSuccess(WWWOperation op, System.Action whenEnd)
	{
		// Dispatch compares the exact runtime type. A type that matches no branch skips parsing
		// but still runs whenSuccess and whenEnd.
		Type type = op.GetType();

		// Set only by the menu and game parsers when UpdateUsers reports a change. It triggers a
		// follow-up member-detail request at the end of this method.
		bool isNeedGetMemberDetail = false;

		// メンバー詳細取得の通信だった場合
		if( type == typeof(WWWMpRoomMemberGetOperation) ) {
			// Member details are applied only in Menu or Game; in any other scene the response is
			// dropped, but whenSuccess and whenEnd below still run.
			if( SceneManager.Instance.Scene == SceneName.Menu ||
				SceneManager.Instance.Scene == SceneName.Game) {
				this.ParseMemberDetails(op.GetVals<MpRoomMemberGetModel>());
				MpManager.Instance.Callback.OnGetMemberDetailSuccess.SafeInvoke(MpManager.Instance.UsersList);
			}
		}
		// メニュー用の通信だった場合
		else if( type == typeof(WWWMpRTMenuOperation) ) {
			if( SceneManager.Instance.Scene == SceneName.Menu) {
				// ParseMenu returns the result of UpdateUsers, or false when the response has no
				// members.
				isNeedGetMemberDetail = this.ParseMenu(op.GetVals<MpRTMenuModel>());

				MpManager.Instance.Callback.OnSuccess.SafeInvoke(MpManager.Instance.UsersList);
			} else {
				// A menu response outside the Menu scene throws before whenSuccess and whenEnd
				// run. The game and lobby branches below behave the same way.
				throw new Exception("Got MpRTMenuOperation in no menu.");
			}
		}
		// ゲーム用の通信だった場合
		else if( type == typeof(WWWMpRTGameOperation) ) {
			if( SceneManager.Instance.Scene == SceneName.Game) {
				isNeedGetMemberDetail = this.ParseGame(op.GetVals<MpRTGameModel>());

				MpManager.Instance.Callback.OnSuccess.SafeInvoke(MpManager.Instance.UsersList);
			} else {
				throw new Exception("Got MpRTGameOperation in no menu.");
			}
		}
		// マッチング中ステータスの通信だった場合
		else if( type == typeof(WWWMpLobbyStatusOperation) ) {
			if( SceneManager.Instance.Scene == SceneName.Menu ) {
				this.ParseLobbyStatus(op.GetVals<MpLobbyStatusModel>());
				MpManager.Instance.Callback.OnSuccess.SafeInvoke(null);
			} else {
				throw new Exception("Got MpLobbyStatusOperation in no menu.");
			}
		}


		// whenSuccess is cleared before it is invoked so it runs at most once. whenFinalize stays
		// set for Complete.
		if(whenSuccess != null) {
			var whenSuccess_ = whenSuccess;
			whenSuccess = null;
			whenSuccess_(op);
		}

		if(whenEnd != null) {
			whenEnd();
		}

		// The follow-up request runs last, after whenEnd, and is sent with isAddOp false. It only
		// goes out when MpManager is InRoom in Menu or Game. When it does, its wrapper callbacks
		// replace the stored callbacks, including the finalize callback that Complete would
		// otherwise have run for the current request.
		if(isNeedGetMemberDetail && !MpManager.Instance.AddedUidList.IsNullOrEmpty()) {
			this.DoGetMemberDetail(MpManager.Instance.AddedUidList, false);
		}
	}
	
	//=========================================================================
	public void WWWFailed(WWWOperation op)
	{
		Type type = op.GetType();

		// マッチング中ステータスの通信だった場合
		if( type == typeof(WWWMpLobbyStatusOperation) ) {
			// 致命的なエラーが起きたか？
			WWWManager.Instance.CancelOperations(false);
			// Every lobby-status failure first calls CancelOperations(false). Return-to-title
			// codes show the multiplayer error dialog. Other fatal codes hide the current dialog
			// and then show the fatal dialog. Both paths go to the title when the dialog closes.
			// Lobby failures never return early, so OnFailed below also runs for them.
			if( WWWManager.IsFatalError(op.ErrorCode) || WWWManager.isMpNeedReturnToTitle(op.ErrorCode) ) {
				if(WWWManager.isMpNeedReturnToTitle(op.ErrorCode)) {
					DialogManager.Instance.ShowMpErrorDialog(op.ErrorCode, delegate() {
						SceneManager.Instance.GoToTitle();
					}, false);
				} else {
					DialogManager.Instance.Hide( () => {
						DialogManager.Instance.ShowFatalErrorDialog(op.ErrorCode, delegate() {
							SceneManager.Instance.GoToTitle();
						});
					});
				}
			} else if( WWWManager.IsNeedBackToTitleOrCoopTop(op.ErrorCode) ) {
				// For codes that send the player back to the title or the coop top,
				// MpUtility.ErrorHandling decides where to go once the dialog closes.
				DialogManager.Instance.ShowMpErrorDialog(op.ErrorCode, delegate() {
					MpUtility.ErrorHandling(op.ErrorCode, null, false);
				}, false);
			}
		}
		// それ以外
		else if( type == typeof(WWWMpRTGameOperation) ||
						type == typeof(WWWMpRTMenuOperation) ||
						type == typeof(WWWMpRoomMemberGetOperation)) {
			// 致命的なエラーが起きたか？
			bool isNeedBack = false;
			// Maintenance also requests the battle-maintenance ticker. Like the reload and version
			// codes, it ends in OnNeedBackToTitle.
			if(op.ErrorCode == WWW_ERROR_CODE.Maintenance) {
				UITickerController.Request(UITickerController.eType.BTL_MAINTENANCE);
				isNeedBack = true;
			} else if(op.ErrorCode == WWW_ERROR_CODE.ReloadData ||
						op.ErrorCode == WWW_ERROR_CODE.ClientVersionFailed ||
						op.ErrorCode == WWW_ERROR_CODE.VersionUpdated ||
					   	WWWManager.isMpNeedReturnToTitle(op.ErrorCode)) {
				isNeedBack = true;
			}

			// For game polls, any error other than Normal or Timeout pauses the time counts and
			// sets ConnectStatus to 2. This happens before the branches below, which return early.
			if(type == typeof(WWWMpRTGameOperation) && op.ErrorCode != WWW_ERROR_CODE.Normal && op.ErrorCode != WWW_ERROR_CODE.Timeout) {
				MpManager.Instance.PauseTimeCounts(true, false);
				MpManager.Instance.ConnectStatus = 2;
			}

			// Each case below returns, so OnFailed is skipped for them. Only the kicked and
			// already-defeated cases pass the error to whenFailed directly.
			if(isNeedBack) {
				MpManager.Instance.Callback.OnNeedBackToTitle.SafeInvoke(op);
				return;
			} else if(op.ErrorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked) {
				MpManager.Instance.Callback.OnKicked.SafeInvoke(op);
				whenFailed.SafeInvoke(op.ErrorCode);
				return;
			} else if( WWWManager.IsMpAlreadyDefeated(op.ErrorCode) ) {
				// すでに退治している場合はエラーを返す
				whenFailed.SafeInvoke(op.ErrorCode);
				return;
			} else if( WWWManager.IsNeedBackToTitleOrCoopTop(op.ErrorCode) ) {
				MpManager.Instance.Callback.OnNeedBackToCoopTop.SafeInvoke(op);
				return;
			}
		}

		// Reached for every lobby-status failure, for operation types not listed above, and for
		// realtime errors that match none of the cases above.
		if( MpManager.Instance.Callback.OnFailed != null ) {
			MpManager.Instance.Callback.OnFailed(op);
		}
	}

	//=========================================================================
	public void WWWCancel(WWWOperation op)
	{
		// A cancel does nothing when MpManager has no instance or no Callback. The caller's stored
		// callbacks are not invoked here.
		if( !MpManager.IsNullInstance && MpManager.Instance.Callback != null ) {
			MpManager.Instance.Callback.OnCancel.SafeInvoke(op);
		}
	}
	
	private void ClearCallback()
	{
		this.whenSuccess = null;
		this.whenFailed = null;
		this.whenFinalize = null;
	}

	//-----------------------------------------------------------------------
	// メンバー詳細取得
	//-----------------------------------------------------------------------
	public void DoGetMemberDetail(List<int> uidList, bool isAddOp = false, System.Action<WWWOperation> callback_ok = null, System.Action<WWW_ERROR_CODE> callback_err = null, System.Action callback_cancel = null, System.Action callback_finalize = null)
	{
		// The wrappers make each caller callback null-tolerant. The finalize wrapper first
		// refreshes battler change time and names in the Game scene. Then, in any scene, it resets
		// the wait time, restarts the time counts and clears isAllowOnceConnect before calling the
		// caller's finalize.
		DoGetMemberDetailExec(uidList, isAddOp,
			(WWWOperation ope) => {
				callback_ok.SafeInvoke(ope);
			} , (WWW_ERROR_CODE err_code) => {
				callback_err.SafeInvoke(err_code);
			}, () => {
				callback_cancel.SafeInvoke();
			}, () => {
				if(SceneManager.Instance.Scene == SceneName.Game)
				{
					MpManager.Instance.UpdateBattlerChangeTime();
					if (MpManager.Instance.BattlerRoot != null)
						MpManager.Instance.BattlerRoot.UpdateBattlerName();
				}
				MpManager.Instance.ResetWaitTime(false);
				MpManager.Instance.RestartTimeCounts(false);
				MpManager.Instance.isAllowOnceConnect = false;
				callback_finalize.SafeInvoke();
			});
	}
	
	//-----------------------------------------------------------------------
	public void DoGetMemberDetailExec(List<int> uidList,
								bool isAddOp,
								System.Action<WWWOperation> callback_ok,
								System.Action<WWW_ERROR_CODE> callback_err,
								System.Action callback_cancel,
								System.Action callback_finalize)
	{
		// Nothing is sent and no callback fires unless the status is InRoom and the scene is Menu
		// or Game; callers then get no completion.
		if(MpManager.Instance.mp_status.status == MpPlayStat.InRoom) {
			// Only callback_ok, callback_err and callback_finalize are stored; the cancel callback
			// passed in is not kept.
			if(SceneManager.Instance.Scene == SceneName.Menu || SceneManager.Instance.Scene == SceneName.Game) {
				this.whenSuccess = callback_ok;
				this.whenFailed = callback_err;
				this.whenFinalize = callback_finalize;

				DoConnectForMenuWithGetMemberDetail(uidList, isAddOp);
			}
		}
	}
	//-----------------------------------------------------------------------
	// 要塞体力とダメージ値取得
	//-----------------------------------------------------------------------
	public void DoGetFortressHpDamage(System.Action<WWWOperation> callback_ok = null, System.Action<WWW_ERROR_CODE> callback_err = null, System.Action callback_cancel = null, System.Action callback_finalize = null)
	{
		DoGetFortressHpDamageExec(
			(WWWOperation ope) => {
				callback_ok.SafeInvoke(ope);
			} , (WWW_ERROR_CODE err_code) => {
				callback_err.SafeInvoke(err_code);
			}, () => {
				callback_cancel.SafeInvoke();
			}, () => {
				callback_finalize.SafeInvoke();
			});
	}

	//-----------------------------------------------------------------------
	public void DoGetFortressHpDamageExec(System.Action<WWWOperation> callback_ok,
										System.Action<WWW_ERROR_CODE> callback_err,
										System.Action callback_cancel,
										System.Action callback_finalize)
	{
		// The fortress request is sent only when InRoom in the Game scene. In any other case
		// nothing is sent and no callback fires.
		if(MpManager.Instance.mp_status.status == MpPlayStat.InRoom)
		{
			if(SceneManager.Instance.Scene == SceneName.Game)
			{
				this.whenSuccess = callback_ok;
				this.whenFailed = callback_err;
				this.whenFinalize = callback_finalize;

				DoConnectForGetFortressHpDamage();
			}
		}
	}
	//-----------------------------------------------------------------------
	// 通信タイミング毎に呼ばれる
	//-----------------------------------------------------------------------
	public void DoConnect( System.Action<WWWOperation> callback_ok,
						   System.Action<WWW_ERROR_CODE> callback_err,
						   System.Action callback_cancel,
						   System.Action callback_finalize,
							bool ignoreCheck = false) {
		// ignoreCheck bypasses isNotUpdatable. When the call is blocked, only callback_cancel
		// runs, and it runs immediately. Waiting in Menu sends the lobby poll. InRoom sends the
		// menu or game poll depending on the scene. Kicked in Menu sends the menu poll. Any other
		// combination sends nothing and calls nothing.
		if( !(MpManager.Instance.isNotUpdatable) || ignoreCheck ) {
			if(MpManager.Instance.mp_status.status == MpPlayStat.Waiting) {
				if(SceneManager.Instance.Scene == SceneName.Menu) {
					this.whenSuccess = callback_ok;
					this.whenFailed = callback_err;
					this.whenFinalize = callback_finalize;
					
					DoConnectForMatching();
				}
			} else if(MpManager.Instance.mp_status.status == MpPlayStat.InRoom) {
				if(SceneManager.Instance.Scene == SceneName.Menu) {
					this.whenSuccess = callback_ok;
					this.whenFailed = callback_err;
					this.whenFinalize = callback_finalize;
					
					DoConnectForMenu();
				} else if(SceneManager.Instance.Scene == SceneName.Game) {
					this.whenSuccess = callback_ok;
					this.whenFailed = callback_err;
					this.whenFinalize = callback_finalize;
					
					DoConnectForGame();
				}
			}
			//キックされていたら、処理を止める
			if(MpManager.Instance.mp_status.status == MpPlayStat.Kicked) {
				if(SceneManager.Instance.Scene == SceneName.Menu) {
					this.whenSuccess = callback_ok;
					this.whenFailed = callback_err;
					this.whenFinalize = callback_finalize;
					
					DoConnectForMenu();
				}
			}
		} else {
			callback_cancel.SafeInvoke();
		}
	}

	//=========================================================================
	// マッチングロビー用
	//=========================================================================
	private void DoConnectForMatching()
	{
		// This object is passed as both delegates, so the result of this operation comes back
		// through WWWSuccess, WWWFailed or WWWCancel.
		WWWMpLobbyStatusOperation op = WWWManager.GetOperation<WWWMpLobbyStatusOperation>(this, this);
		
		WWWManager.Instance.SetAndStartOperation(op, this);
	}

	//=========================================================================
	// メニュー用
	//=========================================================================
	private void DoConnectForMenu()
	{
		WWWMpRTMenuOperation op = WWWManager.GetOperation<WWWMpRTMenuOperation>(this, this);
		
		WWWManager.Instance.SetAndStartOperation(op, this);
	}

	//=========================================================================
	public void DoConnectForMenuWithGetMemberDetail(List<int> uidList, bool isAddOp)
	{
		// With no MpManager instance or an empty uid list, nothing is sent. Callbacks already
		// stored by DoGetMemberDetailExec stay in place.
		if(!MpManager.IsNullInstance && !uidList.IsNullOrEmpty()) {
			WWWMpRoomMemberGetOperation op = WWWManager.GetOperation<WWWMpRoomMemberGetOperation>(this, this);
			op.Setup(uidList, true);

			// While WWWManager is loading and isAddOp is true, the request is appended to the
			// current queue and started. Otherwise SetAndStartOperation is used.
			if( isAddOp && WWWManager.Instance.IsLoading ) {
				WWWManager.Instance.AddOperation(op);
				WWWManager.Instance.StartOperations(this);
			} else {
				WWWManager.Instance.SetAndStartOperation(op, this);
			}
		}
	}

	//=========================================================================
	// ゲーム用
	//=========================================================================

	//-----------------------------------------------------------------------
	private void DoConnectForGetFortressHpDamage()
	{
		WWWMpFortressHpDamageGetOperation op = WWWManager.GetOperation<WWWMpFortressHpDamageGetOperation>(this, this);
		// Applies to this request only. Every other operation keeps its default timeout.
		op.Timeout = 5f; //特別に5秒
		
		// The request is added or set depending on IsLoading, and StartOperations runs in both
		// cases.
		if(WWWManager.Instance.IsLoading) {	// ローディング画面を表示中か？
			WWWManager.Instance.AddOperation(op);
		} else {
			WWWManager.Instance.SetOperation(op);
		}
		WWWManager.Instance.StartOperations(this);
	}

	//=========================================================================
	// マッチングロビー用
	//=========================================================================
	private void ParseLobbyStatus(MpLobbyStatusModel m)
	{
		// A null model leaves all MpManager state unchanged and raises no event.
		if(m == null) {
			return;
		}

		// The room id is stored as a string and reused as the room code for EnterRoom. Matched
		// enters the room, then raises FinishedLobbyMatch. Waiting raises UpdatedLobbyMatch. Any
		// other status only updates the room code and waiting count.
		MpManager.Instance.enteredRoomCodeForInRoomAndSearch = m.room_id.ToString();
		MpManager.Instance.nWaitingLobby = m.waitings;
		if(m.status == MpMatchingLobbyStat.Matched)
		{
			MpManager.Instance.EnterRoom(MpManager.Instance.enteredRoomCodeForInRoomAndSearch);
			if(m.status == MpMatchingLobbyStat.Matched)
			{
				MpManager.Instance.Callback.FinishedLobbyMatch.SafeInvoke(m);
			}
		}
		else if(m.status == MpMatchingLobbyStat.Waiting)
		{
			MpManager.Instance.Callback.UpdatedLobbyMatch.SafeInvoke(m);
		}
	}
	//=========================================================================
	// メンバー詳細用
	//=========================================================================
	private void ParseMemberDetails(MpRoomMemberGetModel m)
	{
		// When members is null or empty, nothing is updated.
		if(m.members.IsNullOrEmpty()) {
			return;
		}

		for(int i = 0; i < m.members.Length; i++) {
			int uid = m.members[i].uid;
			
			// Members unknown to MpManager are skipped. Each known member gets its name and
			// complete flag copied and one OnFinishedCompleteCountOfMember event.
			MpRtMemberModel user = MpManager.Instance.GetMpUser(uid);
			
			if(user == null) {
				continue;
			}

			user.name = m.members[i].name;
			user.Complete = m.members[i].complete;

			MpManager.Instance.Callback.OnFinishedCompleteCountOfMember.SafeInvoke(user);
		}
	}
	//=========================================================================
	// メニュー用
	//=========================================================================
	// UID関係を含めユーザリストが更新されたらtrueが帰る
	// 戻り値は再取得が必要な場合に帰る
	private bool ParseMenu(MpRTMenuModel m)
	{
		bool isNeedReGet = false;

		// Room points are always overwritten. Members, paths and tickers are applied only when
		// non-empty, while SucceedSendTime and ResetRescueTickerOnceThrough run on every menu
		// response.
		MpManager.Instance.room_cp = m.points;

		// ユーザリストの更新
		if(!m.members.IsNullOrEmpty()) {
			isNeedReGet = MpManager.Instance.UpdateUsers(m.members);
		}

		// マップ情報の更新
		if(!m.paths.IsNullOrEmpty()) {
			MpManager.Instance.UpdateMapData(m.paths);
		}

		// ティッカーの更新処理
		if(!m.tickers.IsNullOrEmpty()) {
			MpManager.Instance.UpdateTicker(m.tickers);
		}

		// 最後に送信が成功した時刻を記録
		if(MpManager.Instance.Me != null) {
			MpManager.Instance.Me.SucceedSendTime();
		}
		MpManager.Instance.ResetRescueTickerOnceThrough();

		return isNeedReGet;
	}

	//=========================================================================
	// ゲーム用
	//=========================================================================
	private void DoConnectForGame()
	{
		WWWMpRTGameOperation op = WWWManager.GetOperation<WWWMpRTGameOperation>(this, this);

		WWWManager.Instance.SetAndStartOperation(op, this);
	}

	//-----------------------------------------------------------------------
	/// <summary>
	/// ゲーム用
	/// </summary>
	/// <returns>ユーザリストに追加が発生したらtrue</returns>
	/// <param name="m">M.</param>
	private bool ParseGame(MpRTGameModel m)
	{
		// When members is empty, result stays false and UpdateGotYells is skipped. UpdateBattlers
		// is still called on every game response, with the battlers array and that result.
		bool result = false;

		if(!m.members.IsNullOrEmpty()) {
			result = MpManager.Instance.UpdateUsers(m.members);
			MpManager.Instance.UpdateGotYells(m.battlers, m.members);
		}

		// ティッカーの更新処理
		if(!m.tickers.IsNullOrEmpty()) {
			MpManager.Instance.UpdateTicker(m.tickers);
		}

		// 最後に送信が成功した時刻を記録
		if(MpManager.Instance.Me != null) {
			MpManager.Instance.Me.SucceedSendTime();
		}
			
		MpManager.Instance.UpdateBattlers(m.battlers, result);
		MpManager.Instance.ResetRescueTickerOnceThrough();
		
		return result;
	}
}

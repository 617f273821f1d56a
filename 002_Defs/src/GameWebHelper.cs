/*
 * Runs the battle-end and continue server requests for a game screen and routes each reply to the
 * handler for that request kind. A public *Request method stores the caller's completion action,
 * locks input, shows a loading dialog and starts the call through GamePlayManager, recording the
 * pending kind in wwwType. Complete, reached as the WWWManagerDelegate, saves the result and error
 * code and passes the handler chosen by wwwType to DialogManager.Hide. Handlers then finish, offer
 * a retry that resends through WWWManager.Retry, or defer to CheckCode, which shows an error
 * dialog leading to the title or menu.
 */
using System;

using UnityEngine;

public class GameWebHelper : WWWManagerDelegate
{
	private GameInputController input;
	private System.Action goToTitle;
	private System.Action goToMenu;

	/// <summary>
	/// Order must match the handler array in Complete, because the enum value is the index:
	/// Continue picks element 0 and MpRecoverData element 5. A new member needs a handler inserted
	/// at the same position.
	/// </summary>
	private enum WWWType
	{
		Continue,
		Clear,
		Failed,
		BattleFailed,
		GvmFailed,
		MpRecoverData
	}

	/// <summary>
	/// Set only on first sends, never on retries, so a retried request is still handled by the
	/// callback of the request that started it.
	/// </summary>
	private WWWType wwwType;

	private WWW_RESULT rCode;
	private WWW_ERROR_CODE errorCode;

	/// <summary>
	/// One pending completion action: a new request replaces it, and Finish runs it and then clears
	/// it.
	/// </summary>
	System.Action whenEnd;

	/// <summary>
	/// Private so instances come only from Build, which supplies the input controller and the title
	/// and menu actions the handlers rely on.
	/// </summary>
	private GameWebHelper(){}
	
	public static GameWebHelper Build(GameInputController _input , System.Action _goToTitle, System.Action _goToMenu)
	{
		var webHelper = new GameWebHelper();
		webHelper.input = _input;
		webHelper.goToTitle = _goToTitle;
		webHelper.goToMenu = _goToMenu;
		return webHelper;
	}

	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		this.rCode = rCode;
		this.errorCode = errorCode;
		// Casting wwwType to int indexes a freshly built array of six handlers, so wwwType Clear
		// (1) selects ClearCallBack. The fields are stored first because the handlers read rCode
		// and errorCode instead of taking parameters.
		DialogManager.Instance.Hide(new Action[]{ContinueCallBack, ClearCallBack, FailedCallBack, BattleFailedCallBack, GvmFailedCallBack, MpRecoverDataCallBack}[(int)wwwType]);
	}
	
	/// <summary>
	/// Clearing after the call means a later Finish with no new request does nothing.
	/// </summary>
	private void Finish()
	{
		if (whenEnd != null) {
			whenEnd();
			whenEnd = null;
		}
	}

	public void ClearRequest(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		this.ClearRequestExec(false);
	}
	
	private void ClearRetryRequest()
	{
		this.ClearRequestExec(true);
	}
	
	/// <summary>
	/// With retry true this only resends what WWWManager holds, so it relies on wwwType already
	/// being Clear from an earlier ClearRequest.
	/// </summary>
	public void ClearRequestExec(bool retry)
	{
		this.input.OnLock();

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		if(retry)
			WWWManager.Instance.Retry(this);
		else
		{
			wwwType = WWWType.Clear;
			GamePlayManager.Instance.ClearRequest(this);
		}
	}
	
	private void ClearCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {
			// CheckCode returns true once it has shown its own error dialog; then no retry is
			// offered and whenEnd is not run.
			if (CheckCode())
				return;
			
			// Three guild-battle codes count as an outcome, not a failure: the code is stored on
			// GamePlayManager, boss-update and updated also set HasOverKill, and the caller's
			// action still runs.
			switch(errorCode)
			{
				case WWW_ERROR_CODE.GvmBossUpdate:
				case WWW_ERROR_CODE.GvmGuildOut:
				case WWW_ERROR_CODE.GvmUpdated:
					GamePlayManager.Instance.GvmResuleCode = errorCode;
					if(errorCode == WWW_ERROR_CODE.GvmBossUpdate || errorCode == WWW_ERROR_CODE.GvmUpdated)
						GamePlayManager.Instance.HasOverKill = true;
					Finish();
					break;
				default:
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY,
					                          errorCode, () =>
					                          {
						ClearRetryRequest();
					});
					break;
			}
		} else {
			this.Finish();
		}

	}

	public void FailedRequest(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		this.FailedRequestExec(false);
	}
	
	private void FailedRetryRequest()
	{
		this.FailedRequestExec(true);
	}
	
	private void FailedRequestExec(bool retry)
	{
		this.input.OnLock();
		
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		if(retry)
		{
			WWWManager.Instance.Retry(this);
		}
		else
		{
			wwwType = WWWType.Failed;
			GamePlayManager.Instance.QuitRequest(this, GamePlayManager.Instance.IsMpMode);
		}
	}
	
	private void FailedCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {
			if (CheckCode())
				return;
			DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,StringUtility.COMMUNICATION_GO_RETRY ,
			                          errorCode, () =>
			                          {
						FailedRetryRequest();
					});
		} else {
			this.Finish();
		}
	}

	public void BattleFailedRequest(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		this.BattleFailedRequestExec(false);
	}
	
	private void BattleFailedRetryRequest()
	{
		this.BattleFailedRequestExec(true);
	}
	
	private void BattleFailedRequestExec(bool retry)
	{
		this.input.OnLock();
		
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		if(retry)
		{
			WWWManager.Instance.Retry(this);
		}
		else
		{
			wwwType = WWWType.BattleFailed;
			GamePlayManager.Instance.BattleFailedRequest(this);
		}
	}
	
	private void BattleFailedCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {
			if (CheckCode())
				return;
			DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,StringUtility.COMMUNICATION_GO_RETRY ,
			                          errorCode, () =>
			                          {
						BattleFailedRetryRequest();
					});
		} else {
			this.Finish();
		}
	}

	public void GvmFailedRequest(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		this.GvmFailedRequestExec(false);
	}
	
	private void GvmFailedRetryRequest()
	{
		this.GvmFailedRequestExec(true);
	}
	
	private void GvmFailedRequestExec(bool retry)
	{
		this.input.OnLock();
		
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		if(retry)
		{
			WWWManager.Instance.Retry(this);
		}
		else
		{
			wwwType = WWWType.GvmFailed;
			GamePlayManager.Instance.GvmFailedRequest(this);
		}
	}
	
	private void GvmFailedCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {
			if (CheckCode())
				return;

			switch(errorCode)
			{
				case WWW_ERROR_CODE.GvmBossUpdate:
				case WWW_ERROR_CODE.GvmGuildOut:
				case WWW_ERROR_CODE.GvmUpdated:
					GamePlayManager.Instance.GvmResuleCode = errorCode;
					if(errorCode == WWW_ERROR_CODE.GvmBossUpdate || errorCode == WWW_ERROR_CODE.GvmUpdated)
						GamePlayManager.Instance.HasOverKill = true;
					Finish();
					break;
				default:
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,StringUtility.COMMUNICATION_GO_RETRY ,
					                          errorCode, () =>
					                          {
						GvmFailedRetryRequest();
					});
					break;
			}
		} else {
			this.Finish();
		}
	}

	public void ContinueRequest(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		this.ContinueRequestExec();
	}

	private void ContinueRequestExec()
	{
		this.input.OnLock();

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		// Unlike the other requests, retrying is decided by WWWManager's pool: a pooled request is
		// resent, otherwise a new continue request starts, which is why the retry dialog calls
		// this method directly.
		if(WWWManager.Instance.PoolCount > 0) {
			WWWManager.Instance.Retry(this);
		} else {
			wwwType = WWWType.Continue;
			GamePlayManager.Instance.StartContinue(this);
		}
	}

	private void ContinueCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {
			if (CheckCode())
				return;
			DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,StringUtility.COMMUNICATION_GO_RETRY ,
				errorCode, () =>
				{
					ContinueRequestExec();
				});
		} else {
			this.Finish();
		}
	}

	#region MpRecoverData

	public void MpRecoverDataRequest(System.Action _whenEnd)
	{
		// Both storing the action and the send sit inside the CheckRTData callback, so nothing is
		// sent and whenEnd is unchanged until that check calls back.
		MenuManager.Instance.CheckRTData(() =>
		{
			whenEnd = _whenEnd;
			this.MpRecoverDataRequestExec(false);
		}, true, true, GameUtility.CHECK_UPDATE_TIMEOUT, false, CheckRTMode.OnlyMp);
	}
	
	private void MpRecoverDataRetryRequest()
	{
		this.MpRecoverDataRequestExec(true);
	}
	
	private void MpRecoverDataRequestExec(bool retry)
	{
		this.input.OnLock();
		
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING , false , false , false);
		if(retry)
		{
			WWWManager.Instance.Retry(this);
		}
		else
		{
			wwwType = WWWType.MpRecoverData;
			GamePlayManager.Instance.StartMpRecoverData(this);
		}
	}
	
	private void MpRecoverDataCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS) {

			// This handler skips CheckCode: only Normal and Timeout offer a retry, while any other
			// error, like success, deletes the saved resume data and finishes, so the caller goes
			// on either way.
			if (errorCode == WWW_ERROR_CODE.Normal || errorCode == WWW_ERROR_CODE.Timeout) {
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,StringUtility.COMMUNICATION_GO_RETRY ,
				                                       errorCode, () =>
				                                       {
					MpRecoverDataRetryRequest();
				});
			} else {
				SaveManager.Instance.DeleteResume();
				Finish();
			}
		} else {
			SaveManager.Instance.DeleteResume();
			this.Finish();
		}
	}
	#endregion

	/// <summary>
	/// Returns true when the code got its own dialog and false when the caller should handle it. By
	/// default the stored errorCode is checked; overrideErrorCode true checks the given ecode
	/// instead.
	/// </summary>
	public bool CheckCode(bool calledByMpRecoverData = false, bool overrideErrorCode = false, WWW_ERROR_CODE ecode = WWW_ERROR_CODE.Normal)
	{
		if(!overrideErrorCode)
			ecode = errorCode;

		// Shared by the four clear-failure codes below; built after the override step so it shows
		// the code actually checked.
		Action getErrorMessageAction = () => DialogManager.Instance.ShowWWWDialog(StringUtility.ASSET_SERVER_ERROR_TITLE, StringUtility.ASSET_SERVER_ERROR_MESSAGE, StringUtility.OK, goToTitle, false, ecode);

		switch (ecode)
		{
		case WWW_ERROR_CODE.BattleTermOver:
			DialogManager.Instance.ShowWWWDialog(StringUtility.BATTLE_TERM_OVER_TITLE, StringUtility.BATTLE_TERM_OVER_MESSAGE, StringUtility.OK, goToTitle, false);
			return true;
		case WWW_ERROR_CODE.GameDataNothing:
			if (GamePlayManager.IsGVM)
				DialogManager.Instance.ShowWWWDialog(StringUtility.GVM_TERM_OVER_TITLE, StringUtility.GVM_TERM_OVER_MESSAGE, StringUtility.OK, goToTitle, false);
			else
				DialogManager.Instance.ShowWWWDialog(StringUtility.ASSET_SERVER_ERROR_TITLE, StringUtility.GAME_DATA_NOTHING_MESSAGE, StringUtility.OK, goToTitle, false, ecode);
			return true;
		case WWW_ERROR_CODE.FailedClearDungeon:
		case WWW_ERROR_CODE.FailedDungeonAlreadyCleared:
		case WWW_ERROR_CODE.BattleCantClear:
		case WWW_ERROR_CODE.GvmClearFailed:
			getErrorMessageAction();
			return true;
		case WWW_ERROR_CODE.DungeonInUserLvUnder:
		case WWW_ERROR_CODE.NoContinueError:
			DialogManager.Instance.ShowWWWDialog(StringUtility.REAZON_CHEAT_GO_TO_TITLE, StringUtility.REAZON_CHEAT_GO_TO_MESSAGE, StringUtility.OK, goToTitle, false, ecode);
			return true;
		}
		
		// For codes WWWManager marks as needing to leave, the map return flag and last dungeon id
		// are reset and the multiplayer room is left, passing whether the player was kicked.
		if (WWWManager.IsNeedBackToTitleOrCoopTop(ecode))
		{
			GameManager.Instance.needBackToMapUI = false;
			GameManager.Instance.LastSelectedDungId = 0;
			MpManager.Instance.LeaveRoom(ecode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
			// From data recovery, or for codes needing the title, the dialog goes to the title,
			// except MpDungeonAlreadyFinished, which goes through MpUtility with resume deletion.
			// Otherwise it runs MpRecoverDataRequest and then returns to the menu with
			// needBackToMapUI set again.
			if (calledByMpRecoverData || WWWManager.isMpNeedReturnToTitle(ecode))
			{
				DialogManager.Instance.ShowMpErrorDialog(ecode, () =>
				{
					if (ecode == WWW_ERROR_CODE.MpDungeonAlreadyFinished)
						MpUtility.ErrorHandlingWithDeleteResume(ecode, null);
					else
						goToTitle();
				}, false);
			}
			else
			{
				DialogManager.Instance.ShowMpErrorDialog(ecode, () =>
				{
					MpRecoverDataRequest(() =>
					{
						GameManager.Instance.needBackToMapUI = true;
						goToMenu();
					});
				}, false);
			}
			return true;
		}
		else
			return false;
	}
}

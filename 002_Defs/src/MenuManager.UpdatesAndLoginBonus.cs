/*
 * Runs the chain of checks performed when the menu is refreshed. The checks cover the date change,
 * login bonuses, missions, name input, the guild battle notice, a throttled real-time data
 * refresh, the premium login bonus and guild notices, followed by the tutorial prompts. Each check
 * takes a continuation and calls it when done, so the order of the nested lambdas is the order of
 * execution. CheckRTData sets up request steps as lambdas stored in fields. The current_attempt
 * field records the step in progress so that a shared error handler can retry it. The file also
 * derives the top, gacha and explore message texts from user data against server time, counts
 * notification badges, and holds the gacha lists and daily package histories that the real-time
 * response delivers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ユーザーデータ系 Manegerのパーシャルクラス
public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	#region 【更新チェック】

	/// <summary>デッキに編成されたユニットのNEWマークを外す</summary>
	public void RemoveDeckedUnitsNewMark()
	{
		// Removes every unit in the active deck from the NEW set, then persists the set once after
		// the loop rather than once per unit.
		NewUnitModel newUnit = GetNewUnitModel();
		foreach (int unitId in UserManager.Instance.User.Deck.ActiveDeck)
		{
			newUnit.Remove(unitId);
		}
		SaveNewUnit();
	}

	/// <summary>各種更新チェックを順に行う</summary>
	public void CheckUpdate(Action whenEnd, bool needLoadingDialog)
	{
		// During the tutorial every check is skipped and the caller continues at once.
		if (GameManager.Instance.IsPlayTutorial)
		{
			Ext.ActionUtility.SafeInvoke(whenEnd);
			return;
		}

		// The date check runs first. The login bonus check then reports through isBonus whether
		// any stamp was shown, and the mission check receives the negation of that value.
		CheckDateChanged(() =>
		{
			CheckLoginBonus((bool isBonus) =>
			{
				CheckMissionInProgress(!isBonus, () =>
				{
					// The news web view opens only when a login bonus was shown in this pass and
					// the saved web-skip setting is off.
					if (isBonus && !SaveManager.Instance.LoadWebSkip())
					{
						DialogManager.Instance.ShowWebView(GameUtility.URL_NEWS);
					}

					// checkTutorials is only defined here. It runs as the callback of a
					// DialogManager.Hide at the end of both branches below, so the tutorial
					// prompts appear only after loading dialogs close. Its order is master notice,
					// battle ticket, novice boost, user review and tech dungeon, and the tech
					// dungeon check receives the caller's whenEnd.
					Action checkTutorials = () =>
					{
						CheckHasBecomeMaster(() =>
						{
							CheckBattleTicketTutorial(() =>
							{
								CheckNoviceBoostTutorial(() =>
								{
									CheckUserReview(() =>
									{
										CheckTechDungeonTutorial(whenEnd);
									});
								});
							});
						});
					};

					CheckNameInput(() =>
					{
						CheckGvmNotification(() =>
						{
							// Throttles the real-time refresh. It runs once the local clock
							// reaches nextCheckUpdateTime, or whenever UpdateUserRTData is set.
							// For example, if the last refresh finished at 12:00 and the interval
							// is 5 minutes, a call at 12:03 takes the else branch and only hides
							// dialogs.
							if (nextCheckUpdateTime.Ticks <= DateTime.Now.Ticks || GameManager.Instance.UpdateUserRTData)
							{
								// The cache is cleared after a login bonus or a forced refresh.
								// The force flag is reset before the request, so the next pass
								// does not clear the cache again unless someone sets the flag
								// again.
								bool cacheClear = isBonus || GameManager.Instance.UpdateUserRTData;
								GameManager.Instance.UpdateUserRTData = false;

								CheckRTData(() =>
								{
									CheckPremiumLoginBonus(false, () =>
									{
										GuildManager.Instance.CheckNotification(() =>
										{
											// The next refresh time advances only after the
											// real-time data, premium bonus and guild notice steps
											// have all called back. If the chain stops earlier,
											// the old time stays in the past and the next call
											// refreshes again.
											nextCheckUpdateTime = DateTime.Now.AddMinutes(GameUtility.CHECK_UPDATE_INTERVAL);
											DialogManager.Instance.Hide(checkTutorials);
										}, needLoadingDialog);
									});
								}, needLoadingDialog, cacheClear, GameUtility.CHECK_UPDATE_TIMEOUT);
							}
							else
							{
								DialogManager.Instance.Hide(checkTutorials);
							}
						}, needLoadingDialog, false);
					});
				});
			});
		});
	}

	/// <summary>RTDataをチェックしてからユーザー情報の更新を通知する</summary>
	public void CheckRtDataAndUserInfoUpdate(Action onCompleted)
	{
		// Requests real-time data with a loading dialog and a cache clear. It then hides the
		// dialog before checking for new cognomens or emblems, so the update dialog never opens on
		// top of the loading dialog.
		CheckRTData(() =>
		{
			DialogManager.Instance.Hide(() =>
			{
				CheckUserInfoUpdate(onCompleted);
			});
		}, true, true);
	}

	/// <summary>コグノミナ・エンブレムの獲得があれば通知する</summary>
	public void CheckUserInfoUpdate(Action onCompleted)
	{
		// Each flag needs two conditions: CheckRTData must have set updateCogs or updateEmbs, and
		// MenuUtility must still report something new. The flags are read before
		// ResetUpdateUserInfo clears them, so the same update produces the dialog only once.
		bool hasNewCognomen = UpdateCogs && MenuUtility.HasNewCognomen;
		bool hasNewEmblem = UpdateEmbs && MenuUtility.HasNewEmblem;
		ResetUpdateUserInfo();

		if (hasNewCognomen || hasNewEmblem)
		{
			DialogManager.Instance.ShowUpdateUserInfoDialog(hasNewCognomen, hasNewEmblem, onCompleted, GoToUserInfo, false);
		}
		else
		{
			Ext.ActionUtility.SafeInvoke(onCompleted);
		}
	}

	#endregion

	#region 【プロパティアクセサ】

	/// <summary>トップのお知らせメッセージを取得する</summary>
	public string GetTopNewsText()
	{
		UserModel user = UserManager.Instance.User;

		// With no date for a pending message, the current message Lmsg is shown.
		if (string.IsNullOrEmpty(user.NLmsgDate))
		{
			return user.Lmsg;
		}

		DateTime messageDate = GameUtility.ParseDate(user.NLmsgDate);
		DateTime systemDate = WWWManager.Instance.Now;

		//--- 更新されたメッセージの日付が、現在のシステム日付より未来だったら表示しない ---
		if (messageDate.CompareTo(systemDate) > 0)
		{
			return user.Lmsg;
		}

		return user.NLmsg;
	}

	/// <summary>ガチャ設定についてのメッセージを取得する</summary>
	public string GetGachaText()
	{
		string msg = null;

		UserModel user = UserManager.Instance.User;

		// まだガチャ情報が与えられてない場合
		if (string.IsNullOrEmpty(user.NGmsgDate))
		{
			msg = user.Gmsg;
		}
		else // NGが設定されている場合
		{
			DateTime messageDate = GameUtility.ParseDate(user.NGmsgDate);
			DateTime systemDate = WWWManager.Instance.Now;

			if (messageDate.CompareTo(systemDate) > 0)
			{
				msg = user.Gmsg;
			}
			else
			{
				msg = user.NGmsg;
			}
		}

		// A null or empty result from either branch is replaced by the fixed "no message" text, so
		// this method never returns an empty value.
		if (string.IsNullOrEmpty(msg))
		{
			msg = StringUtility.GACHA_NO_MESSAGE;
		}

		return msg;
	}

	/// <summary>探索についてのメッセージを取得する</summary>
	public string GetExploreText()
	{
		string msg = null;

		UserModel user = UserManager.Instance.User;

		// 開始日付が定義されていない場合
		if (string.IsNullOrEmpty(user.EmsgBegin))
		{
			msg = user.Emsg;
		}
		else
		{
			DateTime date_begin = GameUtility.ParseDate(user.EmsgBegin);
			DateTime date_end = GameUtility.ParseDate(user.EmsgEnd);
			long now = WWWManager.Instance.Now.Ticks;

			// 表示期間内の場合
			if (date_begin.Ticks <= now && now < date_end.Ticks)
			{
				if (!string.IsNullOrEmpty(user.Emsg))
				{
					msg = user.Emsg + " " + StringUtility.TIME_REMAIN + GameUtility.GetTimeLeft(date_end);
				}
			}
		}

		return msg;
	}

	/// <summary>ポイントガチャの回数を返す</summary>
	public int GetPointGachaCount()
	{
		UserManager userManager = UserManager.Instance;
		// Integer division rounds down. For example, 250 points at a cost of 100 gives 2 draws.
		// The cost must be nonzero, because integer division by zero throws.
		return userManager.User.Point / userManager.GetGpGachaCost();
	}

	/// <summary>エクストラガチャの回数を返す</summary>
	public int GetExtraGachaCount()
	{
		UserManager userManager = UserManager.Instance;
		ExtraGachaModel gacha = userManager.GetExtraGacha(WWWManager.Instance.Now);

		if (gacha == null)
		{
			return 0;
		}

		// A missing gacha and a gacha without a limit both give 0, so callers cannot tell the two
		// cases apart. Otherwise the result is the remaining draws, for example cnt 5 minus
		// doneCnt 2 gives 3.
		if (!gacha.HasLimit)
		{
			return 0;
		}

		return gacha.cnt - gacha.doneCnt;
	}

	/// <summary>現在の状態から獲得可能な残数を取得する</summary>
	private int GetReceivableSlateRewardCountSub()
	{
		UserModel user = UserManager.Instance.User;
		int currentSlate = user.Slate;
		int[] slateReHis = user.SlateReHis;

		int count = 0;

		// Counts the master slate rewards that GameUtility.SlateReceivable accepts for the user's
		// current slate value and receipt history.
		for (int i = 0; i < MasterManager.Instance.SlateRewardList.Count; i++)
		{
			SlateRewardMasterModel slateReward = MasterManager.Instance.SlateRewardList[i];
			if (GameUtility.SlateReceivable(slateReward, currentSlate, slateReHis))
			{
				++count;
			}
		}

		return count;
	}

	/// <summary>現在の状態から獲得可能な残数を取得する</summary>
	public int GetReceivableSlateRewardCount()
	{
		int count = GetReceivableSlateRewardCountSub();

		// トップ画面に戻るなどによるチェックでない場合
		if (SlateRewardCheckLater)
		{
			return count;
		}

		// 前回値との変化がない場合
		if (lastReceivableSlateReward == count)
		{
			return 0;
		}

		return count;
	}

	/// <summary>最後に獲得可能な褒賞数が変化した時の褒賞数を再計算して更新</summary>
	public void RenewalReceivableSlateRewardCount()
	{
		// Stores the current count as the baseline and clears the later flag. After this,
		// GetReceivableSlateRewardCount returns 0 until the count changes. The write goes through
		// the LastReceivableSlateReward property, while the comparison reads the
		// lastReceivableSlateReward field.
		LastReceivableSlateReward = GetReceivableSlateRewardCountSub();
		SlateRewardCheckLater = false;
	}

	/// <summary>通知があるであろうデータ件数</summary>
	public int GetEtcNotificationCount()
	{
		// The badge total is unread mails plus the slate reward count, which may be 0 when
		// unchanged as described above, plus the missions in view.
		return GetUnreadMailCount() + GetReceivableSlateRewardCount() + GetMissionCountInView();
	}

	#endregion

	#region 【メソッド】

	#region 【ユーザーデータ系メソッド】

	/// <summary>ログインボーナスを確認し、受領可能なら受領させる</summary>
	public void CheckLoginBonus(Action<bool> whenEnd)
	{
		// The LoginDays property is updated only when the day key has changed since the last
		// check.
		int currentDays = GetLoginDays();
		if (currentDays != loginDays)
		{
			LoginDays = currentDays;
		}
		// 受領可能ならログインボーナスの受領を試行する
		if (UserManager.Instance.IsLoginBonusReceivable())
		{
			// Starts the stamp loop with foundBonus false. The loop's final callback reports
			// whether any stamp was shown.
			AttemptReceiveLoginBonus(whenEnd, false);
			return;
		}

		Ext.ActionUtility.SafeInvoke(whenEnd, false);
	}

	/// <summary>
	/// Builds a date key in the form YYMMDD from server time, counting years from 2000. For
	/// example, year 2000 plus 25, month 3, day 7 gives 25, then 2500, then 2503, then 250300, then
	/// 250307.
	/// </summary>
	private int GetLoginDays()
	{
		DateTime now = WWWManager.Instance.Now;
		int currentDays = 0;
		currentDays = now.Year - 2000;
		currentDays *= 100;
		currentDays += now.Month;
		currentDays *= 100;
		currentDays += now.Day;
		return currentDays;
	}

	/// <summary>ログインボーナス取得通信要求</summary>
	public void RequestReceiveLoginBonus(
		LoginBonusType type,
		Action _whenSuccess,
		Action<WWW_ERROR_CODE> _whenFailed,
		Action whenStart,
		bool retry)
	{

		WWWManager manager = WWWManager.Instance;

		// whenSuccess, successCallback and failedCallBack are shared fields consumed by the WWW
		// delegate callbacks. They are reassigned on every call, including retries. On success the
		// bonus type is marked as received for today before the caller's action is wrapped.
		whenSuccess = (WWWOperation op) =>
		{
			UserManager.Instance.RecieveLoginBonusToday(type);

			if (_whenSuccess != null)
			{
				successCallback = () =>
				{
					_whenSuccess();
				};
			}
		};

		// A server "already received" error also marks the type as received locally, so the bonus
		// is not offered again before the caller's failure handler runs.
		if (_whenFailed != null)
		{
			failedCallBack = (WWW_ERROR_CODE errCode) =>
			{
				if (errCode == WWW_ERROR_CODE.LoginBonusAlreadyReceived)
				{
					UserManager.Instance.RecieveLoginBonusToday(type);
				}

				_whenFailed(errCode);
			};
		}

		// whenStart runs before the request starts, which is where callers show the loading
		// dialog.
		if (whenStart != null)
		{
			whenStart();
		}

		// A retry hands the existing operation back to the manager instead of building a new one.
		// Only the callback fields above are refreshed.
		if (retry)
		{
			manager.Retry(this);
			return;
		}

		// A new request is created with the bonus type and a timeout of 8, queued, and started
		// with this manager as the delegate.
		WWWReceiveLoginBonusOperation op_ = WWWManager.GetOperation
			<WWWReceiveLoginBonusOperation>(this, this);
		op_.SetParam(type);
		op_.Timeout = 8F;
		manager.SetOperation(op_);
		manager.StartOperations(this);
	}

	public void ReceiveLoginBonus(LoginBonusType type, bool isRetry, Action<bool> whenEnd,
	                              Action onFatalError)
	{
		// A first attempt gives up with false when another request is in progress. Retries skip
		// this check.
		if (!isRetry && WWWManager.Instance.IsLoading)
		{
			Ext.ActionUtility.SafeInvoke(whenEnd, false);
			return;
		}

		RequestReceiveLoginBonus(
			type,
			() =>
			{
				DialogManager.Instance.Hide(() =>
				                            {
					                            Ext.ActionUtility.SafeInvoke(whenEnd, true);
				                            });
			},
			(WWW_ERROR_CODE errorCode) =>
			{
				// Fatal errors close the loading dialog and show the fatal dialog, and its close
				// runs onFatalError. An "already received" error is treated as success and reports
				// true.
				if (WWWManager.IsFatalError(errorCode))
				{
					DialogManager.Instance.Hide(() =>
					                            {
						                            DialogManager.Instance
							                             .ShowFatalErrorDialog(
								                             errorCode, onFatalError);
					                            });
				}
				else if (errorCode == WWW_ERROR_CODE.LoginBonusAlreadyReceived)
				{
					// 受領済みの場合は成功扱い
					DialogManager.Instance.Hide(() =>
					                            {
						                            Ext.ActionUtility.SafeInvoke(whenEnd, true);
					                            });
				}
				else if (errorCode == WWW_ERROR_CODE.LoginBonusNotExists)
				{
					// When bonus data is missing, pending requests are cleared and a simple dialog
					// is shown whose confirm button runs onFatalError. In this case whenEnd is
					// never called.
					DialogManager.Instance.Hide(() =>
					                            {
						                            WWWManager.Instance.Clear();
						                            DialogManager.Instance
						                                         .ShowSimpleDialog(
						                                         StringUtility.Dialogs
						                                                      .LoginStampDialog
						                                                      .BonusInfoNotFound,
						                                         StringUtility.YES,
						                                         onFatalError,
						                                         true, true);
					                            });
				}
				else
				{
					// Any other error opens a retry dialog. Confirming it calls this method again
					// with isRetry true, which bypasses the loading check and reuses the failed
					// operation.
					DialogManager.Instance.Hide(() =>
					                            {
						                            DialogManager.Instance.ShowWWWDialog(
							                            StringUtility.ERROR_COMMUNICATION_TITLE,
							                            StringUtility.COMMUNICATION_GO_RETRY,
							                            StringUtility.OK,
							                            () => { ReceiveLoginBonus(type, true, whenEnd, onFatalError); },
							                            false,
							                            errorCode);
					                            });
				}
			},
			() =>
			{
				// 開始時
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			},
			isRetry);
	}

	/// <summary>ログインボーナスオーバーサーフェスの表示</summary>
	private void AttemptReceiveLoginBonus(Action<bool> whenEnd, bool foundBonus)
	{
		UserManager userManager = UserManager.Instance;

		#region 【ログインボーナスの取得試行】

		// Picks the first receivable type in the fixed priority order Event, StartDash, Normal.
		// When none is receivable, the loop ends and reports foundBonus.
		LoginBonusType type = LoginBonusType.Undefined;
		if (userManager.IsLoginBonusReceivable(LoginBonusType.Event))
		{
			type = LoginBonusType.Event;
		}
		else if (userManager.IsLoginBonusReceivable(LoginBonusType.StartDash))
		{
			type = LoginBonusType.StartDash;
		}
		else if (userManager.IsLoginBonusReceivable(LoginBonusType.Normal))
		{
			type = LoginBonusType.Normal;
		}
		else
		{
			Ext.ActionUtility.SafeInvoke(whenEnd, foundBonus);
			return;
		}

		#endregion

		// Closing the stamp overlay calls this method again with foundBonus true, so several bonus
		// types are shown one after another. The loop ends only when IsLoginBonusReceivable
		// returns false for all three types. A type that stays receivable would be shown again.
		LoginBonusModel bonus = userManager.User.LoginBonus;

		OverlayManager.Instance.ShowLoginStamp(type, bonus,
		                                       () => { AttemptReceiveLoginBonus(whenEnd, true); });
	}

	/// <summary>登録されていないなら名前入力をさせるよ</summary>
	private void CheckNameInput(Action whenEnd)
	{
		// Name input is requested only in the SkipTutorial tutorial state. Every other state
		// continues straight on.
		if (GameManager.Instance.IsTutorialState(GameUtility.TutorialStateNew.SkipTutorial))
		{
			TutorialNameInput(whenEnd);
			return;
		}
		Ext.ActionUtility.SafeInvoke(whenEnd);
	}

	#endregion

	#region 【許諾ダイアログ用ファイル】

	/// <summary>
	/// These read-only flags are set by the real-time data response and cleared by
	/// ResetUpdateUserInfo.
	/// </summary>
	public bool UpdateCogs
	{
		get { return updateCogs; }
	}

	public bool UpdateEmbs
	{
		get { return updateEmbs; }
	}

	#endregion

	#region 【ガチャ開催ダイアログ】

	private void ClearPremiumGachas()
	{
		premiumGachas.Clear();
	}

	public Queue<PremiumGachaModel> PremiumGachas
	{
		get { return premiumGachas; }
	}

	/// <summary>
	/// プレミアムガチャをセット
	/// </summary>
	/// <param name="_gachas"></param>
	private void SetPremiumGachas(PremiumGachaModel[] _gachas)
	{
		// A null array empties the existing queue in place. Otherwise a sorted copy replaces it.
		if (_gachas == null)
		{
			ClearPremiumGachas();
		}
		else
		{
			List<PremiumGachaModel> sortGachas = new List<PremiumGachaModel>(_gachas);
			// Gachas with a level above 0 come first, in ascending level order. The others follow
			// in ascending days order. For example, lv 3, lv 1, days 5 and days 2 sort as lv 1, lv
			// 3, days 2, days 5.
			sortGachas.Sort(
				(PremiumGachaModel a, PremiumGachaModel b) =>
					{
						// aがLVガチャの場合
					if(0 < a.lv)
					{
						// bもLVガチャの場合
						if(0 < b.lv)
						{
							// lv比較
							return a.lv - b.lv;
						}
						else
						{
							// LVガチャを前へ
							return -1;
						}
					}
					else
					{
						// bがLVガチャの場合
						if(0 < b.lv)
						{
							// LVガチャを前へ
							return 1;
						}
						else
						{
							// 残り日数で比較
							return a.days - b.days;
						}
					}
					});

			// A new queue object replaces the field. References obtained earlier through
			// PremiumGachas therefore keep the old queue, whereas the null path clears the same
			// object callers hold.
			premiumGachas = new Queue<PremiumGachaModel>(sortGachas);
		}
	}

	/// <summary>パッケージガチャの消去</summary>
	private void ClearPackageGachas()
	{
		packageGachas.Clear();
	}

	public List<int> PackageGachas
	{
		get { return packageGachas; }
	}

	/// <summary>パッケージガチャの登録</summary>
	private void SetPackageGachas(IEnumerable<int> _gachas)
	{
		// Same pattern as premium gachas: null clears the current list in place, and anything else
		// replaces it with a new copy.
		if (_gachas == null)
		{
			ClearPackageGachas();
		}
		else
		{
			packageGachas = new List<int>(_gachas);
		}
	}

	/// <summary>ログインボーナスガチャの消去</summary>
	private void ClearLoginBonusGachas()
	{
		loginBonusGachas.Clear();
	}

	public List<int> LoginBonusGachas
	{
		get { return loginBonusGachas; }
	}

	/// <summary>ログインボーナスガチャの登録</summary>
	private void SetLoginBonusGachas(IEnumerable<int> _gachas)
	{
		// Same pattern as premium gachas: null clears the current list in place, and anything else
		// replaces it with a new copy.
		if (_gachas == null)
		{
			ClearLoginBonusGachas();
		}
		else
		{
			loginBonusGachas = new List<int>(_gachas);
		}
	}

	/// <summary>ガチャミッションガチャの消去</summary>
	private void ClearGachaMissionGachas()
	{
		gachaMissionGachas.Clear();
	}

	public List<int> GachaMissionGachas
	{
		get { return gachaMissionGachas; }
	}

	/// <summary>ガチャミッションガチャの登録</summary>
	private void SetGachaMissionGachas(IEnumerable<int> _gachas)
	{
		// Same pattern as premium gachas: null clears the current list in place, and anything else
		// replaces it with a new copy.
		if (_gachas == null)
		{
			ClearGachaMissionGachas();
		}
		else
		{
			gachaMissionGachas = new List<int>(_gachas);
		}
	}

	/// <summary>RTガチャの全削除（指定以外から実行しないで）</summary>
	public void ClearRTGachas()
	{
		// Clears all four gacha collections in place without reallocating them.
		ClearPremiumGachas();
		ClearPackageGachas();
		ClearLoginBonusGachas();
		ClearGachaMissionGachas();
	}

	/// <summary>プレミアムガチャフラグ</summary>
	public int PremiumGachaFlag
	{
		get
		{
			return premiumGachaFlag;
		}
		set
		{
			premiumGachaFlag = value;
		}
	}

	#endregion

	#region 【パッケージ系】

	private void SetDailyPackageHistories(List<DailyPackageHistoriesModel> histories)
	{
		// Stores the list reference as given, which may be null. Later changes made through
		// SetDailyPackageReceivedDays affect this same list.
		dailyPackageHistories = histories;
	}

	public int GetDailyPackageReceivedDays(int packageId)
	{
		// A null list or an unknown id both give 0 days, found by a linear search for the first
		// matching id.
		if (dailyPackageHistories == null)
		{
			return 0;
		}

		for (int i = 0; i < dailyPackageHistories.Count; i++)
		{
			DailyPackageHistoriesModel history = dailyPackageHistories[i];
			if (history.id == packageId)
			{
				return history.receivedDays;
			}
		}

		return 0;
	}

	public void SetDailyPackageReceivedDays(int packageId, int days)
	{
		// Upsert: the list is created if it is null, the first entry with a matching id is
		// updated, and if no entry matches a new one is appended.
		if (dailyPackageHistories == null)
		{
			dailyPackageHistories = new List<DailyPackageHistoriesModel>();
		}

		for (int i = 0; i < dailyPackageHistories.Count; i++)
		{
			DailyPackageHistoriesModel history = dailyPackageHistories[i];
			if (history.id == packageId)
			{
				history.receivedDays = days;
				return;
			}
		}
		
		DailyPackageHistoriesModel newDailyPackageHistorisModel = new DailyPackageHistoriesModel();
		newDailyPackageHistorisModel.id = packageId;
		newDailyPackageHistorisModel.receivedDays = days;
		dailyPackageHistories.Add(newDailyPackageHistorisModel);
	}
	#endregion

	#region 【商品リスト系】

	/// <summary>商品リストのキャッシュを確認して更新する</summary>
	public void UpdateMarketListCacheIfNeeded(bool isRetry, bool cancelable, Action whenSuccess, Action whenCancel)
	{
		// キャッシュがあるならそれを利用
		if (marketListCache != null)
		{
			// An existing cache means no request is made.
			Ext.ActionUtility.SafeInvoke(whenSuccess);
			return;
		}
		
		// With no daily package histories, no request is made and the method reports success. The
		// histories come from the real-time data response.
		if (dailyPackageHistories == null || dailyPackageHistories.Count == 0)
		{
			Ext.ActionUtility.SafeInvoke(whenSuccess);
			return;
		}

		RequestMarketGetList(GameUtility.AgeType.Over20,
		                     (PackageGetListResultModel res) =>
		                     {
			                     // On success the loading dialog is hidden before whenSuccess
			                     // runs.
			                     DialogManager.Instance.Hide(whenSuccess);
		                     },
		                     (WWW_ERROR_CODE errorCode) =>
		                     {
				                    DialogManager.Instance.Hide(
						                                        () =>
						                                        {
							                                        // Both branches retry by calling this method again
							                                        // with isRetry true. Only the cancelable branch
							                                        // offers a cancel button, which hides the dialog and
							                                        // then runs whenCancel.
							                                        if (cancelable)
							                                        {
								                                        DialogManager.Instance
									                                        .ShowRetryDialog(
										                                        StringUtility.ERROR_COMMUNICATION_TITLE,
										                                        StringUtility.COMMUNICATION_RETRY,
										                                        errorCode,
										                                        () =>
										                                        {
											                                        UpdateMarketListCacheIfNeeded(
												                                        true,
												                                        cancelable,
												                                        whenSuccess,
												                                        whenCancel);
										                                        },
										                                        () =>
										                                        {
											                                        DialogManager.Instance
												                                        .Hide(
												                                              whenCancel);
										                                        },
										                                        true);
							                                        }
							                                        else
							                                        {
								                                        DialogManager.Instance
									                                        .ShowRetryDialog(
										                                        StringUtility.ERROR_COMMUNICATION_TITLE,
										                                        StringUtility.COMMUNICATION_RETRY,
										                                        errorCode,
										                                        () =>
										                                        {
											                                        UpdateMarketListCacheIfNeeded(
												                                        true,
												                                        cancelable,
												                                        whenSuccess,
												                                        whenCancel);
										                                        },
										                                        true);
							                                        }
					                                        });

		                     }, isRetry);
	}

	public void ResetUpdateUserInfo()
	{
		updateCogs = false;
		updateEmbs = false;
	}

	#endregion
	
	#region E)メールとか

	public void CheckRTDataNoMp(Action whenEnd, bool needLoadingDialog, bool cacheClear,
	                    float timeout = 0F, bool repeatForever = false)
	{
		// Same as CheckRTData, but stops after the user real-time data step and skips the
		// multiplayer steps.
		CheckRTData(whenEnd, needLoadingDialog, cacheClear, timeout, repeatForever, CheckRTMode.OnlyRt);
	}
	
	/// <summary>RTDataをチェックして反映させる</summary>
	public void CheckRTData(
			Action whenEnd, bool needLoadingDialog, bool cacheClear,
			float timeout = 0F, bool repeatForever = false,
			CheckRTMode useApi = CheckRTMode.All, Action<WWW_ERROR_CODE> whenNeedLeaveRoomError = null)
	{
		// The saved joined event id is read before any request. The error handler later uses it to
		// decide whether an event switch needs a retry. The switch retry counter restarts at 0 for
		// each call.
		int lastMyJoinedId = SaveManager.Instance.LoadMyJoinedEventId();
		retryCountOnEventChanged = 0;

		// マルチ以外時にだけキャッシュ本来の意味でのクリアを行う。
		if (useApi != CheckRTMode.OnlyMp && cacheClear)
		{
			ClearWWWRequestRTDataCache();
		}

		
		
		// If any request is already in progress, this call makes no request and continues at once.
		if (WWWManager.Instance.IsLoading)
		{
			Ext.ActionUtility.SafeInvoke(whenEnd);
			return;
		}

		// Refreshes the current event id first. A nonzero id moves on to the map step and makes it
		// the step to retry. An id of 0 ends the chain with whenEnd.
		attempt_mpSetup = (retry) => {
			MpManager.Instance.CheckCurrentEventId(); // なるべく最新のidで動く。
			if( MpManager.Instance.event_id != 0 ) {
				current_attempt = attempt_mpmap;
				Ext.ActionUtility.SafeInvoke(current_attempt, retry);
			} else {
				Ext.ActionUtility.SafeInvoke(whenEnd);
				
				return;
			}
		};
		
		// One error handler serves every step. isMpOperation is true for the multiplayer steps and
		// false for the user data step, and the two take different paths below.
		commonErrorCallback = (errorCode, isMpOperation) => {
			bool isIgnore = false;
			// handling is the shared exit path. Outside the title scene it reports the forced
			// leave, leaves the room (passing whether the player was kicked), returns to title
			// when on the map, or restarts from the multiplayer setup for a "not being held"
			// error. That restart happens at most 3 times per call. Otherwise it reports the error
			// and calls whenEnd.
			Action handling = () => {
				
				// タイトル以外なら強制終了相当の処理が必要だが、
				// タイトル中はゲームを開始しないので必要ない（エラーだけ処理したい）。
				if( SceneManager.Instance.Scene != SceneName.Title ) {
					Ext.ActionUtility.SafeInvoke(MpManager.Instance.Callback.OnForceLeavedRoomError, errorCode);
					MpManager.Instance.LeaveRoom(errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
					
					if (MpManager.Instance.isStayMap)
					{
						// マップ画面にいる場合は一緒にタイトルに戻る
						SceneManager.Instance.GoToTitle();
						return;
					}
					else if (errorCode == WWW_ERROR_CODE.MpEventNotBeingHeld
					         && retryCountOnEventChanged < 3)
					{
						retryCountOnEventChanged++;
						attempt_mpSetup.Invoke(false);
						return;
					}
				}

				// タイトル中だったならエラー処理は必要。
				Ext.ActionUtility.SafeInvoke(whenNeedLeaveRoomError, errorCode);
				Ext.ActionUtility.SafeInvoke(whenEnd);
			};

			// A fatal error runs handling only on the title scene, through the fatal dialog's
			// close. In other scenes the callback is null, so neither whenEnd nor handling runs
			// from here.
			if (WWWManager.IsFatalError(errorCode))
			{
				DialogManager.Instance.Hide(() => {
				    DialogManager.Instance.ShowFatalErrorDialog(
						    errorCode,
				        SceneManager.Instance.Scene == SceneName.Title ? () => {
				            handling();
						} : (Action)null);
				});
				return;
			}

			// Normal (no answer) and Timeout are marked ignorable and fall through to the retry
			// dialog below, even when repeatForever is false.
			if (errorCode == WWW_ERROR_CODE.Normal || errorCode == WWW_ERROR_CODE.Timeout)
			{
				isIgnore = true;
			}
			else if (isMpOperation)
			{
				if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
				{
					DialogManager.Instance.Hide(() => {
					    if (errorCode == WWW_ERROR_CODE.MpEventNotBeingHeld)
					    {
					        // 切り替わりが終わってから、まだ指定のイベントに入るホストがいないようであればトップに戻す。
					        // つまり、切り替わり後に指定のイベントのロビーに入ったホストがいるならイベント切り替え前のように扱う。
					        if (retryCountOnEventChanged != 0
					            || UserManager.Instance.MpEventId == 0
					            || lastMyJoinedId == 0)
					        {
					            handling();
					            return;
					        }
                        }

					    DialogManager.Instance
					                 .ShowMpErrorDialog(errorCode, handling, false);
					});
				}
				else
				{
					DialogManager.Instance.Hide(() =>
					                            {
						                            DialogManager.Instance.ShowSimpleDialog(
						                                         string.Format(
							                                         "エラーが発生しました\nCode:{0}",
							                                         errorCode),
						                                         StringUtility.OK,
						                                         whenEnd,
						                                         false, true);
					                            });
				}
				return;
			}

			// For non-multiplayer errors, retrying calls current_attempt with true, which reruns
			// the step that failed rather than restarting the chain. Without repeatForever, errors
			// that are not ignorable simply end the chain.
			if (repeatForever || isIgnore)
			{
				DialogManager.Instance.Hide(() =>
				                            {
					                            DialogManager.Instance.ShowRetryDialog(
						                                         StringUtility.ERROR_COMMUNICATION_TITLE,
						                                         StringUtility.COMMUNICATION_RETRY,
						                                         errorCode,
						                                         () => { current_attempt(true); },
						                                         false);
				});
			}
			else
			{
				Ext.ActionUtility.SafeInvoke(whenEnd);
			}
		};
		// The steps run in the order user data, multiplayer setup, map, status, and room status
		// when the player is in a room. Each step assigns current_attempt before it runs, so a
		// retry resumes at the failing step.
		attempt_roomstat = (retry) => {
			RequestMpRoomStat(
				roomStat => {
		            Ext.ActionUtility.SafeInvoke(whenEnd);
				},
				errorCode => {
					commonErrorCallback(errorCode, true);
				},
				() => {
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog("ユーザデータ取得中");
					}
				},
				timeout,
				retry);
		};
		attempt_mpstat = (retry) => {
			RequestMpStat(
				() => {
					
					// Only a player who is in a room continues to the room status step. Otherwise
					// the dialog is hidden, and a pending kick is handled first. The kick means
					// leaving the room with the kicked flag and showing a notice whose OK button
					// calls whenEnd.
					if( MpManager.Instance.mp_status.status == MpPlayStat.InRoom ) {
						current_attempt = attempt_roomstat;
						Ext.ActionUtility.SafeInvoke(current_attempt, false);
					} else {
						DialogManager.Instance.Hide(() => {
							if (isDoKickedAction)
							{
								isDoKickedAction = false;
								MpManager.Instance.LeaveRoom(true);

								DialogManager.Instance.ShowSimpleDialog(
										StringUtility.Dialogs.CoopErrorDialog.BodyKickedOnTitle,
										StringUtility.OK,
										() =>
										{
											Ext.ActionUtility.SafeInvoke(whenEnd);
										},
										true, true);
							}
							else
							{
								Ext.ActionUtility.SafeInvoke(whenEnd);
				                
							}
						});
					}
				},
		        errorCode => {
		            commonErrorCallback(errorCode, true);
		        },
				() => {
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog("ユーザデータ取得中");
					}
				},
                () =>
                {
	                // This fourth callback marks a kick so that the status success handler above
	                // can act on it once and then reset the flag.
	                isDoKickedAction = true;
                },
				timeout,
				retry);
		};
		attempt_mpmap = (retry) => {
			Instance.RequestMpMap(
				() => {
					current_attempt = attempt_mpstat;
					Ext.ActionUtility.SafeInvoke(current_attempt, false);
				},
		        errorCode => {
		            commonErrorCallback(errorCode, true);
		        },
				() => {
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog("ユーザデータ取得中");
					}
				},
				timeout,
				retry);
		};

		attempt_rtdata = (retry) => {
			// 最終更新時間を確保
			UserRTDataRequestParams rtParams = new UserRTDataRequestParams();
			// The request asks for changes since the last fresh check. requestTime is taken before
			// the request, so changes made while the request is in flight fall inside the next
			// window.
			rtParams.time = lastRTDataCheckedAt;
			DateTime requestTime = WWWManager.Instance.Now;
			
			//request user's rtdata
			RequestUserRTData(
				rtParams,
				(UserRTDataModel res, bool isCacheData) =>
				{
				    // The ignore flag is read here and reset to false below after every response,
				    // so it affects only one response.
				    bool ignoreNewUserInfoFlag = SaveManager.Instance.LoadIgnoreNewUserInfo();

                    //update new user info
				    if (res != null)
					{
						
						//mails
						if(res.mails != null)
						{
							// Each mail is added, and the read-mail list is saved only when at
							// least one added mail counts as read. The mail list itself is saved
							// once after the loop.
							bool readMailAddFlag = false;
							for (int i = 0; i < res.mails.Length; i++)
							{
								UserMailModel userMail = res.mails[i];
								MailModel mail = AddMail(userMail);
								if (CheckReadMail(mail))
								{
									readMailAddFlag = true;
								}
							}
							
							SaveMails();
							
							if (readMailAddFlag)
							{
								SaveManager.Instance.SaveReadMail(readMails);
							}
						}
						
						// コグノミナ
						if (res.cogs != null && 0 < res.cogs.Length)
						{
							if (AddCognomen(res.cogs, ignoreNewUserInfoFlag))
							{
								updateCogs = true;
							}
						}
						
						// エンブレム
						if (res.embs != null && 0 < res.embs.Length)
						{
							if (AddEmblems(res.embs, ignoreNewUserInfoFlag))
							{
								updateEmbs = true;
							}
						}

						// Special emblems are checked on every non-null response, even when it
						// carries no cognomens or emblems.
						if (AddSpecialEmblems())
						{
							updateEmbs = true;
						}
					}

				    SaveManager.Instance.SaveIgnoreNewUserInfo(false);

				    // A cached response updates mails, cognomens and emblems in memory. Only a
				    // fresh response moves the timestamp, saves cognomens and emblems, and
				    // replaces the gacha lists, package histories and premium flag.
				    if (!isCacheData)
				    {
				        lastRTDataCheckedAt = requestTime;
				        SaveManager.Instance.SaveLastUserRtDataRequestTime(requestTime);

				        // 保存
				        if (0 < cognomen.Count)
				        {
				            SaveManager.Instance.SaveUserCognomen(cognomen);
				        }
                        
				        // 保存
				        if (0 < emblem.Count)
				        {
				            SaveManager.Instance.SaveUserEmblem(emblem);
				        }
                        
				        SetPremiumGachas(res.pgachas);
				        SetPackageGachas(res.pckgachas);
				        SetLoginBonusGachas(res.lbgachas);
				        SetGachaMissionGachas(res.gmgachas);

				        SetDailyPackageHistories(res.dailyPackageHistories);

				        // A value of 1 marks a daily package as received and applies the stone
				        // count from the response.
				        if (res.dailyPackageReceived == 1)
				        {
				            dailyPackageReceivedFlag = true;
				            UserManager.Instance.SetStone(res.mstone);
				        }
                        
				        PremiumGachaFlag = res.pgachaFlg;
				    }
					
                    //next
					if( useApi == CheckRTMode.OnlyRt ) {
						DialogManager.Instance.Hide(() => {
							Ext.ActionUtility.SafeInvoke(whenEnd);
						});
					} else {
	                    attempt_mpSetup(false);
					}
				},
		        errorCode => {
		            commonErrorCallback(errorCode, false);
		        },
				() => {
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog(
							StringUtility.MAIL_RECEIVING);
					}
				},
				timeout,
				retry);
		};

		// OnlyMp mode skips the user data step. current_attempt is then set only if the setup
		// finds a nonzero event id.
		if( useApi == CheckRTMode.OnlyMp ) {
			attempt_mpSetup(false);
		} else {
			current_attempt = attempt_rtdata;
			Ext.ActionUtility.SafeInvoke(current_attempt, false);
		}
	}
	#endregion
	#endregion
	#region E)ギルドバトル：グロバル戦

	public bool HasGvmLog
	{
		get
		{
			// A log counts as present only when the model exists, logFlg is 1, and logs holds at
			// least one entry.
			if (gvmLogModel == null)
			{
				return false;
			}

			if (gvmLogModel.logFlg != 1)
			{
				return false;
			}
				
			if (gvmLogModel.logs == null)
			{
				return false;
			}

			if (gvmLogModel.logs.Length == 0)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>グロバル戦リザルト情報初期化</summary>
	private void ClearGvmLog()
	{
		gvmLogModel = null;
	}

	/// <summary>グロバル戦リザルト情報取得</summary>
	public GvmLogDetailModel GetGvmLog()
	{
		// Returns the first log entry, or null whenever HasGvmLog is false.
		if (!HasGvmLog)
		{
			return null;
		}

		return gvmLogModel.logs[0];
	}

	/// <summary>グロバル戦リザルト情報チェック</summary>
	/// <param name="whenEnd"></param>
	/// <param name="needLoadingDialog">ロードをする</param>
	/// <param name="forceUpdateInfoBar">必ずアップデートする</param>
	public void CheckGvmNotification(Action whenEnd, bool needLoadingDialog, bool forceUpdateInfoBar)
	{
		GuildManager guildManager = GuildManager.Instance;

		// ギルドに未所属ならスルー
		// または、GVM開催期間中でないならスルー
		if (!guildManager.HasJoined || !UserManager.Instance.IsGvmPeriod())
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		DateTime now = System.DateTime.Now;

		// Throttled to once per minute by local time. A throttled call refreshes the info bar only
		// when forced.
		if (now < nextCheckGvmNotificationTime)
		{
			if (forceUpdateInfoBar)
			{
				GameManager.Instance.UpdateInfoBar();
			}
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		// The next time is set before the request, so a failed request also waits a full minute
		// before the next attempt.
		nextCheckGvmNotificationTime = now.AddMinutes(1);

		Action func = null;

		func = () =>
		{
			// 通信中なら終了
			if (WWWManager.Instance.IsLoading)
			{
				if (forceUpdateInfoBar)
				{
					GameManager.Instance.UpdateInfoBar();
				}
				if (whenEnd != null)
				{
					whenEnd();
				}
				return;
			}

			GuildManager.Instance.RequestGvmGetLog(
				1,
				gvmLog =>
				{
					// On success the stored log is replaced and the info bar is always refreshed,
					// whatever forceUpdateInfoBar says.
					gvmLogModel = gvmLog;

					// オーバーレイ更新
					GameManager.Instance.UpdateInfoBar();

					if (whenEnd != null)
					{
						whenEnd();
					}
				},
				err =>
				{
					// アプリバージョンが更新されていたらタイトルに戻す
					if (err == WWW_ERROR_CODE.VersionUpdated)
					{
						// A version update stops the chain. The return-to-title dialog is shown
						// and whenEnd is not called.
						DialogManager.Instance.Hide(() =>
							{
								DialogManager.Instance.ShowReturnTitleDialog(true);
							});
						return;
					}
						
					if (forceUpdateInfoBar)
					{
						GameManager.Instance.UpdateInfoBar();
					}
					
					if (whenEnd != null)
					{
						whenEnd();
					}
				},
				() =>
				{
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					}
				},
				false);
		};

		func();
	}

	private void CheckHasBecomeMaster(Action whenEnd)
	{
		// When the player has become guild master, a notice is shown. Its close calls
		// FinishBecomeMaster and then continues, so the notice appears only while HasBecomeMaster
		// stays true.
		if (GuildManager.Instance.HasBecomeMaster)
		{
			DialogManager.Instance
			             .ShowSimpleDialog(StringUtility.GUILD_BECOME_MASTER, StringUtility.YES,
									()=>{
										GuildManager.Instance.FinishBecomeMaster();
										
										 Ext.ActionUtility.SafeInvoke(whenEnd);
									}, true, true);
		}
		else
		{
			Ext.ActionUtility.SafeInvoke(whenEnd);
		}
	}

	/// <summary>バトルチケットのチュートリアルの判定</summary>
	public void CheckBattleTicketTutorial(Action whenEnd)
	{
		// The tutorial runs only while extended tutorial 1260 is not cleared and the user holds at
		// least one battle ticket.
		if (!TutorialManager.Instance.IsExtTutorialClear(1260) &&
		    0 < UserManager.Instance.User.VsTicket)
		{
			BattleTicketTutorial(whenEnd);
		}
		else
		{
			Ext.ActionUtility.SafeInvoke(whenEnd);
		}
	}

	#endregion
}

/*
 * Runs single real-time gacha draws and works through the queues of pending premium, package,
 * login-bonus and gacha-mission draws held on MenuManager. Each Check method takes one entry off
 * its queue, optionally confirms it in a dialog, and runs it through RunRTGacha. It then
 * optionally waits on the caller's unit-box check and calls itself again, so whenEnd fires only
 * when the chain stops. RunRTGacha sends the request with the user's current balances, loads the
 * drawn units' asset bundles and plays the cut-in. On error, depending on the code, it returns to
 * the title, reports the error and puts the kind off, or offers a retry.
 */
using Defs;
using Ext;
using System.Collections.Generic;

public static class GachaUtility
{
    /// <summary>
    /// Codes after which RunRTGacha abandons the flow and sends the player back to the title.
    /// </summary>
    public static bool IsFatalError(WWW_ERROR_CODE errorCode)
    {
        return errorCode == WWW_ERROR_CODE.GachaInconsistence
        || errorCode == WWW_ERROR_CODE.GachaCanNotConsume
        || errorCode == WWW_ERROR_CODE.GachaPointFailed
        || errorCode == WWW_ERROR_CODE.GachaFailed
        || errorCode == WWW_ERROR_CODE.GachaLimitCountOver
        ;
    }

    public static void ShowGachaCutin(AssetBundleHelper assetHelper, System.Action whenEnd = null)
    {
        // The cut-in starts only after the unit bundles are loaded.
        LoadUnitAssetBundle(assetHelper, () =>
        {
            OverlayManager.Instance.ShowGachaCutin(whenEnd);
        });
    }

    public static void LoadUnitAssetBundle(AssetBundleHelper assetHelper, System.Action onCompleted = null)
    {
        // Reads the result stored on MenuManager, so it loads the units of whatever draw was
        // stored there last; duplicate unit ids are kept.
        GachaRunResultModel result = MenuManager.Instance.GachaResult;

        List<int> mids = new List<int>();
        for (int i = 0; i < result.units.Length; i++)
        {
            AddUnitModel unit = result.units[i];
            mids.Add(unit.mid);
        }
        // The completion callback hides the current dialog before onCompleted runs. The other
        // callback shows the communicating dialog.
        assetHelper.LoadUnitAssetBundleWithRetry(mids, null
            , () =>
            {
                DialogManager.Instance.Hide(onCompleted);
            }
            , () =>
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            }
        );
    }

    // 未確認のプレミアムガチャがあれば表示する
    public static void CheckPremiumGacha(AssetBundleHelper assetHelper, System.Action whenEnd, bool needToUpdateMission = false, System.Action<System.Action> checkUnitBoxLimit = null)
    {
        // A tutorial or an empty queue ends the chain. With needToUpdateMission, whenEnd is passed
        // to the user mission update as its callback instead of being called directly.
        if (GameManager.Instance.IsPlayTutorial || MenuManager.Instance.PremiumGachas.Count == 0)
        {
            if (needToUpdateMission)
            {
                MenuManager.Instance.UpdateUserMission(whenEnd);
            }
            else if (whenEnd != null)
            {
                whenEnd();
            }
            return;
        }

        // A put-off premium gacha ends the chain without dequeuing, so the remaining entries stay
        // queued and the mission update does not run.
        if (MenuManager.Instance.HasGachaPutOff(GachaKind.Premium))
        {
            whenEnd.SafeInvoke();
            return;
        }

        var pgacha = MenuManager.Instance.PremiumGachas.Dequeue();

        // Entries with a positive lv are shown as rank rewards with that lv; the others are shown
        // as day rewards with their days. The next check runs after the draw and the optional
        // unit-box check, and carries every argument along.
        DialogManager.Instance.ShowPremiumGachaDialog(pgacha.lv > 0 ? GameUtility.PremiumGachaType.Rank : GameUtility.PremiumGachaType.Day, pgacha.lv > 0 ? pgacha.lv : pgacha.days
            , () => {
                RunPremiumGacha(pgacha.id, assetHelper, () =>
                {
                    if (checkUnitBoxLimit != null)
                    {
                        checkUnitBoxLimit(() => {
                            CheckPremiumGacha(assetHelper, whenEnd, needToUpdateMission, checkUnitBoxLimit);
                        });
                    }
                    else
                    {
                        CheckPremiumGacha(assetHelper, whenEnd, needToUpdateMission, checkUnitBoxLimit);
                    }
                });
            }
            , true);
    }

    // 未確認のパッケージガチャがあれば表示
    public static void CheckPackageGacha(AssetBundleHelper assetHelper, bool showDialog, System.Action whenEnd, System.Action<System.Action> checkUnitBoxLimit = null)
    {
        if (GameManager.Instance.IsPlayTutorial || MenuManager.Instance.PackageGachas.Count == 0)
        {
            if (whenEnd != null)
            {
                whenEnd();
            }
            return;
        }

        // Entries are taken from the front of the list.
        int pgachaId = MenuManager.Instance.PackageGachas[0];
        MenuManager.Instance.PackageGachas.RemoveAt(0);
        
        // Recursive calls pass showDialog false and no checkUnitBoxLimit. So only the first draw
        // is confirmed, and only the first is followed by the box check. Package draws have no
        // put-off check.
        if (showDialog)
        {
            DialogManager.Instance.ShowOkDialog(StringUtility.Dialogs.PackageGachaDialog.Title, StringUtility.Dialogs.PackageGachaDialog.Explain, StringUtility.DIALOG_GACHA_YES, () => {
                RunRTGacha(pgachaId, GameUtility.INVALID_MAIL_ID, GachaKind.Market, assetHelper, () =>
                {
                    if (checkUnitBoxLimit != null)
                    {
                        checkUnitBoxLimit(() => {
                            CheckPackageGacha(assetHelper, false, whenEnd);
                        });
                    }
                    else
                    {
                        CheckPackageGacha(assetHelper, false, whenEnd);
                    }
                });
            }, true);
        }
        else
        {
            RunRTGacha(pgachaId, GameUtility.INVALID_MAIL_ID, GachaKind.Market, assetHelper, () =>
            {
                if (checkUnitBoxLimit != null)
                {
                    checkUnitBoxLimit(() => {
                        CheckPackageGacha(assetHelper, false, whenEnd);
                    });
                }
                else
                {
                    CheckPackageGacha(assetHelper, false, whenEnd);
                }
            });
        }
    }

	// ログインボーナスのガチャがあれば表示する
	public static void CheckLoginBonusGacha(AssetBundleHelper assetHelper, bool showDialog, System.Action whenEnd, System.Action<System.Action> checkUnitBoxLimit = null)
	{
		// Works like CheckPackageGacha, but also stops while login-bonus gachas are put off,
		// leaving their entries queued.
		if (GameManager.Instance.IsPlayTutorial || MenuManager.Instance.LoginBonusGachas.Count == 0)
		{
            whenEnd.SafeInvoke();
			return;
		}

        if( MenuManager.Instance.HasGachaPutOff( GachaKind.LoginBonus ) ) {
            whenEnd.SafeInvoke();
            return;
        }

		int pgachaId = MenuManager.Instance.LoginBonusGachas[0];
		MenuManager.Instance.LoginBonusGachas.RemoveAt(0);

		if (showDialog)
		{
			DialogManager.Instance.ShowOkDialog(StringUtility.Dialogs.LoginBonusGachaDialog.Title, StringUtility.Dialogs.LoginBonusGachaDialog.Explain, StringUtility.DIALOG_GACHA_YES, () => {
				RunRTGacha(pgachaId, GameUtility.INVALID_MAIL_ID, GachaKind.LoginBonus, assetHelper, () =>
                {
                    if (checkUnitBoxLimit != null)
                    {
                        checkUnitBoxLimit(() => {
                            CheckLoginBonusGacha(assetHelper, false, whenEnd);
                        });
                    }
                    else
                    {
                        CheckLoginBonusGacha(assetHelper, false, whenEnd);
                    }
                });
			}, true);
		}
		else
		{
			RunRTGacha(pgachaId, GameUtility.INVALID_MAIL_ID, GachaKind.LoginBonus, assetHelper, () =>
            {
                if (checkUnitBoxLimit != null)
                {
                    checkUnitBoxLimit(() => {
                        CheckLoginBonusGacha(assetHelper, false, whenEnd);
                    });
                }
                else
                {
                    CheckLoginBonusGacha(assetHelper, false, whenEnd);
                }
            });
		}
	}

    // ガチャミッションのガチャがあれば表示する
    public static void CheckGachaMissionGacha(AssetBundleHelper assetHelper, bool showDialog, System.Action whenEnd, System.Action<System.Action> checkUnitBoxLimit = null)
    {
        // Works like CheckPackageGacha for gacha-mission draws. A put-off kind ends the chain with
        // its entries left queued.
        if (GameManager.Instance.IsPlayTutorial || MenuManager.Instance.GachaMissionGachas.Count == 0)
        {
            whenEnd.SafeInvoke();
            return;
        }

        if (MenuManager.Instance.HasGachaPutOff(GachaKind.GachaMission))
        {
            whenEnd.SafeInvoke();
            return;
        }

        int gachaId = MenuManager.Instance.GachaMissionGachas[0];
        MenuManager.Instance.GachaMissionGachas.RemoveAt(0);

        if (showDialog)
        {
            DialogManager.Instance.ShowOkDialog(StringUtility.Dialogs.GachaMissionGachaDialog.Title, StringUtility.Dialogs.GachaMissionGachaDialog.Explain, StringUtility.DIALOG_GACHA_YES, () => {
                RunRTGacha(gachaId, GameUtility.INVALID_MAIL_ID, GachaKind.GachaMission, assetHelper, () =>
                {
                    if (checkUnitBoxLimit != null)
                    {
                        checkUnitBoxLimit(() => {
                            CheckGachaMissionGacha(assetHelper, false, whenEnd);
                        });
                    }
                    else
                    {
                        CheckGachaMissionGacha(assetHelper, false, whenEnd);
                    }
                });
            }, true);
        }
        else
        {
            RunRTGacha(gachaId, GameUtility.INVALID_MAIL_ID, GachaKind.GachaMission, assetHelper, () =>
            {
                if (checkUnitBoxLimit != null)
                {
                    checkUnitBoxLimit(() => {
                        CheckGachaMissionGacha(assetHelper, false, whenEnd);
                    });
                }
                else
                {
                    CheckGachaMissionGacha(assetHelper, false, whenEnd);
                }
            });
        }
    }

	// 真・道具召喚ガチャ
	public static void RunPremiumGacha(int gachaId, AssetBundleHelper assetHelper, System.Action whenEnd = null)
	{
		// Premium draws carry no mail.
		RunRTGacha(gachaId, GameUtility.INVALID_MAIL_ID, GachaKind.Premium, assetHelper, whenEnd);
	}

	// メールガチャ
	public static void RunMailGacha(int gachaId, int mailId, AssetBundleHelper assetHelper, System.Action whenEnd = null)
	{
		// Passing a mail id makes RunRTGacha mark that mail's bonus as received on success.
		RunRTGacha(gachaId, mailId, GachaKind.Mail, assetHelper, whenEnd);
	}

	// OSを取得する
	public static GameUtility.OSType GetOsType()
	{
		return GameUtility.GetOSType();
	}

    // ガチャ実行の共通ネットワークパラメータを設定
    public static void SetGachaRunRequestParams(GachaRunRequestParams param)
    {
        // Copies the five balances carried by the request from the current user state. RunRTGacha
        // calls this on every attempt, retries included.
        param.mstone = UserManager.Instance.User.Mstone;
        param.point = UserManager.Instance.User.Point;
        param.coin = UserManager.Instance.User.Coin;
        param.scoin = UserManager.Instance.User.Scoin;
        param.bTicket = UserManager.Instance.User.VsTicket;
    }

    // リアルタイム抽選式ガチャの実行
    private static void RunRTGacha(int gachaId, int mailId, GachaKind gachaKind, AssetBundleHelper assetHelper, System.Action whenEnd)
	{
        // Login-bonus and gacha-mission draws select the RealTtimeNormal id on MenuManager; every
        // other kind selects RealTtime.
        if (gachaKind == GachaKind.LoginBonus || gachaKind == GachaKind.GachaMission)
        {
            MenuManager.Instance.gachaSelectedId = GameUtility.GachaId.RealTtimeNormal;
        }
        else
        {
            MenuManager.Instance.gachaSelectedId = GameUtility.GachaId.RealTtime;
        }

		// Declared before it is assigned so the lambda can call itself from the retry dialog.
		System.Action<bool> runGachaAction = null;
		runGachaAction = (retry) =>
        {
            // One draw per request. mid carries the mail id, or INVALID_MAIL_ID when there is
            // none.
            GachaRunRequestParams param = new GachaRunRequestParams
            {
                osType = (int)GetOsType(),
                gachaType = gachaId,
				gCnt = 1,
                mid = mailId
            };
            SetGachaRunRequestParams(param);

			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

			// The retry flag is passed through with the request.
			MenuManager.Instance.RequestGachaRun(param
				, (res) =>
				{
					if (mailId != GameUtility.INVALID_MAIL_ID)
					{
						MenuManager.Instance.SetMailBonusReceived(mailId, true);
					}

					// whenEnd is handed to the cut-in, so the caller continues only after the
					// cut-in.
					LoadUnitAssetBundle(assetHelper, () =>
					{
                        OverlayManager.Instance.ShowGachaCutin(whenEnd);
					});
				}
				, (errCode) =>
				{
					// The loading dialog is hidden before any error handling.
					DialogManager.Instance.Hide(() =>
					{
						// Fatal codes clear WWWManager and offer only a return to the title;
						// whenEnd is not called.
						if (IsFatalError(errCode))
						{
							WWWManager.Instance.Clear();

							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
							{
								SceneManager.Instance.GoToTitle();
							}, true, true);
						}
						else if(errCode == WWW_ERROR_CODE.GachaNotAvailable || errCode == WWW_ERROR_CODE.GachaNotFound)
						{
							// An unavailable or missing gacha also calls ClearRTGachas. Each
							// branch below hands whenEnd to the dialog it shows.
							WWWManager.Instance.Clear();
							MenuManager.Instance.ClearRTGachas();

							if (mailId != GameUtility.INVALID_MAIL_ID)
							{
								DialogManager.Instance.ShowOkDialog(StringUtility.Mail.GachaNotAvailableTitle, StringUtility.Mail.GachaNotAvailableExplain, StringUtility.OK, whenEnd, true);
							}
							else if (gachaKind == GachaKind.Premium)
							{
								DialogManager.Instance.ShowTutorialDialog(StringUtility.Dialogs.PremiumGachaDialog.Error, GameUtility.DialogPosition.Middle, whenEnd, true);
                                // Putting the kind off makes the matching Check method stop before
                                // its next dequeue.
                                MenuManager.Instance.PutOffGacha(gachaKind);

                            }
                            else if (gachaKind == GachaKind.LoginBonus)
                            {
                                DialogManager.Instance.ShowTutorialDialog(StringUtility.Dialogs.LoginBonusGachaDialog.Error, GameUtility.DialogPosition.Middle, whenEnd, true);
                                MenuManager.Instance.PutOffGacha(gachaKind);
                            }
                            else if (gachaKind == GachaKind.GachaMission)
                            {
                                DialogManager.Instance.ShowTutorialDialog(StringUtility.Dialogs.GachaMissionGachaDialog.Error, GameUtility.DialogPosition.Middle, whenEnd, true);
                                MenuManager.Instance.PutOffGacha(gachaKind);
                            }
                            else
							{
								DialogManager.Instance.ShowOkDialog(StringUtility.Dialogs.MarketDialog.GachaErrorTitle, StringUtility.Dialogs.MarketDialog.GachaErrorExplain, StringUtility.OK, whenEnd, true);
							}
						}
						else if (errCode == WWW_ERROR_CODE.MailBonusAlreadyReceived)
						{
							// The mail is marked received either way. On a retried request the
							// code then shows the fatal dialog and goes to the title; otherwise
							// the flow continues with whenEnd.
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MAIL_GACHA_ALREADY_RECIEVED, StringUtility.YES, () =>
							{
								if (mailId != GameUtility.INVALID_MAIL_ID)
								{
									MenuManager.Instance.SetMailBonusReceived(mailId, true);
								}
								if (retry)
								{
									DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
									{
										SceneManager.Instance.GoToTitle();
									}, true, true);
								}
								else if (whenEnd != null)
								{
									whenEnd();
								}
							}, true, true);
						}
						else
						{
							// Any other error offers a retry that rebuilds the request with fresh
							// balances and passes retry as true.
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errCode, () =>
							{
								runGachaAction(true);
							}, true);
						}
					});
				}
				, retry);
		};
			
		// The first attempt is not a retry.
		runGachaAction(false);
	}
}

/*
 * Tracks which external tutorials the player has cleared and chooses the asset bundles for those
 * still pending. It also sends newly cleared IDs to the server through WWWManager. Cleared IDs
 * live in an in-memory set, seeded by SetExtTutorialHistory and extended by SetExtTutorialClear,
 * which then calls SaveTutorialHistory to wrap RequestSaveTutorialHistory in loading and retry
 * dialogs. The request keeps its callbacks in shared fields, which WWWManager triggers through
 * WWWSuccess and then Complete. FixExtTutorial turns locally saved tutorial flags into IDs and
 * saves them the same way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate {

    #region Callback method

    /// <summary>
    /// Callbacks for the request in flight; each new request overwrites all three. whenSuccess does
    /// not notify the caller itself but arms whenCompleted, so the caller's success action runs
    /// only after WWWSuccess has run and Complete then reports SUCCESS.
    /// </summary>
    private Action<WWWOperation> whenSuccess;
    private Action<WWW_ERROR_CODE> whenFailed;
    private Action whenCompleted;

    #endregion

    #region ManagerAccesser
	private static TutorialManager instance = null;
    public static TutorialManager Instance
    {
        get
        {
            // Looks the manager up on first access and caches it in the static field until
            // OnDestroy clears it.
            if (instance == null)
            {
                instance = GetManager<TutorialManager>();
            }

            return instance;
        }
    }
    #endregion //ManagerAccesser

    /// <summary>
    /// デバッグ出力に使用するタグ名
    /// </summary>
    private readonly string TAG = "TutorialManager";

    /// <summary>
    /// IDs of cleared external tutorials, held only in memory; adding an ID already present has no
    /// effect.
    /// </summary>
    HashSet<int> extTutorialHistory = new HashSet<int>();
	
    protected override void OnDestroy()
    {
        // Clearing the cache makes the next Instance access look the manager up again instead of
        // returning the destroyed object.
        instance = null;
    }

    #region ExtTutorialHistory
    /// <summary>
    /// チュートリアル履歴にIDを追加する
    /// </summary>
    private void AddExtTutorialHistory(int id)
    {
        // 配列から読み込んだチュートリアル履歴をListに移す
        if (!extTutorialHistory.Contains(id))
        {
            extTutorialHistory.Add(id);
        }
    }

    /// <summary>
    /// A null array is ignored; otherwise every ID is merged in without removing earlier ones, so
    /// repeated calls only grow the history.
    /// </summary>
    public void SetExtTutorialHistory(int[] id)
    {
        if (id != null)
        {
            for (int i = 0; i < id.Length; i++)
            {
                AddExtTutorialHistory(id[i]);
            }
        }
    }

    /// <summary>
    /// 呼び出されたタイミングが、そのチュートリアルの想定するタイミングかを判定する
    /// </summary>
    public bool IsExtTutorialClear(int id)
    {
        // When GameManager reports that external tutorials are not played, every ID counts as
        // cleared, so nothing is loaded for them.
        if (!GameManager.Instance.PlayExtTutorial)
        {
            return true;
        }
        return extTutorialHistory.Contains(id);
    }

    /// <summary>
    /// 通常の外部チュートリアルが終了後に呼び出される(チュートリアル履歴を更新)
    /// ヘルプチュートリアルは他でやっているので、ヘルプチュートリアルの時にこの処理が呼び出されるのは、おかしい。
    /// </summary>
    /// <param name="_id">チュートリアルのID</param>
    public void SetExtTutorialClear(int _id, Action _whenEnd)
    {
        // Wraps the single ID so it follows the list overload with isForFix false, which means a
        // failed save offers retry only.
        List<int> id = new List<int>() { _id };

        SetExtTutorialClear(id, _whenEnd);
    }
    public void SetExtTutorialClear(List<int> id, Action _whenEnd, bool isForFix = false)
    {
        // An empty list sends nothing and runs the end callback at once.
        if (id.Count == 0)
        {
            if (_whenEnd != null)
            {
                _whenEnd();
            }
            return;
        }

        // 念の為追加はしておく
        for (int i = 0; i < id.Count; i++)
        {
            // IDs enter the local set before the server save, so IsExtTutorialClear reports them
            // cleared while the request is pending or after it fails.
            AddExtTutorialHistory(id[i]);
        }

        // isForFix is passed on as canCancel and decides whether the retry dialog also offers a
        // way to give up.
        SaveTutorialHistory(id, _whenEnd, isForFix);
    }
    #endregion ExtTutorialHistory

    public static List<int> GetExtTutorialAssetIds(int extTutorialId)
    {
        // A new list is built on each call. An ID without a case falls to default and yields an
        // empty list, so callers get no assets rather than an error.
        var assets = new List<int>();
		
        switch (extTutorialId)
        {
            case 1010:
                assets.Add(10101);
                assets.Add(10102);
                break;
					
            case 1020:
                assets.Add(10201);
                assets.Add(10202);
                break;
					
            case 1030:
                assets.Add(10301);
                break;
					
            case 1040:
                assets.Add(10401);
                break;
					
            case 1050:
                assets.Add(10501);
                break;
					
            case 1051:
                assets.Add(10511);
                assets.Add(10512);
                break;
					
            case 1060:
                assets.Add(10601);
                break;

            case 1070:
                assets.Add(10701);
                assets.Add(10702);
                assets.Add(10703);
                break;

            case 1080:
                assets.Add(10801);
                break;
					
            case 1090:
                assets.Add(10901);
                assets.Add(10902);
                assets.Add(10903);
                break;

            case 1100:
                assets.Add(11001);
                assets.Add(11002);
                assets.Add(11003);
                assets.Add(11004);
                break;
				
            case 1110:
                assets.Add(11101);
                assets.Add(11102);
                break;
				
            case 1120:
                assets.Add(11201);
                assets.Add(11202);
                break;
				
            case 1130:
                assets.Add(11301);
                assets.Add(11302);
                break;
				
            case 1140:
                assets.Add(11401);
                break;

            case 1150:
                assets.Add(11501);
                break;
					
            case 1210:
                assets.Add(12101);
                break;
					
            case 1220:
                assets.Add(12201);
                assets.Add(12301);
                break;
					
            case 1280:
                assets.Add(12801);
                assets.Add(12802);
                assets.Add(12803);
                break;

            case 1290:
                assets.Add(12901);
                assets.Add(12902);
                assets.Add(13001);
                assets.Add(13002);
                break;
				
            case 1310:
                assets.Add(13101);
                assets.Add(13102);
                break;
				
            case 1320:
                assets.Add(13201);
                assets.Add(13202);
                break;
				
            case 1330:
                assets.Add(13301);
                assets.Add(13302);
                assets.Add(13303);
                break;
				
            case 1340:
                assets.Add(13401);
                assets.Add(13402);
                break;

			case 1350:
				assets.Add(13501);
				break;

			case 1360:
				assets.Add(13601);
				break;

			case 1370:
				assets.Add(13701);
				break;

            case 1380:
                assets.Add(13801);
                break;

            case 1390:
                assets.Add(13901);
                break;

            case 1400:
                assets.Add(14001);
                break;

            case 1410:
                assets.Add(14101);
                assets.Add(14102);
                break;

            case 1420:
                assets.Add(14201);
                break;

            case 1430:
                assets.Add(14301);
                break;

            case 1440:
                assets.Add(14401);
                break;

            case 1450:
                assets.Add(14501);
                assets.Add(14502);
                assets.Add(14503);
                assets.Add(14504);
                assets.Add(14505);
                break;

            default:
                break;
        }

        return assets;
    }

    /// <summary>
    /// 初回もしくはVS勇希戦のチュートリアルを読み込む際に呼び出す
    /// </summary>
    public static void LoadFirstTutorialAsset1(WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback)
    {
        int[] assets = new int[] {
            10001,
            10002,
        };
		
        // The two null arguments are passed to TutorialFactory together with mgrTarget and
        // callback.
        TutorialFactory.Instance.LoadTutorialAssetBundles(assets, null, null, mgrTarget, callback);
    }

    /// <summary>
    /// ストーリー開始時に1回
    /// </summary>
    public static void LoadFirstTutorialAsset2(WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback)
    {
        int[] assets = new int[] {
            10003,
            10004,
            10005,
            10006,
            10007,
            10008,
            10009,
        };

        TutorialFactory.Instance.LoadTutorialAssetBundles(assets, null, null, mgrTarget, callback);
    }

    public void LoadExtTutorialAsset(WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback)
    {
		List<int> assets = new List<int>();
        // Only the IDs in this array are considered, and only those not yet cleared add assets.
        // IDs with no case in GetExtTutorialAssetIds add nothing, and when PlayExtTutorial is off
        // an empty array reaches the loader.
        int[] extTutorials = new int[] { 1010, 1020, 1030, 1040, 1050, 1051, 1060, 1070, 1080, 1090, 1100, 1110, 1120, 1130, 1140, 1150, 1210, 1220, 1240, 1250, 1260, 1270, 1280, 1310, 1320, 1330, 1340, 1350, 1360, 1370, 1380, 1390, 1400, 1410, 1420, 1430, 1440 };
        for (int i = 0; i < extTutorials.Length; i++)
        {
            if (!IsExtTutorialClear(extTutorials[i]))
            {
                assets.AddRange(GetExtTutorialAssetIds(extTutorials[i]));
            }
        }

		TutorialFactory.Instance.LoadTutorialAssetBundles(assets.ToArray(), null, null, mgrTarget, callback);
    }

	/// <summary>
	/// 外部チュートリアル進捗の修正処理
	/// </summary>
	/// <param name="_whenEnd"></param>
	public void FixExtTutorial(Action _whenEnd)
	{
		var sm = SaveManager.Instance;

		// 外部チュートリアルの進捗が無ければ、行わない
		if (!sm.IsExtTutorialFlagExist())
		{
			// Without stored flags there is nothing to convert, so the end callback runs at once
			// and nothing is sent or deleted.
			if (_whenEnd != null)
			{
				_whenEnd();
			}
			return;
		}

		// 各フラグを読み込む
		int extTutorialFlag = SaveManager.Instance.LoadExtTutorialFlag();
		// The bit flags are decoded first, then each separate boolean flag appends its own ID, and
		// the whole list goes out as one request.
		var clearExtTutorialIds = FixExtTutorialFlag(extTutorialFlag);
		if (sm.LoadStunTutorialFlag())
		{
			clearExtTutorialIds.Add(1120);
		}

		if (sm.LoadBossTutorialFlag())
		{
			clearExtTutorialIds.Add(1130);
		}

		if (sm.LoadAddAttackTutorialFlag(0))
		{
			clearExtTutorialIds.Add(1140);
		}
		// Badge flags 0 and 1 are read separately and map to different IDs, 1050 and 1051.
		if (sm.LoadBadgeTutorialFlag(0))
		{
			clearExtTutorialIds.Add(1050);
		}
		if (sm.LoadBadgeTutorialFlag(1))
		{
			clearExtTutorialIds.Add(1051);
		}
        
        if (sm.LoadChallengeTutorialFlag())
        {
            clearExtTutorialIds.Add(1250);
        }
        
		// これらのIDをサーバに送信して、送信が完了したらフラグである程度削除しておく
		SetExtTutorialClear(clearExtTutorialIds, () =>
		{
			// Runs only after the save succeeds, or at once when the list is empty. Because
			// isForFix stays false, a failure offers retry without cancel, so the local flags are
			// deleted only once the IDs have been saved.
			SaveManager.Instance.DeleteAllExtTutorial();
			if (_whenEnd != null)
			{
				_whenEnd();
			}
		});
	}

	public List<int> FixExtTutorialFlag(int extTutorialFlag)
	{
		List<int> ret = new List<int>();

		// Each tested bit adds one ID, in the order of the checks, and bits not tested here are
		// ignored. For example, a flag of 66 (2 + 64) yields [1070, 1030], and 0 yields an empty
		// list.
		if (extTutorialFlag != 0)
		{
			// ユニオンのフラグ修正
			if ((extTutorialFlag & 2) != 0)
			{
				ret.Add(1070);
			}

			// 戦略のフラグ修正
			if ((extTutorialFlag & 4) != 0)
			{
				ret.Add(1090);
			}

			// ゴールドアビリティのフラグ修正
			if ((extTutorialFlag & 8) != 0)
			{
				ret.Add(1100);
			}

			// デイリーミッションのフラグ修正
			if ((extTutorialFlag & 32) != 0)
			{
				ret.Add(1260);
			}

			// フィーバーのフラグ修正
			if ((extTutorialFlag & 64) != 0)
			{
				ret.Add(1030);
			}

			// 環境転生のフラグ修正
			if ((extTutorialFlag & 128) != 0)
			{
				ret.Add(1010);
			}

			// 属性エッグのフラグ修正
			if ((extTutorialFlag & 256) != 0)
			{
				ret.Add(1060);
			}

			// 木の実保存のフラグ修正
			if ((extTutorialFlag & 512) != 0)
			{
				ret.Add(1080);
			}

			// 周囲のザワザワのフラグ修正
			if ((extTutorialFlag & 1024) != 0)
			{
				ret.Add(1110);
			}

			// キャラクセットのフラグ修正
			if ((extTutorialFlag & 2048) != 0)
			{
				ret.Add(1240);
			}

			// 木の実回復のフラグ修正
			if ((extTutorialFlag & 16384) != 0)
			{
				ret.Add(1020);
			}

			// 合体環境のフラグ修正
			if ((extTutorialFlag & 32768) != 0)
			{
				ret.Add(1150);
			}

			// SNS機能のフラグ修正
			if ((extTutorialFlag & 65536) != 0)
			{
				ret.Add(1270);
			}

			// 周回のフラグ修正
			if ((extTutorialFlag & 131072) != 0)
			{
				ret.Add(1040);
			}

			// 属性変化のフラグ修正
			if ((extTutorialFlag & 262144) != 0)
			{
				ret.Add(1220);
			}
			// トランス環境のフラグ修正
			if ((extTutorialFlag & 524288) != 0)
			{
				ret.Add(1210);
			}
		}
		
		return ret;
	}

    #region communication

    /// <summary>
    /// 送信する関数　リトライと送られてきたときの処理行わない
    /// </summary>
    public void SaveTutorialHistory(List<int> id, Action _whenEnd, bool canCancel)
    {
        // Declared as null first so the lambda can refer to itself. The retry buttons call
        // attempt(true), which makes RequestSaveTutorialHistory call WWWManager.Retry instead of
        // building a new operation.
        Action<bool> attempt = null;
        attempt = (isRetry) =>
        {
            RequestSaveTutorialHistory(id, () =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    if (_whenEnd != null)
                    {
                        _whenEnd();
                    }
                });
            }, (WWW_ERROR_CODE errorCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    // With canCancel, the retry dialog gets a second action that ends the flow
                    // through _whenEnd without a successful save. Otherwise another attempt is the
                    // only way out of a failure.
                    if (canCancel)
                    {
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE,
                            StringUtility.COMMUNICATION_GO_RETRY,
                            errorCode,
                            () =>
                            {
                                attempt(true);
                            },
                            () =>
                            {
                                if (_whenEnd != null)
                                {
                                    _whenEnd();
                                }
                            },
                            true
                        );
                    }
                    else
                    {
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE,
                            StringUtility.COMMUNICATION_GO_RETRY,
                            errorCode,
                            () =>
                            {
                                attempt(true);
                            },
                            true
                        );
                    }
                });
            }, () =>
            {
                // Passed as whenStartOperation, so the loading dialog appears on the first attempt
                // and on every retry.
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            }, isRetry);
        };

        attempt(false);
    }

    private void RequestSaveTutorialHistory(List<int> ids,
        Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed,
        Action whenStartOperation, bool retry)
    {
        whenSuccess = (WWWOperation op) =>
        {
            whenCompleted = () =>
            {
                if (_whenSuccess != null)
                {
                    _whenSuccess();
                }
            };
        };
        whenFailed = (WWW_ERROR_CODE errorCode) =>
        {
            if (_whenFailed != null)
            {
                _whenFailed(errorCode);
            }
        };

        WWWManager mgr = WWWManager.Instance;
        // A retry still installs the fresh callbacks above, but skips building an operation: it
        // runs the start action, then WWWManager.Retry with this manager.
        if (retry)
        {
            // リトライ
            if (whenStartOperation != null)
            {
                whenStartOperation();
            }
            mgr.Retry(this);
            return;
        }

        // This manager is passed as both arguments, matching the two delegate interfaces it
        // implements.
        WWWSaveTutorialHistoryOperation op = WWWManager.GetOperation<WWWSaveTutorialHistoryOperation>(this, this);

        // パラメータセット
        op.SetParam(ids);

        // 送信
        mgr.SetOperation(op);

        // 通信中ダイアログ等呼ぶならここ
        if (whenStartOperation != null)
        {
            // The start action runs after the operation is queued and before StartOperations, so
            // the loading dialog is up before sending begins.
            whenStartOperation();
        }

        // 送信開始
        mgr.StartOperations(this);
    }

    /// <summary>
    /// On SUCCESS only whenCompleted is consulted, and it is set only once WWWSuccess has run
    /// whenSuccess; any other result hands the error code to whenFailed.
    /// </summary>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // 通信開始時に、startWWWAPIメソッドで渡した成功時と失敗時のデリゲートが呼ばれる
        if (rCode == WWW_RESULT.SUCCESS)
        {
            // 渡されたデリゲートがあれば呼ぶ、nullならスルー
            if (whenCompleted != null)
            {
                // The callback is copied and the fields cleared before it is invoked. This way a
                // callback that starts a new request, such as a retry, keeps the callbacks it sets
                // instead of having them wiped afterwards.
                Action temp = whenCompleted;
                ClearCallback();
                temp();
            }
        }
        else
        {
            // 渡されたデリゲートがあれば呼ぶ、nullならスルー
            if (whenFailed != null)
            {
                Action<WWW_ERROR_CODE> temp = whenFailed;
                ClearCallback();
                temp(errorCode);
            }
        }
    }

    public void WWWSuccess(WWWOperation op, Action whenEnd)
    {
        if (whenSuccess != null)
        {
            // Clearing here also drops whenFailed; the only callback left afterwards is the
            // whenCompleted that temp(op) sets.
            Action<WWWOperation> temp = whenSuccess;
            ClearCallback();
            temp(op);
        }

        // WWWManager's whenEnd runs after the success callback, whether or not one was set.
        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    public void WWWFailed(WWWOperation op)
    {

    }

    public void WWWCancel(WWWOperation op)
    {

    }

    private void ClearCallback()
    {
        whenSuccess = null;
        whenFailed = null;
        whenCompleted = null;
    }

    #endregion

    public void ShowTutorial(int tutorialId, Action whenEnd)
    {
        // On a true result the ID is saved as cleared and whenEnd runs after the save. On false,
        // whenEnd runs at once and nothing is recorded.
        DialogManager.Instance.ShowTutorialImages(GetExtTutorialAssetIds(tutorialId), false, GameUtility.DialogPosition.Middle, (bool result) =>
        {
            // 成功時にチュートリアルフラグの更新
            if (result)
            {
                Instance.SetExtTutorialClear(tutorialId, whenEnd);
            }else if (whenEnd != null)
            {
                whenEnd();
            }
        }, false, true);
    }
}

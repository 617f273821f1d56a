/*
 * Each Request method wraps one server call and follows the same pattern. It assigns the shared
 * fields whenSuccess and failedCallBack on this MenuManager, then either calls WWWManager.Retry or
 * builds a typed operation, sets its parameters, queues it and starts it with this object as
 * delegate. When a response arrives, the whenSuccess handler parses it with GetVals and applies
 * its effects to UserManager, SaveManager or local caches. It then stores the caller's callback in
 * successCallback instead of invoking it directly. Because the handler fields are shared, starting
 * another request before one finishes replaces its handlers. The file ends with two id sets,
 * favorite units and new units, which are loaded lazily from saved data and written back after
 * every change.
 */
using System;
using UnityEngine;
using Ext;
using System.Collections.Generic;
using System.Linq;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// Fetches the server's explore state and rewrites every saved explore slot from it. Afterward
	/// it clears the saved restore flag, which other explore requests set on certain errors.
	/// </summary>
	public void RestoreExplore(Action<ExploreGetStateResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		// Handlers are assigned before the operation starts, so a response can never arrive
		// without them.
		whenSuccess = (op) =>
		{
			var ret = op.GetVals <ExploreGetStateResultModel>();

			// Slots are numbered from 1, so index i maps to seq i + 1. Only the first matching
			// eTab entry that can be restored is saved. For example, if eTab holds only restorable
			// seq 2, slot 2 is saved from it and slots 1, 3 and the rest are saved empty.
			for (int i = 0; i < GameUtility.EXPLORE_NUM_MAX; i++)
			{
				var seq = i + 1;
				bool isFind = false;

				if (ret.eTab != null)
				{
					foreach (var e in ret.eTab)
					{
						// An entry with the right seq that cannot be restored is treated as
						// absent, so its slot ends up saved as empty.
						if (e.seq != seq || !e.CanRestore) continue;

						SaveManager.Instance.SaveExplore(e);
						isFind = true;
						break;
					}
				}

				// 見つけらんない場合は空っぽにしちゃう。
				if (!isFind)
				{
					// A null eTab leaves isFind false for every slot, so all slots are saved
					// empty.
					var empty = ExploreStateModel.Empty;
					empty.seq = seq;
					SaveManager.Instance.SaveExplore(empty);
				}
			}
			// This runs only after every slot has been rewritten, so the flag is cleared only once
			// local slots match the server.
			SaveManager.Instance.SaveRestoreExplore(false);
			
			if(_whenSuccess != null)
			{
				// The caller's callback is deferred into successCallback rather than called here,
				// leaving the moment of invocation to whoever runs successCallback.
				successCallback = 
					() => 
					{
						_whenSuccess(ret);
					};
			}
			
		};
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) => 
				{ 
					_whenFailed(errCode); 
				};
		}
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWExploreGetStateOperation>(this, this);
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}

	}

	/// <summary>
	/// Starts an explore for the given slot and unit. The caller's model is updated in place with
	/// the server's end time and hash, and the push notification is scheduled from its Index and
	/// hour.
	/// </summary>
	public void RequestExploreGo(ExploreStateModel model, Action<ExploreGoResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		whenSuccess = (op) =>
		{
			var ret = op.GetVals <ExploreGoResultModel>();

			// The hash stored here is what RequestExploreAcquire later sends back to claim this
			// explore, and gFlg 0 marks it as not yet acquired.
			model.endAt = ret.endAt;
			model.hash = ret.hash;
			model.gFlg = 0;
			
			// プッシュ通知スケジュール
			PushNotificationManager.Instance.ScheduleExplore(model.Index, model.hour);

			if(_whenSuccess != null)
			{
				successCallback = 
					() => 
					{
						_whenSuccess(ret);
					};
			}
			
		};
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) => 
				{ 
					// Only ExploreFailed sets the restore flag, so local slots can be rebuilt
					// later through RestoreExplore. Other errors just reach the caller.
					if(errCode == WWW_ERROR_CODE.ExploreFailed)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					_whenFailed(errCode); 
				};
		}
		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWExploreGoOperation>(this, this);
			//含まれているパラメータ
			var p = new ExploreGoRequestParams();
			// The request carries only the slot number, the duration and the unit id. The end time
			// comes back from the server.
			p.seq = model.seq;
			p.hour = model.hour;
			p.muid = model.muid;
			reqOp.SetParams(p);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Claims a finished explore, sets model.gFlg to 1 and applies the rewards. The server's coin,
	/// point and ticket values replace the local ones as totals rather than being added to them.
	/// </summary>
	public void RequestExploreAcquire(ExploreStateModel model, Action<ExploreAcquireResultModel, int, int, int[]> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		whenSuccess = (op) =>
		{
			var ret = op.GetVals <ExploreAcquireResultModel>();

			model.gFlg = 1;

			//所持コイン数
			var userMan = UserManager.Instance;
			userMan.SetCoin(ret.coin);

			//所持ポイント数
			userMan.SetPoint(ret.point);

			//バトルチケット
			userMan.SetVsTicket(ret.bTicket);

			//経験値と、レベルの差分。更新前の値を取得
			UnitModel unit = userMan.User.GetUnit(ret.muid);
			// The diffs are computed before the unit's values are overwritten. For example, Lv 5
			// to 7 and Exp 100 to 160 give levelDiff 2 and expDiff 60. If the unit is not found,
			// both stay 0.
			int levelDiff = 0;
			int expDiff = 0;
			if (unit != null)
			{
				levelDiff = ret.lv - unit.Lv;
				unit.Lv = ret.lv;

				expDiff = ret.exp - unit.Exp;
				unit.Exp = ret.exp;
			}

			//ユニット追加
			foreach (var r in ret.explore)
			{
				// Reward entries whose unit has muid 0 carry no unit and are skipped. Each real
				// unit is also registered in the book and marked new through NewUnitAdd.
				if (r.unit.muid != 0)
				{
					userMan.User.AddUnit(r.unit);
					r.unit.IsNew = userMan.IsNewUnit(r.unit.mid);
					userMan.UpdateBook(r.unit.mid, GameUtility.BookStatus.Geted);
					NewUnitAdd(r.unit.muid);
				}
			}

			// ミッションクリア保存
			if (ret.misClear != null)
			{
				// Every cleared mission gets the same achieved time, taken from the server clock
				// WWWManager.Now rather than the device clock.
				var achievedMissions = new UserAchievedMisModel[ret.misClear.Length];
				for (var i = 0; i < achievedMissions.Length; i++)
				{
					achievedMissions[i] = new UserAchievedMisModel(ret.misClear[i],
						GameUtility.ParseDate(WWWManager.Instance.Now));
				}

				userMan.AchieveMission(achievedMissions);
			}


			if(_whenSuccess != null)
			{
				successCallback = 
					() => 
					{
						// The arguments go out as expDiff first and levelDiff second, matching the
						// int, int slots of the callback signature in that order.
						_whenSuccess(ret, expDiff, levelDiff, ret.misClear);
					};
			}
			
		};
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) => 
				{
					// All five acquire-specific error codes set the restore flag so that local
					// explore slots can be resynced, and the caller is still notified afterward.
					if(errCode == WWW_ERROR_CODE.FailedUnitLv)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					else if (errCode == WWW_ERROR_CODE.ExploreDataNotFound)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					else if (errCode == WWW_ERROR_CODE.ExploreAlreadyDone)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					else if (errCode == WWW_ERROR_CODE.ExploreNowProcessing)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					else if (errCode == WWW_ERROR_CODE.ExploreAcquireFailed)
					{
						SaveManager.Instance.SaveRestoreExplore(true);
					}
					_whenFailed(errCode); 
				};
		}
		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWExploreAcquireOperation>(this, this);

            //含まれているパラメータ
            ExploreAcquireRequestParams p = new ExploreAcquireRequestParams();
			// The hash must be the one saved from RequestExploreGo for this seq.
			p.seq = model.seq;
			p.hash = model.hash;
			reqOp.SetParams(p);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Fetches a secret code without changing any local state. The result is parsed only when a
	/// success callback exists.
	/// </summary>
	public void RequestGetSecretCode(Action<SecretCodeResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
    {
		var manager = WWWManager.Instance;

		whenSuccess = (op) =>
		{
			if (_whenSuccess != null)
			{
				var ret = op.GetVals<SecretCodeResultModel>();

				successCallback =
					() =>
					{
						_whenSuccess(ret);
					};
			}
		};

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWGetSecretCodeOperation>(this, this);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Sends mData to obtain a code for moving to another device. If _whenSuccess is null,
	/// whenSuccess is left as it was.
	/// </summary>
	public void RequestGetMdCode(string mData, Action<MdCodeGetResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			whenSuccess = (op) =>
			{
				var ret = op.GetVals<MdCodeGetResultModel>();

				successCallback =
					() =>
					{
						_whenSuccess(ret);
					};
			};
		}

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWGetMdCodeOperation>(this, this);
			reqOp.SetParams(mData);
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Checks a device-move code for the given user id. No local state changes.
	/// </summary>
	public void RequestCertifyMdCode(int userId, string mdCode, Action<CertifyMdCodeResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			whenSuccess = (op) =>
			{
				var res = op.GetVals<CertifyMdCodeResultModel>();

				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			};
		}

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWCertifyMdCodeOperation>(this, this);
			//含まれているパラメータ
			var reqParams = new CertifyMdCodeRequestParams();
			reqParams.userId = userId;
			reqParams.mCode = mdCode;
			reqOp.SetParams(reqParams);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Performs the device move using the user id, the code and the hash.
	/// </summary>
	public void RequestMoveDevice(int userId, string mdCode, string hash, Action<MoveDeviceResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			whenSuccess = (op) =>
			{
				var res = op.GetVals<MoveDeviceResultModel>();

				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			};
		}

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWMoveDeviceOperation>(this, this);
			//含まれているパラメータ
			var reqParams = new MoveDeviceRequestParams();
			reqParams.userId = userId;
			reqParams.mCode = mdCode;
			reqParams.hash = hash;
			reqOp.SetParams(reqParams);

			// The timeout is set on this operation only, before it is queued.
			reqOp.Timeout = 60f;

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	//デイリーくじ引き報酬受取り
	public void RequestReceiveSlateReward(int reId, Action<ReceiveSlateRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		if(_whenSuccess != null)
        {
			// All state updates live inside this handler, so they run only when a success callback
			// was supplied.
			whenSuccess = (op) =>
			{
				var res = op.GetVals<ReceiveSlateRewardResultModel>();
				var userMan = UserManager.Instance;
				var user = userMan.User;

				// The server returns absolute balances, so each setter overwrites the local value
				// rather than adding to it.
				userMan.SetCoin(res.coin);
				userMan.SetPoint(res.point);
				userMan.SetStone(res.mstone);
				userMan.SetVsTicket(res.bTicket);
				user.StaDrug = res.staDrug;
				user.ApDrug = res.apDrug;
				user.MonMax = res.monMax;

				if (res.unit != null)
				{
					// The new-unit check runs before AddUnit, so it reflects whether this mid was
					// already known.
					res.unit.IsNew = userMan.IsNewUnit(res.unit.mid);
					userMan.UpdateBook(res.unit.mid, GameUtility.BookStatus.Geted);
					user.AddUnit(res.unit);
					NewUnitAdd(res.unit.muid);
				}

				// デイリーくじ引きシート履歴を保存
				userMan.AddSlateReHis(reId);

				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			};
		}
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) => 
				{ 
					_whenFailed(errCode); 
				};
		}
		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWReceiveSlateRewardOperation>(this, this);
            //含まれているパラメータ
            reqOp.SetParams(reId);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	//「コメントを書いてプレゼント」報酬受取り
	public void RequestReceiveGift(Action<ReceiveGiftResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		whenSuccess = (op) =>
		{
			// Prisms are set to the server total, and Reviews gets its lowest bit set while all
			// other bits are kept.
			var ret = op.GetVals <ReceiveGiftResultModel>();

			//所持プリズム数
			UserManager.Instance.SetStone(ret.mstone);

			//レビュー済みフラグをON
			UserManager.Instance.User.Reviews |= 1;

			if(_whenSuccess != null)
			{
				successCallback = 
					() => 
					{
						_whenSuccess(ret);
					};
			}
			
		};
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) => 
				{ 
					_whenFailed(errCode); 
				};
		}
		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWReceiveGiftOperation>(this, this);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Carries no result data. The caller's Action is stored directly as successCallback once the
	/// server confirms.
	/// </summary>
	public void RequestAppendCollaboReward(int clb, int sub, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
    {
		var manager = WWWManager.Instance;

		whenSuccess = (op) =>
		{
			if (_whenSuccess != null)
			{
				successCallback = _whenSuccess;
			}
		};

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWAppendCollaboRewardOperation>(this, this);
			reqOp.SetParams(clb, sub);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Recommended units are cached per gacha id. A valid cache hit calls _whenSuccess at once and
	/// returns, so no dialog is shown and no request is made. ignoreCache forces a network fetch.
	/// </summary>
	public void RequestGachaGetRecommendUnit(GameUtility.GachaId gachaId, Action<GachaGetRecommendUnitResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry, bool ignoreCache = false)
	{
		// キャッシュの有効性をチェック
		if (!ignoreCache && cacheRequestGachaGetRecommendUnit.IsValid(gachaId))
		{
			if (_whenSuccess != null)
			{
				var ret = cacheRequestGachaGetRecommendUnit.cache;
				_whenSuccess(ret);
			}
			return;
		}

		var manager = WWWManager.Instance;

		//成功
		whenSuccess = (op) =>
		{
			// Each response refreshes the cache with an expiry one minute after the server time.
			var ret = op.GetVals<GachaGetRecommendUnitResultModel>();
			// キャッシュ
			cacheRequestGachaGetRecommendUnit.Set(gachaId, ret, WWWManager.Instance.Now.AddMinutes(1));
			
			successCallback = 
				() =>
				{
					// The loading dialog shown before the request is hidden first, and the
					// caller's callback runs only after Hide completes. Failure follows the same
					// order.
					DialogManager.Instance.Hide(()=>
					{
						_whenSuccess.SafeInvoke(ret);
					});
				};
			
		};
		
		//失敗
		failedCallBack = 
			(errCode) => 
			{
				DialogManager.Instance.Hide(()=>
				{
					_whenFailed.SafeInvoke(errCode); 
				});
			};
			
		// The dialog appears before Retry or the new operation, including on retries, and both
		// handlers hide it.
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			
		//リトライ
		if(retry)
		{
			manager.Retry(this);
		}
		//オペレーションを作成。
		else
		{
			var reqOp = WWWManager.GetOperation<WWWGachaGetRecommendUnitOperation>(this, this);
			//含まれているパラメータ
			reqOp.SetParams(gachaId);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	public void RequestGachaProbLineUp(
		GameUtility.GachaId gachaId, int bonusType, Action<GachaProbModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		//成功
		whenSuccess = (op) =>
		{
			var ret = op.GetVals<GachaProbModel>();

			successCallback = 
				() =>
				{
					DialogManager.Instance.Hide(()=>
					{
						_whenSuccess.SafeInvoke(ret);
					});
				};
			
		};
		
		//失敗
		failedCallBack = 
			(errCode) => 
			{
				DialogManager.Instance.Hide(()=>
				{
					_whenFailed.SafeInvoke(errCode); 
				});
			};
			
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		//リトライ
		if(retry)
		{
			manager.Retry(this);
		}
		//オペレーションを作成。
		else
		{
			//含まれているパラメータ
			var reqOp = WWWManager.GetOperation<WWWGachaProbLineUpOperation>(this, this);
			// The gacha id enum goes to the server as its int value along with the bonus type.
			reqOp.SetParams((int)gachaId, bonusType);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Claims a mission reward, applies the new totals and units, records the reward dungeon and
	/// marks the mission received with the server's received time.
	/// </summary>
	public void RequestReceiveMissionReward(int missionId, string achievedAt, bool isContinuous, Action<MissionReceiveRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		if(_whenSuccess != null)
        {
			// As in the slate reward, these updates happen only when _whenSuccess is non-null.
			whenSuccess = (op) =>
			{
				var res = op.GetVals<MissionReceiveRewardResultModel>();
				var userMan = UserManager.Instance;
				var user = userMan.User;

				userMan.SetCoin(res.coin);
				userMan.SetPoint(res.point);
				userMan.SetStone(res.mstone);
				userMan.SetVsTicket(res.bTicket);
				user.StaDrug = res.staDrug;
				user.ApDrug = res.apDrug;
				user.MonMax = res.monMax;

				if (res.unit != null)
                {
					foreach (var unit in res.unit)
					{
						unit.IsNew = userMan.IsNewUnit(unit.mid);
						userMan.UpdateBook(unit.mid, GameUtility.BookStatus.Geted);
						user.AddUnit(unit);
						NewUnitAdd(unit.muid);
					}
				}

				// The local mission count is recalculated only after the received record is
				// stored, so the count includes this mission.
				userMan.AddRewardDungeon(res.rDungId);
				
				UserManager.Instance.ReceiveMissionReward(new UserReceivedMisModel(missionId, res.received, achievedAt));
				
				RenewalMissionCount();

				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			};
		}
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) =>
				{
					if (errCode == WWW_ERROR_CODE.MissionAlreadyReceived
					    || errCode == WWW_ERROR_CODE.MissionAlreadyReceivedDung
					    || errCode == WWW_ERROR_CODE.MissionAlreadyExpiredDung)
					{
						// For these three errors the mission is still marked received locally,
						// using the current server time because no received time came back, and
						// the count is renewed before the caller is told.
						UserManager.Instance.ReceiveMissionReward(new UserReceivedMisModel(missionId, GameUtility.ParseDate(WWWManager.Instance.Now), achievedAt));
						RenewalMissionCount();
					}

					_whenFailed(errCode); 
				};
		}
		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWMissionReceiveRewardOperation>(this, this);
			reqOp.SetParams(missionId, achievedAt, isContinuous);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// ミッションのユーザ状況を取得する
	/// </summary>
	public void RequestMissionUser(MissionListType listType, Action<MissionUserResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;
		
		if(_whenSuccess != null)
		{
			whenSuccess = (op) =>
			{
				var res = op.GetVals<MissionUserResultModel>();
				// Only the All list replaces the user's stored missions. Other list types just
				// pass the result on.
				if (listType == MissionListType.All)
				{
					UserManager.Instance.UpdateMission(res.mission, false);
				}
				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			};
		}
		
		if(_whenFailed != null)
		{
			failedCallBack = 
				(errCode) =>
				{
					_whenFailed(errCode); 
				};
		}

		
		
		if(retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWMissionUserOperation>(this, this);
			reqOp.Setup(listType);
			
			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// マーケット購入一覧（お得パックなど）
	/// </summary>
	public void RequestMarketGetList(GameUtility.AgeType ageType, Action<PackageGetListResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		whenSuccess = (op) =>
		{
			var res = op.GetVals<PackageGetListResultModel>();
			if (res != null)
			{
				// A null result leaves the previous market cache untouched, yet _whenSuccess is
				// still called with null.
				marketListCache = res.items;
			}

			successCallback =
				() =>
				{
					_whenSuccess(res);
				};
		};

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed.SafeInvoke(errCode);
				};
		}

		// The loading dialog is shown here, but neither handler in this method calls Hide.
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWPackageGetListOperation>(this, this);
			reqOp.SetParams(ageType);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// ログインボーナススタミナ回復
	/// </summary>
	public void RequestLoginBonusStaminaRecover(Action<LoginBonusStaminaRecoverModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		var manager = WWWManager.Instance;

		// Applies a login-bonus stamina recovery. Stamina is recovered only when sta is positive.
		whenSuccess = (op) =>
		{
			var res = op.GetVals<LoginBonusStaminaRecoverModel>();
			if (0 < res.sta)
			{
				UserManager.Instance.RecoverStamina(res.sta);
			}

			if (!string.IsNullOrEmpty(res.time))
			{
				// The parsed Time goes into memory, while the raw time string is saved. Both
				// happen only when the string is non-empty, otherwise the earlier values remain.
				loginBonusStaminaTime = res.Time;

				SaveManager.Instance.SaveLoginBonusStamina(res.time);
			}

			if (_whenSuccess != null)
			{
				successCallback =
					() =>
					{
						_whenSuccess(res);
					};
			}
		};

		if (_whenFailed != null)
		{
			failedCallBack =
				(errCode) =>
				{
					_whenFailed(errCode);
				};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			var reqOp = WWWManager.GetOperation<WWWReceiveLoginBonusStaminaRecoverOperation>(this, this);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// Wraps the stamina request with a loading dialog, a result dialog and a retry dialog that can
	/// repeat indefinitely.
	/// </summary>
	public void RequestLoginBonusStaminaRecoverWithRetry(System.Action onComplete)
	{
		// attempt is declared as null first so that the lambda can refer to itself from the retry
		// button.
		System.Action<bool> attempt = null;
		attempt = (isRetry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, true, false, false);
			RequestLoginBonusStaminaRecover(
				(res) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// onComplete runs only after the OK of the success dialog for the Success
						// or Updated status. For Done, the wait message closes with no callback,
						// and any other status shows nothing.
						if (res.Status == LoginBonusStaminaRecoverStatus.Success || res.Status == LoginBonusStaminaRecoverStatus.Updated)
						{
							var message = string.Format(
								StringUtility.Dialogs.LoginBonusStaminaRecoverDialog.SuccessTemplate,
								StringUtility.GetHour(GetNextLoginBonusStaminaRecoverTime(res.Time).Hour));
							DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, onComplete, true, true);
						}
						else if (res.Status == LoginBonusStaminaRecoverStatus.Done)
						{
							var message = string.Format(
								StringUtility.Dialogs.LoginBonusStaminaRecoverDialog.NeedWaitTemplate,
								StringUtility.GetHour(GetNextLoginBonusStaminaRecoverTime(res.Time).Hour));
							DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, null, true, true);
						}
					});
				}, (errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
						{
							// A retry passes true, so RequestLoginBonusStaminaRecover calls
							// WWWManager.Retry instead of building a new operation.
							attempt(true);
						}, null, true);
					});

				}, isRetry);
		};


		// The first attempt builds a fresh operation.
		attempt(false);
	}

	/// <summary>
	/// Fetches tutorial gacha data. It follows the same show-and-hide loading dialog pattern as the
	/// other gacha requests.
	/// </summary>
	public void RequestGetTutorialGacha(int gachaId, int bonusType, Action<TutorialGachaProbModel> _whenSuccess,
		Action<WWW_ERROR_CODE> _whenFailed, bool retry)
    {
		var manager = WWWManager.Instance;

		whenSuccess = (op) =>
		{
			var ret = op.GetVals<TutorialGachaProbModel>();

			successCallback =
				() =>
				{
					DialogManager.Instance.Hide(() =>
					{
						_whenSuccess.SafeInvoke(ret);
					});
				};

		};

		failedCallBack =
			(errCode) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					_whenFailed.SafeInvoke(errCode);
				});
			};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		//リトライ
		if (retry)
		{
			manager.Retry(this);
		}
		//オペレーションを作成。
		else
		{
			var reqOp = WWWManager.GetOperation<WWWGetTutorialGachaOperation>(this, this);
			reqOp.SetParams(gachaId, bonusType);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	public void RequestSaveTutorialGacha(int gachaId, int bonusType,
		int mid, int mLv, int mSLv, int badgeId, int badgeLv,
		Action<SaveTutorialGachaResponseModel> _whenSuccess,
		Action<WWW_ERROR_CODE> _whenFailed, bool retry)
    {
		var manager = WWWManager.Instance;

		whenSuccess = (op) =>
		{
			var ret = op.GetVals<SaveTutorialGachaResponseModel>();
			var newUnit = ret.unit;
			var userMan = UserManager.Instance;

			// プリズム数の更新
			userMan.SetStone(ret.mstone);

			// ミッション状況の更新
			userMan.UpdateGachaMissionHistory(ret.gachaMission);

			// The drawn unit goes through the same steps as the other rewards: a new check, a book
			// update, AddUnit and NewUnitAdd.
			newUnit.IsNew = userMan.IsNewUnit(newUnit.mid);
			userMan.UpdateBook(newUnit.mid, GameUtility.BookStatus.Geted);
			userMan.User.AddUnit(newUnit);
			NewUnitAdd(newUnit.muid);

			successCallback =
				() =>
				{
					DialogManager.Instance.Hide(() =>
					{
						_whenSuccess.SafeInvoke(ret);
					});
				};

		};

		failedCallBack =
			(errCode) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					_whenFailed.SafeInvoke(errCode);
				});
			};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		//リトライ
		if (retry)
		{
			manager.Retry(this);
		}
		//オペレーションを作成。
		else
		{
			var reqOp = WWWManager.GetOperation<WWWSaveTutorialGachaOperation>(this, this);
			// The fields, including the fixed tutorial value 1100 and the OS type, go to the
			// server as one params object.
			var reqParams = new SaveTutorialGachaRequestParams()
			{
				osType = (int)GachaUtility.GetOsType(),
				gachaId = gachaId,
				bonusType = bonusType,
				tutorial = 1100,
				mid = mid,
				mLv = mLv,
				mSLv = mSLv,
				badgeId = badgeId,
				badgeLv = badgeLv
			};

			reqOp.SetParams(reqParams);

			manager.SetOperation(reqOp);
			manager.StartOperations(this);
		}
	}

	/******************************************************
	* API終了フェーズ
	******************************************************/

	#region FavoriteUnit

	public void LoadFavoriteUnit()
	{
		// The saved favorites are read only once. Later calls reuse the in-memory model.
		if(favoriteUnitModel == null)
		{
			var uids = SaveManager.Instance.LoadFavoriteUnit();
			favoriteUnitModel = new FavoriteUnitModel(uids);
		}
	}
	
	/// <summary>
	/// Before the first load there is nothing to write, so this returns early.
	/// </summary>
	void SaveFavoriteUnit()
	{
		if (favoriteUnitModel == null) return;
		SaveManager.Instance.SaveFavoriteUnit(favoriteUnitModel.Uids);
	}
	
	public FavoriteUnitModel GetFavoriteUnitModel()
	{
		if (favoriteUnitModel == null) LoadFavoriteUnit();
		return favoriteUnitModel;
	}
	
	public bool FavoriteUnitContains(int uid)
	{
		var model = GetFavoriteUnitModel();
		return model.Contains(uid);
	}
	
	public void FavoriteUnitAdd(int uid)
	{
		var model = GetFavoriteUnitModel();
		
		// Every add or remove immediately saves the whole id list.
		model.Add(uid);
		
		SaveFavoriteUnit();
	}
	
	public void FavoriteUnitRemove(int uid)
	{
		var model = GetFavoriteUnitModel();
		model.Remove(uid);
		SaveFavoriteUnit();
	}

	#endregion

	#region

	//新ユニット
	public void LoadNewUnit()
	{
		if(newUnitModel == null)
		{
			// The new-unit ids are loaded through MenuUtility but saved through
			// SaveManager.SaveNewUnit.
			var uids = MenuUtility.LoadNewUnit();
			newUnitModel = new NewUnitModel(uids);
		}
	}
	
	void SaveNewUnit()
	{
		if (newUnitModel == null) return;
		SaveManager.Instance.SaveNewUnit(newUnitModel.Uids);
	}
	
	NewUnitModel GetNewUnitModel()
	{
		if (newUnitModel == null) LoadNewUnit();
		return newUnitModel;
	}
	
	public bool NewUnitContains(int uid)
	{
		var model = GetNewUnitModel();
		return model.Contains(uid);
	}
	
	/// <summary>
	/// This is called by the reward handlers above for each received unit. Each call saves the full
	/// list.
	/// </summary>
	public void NewUnitAdd(int uid)
	{
		var model = GetNewUnitModel();
		
		model.Add(uid);
		
		SaveNewUnit();
	}
	
	public void NewUnitRemove(int uid)
	{
		var model = GetNewUnitModel();
		model.Remove(uid);
		
		SaveNewUnit();
	}
	#endregion
}

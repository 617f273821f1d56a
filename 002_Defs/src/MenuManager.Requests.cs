/*
 * Sends the menu's server requests and applies their results to the local user state. Each Request
 * method stores a whenSuccess handler that updates UserManager and related fields from the parsed
 * response, and optionally a failedCallBack. It then either asks WWWManager to retry or builds,
 * queues and starts a new operation. WWWManager first calls WWWSuccess, which runs whenSuccess
 * once and may store successCallback, and later calls Complete, which clears all three callback
 * fields before invoking the success or failure one. Each field holds one handler, so starting a
 * new request replaces the handlers of any request still waiting. The reward, achievement and
 * real-time data requests can answer from a time-limited cache without touching the network.
 */
using System;
using UnityEngine;
using Ext;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// Restores the last real-time data request time and merges the cognomens and emblems kept in
	/// saved data into the current state before mail is loaded.
	/// </summary>
	private void LoadUserRTData() {
		lastRTDataCheckedAt = SaveManager.Instance.LoadLastUserRtDataRequestTime();

		var surplusModel = SaveManager.Instance.LoadUserCognomen();
		AddCognomen(surplusModel); // あまり分を保存

		var surplusEmblems = SaveManager.Instance.LoadUserEmblem();
		AddEmblems(surplusEmblems); // あまり分を保存


		LoadMail ();
	}

	void Update() {

		// Guerrilla and MP timers advance only while the Menu scene is active, so they stay
		// paused in every other scene.
		if (SceneManager.Instance.Scene == SceneName.Menu) {
			UpdateGuerrilla();
			MpManager.Instance.Update(Time.deltaTime);
		}
	}

	/// <summary>
	/// Called when an operation finishes. whenSuccess is copied and nulled before it runs, so it
	/// fires at most once, and a new request started from inside it keeps its own handler. It
	/// usually only stores successCallback, which Complete invokes later. whenEnd runs afterwards
	/// whether or not a handler was set.
	/// </summary>
	public void WWWSuccess(WWWOperation op, System.Action whenEnd) {

		// 成功時に確実に処理されるように
		if (whenSuccess != null) {
			var action = whenSuccess;
			whenSuccess = null;
			action(op);
		}

		if (whenEnd != null) {
			whenEnd();
		}
	}

	/// <summary>
	/// Nothing is done here; in this class failures reach callers only through Complete, which
	/// invokes failedCallBack.
	/// </summary>
	public void WWWFailed(WWWOperation op) {
	}

	public void WWWCancel(WWWOperation op) {
	}

	/// <summary>
	/// Resets all three handler slots so a finished request leaves none behind for the next one.
	/// </summary>
	private void ClearCallback() {
		whenSuccess = null;
		successCallback = null;
		failedCallBack = null;
	}

	/// <summary>
	/// Reports the final result of a request run. The slots are cleared before the stored action
	/// runs, so a follow-up request started by that action keeps the handlers it installs. When no
	/// matching callback exists, the slots are still cleared.
	/// </summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {

		if (rCode == WWW_RESULT.Success) {
			if (successCallback != null) {
				var action = successCallback;

				// 処理前にクリア
				ClearCallback();

				action();
			}
			else {
				ClearCallback();
			}
		}
		else {
			if (failedCallBack != null) {
				var action = failedCallBack;

				// 処理前にクリア
				ClearCallback();

				action(errorCode);
			}
			else {
				ClearCallback();
			}
		}
	}

	public void PlayMusic(int bgmId_) {

		// Returning early when the id matches avoids asking SoundManager to play the same id
		// again.
		if (this.bgmId == bgmId_)
			return;

		this.bgmId = bgmId_;

		SoundManager.Instance.PlayMusic(bgmId);
	}

	/// <summary>
	/// Fetches the user record. The user and info bar are refreshed inside whenSuccess, before
	/// successCallback hands the same model to the caller, so the caller sees the updated state.
	/// </summary>
	public void RequestUserGet(System.Action<LoadUserModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<LoadUserModel>();

			UserManager.Instance.UpdateUser(res);
			GameManager.Instance.UpdateInfoBar();

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		// A retry rebuilds only the handlers above with the new arguments and hands this delegate
		// to WWWManager.Retry, so no operation is created or queued here.
		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWUserOperation>(this, this);
		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Sends a composite request for parameters.baseUid and its materialUids. The parameters and
	/// the response are kept in compositeRequest and compositeResult so they can be read later.
	/// </summary>
	public void RequestComposite(CompositeRequestParams parameters, System.Action<CompositeResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		compositeRequest = parameters;

		whenSuccess = (op) => {
			var res = op.GetVals<CompositeResultModel>();
			compositeResult = res;

			UserManager.Instance.SetCoin(res.coin);

			var unit = UserManager.Instance.User.GetUnit(parameters.baseUid);

			// The response carries deltas for experience, level and SLv, which are added: Lv 10
			// with upLv 2 becomes 12. SubAttrExp, by contrast, is replaced with the server value.
			unit.Exp += res.upExp;
			unit.Lv += res.upLv;
			unit.SLv += res.upSlv;

			unit.SubAttrExp = res.aAttrExp;

			// Material units are removed from the user; a null materialUids array means there is
			// nothing to remove.
			if (parameters.materialUids != null) {
				for (int i = 0; i < parameters.materialUids.Length; i++) {

					var matUid = parameters.materialUids[i];

					// matUidのユニットを消してしまう
					UserManager.Instance.User.LostUnit(matUid);
				}
			}

			// Badges are rebuilt from the response. Clearing first means a null badges list leaves
			// the unit with none, and adding copies keeps the unit from sharing badge objects with
			// the response.
			unit.Badges.Clear();

			if (res.badges != null) {
				for (int i = 0; i < res.badges.Count; i++) {
					var badge = res.badges[i];

					unit.Badges.Add(badge.Copy());
				}
			}

			unit.EquipBadges = res.equipBadges;
			unit.ExtSlot = res.extSlot;

			// Drops the base unit from the new-unit set that gacha and bonus requests add to
			// through NewUnitAdd.
			NewUnitRemove(parameters.baseUid);

			if (res.jewels != null) {
				for (int i = 0; i < res.jewels.Count; i++) {
					var jewel = res.jewels[i];
					UserManager.Instance.User.SetJewel(jewel);
				}
			}

			// UpdateFilter(true) runs after all unit changes so that it sees the final unit set.
			UserManager.Instance.UpdateFilter(true);

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWCompositeOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// evolutionBaseUnit is reset before sending, so a request that fails does not leave the
	/// previous run's base unit visible.
	/// </summary>
	public void RequestEvolution(EvolutionRequestParams parameters, System.Action<EvolutionResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		evolutionRequest = parameters;
		evolutionBaseUnit = null;

		whenSuccess = (op) => {
			var userManager = UserManager.Instance;
			var user = userManager.User;

			var res = op.GetVals<EvolutionResultModel>();
			// The new-unit flag is read before the evolved unit is added to the user or recorded
			// in the book below.
			res.units[0].IsNew = UserManager.Instance.IsNewUnit(res.units[0].mid);
			evolutionResult = res;

			// GetCurrent supplies the baseUid used for the deck and favorite transfer. The base
			// unit object is captured before LostUnit removes it, so callers can still show what
			// was evolved.
			var param = evolutionRequest.GetCurrent();
			evolutionBaseUnit = user.GetUnit(param.baseUid);

			user.Deck.ReplaceUnit(param.baseUid, res.units[0].muid);

			// Favorite status moves from the base unit's id to the evolved unit's muid.
			if (FavoriteUnitContains(param.baseUid)) {
				FavoriteUnitRemove(param.baseUid);
				FavoriteUnitAdd(res.units[0].muid);
			}

			// Every model's base and material units are removed, not just those of the current
			// entry.
			for (int i = 0; i < evolutionRequest.Models.Count; i++) {
				var model = evolutionRequest.Models[i];
				user.LostUnit(model.baseUid);

				foreach (var matUid in model.materialUids)
					user.LostUnit(matUid);
			}

			// Result units pair with evolutionRequest.Models by index, so each new unit takes the
			// subAttrExp of the model at the same position; res.units must not be longer than
			// Models.
			for (int i = 0; i < res.units.Length; i++) {
				var newUnit = res.units[i];
				newUnit.attrExps = evolutionRequest.Models[i].subAttrExp;

				var unit = UnitModel.GetUnitModel(newUnit, false);
				user.AddUnit(unit);

				userManager.UpdateBook(unit.Id, GameUtility.BookStatus.Geted);
			}

			UserManager.Instance.UpdateFilter(true);

			foreach (var jewel in res.jewels) {
				UserManager.Instance.User.SetJewel(jewel);
			}

			userManager.SetCoin(res.coin);

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWEvolutionOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Awakening replaces one base unit with res.units. awakenBaseUnit is cleared before sending
	/// and captured in the handler before the base unit is removed.
	/// </summary>
	public void RequestAwaken(AwakenRequestParam parameters, System.Action<AwakenResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		awakenRequest = parameters;
		awakenBaseUnit = null;

		whenSuccess = (op) => {
			var userManager = UserManager.Instance;
			var user = userManager.User;

			var res = op.GetVals<AwakenResultModel>();
			res.units.IsNew = UserManager.Instance.IsNewUnit(res.units.mid);
			awakenResult = res;

			awakenBaseUnit = user.GetUnit(awakenRequest.baseUid);

			user.Deck.ReplaceUnit(awakenRequest.baseUid, res.units.muid);

			if (FavoriteUnitContains(awakenRequest.baseUid)) {
				FavoriteUnitRemove(awakenRequest.baseUid);
				FavoriteUnitAdd(res.units.muid);
			}

			var newUnit = res.units;
			// The new unit inherits SubAttrExp from the base unit, so this lookup must stay ahead
			// of user.LostUnit(awakenRequest.baseUid) below, which removes that unit.
			newUnit.attrExps = user.GetUnit(awakenRequest.baseUid).SubAttrExp;

			var unit = UnitModel.GetUnitModel(newUnit, false);
			user.AddUnit(unit);

			userManager.UpdateBook(unit.Id, GameUtility.BookStatus.Geted);

			// The base and material units are removed only after the new unit has been added and
			// its book entry updated.
			user.LostUnit(awakenRequest.baseUid);

			foreach (var matUid in awakenRequest.materialUids)
				user.LostUnit(matUid);

			UserManager.Instance.UpdateFilter(true);

			foreach (var jewel in res.jewels) {
				UserManager.Instance.User.SetJewel(jewel);
			}

			ClearSkillCount();

			userManager.SetCoin(res.coin);

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWAwakenOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Sells the units in parameters.uids. The coin and scoin totals come from the response, and
	/// each listed unit is removed locally.
	/// </summary>
	public void RequestSell(SellRequestParams parameters, System.Action<SellResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<SellResultModel>();

			UserManager.Instance.SetCoin(res.coin);
			UserManager.Instance.SetScoin(res.scoin);

			foreach (var uid in parameters.uids)
				UserManager.Instance.User.LostUnit(uid);

			UserManager.Instance.UpdateFilter(true);

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};
		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWSellOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Converts the units in parameters.uids to jewels: the units are removed and each returned
	/// jewel is stored. The caller's handler is run through SafeInvoke from Ext.
	/// </summary>
	public void RequestJewelize(JewelizeRequestParams parameters, System.Action<JewelizeResultModel> whenSuccess_, System.Action<WWW_ERROR_CODE> whenFailed_, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<JewelizeResultModel>();

			foreach (var uid in parameters.uids)
				UserManager.Instance.User.LostUnit(uid);

			UserManager.Instance.UpdateFilter(true);

			foreach (var jewel in res.jewels) {
				UserManager.Instance.User.SetJewel(jewel);
			}

			if (whenSuccess_ != null) {
				successCallback = () => {
					whenSuccess_.SafeInvoke(res);
				};
			}
		};
		if (whenFailed_ != null) {
			failedCallBack = (errCode) => {
				whenFailed_(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWMakeJewelOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Runs a gacha draw and stores the result in gachaResult. Currency, ticket and gacha-mission
	/// totals are replaced from the response rather than adjusted locally.
	/// </summary>
	public void RequestGachaRun(GachaRunRequestParams parameters, System.Action<GachaRunResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<GachaRunResultModel>();
			gachaResult = res;

			var userManager = UserManager.Instance;
			userManager.SetStone(res.mstone);
			userManager.SetPoint(res.point);
			userManager.SetVsTicket(res.bTicket);
			userManager.SetCoin(res.coin);
			userManager.SetScoin(res.scoin);
			userManager.UpdateGachaMissionHistory(res.gachaMission);

			foreach (var newUnit in res.units) {
				// Each unit's IsNew is read before UpdateBook marks it obtained and before the
				// unit is added. Its muid then goes into the new-unit set.
				newUnit.IsNew = userManager.IsNewUnit(newUnit.mid);
				userManager.UpdateBook(newUnit.mid, GameUtility.BookStatus.Geted);

				userManager.User.AddUnit(newUnit);

				NewUnitAdd(newUnit.muid);
			}

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWGachaRunOperation>(this, this);
		op.SetParams(parameters);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// The server returns the new stamina, and the cost is deducted locally: one stamina drug when
	/// useDrug is true, otherwise the fixed stone cost COST_RECOVER_STAMINA_STONE. useDrug is sent
	/// as 1 or 0.
	/// </summary>
	public void RequestRecoverStamina(bool useDrug, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<RecoverStaminaModel>();

			UserManager.Instance.RecoverStamina(res.sta);
			if (useDrug) {
				UserManager.Instance.ConsumeStaDrug();
			}
			else {
				UserManager.Instance.ConsumeStone(GameUtility.COST_RECOVER_STAMINA_STONE);
			}

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess();
				};
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWRecoverStaminaOperation>(this, this);
		op.SetParameters(useDrug ? 1 : 0);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// The server supplies the new box capacity, while the fixed stone cost
	/// COST_EXT_MONSTER_BOX_STONE is subtracted locally.
	/// </summary>
	public void RequestExtMonsterBox(System.Action<ExtMonsterBoxResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<ExtMonsterBoxResultModel>();

			UserManager.Instance.SetMonMax(res.monMax);
			UserManager.Instance.ConsumeStone(GameUtility.COST_EXT_MONSTER_BOX_STONE);

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWExtMonsterBoxOperation>(this, this);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Passes the response through unchanged; no local state is updated.
	/// </summary>
	public void RequestBattleGetUsers(System.Action<BattleGetUsersResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<BattleGetUsersResultModel>();

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWBattleGetUsersOperation>(this, this);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// page is forwarded to the operation, and the response is passed through without touching
	/// local state.
	/// </summary>
	public void RequestBattleGetRanking(int page, System.Action<BattleGetRankingResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<BattleGetRankingResultModel>();

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWBattleGetRankingOperation>(this, this);
		op.SetParams(page);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	public void RequestBattleGetReward(System.Action<BattleRewardResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		// A valid cache entry answers synchronously and returns before any handler slot is
		// overwritten, so a request already waiting keeps its callbacks. _whenFailed is never
		// called on this path.
		if (cacheRequestBattleGetReward.IsValid) {
			if (_whenSuccess != null)
				_whenSuccess (cacheRequestBattleGetReward.cache);
			return;
		}

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			// The cache expiry is measured from WWWManager's Now, so a response received at server
			// time T is served from the cache until T plus one minute.
			var res = op.GetVals<BattleRewardResultModel>();

			// battle/getRewardの結果はキャッシュしない。
			// battle/doneを呼んだ際に現れたフラグを基にキャッシュしているので、
			// 古いデータで報酬フラグが立っている、を防止(見落としはある)
			// とはいえデータの通知が1分遅いのはよくないので、
			// 報酬の有無の確認"のみ"のリクエストは1分のキャッシュを行う
			cacheRequestBattleGetReward.Set (res, WWWManager.Instance.Now.AddMinutes (1));

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWBattleGetRewardOperation>(this, this);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Follows the pattern of RequestBattleGetReward, with its own one-minute cache for class
	/// rewards.
	/// </summary>
	public void RequestClassGetReward(System.Action<ClassRewardResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		if (cacheRequestClassGetReward.IsValid) {
			if (_whenSuccess != null)
				_whenSuccess (cacheRequestClassGetReward.cache);
			return;
		}

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<ClassRewardResultModel>();

			// battle/getRewardの結果はキャッシュしない。
			// battle/doneを呼んだ際に現れたフラグを基にキャッシュしているので、
			// 古いデータで報酬フラグが立っている、を防止(見落としはある)
			// とはいえデータの通知が1分遅いのはよくないので、
			// 報酬の有無の確認"のみ"のリクエストは1分のキャッシュを行う
			cacheRequestClassGetReward.Set (res, WWWManager.Instance.Now.AddMinutes (1));

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWClassGetRewardOperation>(this, this);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Follows the same pattern with a separate guild cache, and parses BattleRewardResultModel
	/// just as the battle reward request does.
	/// </summary>
	public void RequestGuildGetReward(System.Action<BattleRewardResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		if (cacheRequestGuildGetReward.IsValid) {
			if (_whenSuccess != null)
				_whenSuccess (cacheRequestGuildGetReward.cache);
			return;
		}

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<BattleRewardResultModel>();

			// battle/getRewardの結果はキャッシュしない。
			// battle/doneを呼んだ際に現れたフラグを基にキャッシュしているので、
			// 古いデータで報酬フラグが立っている、を防止(見落としはある)
			// とはいえデータの通知が1分遅いのはよくないので、
			// 報酬の有無の確認"のみ"のリクエストは1分のキャッシュを行う
			cacheRequestGuildGetReward.Set (res, WWWManager.Instance.Now.AddMinutes (1));

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res);
				};
			}
		};

		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWGuildGetRewardOperation>(this, this);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Only successCallback is set, so the new name is stored locally in Complete, after the server
	/// accepts it and before the caller's handler runs.
	/// </summary>
	public void RequestChangeName(string name, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		successCallback = () => {
			UserManager.Instance.SetName(name);
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		if(_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWChangeNameOperation>(this, this);
		op.SetParams(name);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Has no retry path: each call either returns from the achievement cache or sends a new
	/// operation. whenWWWStart runs only when a network request is actually made.
	/// </summary>
	public void UpdateUserAchivement(System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, System.Action whenWWWStart) {

		// requestTime is taken before sending, so the next request's Setup receives the time this
		// one was issued, not the time its response arrived.
		DateTime requestTime = WWWManager.Instance.Now;

		if (wwwRequestCacheUserAchievement.IsValid) {
			if (_whenSuccess != null) _whenSuccess ();
			return;
		}

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<UserAchievementModel>();

			wwwRequestCacheUserAchievement.Set(res, WWWManager.Instance.Now.AddMinutes(GameUtility.CACHE_TIME_ACHIEVEMENT));
			lastAchievementRequestTime = requestTime;
			// acvs is replaced only by a non-empty array. A null or empty response keeps the
			// achievements already held, while the cache and the timestamp still advance.
			if (res != null) {
				if (res.acvs != null) {
					if (res.acvs.Length > 0) {
						acvs = res.acvs;
					}
				}
			}

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess();
				};
			}
		};
		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed (errCode);
			};
		}

		if (whenWWWStart != null) {
			whenWWWStart ();
		}

		var requestParam = WWWManager.GetOperation<WWWUserAchievementOperation>(this, this);
		// Setup receives the previous request time, because lastAchievementRequestTime is updated
		// only in the success handler.
		requestParam.Setup(lastAchievementRequestTime);
		manager.SetOperation(requestParam);
		manager.StartOperations(this);
	}

	// @param timeout  0以下ならWWWのデフォが使われる。本当に必要な時のみ。
	private void RequestUserRTData(UserRTDataRequestParams parameters, System.Action<UserRTDataModel, bool> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, System.Action whenStart, float timeout, bool retry) {

		// The cache is checked against parameters.GetTime(). The bool passed to _whenSuccess is
		// true for a cached answer and false for a fresh one.
		if (wwwRequestCacheUserRTData.IsValid(parameters.GetTime())) {
			if (_whenSuccess != null) _whenSuccess (wwwRequestCacheUserRTData.cache, true);
			return;
		}

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {
			var res = op.GetVals<UserRTDataModel>();

			// The entry expires CACHE_TIME_MAIL minutes after the current server time.
			wwwRequestCacheUserRTData.Set(parameters.GetTime(), res, WWWManager.Instance.Now.AddMinutes(GameUtility.CACHE_TIME_MAIL));

			if (_whenSuccess != null) {
				successCallback = () => {
					_whenSuccess(res, false);
				};
			}
		};
		if (_whenFailed != null) {
			failedCallBack = (errCode) => {
				_whenFailed(errCode);
			};
		}

		// whenStart runs on both the retry path and the new-operation path, but not on a cache
		// hit.
		if (whenStart != null) {
			whenStart ();
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		var op = WWWManager.GetOperation<WWWUserRTDataOperation>(this, this);
		op.SetParams(parameters);

		// A timeout of zero or less leaves the operation's own default in place.
		if (timeout > 0f) {
			op.Timeout = timeout;
		}

		manager.SetOperation(op);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Claims the bonus attached to mail mailId, applies every granted resource, unit and reward
	/// dungeon to local state, and then marks the mail as claimed.
	/// </summary>
	public void RequestBonusReceive(int mailId, System.Action<BonusReceiveResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		var manager = WWWManager.Instance;

		whenSuccess = (op) => {

			// Any exception while the response is applied is logged and ends in a dialog whose OK
			// button returns to the title scene. successCallback is then never set, so Complete
			// only clears the slots and the caller's success handler does not run.
			try {
				var res = op.GetVals<BonusReceiveResultModel>();

				var userManager = UserManager.Instance;
				var user = userManager.User;

				userManager.SetCoin(res.coin);
				userManager.SetScoin(res.scoin);

				userManager.SetPoint(res.point);
				userManager.SetStone(res.mstone);
				userManager.SetVsTicket(res.bTicket);

				userManager.User.StaDrug = res.staDrug;
				userManager.User.ApDrug = res.apDrug;
				userManager.User.MonMax = res.monMax;

				GuildManager.Instance.User.avblBPoint = res.avblBPoint;

				if (res.units != null) {
					for (int i = 0; i < res.units.Length; i++) {
						var newUnit = res.units [i];
						user.AddUnit (newUnit);

						newUnit.IsNew = userManager.IsNewUnit (newUnit.mid);
						userManager.UpdateBook (newUnit.mid, GameUtility.BookStatus.Geted);

						NewUnitAdd (newUnit.muid);
					}
				}

				userManager.AddRewardDungeon (res.rDungId);

				// offered = 1 marks the mail as claimed and SaveMails(true) stores it; a mailId
				// not in mails is ignored.
				if (mails.ContainsKey (mailId)) {
					mails [mailId].mail.offered = 1;
					// セーブ
					SaveMails (true);
				}

				if (_whenSuccess != null) {
					successCallback = () => {
						_whenSuccess(res);
					};
				}
			}
			catch (Exception e) {
				SaveManager.Instance.SaveErrorLog (TAG, string.Format ("RequestBonusReceiveError mailId:{0}\nStackTrace: {1}", mailId.ToString (), e.StackTrace), WWW_ERROR_CODE.FileException);
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.FILE_ACCESS_ERROR_MESSAGE,
						StringUtility.OK,
						() => {
							SceneManager.Instance.GoToTitle(null);
						}, true, true);
				});
			}
		};
		if(_whenFailed != null) {
			// Server errors also update the mail. Already-received codes set offered to 1 and
			// expired codes set it to 2, both saved before the caller's handler runs; other codes
			// change nothing. This marking happens only when a _whenFailed handler was passed.
			failedCallBack = (errCode) => {
                // エラー時の処理
                if (errCode == WWW_ERROR_CODE.MailBonusAlreadyReceived ||
				    errCode == WWW_ERROR_CODE.MailBonusAlreadyReceivedDung) {
                    if (mails.ContainsKey(mailId)) {
                        mails[mailId].mail.offered = 1;

                        // セーブ
                        SaveMails(true);
                    }
                } else if (errCode == WWW_ERROR_CODE.MailBonusAlreadyExpired ||
				           errCode == WWW_ERROR_CODE.MailBonusAlreadyExpiredDung) {

                    // 期限切れのエラーの場合
                    if (mails.ContainsKey(mailId)) {
                        mails[mailId].mail.offered = 2;

                        // セーブ
                        SaveMails(true);
                    }
                }
				_whenFailed(errCode);
			};
		}

		if (retry) {
			manager.Retry(this);
			return;
		}

		WWWBonusReceiveOperation op = WWWManager.GetOperation<WWWBonusReceiveOperation>(this, this);
		op.SetParams(mailId);

		manager.SetOperation(op);
		manager.StartOperations(this);
	}
}

#region using

using System;
using System.Collections.Generic;

#region SS

using UnityEngine;

#endregion SS

#endregion using


/// <summary>
/// インゲージムのお
/// </summary>
public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// 初期化時の種別（挙動）切り分け用
	/// </summary>
	private enum InitializeType
	{
		/// <summary>
		/// 常に
		/// </summary>
		EveryTime,
		/// <summary>
		/// 起動してから初めて
		/// </summary>
		FirstTime,
		/// <summary>
		/// タイトルから抜けた後
		/// </summary>
		AfterTitle,
	}

	/// <summary>
	/// 帰るべき場所に帰るためのステート指定
	/// </summary>
	public enum JumpState
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		None,
		/// <summary>
		/// 大部屋一覧もしくはトップへ
		/// </summary>
		BackToCoopRootOrTitle,
		/// <summary>
		/// キック！
		/// </summary>
		Kicked,
		/// <summary>
		/// タイトルへ！
		/// </summary>
		BackToTitle,
	}

	/// <summary>
	/// 更新タイプ
	/// </summary>
	public enum LastPackageUpdateType
	{
		/// <summary>
		/// タブで更新
		/// </summary>
		ForTab,

		/// <summary>
		/// 強制更新
		/// </summary>
		ForButton,

		/// <summary>
		/// 種別数
		/// </summary>
		Num
	}

	/// <summary>
	/// その他タブを開く時に直接出す画面（UITabController がタブの引数で渡す）
	/// </summary>
	public enum EtcTopViewType
	{
		Mail = 1,
		Slate = 2,
		Mission = 5,
		UserInfo = 6,
	}

	/// <summary>
	/// 更新タイプ（交換所・ダンジョン開放）
	/// </summary>
	public enum LastTradeEventType
	{
		/// <summary>
		/// タブで更新(交換所用)
		/// </summary>
		TradeForTab,

		/// <summary>
		/// タブで更新(ダンジョン開放)
		/// </summary>
		ReleaseDungeonForTab,

		/// <summary>
		/// 強制更新(交換所用)
		/// </summary>
		TradeForButton,

		/// <summary>
		/// 強制更新(ダンジョン開放)
		/// </summary>
		ReleaseDungeonForButton,

		/// <summary>
		/// 種別数
		/// </summary>
		Num
	}

	/// <summary>
	/// Mps the stat ok action.
	/// </summary>
	/// <param name="res">受け取りレスポンス.</param>
	private void MpStatOkAction(MpStatusModel res, Action whenKick_ = null)
	{
		if (res.Validate())
		{
			MpManager.Instance.mp_status = res;
			// Only the InRoom and Waiting statuses with a nonzero event keep the joined event id.
			// Every other outcome below clears it to 0.
			if (res != null && res.event_id != 0 && (res.status == MpPlayStat.InRoom || res.status == MpPlayStat.Waiting))
			{
				SaveManager.Instance.SaveMyJoinedEventId(res.event_id);
			}
			else if (whenKick_ != null && MpManager.Instance.mp_status.status == MpPlayStat.Kicked && MpManager.Instance.event_id == SaveManager.Instance.LoadMyJoinedEventId()) //追い出されずにキックされていた場合
			{
				whenKick_();
				SaveManager.Instance.SaveMyJoinedEventId(0);
			}
			else
			{
				SaveManager.Instance.SaveMyJoinedEventId(0);
			}
			MpRtMemberModel me = MpFactory.Instance.rt_member;
			me.uid = WWWManager.Instance.Uid;
			me.name = UserManager.Instance.User.Name;
			me.Complete = res.complete;
			MpManager.Instance.SetMe(me, true);
			
			if (!isMpInitialized)
			{
				OnMpInitialize();
			}
			// Matching preparation ends once the status is missing, outside matching or Waiting.
			// For any other status the flags stay set, and MpRoomStatOkAction settles them later.
			if (matchingPreparing)
			{
				MpStatusModel mpStat = MpManager.Instance.mp_status;
				if (mpStat == null)
				{
					matchingPreparing = false;
					matchingEntered = false;
					SaveMatchingEntered();
				}
				else if (MpUtility.IsOutOfMatching(mpStat.status))
				{
					matchingPreparing = false;
					matchingEntered = false;
					SaveMatchingEntered();
				}
				else if (mpStat.status == MpPlayStat.Waiting)
				{
					// マッチング受付中
					matchingPreparing = false;
					matchingEntered = false;
					SaveMatchingEntered();
				}
				else
				{
					// マッチング受付できてない
				}
			}
		}
	}

	/// <summary>
	/// マルチプレイの地域ステータス取得リクエスト
	/// リクエスト側はこれだけ叩いておけば連打防止、キャッシュ情報返却をやっていることになる.
	/// </summary>
	private void RequestMpRoomStat(Action<MpRoomStatusModel> whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, Action whenStart_, float timeout, bool retry)
	{
		// A valid cache answers synchronously; whenStart_ and failure handling are skipped in that
		// case.
		if (cacheRequestMpRoomStatus.IsValid)
		{
			whenSuccess_?.Invoke(cacheRequestMpRoomStatus.cache);
		}
		else
		{
			WWWManager www = WWWManager.Instance;

			// These callbacks are stored in fields, so a new request replaces the callbacks of any
			// request still pending.
			whenSuccess = (op) => MpRoomStatOkAction(op, whenSuccess_);
			failedCallBack = (errCode) =>
			{
				if (WWWManager.IsNeedBackToTitleOrCoopTop(errCode))
				{
					// Kicked errors pass true to LeaveRoom. Other back-to-title errors pass false.
					MpManager.Instance.LeaveRoom(errCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
				}
				Ext.ActionUtility.SafeInvoke(whenFailed_, errCode);
			};

			// リクエスト実行開始時の挙動.
			Ext.ActionUtility.SafeInvoke(whenStart_);

			// 処理開始
			if (retry)
			{
				www.Retry(this);
				return;
			}

			WWWMpRoomStatusOperation operation = WWWManager.GetOperation<WWWMpRoomStatusOperation>(this, this);
			// Zero or a negative timeout keeps the operation's default.
			if (0 < timeout)
			{
				operation.Timeout = timeout;
			}

			www.SetAndStartOperation(operation, this);
		}
	}

	/// <summary>
	/// Mps the stat ok action.
	/// 受け取りレスポンス.
	/// </summary>
	/// <param name="op">通信情報.</param>
	/// <param name="whenSuccess_">正常終了した時の挙動セット処理. </param>
	private void MpRoomStatOkAction(WWWOperation op, Action<MpRoomStatusModel> whenSuccess_ = null)
	{
		MpRoomStatusModel res = op.GetVals<MpRoomStatusModel>();
		// Cache the response for 30 seconds of server time. Until then RequestMpRoomStat answers
		// from the cache without a request.
		cacheRequestMpRoomStatus.Set(res, WWWManager.Instance.Now.AddSeconds(30));

		MpManager.Instance.roomStat = res;
		if (matchingPreparing)
		{
			matchingPreparing = false;
			MpRoomStatusModel roomStat = MpManager.Instance.roomStat;
			if (roomStat == null || roomStat.room == null)
			{
				matchingEntered = false;
				SaveMatchingEntered();
			}
			else
			{
				if (roomStat.room.isAutoMatching)
				{
					// 自動マッチング
					matchingEntered = false;
					SaveMatchingEntered();
				}
				else
				{
					// 手動マッチング
					matchingEntered = true;
					SaveMatchingEntered();
				}
			}
		}
		bool find = false;
		if (res.members != null)
		{
			for (int i = 0; i < res.members.Length; i++)
			{
				if (res.members[i].uid == WWWManager.Instance.Uid)
				{
					MpManager.Instance.selectedYellId = res.members[i].yell;
					MpManager.Instance.FixSelectedYellZeroID();
					find = true;
				}
				MpUtility.OnUpdateRoomStatusMemberInfo(res.members[i]);
			}
		}
		// A response without the player among its members (no room, or no members) is only
		// reported; successCallback is still set below, so whenSuccess_ runs for it.
		if (!find)
		{
			Debug.LogError("Could not find self in res.members.");
		}

		// whenSuccess_ is wrapped into successCallback rather than called directly. It then runs
		// at a later point with the same response object that was cached.
		if (whenSuccess_ != null)
		{
			successCallback = () =>
			{
				whenSuccess_(res);
			};
		}
	}

	/// <summary>
	/// チュートリアルガチャによるレアリティ抽選が実行済みかどうか.
	/// </summary>
	/// <value><c>true</c> if decided; otherwise, <c>false</c>.</value>
	public bool TutorialGachaDecided
	{
		get { return tutorialGachaDecided; }
		set { tutorialGachaDecided = value; }
	}

	/// <summary>
	/// チュートリアル用ガチャを抽選する.
	/// </summary>
	/// <returns>The tutorial gacha.</returns>
	/// <param name="gachaProb">Gacha prob.</param>
	public UnitModel LotteryTutorialGacha(TutorialGachaProbModel gachaProb)
	{
		// Drop any unit left over from an earlier draw first, so each draw leaves exactly one unit
		// under TutorialUnitUid.
		RemoveTutorialGachaUnit();
		int probAll = 0;
		for (int i = 0; i < gachaProb.units.Length; ++i)
		{
			probAll += gachaProb.units[i].prob;
		}
		// Random.Range(int, int) excludes its upper bound, so value falls in 0..probAll-1. The
		// loop below picks the first unit whose running subtraction falls below zero.
		// Example: probs {50, 50} give value 0..99; values 0..49
		// pick the first unit and 50..99 pick the second.
		int value = UnityEngine.Random.Range(0, probAll);
		TutorialGachaProbUnitModel currentUnit = null;
		for (int i = 0; i < gachaProb.units.Length; ++i)
		{
			value -= gachaProb.units[i].prob;
			if (value < 0)
			{
				currentUnit = gachaProb.units[i];
				break;
			}
		}
		// If no unit's running subtraction falls below zero, for example when units is empty,
		// currentUnit stays null and this dereference throws.
		int mid = currentUnit.mid;
		int unitUid = TutorialUnitUid;
		int lv = currentUnit.LotteryLv();
		int sLv = currentUnit.LotterySLv();
		List<BadgeModel> badgeList = new List<BadgeModel>();
		int[] existBadgeIds = null;
		// A monster-specific badge takes priority. The gacha-wide badge table is drawn only when
		// the monster-specific draw returns null, so the unit gets at most one badge.
		BadgesOfMonsterModel badgesOfMonsterModel = gachaProb.LotteryBadgeOfMonster(mid);
		if (badgesOfMonsterModel != null)
		{
			BadgeModel badgeModel = new BadgeModel(badgesOfMonsterModel.badgeId, badgesOfMonsterModel.LotteryLv(), false);
			badgeList.Add(badgeModel);

			existBadgeIds = new int[] { badgesOfMonsterModel.badgeId };
		}
		else
		{
			BadgesOfGachaModel badgesOfGachaModel = gachaProb.LotteryBadgeOfGacha();
			if (badgesOfGachaModel != null)
			{
				BadgeModel badgeModel = new BadgeModel(badgesOfGachaModel.badgeId, badgesOfGachaModel.LotteryLv(), false);
				badgeList.Add(badgeModel);
				existBadgeIds = new int[] { badgesOfGachaModel.badgeId };
			}
		}

		UnitMasterModel unit = MasterManager.Instance.GetUnit(mid);
		UnitModel tutorialGachaUnit = UnitModel.GetUnitModel(mid, unitUid, lv, sLv, unit.GetExpOfLv(lv), 0, 0, badgeList, existBadgeIds, 0, null, false);
		UserManager.Instance.User.AddUnit(tutorialGachaUnit);
		return tutorialGachaUnit;
	}

	/// <summary>
	/// チュートリアルガチャの残り物ユーザーを削除する.
	/// </summary>
	public void RemoveTutorialGachaUnit()
	{
		UserManager.Instance.User.LostUnit(TutorialUnitUid);
	}

	private void OnTutorialInitialize(InitializeType type)
	{
		switch (type)
		{
			case InitializeType.EveryTime:
				break;  // 何もなし.
			case InitializeType.FirstTime:
				break;  // 何もなし.
			case InitializeType.AfterTitle:
				// Clearing this after leaving the title lets the tutorial gacha be drawn again.
				tutorialGachaDecided = false;
				break;
		}
	}
}

/*
 * Runs a multiplayer side battle with three user lanes, each facing its own lane enemy, or in
 * fortress mode all facing one shared boss. Init builds every battler from a prefab. Each frame,
 * Update first merges MpManager roster snapshots into nextBattlerModels and moves each lane
 * through UserStatus (NONE, LOADING, BATTLING, LEAVING, then back to NONE). It then runs at most
 * one yell, area-clear or random attack at a time, tracked by actionIndex. Build and DoAction
 * callbacks drive the lane changes, so a lane only moves on when its animations finish, and
 * nothing enters until InitBattlerEnter has run. Tickers, yells and stamps arrive through public
 * methods and wait per lane. The member-attack methods freeze roster updates and random actions
 * while every user attacks together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ext;
using System;

public class MpBattlerRootController : MonoBehaviour
{
	/// <summary>
	/// A uid of 0 marks an empty snapshot slot or a free lane, so checks such as uid &gt;
	/// EMPTY_USER_ID pick out real players only.
	/// </summary>
	public const int EMPTY_USER_ID = 0;
	/// <summary>
	/// Uid given to the filler battler that occupies a lane while no player is seated there.
	/// </summary>
	public const int DUMMY_USER_ID = -1;
	public const int ENEMY_USER_ID = -2;
	/// <summary>
	/// actionIndex encoding: -1 means idle and -2 means a yell is playing. Values 0 to 2 mean a
	/// user lane is acting, and 3 or more mean enemy lane actionIndex - 3 is acting.
	/// </summary>
	private const int ACTION_INDEX_IDLE = -1;
	private const int ACTION_INDEX_YELL = -2;

	public const float BATTLER0_POS_X = 260f;
	public const float BATTLER1_POS_X = 180f;
	public const float BATTLER2_POS_X = 100f;
	public const float BATTLER0_POS_Y = 380f;
	public const float BATTLER1_POS_Y = 400f;
	public const float BATTLER2_POS_Y = 420f;
	public const float BATTLER0_POS_Z = 200f;
	public const float BATTLER1_POS_Z = 300f;
	public const float BATTLER2_POS_Z = 400f;

	public const float BATTLER0_SCALE = 0.7f;
	public const float BATTLER1_SCALE = 0.65f;
	public const float BATTLER2_SCALE = 0.6f;
	public const float BOSS_SCALE = 0.9f;

	public const float BATTLER0_OUTPOS_X = 600f;
	public const float BATTLER1_OUTPOS_X = 500f;
	public const float BATTLER2_OUTPOS_X = 400f;

	public const float BATTLER_ATTACK_X = 30f;
	public const float BATTLER_ATTACK_Y = 30f;
	public const float BATTLER_ATTACK_MOVE_TIME = 0.2f;
	public const float BATTLER_ATTACK_ANIM_TIME = 0.5f;

	public const float BATTLER_DAMAGE_TIME = 0.5f;
	public const float BATTLER_DAMAGE_RANGE = 20f;
	public const float BATTLER_DAMAGE_EFFECT_Z = -50f;

	public const float BATTLER_DODGE_TIME = 0.2f;
	public const float BATTLER_DODGE_MOVE_LENGTH = 50f;

	public const int BATTLER_DODGE_PROB = 15;
	public const int BATTLER_CRITICAL_PROB = 15;

	public const float BATTLER_ENTER_TIME = 0.5f;

	/// <summary>
	/// Range of the random pause ResetActionIndex sets before the next attack is drawn.
	/// </summary>
	public const float BATTLER_ACTION_DELAY_TIME_MIN = 1f;
	public const float BATTLER_ACTION_DELAY_TIME_MAX = 3f;

	public const float BATTLER_YELL_WAIT_TIME = 0.3f;
	public const int BATTLER_YELL_JUMP_NUM = 4;
	public const float BATTLER_YELL_JUMP_TIME = 0.3f;

	public const float ENEMY_DEAD_TIME = 0.6f;
	public const float BOSS_DEAD_TIME = 2.0f;

	public const float BATTLER_CLEAR_TIME = 0.5f;
	/// <summary>
	/// Range of the random pause between victory jumps while isClear is set.
	/// </summary>
	public const float BATTLER_CLEAR_ACTION_DELAY_TIME_MIN = 0.1f;
	public const float BATTLER_CLEAR_ACTION_DELAY_TIME_MAX = 0.5f;

	public const float BATTLER_MEMBER_ATTACK_MOVE_TIME = 0.3f;
	public const float BATTLER_MEMBER_ATTACK_WAIT_TIME = 1.0f;
	public const float BATTLER_MEMBER_ATTACK_DAMAGE_TIME = 2.0f;

	private const float STAMP_SHOW_TIME = 3f;

	/// <summary>
	/// Per-lane state kept in userStatus. NONE makes the next UpdateBattlers rebuild the lane.
	/// LOADING covers the asset build, BATTLING starts when the entry plays, and LEAVING lasts
	/// until BattlerLeaveCallback returns the lane to NONE.
	/// </summary>
	private enum UserStatus
	{
		NONE,
		LOADING,
		ENTERING,
		BATTLING,
		LEAVING,
	}

	[SerializeField]
	private GameObject battlerPfb;		// バトラープレハブ
	[SerializeField]
	private AudioClip seBattlerJoin;	// 参加SE
	[SerializeField]
	private AudioClip seBattlerLeave;	// 非参加SE

	/// <summary>
	/// Always three user battlers, created once in Init and later rebuilt in place through Build
	/// rather than re-instantiated.
	/// </summary>
	private MpBattlerController[] users;
	/// <summary>
	/// Holds one enemy per lane, or just the boss at index 0 in fortress mode. Outside fortress,
	/// users[i] only ever fights enemies[i].
	/// </summary>
	private MpBattlerController[] enemies;
	private UserStatus[] userStatus;

	public MpBattlerController[] Users { get { return users; } }

	/// <summary>
	/// With the default uid of 0, this returns true for any seated real player; otherwise only that
	/// uid matches.
	/// </summary>
	public bool HasBattler(int uid = 0)
	{
		if (users != null)
		{
			for (int i = 0; i < users.Length; ++i)
			{
				if (users[i].IsBattler)
				{
					if (uid == 0 || uid == users[i].Uid)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Scratch buffer that GetUpdatedBattlers fills and that is reset after every merge.
	/// </summary>
	private MpBattlersModel[] updateBattlerModels;
	/// <summary>
	/// Per-lane pending join. A uid of 0 means nothing is waiting; the model is consumed and reset
	/// when the lane next reaches NONE.
	/// </summary>
	private MpBattlersModel[] nextBattlerModels;
	private GameMainController gameMain;
	private bool isFortress;

	/// <summary>
	/// Passed by ref so MpManager can advance it. Starting at MinValue lets the first query accept
	/// any snapshot.
	/// </summary>
	private DateTime lastUpdateBattlerTime = DateTime.MinValue;

	/// <summary>
	/// Stays false until InitBattlerEnter runs; until then BattlerEnterAction ignores every build
	/// callback.
	/// </summary>
	private bool isInitialized;

	private int actionIndex = ACTION_INDEX_IDLE;
	/// <summary>
	/// Lane of the battler being attacked, or -1 when an action has no target.
	/// </summary>
	private int actionTargetIndex = ACTION_INDEX_IDLE;
	private float actionDelayTime;
	/// <summary>
	/// Actor of the previous action, excluded from the next draw so one battler cannot act twice in
	/// a row.
	/// </summary>
	private int lastActionIndex = ACTION_INDEX_IDLE;
	/// <summary>
	/// Reused scratch list for actor candidates and for the boss's target candidates. Its capacity
	/// of 4 or 6 matches the most candidates possible: three users plus one boss or three enemies.
	/// </summary>
	private List<int> generalIntList;
	private bool isClear;
	private bool isPause;

	[SerializeField]
	private GameObject stampIconPfb;	// スタンプアイコンプレハブ
	private StampIconController[] stampIcons;
	[SerializeField]
	private AudioClip seStampRecv;		// スタンプ受信SE

	private Queue<MpManager.GotYellData> queueYellData;

	/// <summary>
	/// Pairs a ticker model with the ticker type it arrived as, so the lane can replay it later
	/// unchanged.
	/// </summary>
	private class TickerData
	{
		public MpRtTickerModel model;
		public UITickerController.eType type = UITickerController.eType.None;
		public TickerData(MpRtTickerModel _model, UITickerController.eType _type)
		{
			model = _model;
			type = _type;
		}
	}
	/// <summary>
	/// Per-lane tickers held back until that lane's animation can show them.
	/// </summary>
	private List<TickerData>[] listTickerData;
	private TickerAreaClearInfo[] tickerAreaClearInfos;

	/// <summary>
	/// Remembers the last area clear shown for a lane, so repeats of the same area within the same
	/// battle_time are suppressed.
	/// </summary>
	private class TickerAreaClearInfo
	{
		private int area;
		private string battle_time;
		public MpRtTickerModel model;

		public TickerAreaClearInfo()
		{
			Reset();
		}

		public void Reset()
		{
			area = 0;
			battle_time = string.Empty;
			model = null;
		}

		public void SetData(MpRtTickerModel _model, int _area, string _battle_time)
		{
			model = _model;
			area = _area;
			battle_time = _battle_time;
		}

		/// <summary>
		/// The area must lie strictly between 0 and AreaNum. It is then shown if battle_time
		/// differs from the stored one or the area has advanced. Example with AreaNum 5, stored
		/// area 2, battle_time "7": (3,"7") passes, (2,"7") fails, (2,"8") passes and (5,"8")
		/// fails.
		/// </summary>
		public bool CanShow(int _area, string _battle_time)
		{
			return _area > 0 && _area < GamePlayManager.Instance.AreaNum && (battle_time != _battle_time || area < _area);
		}
	}

	/// <summary>
	/// Sum of the dummy weights, computed on the first draw that finds it still at 0.
	/// </summary>
	private int dummyTotalWeight;
	/// <summary>
	/// While set, roster merges, lane leaves and random actions are all suspended.
	/// </summary>
	private bool isMemberAttacking;
	private Action<bool> memberAttackWhenEnd;

	public bool IsClear
	{
		// Any assignment, true or false, also discards queued yells and every lane's held tickers.
		set
		{
			isClear = value;
			queueYellData.Clear();
			for (int i = 0; i < listTickerData.Length; ++i)
			{
				listTickerData[i].Clear();
			}
		}
	}

	/// <summary>
	/// Queued yells are only consumed by UpdateBattlersAction while no action is running.
	/// </summary>
	public void AddYellData(MpManager.GotYellData data)
	{
		queueYellData.Enqueue(data);
	}

	/// <summary>
	/// Member tickers for a lane with a seated real player are held in that lane's list. Area
	/// clears are matched by uid; give-up, game-over, dungeon-clear and boss-clear tickers are
	/// matched by username. Leave-type and other tickers with no matching lane fall through to an
	/// immediate Request.
	/// </summary>
	public void SetTickerData(MpRtTickerModel tickerModel, UITickerController.eType tickerType)
	{
		if (users != null || listTickerData != null)
		{
			switch (tickerType)
			{
				case UITickerController.eType.BTL_MEMBER_AREA_CLEAR:
					for (int i=0; i<users.Length; i++)
					{
						if (users[i].IsBattler && users[i].Uid == tickerModel.uid)
						{
							TickerData data = new TickerData(tickerModel, tickerType);
							listTickerData[i].Add(data);
							// Replaces the placeholder name a battler carries with the name
							// delivered in the ticker.
							if (users[i].Username != tickerModel.prm0 && users[i].Username == "ルームメンバー")
							{
								users[i].Username = tickerModel.prm0;
							}
							return;
						}
					}
					// An area clear with no matching lane is dropped here rather than shown.
					return;
				case UITickerController.eType.BTL_MEMBER_GIVEUP:
				case UITickerController.eType.BTL_MEMBER_GAME_OVER:
				case UITickerController.eType.BTL_MEMBER_DUNGEON_CLEAR:
				case UITickerController.eType.BTL_MEMBER_CLEAR_BOSS:
					for (int i=0; i<users.Length; i++)
					{
						if (users[i].IsBattler && users[i].Username == tickerModel.prm0)
						{
							TickerData data = new TickerData(tickerModel, tickerType);
							listTickerData[i].Add(data);
							return;
						}
					}
					break;
			}
		}
		UITickerController.Request(tickerType, tickerModel.id, tickerModel.prm0, tickerModel.prm1, tickerModel.prm2, tickerModel.prm3);
	}

	/// <summary>
	/// Scans from the newest entry and returns the most recent give-up, game-over or dungeon-clear
	/// ticker, or null when there is none. Area clears and boss clears are ignored.
	/// </summary>
	private TickerData GetLastLeaveTicker(int index)
	{
		List<TickerData> list = listTickerData[index];
		for (int i=list.Count-1; i>=0; i--)
		{
			TickerData ticker = list[i];
			switch (ticker.type)
			{
				case UITickerController.eType.BTL_MEMBER_GIVEUP:
				case UITickerController.eType.BTL_MEMBER_GAME_OVER:
				case UITickerController.eType.BTL_MEMBER_DUNGEON_CLEAR:
					return ticker;
			}
		}
		return null;
	}

	/// <summary>
	/// Must run before Update or any public method, since every array is created here. There are
	/// always three user lanes.
	/// </summary>
	public void Init(GameMainController _gameMain, bool _isFortress)
	{
		gameMain = _gameMain;
		isFortress = _isFortress;

		users = new MpBattlerController[3];
		enemies = new MpBattlerController[(isFortress) ? 1 : 3];
		userStatus = new UserStatus[3];
		updateBattlerModels = new MpBattlersModel[3];
		nextBattlerModels = new MpBattlersModel[3];
		generalIntList = new List<int>((isFortress) ? 4 : 6);
		stampIcons = new StampIconController[3];
		queueYellData = new Queue<MpManager.GotYellData>(4);
		listTickerData = new List<TickerData>[3];
		tickerAreaClearInfos = new TickerAreaClearInfo[3];

		for (int i = 0; i < 3; ++i)
		{
			users[i] = CreateBattler(i, false);
			// In fortress mode only enemies[0] is created; that is the boss.
			if (!isFortress || i < 1)
			{
				enemies[i] = CreateBattler(i, true);
			}
			userStatus[i] = UserStatus.NONE;
			updateBattlerModels[i] = new MpBattlersModel();
			nextBattlerModels[i] = new MpBattlersModel();
			listTickerData[i] = new List<TickerData>();
			tickerAreaClearInfos[i] = new TickerAreaClearInfo();
		}

		if (isFortress)
		{
			// ボス作
			int assetId = MpUtility.GetBossAssetId(GameManager.Instance.MapPathId);
			// unitId stays 0 when there is no boss unit. The asset id from the map path falls back
			// to the boss unit's own asset when it is 0.
			int unitId = 0;
			var bossUnit = GamePlayManager.Instance.BossUnit;
			if (bossUnit != null)
			{
				unitId = bossUnit.Id;
				if (assetId == 0)
				{
					assetId = bossUnit.AssetId;
				}
			}
			// The boss build starts now, but its entry waits until InitBattlerEnter sets
			// isInitialized.
			BattlerBuild(enemies[0], ENEMY_USER_ID, unitId, assetId);
		}

		// Seeds the first random delay and leaves lastActionIndex at -1, so nothing is excluded
		// from the first draw.
		ResetActionIndex();

		// 最後に使われていたスタンプの情報を読み込む
		if (MenuManager.Instance.LastStamps == null)
		{
			MenuManager.Instance.LoadLastStamps();
		}

		// Registers with MpManager; Dispose clears the registration again.
		MpManager.Instance.BattlerRoot = this;

		isPause = false;
	}

	/// <summary>
	/// Puts each battler under this object at its local origin. index is the lane the battler
	/// reports back in its callbacks.
	/// </summary>
	private MpBattlerController CreateBattler(int index, bool isEnemy)
	{
		var obj = Instantiate(battlerPfb);
		obj.transform.SetParent(gameObject.transform);
		obj.transform.localPosition = Vector3.zero;
		var battler = obj.GetComponent<MpBattlerController>();
		battler.Init(gameMain, index, isEnemy, isFortress);
		return battler;
	}

	private void DestroyBattler(MpBattlerController battler)
	{
		if (battler != null)
		{
			Destroy(battler.gameObject);
		}
	}


	private void OnDestroy()
	{
		Dispose();
	}

	/// <summary>
	/// Every field is null-checked, so this also works when Init never ran.
	/// </summary>
	private void Dispose()
	{
		// Skips the unregistration when MpManager has no instance.
		if (!MpManager.IsNullInstance)
		{
			MpManager.Instance.BattlerRoot = null;
		}
		if (queueYellData != null)
		{
			queueYellData.Clear();
			queueYellData = null;
		}
		if (listTickerData != null)
		{
			for (int i=0; i<listTickerData.Length; i++)
			{
				if (listTickerData[i] != null)
				{
					listTickerData[i].Clear();
					listTickerData[i] = null;
				}
			}
			listTickerData = null;
		}
		if (tickerAreaClearInfos != null)
		{
			for (int i=0; i<tickerAreaClearInfos.Length; i++)
			{
				if (tickerAreaClearInfos[i] != null)
				{
					tickerAreaClearInfos[i].Reset();
					tickerAreaClearInfos[i] = null;
				}
			}
			tickerAreaClearInfos = null;
		}
		if (stampIcons != null)
		{
			for (int i = 0; i < stampIcons.Length; ++i)
			{
				if (stampIcons[i] != null)
				{
					Destroy(stampIcons[i].gameObject);
				}
			}
			stampIcons = null;
		}
		if (users != null)
		{
			for (int i = 0; i < users.Length; ++i)
			{
				DestroyBattler(users[i]);
				users[i] = null;
			}
			users = null;
		}
		if (enemies != null)
		{
			for (int i = 0; i < enemies.Length; ++i)
			{
				DestroyBattler(enemies[i]);
				enemies[i] = null;
			}
			enemies = null;
		}
	}
	
	void Update ()
	{
		// Pause stops both roster handling and action selection; the battlers themselves are
		// paused through Pause.
		if (isPause)
		{
			return;
		}

		float deltaTime = Time.deltaTime;

		// Roster handling runs first so action selection sees this frame's lane states and leave
		// flags.
		UpdateBattlers();
		UpdateBattlersAction(deltaTime);
	}

	/// <summary>
	/// Works in two phases. First it merges the latest snapshot, which is skipped during clear or a
	/// member attack. Then it advances each lane's UserStatus.
	/// </summary>
	private void UpdateBattlers()
	{
		if (!isClear && !isMemberAttacking)
		{
			if (MpManager.Instance.GetUpdatedBattlers(updateBattlerModels, ref lastUpdateBattlerTime))
			{
				// A seated real player missing from the snapshot is only flagged. The lane leaves
				// later, once its battlers are idle.
				for (int i = 0; i < users.Length; ++i)
				{
					var battler = users[i];
					if (battler.IsBattler)
					{
						bool found = false;
						for (int j = 0; j < updateBattlerModels.Length; ++j)
						{
							if (battler.Equals(updateBattlerModels[j]))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							battler.LeaveFlag = true;
						}
					}
				}
				for (int i = 0; i < updateBattlerModels.Length; ++i)
				{
					int uid = updateBattlerModels[i].uid;
					if (uid == EMPTY_USER_ID)
					{
						continue;
					}
					// Stays true only when the uid is neither seated nor already waiting in a
					// lane.
					bool foundEmptyRoom = true;
					for (int j = 0; j < 3; ++j)
					{
						if (uid == users[j].Uid)
						{
							foundEmptyRoom = false;
							users[j].UpdateSwearEffect();
						}
						else if (uid == nextBattlerModels[j].uid)
						{
							foundEmptyRoom = false;
						}
					}
					if (foundEmptyRoom)
					{
						int index0 = -1;
						int index1 = -1;
						int index2 = -1;
						// Lane preference: the first empty lane wins at once, otherwise the first
						// dummy lane, otherwise the first lane whose player is leaving. Lanes with
						// a pending join are skipped. Example: lanes [dummy, leaving, empty] give
						// index1=0, index2=1, index0=2, so the newcomer goes to lane 2. With no
						// candidate, this snapshot does not seat the uid.
						for (int j = 0; j < 3; ++j)
						{
							var battler = users[j];
							if (nextBattlerModels[j].uid != EMPTY_USER_ID)
							{
								continue;
							}
							if (index0 < 0 && battler.IsEmpty)
							{
								index0 = j;
								break;
							}
							if (index1 < 0 && battler.IsDummy)
							{
								index1 = j;
							}
							if (index2 < 0 && battler.IsBattler && battler.LeaveFlag)
							{
								index2 = j;
							}
						}
						if (index0 != -1)
						{
							nextBattlerModels[index0].Copy(updateBattlerModels[i]);
						}
						else if (index1 != -1)
						{
							nextBattlerModels[index1].Copy(updateBattlerModels[i]);
						}
						else if (index2 != -1)
						{
							nextBattlerModels[index2].Copy(updateBattlerModels[i]);
						}
					}
				}
				// Resets the scratch models so uids from this snapshot cannot linger into the next
				// comparison.
				for (int i = 0; i < updateBattlerModels.Length; ++i)
				{
					updateBattlerModels[i].Reset();
				}
			}
		}

		for (int i = 0; i < 3; ++i)
		{
			if (userStatus[i] == UserStatus.NONE)
			{
				int mid = 0;
				int aid = 0;
				// A lane reaching NONE is rebuilt: with the pending player if there is one,
				// otherwise with a dummy. The lane stays LOADING until the build callback arrives.
				if (nextBattlerModels[i].uid > EMPTY_USER_ID)
				{
					userStatus[i] = UserStatus.LOADING;
					// A player whose unit is not in the master data is shown as a random dummy
					// monster instead.
					UnitMasterModel unit = MasterManager.Instance.GetUnit(nextBattlerModels[i].lMid);
					if (unit != null)
					{
						mid = nextBattlerModels[i].lMid;
						aid = unit.AssetId;
					}
					else
					{
						GetDummyMonsterId(out mid, out aid);
					}
					BattlerBuild(users[i], nextBattlerModels[i].uid, mid, aid);
					listTickerData[i].Clear();
					tickerAreaClearInfos[i].Reset();
					if (!isFortress)	// 要塞は可変させない
					{
						MpRtMemberModel userModel = MpManager.Instance.GetMpUser(nextBattlerModels[i].uid);
						// An unknown member counts as area 0 when choosing the lane enemy.
						int area = (userModel != null) ? userModel.area : 0;
						GetAreaEnemyInfo(area, i, out mid, out aid);
						BattlerBuild(enemies[i], ENEMY_USER_ID, mid, aid);
					}
					// Consumes the pending join so it is not seated twice.
					nextBattlerModels[i].Reset();
				}
				else
				{
					// With nobody pending, the lane is refilled with a dummy straight away.
					userStatus[i] = UserStatus.LOADING;
					GetDummyMonsterId(out mid, out aid);
					BattlerBuild(users[i], DUMMY_USER_ID, mid, aid);
					listTickerData[i].Clear();
					tickerAreaClearInfos[i].Reset();
					if (!isFortress)	// 要塞は可変させない
					{
						GetAreaEnemyInfo(0, i, out mid, out aid);
						BattlerBuild(enemies[i], ENEMY_USER_ID, mid, aid);
					}
				}
			}
			else if (userStatus[i] == UserStatus.BATTLING && !isClear && !isMemberAttacking)
			{
				// A fighting lane must leave before a newcomer can replace it. The newcomer is
				// only built once the lane is back at NONE.
				if (users[i].LeaveFlag || nextBattlerModels[i].uid > EMPTY_USER_ID)
				{
					// A lane may only leave when it is not the current actor and its user is idle.
					bool canLeave = (actionIndex != i && users[i].Status == MpBattlerController.BattlerStatus.IDLING ? true : false);
					if (canLeave)
					{
						if (isFortress)	// ボスが最後尾にいるユーザーへのアクションを行おうとしていたら待つ
						{
							if (actionIndex == 3 && enemies[0].Status != MpBattlerController.BattlerStatus.IDLING &&
								enemies[0].ActionTarget != null && enemies[0].ActionTarget.Uid == users[0].Uid)
							{
								canLeave = false;
							}
						}
						else if (actionIndex == i + 3 || enemies[i].Status != MpBattlerController.BattlerStatus.IDLING)
						{
							canLeave = false;
						}
					}
					if (!canLeave)
					{
						continue;
					}

					TickerData lastLeaveTicker = null;
					// Leave tickers are only consulted for real players outside fortress, so every
					// fortress leave takes the default exit.
					if (users[i].IsBattler && !isFortress)
					{
						lastLeaveTicker = GetLastLeaveTicker(i);
					}
					bool isDirectionLeave = true;
					// Outside fortress, canLeave already guarantees both battlers are idle. In
					// fortress mode this also waits for the boss to be idle.
					if (users[i].Status == MpBattlerController.BattlerStatus.IDLING &&
						enemies[(isFortress) ? 0 : i].Status == MpBattlerController.BattlerStatus.IDLING)
					{
						userStatus[i] = UserStatus.LEAVING;
						// エリアクリアは特殊なので、UITickerの表示や音やステータスクリアはまず行わない
						// 仲間が全クリしたとき以外は全てエリアクリアに対応する退室動作を行う
						switch (lastLeaveTicker != null ? lastLeaveTicker.type : UITickerController.eType.None)
						{
						// Dungeon clear: the user defeats its enemy, and BattlerClearCallback then
						// plays the clear exit and its ticker.
						case UITickerController.eType.BTL_MEMBER_DUNGEON_CLEAR:
							users[i].DoAction(MpBattlerController.BattlerStatus.KILL, enemies[i], 0, BattlerClearCallback);
							isDirectionLeave = false;
							break;
						// Game over or give up: the enemy defeats the user, and
						// BattlerFailedCallback shows the ticker.
						case UITickerController.eType.BTL_MEMBER_GAME_OVER:
						case UITickerController.eType.BTL_MEMBER_GIVEUP:
							enemies[i].DoAction(MpBattlerController.BattlerStatus.KILL, users[i], 0, BattlerFailedCallback);
							isDirectionLeave = false;
							break;
						default:
							// Plain exit: the user, and outside fortress the lane enemy, walk off.
							// Each reports to BattlerLeaveCallback, which frees the lane only
							// after both have finished.
							users[i].DoAction(MpBattlerController.BattlerStatus.LEAVING, null, 0, BattlerLeaveCallback);
							if (!isFortress)
							{
								enemies[i].DoAction(MpBattlerController.BattlerStatus.LEAVING, null, 0, BattlerLeaveCallback);
							}
							if (users[i].IsBattler)
							{
								SoundManager.Instance.PlayOneShot(seBattlerLeave);
							}
							break;
						}
					}
					// Only a real player's plain exit reaches here; the other exits show their
					// tickers from their callbacks.
					if (userStatus[i] == UserStatus.LEAVING && users[i].IsBattler && isDirectionLeave)
					{
						var eTicker = UITickerController.eType.BTL_MEMBER_FIGHT_END;
						// オフライン時はVITの算出方法が違うので、前回のエリアと比較するのは無理、よって でわらか等でオフライン時にクエストが止まっている状態のまま時間が経った場合は消えた様に表示する(2019/08/30)
						if (gameMain.OfflineLv < 2)
						{
							MpRtMemberModel userModel = MpManager.Instance.GetMpUser(users[i].Uid);
							if (userModel != null)
							{
								DateTime updatedAt = GameUtility.ParseDate(userModel.updatedat);
								// A member whose last update is at least 60 seconds older than
								// server time is announced as lost instead of ended. Example:
								// updatedat 90 seconds ago gives BTL_MEMBER_LOST, while 30 seconds
								// ago gives FIGHT_END.
								if (updatedAt <= WWWManager.Instance.Now.AddSeconds(-60))	// VIT定数より十分に大きくする。是非はある
								{
									eTicker = UITickerController.eType.BTL_MEMBER_LOST;
								}
							}
						}
						UITickerController.Request(eTicker, 0, users[i].Username, string.Empty, string.Empty, string.Empty);
						listTickerData[i].Clear();
						tickerAreaClearInfos[i].Reset();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// delayTime is the frame delta. While idle, the priority is: clear celebration, member-attack
	/// freeze, yells, area clears, then a random attack once the delay has run out. The later
	/// branches wait until the actor and its target are idle again.
	/// </summary>
	private void UpdateBattlersAction(float delayTime)
	{
		if (actionIndex == ACTION_INDEX_IDLE)
		{
			if (isClear)
			{
				// During clear, each time the delay runs out the first idle non-empty user jumps,
				// and a new delay of 0.1 to 0.5 seconds starts.
				if (actionDelayTime > 0f)
				{
					actionDelayTime -= delayTime;
				}
				else
				{
					for (int i = 0; i < users.Length; ++i)
					{
						if (!users[i].IsEmpty && users[i].Status == MpBattlerController.BattlerStatus.IDLING)
						{
							users[i].DoAction(MpBattlerController.BattlerStatus.JUMP, null, 0, null);
							actionDelayTime = UnityEngine.Random.Range(BATTLER_CLEAR_ACTION_DELAY_TIME_MIN, BATTLER_CLEAR_ACTION_DELAY_TIME_MAX);
							break;
						}
					}
				}
				// In fortress mode the boss plays its death as soon as it is idle.
				if (isFortress && enemies[0].IsEnemy && enemies[0].Status == MpBattlerController.BattlerStatus.IDLING)
				{
					enemies[0].DoAction(MpBattlerController.BattlerStatus.BOSS_DEAD, null, 0, null);
				}
				return;
			}
			else if (isMemberAttacking)
			{
				return;
			}

			// Yells whose sender is absent or busy are discarded. The first yell that matches an
			// idle battler plays and blocks other actions until every real battler is idle again.
			while (queueYellData.Count > 0)
			{
				var data = queueYellData.Dequeue();
				for (int i = 0; i < users.Length; ++i)
				{
					if (data.uid == users[i].Uid && users[i].Status == MpBattlerController.BattlerStatus.IDLING)
					{
						users[i].DoAction(MpBattlerController.BattlerStatus.JUMP, null, 0, null);
						var gameYell = MasterManager.Instance.GetYell(data.yell_id);
						if (gameYell != null)
						{
							UITickerController.Request(UITickerController.eType.BTL_MEMBER_YELL, 0, MpUtility.GetUserName(data.uid), gameYell.name, string.Empty, string.Empty);
						}
						actionIndex = ACTION_INDEX_YELL;
						return;
					}
				}
			}

			for (int i=0; i<listTickerData.Length; i++)
			{
				// エリアクリア表示
				bool foundEmptyRoom = false;
				// Lanes without a stable real player keep their tickers untouched for now.
				if (!users[i].IsBattler || users[i].LeaveFlag || nextBattlerModels[i].uid > EMPTY_USER_ID || userStatus[i] != UserStatus.BATTLING)
				{
					foundEmptyRoom = true;
				}
				if (!foundEmptyRoom)
				{
					List<TickerData> list = listTickerData[i];
					// Walks newest first. The first area clear that passes CanShow plays the kill
					// animation. It and every older ticker are removed, so older area clears are
					// never shown. Area clears that cannot be shown are removed one by one.
					for (int j=list.Count-1; j>=0; j--)
					{
						TickerData ticker = list[j];
						switch (ticker.type)
						{
						case UITickerController.eType.BTL_MEMBER_AREA_CLEAR:
							if (!isFortress)		// エリア移動は通常のみ
							{
								MpRtMemberModel userModel = MpManager.Instance.GetMpUser(users[i].Uid);
								if (userModel != null)
								{
									int area = 0;
									string strArea = ticker.model.prm1;
									if (int.TryParse(strArea, out area) && tickerAreaClearInfos[i].CanShow(area, userModel.battle_time))
									{
										// battle_time++が頻発するケースがあるので一応対策
										tickerAreaClearInfos[i].SetData(ticker.model, area, userModel.battle_time);
										users[i].DoAction(MpBattlerController.BattlerStatus.KILL, enemies[i], 0, BattlerAreaMoveCallback);
										actionIndex = i;
										actionTargetIndex = i;
										list.RemoveRange(0, j+1);
										return;
									}
								}
							}
							list.RemoveAt(j);
							break;
						}
					}
					// Only reached when no clear was played this frame, so leftover non-area
					// tickers for this slot are discarded, except those that decide the exit.
					list.RemoveAll(t => t.type != UITickerController.eType.BTL_MEMBER_GIVEUP &&
						t.type != UITickerController.eType.BTL_MEMBER_GAME_OVER &&
						t.type != UITickerController.eType.BTL_MEMBER_DUNGEON_CLEAR);
				}
			}

			// The delay only counts down while no action is running.
			if (actionDelayTime > 0f)
			{
				actionDelayTime -= delayTime;
			}
			else
			{
				UpdateActBattlerList();
				if (generalIntList.Count > 0)
				{
					// Picks uniformly among the candidates. Below 3 it is a user lane; otherwise
					// it is enemy lane actionIndex - 3.
					actionIndex = generalIntList[UnityEngine.Random.Range(0, generalIntList.Count)];
					if (actionIndex < 3)	// ユーザーキャラ
					{
						actionTargetIndex = GetActionTargetIndex(actionIndex, false);
						if (actionTargetIndex >= 0)
						{
							users[actionIndex].DoAction(MpBattlerController.BattlerStatus.ATTACK, enemies[actionTargetIndex], 0, null);
						}
						else
						{
							// Returns to idle without ResetActionIndex, so the next frame draws
							// again at once, with no new delay and lastActionIndex unchanged.
							actionIndex = ACTION_INDEX_IDLE;
						}
					}
					else	// 敵
					{
						int enemyIndex = actionIndex - 3;
						actionTargetIndex = GetActionTargetIndex(enemyIndex, true);
						if (actionTargetIndex >= 0)
						{
							enemies[enemyIndex].DoAction(MpBattlerController.BattlerStatus.ATTACK, users[actionTargetIndex], 0, null);
						}
						else
						{
							actionIndex = ACTION_INDEX_IDLE;
						}
					}
				}
			}
		}
		else if (actionIndex == ACTION_INDEX_YELL)
		{
			// A yell ends only when every real battler has gone back to idle.
			bool isEnd = true;
			for (int i = 0; i < users.Length; ++i)
			{
				if (users[i].IsBattler && users[i].Status != MpBattlerController.BattlerStatus.IDLING)
				{
					isEnd = false;
					break;
				}
			}
			if (isEnd)
			{
				actionIndex = ACTION_INDEX_IDLE;
			}
		}
		else if (actionIndex < 3)
		{
			// The action ends once both actor and target are idle. ResetActionIndex then starts
			// the next delay and records the actor so it is excluded from the next draw.
			if (users[actionIndex].Status == MpBattlerController.BattlerStatus.IDLING)
			{
				if (actionTargetIndex < 0 || (actionTargetIndex >= 0 && enemies[actionTargetIndex].Status == MpBattlerController.BattlerStatus.IDLING))
				{
					ResetActionIndex();
				}
			}
		}
		else
		{
			int unitActionIndex = actionIndex - 3;
			if (enemies[unitActionIndex].Status == MpBattlerController.BattlerStatus.IDLING)
			{
				if (actionTargetIndex < 0 || (actionTargetIndex >= 0 && users[actionTargetIndex].Status == MpBattlerController.BattlerStatus.IDLING))
				{
					ResetActionIndex();
				}
			}
		}
	}
	
	private void BattlerBuild(MpBattlerController battler, int uid, int mid, int aid)
	{
		// Every build reports through BattlerBuildCallback with its lane and side, whether it
		// succeeded or ended in FAILED.
		battler.Build(uid, mid, aid, BattlerBuildCallback);
	}

	private void BattlerBuildCallback(int lineIndex, bool isEnemy)
	{
		BattlerEnterAction(lineIndex, isEnemy);
	}

	/// <summary>
	/// Turns on entries and replays them for battlers that finished building earlier. FAILED
	/// battlers are included so they get reset and rebuilt. Empty user slots are skipped.
	/// </summary>
	public void InitBattlerEnter()
	{
		isInitialized = true;
		for (int i = 0; i < users.Length; ++i)
		{
			if (users[i].IsBattler || users[i].IsDummy || users[i].Status == MpBattlerController.BattlerStatus.FAILED)
			{
				BattlerEnterAction(i, false, true);
			}
		}
		for (int i = 0; i < enemies.Length; ++i)
		{
			if (enemies[i].IsEnemy || enemies[i].Status == MpBattlerController.BattlerStatus.FAILED)
			{
				BattlerEnterAction(i, true, true);
			}
		}
	}
	
	/// <summary>
	/// Called after each build and once per battler from InitBattlerEnter. It does nothing until
	/// isInitialized is set.
	/// </summary>
	private void BattlerEnterAction(int lineIndex, bool isEnemy, bool isInitCall = false)
	{
		if (!isInitialized)
		{
			return;
		}

		if (isFortress)
		{
			if (isEnemy)
			{
				if (enemies[lineIndex].Status == MpBattlerController.BattlerStatus.READY)
				{
					enemies[lineIndex].DoAction(MpBattlerController.BattlerStatus.ENTERING, null, 0, null);
				}
				else if (enemies[lineIndex].Status == MpBattlerController.BattlerStatus.FAILED)
				{
					enemies[lineIndex].Reset();
				}
			}
			else
			{
				if (users[lineIndex].Status == MpBattlerController.BattlerStatus.READY)
				{
					// In fortress mode a user lane becomes BATTLING as soon as its own user
					// enters, without waiting for the boss.
					userStatus[lineIndex] = UserStatus.BATTLING;
					users[lineIndex].DoAction(MpBattlerController.BattlerStatus.ENTERING, null, 0, null);
					if (users[lineIndex].IsBattler)
					{
						SoundManager.Instance.PlayOneShot(seBattlerJoin);
						// The ticker type tells members present at the start (the init call) apart
						// from those who join later.
						UITickerController.Request(isInitCall ? UITickerController.eType.BTL_IN_MEMBER_FIGHT_START : UITickerController.eType.BTL_ADD_MEMBER_FIGHT_START, 0,
							MpUtility.GetUserName(users[lineIndex].Uid), string.Empty, string.Empty, string.Empty);
					}
				}
				else if (users[lineIndex].Status == MpBattlerController.BattlerStatus.FAILED)
				{
					// A failed build returns the lane to NONE, so the next UpdateBattlers rebuilds
					// it.
					userStatus[lineIndex] = UserStatus.NONE;
					users[lineIndex].Reset();
				}
			}
		}
		else
		{
			var solidBattler = (!isEnemy ? users[lineIndex] : enemies[lineIndex]);
			var otherBattler = (!isEnemy ? enemies[lineIndex] : users[lineIndex]);
			// An enemy rebuilt after an area clear, while its user is already fighting, enters
			// alone.
			if (userStatus[lineIndex] == UserStatus.BATTLING && isEnemy)
			{
				// ユーザーがenterしている場合は、相手(enemy)のみenterさせる
				if (solidBattler.Status == MpBattlerController.BattlerStatus.READY)
				{
					solidBattler.DoAction(MpBattlerController.BattlerStatus.ENTERING, null, 0, null);
				}
				else if (solidBattler.Status == MpBattlerController.BattlerStatus.FAILED)
				{
					// Retries the failed enemy build with the same ids.
					int mid = solidBattler.Mid;
					int aid = solidBattler.Aid;
					solidBattler.Reset();
					BattlerBuild(enemies[lineIndex], ENEMY_USER_ID, mid, aid);
				}
			}
			else if (solidBattler.Status == MpBattlerController.BattlerStatus.READY &&
				otherBattler.Status == MpBattlerController.BattlerStatus.READY)
			{
				userStatus[lineIndex] = UserStatus.BATTLING;
				solidBattler.DoAction(MpBattlerController.BattlerStatus.ENTERING, null, 0, null);
				otherBattler.DoAction(MpBattlerController.BattlerStatus.ENTERING, null, 0, null);
				if (solidBattler.IsBattler || otherBattler.IsBattler)
				{
					SoundManager.Instance.PlayOneShot(seBattlerJoin);
					UITickerController.Request(isInitCall ? UITickerController.eType.BTL_IN_MEMBER_FIGHT_START : UITickerController.eType.BTL_ADD_MEMBER_FIGHT_START, 0,
						MpUtility.GetUserName((solidBattler.IsBattler) ? solidBattler.Uid : otherBattler.Uid), string.Empty, string.Empty, string.Empty);
				}
			}
			else if (solidBattler.Status == MpBattlerController.BattlerStatus.FAILED ||
				otherBattler.Status == MpBattlerController.BattlerStatus.FAILED)
			{
				userStatus[lineIndex] = UserStatus.NONE;
				solidBattler.Reset();
				otherBattler.Reset();
			}
		}
	}

	/// <summary>
	/// Runs after the user's kill animation. It rebuilds the lane enemy for the member's current
	/// area and shows the held area-clear ticker. Only the model is cleared, so the stored area and
	/// battle_time keep suppressing repeats.
	/// </summary>
	private void BattlerAreaMoveCallback(int lineIndex, bool isEnemy)
	{
		MpRtMemberModel userModel = MpManager.Instance.GetMpUser(users[lineIndex].Uid);
		int area = (userModel != null) ? userModel.area : 0;
		int mid, aid;
		GetAreaEnemyInfo(area, lineIndex, out mid, out aid);
		BattlerBuild(enemies[lineIndex], ENEMY_USER_ID, mid, aid);
		TickerAreaClearInfo info = tickerAreaClearInfos[lineIndex];
		var model = info.model;
		if (model != null)
		{
			UITickerController.Request(UITickerController.eType.BTL_MEMBER_AREA_CLEAR, model.id, model.prm0, model.prm1, model.prm2, model.prm3);
		}
		info.model = null;
	}

	private void BattlerClearCallback(int lineIndex, bool isEnemy)
	{
		// The clear exit starts from the user's current x position and ends in
		// BattlerLeaveCallback.
		users[lineIndex].DoAction(MpBattlerController.BattlerStatus.CLEAR, null, (int)users[lineIndex].transform.localPosition.x, BattlerLeaveCallback);
		SoundManager.Instance.PlayOneShot(seBattlerLeave);
		TickerData lastLeaveTicker = GetLastLeaveTicker(lineIndex);
		if (lastLeaveTicker != null)
		{
			UITickerController.Request(lastLeaveTicker.type, lastLeaveTicker.model.id, lastLeaveTicker.model.prm0, lastLeaveTicker.model.prm1, lastLeaveTicker.model.prm2, lastLeaveTicker.model.prm3);
		}
		listTickerData[lineIndex].Clear();
		tickerAreaClearInfos[lineIndex].Reset();
	}

	private void BattlerFailedCallback(int lineIndex, bool isEnemy)
	{
		// After defeating the user, the enemy walks off and also ends in BattlerLeaveCallback.
		enemies[lineIndex].DoAction(MpBattlerController.BattlerStatus.LEAVING, null, 0, BattlerLeaveCallback);
		SoundManager.Instance.PlayOneShot(seBattlerLeave);
		TickerData lastLeaveTicker = GetLastLeaveTicker(lineIndex);
		if (lastLeaveTicker != null)
		{
			UITickerController.Request(lastLeaveTicker.type, lastLeaveTicker.model.id, lastLeaveTicker.model.prm0, lastLeaveTicker.model.prm1, lastLeaveTicker.model.prm2, lastLeaveTicker.model.prm3);
		}
		listTickerData[lineIndex].Clear();
		tickerAreaClearInfos[lineIndex].Reset();
	}

	/// <summary>
	/// Whichever leave callback fires last frees the lane. It requires the user, and outside
	/// fortress the lane enemy too, to have reached NONE.
	/// </summary>
	private void BattlerLeaveCallback(int lineIndex, bool isEnemy)
	{
		if (isFortress)
		{
			if (users[lineIndex].Status == MpBattlerController.BattlerStatus.NONE)
			{
				users[lineIndex].LeaveFlag = false;
				userStatus[lineIndex] = UserStatus.NONE;
			}
		}
		else
		{
			if (users[lineIndex].Status == MpBattlerController.BattlerStatus.NONE &&
				enemies[lineIndex].Status == MpBattlerController.BattlerStatus.NONE)
			{
				users[lineIndex].LeaveFlag = false;
				userStatus[lineIndex] = UserStatus.NONE;
			}
		}
	}
	
	/// <summary>
	/// Clamps the area to the last one, then falls back in turn: each area from the last backward,
	/// then the first placed enemy unit, then fixed default ids. Example: AreaNum 5 with area 7
	/// searches area 4 first.
	/// </summary>
	private void GetAreaEnemyInfo(int area, int lineIndex, out int mid, out int aid)
	{
		mid = 0;
		aid = 0;
		if (area >= GamePlayManager.Instance.AreaNum)
		{
			area = GamePlayManager.Instance.AreaNum - 1;
		}
		int enemyMid = int.MaxValue;
		int enemyAid = 0;
		var enemySize = GameUtility.Size.Normal;
		// 中のモンスターの大きさを確認、その中で一番小さいユニットIDをもってくる(乱数を使いたくないので強敵が出る可能性があるのは目をつぶる)
		GetAreaEnemyInfoSub(area, ref enemyMid, ref enemyAid, ref enemySize);
		if (enemyAid == 0)	// 該当のエリアが見つからなかった場合、最後尾から探して、ユニットを発見したら抜ける
		{
			for (int i=GamePlayManager.Instance.AreaNum-1; i>=0; i--)
			{
				enemyMid = int.MaxValue;
				enemySize = GameUtility.Size.Normal;
				GetAreaEnemyInfoSub(i, ref enemyMid, ref enemyAid, ref enemySize);
				if (enemyAid > 0) break;
			}
			if (enemyAid == 0)
			{
				// それでも見つからなかった場合は、配置されてる他の敵を採用する
				List<UnitController> enemyUnits = gameMain.UnitRoot.GetEnemyUnits(true, false);
				if (enemyUnits.Count > 0)
				{
					enemyMid = enemyUnits[0].Uid;
					enemyAid = enemyUnits[0].AssetId;
					enemySize = enemyUnits[0].Size;
				}
				if (enemyAid == 0)
				{
					// 本当に見つからないなら、デフォルト値を返す
					enemyMid = 3090006;
					enemyAid = 3090006;
					enemySize = GameUtility.Size.Large;
				}
			}
		}
		mid = enemyMid;
		aid = enemyAid;
	}

	/// <summary>
	/// Ranks enemies by GameUtility.Size order, starting from Normal. An enemy with a lower Size,
	/// an equal Size that loses the id comparison, or no asset is skipped; otherwise it becomes the
	/// new choice.
	/// </summary>
	private void GetAreaEnemyInfoSub(int area, ref int enemyMid, ref int enemyAid, ref GameUtility.Size enemySize)
	{
		var enemys = GamePlayManager.Instance.Enemy.Units(area, true);
		for (int i=0; i<enemys.Count; i++)
		{
			GameUnitModel enemy = enemys[i];
			if (enemySize > enemy.Size || (enemySize == enemy.Size && enemyMid <= enemy.Uid) || enemy.AssetId == 0)
			{
				continue;
			}
			enemySize = enemy.Size;
			enemyMid = enemy.Id;
			enemyAid = enemy.AssetId;
		}
	}

	/// <summary>
	/// User lane i is a candidate when it is stable, BATTLING, idle and was not the last actor.
	/// Enemy i+3 is a candidate when it is idle and was not the last actor, and either it is the
	/// boss or its lane's user is stable. Example: lastActionIndex 4 excludes enemies[1].
	/// </summary>
	private void UpdateActBattlerList()
	{
		generalIntList.Clear();
		for (int i = 0; i < 3; ++i)
		{
			bool isWait = (!users[i].LeaveFlag && nextBattlerModels[i].uid == 0 && userStatus[i] == UserStatus.BATTLING);
			if (isWait && users[i].Status == MpBattlerController.BattlerStatus.IDLING && lastActionIndex != i)
			{
				generalIntList.Add(i);
			}
			if (!isFortress || i < 1)
			{
				if (enemies[i].Status == MpBattlerController.BattlerStatus.IDLING && lastActionIndex - 3 != i)
				{
					if (isFortress || isWait)
					{
						generalIntList.Add(i + 3);
					}
				}
			}
		}
	}

	/// <summary>
	/// The parameter shadows the actionIndex field. The boss picks a random eligible user, and a
	/// lane enemy only attacks its own lane's user. Users always target their lane enemy, or enemy
	/// 0 in fortress mode. Returns -1 when no target exists.
	/// </summary>
	private int GetActionTargetIndex(int actionIndex, bool isEnemy)
	{
		int rtn = -1;
		if (isEnemy)
		{
			if (isFortress)
			{
				generalIntList.Clear();
				for (int i = 0; i < 3; ++i)
				{
					if (!users[i].IsEmpty &&
						!users[i].LeaveFlag && nextBattlerModels[i].uid == EMPTY_USER_ID &&
						userStatus[i] == UserStatus.BATTLING &&
						users[i].Status == MpBattlerController.BattlerStatus.IDLING)
					{
						generalIntList.Add(i);
					}
				}
				if (generalIntList.Count > 0)
				{
					rtn = generalIntList[UnityEngine.Random.Range(0, generalIntList.Count)];
				}
			}
			else
			{
				if (!users[actionIndex].IsEmpty &&
					!users[actionIndex].LeaveFlag && nextBattlerModels[actionIndex].uid == EMPTY_USER_ID &&
					userStatus[actionIndex] == UserStatus.BATTLING &&
					users[actionIndex].Status == MpBattlerController.BattlerStatus.IDLING)
				{
					rtn = actionIndex;
				}
			}
		}
		else
		{
			rtn = (isFortress) ? 0 : actionIndex;
		}

		return rtn;
	}

	private void ResetActionIndex()
	{
		// Saving the finished actor here is what keeps it out of the next UpdateActBattlerList
		// draw.
		lastActionIndex = actionIndex;
		actionIndex = ACTION_INDEX_IDLE;
		actionDelayTime = UnityEngine.Random.Range(BATTLER_ACTION_DELAY_TIME_MIN, BATTLER_ACTION_DELAY_TIME_MAX);
	}

	/// <summary>
	/// Weighted draw: choice falls in [0, total). Example: weights 3, 1 and 6 give total 10.
	/// Choices 0 to 2 pick the first dummy, 3 picks the second, and 4 to 9 pick the third. A
	/// missing unit or asset falls back to fixed ids.
	/// </summary>
	private void GetDummyMonsterId(out int mid, out int aid)
	{
		var dummies = MasterManager.Instance.MpDmyDic;
		mid = 0;
		aid = 0;
		if (dummies != null && dummies.Count > 0)
		{
			if (dummyTotalWeight == 0)
			{
				foreach (var dummy in dummies.Values)
				{
					dummyTotalWeight += dummy.prob;
				}
			}
			int choice = UnityEngine.Random.Range(0, dummyTotalWeight);
			int weightSum = 0;
			foreach (var dummy in dummies.Values)
			{
				if (choice >= weightSum && choice < weightSum + dummy.prob)
				{
					mid = dummy.id;
					break;
				}
				weightSum += dummy.prob;
			}
		}

		var unitMasterModel = MasterManager.Instance.GetUnit(mid);
		if (unitMasterModel == null || unitMasterModel.AssetId == 0)
		{
			// ダミー名：ルームメンバー
			mid = 3000003;
			aid = 3000003;
		}
		else
		{
			aid = unitMasterModel.AssetId;
		}
	}

	/// <summary>
	/// Only user battlers are recolored; enemies keep their color.
	/// </summary>
	public void SetBattlersColor(Color color)
	{
		for (int i = 0; i < users.Length; ++i)
		{
			users[i].SetColor(color);
		}
	}

	/// <summary>
	/// For each uid seated in a lane, MenuManager decides whether the stamp still needs showing.
	/// The icon for that lane is built once and placed at the battler's base position with z of
	/// -700 plus the lane. Scale shrinks by 0.05 per lane, so lane 2 uses 0.9.
	/// </summary>
	public void UpdateStamp(Dictionary<int, MpRtUserStampStructModel> stampDic)
	{
		bool stampShown = false;

		var keys = stampDic.Keys;
		foreach (int uid in keys)
		{
			var stampModel = stampDic[uid];
			int battlerIndex = -1;
			for (int i = 0; i < users.Length; ++i)
			{
				if (users[i].Uid == uid)
				{
					if (MenuManager.Instance.SetStampShown(uid, stampModel, false))
					{
						stampShown = true;
						battlerIndex = i;
						break;
					}
				}
			}

			if (battlerIndex >= 0 && battlerIndex < stampIcons.Length)
			{
				var stampIcon = stampIcons[battlerIndex];
				if (stampIcon == null && stampIconPfb != null)
				{
					var obj = Instantiate(stampIconPfb);
					if (obj != null)
					{
						stampIcon = obj.GetComponent<StampIconController>();
						if (stampIcon != null)
						{
							obj.transform.SetParent(gameObject.transform);
							Vector3 pos = new Vector3(users[battlerIndex].BasePos.x, users[battlerIndex].BasePos.y, -700f + battlerIndex);
							float size = 1f - battlerIndex * 0.05f;
							stampIcon.Build(pos, size);
							obj.name = string.Format("StampIcon{0}", battlerIndex);
							stampIcons[battlerIndex] = stampIcon;
						}
						else
						{
							DestroyObject(obj);
						}
					}
				}

				if (stampIcon != null)
				{
					// アニメ開始
					stampIcon.StartAnimation(stampModel.id);
					SoundManager.Instance.PlayOneShot(seStampRecv);
				}
			}
		}

		// Last stamps are saved only when at least one stamp was shown.
		if (stampShown)
		{
			MenuManager.Instance.SaveLastStamps();
		}

		// Empties the caller's dictionary, so every entry is handled at most once.
		stampDic.Clear();
	}

	/// <summary>
	/// The callback only fires if isMemberAttacking is set, so WaitReadyForMemberAttack must run
	/// first.
	/// </summary>
	public void StartMemberAttack(Action<bool> whenEnd)
	{
		memberAttackWhenEnd = whenEnd;
		DoMemberAttack();
	}

	private bool IsAllBattlerStatusIdle()
	{
		for (int i=0; i<users.Length; i++)
		{
			var battler = users[i];
			// Empty users count as idle unless a join is pending for their lane.
			if ((!battler.IsEmpty && battler.Status != MpBattlerController.BattlerStatus.IDLING) || (battler.IsEmpty && nextBattlerModels[i].uid != EMPTY_USER_ID))
			{
				return false;
			}
		}
		for (int i=0; i<enemies.Length; i++)
		{
			var battler = enemies[i];
			if (!battler.IsEmpty && battler.Status != MpBattlerController.BattlerStatus.IDLING)
			{
				return false;
			}
		}

		return true;
	}

	public IEnumerator WaitReadyForMemberAttack(Action whenEnd)
	{
		// Setting the flag first stops new joins, leaves and attacks from starting while the
		// coroutine waits.
		isMemberAttacking = true;

		float waitTime = 0f;
		while (actionIndex != ACTION_INDEX_IDLE || !IsAllBattlerStatusIdle())
		{
			yield return null;
			// Dividing by timeScale turns scaled frame time back into real time. Example:
			// timeScale 2 with deltaTime 0.032 adds 0.016. While timeScale is 0 no time accrues,
			// so the 5-second cap does not advance.
			if (Time.timeScale > 0f)
			{
				waitTime += Time.deltaTime / Time.timeScale;
			}
			if (waitTime >= 5f)
			{
				break;
			}
		}

		// Forces any pending loads to complete, then allows the entry time plus 0.1 s, 0.6 s in
		// total, for the entries to play.
		if (ForceLoadUnitAssetBundleCallback())
		{
			yield return new UnityEngine.WaitForSeconds(BATTLER_ENTER_TIME + 0.1f);
		}

		ActionUtility.SafeInvoke(whenEnd);
	}

	private void DoMemberAttack()
	{
		bool isSomeBodyAttaking = false;
		// Targets enemies[0], which is the boss in fortress mode. The target is null when that
		// slot is empty.
		var enemyBattler = (!enemies[0].IsEmpty) ? enemies[0] : null;
		for (int i=0; i<users.Length; i++)
		{
			var battler = users[i];
			if (!battler.IsEmpty && battler.Status == MpBattlerController.BattlerStatus.IDLING)
			{
				battler.DoAction(MpBattlerController.BattlerStatus.MEMBER_ATTACK, enemyBattler, 0, DoMemberAttackCallback);
				isSomeBodyAttaking = true;
			}
		}
		if (isSomeBodyAttaking)
		{
			StartCoroutine(ForceEndMemberAttack());
		}
		else
		{
			EndMemberAttack();
		}
	}

	private void DoMemberAttackCallback(int lineIndex, bool isEnemy)
	{
		// どこかのEmptyでないユーザーが攻撃中ならreturn
		for (int i=0; i<users.Length; i++)
		{
			// Ends the attack only when no user is still in MEMBER_ATTACK.
			if (users[i].Status == MpBattlerController.BattlerStatus.MEMBER_ATTACK)
			{
				return;
			}
		}
		EndMemberAttack();
	}
	private void EndMemberAttack()
	{
		// The flag ensures the callback is invoked once, even though both the callbacks and the
		// timeout coroutine call this.
		if (isMemberAttacking)
		{
			isMemberAttacking = false;
			ActionUtility.SafeInvoke(memberAttackWhenEnd, true);
			memberAttackWhenEnd = null;
		}
	}

	private IEnumerator ForceEndMemberAttack()
	{
		// Caps a member attack at 30 seconds in case the battler callbacks never end it.
		yield return new WaitForSeconds(30f);
		EndMemberAttack();
	}

	public IEnumerator RemoveAllUsers(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		// Flags every real player to leave and cancels their pending joins. Their lanes then leave
		// and refill with dummies through UpdateBattlers, which only happens while isClear and
		// isMemberAttacking are both off.
		for (int i=0; i<users.Length; i++)
		{
			if (users[i].IsBattler)
			{
				users[i].LeaveFlag = true;
				nextBattlerModels[i].Reset();
			}
		}
	}

	private bool ForceLoadUnitAssetBundleCallback()
	{
		// Returns true if any battler was still loading, so the caller knows to wait for its
		// entry.
		bool rtn = false;
		for (int i = 0; i < users.Length; ++i)
		{
			if (users[i].Status == MpBattlerController.BattlerStatus.LOADING)
			{
				users[i].ForceLoadUnitAssetBundleCallback();
				rtn = true;
			}
		}
		for (int i = 0; i < enemies.Length; ++i)
		{
			if (enemies[i].Status == MpBattlerController.BattlerStatus.LOADING)
			{
				enemies[i].ForceLoadUnitAssetBundleCallback();
				rtn = true;
			}
		}
		return rtn;
	}

	public void ForceReloadUnitAssetBundle()
	{
		for (int i=0; i<users.Length; i++)
		{
			users[i].ReloadUnitAssetBundle();
		}
		for (int i=0; i<enemies.Length; i++)
		{
			enemies[i].ReloadUnitAssetBundle();
		}
	}

	public void UpdateBattlerName()
	{
		if (users != null)
		{
			for (int i=0; i<users.Length; i++)
			{
				if (users[i].IsBattler)
				{
					users[i].UpdateUserName();
				}
			}
		}
	}

	public void Pause(bool pause, int skipUid=0)
	{
		// The controller's own pause is set first; skipUid is passed through unchanged to every
		// battler.
		isPause = pause;
		if (users != null)
		{
			for (int i=0; i<users.Length; i++)
			{
				users[i].Pause(pause, skipUid);
			}
		}
		if (enemies != null)
		{
			for (int i=0; i<enemies.Length; i++)
			{
				enemies[i].Pause(pause, skipUid);
			}
		}
		if (stampIcons != null)
		{
			for (int i=0; i<stampIcons.Length; i++)
			{
				var stampIcon = stampIcons[i];
				if (stampIcon != null)
				{
					stampIcon.Pause(pause);
				}
			}
		}
	}
}

/*
 * Schedules local notifications for finished explorations, guerrilla dungeon start times and login
 * bonus stamina recovery. ReScheduleLocalNotification cancels everything and then rebuilds all
 * three kinds from saved state and master data, but only when the saved push setting is on.
 * Exploration alerts go through a queue of up to three recent fire times, so that near-duplicate
 * alerts are dropped. Every fire time is measured against WWWManager.Instance.Now, and
 * ScheduleLocalNotification turns it into a delay in seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class PushNotificationManager : SingletonMonoBehaviour
{
	//【Instance】
	private static PushNotificationManager instance = null;
	public static PushNotificationManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The manager is looked up on first access and cached until OnDestroy clears the
				// reference.
				instance = SingletonMonoBehaviour.GetManager<PushNotificationManager> (false);
			}
			return instance;
		}
	}

	//【Const】
	private const string TAG = "PushNotificationManager";

	//【Field】
	private Queue<System.DateTime> explores = new Queue<System.DateTime>();

	//【Mono】
	protected override void OnDestroy() 
	{
		// Clearing the reference makes the next Instance access look the manager up again instead
		// of returning a destroyed object.
		instance = null;
	}
	
	//【Method】
	private void Start()
	{
	}
	/// <summary>
	/// プッシュ通知を全てキャンセルする
	/// </summary>
	public void CancelLocalNotification()
	{
		// Any exception from cancelling is ignored, so ReScheduleLocalNotification still goes on
		// to reschedule.
		try {
			// The duplicate history is emptied together with the cancelled alerts; otherwise new
			// exploration alerts near the old times would be skipped.
			explores.Clear();
			ELANManager.CancelAllNotifications();
		} catch (Exception) {
		}
	}
	/// <summary>
	/// プッシュ通知を再設定する
	/// </summary>
	public void ReScheduleLocalNotification()
	{
		//プッシュを消す
		CancelLocalNotification();
		//プッシュの設定を読み込む
		if (!SaveManager.Instance.LoadPush())
		{
			return;
		}
		//探索終了プッシュ設定
		for (int index = 1; index <= GameUtility.EXPLORE_NUM_MAX; ++index)
		{
			ExploreStateModel explore = SaveManager.Instance.LoadExplore(index);
			if (!explore.NowExplore)
			{
				continue;
			}
			// Save slots are numbered from 1, but GetExploreMessage expects 0 for slot A, so the
			// index is shifted down by one.
			DoScheduleExplore(GetExploreMessage(index - 1), explore.EndAt);
		}

		//ゲリラダンジョン開始プッシュ設定
		ScheduleGuerrilla();

		//ログイン報酬プッシュを設定
		ScheduleLoginBonus();
	}
	/// <summary>
	/// 探索終了プッシュのメッセージを取得
	/// </summary>
	/// <param name="index">0:A～2:Cの値で渡すこと</param>
	private string GetExploreMessage(int index)
	{
		char baseIndex = 'A';
		// The letter is built by adding the index to 'A', so index 1 gives 'B'.
		int message = baseIndex + index;
		return string.Format(StringUtility.EXPLORE_PUSH_MESSAGE, (char)message);
	}
	/// <summary>
	/// 探索終了プッシュ設定
	/// </summary>
	public void ScheduleExplore(int index, int fireHour)
	{
		//プッシュの設定を読み込む
		if (!SaveManager.Instance.LoadPush())
		{
			return;
		}
		DateTime now = WWWManager.Instance.Now;
		string message = GetExploreMessage(index);
		DoScheduleExplore(message, now.AddHours(fireHour));
	}
	/// <summary>
	/// 探索終了プッシュ設定
	/// </summary>
	private void DoScheduleExplore(string msg, DateTime fireDate)
	{
		//現在時刻より前だったら、プッシュ飛ばさない
		if (fireDate < WWWManager.Instance.Now)
		{
			return;
		}
		//前後1分以内に飛ばすプッシュがセット済みだったら、飛ばさない
		foreach (DateTime doneDate in explores)
		{
			// For example, 10:00:30 against a recorded 10:00:00 gives a diff of 30, which is under
			// 60, so that alert is not scheduled.
			int diff = (int)(fireDate - doneDate).TotalSeconds;
			if (Mathf.Abs(diff) < 60)
			{
				return;
			}
		}
		//プッシュ飛ばすので、記録する
		explores.Enqueue(fireDate);
		// The queue keeps only the three most recent fire times, and older ones are no longer
		// checked for duplicates.
		if (3 < explores.Count)
		{
			explores.Dequeue();
		}
		//プッシュ飛ばす
		ScheduleLocalNotification(msg, fireDate);
	}
	/// <summary>
	/// ゲリラダンジョン開始プッシュ設定
	/// </summary>
	private void ScheduleGuerrilla()
	{
		//プッシュを切ってたらば、飛ばさない
		if (!SaveManager.Instance.LoadPush())
		{
			return;
		}
		//全ゲリラダンジョン情報のプッシュを設定
		DateTime now = WWWManager.Instance.Now;
		List<DungeonMasterModel> guerrillas = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Guerrilla);
		foreach (DungeonMasterModel guerrilla in guerrillas)
		{
			//ゲリラの開始時刻を取得
			int[] schedule = GameUtility.GetGuerrillaSchedules(guerrilla.dwDay);
			if (schedule == null || schedule.Length < 1)
			{
				continue;
			}
			foreach (int start in schedule)
			{
				//開始時刻
				DateTime beginAt = new DateTime(guerrilla.BeginAt.Year, guerrilla.BeginAt.Month, guerrilla.BeginAt.Day, start, 0, 0);
				//すでに現在時刻を経過してた場合は、飛ばさない
				if (beginAt < now)
				{
					continue;
				}
				//終了時刻追加
				DateTime endAt = beginAt.AddHours(1);
				//ゲリラ特別ルール反映
				GRuleModel gRule = GameUtility.GetGRule(guerrilla.dwDay);
				if (gRule != null)
				{
					// A special rule, if present, replaces the default one-hour length.
					endAt = beginAt.AddHours(gRule.hours);
				}
				//プッシュメッセージ
				string attrOrTrait = string.Empty;
				if (StringUtility.PUSH_TEXT_ATTR.ContainsKey(guerrilla.name))
				{
					attrOrTrait = StringUtility.PUSH_TEXT_ATTR[guerrilla.name];
				}
				// endAt only appears in the message text; the alert itself fires at beginAt.
				string message = string.Format(StringUtility.GUELLIRRA_PUSH_MESSAGE, guerrilla.name, endAt.ToShortTimeString(), attrOrTrait);
				//プッシュ飛ばす
				ScheduleLocalNotification(message, beginAt);
			}
		}
	}
	/// <summary>
	/// プッシュ通知を作成する
	/// </summary>
	/// <param name="alert">通知メッセージ</param>
	/// <param name="fireDate">タップタイム</param>
	void ScheduleLocalNotification(string alert, DateTime fireDate)
	{
		//現在時刻より前だったら、プッシュ飛ばさない
		if (fireDate < WWWManager.Instance.Now)
		{
			return;
		}
		//通知
		TimeSpan diff = fireDate - WWWManager.Instance.Now;

		// Android
		ELANNotification localNotification = new ELANNotification ();

		localNotification.message = alert;
		localNotification.title = StringUtility.PUSH_TITLE;
		localNotification.repetition = 0;
		// The delay is truncated to whole seconds, so 90.7 seconds becomes 90.
		localNotification.delay = (long)diff.TotalSeconds;
		localNotification.useSound = true;
		localNotification.useVibration = true;

		localNotification.send ();
		localNotification = null;
	}
	/// <summary>
	/// ログイン報酬プッシュを設定
	/// </summary>
	private void ScheduleLoginBonus()
	{
		//プッシュを切ってたらば、飛ばさない
		if (!SaveManager.Instance.LoadPush())
		{
			return;
		}
		//今後1週間のスタミナ回復時間を算出、午前4時以外ならプッシュ飛ばす
		DateTime now = WWWManager.Instance.Now;
		DateTime dt_end = now.AddDays(7.0);
		// Alerts step every 8 hours from the next recovery time for one week; a 12:00 start gives
		// 12:00, 20:00 and 04:00, and so on.
		for (DateTime dt = MenuManager.Instance.GetNextLoginBonusStaminaRecoverTime(now); dt < dt_end; dt = dt.AddHours(8.0))
		{
			// Hour 4 is skipped; with an 8-hour step, every third alert is dropped whenever a 4:00
			// slot occurs.
			if (4 != dt.Hour)
			{
				ScheduleLocalNotification(StringUtility.LoginBonusPushMessage, dt);
			}
		}
	}
}

/*
 * Stores the user's achieved and received mission records as arrays and builds lookup tables from
 * them lazily, on the first read after the data changes. Setting Achieved or Received clears the
 * caches derived from it, so the next read rebuilds them. Received records are split into daily
 * missions, kept as id to a list of achieved stamps, and other missions, kept as id to record.
 * AchievedWithoutReceived combines both tables with the achieved array to list rewards not yet
 * collected. The remaining classes are plain serializable containers for API results.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザのミッション進行状況
/// </summary>
[Serializable]
public class UserMissionModel
{
	/// <summary> 達成したミッションの情報</summary>
	public UserAchievedMisModel[] achieved;
	/// <summary>受け取ったミッションの情報</summary>
	public UserReceivedMisModel[] received;

	/// <summary>達成したミッション辞書型</summary>
	private Dictionary<int, UserAchievedMisModel> achievedDic = new Dictionary<int, UserAchievedMisModel>(UnityUtility.IntComparer);
	/// <summary>受け取ったミッション辞書型</summary>
	private Dictionary<int, UserReceivedMisModel> receivedDic = new Dictionary<int, UserReceivedMisModel>(UnityUtility.IntComparer);
	/// <summary>デイリーミッションの受け取り済み情報</summary>
	private Dictionary<int, List<string>> dailyReceived = new Dictionary<int, List<string>>(UnityUtility.IntComparer);
	/// <summary>未受け取りのミッション達成情報</summary>
	private List<UserAchievedMisModel> achievedWithoutReceived = new List<UserAchievedMisModel>(1024);

	public UserMissionModel()
	{
	}

	/// <summary>
	/// Assigns through the property setters, so the caches start empty and are built on first use.
	/// </summary>
	public UserMissionModel(UserAchievedMisModel[] achieved, UserReceivedMisModel[] received)
	{
		Achieved = achieved;
		Received = received;
	}

	/// <summary> 達成したミッションの情報</summary>
	public UserAchievedMisModel[] Achieved
	{
		get { return achieved; }
		set
		{
			achieved = value;
			achievedDic.Clear();
			// achievedWithoutReceived depends on both arrays, so each setter clears it.
			achievedWithoutReceived.Clear();
		}
	}

	/// <summary>達成したミッション辞書型</summary>
	public Dictionary<int, UserAchievedMisModel> AchievedDic
	{
		get
		{
			// An empty dictionary triggers a rebuild, so a non-empty array is indexed once per
			// assignment. For a repeated id, the record whose achieved string compares greater
			// under string.Compare wins.
			if (achievedDic.Count == 0 && achieved != null)
			{
				for (int i = 0, max = achieved.Length; i < max; ++i)
				{
					UserAchievedMisModel model = null;
					// 同じミッションIDは新しい日付情報で上書きされる見込み
					if (achievedDic.TryGetValue(achieved[i].id, out model))
					{
						if (string.Compare(model.achieved, achieved[i].achieved) < 0)
						{
							achievedDic[achieved[i].id] = achieved[i];
						}
					}
					else
					{
						achievedDic.Add(achieved[i].id, achieved[i]);
					}
				}
			}
			return achievedDic;
		}
	}

	/// <summary>受け取ったミッション情報</summary>
	public UserReceivedMisModel[] Received
	{
		get
		{
			return received;
		}
		set
		{
			received = value;
			receivedDic.Clear();
			dailyReceived.Clear();
			achievedWithoutReceived.Clear();
		}
	}

	/// <summary>受け取ったミッション辞書型</summary>
	public Dictionary<int, UserReceivedMisModel> ReceivedDic
	{
		get
		{
			UpdateReceived();
			return receivedDic;
		}
	}

	/// <summary>デイリーミッションの受け取り済み情報</summary>
	public Dictionary<int, List<string>> DailyReceived
	{
		get
		{
			UpdateReceived();
			return dailyReceived;
		}
	}

	/// <summary>未受け取りのミッション達成情報</summary>
	public List<UserAchievedMisModel> AchievedWithoutReceived
	{
		get
		{
			// Built once per assignment; reading DailyReceived and ReceivedDic fills those tables
			// first if they are still empty.
			if (achievedWithoutReceived.Count == 0 && achieved != null)
			{
				// 達成しているがまだ受け取っていないミッションを積む
				for (int i = 0, max = achieved.Length; i < max; ++i)
				{
					UserAchievedMisModel model = achieved[i];
					int misId = model.id;
					List<string> receivedAchieved = null;
					// A daily mission counts as collected only when its exact achieved string is
					// among the stamps received for that id. Any other mission counts as collected
					// as soon as its id is in ReceivedDic, whatever the stamp.
					if (DailyReceived.TryGetValue(misId, out receivedAchieved))
					{
						bool isReceived = false;
						if (received != null)
						{
							for (int j = 0; j < receivedAchieved.Count; ++j)
							{
								if (receivedAchieved[j] == model.achieved)
								{
									isReceived = true;
									break;
								}
							}
						}

						if (!isReceived)
						{
							achievedWithoutReceived.Add(model);
						}
					}
					else if (!ReceivedDic.ContainsKey(misId))
					{
						achievedWithoutReceived.Add(model);
					}
				}
			}
			return achievedWithoutReceived;
		}
	}

	/// <summary>
	/// データを更新する
	/// </summary>
	private void UpdateReceived()
	{
		// Builds both tables in one pass, and only when both are empty. Non-daily ids must be
		// unique in received, since Dictionary.Add throws on a repeated key, while a daily id
		// gathers one stamp per record.
		if (receivedDic.Count == 0 && dailyReceived.Count == 0 && received != null)
		{
			for (int i = 0, max = received.Length; i < max; ++i)
			{
				var model = received[i];
				int misId = model.id;
				if (MissionHelper.IsDailyMission(misId))
				{
					List<string> receivedAchieved = null;
					if (!dailyReceived.TryGetValue(misId, out receivedAchieved))
					{
						receivedAchieved = new List<string>();
						dailyReceived.Add(misId, receivedAchieved);
					}
					receivedAchieved.Add(model.achieved);
				}
				else
				{
					receivedDic.Add(misId, model);
				}
			}
		}
	}
}

/// <summary>
/// 全ユーザのミッション保持状況.
/// </summary>
[Serializable]
public class LoadUserMissionModel
{
	/// <summary>完了済みミッションID一覧</summary>
	public int[] finished;
	/// <summary>未受領ミッション数</summary>
	public int unreceivedCnt;
}

/// <summary>
/// ミッション報酬受け取りAPI結果
/// </summary>
[Serializable]
public class WWWMissionReceiveRewardResultModel : WWWModel
{
	public MissionReceiveRewardResultModel vals;
}

/// <summary>
/// ミッション報酬受け取りAPI結果 結果値
/// </summary>
[Serializable]
public class MissionReceiveRewardResultModel
{
	/// <summary>GET KPコイン数</summary>
	public int coin;
	/// <summary>GET KPポイント数</summary>
	public int point;
	/// <summary>GETムーンストーン数</summary>
	public int mstone;
	/// <summary>GET特殊バトル開放ﾁｹｯﾄ数</summary>
	public int bTicket;
	/// <summary>GETスタミナドリンク数</summary>
	public int staDrug;
	/// <summary>GETAPドリンク数</summary>
	public int apDrug;
	/// <summary>(統合所持上限)</summary>
	public int monMax;
	/// <summary>GETユニットリスト(ユニットが付与された場合)</summary>
	public AddUnitModel[] unit;
	/// <summary>解放されたクエストID</summary>
	public int rDungId;
	/// <summary>報酬受け取り日時</summary>
	public string received;
}

/// <summary>
/// ユーザのミッション進行状況取得API結果
/// </summary>
[Serializable]
public class WWWMissionUserResultModel : WWWModel
{
	public MissionUserResultModel vals;
}

[Serializable]
public class MissionInProgressModel
{
	/// <summary>ミッションid</summary>
	public int misId;
	/// <summary>進捗状況1</summary>
	public long progress1;
	/// <summary>進捗状況2</summary>
	public long progress2;
	/// <summary>進捗状況3</summary>
	public long progress3;
}

[Serializable]
public class MissionUserResultModel
{
	/// <summary>現在実行中のミッションID一覧</summary>
	public MissionInProgressModel[] inProgress;
	/// <summary>ユーザのミッション進行状況</summary>
	public UserMissionModel mission;
}

[Serializable]
public class UserAchievedMisModel
{
	/// <summary>ミッションid</summary>
	public int id;
	/// <summary>達成日時</summary>
	public string achieved;

	public UserAchievedMisModel()
	{
	}

	public UserAchievedMisModel(int _misId, string _dateTime)
	{
		id = _misId;
		achieved = _dateTime;

		// 保存サイズ縮小のため、先頭12文字に切り詰めて保持
		if (_dateTime.Length > 12)
		{
			achieved = _dateTime.Substring(0, 12);
		}
	}

	public DateTime AchievedAt
	{
		// Parses the stored, possibly shortened string each time the property is read.
		get { return GameUtility.ParseDate(achieved); }
	}
}

/*
 * Fills the reward slots of a battle result dialog from an array of numeric bonuses and an array
 * of gained units. Setup turns each positive bonus, and each run of matching units, into a queued
 * reward entry. It hands the entries to the slots in order, blanks the remaining slots and shifts
 * the slot row by the number of blanks. Start only sets the fixed label texts.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleIntruderRewardDialogController : UIDialogViewController
{
	[SerializeField]
	TextLabel textLabel;

	public GameObject[] rewardSlots;
	public GameObject rewardItemRoot;

	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;
		[SerializeField]
		public tk2dTextMesh rewardTitle;

		public void Setup()
		{
			UnityUtility.SetText(this.title, StringUtility.Dialogs.BattleIntruderRewardDialog.TITLE);
			UnityUtility.SetText(this.rewardTitle, StringUtility.Dialogs.BattleIntruderRewardDialog.REWARD_TITLE);
		}
	}

	/// <summary>
	/// One queued reward: its type and count, plus the unit's mid and mslv, which only monster
	/// entries pass on to the slot.
	/// </summary>
	struct StReward
	{
		public GameUtility.RewardType type;
		public int cnt;
		public int mslv;
		public int mid;

		public StReward(GameUtility.RewardType _type, int _cnt, int _mslv, int _mid)
		{
			this.type = _type;
			this.cnt = _cnt;
			this.mslv = _mslv;
			this.mid = _mid;
		}
	}

	void Awake()
	{
	}

	protected override void Start()
	{
		base.Start ();

		this.textLabel.Setup ();
	}

	public void Setup(int[] bonuses, AddUnitModel[] units)
	{
		// Position i in this table is the type of bonuses[i], so bonuses must be ordered the same
		// way.
		GameUtility.RewardType[] rewardType = {
			GameUtility.RewardType.Bp,
			GameUtility.RewardType.BTicket,
			GameUtility.RewardType.Coin,
			GameUtility.RewardType.Point,
			GameUtility.RewardType.StaDrug, 
			GameUtility.RewardType.ApDrug,
			GameUtility.RewardType.Monster
		};
		Queue<StReward> rewards = new Queue<StReward>();

		int count = bonuses.Length;
		for ( int i = 0; i < count; i++ )
		{
			int bonus = bonuses[i];
			// Zero or negative bonuses produce no entry.
			if ( bonus < 1 )
			{
				continue;
			}

			StReward reward = new StReward(rewardType[i], bonus, 0, 0);
			rewards.Enqueue(reward);
		}

		// Counts the units for each key built from mid, monLv and monSlv, so the same monster at
		// another level or slv is counted separately.
		Dictionary<string, int> monsterSameKeyCountDictionary = new Dictionary<string, int>(UnityUtility.StringComparer);

		// A null units array is treated as empty.
		count = units == null ? 0 : units.Length;
		for ( int i = 0; i < count; i++ )
		{
			string key = string.Format("{0}_{1}_{2}", units[i].mid, units[i].monLv, units[i].monSlv);
			if ( monsterSameKeyCountDictionary.ContainsKey(key) )
			{
				monsterSameKeyCountDictionary[key]++;
			}
			else
			{
				monsterSameKeyCountDictionary[key] = 1;
			}
		}

		for ( int i = 0; i < count; i++ )
		{
			// 同じ進化段階のモンスターは集約する
			string key = string.Format("{0}_{1}_{2}", units[i].mid, units[i].monLv, units[i].monSlv);
			StReward reward = new StReward(GameUtility.RewardType.Monster, monsterSameKeyCountDictionary[key], units[i].monSlv, units[i].mid);
			rewards.Enqueue(reward);
			// After one entry is queued, the index skips the rest of that key's count; e.g. three
			// adjacent units keyed 5_10_2 give one reward with cnt 3, and the loop resumes after
			// the third.
			i += monsterSameKeyCountDictionary[key] - 1;
		}

		// リストアップした報酬を枠数分表示する.
		int dataNum = rewards.Count;
		// Slots are filled in queue order, bonus entries first and then monster entries. Entries
		// beyond the slot count are never dequeued and so are not shown, and slots beyond the
		// entry count get RewardType.None.
		foreach ( var obj in rewardSlots )
		{
			var reward = obj.GetComponent<RewardSlotItemController>() as RewardSlotItemController;
			if ( 0 < rewards.Count )
			{
				StReward data = rewards.Dequeue();

				if ( data.type != GameUtility.RewardType.Monster )
				{
					reward.Setup(data.type, 0, data.cnt, 0, null);
				}
				else
				{
					reward.Setup(data.type, data.mid, data.cnt, data.mslv, null);
				}
			}
			else
			{
				reward.Setup(GameUtility.RewardType.None, 0, 0, 0, null);
				continue;
			}
		}

		// 表示スロット数が足りない場合、調整する.
		Vector3 pos = rewardItemRoot.transform.localPosition;
		// Each empty slot moves the row 40 to the right; e.g. 5 slots and 3 rewards move it by 80.
		pos.x += ( this.rewardSlots.Length - dataNum ) * 40;
		rewardItemRoot.transform.localPosition = pos;
	}
}

/*
 * Holds a mail body made of message text, present entries and two link strings, with helpers over
 * the presents. PresentCount and HasPresent skip entries whose type is Invalid. CountRewardType,
 * and ContainsRewardType through it, sums cnt over the matching entries, so it counts items rather
 * than entries.
 */
using System;

/// <summary>
/// 「受取/管理画面」から送信される特定メール
/// </summary>
[Serializable]
public class AdminDetailMsgData
{
	public string msg;
	public AdminDetailPresentData[] presents;
	public string aUri;
	public string iUri;

	/// <summary>先頭の報酬のID</summary>
	public int PrimaryBonusId
	{
		get
		{
			// Null and empty arrays both give 0; otherwise the first entry's id is returned even
			// when its type is Invalid.
			if (presents == null || presents.Length == 0)
			{
				return 0;
			}

			return presents[0].id;
		}
	}

	/// <summary>報酬数</summary>
	public int PresentCount
	{
		get
		{
			if (presents == null)
			{
				return 0;
			}

			int var = 0;
			for (int i = 0; i < presents.Length; ++i)
			{
				if (presents[i].RewardType == GameUtility.RewardType.Invalid)
				{
					continue;
				}

				++var;
			}

			return var;
		}
	}

	/// <summary>操作が可能なリンクがある</summary>
	public bool HasUri()
	{
		return ((aUri != null && aUri != string.Empty) || (iUri != null && iUri != string.Empty));
	}

	/// <summary>報酬付きか</summary>
	public bool HasPresent()
	{
		if (presents == null)
		{
			return false;
		}

		for (var i = 0; i < presents.Length; ++i)
		{
			if (presents[i].RewardType != GameUtility.RewardType.Invalid)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>ある報酬の個数</summary>
	public int CountRewardType(GameUtility.RewardType rewardType)
	{
		if (presents == null)
		{
			return 0;
		}

		var cnt = 0;

		for(int i = 0, max =presents.Length; i < max; ++i)
		{
			var present = presents[i];
			if ((int)rewardType != present.type)
			{
				continue;
			}

			// Example: two matching entries with cnt 2 and 3 give 5, while matches whose counts
			// sum to 0 make ContainsRewardType false.
			cnt += present.cnt;
		}

		return cnt;
	}

	public bool ContainsRewardType(GameUtility.RewardType rewardType)
	{
		return (0 < CountRewardType(rewardType));
	}
}

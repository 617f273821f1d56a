/*
 * Mail data for the present box: UserMailModel holds the raw record, and MailModel wraps it with
 * read state and lazily parsed reward bodies. MailModel picks a parser by mail type: types 2 to 4
 * use MailClassRewardData, type 10 uses MailGvmRewardData, and the IsDetailMsg list uses
 * AdminDetailMsgData. Counting is routed through whichever body applies, and a failed parse leaves
 * the cached body null.
 */
using System;

/// <summary>
/// プレゼントボックスメール情報
/// </summary>
[Serializable]
public class UserMailModel
{
	public int id;
	public int type;
	public int sUid;
	public string title;
	public string msg;
	public int bonusId;
	public int cnt;
	public int offered;
	public string distFinish;
	public string recBeginAt;
	public string recEndAt;
	public string createdAt;

	public bool HasBonus
	{
		get
		{
			// Any positive bonusId makes the mail count as carrying a bonus, whatever its type.
			if (0 < bonusId)
			{
				// メール本文解析が必要なボーナス
				return true;
			}

			switch (type)
			{
				case 10:
				case 12:
				case 13:
				case 14:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
					// メール本文解析が必要なボーナス
					return true;
			}

			return false;
		}
	}
	
	public bool HasReceived
	{
		// Any non-zero offered value, including the 2 that marks expiry, counts as received.
		get { return (offered != 0); }
	}

	public bool Expired
	{
		get { return (offered == 2); }
		// Setting true writes 2; setting false leaves offered unchanged, so expiry cannot be
		// cleared here.
		set
		{
			if (value)
			{
				offered = 2;
			}
		}
	}
}

/// <summary>
/// プレゼントボックスメールアイコンリスト・プレゼントボックス一覧用モデル
/// </summary>
[Serializable]
public class MailModel
{
	public UserMailModel mail;
	public bool hasRead;
	public int receiveState;
	public int hash;
	private MailClassRewardData classReward;
	private MailGvmRewardData gvmReward;
	private AdminDetailMsgData detailMsg;

	public bool HasRead
	{
		get
		{
			if (mail.HasReceived)
			{
				return true;
			}

			return hasRead;
		}
	}

	public MailClassRewardData ClassReward
	{
		get
		{
			// Parses mail.msg only for reward types and only while nothing is cached. The
			// swallowed exception leaves the field null, so the next read tries parsing again.
			if (classReward == null && IsReward)
			{
				try
				{
					classReward = JSONSerializer.Deserialize<MailClassRewardData>(mail.msg, false);
				}
				catch (Exception)
				{
				}
			}

			return classReward;
		}
	}

	public MailGvmRewardData GvmReward
	{
		get
		{
			if (gvmReward == null && IsGvmReward)
			{
				try
				{
					gvmReward = JSONSerializer.Deserialize<MailGvmRewardData>(mail.msg, false);
				}
				catch(Exception)
				{
				}
			}

			return gvmReward;
		}
	}

	public AdminDetailMsgData DetailMsg
	{
		get
		{
			if (detailMsg == null && IsDetailMsg)
			{
				try
				{
					detailMsg = JSONSerializer.Deserialize<AdminDetailMsgData>(mail.msg, false);
				}
				catch (Exception)
				{
				}
			}

			return detailMsg;
		}
	}

	/// <summary>解析が必要なメール種別か？</summary>
	public bool IsDetailMsg
	{
		get
		{
			// Type 11 is parsed here but is absent from UserMailModel.HasBonus, so
			// MailModel.HasBonus depends on its presents. Types 10 and 17 are the reverse.
			switch (mail.type)
			{
				case 11:
				case 12:
				case 13:
				case 14:
				case 16:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
					return true;
			}

			return false;
		}
	}

	public bool IsReward
	{
		get
		{
			// 4：放送時一括用報酬付き
			return (3 == mail.type || 2 == mail.type || 4 == mail.type);
		}
	}

	public bool IsBonus
	{
		get { return (mail.type == 5 || mail.type == 6 || mail.type == 7); }
	}

	/// <summary>GvMボーナス受け取りメールか？</summary>
	public bool IsGvmReward
	{
		get { return (10 == mail.type); }
	}

	/// <summary>ログインボーナス受け取りメールか？</summary>
	public bool IsLoginBonus
	{
		get { return (mail.type == 7); }
	}

	/// <summary>ガチャメールか？</summary>
	public bool IsGacha
	{
		get { return (mail.type == 17); }
	}

	/// <summary>ガチャを含むメールか</summary>
	public bool ContainsGacha
	{
		get
		{
			return IsGacha || (mail.type == 11
				&& (DetailMsg.ContainsRewardType(GameUtility.RewardType.Gacha) || DetailMsg.ContainsRewardType(GameUtility.RewardType.MissionGacha)));
		}
	}

	public bool ContainsDungeon
	{
		get
		{
			// Checks DetailMsg for null, so mail types outside the list, or bodies that failed to
			// parse, give false.
			return DetailMsg != null && DetailMsg.ContainsRewardType(GameUtility.RewardType.Dungeon);
		}
	}

	/// <summary>ボーナスメールか</summary>
	public bool HasBonus
	{
		// True from the raw record alone, or from a parsed detail body with at least one present
		// whose type is not Invalid.
		get { return mail.HasBonus || (DetailMsg != null && DetailMsg.HasPresent()); }
	}

	/// <summary>受け取り済みか</summary>
	public bool HasReceived
	{
		get { return mail.HasReceived; }
	}

	/// <summary>有効期限切れか</summary>
	public bool Expired
	{
		get { return mail.Expired; }
	}

	/// <summary>ボーナスをもつユニット数</summary>
	public int BonusUnitCount
	{
		get
		{
			// Branches are tried in order, so a type that matches an earlier check never reaches
			// the later ones.
			if (IsReward)
			{
				// プレゼントボックスメールのボーナス
				var reward = ClassReward;
				return reward.BonusUnitCount;
			}
			else if (IsGvmReward)
			{
				// GvMボーナスのボーナス
				var reward = GvmReward;
				return reward.BonusUnitCount;
			}
			else if (IsDetailMsg)
			{
				// 報酬取得に解析が必要なメール
				return DetailMsg.CountRewardType(GameUtility.RewardType.Monster);
			}
			else if (IsBonus)
			{
				// Only a bonusId above 10000 counts: bonusId 10001 with cnt 3 gives 3, while
				// bonusId 5 gives 0.
				return 10000 < mail.bonusId ? mail.cnt : 0;
			}
			else if (IsGacha)
			{
				return 1;
			}

			return 0;
		}
	}

	/// <summary>受取可能日時を過ぎているか</summary>
	public bool IsReceivable(DateTime now)
	{
		if (string.IsNullOrEmpty(mail.recBeginAt))
		{
			// 受取制限期限なし
			return true;
		}

		// The start time is inclusive, so a mail becomes receivable exactly at recBeginAt.
		return (GameUtility.ParseDate(mail.recBeginAt) <= now);
	}

	/// <summary>ボーナス数</summary>
	public int GetBonusCount(GameUtility.LoginBonusType type)
	{
		// The login bonus type is converted once for the parsed-body branches, while the IsBonus
		// branch compares the raw value against bonusId.
		var rewardType = GameUtility.BonusTypeToRewardType((int)type);

		if (IsReward)
		{
			// プレゼントボックスメールのボーナス
			var reward = ClassReward;
			return reward.GetBonusCount(rewardType);
		}
		else if (IsGvmReward)
		{
			// GvMボーナスのボーナス
			var reward = GvmReward;
			return reward.GetBonusCount(rewardType);
		}
		else if (IsBonus && (mail.bonusId == (int)type))
		{
			return mail.cnt;
		}
		else if (DetailMsg != null && DetailMsg.ContainsRewardType(rewardType))
		{	// 報酬取得に解析が必要なメール
			return DetailMsg.CountRewardType(rewardType);
		}

		return 0;
	}

	public enum ReceiveState
	{
		cancel = 0,	// 保留
		submit		// 受け取り
	}
}

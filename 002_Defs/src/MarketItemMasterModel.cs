using System;
using System.Collections.Generic;

/// <summary>
/// パック情報に付属するアイテム単独
/// </summary>
[Serializable]
public class MarketItemContentModel
{
	/// <summary>
	/// ０：X　１：コイン　２：マナストーン　３：スペシャルコイン　４：ユニット　５：バトルチケット　６：スタミナ回復　７：AP回復　８：図鑑ページ解放　９：石板解放　１０：ガチャチケット
	/// GameUtilitys.RewardTypeと連携している
	/// </summary>
	public int type;
	/// <summary>
	/// 数量
	/// </summary>
	public int cnt;
	/// <summary>
	/// ユニット情報
	/// </summary>
	public AddUnitModel unit;

	/// <summary>
	/// タイプをEnum[GameUtility.RewardType]で返す
	/// </summary>
	public GameUtility.RewardType RewardType
	{
		// The cast depends on the numeric order listed in the type comment matching
		// GameUtility.RewardType.
		get { return (GameUtility.RewardType)this.type; }
	}

	/// <summary>
	/// モンスターのボーナスIDを返す
	/// </summary>
	public int BonusId
	{
		// The unit getters return 0 or null when the content carries no unit.
		get { return (this.unit != null) ? this.unit.mid : 0; }
	}

	/// <summary>
	/// モンスターのレベルを返す
	/// </summary>
	public int Lv
	{
		get { return (this.unit != null) ? this.unit.monLv : 0; }
	}

	/// <summary>
	/// モンスターの魔力レベルを返す
	/// </summary>
	public int Slv
	{
		get { return (this.unit != null) ? this.unit.monSlv : 0; }
	}

	/// <summary>
	/// モンスターの加護を返す
	/// </summary>
	public List<BadgeModel> Badges
	{
		get { return (this.unit != null) ? this.unit.badges : null; }
	}

	/// <summary>
	/// モンスターのサブ要素１を返す
	/// </summary>
	public int Sub1Attr
	{
		get { return (this.unit != null) ? this.unit.sub1Attr : 0; }
	}

	/// <summary>
	/// モンスターのサブ要素２を返す
	/// </summary>
	public int Sub2Attr
	{
		get { return (this.unit != null) ? this.unit.sub2Attr : 0; }
	}
}

/// <summary>
/// マーケットの日数限定のアイテムモデル
/// </summary>
[Serializable]
public class MarketItemDailyModel
{
	/// <summary>
	/// コンテンツアイテム
	/// </summary>
	public MarketItemContentModel[] contents;
	/// <summary>
	/// 有効日数
	/// </summary>
	public int days;
}

/// <summary>
/// マーケットアイテム
/// </summary>
[Serializable]
public class MarketItemModel
{
	/// <summary>
	/// ID
	/// </summary>
	public int id;
	/// <summary>
	/// productid
	/// </summary>
	public string productId;
	/// <summary>
	/// 開始日時
	/// </summary>
	public string beginAt;
	/// <summary>
	/// 終了日時
	/// </summary>
	public string endAt;
	/// <summary>
	/// 商品名
	/// </summary>
	public string name;
	/// <summary>
	/// ０：非公開　１：表示
	/// </summary>
	public int status;
	/// <summary>
	/// 価格
	/// </summary>
	public int price;
	/// <summary>
	/// 購入制限数量　０制限なし
	/// </summary>
	public int limit;
	/// <summary>
	/// 購入済み数
	/// </summary>
	public int purchased;
	/// <summary>
	/// 説明文
	/// </summary>
	public string description;
	/// <summary>
	/// 画像
	/// </summary>
	public int img;
	/// <summary>
	/// 購入後の遷移先 null：非該当
	/// </summary>
	public string url;
	/// <summary>
	/// 確定内容一覧
	/// </summary>
	public MarketItemContentModel[] contents;
	/// <summary>
	/// 毎日設定情報
	/// </summary>
	public MarketItemDailyModel daily;

	/// <summary>
	/// この商品を購入可能かどうか
	/// </summary>
	public bool CanMakePurchase
	{
		get { return 1 == this.status; }
	}

	/// <summary>
	/// 購入回数制限に違反しているかどうか
	/// </summary>
	public bool IsLimitOver
	{
		// A limit of 0 means unlimited. With limit 3, purchased 3 is over the limit and purchased
		// 2 is not.
		get { return 0 < this.limit && !(this.limit > this.purchased); }
	}

	/// <summary>
	/// 購入回数制限があるかどうか
	/// </summary>
	public bool HasLimitCount
	{
		get { return 0 < this.limit; }
	}

	/// <summary>
	/// 終了時間があるかどうか
	/// </summary>
	public bool HasLimitTime
	{
		get { return !string.IsNullOrEmpty(this.endAt); }
	}

	/// <summary>
	/// 配布対象のアイテム数
	/// </summary>
	public int ContentsCount
	{
		get { return (this.contents != null) ? this.contents.Length : 0; }
	}

	/// <summary>
	/// 配布対象にガチャが含まれているかどうか
	/// </summary>
	public bool ContainsGacha
	{
		get
		{
			if (this.contents == null)
			{
				return false;
			}

			foreach (var content in this.contents)
			{
				if (content.RewardType == GameUtility.RewardType.Gacha)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// 連続日間のボーナスアイテム数
	/// </summary>
	public int ContinuousBonusCount
	{
		// 0 when either daily or its contents is missing.
		get { return (this.daily != null && daily.contents != null) ? this.daily.contents.Length : 0; }
	}

	/// <summary>
	/// 連続日間ボーナスを持つかどうか
	/// </summary>
	public bool HasContinuousBonus
	{
		get { return this.daily != null && daily.contents != null && 0 < this.daily.contents.Length; }
	}

	/// <summary>
	/// 連続日間ボーナスに石が含まれているかどうか
	/// </summary>
	public bool ContinuousBonusContainsStone
	{
		get
		{
			if (!this.HasContinuousBonus)
			{
				return false;
			}
			for (int i = 0; i < this.daily.contents.Length; i++)
			{
				var bonus = this.daily.contents[i];
				if (bonus.RewardType == GameUtility.RewardType.Stone)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// 連続日間ボーナスに石以外のアイテムが含まれているかどうか
	/// </summary>
	public bool ContinuousBonusContainsItem
	{
		get
		{
			if (!this.HasContinuousBonus)
			{
				return false;
			}
			for (int i = 0; i < this.daily.contents.Length; i++)
			{
				var bonus = this.daily.contents[i];
				// Invalid and Stone are excluded; any other reward type counts as an item.
				if (bonus.RewardType != GameUtility.RewardType.Invalid && bonus.RewardType != GameUtility.RewardType.Stone)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// 指定日時までに終了しているかどうか
	/// </summary>
	/// <param name="now"></param>
	/// <returns></returns>
	public bool HasExpired(DateTime now)
	{
		if (string.IsNullOrEmpty(this.endAt))
		{
			return false;
		}
		// Expiry is inclusive, so an end exactly at now counts as expired; with no endAt the item
		// never expires.
		return GameUtility.ParseDate(this.endAt) <= now;
	}

	/// <summary>
	/// スプライトのアセット名
	/// </summary>
	public string SpriteName
	{
		// The sprite is named by id, e.g. id 12 gives "12".
		get { return this.id.ToString(); }
	}

	/// <summary>
	/// 指定した日数の連続日間ボーナスアイテムを受け取れるかどうか
	/// </summary>
	/// <param name="receivedDays"></param>
	/// <returns></returns>
	public bool IsContinuousBonusRecievable(int receivedDays)
	{
		if ( this.daily == null )
			return false ;
		
		// Days 1 to days inclusive qualify; with days 7, day 7 qualifies and day 8 does not.
		return 0 < receivedDays && !( receivedDays > this.daily.days );
	}
	
	/// <summary>
	/// 指定した日数の連続日間ボーナスアイテムを最終日以外で受け取れるかどうか
	/// </summary>
	/// <param name="receivedDays"></param>
	/// <returns></returns>
	public bool IsContinuousBonusRecievableExceptLastDay(int receivedDays)
	{
		if ( this.daily == null )
			return false ;

		// The last day is excluded; with days 7 only days 1 to 6 qualify.
		return 0 < receivedDays && receivedDays < this.daily.days;
	}
}

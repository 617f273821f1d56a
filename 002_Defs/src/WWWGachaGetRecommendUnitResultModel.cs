using System;

/// <summary>
/// お勧めユニットリスト取得Response
/// </summary>
[Serializable]
public class WWWGachaGetRecommendUnitResultModel : WWWModel
{
	public GachaGetRecommendUnitResultModel vals;
}

[Serializable]
public class RecommendUnitModel
{
	//モンスターのボーナスID
	public int mid;
	//最低モンスターレベル(シリアル化されてユニークなモンスターとなり得る要素 monLv)
	public int minLv;
	//最大モンスターレベル(シリアル化されてユニークなモンスターとなり得る要素 monLv)
	public int maxLv;
	//最低モンスター魔力レベル(シリアル化されてユニークなモンスターとなり得る要素 monSlv)
	public int minSLv;
	//最大モンスター魔力レベル(シリアル化されてユニークなモンスターとなり得る要素 monSlv)
	public int maxSLv;
	//出現率
	public int rate;
	//加護出現率
	public int rateBadge;
	//要素１０％アップ 0=無効　１ = 有効
	public int isSpecial;
	//加護指定(上限未満の配列)
	public int[] fixBadges;

	/// <summary>
	/// 排出率アップ判定
	/// </summary>
	public bool HyperUp
	{
		get
		{
			// A rate of 150 or more counts as a rate up.
			return 150 <= this.rate;
		}
	}

	/// <summary>
	/// 排出率アップ　表示文字列　存在しない場合はstring.Empty
	/// </summary>
	public string GetHyperUpString()
	{
		if (!this.HyperUp)
		{
			return string.Empty;
		}

		// Integer division; rate 250 gives 2 and adds the multiplier text, while rate 150 gives 1
		// and shows no multiplier.
		int pow = this.rate / 100;
		string powText = (2 > pow) ? string.Empty : (StringUtility.POW + pow.ToString());
		return string.Format(StringUtility.GACHA_HYPER_UP_FORMAT, powText);
	}

	/// <summary>
	/// レベル固定判定
	/// </summary>
	public bool LevelFix
	{
		get
		{
			// maxLv of 1 never counts as fixed, even when min and max are equal.
			return 1 < this.maxLv && this.minLv == this.maxLv;
		}
	}

	/// <summary>
	/// レベル固定　表示文字列
	/// </summary>
	public string GetLevelFixString(bool isMax)
	{
		return isMax
			? string.Format(StringUtility.GACHA_LEVEL_FIX_FORMAT, StringUtility.NUMBER_MAX)
			: string.Format(StringUtility.GACHA_LEVEL_FIX_FORMAT, UnityUtility.NumString(this.minLv));
	}

	/// <summary>
	/// スキルレベル固定判定
	/// </summary>
	public bool SkillLevelFix
	{
		get
		{
			return 1 < this.maxSLv && this.minSLv == this.maxSLv;
		}
	}

	/// <summary>
	/// スキルレベル固定　表示文字列
	/// </summary>
	public string GetSkillLevelFixString(bool isMax)
	{
		return isMax
			? string.Format(StringUtility.GACHA_SKILL_LEVEL_FIX_FORMAT, StringUtility.NUMBER_MAX)
			: string.Format(StringUtility.GACHA_SKILL_LEVEL_FIX_FORMAT, this.minSLv);
	}

	/// <summary>
	/// 加護固定判定
	/// </summary>
	public bool BadgeFix
	{
		get
		{
			// Any fixed badge entry marks the badge as fixed.
			return fixBadges != null && fixBadges.Length > 0;
		}
	}

	/// <summary>
	/// 加護排出率アップ判定
	/// </summary>
	public bool HyperBadgeUp
	{
		get {
			// 加護固定なので(固定なので出現率アップはありえない)
			if (BadgeFix)
			{
				return false;
			}
			// Same 150 threshold as HyperUp, checked only when badges are not fixed.
			return 150 <= this.rateBadge; 
		}
	}

	/// <summary>
	/// 加護排出率アップ　表示文字列　存在しない場合はstring.Empty
	/// </summary>
	public string GetBadgeUpString()
	{
		if (!this.HyperBadgeUp)
		{
			return string.Empty;
		}

		// Same multiplier rule as GetHyperUpString, e.g. 300 gives 3.
		int pow = this.rateBadge / 100;
		string powText = (2 > pow) ? string.Empty : (StringUtility.POW + pow.ToString());
		return string.Format(StringUtility.GACHA_BADGE_UP_FORMAT, powText);
	}

	/// <summary>
	/// 要素10%アップ判定
	/// </summary>
	public bool IsSpecial
	{
		get
		{
			return 0 != this.isSpecial;
		}
	}
}

/// <summary>
/// お勧めユニット
/// </summary>
[Serializable]
public class GachaGetRecommendUnitResultModel
{
	//ガチャ番号
	public int gachaId;
	//お勧めユニットリスト
	public RecommendUnitModel[] units;
}

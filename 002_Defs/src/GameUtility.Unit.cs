//***********************************************************
// ゲームユーティリティ：ユニット・報酬・ミッション・ギルド
//***********************************************************
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static partial class GameUtility
{
	#region レアリティ・攻撃

	/// <summary>レアリティ 1 から 8 の攻撃回数</summary>
	private static readonly int[] AtkCntTable = new int[] { 1, 1, 1, 2, 2, 3, 3, 4, 4 };
	/// <summary>レアリティ 1 から 8 の追加の攻撃回数（+ のレアリティ）</summary>
	private static readonly int[] PlusAtkCntTable = new int[] { 0, 0, 1, 0, 0, 0, 1, 0, 1 };

	public static int RarityToAtkCnt(int rarity)
	{
		return AtkCntTable[Mathf.Clamp(rarity, 0, AtkCntTable.Length - 1)];
	}

	public static int RarityToPlusAtkCnt(int rarity)
	{
		return PlusAtkCntTable[Mathf.Clamp(rarity, 0, PlusAtkCntTable.Length - 1)];
	}

	/// <summary>
	/// 宝箱のランク：★5 以上は金、★4 は銀、★3 は銅、それより下は通常
	/// </summary>
	public static RarityRank RarityToRarityRank(int rarity)
	{
		if (5 <= rarity)
		{
			return RarityRank.Gold;
		}
		if (4 == rarity)
		{
			return RarityRank.Silver;
		}
		if (3 == rarity)
		{
			return RarityRank.Bronze;
		}
		return RarityRank.Normal;
	}

	/// <summary>
	/// コンボ数のダメージ倍率。1 コンボごとに 0.1 倍ずつ上がり、0 以下は 1 倍、MaxCombo で止まる。
	/// </summary>
	public static float ComboPow(int combo)
	{
		int count = Mathf.Clamp(combo, 1, MaxCombo);
		return 1f + 0.1f * (count - 1);
	}

	/// <summary>
	/// ギルドの攻撃力強化（100 倍で持つ）を攻撃力の加算値にする
	/// </summary>
	public static int CalcIncreasedAtk(int buff)
	{
		return buff / 100;
	}

	public static string GetHpBuffString(int buff)
	{
		return string.Format("+{0}", buff);
	}

	public static string GetAtkBuffString(int buff)
	{
		return string.Format("+{0}", CalcIncreasedAtk(buff));
	}

	public static string GetCritBuffString(int buff)
	{
		return string.Format("+{0}%", buff);
	}

	/// <summary>ギルド強化の種類の色</summary>
	public static Color GetNutureColor(NurtureType type)
	{
		switch (type)
		{
		case NurtureType.HP:
			return new Color32(96, 224, 96, 255);
		case NurtureType.Atk:
			return new Color32(255, 112, 80, 255);
		case NurtureType.Crit:
			return new Color32(255, 216, 64, 255);
		}
		return Color.white;
	}

	#endregion

	#region スキル

	/// <summary>
	/// スキルレベル lv の発動ターン。Lv1 で rqPoint、1 上がるごとに 1 ターン短く、1 より短くならない。
	/// スキルがなければ 0。
	/// </summary>
	public static int CalcSkillTurn(SkillMasterModel skill, int lv)
	{
		if (skill == null)
		{
			return 0;
		}
		return Mathf.Max(1, skill.rqPoint - (Mathf.Max(lv, 1) - 1));
	}

	public static int CalcSkillTurn(int skillId, int lv)
	{
		return CalcSkillTurn(MasterManager.Instance.GetSkill(skillId), lv);
	}

	public static bool IsSkillMax(UnitModel model)
	{
		SkillMasterModel skill = MasterManager.Instance.GetSkill(model.Skill);
		return skill != null && skill.maxLv <= model.SLv;
	}

	#endregion

	#region 対象

	/// <summary>
	/// ユニットがスキルやリーダースキルの対象か。targetAttr は属性のビット（0 は属性の指定なし）、
	/// targetType はタイプ（mtype）のビット（0 は指定なし）、targetRarity はレアリティのビット
	/// （★n はビット n - 1、0 は指定なし）。typeCond は複数のタイプを全部持つか（And）どれかを
	/// 持つか（Or）、pairCond は属性とタイプの両方か（And）どちらかか（Or）。
	/// </summary>
	public static bool IsTargetByTypeAttr(int mtype, Attr attr, int rarity, int targetType, int targetAttr, int targetRarity, Condition pairCond, Condition typeCond)
	{
		if (targetRarity != 0 && (rarity < 1 || (targetRarity & (1 << (rarity - 1))) == 0))
		{
			return false;
		}
		bool hasAttr = targetAttr != 0;
		bool hasType = targetType != 0;
		bool attrOk = hasAttr && attr != Attr.None && (targetAttr & (1 << (int)attr)) != 0;
		bool typeOk = hasType && (typeCond == Condition.And ? (mtype & targetType) == targetType : (mtype & targetType) != 0);
		if (hasAttr && hasType)
		{
			return (pairCond == Condition.And) ? (attrOk && typeOk) : (attrOk || typeOk);
		}
		if (hasAttr)
		{
			return attrOk;
		}
		if (hasType)
		{
			return typeOk;
		}
		return true;
	}

	/// <summary>
	/// useCurrentAttr が偽ならバトル中に変わった属性でなくもとの属性で見る
	/// </summary>
	public static bool IsTargetByTypeAttr(GameUnitModel model, int targetType, int targetAttr, int targetRarity = 0, Condition pairCond = Condition.And, Condition typeCond = Condition.Or, bool useCurrentAttr = true)
	{
		if (model == null)
		{
			return false;
		}
		return IsTargetByTypeAttr(model.Mtype, useCurrentAttr ? model.Attr : model.DefAttr, model.Rarity, targetType, targetAttr, targetRarity, pairCond, typeCond);
	}

	/// <summary>
	/// レアリティだけで対象を決める条件か（タイプも属性も指定なし）
	/// </summary>
	public static bool IsTargetRareOnly(int targetType, int targetAttr)
	{
		return targetType == 0 && targetAttr == 0;
	}

	#endregion

	#region 属性・副属性

	public static string GetAttrString(int attr)
	{
		if (attr < 0 || Markings.Num <= attr)
		{
			return string.Empty;
		}
		return StringUtility.SUB_ATTR_NAMES[attr * SUB_ATTR_LV_MAX] + StringUtility.ATTR;
	}

	/// <summary>
	/// 経験値が一番増えた副属性。どれも増えていなければ None。
	/// </summary>
	public static Attr GetIncreasedSubAttr(int[] before, int[] after)
	{
		Attr result = Attr.None;
		int most = 0;
		if (before == null || after == null)
		{
			return result;
		}
		for (int i = 0; i < Markings.Num && i < before.Length && i < after.Length; i++)
		{
			int diff = after[i] - before[i];
			if (most < diff)
			{
				most = diff;
				result = (Attr)i;
			}
		}
		return result;
	}

	/// <summary>
	/// 副属性のレベルが上がった属性を 1 行ずつ sb に書き、その数を返す
	/// </summary>
	public static int GetNewSubAttrString(UnitModel prev, UnitModel current, StringBuilder sb)
	{
		int count = 0;
		for (int i = 0; i < Markings.Num; i++)
		{
			int prevLevel = MenuUtility.GetSubAttrLevel(prev.SubAttrExp[i]);
			int level = MenuUtility.GetSubAttrLevel(current.SubAttrExp[i]);
			if (level <= prevLevel)
			{
				continue;
			}
			if (0 < count)
			{
				sb.Append("\n");
			}
			if (prevLevel == 0)
			{
				sb.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpNewFormat,
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, level),
					UnitUtility.GetSubAttrString(i, level));
			}
			else
			{
				sb.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpFormat,
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, prevLevel),
					UnitUtility.GetSubAttrString(i, prevLevel),
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, level),
					UnitUtility.GetSubAttrString(i, level));
			}
			++count;
		}
		return count;
	}

	/// <summary>
	/// ユニットについている副属性の説明（1 行に 1 つ、名前と強さ）
	/// </summary>
	public static string BuildSubAttrExplain(UnitModel unit)
	{
		var sb = new StringBuilder();
		AppendSubAttrExplain(sb, unit.Sub1Attr, unit.Sub1AttrLv);
		AppendSubAttrExplain(sb, unit.Sub2Attr, unit.Sub2AttrLv);
		return sb.ToString();
	}

	private static void AppendSubAttrExplain(StringBuilder sb, Attr attr, int lv)
	{
		if (lv <= 0)
		{
			return;
		}
		if (0 < sb.Length)
		{
			sb.Append("\n");
		}
		sb.Append(UnitUtility.GetSubAttrInline((int)attr, lv, false));
		sb.Append(UnitUtility.GetSubAttrString((int)attr, lv));
		sb.Append("^15 ");
		sb.Append(StringUtility.ATTR);
		sb.Append(StringUtility.SUB_ATTR_UPS[Mathf.Clamp(lv, 1, StringUtility.SUB_ATTR_UPS.Length) - 1]);
	}

	#endregion

	#region ユニットの表示

	/// <summary>詳細（マスター）のあるユニットか。ないものは大型ボスなどの例外ユニット。</summary>
	public static bool HasUnitDetail(int unitId)
	{
		return MasterManager.Instance.GetUnit(unitId) != null;
	}

	public static int GetExceptUnitRarity(ExceptUnit exceptUnit)
	{
		UnitMasterModel unit = MasterManager.Instance.GetLargeUnit((int)exceptUnit);
		return unit != null ? unit.rarity : 1;
	}

	/// <summary>ランクがこの値以上なら王冠を出す</summary>
	private const int CROWN_RANK = 1000;

	public static bool IsCrownRank(int rank)
	{
		return CROWN_RANK <= rank;
	}

	/// <summary>
	/// 並べ替えの種類で出すユニットのラベル
	/// </summary>
	public static string GetUnitLabel(SortUtility.SortType type, UnitModel unit)
	{
		switch (type)
		{
		case SortUtility.SortType.Rar:
			return StringUtility.RARITY_STAR + unit.Rarity;
		case SortUtility.SortType.Lv:
			return UnityUtility.NumString(unit.Lv);
		case SortUtility.SortType.Hp:
			return UnityUtility.NumString(unit.HpTotal);
		case SortUtility.SortType.Atk:
			return UnityUtility.NumString(unit.AtkTotal);
		case SortUtility.SortType.Cos:
			return UnityUtility.NumString(unit.Cost);
		case SortUtility.SortType.Number:
			return string.Format("No.{0}", unit.Number);
		}
		return string.Empty;
	}

	/// <summary>
	/// 並べ替えの種類のうちラベルのある最初のもので、ユニットのラベルを書く
	/// </summary>
	public static void SetUnitLabel(tk2dTextMesh label, SortUtility.SortType[] sortTypes, UnitModel unit)
	{
		string text = string.Empty;
		if (sortTypes != null && unit != null)
		{
			for (int i = 0; i < sortTypes.Length; i++)
			{
				text = GetUnitLabel(sortTypes[i], unit);
				if (!string.IsNullOrEmpty(text))
				{
					break;
				}
			}
		}
		label.text = text;
		label.Commit();
	}

	/// <summary>
	/// 宝石の数のラベル
	/// </summary>
	public static void SetJewelLabel(tk2dTextMesh label, JewelModel jewel)
	{
		label.text = "×" + UnityUtility.NumString(Math.Min(jewel.cnt, JewelModel.CountMaxInView));
		label.Commit();
	}

	/// <summary>
	/// mtype のビットのうち filter に合うものの位置（StringUtility.UNIT_TYPE_NAMES の添字）
	/// </summary>
	private static List<int> GetUnitTypeIndices(int mtype, UnitTypeFilter filter)
	{
		var list = new List<int>();
		for (int i = 0; i < StringUtility.UNIT_TYPE_NAMES.Length; i++)
		{
			if ((mtype & (1 << i)) == 0)
			{
				continue;
			}
			bool isMaterial = i < GetUnitTypeIndex(UnitType.Attacker) || GetUnitTypeIndex(UnitType.Defense) < i;
			if ((filter == UnitTypeFilter.OnlyMaterials) == isMaterial)
			{
				list.Add(i);
			}
		}
		return list;
	}

	/// <summary>タイプのビットの位置</summary>
	public static int GetUnitTypeIndex(UnitType type)
	{
		int bits = (int)type;
		for (int i = 0; i < 32; i++)
		{
			if ((bits & (1 << i)) != 0)
			{
				return i;
			}
		}
		return -1;
	}

	public static string[] GetUnitTypeString(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		string[] result = new string[indices.Count];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = StringUtility.UNIT_TYPE_NAMES[indices[i]];
		}
		return result;
	}

	public static string[] GetUnitTypeIconName(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		string[] result = new string[indices.Count];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = StringUtility.UNIT_TYPE_ICON_NAMES[indices[i]];
		}
		return result;
	}

	/// <summary>[n, 0] が名前、[n, 1] がアイコン</summary>
	public static string[,] GetUnitTypeStringAndIconName(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		string[,] result = new string[indices.Count, 2];
		for (int i = 0; i < indices.Count; i++)
		{
			result[i, 0] = StringUtility.UNIT_TYPE_NAMES[indices[i]];
			result[i, 1] = StringUtility.UNIT_TYPE_ICON_NAMES[indices[i]];
		}
		return result;
	}

	/// <summary>ギルドバトルの助っ人のリーダーモンスター</summary>
	public static UnitModel GvmFriendToUnitModel(GvmMemberModel member)
	{
		if (member == null)
		{
			return null;
		}
		int attr1 = (member.lMonAttr != null && member.lMonAttr.Length > 0) ? member.lMonAttr[0] : 0;
		int attr2 = (member.lMonAttr != null && member.lMonAttr.Length > 1) ? member.lMonAttr[1] : 0;
		List<BadgeModel> badges = member.lMonBadges != null ? new List<BadgeModel>(member.lMonBadges) : new List<BadgeModel>();
		return UnitModel.GetUnitModel(member.lMid, member.uid, member.lMonLv, member.lMonSlv, 0, attr1, attr2,
			badges, member.lMonEquipBadges, BadgeUtility.GetExtSlotNum(member.lMid, member.lMonEquipBadges), null, false);
	}

	#endregion

	#region フィールド

	/// <summary>ステージのオブジェクトの絵の番号（"st000_o00" の後ろ）</summary>
	public static int GetSpriteIdFromFieldObject(FieldObject fieldObject)
	{
		return (int)fieldObject;
	}

	/// <summary>
	/// 床が 1 枚の絵の繰り返しのステージか（ステージの絵に番号のない "st000_p" がある）
	/// </summary>
	public static bool IsTilingStage(int stageId)
	{
		tk2dSpriteCollectionData data = GameFactory.Instance.StageSprite(stageId);
		return data != null && 0 <= data.GetSpriteIdByName(string.Format("st{0:D3}_p", stageId), -1);
	}

	/// <summary>
	/// シーンのファクトリーを型の名前で探す
	/// </summary>
	public static AbstractFactory GetFactory(string factoryName)
	{
		AbstractFactory[] factories = UnityEngine.Object.FindObjectsOfType<AbstractFactory>();
		for (int i = 0; i < factories.Length; i++)
		{
			if (factories[i].GetType().Name == factoryName)
			{
				return factories[i];
			}
		}
		return null;
	}

	#endregion

	#region アセット名

	public static string FontAssetName(FontDataType type)
	{
		return string.Format("font{0:D2}", (int)type);
	}

	public static string GachaAssetName(GachaId id)
	{
		switch (id)
		{
		case GachaId.RareAndroid:
		case GachaId.Rare11Android:
			return "ga02";
		case GachaId.SpecialAndroid:
		case GachaId.Special11Android:
			return "ga03";
		case GachaId.ExtraAndroid:
			return "ga04";
		}
		return "ga01";
	}

	public static string CollaboAssetName()
	{
		return "collabo";
	}

	public static GachaId GachaTabTypeToGachaId(GachaTabType tab)
	{
		switch (tab)
		{
		case GachaTabType.Rare:
			return GachaId.RareAndroid;
		case GachaTabType.Event:
			return GachaId.SpecialAndroid;
		case GachaTabType.Extra:
			return GachaId.ExtraAndroid;
		}
		return GachaId.NormalAndroid;
	}

	public static OSType GetOSType()
	{
		return (Application.platform == RuntimePlatform.IPhonePlayer) ? OSType.iOS : OSType.Android;
	}

	#endregion

	#region 報酬

	/// <summary>
	/// 見せる数。モンスターBOX拡張は 1 回で EXT_MONSTER_BOX_NUM 枠。
	/// </summary>
	public static int GetRewardCount(int type, int cnt)
	{
		return (type == (int)RewardType.BoxExpander) ? cnt * EXT_MONSTER_BOX_NUM : cnt;
	}

	public static int GetLoginBonusCount(int type, int cnt)
	{
		return GetRewardCount(type, cnt);
	}

	public static string GetRewardItemName(RewardType type)
	{
		return StringUtility.GetRewardName(type);
	}

	/// <summary>
	/// 数と単位（withComma なら 3 けたごとに区切る）
	/// </summary>
	public static string GetRewardItemNumber(RewardType type, int cnt, bool withComma = true)
	{
		int count = GetRewardCount((int)type, cnt);
		switch (type)
		{
		case RewardType.Coin:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_COIN_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_COIN_NUM_FORMAT, count);
		case RewardType.Point:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_POINT_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_POINT_NUM_FORMAT, count);
		case RewardType.BTicket:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_BTICKET_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_BTICKET_NUM_FORMAT, count);
		case RewardType.Stone:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_STONE_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_STONE_NUM_FORMAT, count);
		case RewardType.ApDrug:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_AP_DRUG_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_AP_DRUG_NUM_FORMAT, count);
		case RewardType.StaDrug:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_STA_DRUG_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_STA_DRUG_NUM_FORMAT, count);
		case RewardType.BoxExpander:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT, count);
		case RewardType.Crystal:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_CRYSTAL_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_CRYSTAL_NUM_FORMAT, count);
		case RewardType.Bp:
			return string.Format(StringUtility.REWARD_TYPE_BP_NUM_FORMAT, count);
		case RewardType.Monster:
			return string.Format(StringUtility.REWARD_TYPE_MONSTER_NUM_FORMAT, count);
		case RewardType.Gacha:
		case RewardType.MissionGacha:
		case RewardType.PremiumGacha:
			return string.Format(StringUtility.REWARD_TYPE_GACHA_NUM_FORMAT, count);
		}
		return string.Empty;
	}

	public static string GetLoginBonusItemName(LoginBonusType type)
	{
		return GetRewardItemName((RewardType)type);
	}

	public static string GetLoginBonusItemNumber(LoginBonusType type, int cnt)
	{
		return GetRewardItemNumber((RewardType)type, cnt);
	}

	public static bool IsLoginBonusTypeUnit(int type)
	{
		return type == (int)RewardType.Monster;
	}

	/// <summary>
	/// メールのボーナス ID の報酬の種類。10000 より大きい ID はモンスター。
	/// </summary>
	public static RewardType BonusTypeToRewardType(int bonusId)
	{
		return (10000 < bonusId) ? RewardType.Monster : (RewardType)bonusId;
	}

	/// <summary>石版の報酬を受け取り済みか</summary>
	public static bool HasSlateBeenReceived(SlateRewardMasterModel model, int[] receivedSlates)
	{
		return receivedSlates != null && Array.IndexOf(receivedSlates, model.id) >= 0;
	}

	/// <summary>石版の数が足りていて、まだ受け取っていないか</summary>
	public static bool SlateReceivable(SlateRewardMasterModel model, int ownedSlate, int[] receivedSlates)
	{
		return model.sCnt <= ownedSlate && !HasSlateBeenReceived(model, receivedSlates);
	}

	#endregion

	#region ミッション

	public static bool IsCoopMissionCategory(MissionType type)
	{
		return type == MissionType.CoopDaily || type == MissionType.CoopEvt;
	}

	public static bool IsEventMissionCategory(MissionType type)
	{
		return type == MissionType.Evt || type == MissionType.CoopEvt;
	}

	/// <summary>期間のあるミッションか（開始か終了の日時がある）</summary>
	public static bool IsTimeLimitedMission(MissionMasterModel mission)
	{
		return !string.IsNullOrEmpty(mission.beginAt) || !string.IsNullOrEmpty(mission.endAt);
	}

	#endregion

	#region ギルド

	/// <summary>
	/// 方針の言葉の page 番目の行
	/// </summary>
	public static string[] GetGuildMessages(int page)
	{
		if (page < 0 || StringUtility.GUILD_MESSAGE_CANDIDATES.Length <= page)
		{
			return new string[0];
		}
		return StringUtility.GUILD_MESSAGE_CANDIDATES[page];
	}

	/// <summary>
	/// 方針の言葉の番号（1 から、行を続けて数える）をつないだ文
	/// </summary>
	public static string MakeGuildMessage(IEnumerable<int> message)
	{
		var sb = new StringBuilder();
		if (message == null)
		{
			return string.Empty;
		}
		foreach (int id in message)
		{
			int index = id - 1;
			for (int page = 0; 0 <= index && page < StringUtility.GUILD_MESSAGE_CANDIDATES.Length; page++)
			{
				string[] words = StringUtility.GUILD_MESSAGE_CANDIDATES[page];
				if (index < words.Length)
				{
					sb.Append(words[index]);
					break;
				}
				index -= words.Length;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// スタンスごとの、除名できるようになるまでログインしていない期間
	/// （StringUtility.GUILD_STANCE_DIALOG_EXPLAINS の日数）
	/// </summary>
	public static TimeSpan GetGuildKickProbation(GuildStance stance)
	{
		switch (stance)
		{
		case GuildStance.Active:
			return TimeSpan.FromDays(3);
		case GuildStance.MyPace:
			return TimeSpan.FromDays(30);
		}
		return TimeSpan.FromDays(14);
	}

	/// <summary>
	/// ギルドバトルの助っ人に選べるか（助っ人に出ている間は選べない）
	/// </summary>
	public static bool IsGvmMemberSelectable(GvmMemberModel member, DateTime now)
	{
		return string.IsNullOrEmpty(member.gvmAt) || ParseDate(member.gvmAt) <= now;
	}

	public static string ToGvmLogTimeString(DateTime createdAt, DateTime now)
	{
		return ToAgoString(createdAt, now);
	}

	public static string ToGvmLogDetailString(GvmLogDetailModel log)
	{
		return ToGvmLogDetailString(log, false);
	}

	public static string ToGvmLogDetailStringForInfoBar(GvmLogDetailModel log)
	{
		return ToGvmLogDetailString(log, true);
	}

	/// <summary>
	/// 討伐ログの 1 行。prm1 はプレイヤー名、討伐系では prm2 が相手のモンスター、prm3 がそのレベル、
	/// prm4 がダメージ。攻撃では prm2 がダメージ。
	/// </summary>
	private static string ToGvmLogDetailString(GvmLogDetailModel log, bool forInfoBar)
	{
		switch (log.type)
		{
		case GvmLogDetailType.Attacked:
			if (log.prm2 <= 0)
			{
				return string.Format(forInfoBar ? StringUtility.GVM_LOG_NO_DAMAGED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_NO_DAMAGED_FORMAT, log.prm1);
			}
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_DAMAGED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_DAMAGED_FORMAT, log.prm1, log.prm2);
		case GvmLogDetailType.Defeated:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_DEFEATED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_DEFEATED_FORMAT, log.prm1, GvmLogMonsterName(log));
		case GvmLogDetailType.FirstAttacked:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_FIRST_ATTACKED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_FIRST_ATTACKED_FORMAT, log.prm1, GvmLogMonsterName(log));
		case GvmLogDetailType.Overkill:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_OVER_KILL_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_OVER_KILL_FORMAT, log.prm1, GvmLogMonsterName(log), log.prm4);
		case GvmLogDetailType.Rewarded:
			return forInfoBar ? StringUtility.GVM_LOG_REWARDED_FOR_INFO_BAR : StringUtility.GVM_LOG_REWARDED;
		}
		return string.Empty;
	}

	private static string GvmLogMonsterName(GvmLogDetailModel log)
	{
		UnitMasterModel unit = MasterManager.Instance.GetLargeUnit((int)log.prm2);
		return string.Format(StringUtility.GVM_LOG_MONSTER_FORMAT, unit != null ? unit.name : string.Empty, log.prm3);
	}

	#endregion
}

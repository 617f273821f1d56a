/*
 * Static helpers that read unit master data and user state to answer questions about units, build
 * transformed unit models, and style sprites. The transform methods look up the target form in
 * MasterManager, carry the skill level over or clamp it, and rebuild through
 * UnitModel.GetUnitModel. Frame and jewel helpers set sprite ids or vertex colours; the frame path
 * caches resolved sprite ids in MasterManager per frame index. The jewelize methods turn units
 * into JewelModel lists, and a bit mask of caution flags reports which units need a warning. One
 * shared StringBuilder backs the unit-level sub-attribute string builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

//===========================================================================================
/// <summary>
/// UnitModelをutility化(副作用が起きないよう気を付けます・・・　・・・　・・・　・・・？)
/// </summary>
public static class UnitUtility
{

    public static bool IsEvolved(UnitMasterModel model)
    {
        return  0 != model.gupm && model.IsAlbum;
    }
    /// <summary>
    /// True for any positive awakening value, so both AwakenDash (1) and Awakenning (2) units
    /// count, while Normal (0) does not.
    /// </summary>
    public static bool IsAwakenType(UnitMasterModel model)
    {
        return 0 < model.awakening;
    }

    /// <summary>
    /// ダッシュ形態になるか
    /// </summary>
    public static bool IsAwakenDash(UnitMasterModel model)
    {
        return model.awakening == (int)UnitAwakenType.AwakenDash;
    }
    
    /// <summary>
    /// 覚醒形態になるか
    /// </summary>
    public static bool IsAwaken(UnitMasterModel model)
    {
        return model.awakening == (int)UnitAwakenType.Awakenning;
    }
    
    /// <summary>
    /// 進化・ダッシュ後のスキルレベルを取得(元のスキルと同じならレベルを引き継ぐ)
    /// </summary>
    public static int GetSkillLevelAfterMetamorphosis(int beforeSkillLv, int beforeSkillId, int afterSkillId)
    {
        bool isSameSkillType = (beforeSkillId == afterSkillId);
        // A different skill restarts at level 1; for example, before skill 10 at level 4 becoming
        // skill 10 keeps 4, but becoming skill 11 gives 1.
        return isSameSkillType ? beforeSkillLv : 1;
    }

    //================================================================================
    #region UnitModel操作
    //================================================================================

    public static UnitModel GetEvoluted(UnitModel baseUnit)
    {
        // Returns null when the unit has no evolution target, so callers must handle a null
        // result.
        var model = MasterManager.Instance.GetEvolutionUnit(baseUnit.Id);
        if (model == null)
        {
            return null;
        }
        
        int skillLv = GetSkillLevelAfterMetamorphosis(baseUnit.SLv, baseUnit.Skill, model.skill);
        // The rebuilt unit gets 0 in the uid position and level 1, while sub attributes, badges,
        // extra slot and sub-attribute EXP carry over from the base unit.
        return UnitModel.GetUnitModel(model.id, 0, 1, skillLv, 0, baseUnit.Sub1AttrValue, baseUnit.Sub2AttrValue,
            baseUnit.Badges, baseUnit.EquipBadges, baseUnit.ExtSlot, baseUnit.SubAttrExp, false);
    }

    public static UnitModel GetAwakenDash(UnitModel baseUnit)
    {
        var model = MasterManager.Instance.GetAwakenDashUnit(baseUnit.Id);
        if (model == null)
        {
            return null;
        }
        
        int skillLv = GetSkillLevelAfterMetamorphosis(baseUnit.SLv, baseUnit.Skill, model.skill);
        // Unlike evolution, the dash form keeps the base unit's level but passes null for
        // sub-attribute EXP and 0 for uid.
        return UnitModel.GetUnitModel(model.Id, 0, baseUnit.Lv, skillLv, 0, baseUnit.Sub1AttrValue, baseUnit.Sub2AttrValue,
            baseUnit.Badges, baseUnit.EquipBadges, baseUnit.ExtSlot, null, false);
    }

    public static UnitModel GetAwaken(UnitModel baseUnit)
    {
        var model = MasterManager.Instance.GetAwakenUnit(baseUnit.Id);
        if (model == null)
        {
            return null;
        }

        // The level is carried over as is unless the target skill is found; then it is clamped to
        // that skill's maxLv, so SLv 8 with maxLv 5 gives 5.
        int skillLv = baseUnit.SLv;
        SkillMasterModel skillModel = MasterManager.Instance.GetSkill(model.skill);
        if (skillModel != null)
        {
            skillLv = Math.Min(baseUnit.SLv, skillModel.maxLv);
        }

        // This is the only transform that keeps the base unit's Uid.
        return UnitModel.GetUnitModel(model.Id, baseUnit.Uid, baseUnit.Lv, skillLv, 0, baseUnit.Sub1AttrValue, baseUnit.Sub2AttrValue,
            baseUnit.Badges, baseUnit.EquipBadges, baseUnit.ExtSlot, null, false);
    }

    #endregion

    #region unitフレーム

    public static void SetFrame(tk2dBaseSprite sprite, int rarity, bool isAwakening)
    {
        // Awakening frames always use index 9 whatever the rarity; otherwise rarity is the index,
        // so it must stay within 0..9 for the name table below.
        int frameIndex = (isAwakening) ? 9 : rarity;

        int spriteId = MasterManager.Instance.GetUnitFrameSpriteId(frameIndex);
        // A negative id means this index has not been resolved yet; the id is looked up by sprite
        // name once and stored in MasterManager so later calls skip the name lookup.
        if (spriteId < 0)
        {   //初回のみ処理
            string[] tbl = {
                string.Empty,
                "mmh_c_frame01", "mmh_c_frame01", "mmh_c_frame02",
                "mmh_c_frame03", "mmh_c_frame04", "mmh_c_frame04",
                "mmh_c_frame05", "mmh_c_frame05", "mmh_c_frame06"
            };
            string portraitSpriteName = tbl[frameIndex];
            spriteId = sprite.GetSpriteIdByName(portraitSpriteName);
            MasterManager.Instance.SetUnitFrameSpriteId(frameIndex, spriteId);
        }
        sprite.spriteId = spriteId;

        // Only sliced sprites get a size change; other sprite types keep their dimensions.
        tk2dSlicedSprite tmp = sprite as tk2dSlicedSprite;
        if (tmp != null)
        {
            if (frameIndex < 9)
            {//普通枠は102f
                tmp.dimensions = new Vector2(102f, 102f);
            }
            else
            {//覚醒枠は108f
                tmp.dimensions = new Vector2(108f, 108f);
            }
        }
    }

    public static void SetFrame(tk2dBaseSprite sprite, UnitMasterModel model)
    {
        // Because IsAwakenType is true for both dash and awakening types, both get the index 9
        // frame here.
        SetFrame(sprite, model.rarity, IsAwakenType(model));
    }

    #endregion

    #region JewelーModel依存部分
    public static void SetJewelFrame(tk2dCustomSprite sprite, JewelModel jewelModel)
    {
        // The frame sprite comes from MasterManager by jewel type; the vertex colours below are
        // then set per type.
        MasterManager.Instance.SetJewelFrameSprite(sprite, (int)jewelModel.JewelType);
        switch (jewelModel.JewelType)
        {
            case JewelType.Exp:
            case JewelType.SubAttr:
                {
                    Color white = Color.white;
                    // Indexed by the jewel's Attr value, so Attr must be 0..4 to stay within the
                    // five entries.
                    Color[] tbl = {
                        new Color32(255,  42,  0, 255),
                        new Color32(  0, 186,255, 255),
                        new Color32( 10, 221,  0, 255),
                        new Color32(240, 255,  0, 255),
                        new Color32(148,  34,255, 255)
                    };

                    int attrIndex = (int)jewelModel.Attr;
                    // Corners 0 and 1 stay white and corners 2 and 3 take the attribute colour,
                    // giving a two-tone gradient across the quad.
                    sprite.quadVertexColors[0] = white;
                    sprite.quadVertexColors[1] = white;
                    sprite.quadVertexColors[2] = tbl[attrIndex];
                    sprite.quadVertexColors[3] = tbl[attrIndex];
                }
                break;

            case JewelType.Badge:
                {
                    Color yellow = new Color32(253, 241, 0, 255);
                    sprite.quadVertexColors[0] = yellow;
                    sprite.quadVertexColors[1] = yellow;
                    sprite.quadVertexColors[2] = yellow;
                    sprite.quadVertexColors[3] = yellow;
                }
                break;

            default://ユニット
                {
                    // For unit jewels the id is a unit id; the result is used without a null
                    // check, so the id must exist in master data.
                    var material = MasterManager.Instance.GetUnit(jewelModel.id);
                    Color top, bottom;

                    switch (material.rarity)
                    {
                        case 1:
                        case 2:
                            // Rarities 1 to 3 set top and bottom to the same colour, so the quad
                            // is flat; higher rarities get a real gradient.
                            top = bottom = new Color32(221,195,144,255);
                            break;

                        case 3:
                            top = bottom = new Color32(234,152,45,255);
                            break;

                        case 4:
                            bottom = new Color32(156,191,195,255);
                            top = new Color32(236,243,246,255);
                            break;

                        case 5:
                        case 6:
                            bottom = new Color32(255,222,0,255);
                            top = new Color32(251,250,240,255);
                            break;

                        default:
                            bottom = new Color32(  0,255,222,255);
                            top = new Color32(255,234,  0,255);
                            break;
                    }

                    // Corners 0 and 3 take the halfway colour between bottom and top, so the
                    // gradient runs diagonally from corner 1 to corner 2.
                    sprite.quadVertexColors[0] = Color.Lerp(bottom, top, 0.5f);
                    sprite.quadVertexColors[1] = bottom;
                    sprite.quadVertexColors[2] = top;
                    sprite.quadVertexColors[3] = Color.Lerp(bottom, top, 0.5f);
                }
                break;
        }
        
        // Commit applies the vertex colour changes made above; without it the new colours do not
        // show.
        sprite.Commit();
    }

    public static void SetJewelMask(tk2dBaseSprite sprite, JewelModel jewelModel)
    {
        MasterManager.Instance.SetJewelMaskSprite(sprite, (int)jewelModel.JewelType);
    }
    #endregion

    #region 副作用ナシ

    /// <summary>
    /// ユニットがアンロックされているか
    /// </summary>
    public static bool IsUnitUnlocked(UnitMasterModel unitMaster)
    {
        if (unitMaster == null)
        {
            return false;
        }

        UserModel user = UserManager.Instance.User;

        // A unit counts as unlocked if the user unlocked it directly; otherwise only dash-type
        // units get a second check through their awakened form.
        if (user.IsUnitUnlocked(unitMaster.Id))
        {
            return true;
        }

        if (unitMaster.IsAwakenDash)
        {
            return UnitUtility.IsAwakenUnitUnlocked(unitMaster.Id);
        }

        return false;
    }
    
    public static bool IsAwakenUnitUnlocked(int dashUnitId)
    {
        UserModel user = UserManager.Instance.User;
        
        // Owning the dash unit is enough; failing that, the result depends on whether the awakened
        // form is unlocked, and false if no awakened form exists.
        if (user.HasUnitGot(dashUnitId))
        {
            return true;
        }

        var awakenUnit = MasterManager.Instance.GetAwakenUnit(dashUnitId);
        if (awakenUnit == null)
        {
            return false;
        }
        return user.IsUnitUnlocked(awakenUnit.Id);
    }

    /// <summary>
    /// 帰属ユニットを取得
    /// ※存在しない場合元のユニット
    /// </summary>
    public static UnitModel GetAttributedUnit(UnitModel unitModel, UnitModel baseUnitModel)
    {
        // The base unit is used only when it is present and has a valid uid; otherwise the
        // displayed unit itself is returned.
        if (baseUnitModel != null && GameUtility.IsValidUid(baseUnitModel.Uid))
        {
            return baseUnitModel;
        }
        return unitModel;
    }

    /// <summary>
    /// 帰属ユニットの名前を取得
    /// </summary>
    public static string GetAttributedName(UnitModel unitModel, UnitModel baseUnitModel)
    {
        UnitModel attributedUnit = GetAttributedUnit(unitModel, baseUnitModel);
        bool isAwakening = unitModel.IsAwakening;
        string whiteColorString = MenuUtility.GetWhiteColorString(isAwakening);

        // The sub-attribute prefix comes from the attributed unit, but the name and the colour tag
        // come from unitModel, so the two can differ.
        string unitName = (attributedUnit.HasSubAttr)
            ? string.Format("{0} ^{1}{2}", GetSubAttrString(attributedUnit), whiteColorString, unitModel.Name)
            : string.Format("^{0}{1}", whiteColorString, unitModel.Name);

        return unitName;
    }

    /// <summary>
    /// ユニットの番号を文字列にする
    /// </summary>
    public static string GetNumberString(UnitModel unitModel, UnitModel baseUnitModel)
    {
        // Unlike GetAttributedUnit, any non-null base unit is used here, whether or not its uid is
        // valid.
        int number = (baseUnitModel != null) ? baseUnitModel.Number : unitModel.Number;
        return string.Format(MenuUtility.UnitNumberFormat, number);
    }

    /// <summary>
    /// Shared buffer reused by every call to the unit-level GetSubAttrString; it is cleared at the
    /// start of each call.
    /// </summary>
    private static StringBuilder sb_GetSubAttrString = new StringBuilder(128);

    /// <summary>
    /// サブ属性文字列取得
    /// </summary>
    public static string GetSubAttrString(UnitModel unitModel)
    {
        if (unitModel == null)
        {
            return string.Empty;
        }

        if (unitModel.HasSubAttr == false)
        {
            return string.Empty;
        }

        bool isAwakening = unitModel.IsAwakening;

        // Clearing the buffer is required because it keeps the previous call's text; ToString
        // returns a new string, so later calls do not change earlier results.
        sb_GetSubAttrString.Length = 0;

        // The sub attribute with the higher level is written first; on a tie Sub1 goes first. Each
        // attribute adds its inline tag then its name, and a level 0 attribute adds nothing.
        if (unitModel.Sub1AttrLv < unitModel.Sub2AttrLv)
        {
            sb_GetSubAttrString.Append(GetSubAttrInline((int)unitModel.Sub2Attr, unitModel.Sub2AttrLv, isAwakening));
            sb_GetSubAttrString.Append(GetSubAttrString((int)unitModel.Sub2Attr, unitModel.Sub2AttrLv));
            sb_GetSubAttrString.Append(GetSubAttrInline((int)unitModel.Sub1Attr, unitModel.Sub1AttrLv, isAwakening));
            sb_GetSubAttrString.Append(GetSubAttrString((int)unitModel.Sub1Attr, unitModel.Sub1AttrLv));
        }
        else
        {
            sb_GetSubAttrString.Append(GetSubAttrInline((int)unitModel.Sub1Attr, unitModel.Sub1AttrLv, isAwakening));
            sb_GetSubAttrString.Append(GetSubAttrString((int)unitModel.Sub1Attr, unitModel.Sub1AttrLv));
            sb_GetSubAttrString.Append(GetSubAttrInline((int)unitModel.Sub2Attr, unitModel.Sub2AttrLv, isAwakening));
            sb_GetSubAttrString.Append(GetSubAttrString((int)unitModel.Sub2Attr, unitModel.Sub2AttrLv));
        }

        return sb_GetSubAttrString.ToString();
    }

    /// <summary>
    /// サブ属性文字列取得
    /// </summary>
    public static string GetSubAttrString(int attr, int lv)
    {
        if (lv == 0)
        {
            return string.Empty;
        }

        // The names table is laid out as one block of SUB_ATTR_LV_MAX entries per attribute; with
        // a maximum of 3, attr 2 at level 1 reads index 2*3+1-1 = 6.
        return StringUtility.SUB_ATTR_NAMES[attr * GameUtility.SUB_ATTR_LV_MAX + lv - 1];
    }
    
    public static string GetSubAttrInline(int attr, int lv, bool isAwakening)
    {
        if (lv == 0)
        {
            return string.Empty;
        }

        // Same indexing as the name lookup, but the table is chosen by whether the unit is
        // awakening.
        if (isAwakening)
        {
            return StringUtility.SUB_ATTR_INLINE_AWAKENING[attr * GameUtility.SUB_ATTR_LV_MAX + lv - 1];
        }
        else
        {
            return StringUtility.SUB_ATTR_INLINE[attr * GameUtility.SUB_ATTR_LV_MAX + lv - 1];
        }
    }
	
	/// <summary>
	/// 指定のアビリティをそのユニットが持つかどうか.進化・覚醒前の状態も含めて判定
	/// </summary>
	private static bool HasAbility(UnitMasterModel masterModel, int abid, bool withinAwaken)
	{
		// An ability id of -1 never matches.
		if (abid == -1)
		{
			return false;
		}

		if (masterModel.ability1 == abid || masterModel.ability2 == abid || masterModel.ability3 == abid)
		{
			return true;
		}

		// For dash units, abilities of the awakened form also count when withinAwaken is set;
		// GetAwakenUnit's result is used without a null check, so a dash unit must have one.
		if (withinAwaken && masterModel.IsAwakenDash)
		{
            var awakenModel = MasterManager.Instance.GetAwakenUnit(masterModel.id);

			if (awakenModel.ability1 == abid || awakenModel.ability2 == abid || awakenModel.ability3 == abid)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 指定したアビリティが単一or主従の場合, それが主従のどちらを持つかも含めて, ユニットが持つかどうかを判定
	/// </summary>
	public static bool HasAbilityAssociated(UnitMasterModel masterModel, int abilityId, bool withinAwaken = true)
	{
		if (abilityId == -1)
		{
			return false;
		}

		// The id is expanded to its associated set, and the unit matches if it has any id in that
		// set; no set means false.
		var associatedSet = MasterManager.Instance.GetAbilityAssociated(abilityId);
		if (associatedSet == null)
		{
			return false;
		}

		foreach (var assocId in associatedSet)
		{
			if (HasAbility(masterModel, assocId, withinAwaken))
			{
				return true;
			}
		}
		return false;
	}

    public static bool IsLargeUnit(int unitId)
    {
        // Any id at or above this threshold is treated as large.
        return (3080000 <= unitId);
    }

    public static int GetAssetId(int unitId)
    {
        UnitMasterModel masterModel = MasterManager.Instance.GetUnit(unitId);
        
        if (masterModel != null)
        {
            // Ids missing from master data fall back to the unit id itself as the asset id.
            return masterModel.AssetId;
        }
        
        return unitId;
    }
    #endregion

    #region ジュエラっと

    public static List<JewelModel> JewelizeUnits(IList<UnitModel> units)
    {
        List<JewelModel> jewels = new List<JewelModel>();
        for (int i = 0; i < units.Count; i++)
        {
            UnitModel unit = units[i];
            List<JewelModel> mods = JewelizeUnit(unit);
            for (int j = 0; j < mods.Count; j++)
            {
                JewelModel jewel = mods[j];
                bool merged = false;
                // Jewels with the same id are merged by adding counts into the first occurrence,
                // so the order of first appearance is kept; the JewelModel objects from earlier
                // units are changed in place.
                for (int k = 0; k < jewels.Count; k++)
                {
                    if (jewels[k].id == jewel.id)
                    {
                        jewels[k].cnt += jewel.cnt;
                        merged = true;
                        break;
                    }
                }
                if (!merged)
                {
                    jewels.Add(jewel);
                }
            }
        }
        return jewels;
    }

    public static List<JewelModel> JewelizeUnit(UnitModel unitModel)
    {
        List<JewelModel> jewels = new List<JewelModel>();

        //属性EXP
        int jid = 100 + (int)unitModel.Attr;
        // The attribute EXP jewel is added even when MaterialExp is zero.
        jewels.Add(JewelModel.Create(jid, unitModel.MaterialExp));

        //サブ属性EXP
        if (unitModel.IsMtype(GameUtility.UnitType.SubAttr1))
        {
            // Each sub-attribute jewel gets the full AttrExp, not a share of it.
            jewels.Add(JewelModel.Create(200, unitModel.AttrExp));
            jewels.Add(JewelModel.Create(201, unitModel.AttrExp));
            jewels.Add(JewelModel.Create(202, unitModel.AttrExp));
        }
        else if (unitModel.IsMtype(GameUtility.UnitType.SubAttr2))
        {
            jewels.Add(JewelModel.Create(203, unitModel.AttrExp));
            jewels.Add(JewelModel.Create(204, unitModel.AttrExp));
        }
        else if (0 < unitModel.AttrExp)
        {
            jewels.Add(JewelModel.Create(200 + (int)unitModel.Attr, unitModel.AttrExp));
        }

        //スキルアップ
        if (unitModel.IsMtype(GameUtility.UnitType.SkillUp))
        {
            // Each matching material type adds a jewel with the unit's own id and count 1, so a
            // unit with several types gets duplicate ids here; JewelizeUnits merges them.
            jewels.Add(JewelModel.Create(unitModel.id, 1));
        }

        //進化素材
        if (unitModel.IsMtype(GameUtility.UnitType.Evolution))
        {
            jewels.Add(JewelModel.Create(unitModel.id, 1));
        }

        //覚醒素材
        if (unitModel.IsMtype(GameUtility.UnitType.Awaken))
        {
            jewels.Add(JewelModel.Create(unitModel.id, 1));
        }

        //SP覚醒素材
        if (unitModel.IsMtype(GameUtility.UnitType.SoulSlotOpen))
        {
            jewels.Add(JewelModel.Create(unitModel.id, 1));
        }

        //装備中バッジ
        for (int i = 0; i < unitModel.Badges.Count; ++i)
        {
            BadgeModel badge = unitModel.Badges[i];
            // The badge level is used as the jewel count.
            jewels.Add(JewelModel.Create(badge.id, badge.lv));
        }

        return jewels;
    }

    public static int GetJewelizeCaution(IList<UnitModel> units)
    {
        int cautions = 0;
        for (int i = 0; i < units.Count; i++)
        {
            // Flags from all units are OR-ed together, so the result shows which warnings apply to
            // at least one unit; an empty list gives 0.
            cautions |= UnitUtility.GetJewelizeCaution(units[i]);
        }
        return cautions;
    }
    public static int GetJewelizeCaution(UnitModel unit)
    {
        int cautions = 0;
        // Each check sets its own bit: 1, 2, 4, 8 or 16. For example, a level 3 unit with a skill
        // and nothing else gives 4 | 8 = 12.
        if (1 <= unit.Badges.Count && !unit.IsMtype(GameUtility.UnitType.Jewelizable))
        {
            cautions |= 1;
        }
        if (unit.IsMtype(GameUtility.UnitType.Realization))
        {
            cautions |= 2;
        }
        if (2 <= unit.Lv)
        {
            cautions |= 4;
        }
        if (unit.HasSkill())
        {
            cautions |= 8;
        }
        if (UnitUtility.IsSkillEgg(unit.id))
        {
            cautions |= 16;
        }
        return cautions;
    }


    public static bool IsSkillEgg(int unitId)
    {
        // Only these five unit ids count.
        return unitId == 3001360 || unitId == 3001361 || unitId == 3001362 || unitId == 3001363 || unitId == 3001364;
    }

    #endregion

    #region 拡張メソッド

    public static string GetName(this UnitMasterModel self)
    {
        // Null-safe: a null master model gives an empty name.
        if (self == null) return string.Empty;
        return self.name;
    }

    public static string GetSubAttrExpString(this UnitModel self)
    {
        // A null model or null EXP list both render as "[]", matching the bracket and comma format
        // of the non-null case.
        if (self == null || self.SubAttrExp == null) return "[]";
        return self.SubAttrExp.MkString("[", ",", "]");
    }

    #endregion
}

/// <summary>
/// Holds an area type constant as an ObscuredInt.
/// </summary>
public static class AreaType
{
    //限界エリア
    public static ObscuredInt EnduranceArea = 1;
}

/// <summary>
/// Values compared against UnitMasterModel.awakening: 0 for normal, 1 for dash, 2 for awakening
/// target.
/// </summary>
public static class UnitAwakenType
{
    public static ObscuredInt Normal = 0;
    /// <summary>
    /// 進化/ダッシュ
    /// </summary>
    public static ObscuredInt AwakenDash = 1;
    /// <summary>
    /// 覚醒する先
    /// </summary>
    public static ObscuredInt Awakenning = 2;
}

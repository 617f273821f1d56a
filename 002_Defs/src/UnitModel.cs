/*
 * Holds one unit instance: a master record looked up by id, plus per-instance state such as uid,
 * level, experience, skill level, sub-attributes and badges. Only the static GetUnitModel
 * overloads, Clone and GetUnitModelWithChk reach the private constructor. The constructor picks
 * player or enemy master values, copies the badges, equips them, builds the move grid and sets Lv
 * last. The Lv setter derives Hp, Atk and Def from the master ranges through a three-segment
 * growth curve. Most other members read the master record directly and switch to enemy columns for
 * Enemy units unless usePlayerParam is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[System.Serializable]
public sealed class UnitModel : CoreUnitModel
{
    private static readonly string TAG = "UnitModel";

    /// <summary>
    /// Enemy selects the master's e-prefixed columns for max level, stats and skills; Player and
    /// BattleEnemy both use the player columns.
    /// </summary>
    public enum UnitModelStand
    {
        Player,
        Enemy,
        BattleEnemy
    }

    private UnitModel() {}

    /// <summary>
    /// Shared counter for generated uids. Units created with uid 0 take the next value, and
    /// ClearSuid resets it.
    /// </summary>
    private static int suid = GameUtility.UNIT_SUID_BEGIN;
    private UnitMasterModel model; //元のデータ
    private int uid; //ユーザid　その子個体を識別するためのidっぽい
    private int lv = 1;
    private int exp = 0;
    private int sLv = 0; //スキルレベル
    /// <summary>
    /// Indexed by (int)GameUtility.Attr in GetSubAttrExp; the constructor defaults it to five
    /// zeros.
    /// </summary>
    private int[] subAttrExp = null;
    /// <summary>
    /// Packed with the attribute in the tens digit and the level in the ones digit; see Sub1Attr
    /// and Sub1AttrLv.
    /// </summary>
    private int sub1Attr = 0;
    private int sub2Attr = 0;
    /// <summary>
    /// EquipBadgeModels compares these values against owned badge ids.
    /// </summary>
    private int[] equipBadges = null; //付けてるバッジのスロット番号
    /// <summary>
    /// Lazily rebuilt by EquipBadgeModels. Both the Badges and EquipBadges setters null it, so a
    /// change made through either forces a rebuild.
    /// </summary>
    private BadgeModel[] equipBadgeModels = null; //1件ごとにクラスを作るよりは方がいい
    private List<BadgeModel> badges = new List<BadgeModel>(32);
    private int extSlot = 0; //拡張スロット数 (constは解放数として増える)
    private int hp = 0; //座席時に更新される値（バッジ抜き)
    private int atk = 0; //座席時に更新される値
    private int def = 0; //座席時に更新される値
    private int[,] atkRange = null;
    private GameUtility.UnitStand stand;
    private int[,] mvRge;

    private UnitModelStand uStand;

    /// <summary>
    /// Set in the constructor when isMpMode is true for an Enemy whose size UnityUtility.isNormal
    /// accepts. Such a unit uses player columns, max level and max skill level, with no badges and
    /// no sub-attributes.
    /// </summary>
    public bool usePlayerParam;

    private UnitModel(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr, List<BadgeModel> _badges, int[] _equipBadges, int extSlot, UnitModelStand uStand, bool chk = false, int[] subAttrExp = null, bool isEquipAllBadges = false, bool isMpMode = false, int hp = 0)
    {
        // GetUnit must return a master for this id, because everything after this line
        // dereferences it.
        this.model = MasterManager.Instance.GetUnit(id);
        if (chk)
        {
            this.model.vc();
        }
        // Example: isMpMode true, uStand Enemy and a normal size give usePlayerParam true, so the
        // level, skill level, slots, badges and sub-attributes passed in are replaced below.
        this.usePlayerParam = isMpMode && uStand == UnitModelStand.Enemy && UnityUtility.isNormal(this.model.size);
        if (this.usePlayerParam)
        {
            lv = this.model.lvMax;
            // MaxSLv already honours usePlayerParam, so this reads the maximum of the player
            // skill.
            slv = this.MaxSLv;
            extSlot = 0;
            isEquipAllBadges = false;
            if (_badges != null)
            {
                // Clears the caller's list in place.
                _badges.Clear();
            }
            _equipBadges = null;
            sub1Attr = 0;
            sub2Attr = 0;
        }
        this.id = id;
        this.uStand = uStand;
        this.stand = uStand == UnitModelStand.Player ? GameUtility.UnitStand.Player : GameUtility.UnitStand.Enemy;
        // A uid of 0 draws a fresh value from the shared counter. Because Suid pre-increments, the
        // first value after ClearSuid is UNIT_SUID_BEGIN + 1.
        this.uid = (uid == 0) ? this.Suid : uid;
        this.sLv = slv;
        this.exp = exp;
        this.SubAttrExp = subAttrExp != null ? subAttrExp : new int[5];
        this.Sub1AttrValue = sub1Attr;
        this.Sub2AttrValue = sub2Attr;
        this.badges = new List<BadgeModel>(32);
        if (_badges != null)
        {
            for (int i = 0; i < _badges.Count; i++)
            {
                BadgeModel item = _badges[i];
                // Entries are added through Copy into a new list, so the caller's list object
                // itself is not shared.
                this.badges.Add(item.Copy());
            }
        }
        // extSlot is stored before EquipAllBadges runs, because the equip count depends on
        // BadgeSlot + ExtSlot.
        this.extSlot = extSlot;
        if (isEquipAllBadges)
        {
            EquipAllBadges();
        }
        else
        {
            this.EquipBadges = _equipBadges;
        }
        try
        {
            this.SetRge(this.model);
        }
        catch (System.Exception)
        {
        }
        // Lv is assigned last. Its setter clamps to MaxLv and computes hp, atk and def, and that
        // needs model, uStand and usePlayerParam to be set already.
        Lv = lv;
        // In isMpMode, a large-size Enemy with a positive hp argument keeps that hp, which
        // overrides the value the Lv setter just computed.
        if (isMpMode && uStand == UnitModelStand.Enemy && UnityUtility.isLarge(this.model.size) && hp > 0)
        {
            this.hp = hp;
        }
    }

    public UnitMasterModel Master
    {
        get { return model; }
    }

    private int Suid
    {
        // Each read pre-increments the shared counter, so every access yields a new uid.
        get { return ++suid; }
    }

    public static void ClearSuid()
    {
        suid = GameUtility.UNIT_SUID_BEGIN;
    }

    public int Uid
    {
        get { return this.uid;}
        set { this.uid = value;}
    }

    public int Fid
    {
        get { return this.model.fid; }
    }

    public int Aid
    {
        get { return this.model.aid; }
    }

    public override int AssetId
    {
        // Falls back to Id when the master has no positive asset id.
        get { return this.Aid > 0 ? this.Aid : this.Id; }
    }

    public int Number
    {
        get { return this.model.seq; }
    }

    public int Dir
    {
        get { return this.model.dir; }
    }

    public int BfY
    {
        get { return this.model.bfY; }
    }

    public GameUtility.RarityRank RarityRank
    {
        get { return GameUtility.RarityToRarityRank(this.Rarity); }
    }

    public void SetAttr(tk2dBaseSprite sprite)
    {
        CoreUnitModel.SetAttr(sprite, this.Attr);
    }

    public string Name
    {
        get { return this.model.name; }
    }

    public GameUtility.Attr Attr
    {
        get { return this.model.attr; }
    }

    public int AttrExp
    {
        get { return this.model.attrExp; }
    }

    public int Mtype
    {
        get { return this.model.mtype; }
    }

    public int Ability1
    {
        get { return model.ability1; }
    }

    public int Ability2
    {
        get { return model.ability2; }
    }

    public int Ability3
    {
        get { return model.ability3; }
    }

    public int Lv
    {
        get { return this.lv; }
        // Values above MaxLv are clamped (120 with MaxLv 99 becomes 99), but values below are not.
        // Every assignment recomputes hp, atk and def.
        set
        {
            this.lv = value;
            if (this.lv > MaxLv)
            {
                this.lv = MaxLv;
            }
            this.hp = GetMaster2Hp();
            this.atk = GetMaster2Atk();
            this.def = GetMaster2Def();
        }
    }

    public bool IsMaxLv
    {
        get { return MaxLv <= this.lv; }
    }

    StringBuilder sb_GetLevelString = new StringBuilder(8);
    /// <summary>
    /// Returns StringUtility.NUMBER_MAX at max level and text such as "5/10" otherwise. Each
    /// instance reuses its own builder between calls.
    /// </summary>
    public string GetLevelString()
    {
        if (this.IsMaxLv)
        {
            return StringUtility.NUMBER_MAX;
        }

        this.sb_GetLevelString.Length = 0;

        this.sb_GetLevelString.Append(this.Lv);
        this.sb_GetLevelString.Append("/");
        this.sb_GetLevelString.Append(this.MaxLv);
        
        return this.sb_GetLevelString.ToString();
    }

    public int Exp
    {
        get { return this.exp; }
        set { this.exp = value; }
    }

    public int GetExpOfLv(int lv)
    {
        return this.GetMaster2ExpOfLv(lv);
    }

    /// <summary>
    /// Experience earned past the cumulative threshold of the current level.
    /// </summary>
    public int GetExpRemainder()
    {
        return this.Exp - this.GetMaster2ExpOfLv(this.Lv);
    }

    /// <summary>
    /// Experience still needed to reach Lv + 1. Zero or a negative value means a level-up is due,
    /// which is what AddExp checks.
    /// </summary>
    public int GetExpLeft()
    {
        return this.GetMaster2ExpOfLv(this.Lv + 1) - this.Exp;
    }

    public int GetNecessaryExpOfLevel()
    {
        if (this.Lv == this.MaxLv)
        {
            return 0;
        }
        else
        {
            return this.GetMaster2ExpOfLv(this.Lv + 1) - this.GetMaster2ExpOfLv(this.Lv);
        }
    }

    /// <summary>
    /// Progress within the current level as a fraction. Example with cexp 100: level 2 starts at 27
    /// and level 3 at 64, so Exp 40 gives (40 - 27) / (64 - 27) ≈ 0.35. At MaxLv, or when the span
    /// is zero, it returns 0.
    /// </summary>
    public float GetExpRemainderRatio()
    {
        if (this.Lv == this.MaxLv)
        {
            return 0;
        }
        else
        {
            var expOfLevel = this.GetNecessaryExpOfLevel();
            if (expOfLevel == 0)
            {
                return 0;
            }
            else
            {
                return (float)this.GetExpRemainder() / (float)this.GetNecessaryExpOfLevel();
            }
        }
    }

    /// <summary>
    /// Experience left to reach the cumulative threshold of MaxLv; 0 once Lv equals MaxLv.
    /// </summary>
    public int GetExpToLvMax()
    {
        if (this.Lv == this.MaxLv)
        {
            return 0;
        }
        else
        {
            return this.GetMaster2ExpOfLv(this.MaxLv) - this.Exp;
        }
    }

    /// <summary>
    /// Adds exp and moves the lv field to match the cumulative thresholds. It changes the field
    /// directly, so Hp, Atk and Def are not recomputed here. Example with cexp 100 at Lv 2 and Exp
    /// 27: adding 40 makes Exp 67, which passes the level 3 threshold of 64 but not the level 4
    /// threshold of 125, so Lv becomes 3.
    /// </summary>
    public void AddExp(int exp)
    {
        if (exp == 0)
        {
            return;
        }

        this.Exp += exp;

        if (0 < exp)
        {
            while (!this.IsMaxLv && this.GetExpLeft() <= 0)
            {
                lv++;
            }
        }
        else
        {
            // A negative amount steps lv down until Exp reaches the threshold of the current level
            // again.
            while (this.Exp < this.GetMaster2ExpOfLv(this.Lv))
            {
                lv--;
            }
        }
    }

    private int cexp
    {
        get { return this.model.cexp; }
    }

    private int Mexp
    {
        get { return this.model.mexp; }
    }

    /// <summary>
    /// Experience this unit gives as material: master mexp times level, so mexp 10 at Lv 5 gives
    /// 50.
    /// </summary>
    public int MaterialExp
    {
        get { return this.Mexp * this.Lv; }
    }

    /// <summary>
    /// When the unit master with this id has the same attribute as this unit, the value gets a 20%
    /// bonus rounded to nearest, so 100 becomes 120. An unknown id gets no bonus.
    /// </summary>
    public int GetMaterialExp(int id)
    {
        var u = MasterManager.Instance.GetUnit(id);

        if (u == null)
        {
            return this.MaterialExp;
        }

        if(this.Attr == u.attr)
        {
            return (int)(this.MaterialExp * 1.2f + 0.5f);
        }
        else
        {
            return this.MaterialExp;
        }
    }

    public int SLv
    {
        get { return this.sLv; }
        set { this.sLv = value;}
    }

    public bool IsSLvMax
    {
        get { return this.MaxSLv <= this.SLv; }
    }

    public int[] SubAttrExp
    {
        get { return this.subAttrExp; }
        set { this.subAttrExp = value; }
    }

    /// <summary>
    /// attr must be a valid index into subAttrExp, which has five entries by default.
    /// </summary>
    public int GetSubAttrExp(GameUtility.Attr attr)
    {
        return this.subAttrExp[(int)attr];
    }

    public int Sub1AttrValue
    {
        get { return this.sub1Attr; }
        set { this.sub1Attr = value; }
    }

    /// <summary>
    /// Example: a stored value of 23 gives attribute (23 / 10) % 10 = 2 and level 23 % 10 = 3. A
    /// level of 0 means no sub-attribute.
    /// </summary>
    public GameUtility.Attr Sub1Attr
    {
        get { return (GameUtility.Attr)((this.sub1Attr / 10) % 10); }
    }

    public int Sub1AttrLv
    {
        get { return this.sub1Attr % 10; }
    }

    public bool HasSub1Attr
    {
        get { return 0 < this.Sub1AttrLv; }
    }

    public int Sub2AttrValue
    {
        get { return this.sub2Attr; }
        set { this.sub2Attr = value; }
    }

    public GameUtility.Attr Sub2Attr
    {
        get { return (GameUtility.Attr)((this.sub2Attr / 10) % 10); }
    }

    public int Sub2AttrLv
    {
        get { return this.sub2Attr % 10; }
    }

    public bool HasSub2Attr
    {
        get { return 0 < this.Sub2AttrLv; }
    }

    public bool HasSubAttr
    {
        get { return (this.HasSub1Attr || this.HasSub2Attr); }
    }

    /// <summary>
    /// The getter returns the live list, and changes made through it do not reset the equip cache.
    /// The setter does reset it, and it copies each entry into the existing list.
    /// </summary>
    public List<BadgeModel> Badges
    {
    	get
    	{
            if (this.badges == null)
            {
                this.badges = new List<BadgeModel>(32);
            }
    		return this.badges;
    	}
        set
        {
            // The existing list is cleared rather than replaced, so anyone holding the old
            // reference sees the new contents.
            this.badges.Clear();
            this.equipBadgeModels = null;
            if (value == null)
            {
                return;
            }
            for (int i = 0; i < value.Count; i++)
            {
                this.badges.Add(value[i].Copy());
            }
        }
    }

    public int[] EquipBadges
    {
        get
        {
            // Never returns null; a missing array becomes an empty one.
            if (equipBadges == null)
            {
                equipBadges = new int[0];
            }
            return equipBadges;
        }
        set
        {
            this.equipBadges = value;
            this.equipBadgeModels = null;
        }
    }

    public int EquipBadgeCount
    {
        get { return this.EquipBadges.Length; }
    }

    public BadgeModel[] EquipBadgeModels
    {
    	get
    	{
			if (this.equipBadgeModels == null)
			{
				var badges = Badges;

				// Built lazily and cached; an equipped id with no matching owned badge leaves a
				// null entry, which BadgeHp and BadgeAtk skip.
				this.equipBadgeModels = new BadgeModel[this.EquipBadgeCount];
				for (int i = 0; i < this.equipBadgeModels.Length; i++)
				{
					// Linear search for each slot, so the cost is the equipped count times the
					// owned count.
					var equipBadge = this.EquipBadges[i];
					for (int j = 0; j < badges.Count; j++)
					{
						if (badges[j].id == equipBadge)
						{
							this.equipBadgeModels [i] = badges [j];
							break;
						}
					}
				}
			}

			return this.equipBadgeModels;
        }
    }

    private void EquipAllBadges()
    {
        if (badges == null || badges.Count == 0)
        {
            equipBadges = null;
            return;
        }
        // Example: 2 slots, ExtSlot 1 and 5 owned badges equip the first 3 badge ids; 4 slots and
        // 2 badges equip both.
        var count = Mathf.Min(this.BadgeSlot + this.ExtSlot, this.BadgeCount);
        var result = new int[count];
        // dataがあらかじめid昇順のため
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = badges[i].id;
        }
        this.EquipBadges = result;
    }

    public bool HasEquipBadge
    {
        get { return EquipBadgeCount > 0; }
    }

    public bool HasBadge
    {
        get { return BadgeCount > 0; }
    }

    public int BadgeOneId
    {
        get { return HasBadge ? Badges[0].id : 0; }
    }

    /// <summary>
    /// The first badge after sorting with SortUtility.BadgeSorter, or null when the unit has no
    /// badges.
    /// </summary>
    public BadgeModel PriBadge
    {
        get { return HasBadge ? SortedBadges[0] : null; }
    }

    public List<BadgeModel> SortedBadges
    {
        get
        {
            // Sorts a new list and leaves the owned order untouched, since EquipAllBadges relies
            // on that order.
            var result = new List<BadgeModel>(Badges);
            result.Sort(SortUtility.BadgeSorter);
            return result;
        }
    }

    public int ExtSlot
    {
        get { return this.extSlot; }
        set { this.extSlot = value; }
    }

    public int BadgeSlot
    {
        get { return this.model.slot; }
    }

    /// <summary>
    /// 追加のスロット増加分を含めて
    /// まだスロットが増やせるかどうかを返す
    /// </summary>
    public bool IsSlotExpandable (int additionalSlotOpenUnitCount)
    {
        // Example: ExtSlot 2 with 1 more pending opening and MaxOpenBadgeSlot 4 gives 3 < 4, so
        // the slots can still be expanded.
        return (ExtSlot + additionalSlotOpenUnitCount < MasterManager.Instance.MaxOpenBadgeSlot);
    }

    /// <summary>
    /// 今のスロットがまだ拡張可能かどうかを返す
    /// </summary>
    public bool IsSlotExpandable()
    {
        return IsSlotExpandable(0);
    }

    public int BadgeCount
    {
        get { return this.Badges.Count; }
    }

    /// <summary>
    /// Sum of lv over all owned badges, not only the equipped ones.
    /// </summary>
    public int BadgeLv
    {
        get
        {
            var result = 0;
            for (int i = 0; i < Badges.Count; i++)
            {
                var bm = Badges[i];
                result += bm.lv;
            }
            return result;
        }
    }

    public int EvoBadgeSlot
    {
        get { return model.EvoBadgeSlot; }
    }

    private int Sellk
    {
        get { return this.model.sellk; }    //  売却価格
    }

    public int Sellsc
    {
        get { return this.model.sellsc; }   //  売却スコア
    }

    /// <summary>
    /// The master sellk value scaled linearly by level.
    /// </summary>
    public int Sell
    {
        get { return this.Sellk * this.Lv; }
    }

    /// <summary>
    /// コストです！
    /// </summary>
    public int Cost
    {
        get { return this.model.cost; }
    }

    /// <summary>
    /// レアリティです！
    /// </summary>
    public int Rarity
    {
        get { return this.model.rarity; }
    }

    /// <summary>
    /// 覚醒です！
    /// </summary>
    public int Awakening
    {
        get { return this.model.awakening; }
    }

    public int Hp
    {
        get { return this.hp; }
    }

    public int BadgeHp
    {
        get
        {
            var equips = this.EquipBadgeModels;
            var result = 0;
            for (int i = 0; i < equips.Length; i++)
            {
                if (equips[i] == null) continue;
                // Only HpUp contributions count here; BadgeAtk reads AttackUp in the same way.
                result += UnitSoulHelper.GetValueById(equips[i].id, equips[i].lv, UnitSoulHelper.SoulType.HpUp);
            }
            return result;
        }
    }

    public int HpTotal
    {
        get { return this.Hp + this.BadgeHp; }
    }

    public int Atk
    {
        get { return this.atk; }
    }

    public int BadgeAtk
    {
        get
        {
            var equips = this.EquipBadgeModels;
            var result = 0;
            for (int i = 0; i < equips.Length; i++)
            {
                if (equips[i] == null) continue;
                result += UnitSoulHelper.GetValueById(equips[i].id, equips[i].lv, UnitSoulHelper.SoulType.AttackUp);
            }
            return result;
        }
    }

    public int Acp
    {
        get { return this.model.acp; }
    }

    public int AtkCnt
    {
        get { return GameUtility.RarityToAtkCnt(this.Rarity); }
    }

    public int PlusAtkCnt
    {
        get { return GameUtility.RarityToPlusAtkCnt(this.Rarity); }
    }

    public int AtkCntTotal
    {
        get { return this.AtkCnt + this.PlusAtkCnt; }
    }

    /// <summary>
    /// Example: Atk 200, BadgeAtk 50, AtkCnt 2 and PlusAtkCnt 1 give (200 + 50) × 3 = 750.
    /// </summary>
    public int AtkTotal
    {
        get { return (this.Atk + this.BadgeAtk) * (this.AtkCnt + this.PlusAtkCnt); }
    }

    public int Def
    {
        get { return this.def; }
    }

    public int CoinUp
    {
        get { return this.model.coinUp; }
    }

    public int ExpUp
    {
        get { return this.model.expUp; }
    }

    public GameUtility.Size Size
    {
        get { return this.model.size; }
    }

    public int[,] AtkRange
    {
        get { return atkRange; }
    }

    /// <summary>
    /// スキルです！
    /// </summary>
    public int Skill
    {
        get
        {
            // Enemies that do not use player parameters take eSkill, or the player skill when
            // eSkill is negative.
            if (this.uStand == UnitModelStand.Enemy && !this.usePlayerParam)
            {
                return this.model.eSkill < 0 ? this.model.skill : this.model.eSkill;
            }
            else
            {
                return this.model.skill;
            }
        }
    }

    /// <summary>
    /// スキル2です！
    /// </summary>
    public int Skill2
    {
        get
        {
            if (this.uStand == UnitModelStand.Enemy && !this.usePlayerParam)
            {
                return this.model.eSkill2 < 0 ? this.model.skill2 : this.model.eSkill2;
            }
            else
            {
                return this.model.skill2;
            }
        }
    }

    /// <summary>
    /// スキル名です！
    /// </summary>
    public string SkillName
    {
        get
        {
            // Returns null for an unknown skill, whereas the leader-skill texts below return an
            // empty string.
            var skill = MasterManager.Instance.GetSkill(this.Skill);
            if (skill == null)
            {
                return null;
            }
            return skill.name;
        }
    }

    /// <summary>
    /// スキル概要です！
    /// </summary>
    public string SkillComment
    {
        get
        {
            var skill = MasterManager.Instance.GetSkill(this.Skill);
            if (skill == null)
            {
                return null;
            }
            return skill.Comment;
        }
    }

    /// <summary>
    /// スキルのターンです！
    /// </summary>
    public int SkillTurn
    {
        get
        {
            // The turn count comes from GameUtility.CalcSkillTurn, using the active skill id and
            // the current skill level.
            int ret = GameUtility.CalcSkillTurn(this.Skill, this.SLv);
            
            return ret;
        }
    }

    /// <summary>
    /// リーダースキルです！
    /// </summary>
    public int LSkill
    {
        get { return this.model.lSkill; }
    }

    /// <summary>
    /// リーダースキル名です！
    /// </summary>
    public string LSkillName
    {
        get
        {
            var lskill = MasterManager.Instance.GetLeaderSkill(this.LSkill);
            if (lskill == null)
            {
                return string.Empty;
            }
            return lskill.name;
        }
    }

    /// <summary>
    /// リーダースキル概要です！
    /// </summary>
    public string LSkillComment
    {
        get
        {
            var lskill = MasterManager.Instance.GetLeaderSkill(this.LSkill);
            if (lskill == null)
            {
                return string.Empty;
            }
            return lskill.Comment;
        }
    }

    public bool HasSkill()
    {
        return !(this.Skill == 0);
    }

    public bool HasSkill2()
    {
        return !(this.Skill2 == 0);
    }

    /// <summary>
    /// A leader skill of -1 means none, while the skill checks above treat 0 as none.
    /// </summary>
    public bool HasLSkill()
    {
        return !(this.LSkill == -1);
    }

    public bool HasAbility()
    {
        return (this.model.HasAbility());
    }

    public bool HasMtype()
    {
        return !(this.Mtype == 0);
    }

    public bool IsMtype(GameUtility.UnitType unitType )
    {
        // Bit test: Mtype holds unit types as flags, so one unit can match several types.
        return !(((this.Mtype & (int) unitType)) == 0);
    }

    public bool HasAddAttackLS
    {
    	get
    	{
			var leaderSkill = MasterManager.Instance.GetLeaderSkill(LSkill);

			if (leaderSkill == null)
			{
				return false;
			}

			// True if any of the three buff slots is AddAtk.
			return leaderSkill.type1 == BuffType.AddAtk || leaderSkill.type2 == BuffType.AddAtk || leaderSkill.type3 == BuffType.AddAtk;
    	}
    }

    public GameUtility.UnitStand Stand
    {
    	get { return this.stand; }
    }

    public int[,] MvRge
    {
        get { return this.mvRge; }
    }

    /// <summary>
    /// カテゴリです！
    /// </summary>
    public int Category
    {
        get { return this.model.category; }
    }

    // 成長タイプ
    private int GrowType
    {
        get { return this.model.gtype; }
    }

    public int MaxLv
    {
        // Enemies that do not use player parameters are capped at eMaxLv. This choice drives Lv
        // clamping, IsMaxLv and the growth curve.
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eMaxLv : this.model.lvMax; }
    }

    public int MaxSLv
    {
        get
        {
            // Looks up eSkill for enemies that do not use player parameters and skill for everyone
            // else. An unknown skill yields a maximum of 1.
            var skill = (this.uStand == UnitModelStand.Enemy && !this.usePlayerParam) ? MasterManager.Instance.GetSkill(this.model.eSkill) : MasterManager.Instance.GetSkill(this.model.skill);

            return (skill == null) ? 1 : skill.maxLv;
        }
    }

    private int HpMin
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eHpMin : this.model.hpMin; }
    }

    private int HpMax
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eHpMax : this.model.hpMax; }
    }

    private int AtkMin
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eAtkMin : this.model.atkMin; }
    }

    private int AtkMax
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eAtkMax : this.model.atkMax; }
    }

    private int DefMin
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eDefMin : this.model.defMin; }
    }

    private int DefMax
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eDefMax : this.model.defMax; }
    }

    public int StunMax
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eStunMax : this.model.stunMax; }
    }

    public int StunAtk
    {
        get { return this.uStand == UnitModelStand.Enemy && !this.usePlayerParam ? this.model.eStunAtk : this.model.stunAtk; }
    }

    public int EStunUpRate
    {
        get { return this.model.eStunUpRate; }
    }
				
	/// <summary>
	/// Growth multipliers per segment, one row per growth type. Row 0 is linear, row 1 grows fast
	/// early and slow late, and row 2 does the reverse. Each row sums to 3, so the three segments
	/// together cover the same span.
	/// </summary>
	private static readonly float[,] rates = new float[,]
	{
		{1  , 1, 1},
		{1.3f, 1, 0.7f},
		{0.7f, 1, 1.3f},
	};
	
    private int GetMaster2Hp()
    {
        // HP always uses row 0, so it grows linearly whatever the growth type.
        return GetMaster2Exec(this.HpMin, this.HpMax, 0);
    }

    private int GetMaster2Atk()
    {
        // GrowType indexes rates, so it must be 0, 1 or 2.
        return GetMaster2Exec(this.AtkMin, this.AtkMax, this.GrowType);
    }

    private int GetMaster2Def()
    {
        return GetMaster2Exec(this.DefMin, this.DefMax, this.GrowType);
    }

    /// <summary>
    /// Interpolates from min at level 1 to max at MaxLv in three segments, each scaled by
    /// rates[gType, segment]. Example: min 100, max 1100, MaxLv 10, gType 1, lv 5 give variation
    /// 1000 / 9 ≈ 111.1, groupRate 10 / 3 = 3 and groupNo 4 / 3 = 1. The one full segment adds
    /// (int)(3 × 1.3 × 111.1) = 433 for 533, and the single further level at rate 1 adds 111,
    /// giving 644.
    /// </summary>
    private int GetMaster2Exec(int min, int max, int gType)
    {
        if (this.lv == 1)
        {
            return min;
        }

        if (this.lv == this.MaxLv)
        {
            return max;
        }

		// A MaxLv below 3 uses a single segment, which keeps groupRate from being 0 in the
		// division below.
		int segment = this.MaxLv < 3 ? 1 : 3;
        //:: 最大分割数
        float variation = (float)(max - min) / (float)(this.MaxLv - 1);
        //:: 区切りの数値
        int groupRate = this.MaxLv / segment;
        //:: 何区切り目まで計算できたか
        int groupNo = (this.lv - 1) / groupRate;
		//:: 3桁目を超える場合は第1~2にしておく
		if (groupNo > 2)
		{
			// With MaxLv 11, groupRate is 3, so lv 10 gives groupNo 3; the cap keeps it on the
			// last column of rates.
			groupNo = 2;
		}
        //::最小値をセット
        int minResult = min;

        //地味に大事な区間計算
        for (int i = 0; i < groupNo; i++)
        {
            minResult += (int)((float)(groupRate * rates[gType, i]) * variation);
        }
        //杏の公式をなんか適応しそうな計算
        int furtherGroupNo = (this.lv -1) - (groupNo * groupRate);
        //区間計算の結果を適当に足す
        var calcRate = furtherGroupNo * rates[gType, groupNo];
		return (int)(calcRate * variation) + minResult;
    }

    // 累計
    private int GetMaster2ExpOfLv(int lv)
    {
        // Cumulative experience needed to reach lv: floor((lv + 1)^3 × cexp / 100), with level 1
        // fixed at 0. Example with cexp 100: level 2 needs 27 and level 3 needs 64.
        if (lv == 1)
        {
            return 0;
        }

        return Mathf.FloorToInt(Mathf.Pow(lv + 1, 3) * (this.cexp * 0.01f));
    }

    /// <summary>
    /// お役立ちメソッドのはず
    /// </summary>
    /// <param name="id"></param>
    /// <param name="uid"></param>
    /// <param name="lv"></param>
    /// <param name="slv"></param>
    /// <param name="exp"></param>
    /// <param name="badges"></param>
    /// <param name="equipBadges"></param>
    /// <param name="extSlot"></param>
    /// <param name="subAttrExp"></param>
    /// <returns></returns>
    public static UnitModel GetUnitModel(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr, List<BadgeModel> badges, int[] equipBadges, int extSlot, int[] subAttrExp = null, bool isEquipAllBadges = false)
    {
        // A master id below 1 yields null instead of a unit.
        if (id < 1)
        {
            return null;
        }

        // Builds a player unit with chk off; passing uid 0 draws a generated uid.
        return new UnitModel(id, uid, lv, slv, exp, sub1Attr, sub2Attr, badges, equipBadges, extSlot, UnitModelStand.Player, false, subAttrExp, isEquipAllBadges);
    }

    /// <summary>
    /// Builds a player unit from the fields of an AddUnitModel; a null source yields null.
    /// </summary>
    public static UnitModel GetUnitModel(AddUnitModel model, bool isEquipAllBadges = false)
    {
        if (model == null)
        {
            return null;
        }

        return new UnitModel(
            model.mid,
            model.muid,
            model.monLv,
            model.monSlv,
            model.monExp,
            model.sub1Attr,
            model.sub2Attr,
            model.badges,
            model.equipBadges,
            model.extSlot,
            UnitModelStand.Player,
            false,
            model.attrExps,
            isEquipAllBadges
        );
    }

    public static UnitModel GetUnitModel(GameUnitMasterModel model)
    {
        if (model == null)
        {
            return null;
        }

        // Template units get a generated uid, zero experience and every badge equipped, up to the
        // slot count.
        return new UnitModel(
            model.id,
            0, // uid
            model.lv,
            model.slv,
            0, // exp
            model.sub1Attr,
            model.sub2Attr,
            model.badges,
            null, // equipSlot
            0, // extSlot
            UnitModelStand.Player,
            false, // chk
            null, // attrExps
            true //すべてのバッジを装着
        );
    }

    public static UnitModel GetUnitModel(UnitMasterModel unitMaster)
    {
        if (unitMaster == null)
        {
            return null;
        }

        // A bare level 1 player unit with no badges, so EquipAllBadges leaves the equip list
        // empty.
        return new UnitModel(
            unitMaster.id,
            0, // uid
            1, // lv
            1, // slv
            0, // exp
            0, // sub1Attr
            0, // sub2Attr
            null, // badges
            null, // equipSlot
            0, // extSlot
            UnitModelStand.Player,
            false, // chk
            null, // attrExps
            true //すべてのバッジを装着
        );
    }

    public static UnitModel Clone(UnitModel model)
    {
        if (model == null)
        {
            return null;
        }

        // The copy is always a player unit built through the constructor, so its stats are
        // recomputed from Lv and its badges are copied again. The EquipBadges array itself is
        // passed as is, so source and copy share it.
        return new UnitModel(
            model.Id,
            model.Uid,
            model.Lv,
            model.SLv,
            model.Exp,
            model.Sub1AttrValue,
            model.Sub2AttrValue,
            model.Badges,
            model.EquipBadges,
            model.ExtSlot,
            UnitModelStand.Player,
            false, // chk
            model.SubAttrExp
        );
    }

    /// <summary>
    /// Rarity 2 or lower costs 1000, 3 costs 3000, 4 costs 7000 and 7 costs 100000; every other
    /// rarity, such as 5, 6 or 8, costs 10000.
    /// </summary>
    public static int GetUnitEvolutionCost(int rarity)
    {
        var cost = 0;
        if (rarity <= 1) {
            cost = 1000;
        } else if (rarity == 2) {
            cost = 1000;
        } else if (rarity == 3) {
            cost = 3000;
        } else if (rarity == 4) {
            cost = 7000;
        } else if (rarity == 7) {
            cost = 100000;
        } else {
            cost = 10000;
        }
        return cost;
    }

    public static int GetUnitAwakenCoinCost()
    {
        // A fixed cost of 1,000,000 coins.
        return (1000 * 1000);
    }

    // テストで使う
    public static UnitModel GetUnitModelWithChk(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr, List<BadgeModel> badges, int[] equipBadges, int extSlot, UnitModelStand uStand, bool isEquipAllBadges = false, bool isMpMode = false, int hp = 0)
    {
        // The only path that sets chk, which calls vc on the master. It is also the only one that
        // passes a stand other than Player, the isMpMode flag and hp.
        return new UnitModel(id, uid, lv, slv, exp, sub1Attr, sub2Attr, badges, equipBadges, extSlot, uStand, true, null, isEquipAllBadges, isMpMode, hp);
    }

    /// <summary>
    /// Copies the eight neighbouring move values into a 3×3 grid, with row 0 on top and a zero
    /// centre. atkRange gets a 1 for each cell whose move value is positive, so mvRgeT 2 gives
    /// atkRange[0, 1] = 1.
    /// </summary>
    private void SetRge(UnitMasterModel model)
    {
        this.mvRge = new int[3,3];
        this.mvRge[0, 0] = model.mvRgeTL;
        this.mvRge[0, 1] = model.mvRgeT;
        this.mvRge[0, 2] = model.mvRgeTR;
        this.mvRge[1, 0] = model.mvRgeL;
        this.mvRge[1 ,1] = 0;
        this.mvRge[1 ,2] = model.mvRgeR;
        this.mvRge[2, 0] = model.mvRgeBL;
        this.mvRge[2, 1] = model.mvRgeB;
        this.mvRge[2, 2] = model.mvRgeBR;

        this.atkRange = new int[3, 3]
        {
            {model.mvRgeTL > 0 ? 1 : 0, model.mvRgeT > 0 ? 1 : 0, model.mvRgeTR > 0 ? 1 : 0},
            {model.mvRgeL > 0 ? 1 : 0, 0, model.mvRgeR > 0 ? 1 : 0},
            {model.mvRgeBL > 0 ? 1 : 0, model.mvRgeB > 0 ? 1 : 0, model.mvRgeBR > 0 ? 1 : 0},
        };
    }

    public int awakenId 
    {
        get { return this.model.awakenId; }
    }

    public bool HasAwakenId()
    {
        return (this.model.HasAwakenId());
    }

    /// <summary>
    /// Dash覚醒ユニットかどうかを返します。
    /// </summary>
    public bool isAwakenDashUnit
    {
        get { return this.model.awakening == 1; }
    }
    
    /// <summary>
    /// 覚醒ユニットかどうかを返します。
    /// </summary>
    public bool isAwakenUnit
    {
        get { return this.model.awakening == 2; }
    }

    public bool IsAwakening
    {
        // True for any positive awakening value, so it covers both isAwakenDashUnit (1) and
        // isAwakenUnit (2).
        get { return 0 < this.model.awakening; }
    }

    public int AwakenCost
    {
        get { return this.model.awakenCost; }
    }

    public int AwakenSkill1
    {
        get { return this.model.awakenSkill1; }
    }
    
    public int AwakenSkill2
    {
        get { return this.model.awakenSkill2; }
    }

    public bool HasAwakenSkill()
    {
        return !(this.AwakenSkill1 == 0);
    }

    public bool HasAwakenSkill2()
    {
        return !(this.AwakenSkill2 == 0);
    }

    // ユニットが持っているバッジに指定バッジがあるかどうか
    public bool ContainBadges(List<BadgeModel> badges_)
    {
        // False when either list is null or empty. Otherwise it compares every pair and returns
        // true at the first shared badge id.
        if (badges == null || badges_ == null || badges.Count == 0 || badges_.Count == 0)
        {
            return false;
        }
        foreach (var badge in badges)
        {
            foreach (var badge_ in badges_)
            {
                if (badge.id == badge_.id)
                {
                    return true;
                }
            }
        }
        return false;
    }
}

/// <summary>
/// The codes are static readonly fields, not const, so they cannot serve as switch case labels.
/// </summary>
public static class ArrowType
{
    public static readonly int None = 0;
    public static readonly int One = 1;
    public static readonly int Line = 2;
    public static readonly int OneAwaken = 3;
    public static readonly int LineAwaken = 4;
}

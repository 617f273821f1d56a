/*
 * Holds one unit's master record: public fields carry the table columns, and pcs and ecs carry
 * stat check values. mc stores check values for the player and enemy stat bounds, and vc
 * recomputes them and throws UnitModelException on a mismatch, so mc must run after the stats are
 * final and before any vc call. Getters that take isAwaken substitute the awaken unit's values
 * when this unit is the AwakenDash type and UnitUtility reports its awakened form as unlocked.
 * Filter methods test this unit against bitmasks held in a SortModel. Save and Load copy every
 * field to and from the sequential struct StStab in unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// ユニットモデル
/// </summary>
[System.Serializable]
public sealed class UnitMasterModel : CoreUnitModel, ISortableUnit, ICacheModel
{
	/// <summary>TAG</summary>
	private static readonly string TAG = "UnitMasterModel";
	/// <summary>HP/攻撃力/防御力のチェック値（プレイヤー）</summary>
	public ObscuredInt pcs = 0;
	/// <summary>HP/攻撃力/防御力のチェック値（敵）</summary>
	public ObscuredInt ecs = 0;

	/// <summary>管理番号</summary>
	public int fid;
	/// <summary>アセットID（0以下ならIDを使用）</summary>
	public int aid;
	/// <summary>名前</summary>
	public string name;
	/// <summary>formula: cIn固定値素力</summary>
	public int atk;
	/// <summary>属性</summary>
	public GameUtility.Attr attr;
	/// <summary>属性強化回数</summary>
	public int attrExp;
	/// <summary>種族</summary>
	public int mtype;
	/// <summary>特性1</summary>
	public int ability1;
	/// <summary>特性2</summary>
	public int ability2;
	/// <summary>特性3</summary>
	public int ability3;
	/// <summary>グループ</summary>
	public GameUtility.Size size;
	/// <summary>リーダースキルID</summary>
	public int lSkill;
	/// <summary>進化段階</summary>
	public int evoStep;
	/// <summary>レアリティ</summary>
	public int rarity;
	/// <summary>素コスト</summary>
	public int cost;
	/// <summary>経験値係数</summary>
	public int cexp;
	/// <summary>経験値取得ゲージID</summary>
	public int gtype;
	/// <summary>経験値タイプ</summary>
	public int mexp;
	/// <summary>売却値</summary>
	public int sellk;
	/// <summary>売却クリスタル</summary>
	public int sellsc;
	/// <summary>コイン増加係数</summary>
	public int coinUp;
	/// <summary>経験値増加係数</summary>
	public int expUp;
	/// <summary>素力上限追加値</summary>
	public int acp;
	/// <summary>素LV上限</summary>
	public int lvMax;
	/// <summary>Hp(Lv1)</summary>
	public int hpMin;
	/// <summary>Hp(LvMax)</summary>
	public int hpMax;
	/// <summary>Atk(Lv1)</summary>
	public int atkMin;
	/// <summary>Atk(LvMax)</summary>
	public int atkMax;
	/// <summary>Def(Lv1)</summary>
	public int defMin;
	/// <summary>Def(LvMax)</summary>
	public int defMax;
	/// <summary>STUNゲージ(Soul)</summary>
	public int stunMax;
	/// <summary>stunAtk</summary>
	public int stunAtk;
	/// <summary>スキルID1</summary>
	public int skill;
	/// <summary>スキルID2</summary>
	public int skill2;
	/// <summary>ECLv</summary>
	public int eMaxLv;
	/// <summary>ECHp1</summary>
	public int eHpMin;
	/// <summary>ECHpMax</summary>
	public int eHpMax;
	/// <summary>ECAtk1</summary>
	public int eAtkMin;
	/// <summary>ECAtkMax</summary>
	public int eAtkMax;
	/// <summary>ECDef1</summary>
	public int eDefMin;
	/// <summary>ECDefMax</summary>
	public int eDefMax;
	/// <summary>ECStun</summary>
	public int eStunMax;
	/// <summary>ECatk</summary>
	public int eStunAtk;
	/// <summary>ecSkill1</summary>
	public int eSkill = -1;
	/// <summary>ecskill2</summary>
	public int eSkill2 = -1;
	/// <summary>ECstunUp</summary>
	public int eStunUpRate;
	/// <summary>アシスト表示ユニットのグループID</summary>
	public int nuid;
	/// <summary>アシスト表示ユニットのＩＤ</summary>
	public int nutype;
	/// <summary>ガチャED成否判定数</summary>
	public int gupm;
	/// <summary>ガチャED成否判定条件1</summary>
	public int gup1;
	/// <summary>ガチャED成否判定条件2</summary>
	public int gup2;
	/// <summary>ガチャED成否判定条件3</summary>
	public int gup3;
	/// <summary>ガチャED成否判定条件4</summary>
	public int gup4;
	/// <summary>覚醒種別（1:闇覚醒ダッシュ, 2:闇覚醒）</summary>
	public int awakening;
	/// <summary>闇覚醒開閉コスト</summary>
	public int awakenCost;
	/// <summary>覚醒開閉時に取得するId</summary>
	public int awakenId;
	/// <summary>アワーケンスキルID1</summary>
	public int awakenSkill1;
	/// <summary>アワーケンスキルID2</summary>
	public int awakenSkill2;
	/// <summary>初期配置方向</summary>
	public int dir;
	/// <summary>高さ</summary>
	public int bfY;
	/// <summary>左上の攻撃範囲</summary>
	public int mvRgeTL;
	/// <summary>上の攻撃範囲</summary>
	public int mvRgeT;
	/// <summary>右上の攻撃範囲</summary>
	public int mvRgeTR;
	/// <summary>左の攻撃範囲</summary>
	public int mvRgeL;
	/// <summary>右の攻撃範囲</summary>
	public int mvRgeR;
	/// <summary>左下の攻撃範囲</summary>
	public int mvRgeBL;
	/// <summary>下の攻撃範囲</summary>
	public int mvRgeB;
	/// <summary>右下の攻撃範囲</summary>
	public int mvRgeBR;
	/// <summary>ソウルスロット</summary>
	public int slot;
	/// <summary>固有名詞</summary>
	public int cIn;
	/// <summary>解放演出ガチャ時ウィンドウ枠</summary>
	public int eff;
	/// <summary>カテゴリ</summary>
	public int category;

	/// <summary>
	/// アセットID
	/// </summary>
	public override int AssetId {
		get
		{
			// A positive aid overrides the id. For example, aid 0 with id 3001234 returns 3001234,
			// while aid 3000500 returns 3000500.
			if(aid > 0)
			{
				return aid;
			}

			return Id;
		}
	}

	/// <summary>
	/// HP、攻撃力を暗号化する
	/// </summary>
	public void mc()
	{
		// The stats are copied into ObscuredInt locals so that the calls below bind to
		// CoreUnitModel's managed ObscuredInt overload.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxa = atkMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mna = atkMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxh = hpMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnh = hpMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxd = defMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnd = defMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxa = eAtkMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emna = eAtkMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxh = eHpMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emnh = eHpMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxd = eDefMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emnd = eDefMin;
		// The player bounds produce pcs and the enemy (e-prefixed) bounds produce ecs, which gives
		// two independent check values.
		pcs = _m_enc_mu(mxa, mna, mxh, mnh, mxd, mnd);
		ecs = _m_enc_mu(emxa, emna, emxh, emnh, emxd, emnd);
	}

	/// <summary>
	/// HP、攻撃力を復号する
	/// </summary>
	public void vc()
	{
		// Reads the same twelve fields as mc. Changing any of them after mc without running mc
		// again makes vc throw.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxa = atkMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mna = atkMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxh = hpMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnh = hpMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxd = defMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnd = defMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxa = eAtkMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emna = eAtkMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxh = eHpMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emnh = eHpMin;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emxd = eDefMax;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt emnd = eDefMin;
		// A result below 1 means the recomputed player value differs from pcs. The enemy check
		// below runs only if the player check passes.
		if (_m_dec_mu(mxa, mna, mxh, mnh, mxd, mnd, pcs) < 1)
			throw new UnitModelException();

		if (_m_dec_mu(emxa, emna, emxh, emnh, emxd, emnd, ecs) < 1)
			throw new UnitModelException();
	}

	/// <summary>
	/// ユニットの属性を取得する
	/// </summary>
	/// <returns>属性</returns>
	public int GetAttr()
	{
		return (int)attr;
	}

	/// <summary>
	/// ユニットのATKを取得する
	/// </summary>
	/// <param name="isLvMax">最大レベル時の値か</param>
	/// <returns>ATK</returns>
	public int GetAtk(bool isLvMax, bool isAwaken)
	{
		int atk = 0;

		// All three conditions must hold before the awaken unit's stats are used. In particular,
		// isAwaken alone is not enough when the unit is not AwakenDash or its awakened form is
		// still locked.
		if (isAwaken && IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(this.id))  //覚醒済み
		{
			var awakenUnit = MasterManager.Instance.GetAwakenUnit(this.id);
			atk = isLvMax ? awakenUnit.atkMax : awakenUnit.atkMin;
		}
		else
		{
			atk = isLvMax ? this.atkMax : this.atkMin;
		}

		// The multiplier always comes from this unit's own rarity, even when atk was taken from
		// the awaken unit. For example, counts of 2 and 1 turn atk 100 into 300.
		int multiplier = GameUtility.RarityToAtkCnt(this.rarity) + GameUtility.RarityToPlusAtkCnt(this.rarity);
		return atk * multiplier;
	}

	/// <summary>
	/// ユニットのHPを取得する
	/// </summary>
	public int GetHp(bool isLvMax, bool isAwaken)
	{
		// Follows the same awaken rule as GetAtk but applies no attack-count multiplier.
		if(isAwaken && IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(this.id))  //覚醒済み
		{
			var awakenUnit = MasterManager.Instance.GetAwakenUnit(this.id);
			return isLvMax ? awakenUnit.hpMax : awakenUnit.hpMin;
		}

		return isLvMax ? this.hpMax : this.hpMin;
	}

	/// <summary>
	/// ユニットのCOSTを取得する
	/// </summary>
	/// <returns>COST</returns>
	public int GetCos()
	{
		return cost;
	}

	/// <summary>
	/// ユニットのLVを取得する
	/// </summary>
	/// <returns>LV</returns>
	public int GetLv()
	{
		return lvMax;
	}

	/// <summary>
	/// ユニットのレアリティを取得する
	/// </summary>
	/// <returns>レアリティ</returns>
	public int GetRar(bool isAwaken)
	{
		if(isAwaken && IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(this.id)) // 闇覚醒済み
		{
			var awakenUnit = MasterManager.Instance.GetAwakenUnit(this.id);
			return awakenUnit.rarity;
		}

		return rarity;
	}

	/// <summary>覚醒ダッシュ専用のソートレアリティを取得</summary>
	public int GetSortRarity()
	{
		// Any positive awakening value sorts one step above MenuUtility.RarityMax, ahead of every
		// ordinary rarity.
		return this.IsAwakening ? MenuUtility.RarityMax + 1 : rarity; // 覚醒ダッシュユニットのソートで使う
	}

	public int GetMType(bool isAwaken)
	{
		if(isAwaken && IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(this.id)) 	// 闇覚醒済み
		{
			var awakenUnit = MasterManager.Instance.GetAwakenUnit(this.id);
			return awakenUnit.mtype;
		}

		return mtype;
	}

	public int GetSkillId(bool isAwaken)
	{
		if(isAwaken && IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(this.id))  // 闇覚醒済み
		{
			var awakenUnit = MasterManager.Instance.GetAwakenUnit(this.id);
			return awakenUnit.skill;
		}

		return skill;
	}

	/// <summary>
	/// ユニットのクリスタルを取得する
	/// </summary>
	/// <returns>クリスタル</returns>
	public int GetCrystal()
	{
		return sellsc;
	}

	/// <summary>
	/// ユニットの通し番号を取得する
	/// </summary>
	/// <returns>通し番号</returns>
	public int GetNumber()
	{
		// Returns the inherited seq field, which Save and Load also carry.
		return seq;
	}

	/// <summary>
	/// 属性フィルタに一致するかどうか
	/// </summary>
	/// <param name="sort">ソート</param>
	/// <returns>一致する（またはフィルタなし）なら真</returns>
	public bool IsAttrFiltered(SortModel sort)
	{
		// An AttrFilter of zero or below means no filter, so every unit passes.
		if (sort.AttrFilter <= 0)
		{
			return true;
		}

		int _attr = (int)attr;
		// Each attribute value is a bit position. For example, attr 2 tests bit 4, so an
		// AttrFilter of 5 (bits 1 and 4) matches it. Values at or above Attr.All never match.
		if (_attr < (int)GameUtility.Attr.All && ((sort.AttrFilter) & (1 << _attr)) != 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 特性フィルタの判定
	/// </summary>
	/// <param name="sort">ソート</param>
	/// <returns>判定結果</returns>
	public bool IsAbilityFiltered(SortModel sort)
	{
		return SortUtility.IsAbilityFiltered(sort, this);
	}

	/// <summary>
	/// The array index is the bit position in SortModel.TypeFilter, and there are 23 entries.
	/// Indexes 8 to 15 are None, which makes mtype &amp; 0 zero: a bit set there fails every unit
	/// in AND mode and never matches in OR mode.
	/// </summary>
	GameUtility.UnitType[] typeFilters = {
		GameUtility.UnitType.Attacker,
		GameUtility.UnitType.Defender,
		GameUtility.UnitType.Balancer,
		GameUtility.UnitType.Attack, GameUtility.UnitType.SkillAttack, GameUtility.UnitType.Counter, GameUtility.UnitType.Assist, GameUtility.UnitType.Defense,
		GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None, GameUtility.UnitType.None,
		GameUtility.UnitType.Composition, GameUtility.UnitType.Evolution, GameUtility.UnitType.SkillUp, GameUtility.UnitType.Attributes, GameUtility.UnitType.Realization, GameUtility.UnitType.SoulSlotOpen, GameUtility.UnitType.Awaken
	};

	/// <summary>
	/// 種族フィルタに一致するかどうか
	/// </summary>
	/// <param name="sort">ソート</param>
	/// <returns>一致する（またはフィルタなし）なら真</returns>
	public bool IsTypeFiltered(SortModel sort)
	{
		// For example, tf 5 sets bits 0 and 2, meaning Attacker and Balancer. AND mode requires
		// both in mtype, while OR mode accepts either one.
		int tf = sort.TypeFilter;
		if(0 < tf)
		{
			if(sort.IsTypeFilterAnd)
			{
				// AND mode returns false at the first selected type the unit lacks, and true once
				// every selected bit has been checked.
				for(int idx = 0, max = typeFilters.Length; idx < max; ++idx)
				{
					if((tf & (1 << idx)) != 0)
					{
						int ut = (int)typeFilters[idx];
						if((this.mtype & ut) == 0)
						{
							return false;
						}
					}
				}
				return true;
			}
			else
			{
				// OR mode returns true at the first selected type the unit has, and false if none
				// match.
				for (int idx = 0, max = typeFilters.Length; idx < max; ++idx)
				{
					if ((tf & (1 << idx)) != 0)
					{
						int ut = (int)typeFilters[idx];
						if ((this.mtype & ut) != 0)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// レアリティフィルタに一致するかどうか
	/// </summary>
	/// <param name="sort">ソート</param>
	/// <returns>一致する（またはフィルタなし）なら真</returns>
	public bool IsRarityFiltered(SortModel sort)
	{
		int rf = sort.RarityFilter;
		if(0 < rf)
		{
			// Rarity 1 maps to bit 0, and rarity 0 or below is clamped to bit 0 as well. For
			// example, rarity 3 tests bit 2, so a RarityFilter of 4 matches.
			int r = Math.Max(this.rarity - 1, 0);
			if((rf & (1 << r))!= 0)
			{
				return true;
			}

			return false;
		}

		return true;
	}

	public bool IsBadgeFiltered(SortModel sort)
	{
		// The badge filter accepts every unit.
		return true;
	}

	/// <summary>
	/// スキルを持っているかどうか
	/// </summary>
	/// <param name="stand">スタンド</param>
	/// <returns>スキルを持っているかどうか</returns>
	public bool HasSkill(GameUtility.UnitStand stand = GameUtility.UnitStand.Player)
	{
		// Player units always use skill. Enemy units use eSkill when it is zero or above and fall
		// back to skill when it is negative, as with the default -1.
		if(stand.isPlayer())
		{
	    	return skill != 0;
		}
		else
		{
			// For example, eSkill -1 with skill 5 gives true, while eSkill 0 gives false whatever
			// skill holds.
			return eSkill >= 0 ? eSkill != 0 : skill != 0;
		}
	}

	public bool HasSkill2(GameUtility.UnitStand stand = GameUtility.UnitStand.Player)
	{
		if (stand.isPlayer())
		{
			return skill2 != 0;
		}
		else
		{
			// Same rule as HasSkill, applied to the second slot through eSkill2 and skill2.
			return eSkill2 >= 0 ? eSkill2 != 0 : skill2 != 0;
		}
	}

	public bool hasLSkill
	{
		// Only -1 means no leader skill, so an lSkill of 0 still counts as having one.
		get { return lSkill != -1; }
	}

	public bool HasAwakenSkill
	{
		// Only the first awaken skill slot is checked. A unit whose skill sits in awakenSkill2
		// alone reports false.
		get { return awakenSkill1 != 0; }
	}

	/// <summary>
	/// 特性を持っているかどうか
	/// </summary>
	/// <returns>特性を持っているかどうか</returns>
	public bool HasAbility()
	{
		// -1 marks an empty ability slot, so any one filled slot is enough.
		return ability1 != -1
			|| ability2 != -1
			|| ability3 != -1;
	}

	public bool HasAbility(int abid)
	{
		// A query of -1 always returns false, even when every slot is empty (-1).
		if (abid != -1)
		{
			return abid == ability1
				|| abid == ability2
				|| abid == ability3;
		}
		return false;
	}

	/// <summary>
	/// 種族を持っているかどうか
	/// </summary>
	/// <returns>種族を持っているかどうか</returns>
	public bool HasMtype()
	{
		return mtype != 0;
	}

	public bool HasAwakenId()
	{
		return awakenId != 0;
	}

	/// <summary>
	/// 指定したレベルまでに必要な経験値を取得する
	/// </summary>
	/// <param name="lv">Lv</param>
	/// <returns>経験値</returns>
	public int GetExpOfLv(int lv)
	{
		return GetMaster2ExpOfLv(lv);
	}

	/// <summary>
	/// For example, lv 9 with cexp 150 gives 10³ × 1.5 = 1500, and adding 0.5 before the int cast
	/// rounds positive results to the nearest integer. The float arithmetic can be off by one for
	/// large values.
	/// </summary>
	private int GetMaster2ExpOfLv(int lv)
	{
		// 算出式: ( Lv + 1 )³ × (cexp / 100)
		return (int)(UnityEngine.Mathf.Pow((float)(lv + 1), 3f) * (cexp * 0.01f) + 0.5f);
	}

	public int GetGup(int index)
	{
		// Indexes 0 to 3 map to gup1 through gup4. Any other index returns 0.
		if(index == 0)
			return gup1;
		else if(index == 1)
			return gup2;
		else if(index == 2)
			return gup3;
		else if(index == 3)
			return gup4;
		else
			return 0;
	}

	public int GetGupNum()
	{
		// Counts the non-zero gup fields. The count is independent of gupm.
		var num = 0;
		if(gup1 != 0)
		{
			++num;
		}

		if (gup2 != 0)
		{
			++num;
		}

		if (gup3 != 0)
		{
			++num;
		}

		if (gup4 != 0)
		{
			++num;
		}

		return num;
	}


	public bool IsAlbum
	{
		// The unit appears in the album only if its size is normal, its id is below the detail
		// threshold of 3099900 and seq is positive.
		get { return UnityUtility.isNormal(size) && id < 3099900 && seq > 0; }
	}

	/// <summary>覚醒ダッシュ</summary>
	public bool IsAwakening
	{
		// True for any positive awakening value, which is broader than IsAwakenDash and IsAwaken,
		// each of which tests one specific value.
		get { return 0 < awakening; }
	}

	/// <summary>レアリティランク</summary>
	public GameUtility.RarityRank RarityRank
	{
		get { return GameUtility.RarityToRarityRank(rarity); }
	}

	public void SetAttr(tk2dBaseSprite sprite)
	{
		// Passes this unit's own attribute to the static helper.
		CoreUnitModel.SetAttr(sprite, attr);
	}

	public int EvoBadgeSlot
	{
		get
		{
			var masterManager = MasterManager.Instance;
			var unitId = this.id;
			var maxSlot = this.slot;

			// Follows the evolution chain for at most 10 steps, so a cyclic chain cannot loop
			// forever. Each step keeps the latest unit's slot count.
			for(var i = 0; i < 10; ++i)
			{
				var evoUnitModelModel = masterManager.GetEvolutionUnit(unitId);

				if (null == evoUnitModelModel)
				{
					break;
				}

				unitId = evoUnitModelModel.id;
				maxSlot = evoUnitModelModel.slot;
			}

			// After reaching the end of the evolution chain, one AwakenDash step is applied, if
			// such a unit exists.
			var awakenUnitModel = masterManager.GetAwakenDashUnit(unitId);

			if(null != awakenUnitModel)
			{
				unitId = awakenUnitModel.id;
				maxSlot = awakenUnitModel.slot;
			}

			// The result is how many slots the final form adds. For example, slot 2 evolving to 3
			// and then AwakenDash to 4 returns 2.
			return maxSlot - this.slot;
		}
	}

	/// <summary>闇覚醒ダッシュ</summary>
	public bool IsAwakenDash
	{
		get { return this.awakening == (int)UnitAwakenType.AwakenDash; }
	}

	/// <summary>闇覚醒</summary>
	public bool IsAwaken
	{
		get { return this.awakening == (int)UnitAwakenType.Awakenning; }
	}

	public bool IsMtype(GameUtility.UnitType unitType)
	{
		// mtype is a bitmask, so a unit can have several types at once.
		return (this.mtype & (int)unitType) != 0;
	}

	public int AtkCnt
	{
		get { return GameUtility.RarityToAtkCnt(rarity); }
	}

	public int PlusAtkCnt
	{
		get { return GameUtility.RarityToPlusAtkCnt(rarity); }
	}

	public int AtkCntTotal
	{
		// Combines the base and bonus attack counts, both derived from rarity. GetAtk uses the
		// same sum as its multiplier.
		get { return AtkCnt + PlusAtkCnt; }
	}

	public int GetSkill(int idx)
	{
		// Any index other than 0 returns skill2.
		return idx == 0 ? this.skill : this.skill2;
	}

	public int GetAwakenSkill(int idx)
	{
		// Any index other than 0 returns awakenSkill2.
		return idx == 0 ? this.awakenSkill1 : this.awakenSkill2;
	}

	public int GetAllSkill(int idx)
	{
		// Indexes 0 to 3 cover both normal and both awaken skills in that order. Any other index
		// returns 0.
		switch(idx)
		{
		case 0:
			return this.skill;
		case 1:
			return this.skill2;
		case 2:
			return this.awakenSkill1;
		case 3:
			return this.awakenSkill2;
		}

		return 0;
	}

	/// <summary>隣り合う攻撃範囲を持つか</summary>
	public bool DoubleHittable
	{
		// The eight directions form a ring: TL, T, TR, R, BR, B, BL, L and back to TL. A positive
		// range in any neighbouring pair counts, while opposite directions such as T and B do not.
		get { return (0 < mvRgeTL && 0 < mvRgeT) || (0 < mvRgeT && 0 < mvRgeTR) || (0 < mvRgeTR && 0 < mvRgeR) || (0 < mvRgeR && 0 < mvRgeBR)
				|| (0 < mvRgeBR && 0 < mvRgeB) || (0 < mvRgeB && 0 < mvRgeBL) || (0 < mvRgeBL && 0 < mvRgeL) || (0 < mvRgeL && 0 < mvRgeTL); }
	}

	public bool CantAttack
	{
		get { return mvRgeTL == 0 && mvRgeTR == 0 && mvRgeBR == 0 && mvRgeBL == 0 && mvRgeT == 0 && mvRgeR == 0 && mvRgeB == 0 && mvRgeL == 0; }
	}

	public int AtkComboCntMax
	{
		// For example, with AtkCntTotal 3, a double-hittable unit gets 6, a unit with no range
		// gets 0 and any other unit gets 3.
		get { return this.DoubleHittable ? this.AtkCntTotal * 2 : this.CantAttack ? 0 : this.AtkCntTotal; }
	}

	// C++ の構造体のサイズ（アラインメントを調整しても怒られる。新たにメンバを追加した場合、サイズも更新する）
	/// <summary>
	/// データサイズ
	/// </summary>
	public static int StabSize {
		get
		{
			// Marshal.SizeOf gives 128 bytes for the ANSI name plus 75 four-byte ints, which is
			// 428 bytes. Adding, removing or resizing a field changes this value.
			return Marshal.SizeOf(typeof(StStab));
		}
	}

	// テーブルイメージ用構造体（メソッドやプロパティを追加すると、メモリのアラインメントがおかしくなり、
	// 正常にデータが返ってこない）
	[StructLayout(LayoutKind.Sequential)]
	private struct StStab {
		/// <summary>
		/// ByValTStr gives the name a fixed 128-byte buffer, and marshaling truncates longer names
		/// to fit the null terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string name;
		public int id;
		public int seq;
		public int fid;
		public int aid;
		public int atk;
		public int attr;
		public int attrExp;
		public int mtype;
		public int ability1;
		public int ability2;
		public int ability3;
		public int size;
		public int lSkill;
		public int evoStep;
		public int rarity;
		public int cost;
		public int cexp;
		public int gtype;
		public int mexp;
		public int sellk;
		public int sellsc;
		public int coinUp;
		public int expUp;
		public int acp;
		public int lvMax;
		public int hpMin;
		public int hpMax;
		public int atkMin;
		public int atkMax;
		public int defMin;
		public int defMax;
		public int stunMax;
		public int stunAtk;
		public int skill;
		public int skill2;
		public int eMaxLv;
		public int eHpMin;
		public int eHpMax;
		public int eAtkMin;
		public int eAtkMax;
		public int eDefMin;
		public int eDefMax;
		public int eStunMax;
		public int eStunAtk;
		public int eSkill;
		public int eSkill2;
		public int eStunUpRate;
		public int gupm;
		public int gup1;
		public int gup2;
		public int gup3;
		public int gup4;
		public int dir;
		public int bfY;
		public int mvRgeTL;
		public int mvRgeT;
		public int mvRgeTR;
		public int mvRgeL;
		public int mvRgeR;
		public int mvRgeBL;
		public int mvRgeB;
		public int mvRgeBR;
		public int cIn;
		public int eff;
		/// <summary>
		/// Field order here defines the byte layout, which is why pcs and ecs sit between eff and
		/// slot. Reordering the fields shifts every value that follows.
		/// </summary>
		public int pcs;
		public int ecs;
		public int slot;
		public int category;
		public int awakening;
		public int awakenCost;
		public int awakenId;
		public int awakenSkill1;
		public int awakenSkill2;
		public int nuid;
		public int nutype;
	}

	/// <summary>
	/// ネイティブ用のデータに整形する
	/// </summary>
	/// <param name="bytePtrs">ポインタ</param>
	public void Save(List<IntPtr> bytePtrs)
	{
		// Each class field is copied one by one. A new field must be added both here and in
		// StStab, or its value is lost.
		StStab stab = new StStab();
		stab.name = name;
		stab.id = id;
		stab.seq = seq;
		stab.fid = fid;
		stab.aid = aid;
		stab.atk = atk;
		stab.attr = (int)attr;
		stab.attrExp = attrExp;
		stab.mtype = mtype;
		stab.ability1 = ability1;
		stab.ability2 = ability2;
		stab.ability3 = ability3;
		stab.size = (int)size;
		stab.lSkill = lSkill;
		stab.evoStep = evoStep;
		stab.rarity = rarity;
		stab.cost = cost;
		stab.cexp = cexp;
		stab.gtype = gtype;
		stab.mexp = mexp;
		stab.sellk = sellk;
		stab.sellsc = sellsc;
		stab.coinUp = coinUp;
		stab.expUp = expUp;
		stab.acp = acp;
		stab.lvMax = lvMax;
		stab.hpMin = hpMin;
		stab.hpMax = hpMax;
		stab.atkMin = atkMin;
		stab.atkMax = atkMax;
		stab.defMin = defMin;
		stab.defMax = defMax;
		stab.stunMax = stunMax;
		stab.stunAtk = stunAtk;
		stab.skill = skill;
		stab.skill2 = skill2;
		stab.eMaxLv = eMaxLv;
		stab.eHpMin = eHpMin;
		stab.eHpMax = eHpMax;
		stab.eAtkMin = eAtkMin;
		stab.eAtkMax = eAtkMax;
		stab.eDefMin = eDefMin;
		stab.eDefMax = eDefMax;
		stab.eStunMax = eStunMax;
		stab.eStunAtk = eStunAtk;
		stab.eSkill = eSkill;
		stab.eSkill2 = eSkill2;
		stab.eStunUpRate = eStunUpRate;
		stab.gupm = gupm;
		stab.gup1 = gup1;
		stab.gup2 = gup2;
		stab.gup3 = gup3;
		stab.gup4 = gup4;
		stab.dir = dir;
		stab.bfY = bfY;
		stab.mvRgeTL = mvRgeTL;
		stab.mvRgeT = mvRgeT;
		stab.mvRgeTR = mvRgeTR;
		stab.mvRgeL = mvRgeL;
		stab.mvRgeR = mvRgeR;
		stab.mvRgeBL = mvRgeBL;
		stab.mvRgeB = mvRgeB;
		stab.mvRgeBR = mvRgeBR;
		stab.cIn = cIn;
		stab.eff = eff;
		stab.slot = slot;
		stab.category = category;
		// ObscuredInt converts implicitly to a plain int, so the stored check values leave this
		// method unobscured.
		stab.pcs = pcs;
		stab.ecs = ecs;
		stab.awakening = awakening;
		stab.awakenCost = awakenCost;
		stab.awakenId = awakenId;
		stab.awakenSkill1 = awakenSkill1;
		stab.awakenSkill2 = awakenSkill2;
		stab.nuid = nuid;
		stab.nutype = nutype;

		// The block is allocated in unmanaged memory and never freed here. Once its pointer is
		// added to bytePtrs, the list's owner must release it with Marshal.FreeHGlobal.
		IntPtr bPtr = Marshal.AllocHGlobal(StabSize);
		// false is passed because the block is newly allocated and holds no previous structure to
		// destroy.
		Marshal.StructureToPtr(stab, bPtr, false);
		bytePtrs.Add(bPtr);
	}

	/// <summary>
	/// ポインタからデータへの変換
	/// </summary>
	/// <param name="p">前データポインタ</param>
	/// <returns>データ</returns>
	public static UnitMasterModel Load(IntPtr p)
	{
		UnitMasterModel ret = new UnitMasterModel();
		// Reads StabSize bytes from p and does not free p. The caller keeps ownership of that
		// memory.
		StStab stab = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
		ret.name = stab.name;
		ret.id = stab.id;
		ret.seq = stab.seq;
		ret.fid = stab.fid;
		ret.aid = stab.aid;
		ret.atk = stab.atk;
		ret.attr = (GameUtility.Attr)stab.attr;
		ret.attrExp = stab.attrExp;
		ret.mtype = stab.mtype;
		ret.ability1 = stab.ability1;
		ret.ability2 = stab.ability2;
		ret.ability3 = stab.ability3;
		ret.size = (GameUtility.Size)stab.size;
		ret.lSkill = stab.lSkill;
		ret.evoStep = stab.evoStep;
		ret.rarity = stab.rarity;
		ret.cost = stab.cost;
		ret.cexp = stab.cexp;
		ret.gtype = stab.gtype;
		ret.mexp = stab.mexp;
		ret.sellk = stab.sellk;
		ret.sellsc = stab.sellsc;
		ret.coinUp = stab.coinUp;
		ret.expUp = stab.expUp;
		ret.acp = stab.acp;
		ret.lvMax = stab.lvMax;
		ret.hpMin = stab.hpMin;
		ret.hpMax = stab.hpMax;
		ret.atkMin = stab.atkMin;
		ret.atkMax = stab.atkMax;
		ret.defMin = stab.defMin;
		ret.defMax = stab.defMax;
		ret.stunMax = stab.stunMax;
		ret.stunAtk = stab.stunAtk;
		ret.skill = stab.skill;
		ret.skill2 = stab.skill2;
		ret.eMaxLv = stab.eMaxLv;
		ret.eHpMin = stab.eHpMin;
		ret.eHpMax = stab.eHpMax;
		ret.eAtkMin = stab.eAtkMin;
		ret.eAtkMax = stab.eAtkMax;
		ret.eDefMin = stab.eDefMin;
		ret.eDefMax = stab.eDefMax;
		ret.eStunMax = stab.eStunMax;
		ret.eStunAtk = stab.eStunAtk;
		ret.eSkill = stab.eSkill;
		ret.eSkill2 = stab.eSkill2;
		ret.eStunUpRate = stab.eStunUpRate;
		ret.gupm = stab.gupm;
		ret.gup1 = stab.gup1;
		ret.gup2 = stab.gup2;
		ret.gup3 = stab.gup3;
		ret.gup4 = stab.gup4;
		ret.dir = stab.dir;
		ret.bfY = stab.bfY;
		ret.mvRgeTL = stab.mvRgeTL;
		ret.mvRgeT = stab.mvRgeT;
		ret.mvRgeTR = stab.mvRgeTR;
		ret.mvRgeL = stab.mvRgeL;
		ret.mvRgeR = stab.mvRgeR;
		ret.mvRgeBL = stab.mvRgeBL;
		ret.mvRgeB = stab.mvRgeB;
		ret.mvRgeBR = stab.mvRgeBR;
		ret.cIn = stab.cIn;
		ret.eff = stab.eff;
		ret.slot = stab.slot;
		ret.category = stab.category;
		// pcs and ecs are restored as stored and are not checked here, so calling vc afterwards
		// validates the loaded stats.
		ret.pcs = stab.pcs;
		ret.ecs = stab.ecs;
		ret.awakening = stab.awakening;
		ret.awakenCost = stab.awakenCost;
		ret.awakenId = stab.awakenId;
		ret.awakenSkill1 = stab.awakenSkill1;
		ret.awakenSkill2 = stab.awakenSkill2;
		ret.nuid = stab.nuid;
		ret.nutype = stab.nutype;

		return ret;
	}

}

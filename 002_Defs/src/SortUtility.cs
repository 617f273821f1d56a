/*
 * Sorting and filtering support for unit, badge, jewel and map-point lists. Enums name the sort
 * keys, filter tabs and screens. Parallel arrays indexed by a SortType's int value (0–12) supply
 * each key's sprite, label and comparer, so None and Custom are handled before any indexing.
 * Filter checks read the per-screen SortModel from MenuManager and require every active criterion
 * to pass. Comparers come in ascending and descending pairs for UnitModel and ISortableUnit.
 * Builders chain several comparers into one tiebreak chain behind a caster that turns UI cell
 * objects into models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SortUtility
{
	/// <summary>
	/// 並びの向き（SortModel の isDown が Desc）
	/// </summary>
	public enum SortOrder
	{
		Asc,
		Desc,
	}

	/// <summary>
	/// The int values of All through Jewel (0–4) index the tab filter arrays below, which have five
	/// entries. Num (5) and None (6) lie past their ends.
	/// </summary>
	public enum FilterTab
	{
		All,
		Composite,
		Evolution,
		Badge,
		Jewel,
		Num,
		None = 6,
	}

	public enum FilterType
	{
		Attr,
		Type,
		Ability,
		Rarity,
		Num,
	}

	/// <summary>
	/// Uid through Number take 0–12 and index SortSpriteNames, SortButtonLabels and the sorter
	/// arrays. Num, GvmMemberDefault and AlbumDefault are aliases of Number, Attr and Number, so
	/// they share those slots. None and Custom are outside that range.
	/// </summary>
	public enum SortType
	{
		Uid,
		Attr,
		Atk,
		Hp,
		Cos,
		Lv,
		Rar,
		Fav,
		Badge,
		Type,
		Skill,
		Crystal,
		Number,
		Num = Number,
		None = 100,
		Custom = 101,
		GvmMemberDefault = 1,
		AlbumDefault = 12,
	}

	public enum SortPlace
	{
		/** ユニット一覧（スキルアップではない）、限界突破可能メッセージ */
		Default,
		SelectCompositMaterials,
		SelectGvmMember,
		Album,
		Num,
		None,
	}

	public static readonly int SORT_DEPTH_MAX = 5;

	/// <summary>
	/// Entry i is the sprite for the SortType whose int value is i, so entry order must follow the
	/// enum.
	/// </summary>
	private static readonly string[] SortSpriteNames = new string[]
	{
		"mmh_b_sort_nyu",
		"mmh_b_sort_zok",
		"mmh_b_sort_atk",
		"mmh_b_sort_hp",
		"mmh_b_sort_cos",
		"mmh_b_sort_lv",
		"mmh_b_sort_rar",
		"mmh_b_sort_oki",
		"mmh_b_sort_sul",
		"mmh_b_sort_typ",
		"mmh_b_sort_skl",
		"mmh_b_sort_cry",
		"mmh_b_sort_zno"
	};

	/// <summary>
	/// Kept in the same SortType order as SortSpriteNames, one label per value 0–12.
	/// </summary>
	public static readonly string[] SortButtonLabels = new string[]
	{
		StringUtility.SORT_UID,
		StringUtility.SORT_ATTR,
		StringUtility.SORT_ATK,
		StringUtility.SORT_HP,
		StringUtility.SORT_COS,
		StringUtility.SORT_LV,
		StringUtility.SORT_RAR,
		StringUtility.SORT_FAV,
		StringUtility.SORT_BADGE,
		StringUtility.SORT_TYPE,
		StringUtility.SORT_SKILL,
		StringUtility.SORT_CRYSTAL,
		StringUtility.SORT_SEQ,
	};

	/// <summary>
	/// None and Custom are caught first because their values (100, 101) would overrun the array.
	/// Every other value indexes the table directly.
	/// </summary>
	public static string GetSortSpriteName(SortType type)
	{
		switch (type)
		{
			case SortType.None:
				return "mmh_b_sort_nyu";
		}

		if (type == SortType.Custom)
			return "mmh_b_sort_okn";

		// For example GvmMemberDefault casts to 1 and returns the same sprite as Attr, and
		// AlbumDefault casts to 12 and returns the one for Number.
		int index = (int)type;

		return SortSpriteNames[index];
	}

	/// <summary>
	/// Resolves labels the same way as GetSortSpriteName: fixed strings for None and Custom, and a
	/// table lookup by int value for the rest.
	/// </summary>
	public static string GetSortButtonLabel(SortUtility.SortType type)
	{
		switch (type)
		{
			case SortType.None:
				return StringUtility.SORT_NONE;
		}

		if (type == SortType.Custom)
			return StringUtility.SORT_CUSTOM;

		int index = (int)type;

		return SortButtonLabels[index];
	}

	/// <summary>
	/// Here order true selects descending and the default is ascending. The badge variant below
	/// defaults the other way. A skillId above zero makes matching units sort first in either
	/// direction.
	/// </summary>
	public static IComparer<UnitModel> GetSkillSorterByOrder(int skillId, bool order = false)
	{
		if (order)
			return new SkillDescSorter(skillId);

		return new SkillAscSorter(skillId);
	}

	/// <summary>
	/// Defaults to descending. The given badge list goes to the sorter, which ranks units holding
	/// those badges ahead of or behind the others.
	/// </summary>
	public static IComparer<UnitModel> GetBadgeSorterByOrder(List<BadgeModel> badges, bool order = true)
	{
		if (order)
			return new BadgeDescSorter(badges);

		return new BadgeAscSorter(badges);
	}

	/// <summary>
	/// One ascending comparer per SortType 0–12 in enum order, so AscSorters[(int)type] picks the
	/// matching key. Each skill and badge entry is built with its parameterless constructor, so it
	/// carries no pinned skill and no badge list.
	/// </summary>
	public static IComparer<UnitModel>[] AscSorters = new IComparer<UnitModel>[]
	{
		new UidAscSorter(),
		new AttrAscSorter(),
		new AtkAscSorter(),
		new HpAscSorter(),
		new CostAscSorter(),
		new LvAscSorter(),
		new RarAscSorter(),
		new FavAscSorter(),
		new BadgeAscSorter(),
		new TypeAscSorter(),
		new SkillAscSorter(),
		new CrystalAscSorter(),
		new NumberAscSorter(),
	};

	/// <summary>
	/// Mirror of AscSorters with every key descending, in the same enum order.
	/// </summary>
	public static IComparer<UnitModel>[] DescSorters = new IComparer<UnitModel>[]
	{
		new UidDescSorter(),
		new AttrDescSorter(),
		new AtkDescSorter(),
		new HpDescSorter(),
		new CostDescSorter(),
		new LvDescSorter(),
		new RarDescSorter(),
		new FavDescSorter(),
		new BadgeDescSorter(),
		new TypeDescSorter(),
		new SkillDescSorter(),
		new CrystalDescSorter(),
		new NumberDescSorter(),
	};

	/// <summary>
	/// A per-key mix of directions in SortType order. Attr, Type, Skill and Number are ascending
	/// and the rest descending. These are public mutable arrays, so other code can replace entries.
	/// </summary>
	public static IComparer<UnitModel>[] CurrentSorters = new IComparer<UnitModel>[]{
		new UidDescSorter(),
		new AttrAscSorter(),
		new AtkDescSorter(),
		new HpDescSorter(),
		new CostDescSorter(),
		new LvDescSorter(),
		new RarDescSorter(),
		new FavDescSorter(),
		new BadgeDescSorter(),
		new TypeAscSorter(),
		new SkillAscSorter(),
		new CrystalDescSorter(),
		new NumberAscSorter(),
	};

	private static IComparer<UnitModel> coinDungeonSorter = null;

	/// <summary>
	/// Built on first read and cached: rarity descending (awakened units counting above normal
	/// rarities), with ties broken by Id descending.
	/// </summary>
	public static IComparer<UnitModel> CoinDungeonSorter
	{
		get
		{
			if (coinDungeonSorter == null)
				coinDungeonSorter = new PairComparerT<UnitModel>(DescSorters[(int)SortType.Rar], new IdDescSorter());

			return coinDungeonSorter;
		}
	}

	/// <summary>
	/// Screens without a special case fall back to Uid. The member-select and album screens return
	/// aliases whose int values equal Attr and Number.
	/// </summary>
	public static SortType GetDefaultSortType(SortPlace place)
	{
		if (place == SortPlace.SelectGvmMember)
			return SortType.GvmMemberDefault;

		if (place == SortPlace.Album)
			return SortType.AlbumDefault;

		return SortType.Uid;
	}


	#region !!냥Badge ソーター
	/// <summary>
	/// Shared instance used by both unit badge sorters to compare badges position by position.
	/// </summary>
	public static IComparer<BadgeModel> BadgeSorter = new BadgeComparer();

	/// <summary>
	/// 좋아함배지 > 배지종별 > lv(내림차순)
	/// </summary>
	private class BadgeComparer : System.Collections.Generic.IComparer<BadgeModel>
	{
		public BadgeComparer() { }

		/// <summary>
		/// Nulls sort after any badge. Then higher AutoPri comes first, then smaller id, then
		/// higher lv. For example AutoPri 2 versus 1 gives 1 - 2 = -1, so the first badge leads.
		/// </summary>
		public int Compare(BadgeModel x, BadgeModel y)
		{
			if (x == null && y == null)
				return 0;
			else if (x == null)
				return 1;
			else if (y == null)
				return -1;

			if (x.AutoPri != y.AutoPri)
				return y.AutoPri - x.AutoPri;
			
			if (x.id != y.id)
				return x.id - y.id;

			return y.lv - x.lv;
		}
	}
	#endregion


	#region === フィルター ===

	/// <summary>
	/// Reads the SortModel for the place on every call. With filtering disabled every unit passes.
	/// Otherwise the checks short-circuit, so later ones run only after earlier ones pass.
	/// </summary>
	public static bool IsFiltered(UnitModel model, SortPlace place)
	{
		SortModel sort = MenuManager.Instance.GetSort(place);
		if (!sort.EnableFilter)
			return true;

		return IsAttrFiltered(sort, (int)model.Attr)
			&& IsAbilityFiltered(sort, model.Master)
			&& IsTypeFiltered(sort, model.Mtype)
			&& IsRarityFiltered(sort, model.Rarity)
			&& IsBadgeFiltered(sort, model.Badges);
	}

	/// <summary>
	/// Same gate as IsFiltered, but each criterion is delegated to the ISortableUnit implementation
	/// instead of reading UnitModel fields here.
	/// </summary>
	public static bool IsUnitFiltered(ISortableUnit sortableUnit, SortPlace place)
	{
		SortModel sort = MenuManager.Instance.GetSort(place);
		if (!sort.EnableFilter)
			return true;

		return sortableUnit.IsAttrFiltered(sort)
			&& sortableUnit.IsAbilityFiltered(sort)
			&& sortableUnit.IsTypeFiltered(sort)
			&& sortableUnit.IsRarityFiltered(sort)
			&& sortableUnit.IsBadgeFiltered(sort);
	}

	/// <summary>
	/// Counts how many group ids are enabled, walking the AbilityGroup values from FlyingGroup up
	/// to int value 30 inclusive. The AND filter compares a unit's match count against this total.
	/// </summary>
	public static int GetAbilityFilterCount(UnitAbilityHelper abilityFilter)
	{
		int count = 0;
		for (Defs.AbilityGroup group = Defs.AbilityGroup.FlyingGroup; (int)group <= 30; group++)
		{
			if (abilityFilter.IsEnable((int)group))
				count++;
		}

		return count;
	}

	/// <summary>
	/// The filter is a bitmask with bit n meaning attribute n. Zero means no attribute filter. For
	/// example a filter of 5 (bits 0 and 2) passes attr 2, since 5 &amp; 4 = 4, and rejects attr 1,
	/// since 5 &amp; 2 = 0. Attributes of 5 or more never pass a nonzero filter.
	/// </summary>
	public static bool IsAttrFiltered(SortModel sort, int attr)
	{
		int filter = sort.AttrFilter;
		if (filter > 0)
		{
			if (attr < 5 && (filter & (1 << attr)) > 0)
				return true;

			return false;
		}

		return true;
	}

	/// <summary>
	/// An all-zero helper means no ability filter, so the unit passes.
	/// </summary>
	public static bool IsAbilityFiltered(SortModel sort, UnitMasterModel model)
	{
		UnitAbilityHelper filter = sort.NewAbilityFilter;
		if (filter.IsAllZero())
			return true;

		// AND mode: the number of enabled groups found across the unit's ability slots must equal
		// the number of groups switched on in the filter.
		if (sort.IsAbilityFilterAnd)
		{
			int filterCount = GetAbilityFilterCount(filter);
			if (GetAbilityEnabledCount(filter, model) == filterCount)
				return true;

			// If the base master fails, the awakened master from MasterManager is checked on its
			// own. The two masters' abilities are never pooled.
			if (model.IsAwakenDash)
			{
				UnitMasterModel awakenModel = MasterManager.Instance.GetAwakenUnit(model.id);
				if (GetAbilityEnabledCount(filter, awakenModel) == filterCount)
					return true;
			}

			return false;
		}

		// OR mode: one enabled group in any slot of the base master, or of the awakened master
		// when IsAwakenDash is set, is enough.
		if (IsAbilityEnabledOr(filter, model))
			return true;

		if (model.IsAwakenDash)
		{
			UnitMasterModel awakenModel = MasterManager.Instance.GetAwakenUnit(model.id);
			return IsAbilityEnabledOr(filter, awakenModel);
		}

		return false;
	}

	/// <summary>
	/// Returns the smallest ability id in the group, or -1 when the group is missing or empty. For
	/// example {12, 7, 30} gives 7.
	/// </summary>
	public static int GetAbilityGroupPrimaryId(Defs.AbilityGroup abilityGroup)
	{
		HashSet<int> ids = MasterManager.Instance.GetAbilityGroup((int)abilityGroup);
		if (ids == null || ids.Count == 0)
			return -1;

		int min = int.MaxValue;
		foreach (int id in ids)
		{
			if (id < min)
				min = id;
		}

		return min;
	}

	/// <summary>
	/// The filter is a bitmask where bit i stands for types[i]. A unit's mtype is itself a bitmask,
	/// tested with &amp; against each selected type's value. Zero means no type filter.
	/// </summary>
	public static bool IsTypeFiltered(SortModel sort, int mtype)
	{
		int filter = sort.TypeFilter;
		if (filter > 0)
		{
			// Positions matter: bits 0–7 and 16–22 map to named types, and bits 8 through 15 map
			// to UnitType.None.
			GameUtility.UnitType[] types = new GameUtility.UnitType[]
			{
				GameUtility.UnitType.Attacker,
				GameUtility.UnitType.Defender,
				GameUtility.UnitType.Balancer,
				GameUtility.UnitType.Attack,
				GameUtility.UnitType.SkillAttack,
				GameUtility.UnitType.Counter,
				GameUtility.UnitType.Assist,
				GameUtility.UnitType.Defense,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.None,
				GameUtility.UnitType.Composition,
				GameUtility.UnitType.Evolution,
				GameUtility.UnitType.SkillUp,
				GameUtility.UnitType.Attributes,
				GameUtility.UnitType.Realization,
				GameUtility.UnitType.SoulSlotOpen,
				GameUtility.UnitType.Awaken,
			};

			// AND: every selected bit's type must share at least one bit with mtype, otherwise the
			// unit is rejected.
			if (sort.IsTypeFilterAnd)
			{
				for (int i = 0; i < types.Length; i++)
				{
					if ((filter & (1 << i)) > 0)
					{
						int type = (int)types[i];
						if ((mtype & type) == 0)
							return false;
					}
				}

				return true;
			}

			// OR: the first selected type that shares a bit with mtype passes the unit. With no
			// overlap it fails.
			for (int i = 0; i < types.Length; i++)
			{
				if ((filter & (1 << i)) > 0)
				{
					int type = (int)types[i];
					if ((mtype & type) > 0)
						return true;
				}
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// The filter bitmask uses bit (rarity - 1). For example a filter of 4 selects rarity 3: max(3
	/// - 1, 0) = 2 and 4 &amp; (1 &lt;&lt; 2) is nonzero. Rarity 0 is clamped to bit 0, the same
	/// bit as rarity 1.
	/// </summary>
	public static bool IsRarityFiltered(SortModel sort, int rarity)
	{
		int filter = sort.RarityFilter;
		if (filter == 0)
			return true;

		rarity = Math.Max(rarity - 1, 0);
		if ((filter & (1 << rarity)) != 0)
			return true;

		return false;
	}

	/// <summary>
	/// An empty id set passes every unit. AND requires each filter id to appear among the unit's
	/// badges, and OR requires any one of them.
	/// </summary>
	public static bool IsBadgeFiltered(SortModel sort, List<BadgeModel> badges)
	{
		HashSet<int> filter = sort.BadgeFilter;
		if (filter.Count == 0)
			return true;

		if (sort.IsBadgeFilterAnd)
		{
			foreach (int badgeId in filter)
			{
				if (!badges.Any(x => x.id == badgeId))
					return false;
			}

			return true;
		}

		foreach (int badgeId in filter)
		{
			if (badges.Any(x => x.id == badgeId))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Slots are read in order and a later slot is read only if the earlier one is set, with -1
	/// meaning empty. Each slot adds up to two matches, one per group id (gid_1 and gid_2).
	/// </summary>
	private static int GetAbilityEnabledCount(UnitAbilityHelper abilityFilter, UnitMasterModel model)
	{
		int count = 0;
		if (model.ability1 != -1)
		{
			MasterManager masterManager = MasterManager.Instance;
			AbilityMasterModel ability = masterManager.GetAbilitiyData(model.ability1);
			if (abilityFilter.IsEnable(ability.gid_1))
				count++;
			if (abilityFilter.IsEnable(ability.gid_2))
				count++;

			if (model.ability2 != -1)
			{
				ability = masterManager.GetAbilitiyData(model.ability2);
				if (abilityFilter.IsEnable(ability.gid_1))
					count++;
				if (abilityFilter.IsEnable(ability.gid_2))
					count++;

				if (model.ability3 != -1)
				{
					ability = masterManager.GetAbilitiyData(model.ability3);
					if (abilityFilter.IsEnable(ability.gid_1))
						count++;
					if (abilityFilter.IsEnable(ability.gid_2))
						count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Same slot walk as GetAbilityEnabledCount, but it returns true at the first enabled group
	/// instead of counting.
	/// </summary>
	private static bool IsAbilityEnabledOr(UnitAbilityHelper abilityFilter, UnitMasterModel model)
	{
		if (model.ability1 != -1)
		{
			MasterManager masterManager = MasterManager.Instance;
			AbilityMasterModel ability = masterManager.GetAbilitiyData(model.ability1);
			if (abilityFilter.IsEnable(ability.gid_1) || abilityFilter.IsEnable(ability.gid_2))
				return true;

			if (model.ability2 != -1)
			{
				ability = masterManager.GetAbilitiyData(model.ability2);
				if (abilityFilter.IsEnable(ability.gid_1) || abilityFilter.IsEnable(ability.gid_2))
					return true;

				if (model.ability3 != -1)
				{
					ability = masterManager.GetAbilitiyData(model.ability3);
					if (abilityFilter.IsEnable(ability.gid_1) || abilityFilter.IsEnable(ability.gid_2))
						return true;
				}
			}
		}

		return false;
	}

	#endregion


	#region === ソーター ===

	/// <summary>
	/// Base for non-generic comparers. Cast throws ArgumentException on null or on any object that
	/// is not a UnitModel.
	/// </summary>
	public abstract class UnitModelSorterBase : IComparer
	{
		public abstract int Compare(object x, object y);

		protected UnitModelSorterBase()
		{
		}

		public UnitModel Cast(object obj)
		{
			if (obj == null)
			{
				throw new System.ArgumentException("null error", "obj");
			}

			if (!(obj is UnitModel))
			{
				throw new System.ArgumentException("type error", "obj");
			}

			return (UnitModel)obj;
		}
	}

	/// <summary>
	/// Applies comparer1 and falls back to comparer2 only on a tie. A null comparer2 is allowed and
	/// leaves the first result as is. Nesting pairs gives a tiebreak chain of any length.
	/// </summary>
	public class PairComparerT<Type> : IComparer<Type>
	{
		IComparer<Type> comparer1;
		IComparer<Type> comparer2;

		public PairComparerT(IComparer<Type> _comparer1, IComparer<Type> _comparer2)
		{
			this.comparer1 = _comparer1;
			this.comparer2 = _comparer2;
		}

		public int Compare(Type x, Type y)
		{
			int number = comparer1.Compare(x, y);
			if (number == 0 && comparer2 != null)
				number = comparer2.Compare(x, y);

			return number;
		}
	}

	/// <summary>
	/// Bridges non-generic sorting to a typed comparer: both objects go through the
	/// IUnitModelCaster, then the UnitModel comparer decides.
	/// </summary>
	public class UnitComparer : IComparer
	{
		IUnitModelCaster caster;
		IComparer<UnitModel> comparer;

		public UnitComparer(IUnitModelCaster _caster, IComparer<UnitModel> _comparer)
		{
			this.caster = _caster;
			this.comparer = _comparer;
		}

		#region IComparer メンバ

		public int Compare(object x, object y)
		{
			UnitModel unitModel1 = caster.Cast(x);
			UnitModel unitModel2 = caster.Cast(y);

			return comparer.Compare(unitModel1, unitModel2);
		}
		#endregion
	}

	/// <summary>
	/// Same bridge as UnitComparer, but the caster is a UnitModelCaster delegate instead of an
	/// interface.
	/// </summary>
	public class UnitModelCastComparer : IComparer
	{
		UnitModelCaster caster;
		IComparer<UnitModel> comparer;

		public UnitModelCastComparer(UnitModelCaster _caster, IComparer<UnitModel> _comparer)
		{
			this.caster = _caster;
			this.comparer = _comparer;
		}

		#region IComparer メンバ

		public int Compare(object x, object y)
		{
			UnitModel unitModel1 = caster(x);
			UnitModel unitModel2 = caster(y);

			return comparer.Compare(unitModel1, unitModel2);
		}
		#endregion
	}

	/// <summary>
	/// Typed variant for lists of UIScrollCellModel: each cell is cast to a UnitModel before
	/// comparing.
	/// </summary>
	public class UnitModelCastGenericComparer : IComparer<UIScrollCellModel>
	{
		UnitModelCaster caster;
		IComparer<UnitModel> comparer;

		public UnitModelCastGenericComparer(UnitModelCaster _caster, IComparer<UnitModel> _comparer)
		{
			this.caster = _caster;
			this.comparer = _comparer;
		}

		#region IComparer メンバ

		public int Compare(UIScrollCellModel x, UIScrollCellModel y)
		{
			UnitModel unitModel1 = caster(x);
			UnitModel unitModel2 = caster(y);

			return comparer.Compare(unitModel1, unitModel2);
		}
		#endregion
	}

	/// <summary>
	/// Collects comparers in priority order (first appended decides first) and wraps the chain with
	/// the caster. Contains checks references, so it finds only the same instance.
	/// </summary>
	public class UnitModelComparerBuilder
	{
		UnitModelCaster caster;
		List<IComparer<UnitModel>> list = new List<IComparer<UnitModel>>();

		public UnitModelComparerBuilder(UnitModelCaster _caster)
		{
			this.caster = _caster;
		}

		public void Append(IComparer<UnitModel> comparer)
		{
			list.Add(comparer);
		}

		public bool Contains(IComparer<UnitModel> comparer)
		{
			return list.Contains(comparer);
		}

		/// <summary>
		/// Returns null when nothing was appended, and skips pairing for a single comparer.
		/// </summary>
		public IComparer Make()
		{
			if (list.Count == 0)
				return null;

			if (list.Count == 1)
				return new UnitModelCastComparer(caster, list[0]);

			// The recursive lambda consumes the list from the front. For [A, B, C]: A is removed,
			// two remain, so the result is Pair(A, next). Then B is removed, one remains, giving
			// Pair(B, C). The outcome is Pair(A, Pair(B, C)) and the list is left holding only C,
			// so a later Make or MakeGeneric builds from that one comparer.
			Func<IComparer<UnitModel>> func = null;
			func = () =>
			{
				IComparer<UnitModel> comparer = list[0];
				list.RemoveAt(0);

				if (list.Count == 1)
					return new PairComparerT<UnitModel>(comparer, list[0]);

				return new PairComparerT<UnitModel>(comparer, func());
			};
			
			return new UnitModelCastComparer(caster, func());
		}

		/// <summary>
		/// Same chain building as Make, with the same consuming effect on the list, but the result
		/// compares UIScrollCellModel cells.
		/// </summary>
		public IComparer<UIScrollCellModel> MakeGeneric()
		{
			if (list.Count == 0)
				return null;

			if (list.Count == 1)
				return new UnitModelCastGenericComparer(caster, list[0]);

			Func<IComparer<UnitModel>> func = null;
			func = () =>
			{
				IComparer<UnitModel> comparer = list[0];
				list.RemoveAt(0);

				if (list.Count == 1)
					return new PairComparerT<UnitModel>(comparer, list[0]);

				return new PairComparerT<UnitModel>(comparer, func());
			};

			return new UnitModelCastGenericComparer(caster, func());
		}
	}

	/// <summary>
	/// Generic counterpart of UnitModelCastComparer for any model type T.
	/// </summary>
	public class GenericModelCastComparer<T> : IComparer
	{
		GenericModelCaster<T> caster;
		IComparer<T> comparer;

		public GenericModelCastComparer(GenericModelCaster<T> _caster, IComparer<T> _comparer)
		{
			this.caster = _caster;
			this.comparer = _comparer;
		}

		#region IComparer メンバ

		public int Compare(object x, object y)
		{
			T unitModel1 = caster(x);
			T unitModel2 = caster(y);

			return comparer.Compare(unitModel1, unitModel2);
		}
		#endregion
	}

	/// <summary>
	/// Generic counterpart of UnitModelCastGenericComparer: casts each scroll cell to T, then
	/// compares.
	/// </summary>
	public class GenericModelCastGenericComparer<T> : IComparer<UIScrollCellModel>
	{
		GenericModelCaster<T> caster;
		IComparer<T> comparer;

		public GenericModelCastGenericComparer(GenericModelCaster<T> _caster, IComparer<T> _comparer)
		{
			this.caster = _caster;
			this.comparer = _comparer;
		}

		#region IComparer メンバ

		public int Compare(UIScrollCellModel x, UIScrollCellModel y)
		{
			T unitModel1 = caster(x);
			T unitModel2 = caster(y);

			return comparer.Compare(unitModel1, unitModel2);
		}
		#endregion
	}

	/// <summary>
	/// Same builder as UnitModelComparerBuilder for any T. Make and MakeGeneric likewise remove all
	/// but the last appended comparer from the list.
	/// </summary>
	public class GenericModelComparerBuilder<T>
	{
		GenericModelCaster<T> caster;
		List<IComparer<T>> list = new List<IComparer<T>>();

		public GenericModelComparerBuilder(GenericModelCaster<T> _caster)
		{
			this.caster = _caster;
		}

		public void Append(IComparer<T> comparer)
		{
			list.Add(comparer);
		}

		public bool Contains(IComparer<T> comparer)
		{
			return list.Contains(comparer);
		}

		public IComparer Make()
		{
			if (list.Count == 0)
				return null;

			if (list.Count == 1)
				return new GenericModelCastComparer<T>(caster, list[0]);

			Func<IComparer<T>> func = null;
			func = () =>
			{
				IComparer<T> comparer = list[0];
				list.RemoveAt(0);

				if (list.Count == 1)
					return new PairComparerT<T>(comparer, list[0]);

				return new PairComparerT<T>(comparer, func());
			};

			return new GenericModelCastComparer<T>(caster, func());
		}

		public IComparer<UIScrollCellModel> MakeGeneric()
		{
			if (list.Count == 0)
				return null;

			if (list.Count == 1)
				return new GenericModelCastGenericComparer<T>(caster, list[0]);

			Func<IComparer<T>> func = null;
			func = () =>
			{
				IComparer<T> comparer = list[0];
				list.RemoveAt(0);

				if (list.Count == 1)
					return new PairComparerT<T>(comparer, list[0]);

				return new PairComparerT<T>(comparer, func());
			};

			return new GenericModelCastGenericComparer<T>(caster, func());
		}
	}
	

	public class IdAscSorter : IComparer<UnitModel>
	{
		public IdAscSorter() { }

		/// <summary>
		/// The single-key comparers that follow return the difference of one int property: x minus
		/// y for ascending, y minus x in the descending set.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Id - y.Id;
		}
	}

	public class NumberAscSorter : IComparer<UnitModel>
	{
		public NumberAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Number - y.Number;
		}
	}

	public class UidAscSorter : IComparer<UnitModel>
	{
		public UidAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Uid - y.Uid;
		}
	}

	public class AttrAscSorter : IComparer<UnitModel>
	{
		public AttrAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return (int)x.Attr - (int)y.Attr;
		}
	}

	public class AtkAscSorter : IComparer<UnitModel>
	{
		public AtkAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.AtkTotal - y.AtkTotal;
		}
	}

	public class HpAscSorter : IComparer<UnitModel>
	{
		public HpAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.HpTotal - y.HpTotal;
		}
	}

	public class CostAscSorter : IComparer<UnitModel>
	{
		public CostAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Cost - y.Cost;
		}
	}

	public class LvAscSorter : IComparer<UnitModel>
	{
		public LvAscSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Lv - y.Lv;
		}
	}

	public class RarAscSorter : IComparer<UnitModel>
	{
		public RarAscSorter() { }

		/// <summary>
		/// Awakened units are ranked as RarityMax + 1, one step above the highest normal rarity,
		/// before the difference is taken.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			int Rarity1 = (x.IsAwakening) ? (MenuUtility.RarityMax + 1) : x.Rarity;
			int Rarity2 = (y.IsAwakening) ? (MenuUtility.RarityMax + 1) : y.Rarity;

			return Rarity1 - Rarity2;
		}
	}

	public class FavAscSorter : IComparer<UnitModel>
	{
		public FavAscSorter() { }

		/// <summary>
		/// Favourite membership is looked up in MenuManager for each comparison. In ascending order
		/// non-favourites come first, and two units with the same status tie at 0.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			MenuManager menuManager = MenuManager.Instance;
			int uid1 = x.Uid;
			int uid2 = y.Uid;
			bool contains1 = menuManager.FavoriteUnitContains(uid1);
			bool contains2 = menuManager.FavoriteUnitContains(uid2);
			int value = 0;

			if (contains1 && !contains2)
			{
				value = 1;
			}
			else if (!contains1 && contains2)
			{
				value = -1;
			}

			return value;
		}
	}

	public class BadgeAscSorter : IComparer<UnitModel>
	{
		List<BadgeModel> badges;

		public BadgeAscSorter() { }
		public BadgeAscSorter(List<BadgeModel> badges_) { badges = badges_; }

		/// <summary>
		/// Units without a badge sort first and two badge-less units tie. Then, if a badge list was
		/// given, units for which ContainBadges is false come before those for which it is true.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			if (!x.HasBadge && !y.HasBadge)
				return 0;
			else if (!x.HasBadge)
				return -1;
			else if (!y.HasBadge)
				return 1;

			List<BadgeModel> badges1 = x.SortedBadges;
			List<BadgeModel> badges2 = y.SortedBadges;

			if (badges != null)
			{
				bool first = x.ContainBadges(badges);
				bool second = y.ContainBadges(badges);
				if (!first && second)
					return -1;
				if (first && !second)
					return 1;
			}

			// Arguments to BadgeSorter are swapped (y's badge, then x's), reversing its order. At
			// the first position that differs, the unit whose badge BadgeSorter ranks later goes
			// first. If one list is a prefix of the other, the shorter list goes first.
			for (int i = 0, count = Math.Min(badges1.Count, badges2.Count); i < count; i++)
			{
				int compare = BadgeSorter.Compare(badges2[i], badges1[i]);
				if (compare != 0)
					return compare;
			}

			return badges1.Count - badges2.Count;
		}
	}

	public class TypeAscSorter : IComparer<UnitModel>
	{
		public TypeAscSorter() { }

		/// <summary>
		/// A unit's rank is the position of its exact Mtype in typeSorts, and the table order is
		/// the sort order. An Mtype not in the table gets the table length, placing it after every
		/// listed type.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			var length = typeSorts.Length;
			int xIndex = length;
			for (int i = 0; i < length; i++)
			{
				if (x.Mtype == typeSorts[i])
				{
					xIndex = i;
					break;
				}
			}

			int yIndex = length;
			for (int j = 0; j < length; j++)
			{
				if (y.Mtype == typeSorts[j])
				{
					yIndex = j;
					break;
				}
			}

			return xIndex - yIndex;
		}
	}

	//=================================================
	private static int[] typeSorts = new int[] {
		0x000120, 0x000220, 0x000420, 0x000820, 0x001020, 0x000020, // 攻撃型
		0x000140, 0x000240, 0x000440, 0x000840, 0x001040, 0x000040, // 援護型
		0x000180, 0x000280, 0x000480, 0x000880, 0x001080, 0x000080, // 防御型
		0x000100, 0x000200, 0x000400, 0x000800, 0x001000, 0x000001, // 特殊
		0x000002, 0x002000, 0x000004, 0x004000, 0x008000, 0x000008, // 覚醒
		0x000010, 0x010000, // 解放、他
	};

	/// <summary>
	/// skillID昇順、最初はlv降順
	/// </summary>
	public class SkillAscSorter : IComparer<UnitModel>
	{
		int sid;

		public SkillAscSorter()
		{
			sid = 0;
		}

		public SkillAscSorter(int skillId)
		{
			sid = skillId;
		}

		/// <summary>
		/// sid defaults to 0, which turns off pinning. With a positive sid, units whose skill
		/// equals it come first.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			// Lv降順
			int lv1 = 0;
			int lv2 = 0;

			Dictionary<int, int> dic = UserManager.Instance.User.UserSkillDictionary;

			if (sid > 0)
			{
				// ソート時に選択されているスキルIDと同じユニットは先頭にくる
				if (x.Skill == sid && y.Skill != sid)
					return -1;
				else if (x.Skill != sid && y.Skill == sid)
					return 1;
			}

			// Levels come from the user's skill dictionary keyed by skill id, with 0 passed as the
			// fallback. The higher level sorts first in this ascending sorter too.
			lv1 = UnityUtility.GetValue(dic, x.Skill, 0);
			lv2 = UnityUtility.GetValue(dic, y.Skill, 0);

			if (lv1 > lv2)
				return -1;
			else if (lv1 < lv2)
				return 1;

			// skillID昇順
			int value1 = x.Skill;
			int value2 = y.Skill;

			// Skill id 0 becomes int.MaxValue so it sorts after every real id. For example, ids 5
			// and 0 at equal level compare as 5 against MaxValue, and 5 comes first.
			if (value1 == 0)
				value1 = int.MaxValue;

			if (value2 == 0)
				value2 = int.MaxValue;

			return value1 - value2;
		}
	}

	public class CrystalAscSorter : IComparer<UnitModel>
	{
		public CrystalAscSorter() { }

		/// <summary>
		/// Orders by Sellsc, the value this file's Crystal key uses.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Sellsc - y.Sellsc;
		}
	}

	/**
	 * 降順Sorter
	 */
	public class IdDescSorter : IComparer<UnitModel>
	{
		public IdDescSorter() { }

		/// <summary>
		/// The descending set follows: the same keys as above with the subtraction reversed.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Id - x.Id;
		}
	}

	public class NumberDescSorter : IComparer<UnitModel>
	{
		public NumberDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Number - x.Number;
		}
	}

	public class UidDescSorter : IComparer<UnitModel>
	{
		public UidDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Uid - x.Uid;
		}
	}

	public class AttrDescSorter : IComparer<UnitModel>
	{
		public AttrDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return (int)y.Attr - (int)x.Attr;
		}
	}

	public class AtkDescSorter : IComparer<UnitModel>
	{
		public AtkDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.AtkTotal - x.AtkTotal;
		}
	}

	public class HpDescSorter : IComparer<UnitModel>
	{
		public HpDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.HpTotal - x.HpTotal;
		}
	}

	public class CostDescSorter : IComparer<UnitModel>
	{
		public CostDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Cost - x.Cost;
		}
	}

	public class LvDescSorter : IComparer<UnitModel>
	{
		public LvDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Lv - x.Lv;
		}
	}

	public class RarDescSorter : IComparer<UnitModel>
	{
		public RarDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			// Same awakening promotion as RarAscSorter, with the difference reversed so higher
			// ranks come first.
			int Rarity1 = (x.IsAwakening) ? (MenuUtility.RarityMax + 1) : x.Rarity;
			int Rarity2 = (y.IsAwakening) ? (MenuUtility.RarityMax + 1) : y.Rarity;

			return Rarity2 - Rarity1;
		}
	}

	public class FavDescSorter : IComparer<UnitModel>
	{
		public FavDescSorter() { }

		/// <summary>
		/// Favourites come first here, the reverse of FavAscSorter.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			MenuManager menuManager = MenuManager.Instance;
			int uid1 = x.Uid;
			int uid2 = y.Uid;
			bool contains1 = menuManager.FavoriteUnitContains(uid1);
			bool contains2 = menuManager.FavoriteUnitContains(uid2);
			int value = 0;

			if (contains1 && !contains2)
			{
				value = -1;
			}
			else if (!contains1 && contains2)
			{
				value = 1;
			}

			return value;
		}
	}

	public class BadgeDescSorter : IComparer<UnitModel>
	{
		List<BadgeModel> badges;

		public BadgeDescSorter() { }
		public BadgeDescSorter(List<BadgeModel> badges_) { badges = badges_; }

		/// <summary>
		/// Badge-less units go last. With a badge list, units for which ContainBadges is true come
		/// before those for which it is false.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			if (!x.HasBadge && !y.HasBadge)
				return 0;
			else if (!x.HasBadge)
				return 1;
			else if (!y.HasBadge)
				return -1;

			if (badges != null)
			{
				bool first = x.ContainBadges(badges);
				bool second = y.ContainBadges(badges);
				if (first && !second)
					return -1;
				if (!first && second)
					return 1;
			}

			var badges1 = x.SortedBadges;
			var badges2 = y.SortedBadges;

			// BadgeSorter is called in normal argument order here, so the unit whose badge it
			// ranks earlier leads. When one list is a prefix of the other, the longer list comes
			// first.
			for (int i = 0, count = Math.Min(badges1.Count, badges2.Count); i < count; i++)
			{
				int compare = BadgeSorter.Compare(badges1[i], badges2[i]);
				if (compare != 0)
					return compare;
			}

			return badges2.Count - badges1.Count;
		}
	}

	public class TypeDescSorter : IComparer<UnitModel>
	{
		public TypeDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			// An unmatched Mtype keeps index 0. With the reversed difference it ends at the back,
			// tied with whatever matches the first entry of typeSorts.
			int xIndex = 0;
			for (int i = 0; i < typeSorts.Length; ++i)
			{
				if (x.Mtype == typeSorts[i])
				{
					xIndex = i;
					break;
				}
			}

			int yIndex = 0;
			for (int j = 0; j < typeSorts.Length; ++j)
			{
				if (y.Mtype == typeSorts[j])
				{
					yIndex = j;
					break;
				}
			}

			return yIndex - xIndex;
		}
	}

	public class SkillDescSorter : IComparer<UnitModel>
	{
		int sid;

		public SkillDescSorter()
		{
			sid = 0;
		}

		public SkillDescSorter(int skillId)
		{
			sid = skillId;
		}

		/// <summary>
		/// Same pinning and level-descending steps as SkillAscSorter. Only the final skill-id
		/// tiebreak is reversed.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			// Lv降順
			int lv1 = 0;
			int lv2 = 0;

			Dictionary<int, int> dic = UserManager.Instance.User.UserSkillDictionary;

			// ソート時に選択されているスキルIDと同じユニットは先頭にくる
			if (sid > 0)
			{
				if (x.Skill == sid && y.Skill != sid)
					return -1;
				else if (x.Skill != sid && y.Skill == sid)
					return 1;
			}
			
			lv1 = UnityUtility.GetValue(dic, x.Skill, 0);
			lv2 = UnityUtility.GetValue(dic, y.Skill, 0);

			if (lv1 > lv2)
				return -1;
			else if (lv1 < lv2)
				return 1;

			// Higher skill ids first. Id 0 gets no special value here, so among positive ids it
			// falls last.
			return y.Skill - x.Skill;
		}
	}

	public class CrystalDescSorter : IComparer<UnitModel>
	{
		public CrystalDescSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Sellsc - x.Sellsc;
		}
	}

	/// <summary>
	/// Units in a deck (per UserManager) or exploring (per MenuManager) sort before free units. Two
	/// units with the same status tie.
	/// </summary>
	public class ReservedSorter : IComparer<UnitModel>
	{
		public ReservedSorter() { }

		public int Compare(UnitModel x, UnitModel y)
		{
			UserManager userManager = UserManager.Instance;
			MenuManager menuManager = MenuManager.Instance;
			int uid1 = x.Uid;
			int uid2 = y.Uid;
			bool decked1 = userManager.IsDecked(uid1) || menuManager.IsExploring(uid1);
			bool decked2 = userManager.IsDecked(uid2) || menuManager.IsExploring(uid2);
			int value = 0;

			if (decked1 && !decked2)
			{
				value = -1;
			}
			else if (!decked1 && decked2)
			{
				value = 1;
			}

			return value;
		}
	}

	/// <summary>
	/// Shared, pre-built ISortableUnit comparers. GetUnitSorter hands these instances out instead
	/// of allocating, one per combination of direction, level-max flag and awaken flag.
	/// </summary>
	public static IComparer<ISortableUnit> unitAttrAscSorter = new UnitAttrAscSorter();
	public static IComparer<ISortableUnit> unitAttrDescSorter = new UnitAttrDescSorter();
	public static IComparer<ISortableUnit> unitAtkAscSorter = new UnitAtkAscSorter(false, false);
	public static IComparer<ISortableUnit> unitAtkAscSorterLvMax = new UnitAtkAscSorter(true, false);
	public static IComparer<ISortableUnit> unitAtkAscSorterAwaken = new UnitAtkAscSorter(false, true);
	public static IComparer<ISortableUnit> unitAtkAscSorterLvMaxAwaken = new UnitAtkAscSorter(true, true);
	public static IComparer<ISortableUnit> unitAtkDescSorter = new UnitAtkDescSorter(false, false);
	public static IComparer<ISortableUnit> unitAtkDescSorterLvMax = new UnitAtkDescSorter(true, false);
	public static IComparer<ISortableUnit> unitAtkDescSorterAwaken = new UnitAtkDescSorter(false, true);
	public static IComparer<ISortableUnit> unitAtkDescSorterLvMaxAwaken = new UnitAtkDescSorter(true, true);
	public static IComparer<ISortableUnit> unitHpAscSorter = new UnitHpAscSorter(false, false);
	public static IComparer<ISortableUnit> unitHpAscSorterLvMax = new UnitHpAscSorter(true, false);
	public static IComparer<ISortableUnit> unitHpAscSorterAwaken = new UnitHpAscSorter(false, true);
	public static IComparer<ISortableUnit> unitHpAscSorterLvMaxAwaken = new UnitHpAscSorter(true, true);
	public static IComparer<ISortableUnit> unitHpDescSorter = new UnitHpDescSorter(false, false);
	public static IComparer<ISortableUnit> unitHpDescSorterLvMax = new UnitHpDescSorter(true, false);
	public static IComparer<ISortableUnit> unitHpDescSorterAwaken = new UnitHpDescSorter(false, true);
	public static IComparer<ISortableUnit> unitHpDescSorterLvMaxAwaken = new UnitHpDescSorter(true, true);
	public static IComparer<ISortableUnit> unitCostAscSorter = new UnitCostAscSorter();
	public static IComparer<ISortableUnit> unitCostDescSorter = new UnitCostDescSorter();
	public static IComparer<ISortableUnit> unitLvAscSorter = new UnitLvAscSorter();
	public static IComparer<ISortableUnit> unitLvDescSorter = new UnitLvDescSorter();
	public static IComparer<ISortableUnit> unitRarAscSorter = new UnitRarAscSorter();
	public static IComparer<ISortableUnit> unitRarDescSorter = new UnitRarDescSorter();
	public static IComparer<ISortableUnit> unitTypeAscSorter = new UnitTypeAscSorter(false);
	public static IComparer<ISortableUnit> unitTypeAscSorterAwaken = new UnitTypeAscSorter(true);
	public static IComparer<ISortableUnit> unitTypeDescSorter = new UnitTypeDescSorter(false);
	public static IComparer<ISortableUnit> unitTypeDescSorterAwaken = new UnitTypeDescSorter(true);
	public static IComparer<ISortableUnit> unitSkillAscSorter = new UnitSkillAscSorter(false);
	public static IComparer<ISortableUnit> unitSkillAscSorterAwaken = new UnitSkillAscSorter(true);
	public static IComparer<ISortableUnit> unitSkillDescSorter = new UnitSkillDescSorter(false);
	public static IComparer<ISortableUnit> unitSkillDescSorterAwaken = new UnitSkillDescSorter(true);
	public static IComparer<ISortableUnit> unitCrystalAscSorter = new UnitCrystalAscSorter();
	public static IComparer<ISortableUnit> unitCrystalDescSorter = new UnitCrystalDescSorter();
	public static IComparer<ISortableUnit> unitNumberAscSorter = new UnitNumberAscSorter();
	public static IComparer<ISortableUnit> unitNumberDescSorter = new UnitNumberDescSorter();

	/// <summary>
	/// Default direction per SortType int value 0–12, where true means descending because
	/// GetUnitSorter treats order true as Desc. Only values 0–12 can index this array.
	/// </summary>
	public static bool[] defaultUnitSorterOrder = new bool[]{
		true,
		false,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		false,
		true,
		true,
		false,
	};

	/// <summary>
	/// Shared instance of AbilityIdSorter for ordering ability ids.
	/// </summary>
	public static IComparer<int> abilityIdSorter = new AbilityIdSorter();

	/// <summary>
	/// order true picks the descending comparer. isLvMax affects only Atk and Hp, and isAwaken
	/// affects Atk, Hp, Type and Skill. Uid, Fav, Badge, None and Custom reach the default branch
	/// and return null.
	/// </summary>
	public static IComparer<ISortableUnit> GetUnitSorter(SortType sortType, bool order, bool isLvMax, bool isAwaken)
	{
		switch (sortType)
		{
			case SortType.Attr:
				return order ? unitAttrDescSorter : unitAttrAscSorter;

			case SortType.Atk:
				if (order)
				{
					if (isLvMax)
						return isAwaken ? unitAtkDescSorterLvMaxAwaken : unitAtkDescSorterLvMax;

					return isAwaken ? unitAtkDescSorterAwaken : unitAtkDescSorter;
				}

				if (isLvMax)
					return isAwaken ? unitAtkAscSorterLvMaxAwaken : unitAtkAscSorterLvMax;

				return isAwaken ? unitAtkAscSorterAwaken : unitAtkAscSorter;

			case SortType.Hp:
				if (order)
				{
					if (isLvMax)
						return isAwaken ? unitHpDescSorterLvMaxAwaken : unitHpDescSorterLvMax;

					return isAwaken ? unitHpDescSorterAwaken : unitHpDescSorter;
				}

				if (isLvMax)
					return isAwaken ? unitHpAscSorterLvMaxAwaken : unitHpAscSorterLvMax;

				return isAwaken ? unitHpAscSorterAwaken : unitHpAscSorter;

			case SortType.Cos:
				return order ? unitCostDescSorter : unitCostAscSorter;

			case SortType.Lv:
				return order ? unitLvDescSorter : unitLvAscSorter;

			case SortType.Rar:
				return order ? unitRarDescSorter : unitRarAscSorter;

			case SortType.Type:
				if (order)
					return isAwaken ? unitTypeDescSorterAwaken : unitTypeDescSorter;

				return isAwaken ? unitTypeAscSorterAwaken : unitTypeAscSorter;

			case SortType.Skill:
				if (order)
					return isAwaken ? unitSkillDescSorterAwaken : unitSkillDescSorter;

				return isAwaken ? unitSkillAscSorterAwaken : unitSkillAscSorter;

			case SortType.Crystal:
				return order ? unitCrystalDescSorter : unitCrystalAscSorter;

			case SortType.Number:
				return order ? unitNumberDescSorter : unitNumberAscSorter;

			default:
				return null;
		}
	}

	/// <summary>
	/// Looks up the per-key default direction first. None and Custom fall outside that array, and
	/// keys such as Uid still yield null.
	/// </summary>
	public static IComparer<ISortableUnit> GetDefaultUnitSorter(SortType sortType, bool isLvMax, bool isAwaken)
	{
		return GetUnitSorter(sortType, defaultUnitSorterOrder[(int)sortType], isLvMax, isAwaken);
	}

	/// <summary>
	/// A GameObject must carry a CommonUnitCellController. A scroll cell model must be a
	/// UnitCellModel. Anything else, or null, throws ArgumentException.
	/// </summary>
	public static ISortableUnit ObjectToSortableUnit(object obj)
	{
		if (obj == null)
			throw new System.ArgumentException("null error", "obj");

		if (obj is GameObject)
		{
			CommonUnitCellController controller = ((GameObject)obj).GetComponent<CommonUnitCellController>();
			if (controller == null)
				throw new System.ArgumentException("null error", "x");

			return controller.SortableUnit;
		}

		// Passing the UIScrollCellModel check is not enough: a cell model of another subclass
		// makes the as-cast null and throws.
		if (obj is UIScrollCellModel)
		{
			UnitCellModel cellModel = obj as UnitCellModel;
			if (cellModel == null)
				throw new System.ArgumentException("null error", "obj");

			return cellModel.SortableUnit;
		}

		throw new System.ArgumentException("type error", "obj");
	}

	/// <summary>
	/// The keys that show a per-unit value on the cell. Attr, Fav, Badge, Type and Skill show none.
	/// </summary>
	private static bool HasUnitLabel(SortType sortType)
	{
		return sortType == SortType.Uid
			|| sortType == SortType.Atk
			|| sortType == SortType.Hp
			|| sortType == SortType.Cos
			|| sortType == SortType.Lv
			|| sortType == SortType.Rar
			|| sortType == SortType.Crystal
			|| sortType == SortType.Number;
	}

	/// <summary>
	/// When isUnknown is set, only Number still shows, so unidentified units keep their catalogue
	/// number. Rarity gets the star prefix and Number is written as "No." plus the value.
	/// </summary>
	public static string GetSortableUnitLabel(SortType type, bool isLvMax, bool isAwaken, ISortableUnit unitModel, bool isUnknown)
	{
		if (type == SortType.None)
			return string.Empty;

		if (isUnknown && type != SortType.Number)
			return string.Empty;

		switch (type)
		{
			case SortType.Rar:
				return StringUtility.RARITY_STAR + unitModel.GetRar(isAwaken);
			case SortType.Lv:
				return UnityUtility.NumString(unitModel.GetLv());
			case SortType.Hp:
				return unitModel.GetHp(isLvMax, isAwaken).ToString();
			case SortType.Atk:
				return UnityUtility.NumString(unitModel.GetAtk(isLvMax, isAwaken));
			case SortType.Cos:
				return UnityUtility.NumString(unitModel.GetCos());
			case SortType.Crystal:
				return unitModel.GetCrystal().ToString();
			case SortType.Number:
				return string.Format("No.{0}", unitModel.GetNumber());
			default:
				return string.Empty;
		}
	}

	public static void SetSortableUnitLabel(tk2dTextMesh unitLabel, SortType[] sortTypes, bool isLvMax, bool isAwaken, ISortableUnit unitModel, bool isUnkonwn)
	{
		SortType labelType = SortType.None;
		if (sortTypes != null)
		{
			// The first sort key that has a value label wins. For example [Fav, Lv, Atk] shows the
			// level, because Fav is skipped. If nothing qualifies, labelType stays None and the
			// text is empty.
			for (int i = 0, count = sortTypes.Length; i < count; i++)
			{
				SortType sortType = sortTypes[i];
				if (sortType != SortType.None && HasUnitLabel(sortType))
				{
					labelType = sortType;
					break;
				}
			}
		}

		// Scale is reset on each call because cell labels may be reused and an earlier Number
		// label may have shrunk it.
		unitLabel.scale = new Vector3(0.85f, 0.85f);
		string text = GetSortableUnitLabel(labelType, isLvMax, isAwaken, unitModel, isUnkonwn);

		switch (labelType)
		{
			case SortType.Number:
				unitLabel.textureGradientX = 1;
				unitLabel.textureGradientY = 0;
				// A long number string is shrunk. For example "No.12345" is 8 characters, so it
				// drops from 0.85 to 0.8.
				if (8 <= text.Length)
					unitLabel.scale = new Vector3(0.8f, 0.8f);
				break;
			case SortType.Rar:
				// Rarities of 6 or more get a different gradient cell from lower rarities. The
				// other keys share a single setting.
				if (6 <= unitModel.GetRar(isAwaken))
				{
					unitLabel.textureGradientX = 4;
					unitLabel.textureGradientY = 0;
				}
				else
				{
					unitLabel.textureGradientX = 1;
					unitLabel.textureGradientY = 0;
				}
				break;
			default:
				unitLabel.textureGradientX = 7;
				unitLabel.textureGradientY = 0;
				break;
		}

		unitLabel.text = text;

		// The label is pinned to a fixed local spot. The Number label sits one unit nearer on z
		// than the others.
		Vector3 position = unitLabel.gameObject.transform.localPosition;
		position.x = 42f;
		position.y = -38f;
		position.z = (labelType == SortType.Number) ? -1f : 0f;
		unitLabel.gameObject.transform.localPosition = position;

		// tk2d text meshes apply text, scale and gradient changes only on Commit, so it must come
		// after all the settings above.
		unitLabel.Commit();
	}

	/// <summary>
	/// フィルター条件
	/// </summary>
	public class FilterSorter : IComparer<UnitModel>
	{
		SortPlace place;
		
		private FilterSorter() { }

		public FilterSorter(SortPlace _place)
		{
			this.place = _place;
		}

		/// <summary>
		/// Units that pass the place's filter sort before those that fail. The filter state is read
		/// from MenuManager on every comparison.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			bool filter1 = SortUtility.IsFiltered(x, place);
			bool filter2 = SortUtility.IsFiltered(y, place);
			int value = 0;

			if (filter1 && !filter2)
			{
				value = -1;
			}
			else if (!filter1 && filter2)
			{
				value = 1;
			}

			return value;
		}
	}

	public static bool UnitListTabFilterComposite(UnitModel unitModel)
	{
		// Tests the unit against a fixed combined type mask. The evolution tab below does the same
		// with its own mask.
		return unitModel.IsMtype((GameUtility.UnitType)0xC005);
	}

	public static bool UnitListTabFilterEvolution(UnitModel unitModel)
	{
		return unitModel.IsMtype((GameUtility.UnitType)0x10002);
	}

	public static bool UnitListTabFilterBadge(UnitModel unitModel)
	{
		// Passes any unit that holds at least one badge.
		return 0 < unitModel.Badges.Count;
	}

	/// <summary>
	/// Indexed by FilterTab int value. All and Jewel hold null instead of a predicate.
	/// </summary>
	public static Predicate<UnitModel>[] unitListTabFilters = new Predicate<UnitModel>[]
		{
			null,
			UnitListTabFilterComposite,
			UnitListTabFilterEvolution,
			UnitListTabFilterBadge,
			null,
		};

	public static Predicate<UnitModel> GetUnitListTabFilter(FilterTab filterTab)
	{
		// Only All through Jewel (0–4) are valid. Num (5) and None (6) index past the array and
		// throw.
		return unitListTabFilters[(int)filterTab];
	}

	/// <summary>
	/// The inactive and active sprite lists each have five entries, matching FilterTab values All
	/// through Jewel in order.
	/// </summary>
	public static readonly string[] InactiveFilterTabSpriteNames = new string[]{
		"mmh_b_tab_all_a",
		"mmh_b_tab_ikusei_a",
		"mmh_b_tab_shinkaku_a",
		"mmh_b_tab_soul_a",
		"mmh_b_tab_hougyoku_a",
	};
	public static readonly string[] ActiveFilterTabSpriteNames = new string[]{
		"mmh_b_tab_all_b",
		"mmh_b_tab_ikusei_b",
		"mmh_b_tab_shinkaku_b",
		"mmh_b_tab_soul_b",
		"mmh_b_tab_hougyoku_b",
	};
	/// <summary>
	/// Tab layouts per screen: the jewel set drops Evolution for Jewel, the album set has three
	/// tabs, and FilterTabSetNone is null.
	/// </summary>
	public static readonly FilterTab[] FilterTabSetNormal = new FilterTab[4]{ FilterTab.All, FilterTab.Composite, FilterTab.Evolution, FilterTab.Badge };
	public static readonly FilterTab[] FilterTabSetJewel  = new FilterTab[4]{ FilterTab.All, FilterTab.Composite, FilterTab.Badge      , FilterTab.Jewel };
	public static readonly FilterTab[] FilterTabSetAlbum  = new FilterTab[3]{ FilterTab.All, FilterTab.Composite, FilterTab.Evolution };
	public static readonly FilterTab[] FilterTabSetNone   = null;

	// 宝石のFilter
	public static bool JewelListTabFilterComposite (JewelModel jewelModel) { return jewelModel.JewelType == JewelType.Exp || jewelModel.JewelType == JewelType.SubAttr; }
	public static bool JewelListTabFilterEvolution (JewelModel jewelModel) { return jewelModel.JewelType == JewelType.Evolution || jewelModel.JewelType == JewelType.Awaken; }
	public static bool JewelListTabFilterBadge     (JewelModel jewelModel) { return jewelModel.JewelType == JewelType.Badge; }
	/// <summary>
	/// Jewel tabs share FilterTab indexing. Composite covers Exp and SubAttr jewels, Evolution
	/// covers Evolution and Awaken, and All and Jewel have no predicate.
	/// </summary>
	public static Predicate<JewelModel>[] jewelListTabFilters = new Predicate<JewelModel>[]
	{
		null                       ,
		JewelListTabFilterComposite,
		JewelListTabFilterEvolution,
		JewelListTabFilterBadge    ,
		null                       ,
	};
	public static Predicate<JewelModel> GetJewelListTabFilter(FilterTab filterTab) { return jewelListTabFilters[(int)filterTab]; }

	/// <summary>
	/// Same dispatch as ObjectToSortableUnit, but it returns the cell's JewelModel. It has the same
	/// ArgumentException cases.
	/// </summary>
	public static JewelModel ObjectToJewelModel(object obj)
	{
		if (obj == null)
			throw new System.ArgumentException("null error", "obj");

		if (obj is GameObject)
		{
			CommonUnitCellController controller = ((GameObject)obj).GetComponent<CommonUnitCellController>();
			if (controller == null)
				throw new System.ArgumentException("null error", "x");

			return controller.JewelModel;
		}

		if (obj is UIScrollCellModel)
		{
			UnitCellModel cellModel = obj as UnitCellModel;
			if (cellModel == null)
				throw new System.ArgumentException("null error", "obj");

			return cellModel.JewelModel;
		}

		throw new System.ArgumentException("type error", "obj");
	}

	/// <summary>
	/// Sorts scroll cells by each jewel's own CompareTo, using ObjectToJewelModel to extract the
	/// jewels.
	/// </summary>
	public static IComparer<UIScrollCellModel> jewelSorter = new JewelSorter(ObjectToJewelModel);
	#endregion

	#region === キャスト ===

	/// <summary>
	/// The delegate casters take any object, such as a GameObject or a cell model, and return the
	/// model the comparers work on.
	/// </summary>
	public delegate T GenericModelCaster<T>(object obj);

	public delegate UnitModel UnitModelCaster(object obj);

	public delegate JewelModel JewelModelCaster(object obj);

	/// <summary>
	/// Interface forms of the casters. UnitComparer uses IUnitModelCaster, while the builders use
	/// the delegates.
	/// </summary>
	public interface IModelCaster<T>
	{
		T Cast(object obj);
	}

	public interface IUnitModelCaster
	{
		UnitModel Cast(object obj);
	}

	#endregion


	#region === ソーター ===

	public class UnitNumberAscSorter : IComparer<ISortableUnit>
	{
		public UnitNumberAscSorter() { }
		/// <summary>
		/// ISortableUnit comparers follow. They read values through interface getters, so one
		/// sorter serves every unit representation.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetNumber() - y.GetNumber(); }
	}

	public class UnitAttrAscSorter : IComparer<ISortableUnit>
	{
		public UnitAttrAscSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetAttr() - y.GetAttr(); }
	}

	public class UnitAtkAscSorter : IComparer<ISortableUnit>
	{
		private bool isLvMax;
		private bool isAwaken;

		public UnitAtkAscSorter(bool isLvMax_, bool isAwaken_) { this.isLvMax = isLvMax_; this.isAwaken = isAwaken_; }

		private UnitAtkAscSorter() { }

		/// <summary>
		/// The two flags are fixed at construction and passed to GetAtk, so each instance compares
		/// either current or level-max attack, either base or awakened.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetAtk(isLvMax, isAwaken) - y.GetAtk(isLvMax, isAwaken); }
	}

	public class UnitHpAscSorter : IComparer<ISortableUnit>
	{
		private bool isLvMax;
		private bool isAwaken;

		public UnitHpAscSorter(bool isLvMax_, bool isAwaken_) { this.isLvMax = isLvMax_; this.isAwaken = isAwaken_; }

		private UnitHpAscSorter() { }

		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetHp(isLvMax, isAwaken) - y.GetHp(isLvMax, isAwaken); }
	}

	public class UnitCostAscSorter : IComparer<ISortableUnit>
	{
		public UnitCostAscSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetCos() - y.GetCos(); }
	}

	public class UnitLvAscSorter : IComparer<ISortableUnit>
	{
		public UnitLvAscSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetLv() - y.GetLv(); }
	}

	public class UnitRarAscSorter : IComparer<ISortableUnit>
	{
		public UnitRarAscSorter() { }
		/// <summary>
		/// Uses GetSortRarity, the ranking value, not the displayed rarity.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetSortRarity() - y.GetSortRarity(); }
	}

	public class UnitTypeAscSorter : IComparer<ISortableUnit>
	{
		private bool isAwaken;

		public UnitTypeAscSorter(bool isAwaken_) { this.isAwaken = isAwaken_; }

		private UnitTypeAscSorter() { }

		/// <summary>
		/// Same table ranking as TypeAscSorter, but the type comes from GetMType(isAwaken).
		/// Unlisted types get the table length and sort last.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y)
		{
			var length = typeSorts.Length;
			int xIndex = length;
			int xMType = x.GetMType(isAwaken);
			for (int i = 0, iI = typeSorts.Length; i < iI; i++)
			{
				var index = typeSorts[i];
				if (xMType == index)
				{
					xIndex = i;
					break;
				}
			}

			int yIndex = length;
			int yMType = y.GetMType(isAwaken);
			for (int j = 0, jI = typeSorts.Length; j < jI; j++)
			{
				var index = typeSorts[j];
				if (yMType == index)
				{
					yIndex = j;
					break;
				}
			}

			return xIndex - yIndex;
		}
	}

	public class UnitSkillAscSorter : IComparer<ISortableUnit>
	{
		private bool isAwaken;

		public UnitSkillAscSorter(bool isAwaken_) { this.isAwaken = isAwaken_; }

		private UnitSkillAscSorter() { }

		/// <summary>
		/// The primary key is how often each skill id appears, per MenuManager's skill count table
		/// for the chosen form. Ascending puts rarer skills first, with 0 passed as the fallback
		/// for ids not in the table.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y)
		{
			var skillCountTable = MenuManager.Instance.GetSkillCountDictionary(isAwaken);

			int xSkillId = x.GetSkillId(isAwaken);
			int ySkillId = y.GetSkillId(isAwaken);
			int xSkillCount = UnityUtility.GetValue(skillCountTable, xSkillId, 0);
			int ySkillCount = UnityUtility.GetValue(skillCountTable, ySkillId, 0);

			if (xSkillCount != ySkillCount)
				return xSkillCount - ySkillCount;

			int xId = xSkillId;
			int yId = ySkillId;
			// On equal counts skill id 0 is pushed to the end, as in SkillAscSorter.
			if (xId == 0)
				xId = int.MaxValue;
			if (yId == 0)
				yId = int.MaxValue;

			return xId - yId;
		}
	}

	public class UnitCrystalAscSorter : IComparer<ISortableUnit>
	{
		public UnitCrystalAscSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return x.GetCrystal() - y.GetCrystal(); }
	}

	public class UnitNumberDescSorter : IComparer<ISortableUnit>
	{
		public UnitNumberDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetNumber() - x.GetNumber(); }
	}

	public class UnitAttrDescSorter : IComparer<ISortableUnit>
	{
		public UnitAttrDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetAttr() - x.GetAttr(); }
	}

	public class UnitAtkDescSorter : IComparer<ISortableUnit>
	{
		private bool isLvMax;
		private bool isAwaken;

		public UnitAtkDescSorter(bool isLvMax_, bool isAwaken_) { this.isLvMax = isLvMax_; this.isAwaken = isAwaken_; }

		private UnitAtkDescSorter() { }

		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetAtk(isLvMax, isAwaken) - x.GetAtk(isLvMax, isAwaken); }
	}

	public class UnitHpDescSorter : IComparer<ISortableUnit>
	{
		private bool isLvMax;
		private bool isAwaken;

		public UnitHpDescSorter(bool isLvMax_, bool isAwaken_) { this.isLvMax = isLvMax_; this.isAwaken = isAwaken_; }

		private UnitHpDescSorter() { }

		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetHp(isLvMax, isAwaken) - x.GetHp(isLvMax, isAwaken); }
	}

	public class UnitCostDescSorter : IComparer<ISortableUnit>
	{
		public UnitCostDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetCos() - x.GetCos(); }
	}

	public class UnitLvDescSorter : IComparer<ISortableUnit>
	{
		public UnitLvDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetLv() - x.GetLv(); }
	}

	public class UnitRarDescSorter : IComparer<ISortableUnit>
	{
		public UnitRarDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetSortRarity() - x.GetSortRarity(); }
	}

	public class UnitTypeDescSorter : IComparer<ISortableUnit>
	{
		private bool isAwaken;
		
		public UnitTypeDescSorter(bool isAwaken_) { this.isAwaken = isAwaken_; }

		private UnitTypeDescSorter() { }

		/// <summary>
		/// Unlisted types keep index 0 and sort last, tied with the first entry of typeSorts.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y)
		{
			int xIndex = 0;
			int xMType = x.GetMType(isAwaken);
			for (int i = 0, iI = typeSorts.Length; i < iI; ++i)
			{
				var index = typeSorts[i];
				if (xMType == index)
				{
					xIndex = i;
					break;
				}
			}

			int yIndex = 0;
			int yMType = y.GetMType(isAwaken);
			for (int j = 0, jI = typeSorts.Length; j < jI; ++j)
			{
				var index = typeSorts[j];
				if (yMType == index)
				{
					yIndex = j;
					break;
				}
			}

			return yIndex - xIndex;
		}
	}

	public class UnitSkillDescSorter : IComparer<ISortableUnit>
	{
		private bool isAwaken;
		
		public UnitSkillDescSorter(bool isAwaken_) { this.isAwaken = isAwaken_; }

		private UnitSkillDescSorter() { }

		/// <summary>
		/// More common skills first. On equal counts, higher ids come first, with no special case
		/// for id 0.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y)
		{
			var skillCountTable = MenuManager.Instance.GetSkillCountDictionary(isAwaken);
			
			int xSkillId = x.GetSkillId(isAwaken);
			int ySkillId = y.GetSkillId(isAwaken);
			int xSkillCount = UnityUtility.GetValue(skillCountTable, xSkillId, 0);
			int ySkillCount = UnityUtility.GetValue(skillCountTable, ySkillId, 0);

			if (xSkillCount != ySkillCount)
				return ySkillCount - xSkillCount;

			int xId = xSkillId;
			int yId = ySkillId;

			return yId - xId;
		}
	}

	public class UnitCrystalDescSorter : IComparer<ISortableUnit>
	{
		public UnitCrystalDescSorter() { }
		public int Compare(ISortableUnit x, ISortableUnit y) { return y.GetCrystal() - x.GetCrystal(); }
	}

	/// <summary>
	/// フィルター条件
	/// </summary>
	public class UnitFilterSorter : IComparer<ISortableUnit>
	{
		SortPlace place;
		
		private UnitFilterSorter() { }

		public UnitFilterSorter(SortPlace _place)
		{
			this.place = _place;
		}

		/// <summary>
		/// ISortableUnit form of FilterSorter: units passing IsUnitFiltered for the place come
		/// first.
		/// </summary>
		public int Compare(ISortableUnit x, ISortableUnit y)
		{
			bool filter1 = SortUtility.IsUnitFiltered(x, place);
			bool filter2 = SortUtility.IsUnitFiltered(y, place);
			int value = 0;

			if (filter1 && !filter2)
			{
				value = -1;
			}
			else if (!filter1 && filter2)
			{
				value = 1;
			}

			return value;
		}
	}

	public class EvolutableSorter : IComparer<UnitModel>
	{
		Dictionary<int, UnitEvolutionModel> evolutionTable;
		SortPlace place;

		public EvolutableSorter(Dictionary<int, UnitEvolutionModel> _evolutionTable, SortPlace _place)
		{
			this.evolutionTable = _evolutionTable;
			this.place = _place;
		}

		/// <summary>
		/// Looks up the unit's Uid in the evolution table. A null table or a missing key means the
		/// unit cannot evolve.
		/// </summary>
		private bool CanEvolute(int baseUnitUid)
		{
			if (evolutionTable == null)
				return false;
			if (!evolutionTable.ContainsKey(baseUnitUid))
				return false;

			return evolutionTable[baseUnitUid].evolutable;
		}

		/// <summary>
		/// Checks run in order and stop at the first false, so the table and filter are consulted
		/// only for units at max level.
		/// </summary>
		private bool Evolutable(UnitModel unitModel)
		{
			// 限界突破と用途の絞込
			return unitModel.IsMaxLv
				&& CanEvolute(unitModel.Uid)
				&& SortUtility.IsFiltered(unitModel, place);
		}

		/// <summary>
		/// Units meeting all three conditions sort first. Units with the same result tie at 0.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			bool evolutable1 = Evolutable(x);
			bool evolutable2 = Evolutable(y);

			int value = 0;

			if (evolutable1 && !evolutable2)
			{
				value = -1;
			}
			else if (!evolutable1 && evolutable2)
			{
				value = 1;
			}

			return value;
		}
	}

	public class EvoluteMaterialSorter : IComparer<UnitModel>
	{
		public EvoluteMaterialSorter() { }

		/// <summary>
		/// Badge-less units come first, then lower level first. For example two badge-less units at
		/// Lv 3 and Lv 10 give 3 - 10 = -7, so the Lv 3 unit leads.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			if (x.HasBadge && !y.HasBadge)
				return 1;
			else if (!x.HasBadge && y.HasBadge)
				return -1;
			
			return x.Lv - y.Lv;
		}
	}

	public class AbilityIdSorter : IComparer<int>
	{
		public AbilityIdSorter() { }

		/// <summary>
		/// An id of -1 marks an empty slot and sorts first.
		/// </summary>
		public int Compare(int x, int y)
		{
			if (x == -1 && y == -1)
				return 0;
			if (x == -1)
				return -1;
			if (y == -1)
				return 1;

			var xMaster = MasterManager.Instance.GetAbilitiyData(x);
			var yMaster = MasterManager.Instance.GetAbilitiyData(y);
			int xGroupId = xMaster.gid_1;
			int yGroupId = yMaster.gid_1;

			// Same primary group (gid_1) falls back to the ability id ascending.
			if (xGroupId == yGroupId)
				return x - y;

			// Group 0 sorts after any real group. Otherwise the smaller group id comes first. For
			// example groups 3 and 0 put the group-3 ability ahead.
			if (xGroupId == 0)
				return 1;
			if (yGroupId == 0)
				return -1;

			return xGroupId - yGroupId;
		}
	}

	/// <summary>
	/// Shared instances of the sorters defined below.
	/// </summary>
	public static IComparer<GachaMission> gachaMissionSeqSorter = new GachaMissionSeqSorter();
	public static IComparer<GachaMission> gachaMissionTimesSorter = new GachaMissionTimesSorter();
	public static IComparer<FieldMapPointController> coopMapPointSorter = new CoopMapPointSorter();
	public static IComparer<MpRtMapPointModel> coopRtMapPointSorter = new CoopRtMapPointSorter();

	public class GachaMissionSeqSorter : IComparer<GachaMission>
	{
		public GachaMissionSeqSorter() { }

		/// <summary>
		/// Orders by seq ascending. The next sorter orders by times ascending.
		/// </summary>
		public int Compare(GachaMission x, GachaMission y) { return x.seq - y.seq; }
	}

	public class GachaMissionTimesSorter : IComparer<GachaMission>
	{
		public GachaMissionTimesSorter() { }

		public int Compare(GachaMission x, GachaMission y) { return x.times - y.times; }
	}

	public class CoopMapPointSorter : IComparer<FieldMapPointController>
	{
		public CoopMapPointSorter() { }
		/// <summary>
		/// Nearest point first, using each controller's Distance.
		/// </summary>
		public int Compare(FieldMapPointController x, FieldMapPointController y) { return x.Distance - y.Distance; }
	}

	/// <summary>
	/// CoopRtMapPointを距離の近い順に並び変える
	/// </summary>
	public class CoopRtMapPointSorter : IComparer<MpRtMapPointModel>
	{
		public CoopRtMapPointSorter() { }
		/// <summary>
		/// Distances are looked up by map_path_id in MpManager on every comparison, so the order
		/// follows the manager's state at sort time.
		/// </summary>
		public int Compare(MpRtMapPointModel x, MpRtMapPointModel y)
		{
			var manager = MpManager.Instance;

			int distance1 = manager.GetNodeDistance(x.map_path_id);
			int distance2 = manager.GetNodeDistance(y.map_path_id);

			return distance1 - distance2;
		}
	}

	public class JewelSorter : IComparer<UIScrollCellModel>
	{
		JewelModelCaster caster;

		public JewelSorter(JewelModelCaster _caster)
		{
			this.caster = _caster;
		}

		/// <summary>
		/// Both cells go through the caster, so the caster must resolve every cell in the list to a
		/// JewelModel.
		/// </summary>
		public int Compare(UIScrollCellModel x, UIScrollCellModel y)
		{
			return caster(x).CompareTo(caster(y));
		}
	}
	#endregion
}

/*
 * Holds the sort and filter choices for one SortPlace and mirrors them to SaveManager under that
 * place. LoadSortType fills every setting from storage, and until it runs the fields keep their
 * defaults; it also migrates an old ability bitmask into NewAbilityFilter. Writes differ by
 * member: the SortType setter and SetCustomSortType save at once, while sort orders, filters,
 * NoUsedPriority and preference flags change only memory until the matching Save method is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class SortModel
{
	/// <summary>
	/// Bits packed into one int for saving; LevelMax and Awaken drive PriorityActive, while
	/// ExcludeUnregistered counts only toward FilterActive.
	/// </summary>
	[Flags]
	private enum PreferenceFlags
	{
		LevelMax = 0x1,
		Awaken = 0x2,
		ExcludeUnregistered = 0x04
	}

	private SortUtility.SortPlace place;
	private SortUtility.SortType sortType;
	private bool noUsedPriority;
	private int attrfilter;
	private int typeFilter = 0;
	private int abilityFilter = 0;

	private int rarityFilter = 0;
	private bool isTypeFilterAnd = false;
	private bool isAbilityFilterAnd = false;
	private bool isBadgeFilterAnd = false;
	private PreferenceFlags preferenceFlag;

	/// <summary>
	/// Both arrays are indexed by sort depth, 0 to SortUtility.SORT_DEPTH_MAX - 1; LoadSortType
	/// replaces them with the arrays SaveManager returns.
	/// </summary>
	private SortUtility.SortType[] customSortTypes = new SortUtility.SortType[SortUtility.SORT_DEPTH_MAX];
	private bool[] sortOrders = new bool[SortUtility.SORT_DEPTH_MAX];
	private UnitAbilityHelper newAbilityFilter = new UnitAbilityHelper(105);
	private HashSet<int> badgeFilter = new HashSet<int>();

	#region プロパティ
	public SortModel(SortUtility.SortPlace _place)
	{
		this.place = _place;
	}

	private SortModel()
	{
	}
	
	public SortUtility.SortPlace Place
	{
		get{ return place; }
	}

	public SortUtility.SortType[] SortTypes 
	{
		get {
			// A custom sort returns every depth; otherwise a one-element array holds the single
			// sort type, so callers can iterate either way.
			if (this.IsCustomSort) {
				return this.CustomSortTypes;
			}
			return new SortUtility.SortType[1]{this.SortType};
		}
	}

	public bool IsCustomSort
	{
		get{ return this.SortType == SortUtility.SortType.Custom; }
	}

	public SortUtility.SortType SortType
	{
		get { return sortType; }
		set 
		{ 
			// Saving happens only on a real change, so assigning the current value does no storage
			// write.
			if (this.sortType == value) {
				return;
			}
			this.sortType = value; 
			SaveManager.Instance.SaveSortType(this.sortType, this.place);
		}
	}

	public SortUtility.SortType[] CustomSortTypes
	{
		get { 
			// A fresh copy on each read; writing into it does not change the model, so use
			// SetCustomSortType instead.
			SortUtility.SortType[] types = new SortUtility.SortType[SortUtility.SORT_DEPTH_MAX];
			for (int i = 0; i < types.Length; ++i) {
				types[i] = this.GetCustomSortType(i);
			}
			return types;
		}
	}

	public bool[] SortOrders 
	{
		get { 
			// Also a copy; change orders through SetSortOrder.
			var orders = new bool[SortUtility.SORT_DEPTH_MAX]; 
			for (int i = 0; i < orders.Length; ++i) 
			{
				orders[i] = this.GetSortOrder(i);
			}
			return orders;
		}
	}

	#endregion

	//---------------------------------------------------

	public int AttrFilter
	{
		get { return attrfilter; }
		set { attrfilter = value; }
	}

	public int TypeFilter
	{
		get { return typeFilter; }
		set { typeFilter = value; }
	}
	
	public int AbilityFilter
	{
		get { return abilityFilter; }
		set { abilityFilter = value; }
	}

	public UnitAbilityHelper NewAbilityFilter
	{
		get { return newAbilityFilter; }
	}

	public int RarityFilter
	{
		get { return rarityFilter; }
		set { rarityFilter = value; }
	}

	public HashSet<int> BadgeFilter
	{
		get { return badgeFilter; }
	}

	public bool IsTypeFilterAnd
	{
		get{ return isTypeFilterAnd; }
		set{ isTypeFilterAnd = value; }
	}

	public bool IsAbilityFilterAnd
	{
		get{ return isAbilityFilterAnd; }
		set{ isAbilityFilterAnd = value; }
	}

	public bool IsBadgeFilterAnd {
		
		get { return isBadgeFilterAnd; }
		set { isBadgeFilterAnd = value; }
	}

	public bool NoUsedPriority
	{
		get{ return noUsedPriority; }
		set
		{
			// Unlike SortType, this setter does not save; SaveNoUsedPriority must be called to
			// persist the value.
			if (this.noUsedPriority == value) {
				return;
			}
			this.noUsedPriority = value;
		}
	}

	public int PreferenceFlag
	{
		get { return (int)preferenceFlag; }
		// Any int is accepted and cast, so unknown bits are kept and saved back unchanged.
		set { preferenceFlag = (PreferenceFlags)value; }
	}

	public bool IsLvMax {
		get { return (preferenceFlag & PreferenceFlags.LevelMax) != 0; }
		set
		{
			if (value) {
				preferenceFlag |= PreferenceFlags.LevelMax;
			}
			else {
				preferenceFlag &= ~(PreferenceFlags.LevelMax);
			}
		}
	}

	public bool IsAwaken {
		get { return (preferenceFlag & PreferenceFlags.Awaken) != 0; }
		set
		{
			if (value) {
				preferenceFlag |= PreferenceFlags.Awaken;
			}
			else {
				preferenceFlag &= ~(PreferenceFlags.Awaken);
			}
		}
	}

	public bool IsExcludeUnregistered {
		get { return (preferenceFlag & PreferenceFlags.ExcludeUnregistered) != 0; }
		set
		{
			if (value) {
				preferenceFlag |= PreferenceFlags.ExcludeUnregistered;
			}
			else {
				preferenceFlag &= ~(PreferenceFlags.ExcludeUnregistered);
			}
		}
	}

	public bool PriorityActive
	{
		// ExcludeUnregistered is left out: only LevelMax or Awaken makes priority active.
		get { return this.IsLvMax || this.IsAwaken; }
	}

	//---------------------------------------------------

	public SortUtility.SortType GetCustomSortType(int depth)
	{
		// depth must be inside the array or an IndexOutOfRangeException is thrown; GetSortOrder
		// has the same rule.
		return customSortTypes[depth];
	}

	public void SetCustomSortType(int depth, SortUtility.SortType sortType)
	{
		if (this.GetCustomSortType(depth) != sortType) {
			this.customSortTypes[depth] = sortType;
			// The whole array is saved, not just the changed depth.
			SaveManager.Instance.SaveCustomSortTypes(this.customSortTypes, this.place);
		}
	}

	//---------------------------------------------------

	public bool GetSortOrder(int depth){
		return sortOrders[depth];
	}

	public void SetSortOrder(int depth, bool isDown){
		// Only memory changes here; SaveSortOrders writes all depths at once.
		if (this.GetSortOrder(depth) != isDown) {
			sortOrders[depth] = isDown;
		}
	}

	//---------------------------------------------------
	
	public void SaveSortOrders()
	{
		SaveManager.Instance.SaveSortOrders(this.SortOrders, this.place);
	}

	//---------------------------------------------------
	
	public void SaveNoUsedPriority()
	{
		SaveManager.Instance.SaveNoUsedPriority(this.NoUsedPriority, this.place);
	}

	//---------------------------------------------------

	public bool NeedsReSortOnModify()
	{
		if(!this.IsCustomSort){
			return this.NeedsReSortOnModify(this.sortType);
		}

		// Every depth of the custom list is checked, and one Fav, Atk or Hp entry at any depth is
		// enough.
		for(int i=0; i<this.customSortTypes.Length; ++i){
			if(this.NeedsReSortOnModify(this.customSortTypes[i])){
				return true;
			}
		}
		return false;
	}

	private bool NeedsReSortOnModify(SortUtility.SortType sortType_)
	{
		// Only Fav, Atk and Hp count; every other sort type returns false.
		return sortType_ == SortUtility.SortType.Fav || sortType_ == SortUtility.SortType.Atk || sortType_ == SortUtility.SortType.Hp;
	}

	//---------------------------------------------------
	
	public void SaveIsTypeFilterAnd()
	{
		SaveManager.Instance.SaveIsTypeFilterAnd(this.IsTypeFilterAnd, this.place);
	}

	//---------------------------------------------------

	public void SavePreference()
	{
		SaveManager.Instance.SaveSortPreferenceFlag(this.PreferenceFlag, this.place);
	}

	//---------------------------------------------------

	public void ClearFilter()
	{
		// Resets values in memory only and sets the three And flags to true rather than the false
		// they start with; call SaveFilter to persist.
		this.AttrFilter = 0;
		this.TypeFilter = 0;
		this.AbilityFilter = 0;
		this.NewAbilityFilter.Clear();
		this.RarityFilter = 0;
		this.BadgeFilter.Clear();
		this.IsExcludeUnregistered = false;
		this.IsTypeFilterAnd = true;
		this.IsAbilityFilterAnd = true;
		this.IsBadgeFilterAnd = true;
	}

	public bool EnableFilter
	{
		// EnableFilter ignores IsExcludeUnregistered, while FilterActive below includes it;
		// neither reads the legacy AbilityFilter int, only NewAbilityFilter.
		get { return this.AttrFilter > 0 || this.TypeFilter > 0 || !this.NewAbilityFilter.IsAllZero() || this.RarityFilter > 0 || 0 < this.BadgeFilter.Count; }
	}

	public bool FilterActive
	{
		get { return this.AttrFilter > 0 || this.TypeFilter > 0 || !this.NewAbilityFilter.IsAllZero() || this.RarityFilter > 0 || 0 < this.BadgeFilter.Count || this.IsExcludeUnregistered; }
	}

	public void SaveFilter()
	{
		// Also writes the preference flags, the same call SavePreference makes.
		SaveManager.Instance.SaveFilter(SortUtility.FilterType.Attr,this.AttrFilter, this.place);
		SaveManager.Instance.SaveFilter(SortUtility.FilterType.Type, this.TypeFilter, this.place);
		SaveManager.Instance.SaveNewFormatFilter(SortUtility.FilterType.Ability, this.NewAbilityFilter, this.place);
		SaveManager.Instance.SaveFilter(SortUtility.FilterType.Rarity, this.RarityFilter, this.place);
		SaveManager.Instance.SaveBadgeFilter(this.BadgeFilter, this.place);
		SaveManager.Instance.SaveIsTypeFilterAnd(this.IsTypeFilterAnd, this.place);
		SaveManager.Instance.SaveIsAbilityFilterAnd(this.IsAbilityFilterAnd, this.place);
		SaveManager.Instance.SaveIsBadgeFilterAnd(this.IsBadgeFilterAnd, this.place);
		SaveManager.Instance.SaveSortPreferenceFlag(this.PreferenceFlag, this.place);
	}

	//---------------------------------------------------
	
	public void LoadSortType()
	{
		// Each value is read for this.place; the loaded badge set replaces the current one, so a
		// set taken earlier from BadgeFilter is no longer the model's.
		this.sortType = SaveManager.Instance.LoadSortType(this.place);
		this.customSortTypes = SaveManager.Instance.LoadCustomSortTypes(this.place);
		this.sortOrders = SaveManager.Instance.LoadSortOrders(this.place);
		this.noUsedPriority =  SaveManager.Instance.LoadNoUsedPriority(this.place);
		this.attrfilter = SaveManager.Instance.LoadFilter(SortUtility.FilterType.Attr, this.place);
		this.typeFilter = SaveManager.Instance.LoadFilter(SortUtility.FilterType.Type, this.place);
		// NewAbilityFilter stays the same object and is refilled in place, so it is cleared first.
		this.newAbilityFilter.Clear();
		bool isNewFormat = SaveManager.Instance.LoadNewFormatFilter(SortUtility.FilterType.Ability, this.NewAbilityFilter, this.place);
		// False means only the old int bitmask is stored; it is converted once and both formats
		// are saved, so the next load takes the new path.
		if (isNewFormat == false)
		{
			this.abilityFilter = SaveManager.Instance.LoadFilter(SortUtility.FilterType.Ability, this.place);
			// Bits 0 to 30 are copied; bit 31 would make the masked value negative and fail the >
			// 0 test. E.g. a stored mask of 5 turns on indices 0 and 2.
			for (int i = 0; i < 31; ++i)
			{
				if ((1 << i & this.abilityFilter) > 0)
				{
					this.newAbilityFilter.On(i);
				}
			}
			this.abilityFilter = 0;
			SaveManager.Instance.SaveNewFormatFilter(SortUtility.FilterType.Ability, this.NewAbilityFilter, this.place);
			// Zero goes to the old slot so the legacy mask is not converted again.
			SaveManager.Instance.SaveFilter(SortUtility.FilterType.Ability, this.AbilityFilter, this.place);
		}
		this.rarityFilter = SaveManager.Instance.LoadFilter(SortUtility.FilterType.Rarity, this.place);
		this.badgeFilter = SaveManager.Instance.LoadBadgeFilter(this.place);
		this.isTypeFilterAnd = SaveManager.Instance.LoadIsTypeFilterAnd(this.place);
		this.isAbilityFilterAnd = SaveManager.Instance.LoadIsAbilityFilterAnd(this.place);
		this.isBadgeFilterAnd = SaveManager.Instance.LoadIsBadgeFilterAnd(this.place);
		// Goes through the property so the int is cast back to the flag enum.
		this.PreferenceFlag = SaveManager.Instance.LoadSortPreferenceFlag(this.place);
	}

}

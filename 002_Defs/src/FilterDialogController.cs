/*
 * Runs the unit filter dialog, which edits the SortModel that MenuManager returns for a sort
 * place. Setup must run before Start: it stores the model, the optional guild-battle member list
 * and the page order. Start's Init then reads them to paint the attribute, type and rarity bit
 * masks and build the ability buttons, plus the badge buttons outside the album. Taps arrive
 * through FilterMessage, which splits the button index into a category and a slot, flips the
 * matching bit or set entry, and recolors the button. Pages are switched through a next-page
 * table, and any received message saves the filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterDialogController : UIDialogViewController
{
    private const string TAG = "FilterDialogController";

    /// <summary>
    /// Ability groups that never get a button, whatever units are present.
    /// </summary>
    private static readonly Defs.AbilityGroup[] NgAbilityGroups = new Defs.AbilityGroup[]{
        Defs.AbilityGroup.AdditionalAttackGroup
    };

    /// <summary>
    /// Next page for each page index. The normal order is 0 → 1 → 3 → 0 and the album order is 0 →
    /// 1 → 2 → 0; the −1 entries belong to pages not reached in that order and fall back to page 0
    /// in ActivePage.
    /// </summary>
    private static readonly int[] NextPagePoses = new int[] { 1, 3, -1, 0 };
    private static readonly int[] NextPagePosesAlbum = new int[] { 1, 2, 0, -1 };

    [SerializeField]
    private GameObject[] attrObjs;
    [SerializeField]
    private GameObject[] typeObjs;
    [SerializeField]
    private GameObject[] abilityObjs;
    [SerializeField]
    private GameObject[] rarityObjs;
    [SerializeField]
    private GameObject badgeButtonObj;
    [SerializeField]
    private GameObject[] pageObjs;
    [SerializeField]
    private TextLabel textLabel;

    /// <summary>
    /// Inspector-wired labels for the dialog; Setup fills the fixed texts once.
    /// </summary>
    [Serializable]
    private class TextLabel
    {
        [Serializable]
        public class TextWithShadow
        {
            public tk2dTextMesh main;
            public tk2dTextMesh shadow;

            /// <summary>
            /// Writes the same text to the main mesh and its shadow so the two stay matched.
            /// </summary>
            public void SetText(string text)
            {
				UnityUtility.SetText(main, text);
				UnityUtility.SetText(shadow, text);
            }
        }

        public TextWithShadow attrTitle;
        public TextWithShadow abilityTitle;
        public TextWithShadow abilityExplain;
        public UIShadowTextController abilityNoList;

        public TextWithShadow badgeTitle;
        public TextWithShadow badgeExplain;
        public UIShadowTextController badgeNoList;

		public TextWithShadow rarityTitle;

		public tk2dTextMesh buttonsApply;
		public tk2dTextMesh buttonsClear;
		public tk2dTextMesh buttonsGotoNextPage;

        public void Setup()
        {
            attrTitle.SetText(StringUtility.ATTRIBUTE);

            abilityTitle.SetText(StringUtility.ABILITY);
            abilityExplain.SetText(StringUtility.FILTER_ABI_EXPLAIN);
            UnityUtility.SetText(abilityNoList, StringUtility.FILTER_ABI_NOLIST);

            badgeTitle.SetText(StringUtility.SORT_BADGE);
            badgeExplain.SetText(StringUtility.Dialogs.FilterDialog.BadgeExplain);
            UnityUtility.SetText(badgeNoList, StringUtility.Dialogs.FilterDialog.BadgeNoList);

			rarityTitle.SetText(StringUtility.RARITY);

            UnityUtility.SetText(buttonsApply, StringUtility.DECISION);
            UnityUtility.SetText(buttonsClear, StringUtility.CLEAR);

            // Page 0's next page is 1 in both page tables, so this matches the caption
            // ActivePage(0) sets.
            SetupPage(1);
        }

        public void SetupPage(int page)
        {
            UnityUtility.SetText(buttonsGotoNextPage, GetNextPageLabel(page));
            var scale = GetNextPageLabelScale(page);
            buttonsGotoNextPage.scale = new Vector3(scale, scale);
        }

        /// <summary>
        /// Maps the target page to the button caption: 0 goes back to the top page, 1 is abilities,
        /// 2 is options and 3 is badges; any other value, such as −1, gives an empty caption.
        /// </summary>
        private string GetNextPageLabel(int page)
        {
            if (page == 0)
            {
                return StringUtility.FILTER_TO_TOPPAGE;
            }
            if (page == 1)
            {
                return StringUtility.ABILITY;
            }
            if (page == 2)
            {
                return StringUtility.Dialogs.FilterDialog.BUTTON_OPTION;
            }
            if (page == 3)
            {
                return StringUtility.Dialogs.FilterDialog.Badge;
            }
            return string.Empty;
        }

        private float GetNextPageLabelScale(int page)
        {
            // The back-to-top caption is drawn at 0.8 scale and all others at full size.
            return (page == 0 ? 0.8f : 1.0f);
        }
    }

    private UIPageDotController pageDot;
    private UIElasticController elasticCtr;
    private GameObject bottomLineObj;

    // type
    private tk2dUIButton typeAndOrButton;
    private UIShadowTextController typeAndOrLabel;

    // ability
    private tk2dUIButton abilityAndOrButton;
    private UIShadowTextController abilityAndOrLabel;

    // badge
    private tk2dUIButton badgeAndOrButton;
    private UIShadowTextController badgeAndOrLabel;
    /// <summary>
    /// Badge button for each badge id, filled by SetBadge and used to recolor buttons when they are
    /// toggled or cleared.
    /// </summary>
    private Dictionary<int, GameObject> badgeObjs = new Dictionary<int, GameObject>(UnityUtility.IntComparer);

    // Album
    private ToggleButtonController registerButton;

    // Page
    private int pagePos;
    /// <summary>
    /// Either NextPagePoses or NextPagePosesAlbum, chosen in Setup.
    /// </summary>
    private int[] nextPagePoses;

    // Gvm Helper
    private UnitAbilityHelper gvmAbiHelper = new UnitAbilityHelper(105);
    /// <summary>
    /// Badge ids held by the guild-battle members, filled by InitGvmMemberHelper.
    /// </summary>
    private HashSet<int> gvmBadgeHelper = new HashSet<int>(UnityUtility.IntComparer);

    // GVM List Filterの場合は、以下の値がnon nullになる
    //	null:    通常のソート(モンスターBOX)
    //	non null:ギルドバトルのフィルター
    private List<GvmMemberModel> gvmMemberList = null;

    // Temporary
    private Dictionary<int, int> indexToAbilityGroup = new Dictionary<int, int>(UnityUtility.IntComparer);

    /// <summary>
    /// Button index ranges: attribute buttons use 0–99, type 100–199, ability 200–299, and rarity
    /// 300 and up. FilterMessage splits on these values.
    /// </summary>
    private int TypeBtnIndexOffset
    {
        get
        {
            return 100;
        }
    }

    private int AbiBtnIndexOffset
    {
        get
        {
            return 200;
        }
    }

    private int RareBtnIndexOffset
    {
        get
        {
            return 300;
        }
    }

    // Sort Models
    private SortModel sort;

    public override void ReceivedMessage(int index)
    {
        // Any dialog message stores the filter before the base class handles the message.
        Save();
        base.ReceivedMessage(index);
    }


    public void Setup(SortUtility.SortPlace place, List<GvmMemberModel> _gvmMemberList = null)
    {
    	// Edits go straight into this model; Save only asks it to persist them.
    	sort = MenuManager.Instance.GetSort(place);

    	gvmMemberList = _gvmMemberList;
    	InitGvmMemberHelper();

    	// The register toggle is set up only for the album, which also uses the album page order.
    	if (place == SortUtility.SortPlace.Album)
    	{
    		nextPagePoses = NextPagePosesAlbum;
    		// Album Registration
    		registerButton.Setup(
    			sort.IsExcludeUnregistered,
    			StringUtility.Dialogs.FilterDialog.Invisible,
    			StringUtility.Dialogs.FilterDialog.Visible,
    			OnExcludeUnregistered,
    			OnIncludeUnregistered);
    	}
    	else
    	{
    		nextPagePoses = NextPagePoses;
    	}
    	// The elastic frame and the bottom line are shifted by the same 15 so they stay aligned.
    	elasticCtr.AddY(15);
    	var pos = bottomLineObj.transform.localPosition;
    	pos.y += 15;
    	bottomLineObj.transform.localPosition = pos;

    	ActivePage(0);
    }

    public void GotoNextPage(int index)
    {
    	// A −1 entry falls back to page 0 in ActivePage.
    	int nextPage = nextPagePoses[pagePos];
        ActivePage(nextPage);
    }

    public void ClearMessage(int index)
    {
        // After the model is cleared, each page other than the shown one is briefly activated so
        // its buttons can be repainted. GetComponentsInChildren skips objects that are inactive in
        // the hierarchy, so SetColor would find no sprites on a hidden page.
        sort.ClearFilter();

        if (pagePos != 0) UnityUtility.Active(pageObjs[0]);

        foreach (var obj in attrObjs) SetColor(obj, false);

        foreach (var obj in typeObjs) SetColor(obj, false);
		foreach (var obj in rarityObjs) SetColor(obj, false);

		// Resets the type AND/OR button to AND, which also writes IsTypeFilterAnd back to true.
		SetTypeConditonButton(true);

        if (pagePos != 0) UnityUtility.Deactive(pageObjs[0]);
        if (pagePos != 1) UnityUtility.Active(pageObjs[1]);

        foreach (var obj in abilityObjs) SetColor(obj, false);

        SetAbilityConditonButton(true);

        if (pagePos != 1) UnityUtility.Deactive(pageObjs[1]);
        if (pagePos != 2) UnityUtility.Active(pageObjs[2]);

        SetRegisterButton(false);

        if (pagePos != 2) UnityUtility.Deactive(pageObjs[2]);
        if (pagePos != 3) UnityUtility.Active(pageObjs[3]);

        foreach (var obj in badgeObjs.Values) SetColor(obj, false);

        SetBadgeConditonButton(true);

        if (pagePos != 3) UnityUtility.Deactive(pageObjs[3]);
    }

    public void FilterMessage(int index)
    {
        // Example: index 203 is at least 200 but below 300, so ability slot 203 % 100 = 3 is
        // toggled; index 5 toggles attribute bit 5.
        if (index >= RareBtnIndexOffset)
        {
            SetRarityFilter(index % 100);
        }
        else if (index >= AbiBtnIndexOffset)
        {
            SetAbilityFilter(index % 100);
        }
        else if (index >= TypeBtnIndexOffset)
        {
            SetTypeFilter(index % 100);
        }
        else
        {
            SetAttrFilter(index);
        }
    }

    protected override void Start()
    {
        // Init runs before base.Start and reads sort and nextPagePoses, so Setup must already have
        // been called.
        Init();

        base.Start();

        textLabel.Setup();
    }

    private static void SetColor(GameObject obj, bool isFilter)
    {
        if (obj == null || !obj.activeSelf)
            return;

        if (isFilter)
        {
            // Selected buttons are white and unselected ones are at half brightness; missing or
            // disabled objects are skipped.
            foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
                sourite.color = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            foreach (var sourite in obj.GetComponentsInChildren<tk2dBaseSprite>())
                sourite.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    private void Awake()
    {
        // Each AND/OR button, the register toggle and the page dots are found by fixed paths in
        // the dialog's hierarchy, so a path that no longer matches makes Find return null and the
        // next call on it throw.
        var trs = transform.Find("TopAnchor/FilterDialogPage1/TopAnchor/Type/AndOr");
        typeAndOrButton = trs.GetComponent<tk2dUIButton>();
        typeAndOrLabel = typeAndOrButton.GetComponentInChildren<UIShadowTextController>();

        trs = transform.Find("TopAnchor/FilterDialogPage2/TopAnchor/Abilities/AndOr");
        abilityAndOrButton = trs.GetComponent<tk2dUIButton>();
        abilityAndOrLabel = trs.GetComponentInChildren<UIShadowTextController>();

        trs = transform.Find("TopAnchor/FilterDialogPage4/TopAnchor/Badges/AndOr");
        badgeAndOrButton = trs.GetComponent<tk2dUIButton>();
        badgeAndOrLabel = trs.GetComponentInChildren<UIShadowTextController>();

        registerButton = transform.Find("TopAnchor/FilterDialogPage3/TopAnchor/Register/Unregistered/Toggle").GetComponent<ToggleButtonController>();

        pageDot = transform.Find("BottomAnchor/PageDot").GetComponent<UIPageDotController>();
        elasticCtr = GetComponent<UIElasticController>();
        bottomLineObj = transform.Find("BottomAnchor/bottomLine").gameObject;
    }

    private void SetAttr()
    {
        int filter = sort.AttrFilter;

        // Bit i of AttrFilter selects attribute button i; for example, 5 (binary 101) lights
        // buttons 0 and 2.
        for (int i = 0; i < attrObjs.Length; ++i)
            SetColor(attrObjs[i], (filter & (1 << i)) > 0);
    }

    private void SetType()
    {
        int filter = sort.TypeFilter;

        for (int i = 0; i < typeObjs.Length; ++i)
            SetColor(typeObjs[i], (filter & (1 << i)) > 0);

        // Also writes the flag back to the model, where it keeps the same value.
        SetTypeConditonButton(sort.IsTypeFilterAnd);
    }

    /// <summary>
    /// gvmMemberList helper初期化
    /// </summary>
    private void InitGvmMemberHelper()
    {
    	// Both helpers are emptied on every call and are filled only when a member list was given.
    	gvmAbiHelper.Clear();
    	gvmBadgeHelper.Clear();

    	if (gvmMemberList != null)
    	{
    		// An exception anywhere in the loop ends the collection without notice, and whatever
    		// was gathered up to that point is kept.
    		try
    		{
				var master = MasterManager.Instance;
				for (int i = 0, imax = gvmMemberList.Count; i < imax; ++i)
				{
					var member = gvmMemberList[i];
					// Units are looked up by lMid, and ability slots holding −1 are empty. For
					// each used slot, gid_1 and gid_2 are switched on when GroupId1 and GroupId2
					// respectively are not None.
					var unit = master.GetUnit(member.lMid);
					if (unit != null)
					{
						// ability
						if (unit.ability1 != -1)
						{
							var ability = master.GetAbilitiyData(unit.ability1);
							if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
							if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
						}
						if (unit.ability2 != -1)
						{
							var ability = master.GetAbilitiyData(unit.ability2);
							if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
							if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
						}
						if (unit.ability3 != -1)
						{
							var ability = master.GetAbilitiyData(unit.ability3);
							if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
							if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
						}

						// AwakenDash
						if (unit.IsAwakenDash)
						{
							// Units flagged IsAwakenDash also contribute the abilities of their
							// awakened form, looked up by the base unit's id.
							unit = master.GetAwakenUnit(unit.id);
							if (unit.ability1 != -1)
							{
								var ability = master.GetAbilitiyData(unit.ability1);
								if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
								if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
							}
							if (unit.ability2 != -1)
							{
								var ability = master.GetAbilitiyData(unit.ability2);
								if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
								if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
							}
							if (unit.ability3 != -1)
							{
								var ability = master.GetAbilitiyData(unit.ability3);
								if (ability.GroupId1 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_1);
								if (ability.GroupId2 != Defs.AbilityGroup.None) gvmAbiHelper.On(ability.gid_2);
							}
						}
					}

					// badge
					if (member.lMonBadges != null)
					{
						// Badges are gathered even when the unit lookup returned null.
						for (int j = 0; j < member.lMonBadges.Length; ++j)
						{
							gvmBadgeHelper.Add(member.lMonBadges[j].id);
						}
					}
				}
			}
			catch (Exception)
			{
			}
    	}
    }

    private bool HasAbilityUnits(Defs.AbilityGroup abilityGroup)
    {
		// With a member list, only abilities held by those members count; otherwise the monster
		// box is checked.
		if (gvmMemberList != null)
		{
			return gvmAbiHelper.IsEnable((int)abilityGroup);
		}
		else
		{
			return MasterManager.Instance.HasAbiBringerInMonsBox(abilityGroup);
		}
    }

    private bool HasBadgeUnits(int badgeId)
    {
		if (gvmMemberList != null)
		{
			return gvmBadgeHelper.Contains(badgeId);
		}
		else
		{
			return UserManager.Instance.HasOwnedBadgeInMonsBox(badgeId);
		}
    }

    private void SetAbility()
    {
		SetAbilityCommon(HasAbilityUnits);
    }

    private void SetAlbumAbility()
    {
		SetAbilityCommon(MasterManager.Instance.HasAbiHolderInAlbum);
    }

    private void SetAbilityCommon(Predicate<Defs.AbilityGroup> isMatched)
    {
        var filter = sort.NewAbilityFilter;
        var validIndex = 0;
        indexToAbilityGroup.Clear();

        // Walks ability groups 1 to 30 in order and gives each kept group the next free button, so
        // the used slots stay contiguous. Example: if groups 1 and 3 pass and group 2 does not,
        // slot 0 shows group 1 and slot 1 shows group 3.
        for (int i = 1; i <= 30; ++i)
        {
            if (abilityObjs.Length <= validIndex)
            {
                // When more groups match than there are buttons, the remaining groups get no
                // button.
                Debug.LogWarning("Lack of abilityObjs");
                break;
            }

            var abilityGroup = (Defs.AbilityGroup)i;
            if (IsNgAbilityGroup(abilityGroup))
            {
                continue;
            }
            if (!isMatched(abilityGroup))
            {
                continue;
            }

            // append  (buttonIndex <-> abilityGroup)
            indexToAbilityGroup.Add(validIndex, i);
            UnityUtility.Active(abilityObjs[validIndex]);

            var iconSprite = abilityObjs[validIndex].GetComponentInChildren<tk2dSprite>();
            if (iconSprite != null)
            {
                int groupPrimaryId = SortUtility.GetAbilityGroupPrimaryId(abilityGroup);
                // Icon names use the primary id plus one as two digits, so primary id 4 gives
                // "mmi_nicon05".
                iconSprite.spriteId = iconSprite.GetSpriteIdByName("mmi_nicon" + string.Format("{0:D2}", groupPrimaryId + 1));
            }

            var btn = abilityObjs[validIndex].GetComponent<tk2dUIButton>();
            if (btn != null)
            {
                // Slot 1 gets button index 201, which FilterMessage routes back to slot 1.
                btn.Index = AbiBtnIndexOffset + validIndex;
            }
            SetColor(abilityObjs[validIndex], filter.IsEnable((int)abilityGroup));
            validIndex++;
        }

        // hide unuse buttons
        for (int i = validIndex; i < abilityObjs.Length; ++i)
        {
            UnityUtility.Deactive(abilityObjs[i]);
        }

        // The no-list message is shown only when no group got a button.
        textLabel.abilityNoList.gameObject.SetActive(0 == validIndex);
        SetAbilityConditonButton(sort.IsAbilityFilterAnd);
    }

    private void SetRarity()
    {
        int filter = sort.RarityFilter;

        for (int i = 0; i < rarityObjs.Length; ++i)
            SetColor(rarityObjs[i], (filter & (1 << i)) > 0);
    }

    private void SetBadge()
    {
        var filter = sort.BadgeFilter;
        var badgeCandidates = MasterManager.Instance.BadgeList;
        int usableIndex = 0;

        for (int i = 0; i < badgeCandidates.Count; ++i)
        {
            var badge = badgeCandidates[i];
            if (!HasBadgeUnits(badge.id))
            {
                continue;
            }

            GameObject obj = null;
            // The first usable badge reuses the template button from the scene; later ones are
            // clones laid out six per row, 85 apart. Example: the 8th badge (usableIndex 7) lands
            // 85 to the right of the template and 85 below it.
            if (usableIndex == 0)
            {
                obj = badgeButtonObj;
            }
            else
            {
                obj = Instantiate(badgeButtonObj);
                obj.transform.parent = badgeButtonObj.transform.parent;
                var x = 85f * (usableIndex % 6);
                var y = -85f * (usableIndex / 6);
                obj.transform.localPosition = (badgeButtonObj.transform.localPosition + new Vector3(x, y));
                obj.transform.localScale = Vector3.one;
            }

            badgeObjs[badge.id] = obj;

            var sourit = obj.GetComponentInChildren<tk2dSprite>();
            if (sourit != null)
            {
                BadgeUtility.SetAssetBundleSprite(sourit, badge.GetIconSpriteName());
            }

            var btn = obj.GetComponent<tk2dUIButton>();
            if (btn != null)
            {
                // Badge buttons carry the badge id itself rather than a slot offset.
                btn.Index = badge.id;
            }

            usableIndex++;

            SetColor(obj, filter.Contains(badge.id));
        }

        if (usableIndex == 0)
        {
            badgeButtonObj.SetActive(false);
        }

        textLabel.badgeNoList.gameObject.SetActive(0 == usableIndex);
        SetBadgeConditonButton(sort.IsBadgeFilterAnd);
    }

    private void Init()
    {
        // All pages are activated while they are painted, because components under an inactive
        // page are not found; ActivePage(0) then leaves only the first page shown.
        ActiveAllPages();

        SetAttr();
        SetType();

        // The album never reaches the badge page in its page order, and its abilities are matched
        // against the album instead of the units.
        if (sort.Place == SortUtility.SortPlace.Album)
        {
        	SetAlbumAbility();
        }
        else
        {
        	SetAbility();
        	SetBadge();
        }

        SetRarity();

        ActivePage(0);
    }

    private void ActiveAllPages()
    {
        for (int i = 0; i < pageObjs.Length; ++i)
        {
            UnityUtility.Active(pageObjs[i]);
        }
    }

    private void ActivePage(int pageIndex)
    {
        // Out-of-range indexes, such as the −1 table entries, show page 0.
        if (pageIndex < 0 || pageIndex >= pageObjs.Length)
            pageIndex = 0;

        for (int i = 0; i < pageObjs.Length; ++i)
        {
            pageObjs[i].SetActive(i == pageIndex);

            // The shown page is moved to z = −1 and the hidden ones back to 0.
            if (pageObjs[i].activeSelf)
                pageObjs[i].transform.localPosition = new Vector3(0f, 0f, -1f);
            else
                pageObjs[i].transform.localPosition = Vector3.zero;
        }

        int nextPage = nextPagePoses[pageIndex];
        textLabel.SetupPage(nextPage);

        // Pages above 2 share dot 2, so the normal order 0, 1, 3 lights dots 0, 1, 2.
        pageDot.SetActivePage(Math.Min(pageIndex, 2));
        pagePos = pageIndex;
    }

    private void Save()
    {
        sort.SaveFilter();
    }

    private void SetAttrFilter(int index)
    {
        // Flips bit index: a set bit is cleared, a clear bit is set, and the button is painted
        // with the new state.
        bool filter = (sort.AttrFilter & (1 << index)) > 0;

        if (filter)
            sort.AttrFilter &= ~(1 << index);
        else
            sort.AttrFilter |= (1 << index);

        SetColor(attrObjs[index], !filter);
    }

    private void SetTypeFilter(int index)
    {
        bool filter = (sort.TypeFilter & (1 << index)) > 0;

        if (filter)
            sort.TypeFilter &= ~(1 << index);
        else
            sort.TypeFilter |= (1 << index);

        SetColor(typeObjs[index], !filter);
    }

    private void SetAbilityFilter(int index)
    {
        // index -> abilityGroup
        var abilityGroup = (Defs.AbilityGroup)indexToAbilityGroup[index];

        bool filter = sort.NewAbilityFilter.IsEnable((int)abilityGroup);
        if (filter)
        {
            sort.NewAbilityFilter.Off((int)abilityGroup);
        }
        else
        {
            sort.NewAbilityFilter.On((int)abilityGroup);
        }

        SetColor(abilityObjs[index], !filter);
    }

    private void SetRarityFilter(int index)
    {
        bool filter = (sort.RarityFilter & (1 << index)) > 0;

        if (filter)
            sort.RarityFilter &= ~(1 << index);
        else
            sort.RarityFilter |= (1 << index);

        SetColor(rarityObjs[index], !filter);
    }

    private void SetBadgeFilter(int badgeId)
    {
        var filter = sort.BadgeFilter.Contains(badgeId);

        if (filter)
        {
            sort.BadgeFilter.Remove(badgeId);
        }
        else
        {
            sort.BadgeFilter.Add(badgeId);
        }

        // Badges without a button still toggle in the model but have nothing to repaint.
        if (badgeObjs.ContainsKey(badgeId))
        {
            SetColor(badgeObjs[badgeId], !filter);
        }
    }

    private void TriggerBadge(int badgeId)
    {
        SetBadgeFilter(badgeId);
    }

    private void SetTypeConditonButton(bool isAnd)
    {
        // AND shows the button off with the label at x = 16, and OR shows it on with the label at
        // x = −20; the choice is also written to the model.
        if (isAnd)
        {
            typeAndOrButton.Off();
            typeAndOrLabel.Text = StringUtility.AND;
            typeAndOrLabel.gameObject.transform.localPosition = new Vector3(16f, 0f, -1f);
        }
        else
        {
            typeAndOrButton.On();
            typeAndOrLabel.Text = StringUtility.OR;
            typeAndOrLabel.gameObject.transform.localPosition = new Vector3(-20f, 0f, -1f);
        }
        sort.IsTypeFilterAnd = isAnd;
    }

    private void TriggerTypeAnd()
    {
        SetTypeConditonButton(true);
    }

    private void TriggerTypeOr()
    {
        SetTypeConditonButton(false);
    }

    private void SetAbilityConditonButton(bool isAnd)
    {
		if (isAnd)
        {
            abilityAndOrButton.Off();
            abilityAndOrLabel.Text = StringUtility.AND;
            abilityAndOrLabel.gameObject.transform.localPosition = new Vector3(16f, 0f, -1f);
        }
        else
        {
            abilityAndOrButton.On();
            abilityAndOrLabel.Text = StringUtility.OR;
            abilityAndOrLabel.gameObject.transform.localPosition = new Vector3(-20f, 0f, -1f);
        }
        sort.IsAbilityFilterAnd = isAnd;
    }

    private void TriggerAbilityAnd()
    {
        SetAbilityConditonButton(true);
    }

    private void TriggerAbilityOr()
    {
        SetAbilityConditonButton(false);
    }

    private void SetBadgeConditonButton(bool isAnd)
    {
        if (isAnd)
        {
            badgeAndOrButton.Off();
            badgeAndOrLabel.Text = StringUtility.AND;
            badgeAndOrLabel.gameObject.transform.localPosition = new Vector3(16f, 0f, -1f);
        }
        else
        {
            badgeAndOrButton.On();
            badgeAndOrLabel.Text = StringUtility.OR;
            badgeAndOrLabel.gameObject.transform.localPosition = new Vector3(-20f, 0f, -1f);
        }
        sort.IsBadgeFilterAnd = isAnd;
    }

    private void TriggerBadgeAnd()
    {
        SetBadgeConditonButton(true);
    }

    private void TriggerBadgeOr()
    {
        SetBadgeConditonButton(false);
    }

    private void SetRegisterButton(bool excludeUnregistered)
    {
        // Repaints the album toggle only; the model's flag is set through OnExcludeUnregistered
        // and OnIncludeUnregistered, the callbacks passed in Setup.
        registerButton.SetButton(excludeUnregistered);
    }

    private void OnExcludeUnregistered()
    {
        sort.IsExcludeUnregistered = true;
    }

    private void OnIncludeUnregistered()
    {
        sort.IsExcludeUnregistered = false;
    }

    private bool IsNgAbilityGroup(Defs.AbilityGroup abilityGroup)
    {
        // Linear check against NgAbilityGroups, which holds one entry.
        foreach (var ng in NgAbilityGroups)
        {
            if (ng == abilityGroup)
            {
                return true;
            }
        }
        return false;
    }
}

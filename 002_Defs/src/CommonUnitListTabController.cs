/*
 * Manages a strip of up to four filter tab buttons. SetupTab assigns a filter to each slot and
 * hides the buttons it does not need, and SetActiveTab marks the chosen tab by disabling its
 * button. Tab presses are forwarded through OnTabSelected except while the tutorial plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonUnitListTabController : MonoBehaviour
{
	public const float Height = 43f;

	[SerializeField]
	private GameObject[] tabObjs;

	private tk2dUIButton[] tabButtons;

	/// <summary>
	/// Fixed at four slots; slots past the end of the supplied list hold FilterTab.None.
	/// </summary>
	private SortUtility.FilterTab[] tabs = new SortUtility.FilterTab[4];

	private int activeTab = -1;

	public event Action<int> OnTabSelected;

	public SortUtility.FilterTab[] Tabs => tabs;

	public int ActiveTabIndex => activeTab;

	public SortUtility.FilterTab ActiveTab => tabs[activeTab];

	public void SetupTab(IList<SortUtility.FilterTab> tabs_)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (i < tabs_.Count)
			{
				tabs[i] = tabs_[i];
				SetButtonSprite(i, tabs[i]);
			}
			else
			{
				tabs[i] = SortUtility.FilterTab.None;
				tabButtons[i].gameObject.SetActive(false);
			}
		}
		SetActiveTab(0);
	}

	/// <summary>
	/// The active tab is the disabled button, whose disable sprite is the active-tab art set in
	/// SetButtonSprite. The previous active button is re-enabled first. Returns the new tab's
	/// filter.
	/// </summary>
	public SortUtility.FilterTab SetActiveTab(int activeTab_)
	{
		if (activeTab != -1)
		{
			tabButtons[activeTab].Disable = false;
		}
		activeTab = activeTab_;
		tabButtons[activeTab].Disable = true;
		return tabs[activeTab];
	}

	private void Awake()
	{
		tabButtons = new tk2dUIButton[tabObjs.Length];
		for (int i = 0; i < tabObjs.Length; i++)
		{
			tabButtons[i] = tabObjs[i].GetComponent<tk2dUIButton>();
		}
	}

	/// <summary>
	/// Falls back to the first tab if nothing activated a tab before Start.
	/// </summary>
	private void Start()
	{
		if (activeTab == -1)
		{
			SetActiveTab(0);
		}
	}

	private void TriggerTab(int index)
	{
		if (!GameManager.Instance.IsPlayTutorial && this.OnTabSelected != null)
		{
			this.OnTabSelected(index);
		}
	}

	private void SetButtonSprite(int index, SortUtility.FilterTab tab)
	{
		// The FilterTab value indexes the sprite-name arrays directly.
		tabButtons[index].buttonEnableSprite = SortUtility.InactiveFilterTabSpriteNames[(int)tab];
		tabButtons[index].buttonDisableSprite = SortUtility.ActiveFilterTabSpriteNames[(int)tab];
		tabButtons[index].UpdateSpriteIds();
	}
}

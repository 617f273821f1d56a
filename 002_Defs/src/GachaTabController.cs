/*
 * Manages a row of tab objects. Awake caches each tab's cutin, button, local position, sprite and
 * original sprite collection into parallel arrays indexed by tab. Show slides every tab up from
 * below with staggered delays, raising the active one, and gives tabs from index 2 onward sprites
 * from gacha data, falling back to the cached collection. Hide restores the cached positions and
 * slides the tabs out. SetTabTypes must run before Show, which indexes tabTypes, and EnableTabs
 * relies on activeTab set by Show or SetActiveTab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaTabController : MonoBehaviour
{
	[SerializeField]
	public GameObject[] tabObjs;

	/// <summary>
	/// Parallel arrays of length tabCount, filled in Awake; every tab object needs these
	/// components, since the sprite's collection is read right away.
	/// </summary>
	private CutinController[] cutins;

	private tk2dUIButton[] buttons;

	private Vector3[] originalPositions;

	private tk2dSprite[] sprites;

	private tk2dSpriteCollectionData[] originalSpriteCollections;

	private int activeTab;

	private int tabCount;

	private IList<GameUtility.GachaTabType> tabTypes;

	/// <summary>
	/// Added to the active tab's rest position in Show, so it sits 10 units higher.
	/// </summary>
	private static readonly Vector3 ActiveTabOffset = new Vector3(0f, 10f, 0f);

	private void Awake()
	{
		this.tabCount = this.tabObjs.Length;
		this.cutins = new CutinController[this.tabCount];
		this.buttons = new tk2dUIButton[this.tabCount];
		this.originalPositions = new Vector3[this.tabCount];
		this.sprites = new tk2dSprite[this.tabCount];
		this.originalSpriteCollections = new tk2dSpriteCollectionData[this.tabCount];
		for (int i = 0; i < this.tabCount; i++)
		{
			this.cutins[i] = this.tabObjs[i].GetComponent<CutinController>();
			this.buttons[i] = this.tabObjs[i].GetComponent<tk2dUIButton>();
			this.originalPositions[i] = this.tabObjs[i].transform.localPosition;
			this.sprites[i] = this.tabObjs[i].GetComponent<tk2dSprite>();
			this.originalSpriteCollections[i] = this.sprites[i].Collection;
		}
	}

	public void SetTabTypes(IList<GameUtility.GachaTabType> tabTypes_)
	{
		this.tabTypes = tabTypes_;
	}

	public void Show(int _activeTab, Action whenEnd)
	{
		this.SetActiveTab(_activeTab);
		UnityUtility.Active(base.gameObject);
		// Tabs 0 and 1 keep their original sprites; tabTypes needs at least tabCount entries.
		for (int i = 2; i < this.tabCount; i++)
		{
			this.SetAssetBundleSprite(i, this.tabTypes[i]);
		}
		Vector3 hiddenPosition = new Vector3(0f, -200f, 0f);
		float duration = 0.2f;
		for (int j = 0; j < this.cutins.Length; j++)
		{
			// Copied per iteration so each callback sees its own index rather than the shared loop
			// variable.
			int index = j;
			// With activeTab 1, tab 1 ends at its OriginalPosition plus (0, 10, 0) and the others
			// at OriginalPosition.
			Vector3 originalPos = (j != this.activeTab) ? this.cutins[j].OriginalPosition : (this.cutins[j].OriginalPosition + GachaTabController.ActiveTabOffset);
			this.cutins[j].StartCutin(hiddenPosition, originalPos, duration, delegate
			{
				// whenEnd is called only from the last tab's callback, whose delay is largest:
				// with 4 tabs it starts at 0.15s.
				if (index == this.cutins.Length - 1 && whenEnd != null)
				{
					whenEnd();
				}
			}, j * 0.05f);
		}
	}

	public void Hide(Action whenEnd)
	{
		Vector3 hiddenPosition = new Vector3(0f, -200f, 0f);
		float duration = 0.2f;
		for (int i = 0; i < this.cutins.Length; i++)
		{
			int index = i;
			// Resets any z shift from EnableTabs before the slide out.
			this.tabObjs[i].transform.localPosition = this.originalPositions[i];
			this.cutins[i].StartCutout(hiddenPosition, duration, delegate
			{
				if (index == this.cutins.Length - 1 && whenEnd != null)
				{
					whenEnd();
				}
			}, 0f);
		}
	}

	private void SetAssetBundleSprite(int index, GameUtility.GachaTabType tabType)
	{
		// A null collection, a missing sprite name or any thrown exception all lead to
		// SetDefaultSprite.
		tk2dSprite tk2dSprite = this.sprites[index];
		try
		{
			int gachaAVer = UserManager.Instance.GetGachaAVer(tabType);
			tk2dSpriteCollectionData gachaData = CommonFactory.Instance.GetGachaData(GameUtility.GachaTabTypeToGachaId(tabType), gachaAVer);
			if (gachaData != null)
			{
				string gachaTab = SpriteNameHelper.GetGachaTab(tabType, this.tabCount, true);
				int spriteIdByName = gachaData.GetSpriteIdByName(gachaTab, -1);
				if (spriteIdByName < 0)
				{
					this.SetDefaultSprite(index, tabType);
				}
				else
				{
					tk2dSprite.SetSprite(gachaData, spriteIdByName);
				}
			}
			else
			{
				this.SetDefaultSprite(index, tabType);
			}
		}
		catch (Exception)
		{
			this.SetDefaultSprite(index, tabType);
		}
	}

	private void SetDefaultSprite(int index, GameUtility.GachaTabType tabType)
	{
		this.sprites[index].SetSprite(this.originalSpriteCollections[index], SpriteNameHelper.GetGachaTab(tabType, this.tabCount, false));
	}

	public void SetActiveTab(int _activeTab)
	{
		this.activeTab = _activeTab;
	}

	public void TabActiveAnimation(int tab)
	{
		this.cutins[tab].StartCutout(GachaTabController.ActiveTabOffset, 0.1f, null, 0f);
	}

	public void TabDisactiveAnimation(int tab)
	{
		this.cutins[tab].StartCutin(GachaTabController.ActiveTabOffset, 0.1f, null, 0f);
	}

	public void EnableTabs()
	{
		for (int i = 0; i < this.tabObjs.Length; i++)
		{
			Vector3 localPosition = this.tabObjs[i].transform.localPosition;
			if (i == this.activeTab)
			{
				// The active tab's z drops 0.1 below its rest value and its button is disabled,
				// while every other tab returns to its rest z with its button enabled.
				localPosition.z = this.originalPositions[i].z - 0.1f;
				this.buttons[i].Disable = true;
			}
			else
			{
				localPosition.z = this.originalPositions[i].z;
				this.buttons[i].Disable = false;
			}
			this.tabObjs[i].transform.localPosition = localPosition;
		}
	}

	public void DisableAllTab()
	{
		for (int i = 0; i < this.tabObjs.Length; i++)
		{
			this.buttons[i].Disable = true;
		}
	}
}

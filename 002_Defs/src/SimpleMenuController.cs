/*
 * Drives a menu of item objects through the UISlideAnimController on the same object. Setup first
 * calls Init, which registers the cells and hides them without animation. It then activates and
 * fills one item per description and deactivates the rest. Show and Hide slide the menu, with
 * animation optional. Awake must run before Init or Setup, because it caches the slide controller
 * and the item controllers.
 */
using UnityEngine;

using System;

public class SimpleMenuController : MonoBehaviour {
	UISlideAnimController mSlideAnimController;

	public GameObject[] menuItemsObj;
	MenuItemController[] menuItems;

	public MenuItemController[] MenuItems {
		get {
			return menuItems;
		}
	}

	void Awake() {
		menuItems = new MenuItemController[menuItemsObj.Length];
		for(int i = 0; i < menuItemsObj.Length; ++i) {
			menuItems[i] = menuItemsObj[i].GetComponent<MenuItemController>();
		}
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}

	public void Init()
	{
		mSlideAnimController.SetCell(menuItemsObj);
		mSlideAnimController.Hide(0, false, null);
	}

	public void Setup(MenuItemDescription[] descs) {
		Init ();

		for(int i = 0; i < menuItems.Length; i++) {
			// With five items and three descriptions, items 0 to 2 are shown and items 3 and 4 are
			// hidden. Descriptions beyond the item count are ignored.
			if(i < descs.Length) {
				menuItemsObj[i].SetActive(true);
				menuItems[i].Setup(descs[i]);
			}
			else {
				menuItemsObj[i].SetActive(false);
			}
		}
	}

	public void Show(bool animated, Action whenEnd)
	{
		mSlideAnimController.Show (0, animated, whenEnd);
	}

	public void Hide(bool animated, Action whenEnd)
	{
		mSlideAnimController.Hide (0, animated, whenEnd);
	}
}

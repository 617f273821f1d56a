/*
 * Drives a CommonMenuListViewController through plain callbacks. Create builds an instance and
 * registers it with the controller, and callers then assign the public Action and Func fields. The
 * forwarding methods run the list, and the controller calls back into the On* methods, each of
 * which invokes its matching field only if that field is set. AddList with a MenuItemDescription
 * builds a standard menu item and marks the list as using menu items, so later touches also reach
 * that item's own controller.
 */
using System;
using UnityEngine;

public class CommonMenuListViewDelegate
{
	public Action<ContentsHeaderViewController> onCreateHeader = null;
	public Action onCreateItems = null;
	public Action<GameObject> onCellTouch = null;
	public Action onFinishShowAnimation = null;
	public Action onFinishHideAnimation = null;
	public Func<bool> isAnimation = null;

	private CommonMenuListViewController commonListView = null;
	private bool usingMenuItem = false;

	/// <summary>
	/// Private so that instances come only from Create; calling Setup here registers this object as
	/// the controller's delegate and sets the row height before any Initialize.
	/// </summary>
	private CommonMenuListViewDelegate(CommonMenuListViewController ctrl, float itemHeight)
	{
		this.commonListView = ctrl;
		ctrl.Setup(this, itemHeight);
	}

	public static CommonMenuListViewDelegate Create(CommonMenuListViewController ctrl, float itemHeight)
	{
		return new CommonMenuListViewDelegate(ctrl, itemHeight);
	}

	public bool Initialize(bool animated)
	{
		return commonListView.Initialize(animated);
	}

	public void Finish(bool animated)
	{
		commonListView.Finish(animated);
	}

	public void Recreate(bool gotoTop)
	{
		commonListView.Recreate(gotoTop);
	}

	public void AddList(UIScrollCellController cell)
	{
		commonListView.AddList(cell);
	}

	public void GoToIndex(int index, bool animated)
	{
		commonListView.GoToIndex(index, animated);
	}

	public Camera GetListCamera()
	{
		return commonListView.GetListCamera();
	}

	/// <summary>
	/// Builds a menu item from the factory, fills it from the description, carries its disabled
	/// flag onto the scroll cell, and adds that cell to the list.
	/// </summary>
	public void AddList(MenuItemDescription info)
	{
		var listItemObj = MenuFactory.Instance.CreateEtcMenuItem();
		var mic = listItemObj.GetComponent<MenuItemController>();
		mic.Setup(info);

		var itemCtrl = listItemObj.GetComponent<UIScrollCellController>();
		itemCtrl.Disabled = info.disabled;
		AddList(itemCtrl);

		usingMenuItem = true;
	}

	public void OnCreateHeader(ContentsHeaderViewController ctrl)
	{
		if (onCreateHeader != null)
		{
			onCreateHeader(ctrl);
		}
	}

	public void OnCreateItems()
	{
		if (onCreateItems != null)
		{
			onCreateItems();
		}
	}

	public void OnCellTouch(GameObject obj)
	{
		// Once any menu item has been added, each touched cell is checked for a
		// MenuItemController; that controller is notified first, before onCellTouch. Cells without
		// one are skipped silently.
		if (usingMenuItem)
		{
			var mic = obj.GetComponent<MenuItemController>();
			if (mic != null)
			{
				mic.OnTouch();
			}
		}

		if (onCellTouch != null)
		{
			onCellTouch(obj);
		}
	}

	public void OnFinishShowAnimation()
	{
		if (onFinishShowAnimation != null)
		{
			onFinishShowAnimation();
		}
	}

	public void OnFinishHideAnimation()
	{
		if (onFinishHideAnimation != null)
		{
			onFinishHideAnimation();
		}
	}

	public bool IsAnimation()
	{
		// An unset isAnimation counts as not animating, so touches and scroll messages are allowed
		// through.
		if (isAnimation != null)
		{
			return isAnimation();
		}
		return false;
	}
}

/*
 * Connects caller code to one UnitCommonListViewController. Commands such as Initialize, Sort and
 * Truncate go straight to the view, and events from the view reach public delegate fields that the
 * caller assigns. Create is the only way to build it. Construction calls the view's Setup right
 * away, so the view knows this delegate before its Initialize runs. Event wrappers other than
 * OnTabChanged do nothing when their field is unset. In that case the CanTruncate and IsAnimation
 * queries return false.
 */
using System;
using System.Collections.Generic;
using Ext;
using UnityEngine;

public class UnitCommonListViewDelegate
{
	UnitCommonListViewController unitCommonListView;
	
	/// <summary>
	/// Setup uses the view's cached components, so the view's Awake must already have run.
	/// </summary>
	private UnitCommonListViewDelegate(UnitCommonListViewController ctrl, SortUtility.SortType sortType, SortUtility.SortPlace sortPlace, IComparer<UIScrollCellModel> comparer, IList<SortUtility.FilterTab> tabs)
	{
		unitCommonListView = ctrl;
		ctrl.Setup(this, sortType, sortPlace, comparer, tabs);
	}
	
	public static UnitCommonListViewDelegate Create(UnitCommonListViewController ctrl, SortUtility.SortType sortType, SortUtility.SortPlace sortPlace, IComparer<UIScrollCellModel> comparer, IList<SortUtility.FilterTab> tabs)
	{
		return new UnitCommonListViewDelegate(ctrl, sortType, sortPlace, comparer, tabs);
	}
	
	public void Initialize( bool animated )
	{
		unitCommonListView.Initialize( animated );
	}
	
	public void Finish( bool animated )
	{
		unitCommonListView.Finish( animated );
	}
	
	public void Truncate()
	{
		unitCommonListView.Truncate();
	}

	public void Recreate(bool gotoTop)
	{
		unitCommonListView.Recreate(gotoTop);
	}

	public void AddList(UnitCellModel obj)
	{
		unitCommonListView.AddList(obj);
	}
	
	/// <summary>
	/// Raised on every Initialize, after the first build or the refresh but before the show
	/// animation starts.
	/// </summary>
	public System.Action beforeInitialize = null;
	public void BeforeInitialize()
	{
		if ( beforeInitialize != null )
		{
			beforeInitialize();
		}
	}

	public Action<ContentsHeaderViewController> onCreateHeader = null;
	public void OnCreateHeader(ContentsHeaderViewController ctrl)
	{
		if ( onCreateHeader != null )
		{
			onCreateHeader(ctrl);
		}
	}
	
	/// <summary>
	/// Raised after the scroll list is reset, either on the first Initialize or by Recreate.
	/// </summary>
	public System.Action onCreateUnits = null;
	public void OnCreateUnits()
	{
		if ( onCreateUnits != null )
		{
			onCreateUnits();
		}
	}
	
	/// <summary>
	/// Raised from the view's OnDestroy for each remaining cell, but not while the application is
	/// quitting.
	/// </summary>
	public Action<UnitCellModel> onDestroyUnit = null;
	public void OnDestroyUnit( UnitCellModel obj )
	{
		if ( onDestroyUnit != null )
		{
			onDestroyUnit( obj );
		}
	}
	
	public Action<GameObject> onCellTouch = null;
	public void OnCellTouch( GameObject obj )
	{
		if ( onCellTouch != null )
		{
			onCellTouch( obj );
		}
	}
	
	public System.Action onFinishShowAnimation = null;
	public void OnFinishShowAnimation()
	{
		if ( onFinishShowAnimation != null )
		{
			onFinishShowAnimation();
		}
	}
	
	public System.Action onFinishHideAnimation = null;
	public void OnFinishHideAnimation()
	{
		if ( onFinishHideAnimation != null )
		{
			onFinishHideAnimation();
		}
	}

	public System.Action onSort = null;
	public void OnSort()
	{
		if(onSort != null)
		{
			onSort();
		}
	}
	
	public void Sort(SortUtility.SortType sortType, IComparer<UIScrollCellModel> comparer)
	{
		unitCommonListView.Sort(sortType, comparer);
	}

	/// <summary>
	/// Unlike Sort, a range sort also jumps the list to the top without animation.
	/// </summary>
	public void SortRange(int index, int count, SortUtility.SortType sortType, IComparer<UIScrollCellModel> comparer)
	{
		unitCommonListView.SortRange(index, count, sortType, comparer);
		unitCommonListView.Top(false, false);
	}

	public void ReSort()
	{
		unitCommonListView.ReSort();
	}

	public void ReSortRange(int index, int count)
	{
		unitCommonListView.ReSortRange(index, count);
	}

	public System.Action<UnitCellModel> onModified = null;
	public void OnModified( UnitCellModel obj )
	{
		if ( onModified != null )
		{
			onModified( obj );
		}
	}

	/// <summary>
	/// The view's Truncate asks this for each cell. With no function set, every cell is kept.
	/// </summary>
	public System.Func<UnitCellModel, bool> canTruncate = null;
	public bool CanTruncate( UnitCellModel obj )
	{
		if ( canTruncate != null )
		{
			return canTruncate( obj );
		}
		return false;
	}

	public System.Action<UnitCellModel> onRemoved = null;
	public void OnRemoved( UnitCellModel obj )
	{
		if ( onRemoved != null )
		{
			onRemoved( obj );
		}
	}

	public void ForEach( Action<UnitCellModel> action )
	{
		unitCommonListView.ForEach(action);
	}

	/// <summary>
	/// While this returns true, the view ignores cell touches, tabs and header buttons.
	/// </summary>
	public System.Func<bool> isAnimation = null;
	public bool IsAnimation()
	{
		if ( isAnimation != null )
		{
			return isAnimation();
		}
		return false;
	}

	/// <summary>
	/// Receives the filter of the newly active tab, after the tab bar has switched.
	/// </summary>
	public Action<SortUtility.FilterTab> onTabChanged;

	public void OnTabChanged(SortUtility.FilterTab filterTab)
	{
		onTabChanged.SafeInvoke(filterTab);
	}

	public bool BackMessage()
	{
		return unitCommonListView.BackMessage();
	}
}

/*
 * Holds at most one unit detail view, created through MenuFactory under a given parent. Each Open
 * variant does nothing while a view exists; otherwise it builds a view, calls Setup with its own
 * set of display flags and shows it, storing the closed callback. Back presses go to the view,
 * which hides itself and then calls Close; Close destroys the view, runs the callback and clears
 * the reference, so isOpen becomes false again.
 */
using System;
using Ext;
using UnityEngine;

public class UnitDetailViewDelegate
{
	private static readonly string TAG = "UnitDetailViewDelegate";

	private UnitDetailViewController unitDetailView;

	private Transform parent;

	private Action whenClosed;

	/// <summary>
	/// Remembered from the last Open and reused when BackMessage hides the view.
	/// </summary>
	private bool animated = true;

	public bool isOpen
	{
		get
		{
			return unitDetailView != null;
		}
	}

	public UnitDetailViewDelegate(Transform parent_)
	{
		SetParent(parent_);
	}

	public bool IsAnimation()
	{
		return unitDetailView != null && unitDetailView.IsAnimation();
	}

	private void SetParent(Transform parent_)
	{
		parent = parent_;
	}

	/// <summary>
	/// Flags: not master, owned count shown, max level not shown, awakened side per awakenPref.
	/// ShowDetailViewCallBack does nothing.
	/// </summary>
	public void Open(UnitModel model, Action _whenClosed, bool _animated = true, bool awakenPref = false)
	{
		// Every open and close locks this same object; the null check turns a second Open into a
		// no-op.
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				animated = _animated;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				unitDetailView.Setup(model, false, true, false, awakenPref);
				unitDetailView.Show(0, animated, ShowDetailViewCallBack);
				whenClosed = _whenClosed;
			}
		}
	}

	/// <summary>
	/// Unlike the other Open, this overload passes _whenOpend to Show as its completion callback
	/// and never starts on the awakened side.
	/// </summary>
	public void Open(UnitModel model, Action _whenOpend, Action _whenClosed, bool _animated = true)
	{
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				animated = _animated;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				unitDetailView.Setup(model, false, true, false, false);
				unitDetailView.Show(0, animated, _whenOpend);
				whenClosed = _whenClosed;
			}
		}
	}

	/// <summary>
	/// Same as Open, but the owned count is hidden.
	/// </summary>
	public void OpenWithoutOwendCount(UnitModel model, Action _whenClosed, bool _animated = true)
	{
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				animated = _animated;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				unitDetailView.Setup(model, false, false, false, false);
				unitDetailView.Show(0, animated, ShowDetailViewCallBack);
				whenClosed = _whenClosed;
			}
		}
	}

	/// <summary>
	/// Same as Open, but the maximum level is shown.
	/// </summary>
	public void OpenWithMaxLv(UnitModel model, Action _whenClosed, bool _animated = true)
	{
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				animated = _animated;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				unitDetailView.Setup(model, false, true, true, false);
				unitDetailView.Show(0, animated, ShowDetailViewCallBack);
				whenClosed = _whenClosed;
			}
		}
	}

	/// <summary>
	/// Builds a unit model from master data with the given SLv and shows it as master, with max
	/// level shown.
	/// </summary>
	public void OpenMaster(UnitMasterModel model, int slv, Action _whenClosed, bool _animated = true, bool awakenPref = false)
	{
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				animated = _animated;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				UnitModel unitModel = UnitModel.GetUnitModel(model);
				unitModel.SLv = slv;
				unitDetailView.Setup(unitModel, true, true, true, awakenPref);
				unitDetailView.Show(0, animated, ShowDetailViewCallBack);
				whenClosed = _whenClosed;
			}
		}
	}

	/// <summary>
	/// Always animated, with no closed callback; owned count hidden and max level shown.
	/// </summary>
	public void OpenFromGachaList(int unitId)
	{
		lock (this)
		{
			if (!(unitDetailView != null))
			{
				UnitMasterModel unit = MasterManager.Instance.GetUnit(unitId);
				animated = true;
				GameObject viewObj = MenuFactory.Instance.CreateUnitDetailView();
				viewObj.transform.parent = parent;
				viewObj.transform.localPosition = Vector3.zero;
				unitDetailView = viewObj.GetComponent<UnitDetailViewController>();
				UnitModel unitModel = UnitModel.GetUnitModel(unit);
				unitDetailView.Setup(unitModel, true, false, true, false);
				unitDetailView.Show(0, animated, ShowDetailViewCallBack);
				whenClosed = null;
			}
		}
	}

	/// <summary>
	/// The reference is cleared after the callback runs, so isOpen is still true inside whenClosed.
	/// </summary>
	public void Close()
	{
		lock (this)
		{
			if (!(unitDetailView == null))
			{
				MenuFactory.Instance.DestroyUnitDetailView(unitDetailView.gameObject);
				whenClosed.SafeInvoke();
				unitDetailView = null;
			}
		}
	}

	private void ShowDetailViewCallBack()
	{
	}

	/// <summary>
	/// Returns true only when no view is open, leaving the back press to the caller; while a view
	/// exists it returns false, even when the press is dropped during an animation.
	/// </summary>
	public bool BackMessage()
	{
		if (unitDetailView != null)
		{
			if (!unitDetailView.IsAnimation())
			{
				unitDetailView.BackMessage(animated, Close);
			}
			return false;
		}
		return true;
	}

	private void HideMessage()
	{
		lock (this)
		{
			BackMessage();
		}
	}

	/// <summary>
	/// Forwarded only while a view is open; otherwise nothing happens.
	/// </summary>
	public void SwitchDispMaxStatus()
	{
		if (unitDetailView != null)
		{
			unitDetailView.SwitchMaxStatus();
		}
	}

	public void SetLeaderSkillTab()
	{
		if (unitDetailView != null)
		{
			unitDetailView.SetLeaderSkillTab();
		}
	}
}

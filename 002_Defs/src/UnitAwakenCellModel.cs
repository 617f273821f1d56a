/*
 * Shows one unit in the awakening selection list. Active creates the common unit cell on first use
 * and marks it for refresh. OnModified then sets the favorite flag, the sort-dependent label and
 * the badges, and enables the cell only when the unit is at max level, the awakenable callback
 * accepts its uid and the unit passes the sort filter.
 */
using UnityEngine;

public class UnitAwakenCellModel : UnitCellModel
{
	/// <summary>
	/// Comes from Setup and is called without a null check, so it must be set before OnModified
	/// runs with a live view.
	/// </summary>
	System.Func<int, bool> awakenable;

	public UnitAwakenCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateCommonUnitCell();
			var ctrl = obj.GetComponent<CommonUnitCellController>();
			if (ctrl != null)
			{
				ctrl.Setup(unitModel, true);
				onModified = true;
			}
			else
			{
				Debug.LogError ("CommonUnitCellController not found");
			}
			
			Controller = obj.GetComponent<UIScrollCellController>();
		}
		
		base.Active();
		
		if (onModified)
		{
			OnModified();
		}
	}
	
	public void Setup(UnitModel _model, System.Func<int, bool> _awakenable, SortUtility.SortPlace _place)
	{
		unitModel = _model;
		awakenable = _awakenable;
		sortPlace = _place;
	}
	
	public override bool CanTruncate()
	{
		// Truncation is allowed only while an evolution request exists and already holds this
		// unit's uid.
		EvolutionRequestParams evo = MenuManager.Instance.EvolutionRequest;
		if (evo == null)
		{
			return false;
		}
		return evo.HasUid(unitModel.Uid);
	}
	
	public override void OnModified()
	{
		onModified = true;
		
		if (Controller != null)
		{
			unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitCell.unitModel.Uid);
            var sort = MenuManager.Instance.GetSort(sortPlace);
            GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitCell.unitModel);
			unitCell.Disabled = !unitCell.unitModel.IsMaxLv || !awakenable(unitCell.unitModel.Uid)|| !SortUtility.IsFiltered(unitCell.unitModel, sortPlace);
            unitCell.UpdateBadges();
			onModified = false;
		}
	}
}

/*
 * Shows one unit in the evolution selection list. Active creates the common cell on first use and
 * flags it for refresh. OnModified sets the favorite flag, label and badges, and disables the cell
 * unless the unit is at max level, canEvolute accepts its uid and the unit passes the sort filter.
 */
using UnityEngine;

public class UnitEvolutionCellModel : UnitCellModel
{
	/// <summary>
	/// OnModified calls this without a null check, so Setup must supply it before the view is
	/// refreshed.
	/// </summary>
	System.Func<int, bool> canEvolute;

	public UnitEvolutionCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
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
		}
		
		base.Active();
		
		if (onModified)
		{
			OnModified();
		}
	}
	
	public void Setup(UnitModel _model, System.Func<int, bool> _canEvolute, SortUtility.SortPlace _place)
	{
		unitModel = _model;
		canEvolute = _canEvolute;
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
			unitCell.Disabled = !unitCell.unitModel.IsMaxLv || !canEvolute(unitCell.unitModel.Uid)|| !SortUtility.IsFiltered(unitCell.unitModel, sortPlace);
            unitCell.UpdateBadges();
			onModified = false;
		}
	}
}

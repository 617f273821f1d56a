/*
 * Shows one unit in the unit box list. Active builds the common cell on first use and labels and
 * filters it at once. OnModified repeats that refresh later, adds the favorite flag and badges,
 * and clears the pending flag only once a view exists.
 */
using UnityEngine;

public class UnitBoxCellModel : UnitCellModel
{
	public UnitBoxCellModel()
	{
	}
	
	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateCommonUnitCell();
			unitCell = obj.GetComponent<CommonUnitCellController>();
			if (unitCell != null)
			{
				unitCell.Setup(unitModel, true);
				var sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitModel);
				// A unit that fails the current sort filter is marked disabled.
				unitCell.Disabled = !SortUtility.IsFiltered(unitCell.unitModel, sortPlace);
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
	
	public void Setup(UnitModel _model, SortUtility.SortPlace _place)
	{
		unitModel = _model;
		sortPlace = _place;
	}

	public override void OnModified()
	{
		onModified = true;
		
		if (Controller != null)
		{
			if (unitCell != null)
			{
				unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitCell.unitModel.Uid);
                var sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitCell.unitModel);
				unitCell.Disabled = !SortUtility.IsFiltered(unitCell.unitModel, sortPlace);
                unitCell.UpdateBadges();
			}

			onModified = false;
		}
	}
}

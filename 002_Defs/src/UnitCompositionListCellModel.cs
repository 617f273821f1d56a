/*
 * Shows one unit in the composition result list. Active builds the common cell on first use and
 * flags it for refresh, and OnModified applies the favorite flag, the label, the sort-filter
 * disabled state and the badges.
 */
using UnityEngine;

public class UnitCompositionListCellModel : UnitCellModel
{
	public UnitCompositionListCellModel()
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
				// The flag is set only after a successful setup, so the OnModified call that
				// follows fills the label.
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
        	unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitCell.unitModel.Uid);
            var sort = MenuManager.Instance.GetSort(sortPlace);
            GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitCell.unitModel);
			unitCell.Disabled = !SortUtility.IsFiltered(unitCell.unitModel, sortPlace);
            unitCell.UpdateBadges();
			onModified = false;
		}
	}

	public override bool CanTruncate()
	{
		// The cell may be truncated once the user no longer owns a unit with this uid.
		return !(UserManager.Instance.HasUnit (unitModel.Uid));
	}
}

/*
 * Shows one unit for deck selection. Setup keeps a separate uid next to the model. Active builds
 * the cell with deck styling, label and decked and exploring marks, then always flags a refresh.
 * OnModified disables units that are decked, exploring or filtered out.
 */
using UnityEngine;

public class UnitSelectCellModel : UnitCellModel
{
	int uid;

	public UnitSelectCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateCommonUnitCell();
			var itemCtrl = obj.GetComponent<CommonUnitCellController>();
			if (itemCtrl != null)
			{
				itemCtrl.SetupDeck(unitModel, true);
				var sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(itemCtrl.Label, sort.SortTypes, unitModel);
                itemCtrl.DeckedMark = UserManager.Instance.IsDecked(unitModel.Uid);
                itemCtrl.ExploreMark = MenuManager.Instance.IsExploring(uid);
				itemCtrl.ResetDeckedBlinker();
			}
			else
			{
				Debug.LogError ("CommonUnitCellController not found");
			}

			Controller = obj.GetComponent<UIScrollCellController>();
			onModified = true;
		}

		base.Active();
		
		if (onModified)
		{
			OnModified();
		}
	}

	/// <summary>
	/// The uid is stored apart from the model and is used only for the exploring lookup in Active.
	/// </summary>
	public void Setup(int _uid, UnitModel _model, SortUtility.SortPlace place)
	{
		uid = _uid;
		unitModel = _model;
		sortPlace = place;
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
				// Example: a unit that is in a deck is disabled even when it passes the sort
				// filter.
				unitCell.Disabled = (unitCell.DeckedMark || unitCell.ExploreMark || !SortUtility.IsFiltered(unitCell.unitModel, sortPlace));
                unitCell.UpdateBadges();
			}

			onModified = false;
		}
	}
}

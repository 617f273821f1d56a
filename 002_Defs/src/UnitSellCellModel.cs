/*
 * Shows one unit in the sell list. Active builds the common cell, asserts that the controller
 * exists, wires the target and flags a refresh. OnModified then sets the favorite flag, label and
 * badges, and disables the cell when the unit is checked, a favorite, decked, exploring or
 * filtered out.
 */
using UnityEngine;

public class UnitSellCellModel : UnitCellModel
{
    public UnitSellCellModel()
    {
    }

    public override void Active()
    {
        if (Controller == null)
        {
            var obj = MenuFactory.Instance.CreateCommonUnitCell();
            CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
			GameUtility.Assert(ctrl != null, "UnitSellCellModel", "CommonUnitCellController not found!!");

			ctrl.Setup(unitModel, true);
			onModified = true;

            Controller = obj.GetComponent<UIScrollCellController>();
			Controller.targetObject = Target;
        }
        
        base.Active();
        
        if (onModified)
        {
            OnModified();
        }
    }
    
    public void Setup(UnitModel model_, GameObject target_, SortUtility.SortPlace place_)
    {
        unitModel = model_;
		target = target_;
		sortPlace = place_;
    }
    
    public override void OnModified()
    {
        onModified = true;
        
        if (Controller != null)
        {
            unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitCell.unitModel.Uid);
            var sort = MenuManager.Instance.GetSort(sortPlace);
            GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitCell.unitModel);
			// Favorite is refreshed just above, so a unit added to favorites is disabled on the
			// next refresh.
			unitCell.Disabled = (unitCell.Checked || unitCell.Favorite || unitCell.DeckedMark || unitCell.ExploreMark || !SortUtility.IsFiltered(unitCell.unitModel, sortPlace));
            unitCell.UpdateBadges();
            
            onModified = false;
        }
    }
}

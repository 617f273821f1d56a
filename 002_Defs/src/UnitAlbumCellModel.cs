/*
 * Album cell that builds its own common unit cell from a unit master model when first activated.
 * It disables that cell by unlock state, collection state and the current sort filter. Setup must
 * run first to supply the master model, parent, target and message. OnModified later refreshes the
 * same disabled state and sort label.
 */
using UnityEngine;

public class UnitAlbumCellModel : UnitCellModel
{
	public UnitAlbumCellModel()
	{
	}
	
	public override void Active()
	{
		// すでにコントローラが設定されている = 構築済みの場合は再構築を行わない
		if (Controller == null) {
			var obj = MenuFactory.Instance.CreateCommonUnitCell();
			unitCell = obj.GetComponent<CommonUnitCellController>();
			if (unitCell != null) {
				// Locked units show as unknown and are disabled when IsUnitFiltered is false;
				// unlocked units also need book status Geted to stay enabled.
				var unlocked = UnitUtility.IsUnitUnlocked(masterModel);
				var filtered = SortUtility.IsUnitFiltered(masterModel, sortPlace);
				if (!unlocked) {
					unitCell.SetupUnknown(masterModel);
					unitCell.Disabled = !filtered;
				}
				else {
					var bookStatus = UserManager.Instance.GetBookStatus(masterModel.id);
					unitCell.SetupMaster(masterModel, true);
					unitCell.Disabled = !((bookStatus == GameUtility.BookStatus.Geted) && filtered);
				}
				SortModel sort = MenuManager.Instance.GetSort(sortPlace);
				SortUtility.SetSortableUnitLabel(
					unitCell.Label,
					sort.SortTypes,
					sort.IsLvMax,
					sort.IsAwaken,
					masterModel,
					unitCell.IsUnknown);
			}
			// The scroll controller is wired after the cell is built, so later Active calls skip
			// this build.
			Controller = obj.GetComponent<UIScrollCellController>();
			obj.transform.parent = this.Parent;
			Controller.targetObject = Target;
			Controller.selectMessage = message;
		}
		base.Active();
	}
	
	public override void OnModified()
	{
		// Stays true when no controller exists yet, leaving the update pending.
		onModified = true;
		
		if (Controller != null) {
			if (unitCell != null) {
				var filtered = SortUtility.IsUnitFiltered(unitCell.unitMasterModel, sortPlace);
				if (unitCell.IsUnknown) {
					unitCell.Disabled = !filtered;
				}
				else {
					var _bookStatus = UserManager.Instance.GetBookStatus(unitCell.unitMasterModel.id);
					unitCell.Disabled = !((_bookStatus == GameUtility.BookStatus.Geted) && filtered);
				}
				SortModel sort = MenuManager.Instance.GetSort(sortPlace);
				SortUtility.SetSortableUnitLabel(
					unitCell.Label,
					sort.SortTypes,
					sort.IsLvMax,
					sort.IsAwaken,
					unitCell.unitMasterModel,
					unitCell.IsUnknown);
			}
			onModified = false;
		}
	}
	
	public void Setup(UnityEngine.Transform _transform,
		UnityEngine.GameObject _target,
		string msg,
		UnitMasterModel _model)
	{
		masterModel = _model;
		
		base.Parent = _transform;
		base.target = _target;
		base.message = msg;
	}
}

/*
 * Creates a placeholder empty-item view on the first Active, binds no model data and then defers
 * to the base activation.
 */
using UnityEngine;

public class UnitEmptyCellModel : UnitCellModel
{
	public UnitEmptyCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateUnitEmptyItem();
			Controller = obj.GetComponent<UIScrollCellController>();
		}

		base.Active();

		if (onModified)
		{
			OnModified();
		}
	}
}

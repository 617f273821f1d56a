/*
 * Shows the remove entry of the deck list. Active builds the remove item on first use, parents it
 * and wires the target. Disable is kept in a field and pushed to the view whenever one exists,
 * including on every Active.
 */
using UnityEngine;

public class UnitRemoveCellModel : UnitCellModel
{
	bool disable; // 外部から変更できる

	public UnitRemoveCellModel()
	{
	}
	
	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateUnitDeckRemoveItem();
			Controller = obj.GetComponent<UIScrollCellController>();

			obj.transform.parent = Parent;
			Controller.targetObject = Target;
		}
		
		base.Active();

		SetDisable (Disable);
		
		if (onModified)
		{
			OnModified ();
		}
	}
	
	public void Setup(Transform _transform, GameObject _target)
	{
		Parent = _transform;
		target = _target;
	}
	
	public bool Disable // default == false
	{
		get
		{
			return disable;
		}
		
		set
		{
			disable = value;
			
			if (Controller != null)
			{
				SetDisable (disable);
			}
		}
	}
	
	void SetDisable(bool v)
	{
		unitCell.Disabled = v;
	}
}

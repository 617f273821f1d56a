/// <summary>
/// Shows one jewel as a scroll-list cell. Active builds the shared unit-cell view on first use,
/// fills it from the jewel given to Setup, parents it and points it at the target, and then lets
/// OnModified refresh the jewel label. A refresh asked for before the view exists stays pending in
/// onModified until Active runs.
/// </summary>
public class JewelCellModel : UnitCellModel
{
	public JewelCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
			UnityEngine.GameObject obj = MenuFactory.Instance.CreateCommonUnitCell();
			unitCell = obj.GetComponent<CommonUnitCellController>();
			if (unitCell != null)
			{
				unitCell.SetupJewel(jewelModel);
			}
			else
			{
				UnityEngine.Debug.LogError ("CommonUnitCellController not found");
			}

			Controller = obj.GetComponent<UIScrollCellController>();
			if (Parent != null)
			{
				obj.transform.parent = Parent;
				obj.transform.localScale = UnityEngine.Vector3.one;
				// Copying the parent's layer puts the new cell on the same layer as the list it
				// joins.
				GameUtility.ChangeLayersRecursively(obj, Parent.gameObject.layer);
			}
			if (Target != null)
			{
				Controller.targetObject = Target;
			}
			onModified = true;
		}

		base.Active();
		
		if (onModified)
		{
			OnModified();
		}
	}
	
	public void Setup(JewelModel jewelModel_)
	{
		this.jewelModel = jewelModel_;
	}

	public void Setup(JewelModel jewelModel_, UnityEngine.GameObject target_)
	{
		this.jewelModel = jewelModel_;
		target = target_;
	}
	
	public override void OnModified()
	{
		onModified = true;

		if (Controller != null)
		{
			if (unitCell != null)
			{
				GameUtility.SetJewelLabel(unitCell.Label, jewelModel);
			}

			onModified = false;
		}
	}

	public override void Remove()
	{
		// Puts the view back on GUILayer1 before base removal, which undoes the layer change made
		// in Active.
		if (Obj != null && Obj.layer != Defs.Layer.GUILayer1Id)
		{
			GameUtility.ChangeLayersRecursively(Obj, Defs.Layer.GUILayer1Id);
		}
		base.Remove();
	}
}

/*
 * Shows one unit in the deck editor list. Active builds the cell and marks it decked or exploring,
 * either of which also disables it. It then reapplies the stored DeckedMark and the assist info,
 * followed by either the pending cost check or the stored Disabled value. DeckedMark and Disabled
 * can be set at any time; they live in fields and reach the view only while one exists. Disable
 * records the costs and decides the disabled state from them.
 */
using UnityEngine;

public class UnitDeckCellModel : UnitCellModel
{
	bool deckedMark; // 外部から変更できる
	bool disabled; // 外部から変更できる

	public UnitDeckCellModel()
	{
	}

	public override void Active()
	{
		if (Controller == null)
		{
			var obj = MenuFactory.Instance.CreateCommonUnitCell();
			unitCell = obj.GetComponent<CommonUnitCellController>();

			unitCell.SetupDeck(unitModel, true);

			if (UserManager.Instance.IsDecked(unitModel.Uid))
			{
				unitCell.DeckedMark = true;
				unitCell.Disabled = true;
			}

			if (MenuManager.Instance.IsExploring(unitModel.Uid))
			{
				unitCell.ExploreMark = true;
				unitCell.Disabled = true;
			}
			
			Controller = obj.GetComponent<UIScrollCellController>();
			obj.transform.parent = Parent;
			Controller.targetObject = Target;
		}
		
		base.Active();

		SetDeckedMark (DeckedMark);

		PtAssistUtility.UpdateCommonUnitCell (this.unitCell);

		// A cost check asked for before the view existed wins over the stored Disabled value.
		if (onDisable)
		{
			DoDisable ();
		}
		else
		{
			SetDisabled (Disabled);
		}

		if (onModified)
		{
			OnModified ();
		}
	}
	
	public void Setup(Transform _transform, GameObject _target, UnitModel _model, SortUtility.SortPlace _place)
	{
		Parent = _transform;
		target = _target;
		unitModel = _model;
		sortPlace = _place;
	}

	public bool DeckedMark // default == false
	{
		get
		{
			return deckedMark;
		}

		set
		{
			deckedMark = value;
			
			if (Controller != null)
			{
				SetDeckedMark (deckedMark);
			}
		}
	}

	void SetDeckedMark(bool v)
	{
		unitCell.DeckedMark = v;
	}

	public bool Disabled // default == false
	{
		get
		{
			return disabled;
		}
		
		set
		{
			disabled = value;

			onDisable = false;
			
			if (Controller != null)
			{
				SetDisabled (disabled);
			}
		}
	}

	void SetDisabled(bool v)
	{
		unitCell.Disabled = v;
	}

	int cost = 0;
	int selected_cost = 0;
	bool onDisable = false;
	public void Disable(int _cost, int _selected_cost)
	{
		cost = _cost;
		selected_cost = _selected_cost;
		DoDisable ();
	}

	void DoDisable()
	{
		onDisable = true;

		if (Controller != null)
		{
			int cost_point = UserManager.Instance.User.CostMax;
			if (unitCell != null)
			{
				// Example: with CostMax 50, cost 48, selected_cost 5 and a unit cost of 10, 48 - 5
				// + 10 = 53 exceeds 50, so the unit is disabled. The check is skipped while
				// IsGvmDeckEdit is true.
				if(!MenuManager.Instance.IsGvmDeckEdit && cost_point < cost - selected_cost + unitCell.unitModel.Cost)
				{
					Disabled = true;
				}
				else
				{
					Disabled = (unitCell.DeckedMark || unitCell.ExploreMark || !SortUtility.IsFiltered(unitCell.unitModel, sortPlace));
				}
			}
			
			onDisable = false;
		}
	}
}

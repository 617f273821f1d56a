/*
 * Shows either a jewel or a unit in the composition material list, depending on whether SetupJewel
 * supplied a jewel. Setup or SetupJewel stores the model, parent transform and target. Active then
 * builds the cell, parents it and wires the target, and OnModified recomputes the label and the
 * disabled state. Disabled and the skill-filter flag are set from outside and take effect on the
 * next OnModified.
 */
using UnityEngine;

public class UnitCompositionCellModel : UnitCellModel
{
	bool onSkillFilter;
	bool disabled;
	public bool Disabled
	{
		get
		{
			return disabled;
		}
		set
		{
			disabled = value;
		}
	}

	public UnitCompositionCellModel()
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
				// A jewel takes precedence, so a cell given both a jewel and a unit shows the
				// jewel.
				if(jewelModel != null)
				{
					unitCell.SetupJewel(jewelModel);
				}
				else
				{
					unitCell.Setup(unitModel, true);
					if(unitCell.DeckedMark || unitCell.ExploreMark || unitCell.Favorite)
					{
						unitCell.Disabled = true;
					}
				}
			}
			else
			{
				Debug.LogError ("CommonUnitCellController not found");
			}

			Controller = obj.GetComponent<UIScrollCellController>();
			obj.transform.parent = Parent;
			Controller.targetObject = Target;
		}

		base.Active();
		
		if (onModified)
		{
			OnModified();
		}
	}

	public void Setup(UnitModel _model, Transform _transform, GameObject _target, SortUtility.SortPlace _place)
	{
		unitModel = _model;
		Parent = _transform;
		target = _target;
		sortPlace = _place;
	}

	public void SetupJewel(JewelModel model_, Transform transform_, GameObject target_)
	{
		jewelModel = model_;
		Parent = transform_;
		target = target_;
	}

	public void OnSkillFilter(bool onFilter)
	{
		onSkillFilter = onFilter;
	}

	public override void OnModified()
	{
		onModified = true;
		
		if (Controller != null)
		{
			if (jewelModel != null)
			{
				GameUtility.SetJewelLabel(unitCell.Label, jewelModel);
				unitCell.Disabled = (unitCell.Checked || disabled);
			}
			else
			{
            	unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitModel.Uid);
                var sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(unitCell.Label, sort.SortTypes, unitModel);
				// A unit is unusable as material when it is already checked, a favorite, in a deck
				// or exploring, when the skill filter excludes it, or when the current sort
				// filters it out.
				unitCell.Disabled = (unitCell.Checked || unitCell.Favorite || unitCell.DeckedMark || unitCell.ExploreMark ||onSkillFilter || !SortUtility.IsFiltered(unitModel, sortPlace));
                unitCell.UpdateBadges();
			}

			onModified = false;
		}
	}
}

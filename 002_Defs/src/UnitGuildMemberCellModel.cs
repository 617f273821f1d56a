/*
 * Shows a guild member's unit. Unlike the other cells, Setup creates the list item view right
 * away, takes the unit model from it and refreshes at once; Active only reactivates an existing
 * object and runs ActiveSetup.
 */
using UnityEngine;

public class UnitGuildMemberCellModel : UnitCellModel
{
	GuildUnitListItemController listItem;
	public UnitGuildMemberCellModel()
	{
	}

	public override void Active()
	{
		if(Obj != null)
		{
			UnityUtility.Active(Obj);
			ActiveSetup();
		}
	}

	public void Setup(GvmMemberModel member, GameObject _target, SortUtility.SortPlace _place)
	{
		var item = MenuFactory.Instance.CreateGuildUnitListItem();
		listItem = item.GetComponent<GuildUnitListItemController>();
		listItem.Setup(member);
		Controller = item.GetComponent<UIScrollCellController>();
		Controller.targetObject = _target;
		unitModel = listItem.UnitModel;
		target = _target;
		sortPlace = _place;
		OnModified();
	}

	public override void OnModified()
	{
		onModified = true;
		
		if (Controller != null)
		{
			// Here only the sort filter decides the disabled state.
			listItem.Disabled = !SortUtility.IsFiltered(unitModel, sortPlace);
			onModified = false;
		}
	}
}

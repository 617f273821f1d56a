/*
 * Base for scroll-list cells that show a unit or jewel through a CommonUnitCellController. Label
 * and refresh requests made before the controller exists are kept in flags and replayed by Active.
 * Active also applies pending parent and position changes from the base class. Remove picks the
 * destroy routine by the components on the cell object.
 */
using UnityEngine;

public abstract class UnitCellModel : UIScrollCellModel
{
	// -- Field --
	protected CommonUnitCellController unitCell;
	protected UnitModel unitModel;
	protected UnitMasterModel masterModel;
	protected JewelModel jewelModel;
	protected SortUtility.SortPlace sortPlace;
	protected bool onModified = false;
	/// <summary>
	/// Set by SetupFromCommonList; Active then needs an existing Controller.
	/// </summary>
	private bool onSetup = false;
	private bool onSetLabel = false;
	private bool onRefresh = false;

	// -- Properties --
	public UnitModel UnitModel
	{
		get { return this.unitModel; }
	}
	public int Uid
	{
		get
		{
			if (this.unitModel == null) {
				// No unit model gives uid 0.
				return 0;
			}
			return this.unitModel.Uid;
		}
	}
	public UnitMasterModel MasterModel
	{
		get { return this.masterModel; }
	}
	public ISortableUnit SortableUnit
	{
		get { return this.MasterModel; }
	}
	public JewelModel JewelModel
	{
		get { return this.jewelModel; }
	}
	public bool IsJewel
	{
		get { return this.jewelModel != null; }
	}

	// -- Method --
	public void SetupFromCommonList(
		UnityEngine.Transform _transform,
		UnityEngine.GameObject _target,
		string msg,
		SortUtility.SortPlace _place)
	{
		this.onSetup = true;

		base.Parent = _transform;
		base.target = _target;
		base.message = msg;
		this.sortPlace = _place;
	}

	public override void Active()
	{
		// Cells set up from a common list do nothing until a Controller is assigned, then receive
		// target and message.
		if (this.onSetup) {
			if (Controller == null) {
				return;
			}
			Controller.targetObject = Target;
			Controller.selectMessage = message;
		}
		
		if (this.unitCell == null) {
			unitCell = Obj.GetComponent<CommonUnitCellController>();
		}

		base.Active ();
		
		// Parent and position are applied after base.Active, and their flags are cleared so each
		// runs once.
		if (onParent) {
			Obj.transform.parent = Parent;
			onParent = false;
		}
		if (onLocalPosition) {
			Obj.transform.localPosition = LocalPosition;
			onLocalPosition = false;
		}
		
		if (this.onSetLabel) {
			SetLabel();
		}
		if (this.onRefresh) {
			OnRefresh();
		}
	}

	public override void Remove ()
	{
		if (Obj != null) {
			// Checked in order: guild list item, remove-item cell, other common cell, else an
			// empty item.
			var bgil_cont = Obj.GetComponent<GuildUnitListItemController>();
			if (bgil_cont != null) {
				MenuFactory.Instance.DestroyGuildUnitListItem(Obj);
			}
			else {
				CommonUnitCellController cont = Obj.GetComponent<CommonUnitCellController>();
				if (cont != null) {
					if (cont.IsRemoveItem) {
						MenuFactory.Instance.DestroyUnitDeckRemoveItem(Obj);
					}
					else { // For デッキいれかえ
						MenuFactory.Instance.DestroyCommonUnitCell(Obj);
					}
				}
				else {
					MenuFactory.Instance.DestroyUnitEmptyItem(Obj);
				}
			}
			// Cleared, so later SetLabel and OnRefresh calls stay pending.
			Controller = null;
		}
	}

	public virtual void OnModified()
	{}

	public virtual bool CanTruncate()
	{
		return false;
	}

	public void SetLabel()
	{
		onSetLabel = true;
		if (Controller != null) {
			// Removal cells skip the favourite, label and badge updates, but the pending flag is
			// still cleared.
			if ((unitCell != null) && !unitCell.IsRemoveItem) {
				unitCell.Favorite = MenuManager.Instance.FavoriteUnitContains(unitCell.unitModel.Uid);
				
				SortModel sort = MenuManager.Instance.GetSort(sortPlace);
				GameUtility.SetUnitLabel(
					unitCell.Label,
					sort.SortTypes,
					unitCell.unitModel);

				// バッジ付着表示
				unitCell.UpdateBadges();

				PtAssistUtility.UpdateCommonUnitCell(unitCell);
			}
			onSetLabel = false;
		}
	}
	
	public void OnRefresh()
	{
		onRefresh = true;
		if (Controller != null) {
			if (unitCell != null) {
				unitCell.OnRefresh();
			}
			onRefresh = false;
		}
	}
}

/*
 * Shows one unit in a sell list, with selected, in-deck and favourite marks. A mask is drawn over
 * the cell when a mark is set. The marks are toggled through their renderers' enabled flags, not
 * their active state, and Awake starts with the mask off. Setup fills the cell, clears favourite
 * and selected, then sets the decked and favourite marks from the user and menu managers.
 */
using UnityEngine;

public class UnitSellItemController : MonoBehaviour
{
	public GameObject	unitObj;
	private UnitCellController	unit;
	public GameObject	selectedMarkObj;
	private tk2dSprite selectedMark;
	public GameObject	deckedMarkObj;
	private tk2dSprite deckedMark;
	public GameObject	maskObj;
	public GameObject	favoriteObj;
	public GameObject	labelObj;
	private tk2dTextMesh label;

	private void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		selectedMark = selectedMarkObj.GetComponent<tk2dSprite>();
		deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
		maskObj.SetActive(false);

		if ( labelObj != null )
		{
			label = labelObj.GetComponent<tk2dTextMesh>();
		}
	}

	public UnitModel unitModel
	{
		get { return unit.unitModel; }
	}

	public bool SelectedMark
	{
		get { return selectedMark.GetComponent<Renderer>().enabled; }
		// The SelectedMark and DeckedMark setters set the mask from their own value alone, so the
		// last of them to run decides it. The Favorite setter combines all three marks.
		set { selectedMarkObj.GetComponent<Renderer>().enabled = value; maskObj.SetActive(value); }
	}

	public bool DeckedMark
	{
		get { return deckedMark.GetComponent<Renderer>().enabled; }
		set { deckedMarkObj.GetComponent<Renderer>().enabled = value; maskObj.SetActive(value); }
	}

	public bool Favorite
	{
		get { return favoriteObj.GetComponent<Renderer>().enabled; }
		set { favoriteObj.GetComponent<Renderer>().enabled = value; maskObj.SetActive(value || DeckedMark || SelectedMark); }
	}

	public tk2dTextMesh Label { get { return label; } }

	public void Setup(UnitModel unitModel)
	{
		unit.Setup(unitModel, false);
		// These renderers are written directly so that no setter changes the mask before
		// DeckedMark decides it.
		favoriteObj.GetComponent<Renderer>().enabled = false;
		selectedMarkObj.GetComponent<Renderer>().enabled = false;
		bool deckCheck = UserManager.Instance.IsDecked( unitModel.Uid );
		DeckedMark = deckCheck;
		// Favorite is set last, so its combined check keeps the mask on for a decked unit that is
		// not a favourite.
		Favorite = MenuManager.Instance.FavoriteUnitContains( unitModel.Uid );
	}
}

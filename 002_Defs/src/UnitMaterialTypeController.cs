/*
 * Shows a unit's material type as a label with an optional icon, on a sliced background that is
 * widened to fit the text. Setup and SetupMaster both ask GameUtility for a table of type strings
 * and icon names, limited to materials, and hand it to SetupCommon. SetupCommon uses only the
 * first row. The icon stays null when iconObj is unassigned, and the icon step is then skipped.
 */
using UnityEngine;

public class UnitMaterialTypeController : MonoBehaviour {

	public GameObject iconObj;
	private tk2dSprite icon;
	private tk2dSlicedSprite bgSprite;
	private tk2dTextMesh label;

	//-------------------------------------------------------

	private void Awake()
	{
		bgSprite = gameObject.GetComponent<tk2dSlicedSprite>();
		label = gameObject.GetComponentInChildren<tk2dTextMesh>();
		if(iconObj != null)
			icon = iconObj.GetComponent<tk2dSprite>();
	}

	private void SetupCommon( string[,] typeStringAndIcons )
	{
		// Hide the whole object when there is no first row, or when its text or its icon name is
		// empty.
		if (typeStringAndIcons == null || typeStringAndIcons.GetLength(0) < 1 || string.IsNullOrEmpty(typeStringAndIcons[0, 0]) || string.IsNullOrEmpty(typeStringAndIcons[0, 1]))
		{
			UnityUtility.Deactive( gameObject );
			return;
		}

		UnityUtility.Active( gameObject );

		string str = typeStringAndIcons [0, 0];
		label.text = str;
		// Commit applies the new text before the width is measured below.
		label.Commit();
		float width = label.GetEstimatedMeshBoundsForString( str).size.x;
		Vector2 dimensions = bgSprite.dimensions;
		// Pads the background by 40 past the text width; for example, text 120 wide gives a
		// background 160 wide, and its height is kept.
		bgSprite.dimensions = new Vector2( width + 40, dimensions.y );

		
		string spriteName = typeStringAndIcons [0, 1];
		if ( icon != null ) icon.SetSprite( spriteName );

	}

	public void Setup( UnitModel unitModel )
	{
		SetupCommon(GameUtility.GetUnitTypeStringAndIconName(unitModel.Mtype,  GameUtility.UnitTypeFilter.OnlyMaterials) );
	}


	public void SetupMaster( UnitMasterModel model )
    {
		SetupCommon( GameUtility.GetUnitTypeStringAndIconName( model.mtype, GameUtility.UnitTypeFilter.OnlyMaterials ) );
	}
}

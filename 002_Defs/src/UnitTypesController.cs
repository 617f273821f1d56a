/*
 * Lays out a row of unit type tags from left to right, each a label with an icon. Awake caches the
 * first label and sprite found under each type object. Setup and SetupMaster get parallel arrays
 * of type strings and icon names for non-material types and pass them to SetupCommon. SetupCommon
 * places each non-empty entry after the previous one and hides every other slot.
 */
using UnityEngine;

public class UnitTypesController : MonoBehaviour {

	public GameObject[] typeObjs;
	private UIShadowTextController[] labels;
	private tk2dSprite[] icons;

	/// <summary>
	/// The length of the last type string array, counting empty entries, so it can exceed the
	/// number of visible tags.
	/// </summary>
	private int count;
	public int Count { get { return count; } }

	public float OFFSET = 30;

	//--------------------------------------------

	private void Awake()
	{
		labels = new UIShadowTextController[typeObjs.Length];
		for ( int i = 0; i < typeObjs.Length; i++ )
		{
			labels[ i ] = typeObjs[i].GetComponentInChildren<UIShadowTextController>();
		}

		icons = new tk2dSprite[typeObjs.Length];
		for(int i = 0; i < typeObjs.Length; ++i)
		{
			icons[i] = typeObjs[i].GetComponentInChildren<tk2dSprite>();
		}
	}


	private void SetupCommon(string[] typeStrings, string[] iconNames)
	{
		// iconNames must be at least as long as typeStrings at every index that is shown.
		count = typeStrings.Length;
		float posX = 0;
		for ( int i = 0; i < typeObjs.Length; i++ )
		{
			if ( i < Count )
			{
				if ( !string.IsNullOrEmpty(typeStrings[i]) )
				{
					UnityUtility.Active( typeObjs[i] );
					labels[ i ].Text = typeStrings[ i ];
					icons[i].SetSprite(iconNames[i]);
					// An empty string is skipped without advancing posX, so no gap is left. For
					// example, label widths 60 and 80 with OFFSET 30 give x positions 0 and 90,
					// and the next tag would go at 200.
					typeObjs[ i ].transform.localPosition = new Vector3( posX, 0, 0 );
					posX += labels[ i ].GetMeshDimensions.x + OFFSET;
				}
				else
				{
					UnityUtility.Deactive( typeObjs[i] );
				}
			}
			else
			{
				// Slots past the string count are hidden; strings beyond the number of typeObjs
				// are never shown.
				UnityUtility.Deactive( typeObjs[i] );
			}
		}

	}

	public void Setup( UnitModel unitModel )
	{
		SetupCommon(GameUtility.GetUnitTypeString(unitModel.Mtype, GameUtility.UnitTypeFilter.NonMaterials), GameUtility.GetUnitTypeIconName(unitModel.Mtype, GameUtility.UnitTypeFilter.NonMaterials));
	}

	public void SetupMaster( UnitMasterModel model )
	{
		SetupCommon( GameUtility.GetUnitTypeString( model.mtype, GameUtility.UnitTypeFilter.NonMaterials ), GameUtility.GetUnitTypeIconName( model.mtype, GameUtility.UnitTypeFilter.NonMaterials ) );
	}
}

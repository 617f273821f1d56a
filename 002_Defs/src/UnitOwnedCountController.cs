/*
 * Shows how many copies of the given unit id the user owns, on a background resized to the text
 * width. Passing active as false hides it instead of reading the count.
 */
using UnityEngine;

public class UnitOwnedCountController : MonoBehaviour {
	private tk2dSlicedSprite bgSprite;
	private tk2dTextMesh label;

	//----------------------------------------

	private void Awake()
	{
		bgSprite = gameObject.GetComponent<tk2dSlicedSprite>();
		label = gameObject.GetComponentInChildren<tk2dTextMesh>();
	}

	public void Setup(int mid, bool active)
	{
		if ( active == false )
		{
			UnityUtility.Deactive(gameObject);
			return;
		}

		int count = UserManager.Instance.User.GetUnitCount(mid);

		gameObject.SetActive(true);

		// The colour prefix differs for owned units (count above 0) and unowned ones, so a count
		// of zero is drawn differently.
		string color = count > 0 ? "^00" : "^02";
		string str = color + string.Format( StringUtility.UNIT_OWNED_COUNT,  UnityUtility.NumString(count) );
		label.text = str;
		label.Commit();
		float width = label.GetEstimatedMeshBoundsForString(str).size.x;
		Vector2 dimensions = bgSprite.dimensions;
		// Unlike UnitMaterialTypeController, no padding is added to the width.
		bgSprite.dimensions = new Vector2( width, dimensions.y );
	}

}

/*
 * Resizes a set of tk2d sliced sprites and moves optional top and bottom objects so a frame fits a
 * variable number of items. Awake caches each sprite's starting dimensions and each root's
 * starting local position. SetItemCount then offsets from those cached defaults by the difference
 * from defaultItemCount, so Awake must run first and repeated calls do not accumulate.
 */
using UnityEngine;

public class StretchController : MonoBehaviour {
	public GameObject[] slicedSpiriteObjs;
	private tk2dSlicedSprite[] slicedSpirites;
	private Vector2[] slicedSpiriteDimensions;

	public GameObject topRoot;
	private Vector3 topPositionDefault;
	public GameObject bottomRoot;
	private Vector3 bottomPositionDefault;

	public int defaultItemCount;
	public Vector3 itemMargine;
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	private int itemCount;

	// Use this for initialization
	void Awake(){
		slicedSpirites = new tk2dSlicedSprite[slicedSpiriteObjs.Length];
		slicedSpiriteDimensions = new Vector2[slicedSpiriteObjs.Length];
		for(int i = 0; i < slicedSpirites.Length; i++){
			slicedSpirites[i] = slicedSpiriteObjs[i].GetComponent<tk2dSlicedSprite>();
			slicedSpiriteDimensions[i] = slicedSpirites[i].dimensions;
		}
		if(topRoot != null){
			topPositionDefault = topRoot.transform.localPosition;
		}
		if(bottomRoot != null){
			bottomPositionDefault = bottomRoot.transform.localPosition;
		}
		itemCount = defaultItemCount;
	}

	public void SetItemCount(int count){
		itemCount = count;
		int delta = itemCount - defaultItemCount;

		for(int i = 0; i < slicedSpirites.Length; i++){
			// Every item beyond the default grows both axes by the absolute margin. For example,
			// margin (0,-20) with default 3 and count 5 gives delta 2 and adds (0,40), while a
			// smaller count shrinks the sprites.
			Vector2 dimensions = slicedSpiriteDimensions[i] + new Vector2(Mathf.Abs(itemMargine.x), Mathf.Abs(itemMargine.y)) * delta;
			slicedSpirites[i].dimensions = dimensions;
		}

		// Anchors other than these two cases leave both roots where they are.
		switch(anchor){
		case tk2dBaseSprite.Anchor.MiddleCenter:
			if(topRoot != null){
				// MiddleCenter splits the growth, so with margin (0,-20) and delta 2 the top
				// shifts (0,20) and the bottom shifts (0,-20).
				topRoot.transform.localPosition = topPositionDefault + itemMargine * -delta / 2;
			}
			if(bottomRoot != null){
				bottomRoot.transform.localPosition = bottomPositionDefault + itemMargine * delta / 2;
			}
			break;
		case tk2dBaseSprite.Anchor.LowerCenter:
			if(topRoot != null){
				// LowerCenter keeps the bottom fixed and moves only the top by the full margin
				// times delta.
				topRoot.transform.localPosition = topPositionDefault + itemMargine * -delta;
			}
			break;
		}
	}
}

/*
 * Stretches a framed UI vertically by y: the top anchor rises by y/2, the bottom anchor drops by
 * y/2, and each listed sliced sprite grows by y in height, so y = 40 gives +20, -20 and +40. AddY
 * applies this on top of the current state and also enlarges listed scroll views. SetOffsetY
 * instead sets anchors and sprites to the values Awake captured plus the offset, and leaves scroll
 * views alone. It therefore depends on Awake having run, and after AddY it resets anchors and
 * sprites but not the scroll view changes.
 */
using UnityEngine;

public class UIElasticController : MonoBehaviour
{

	[SerializeField]
	private GameObject topAnchor;
	
	[SerializeField]
	private GameObject bottomAnchor;

	[SerializeField]
	private GameObject[] slicedSpriteObjs;

	[SerializeField]
	private GameObject[] ScrollViewObjs;

    	private float topAnchorOriginal;
    	private float bottomAnchorOriginal;
    	/// <summary>
    	/// Original sprite heights, by the same index as slicedSpriteObjs; entries for null objects
    	/// or objects without a tk2dSlicedSprite stay 0.
    	/// </summary>
    	private float[] slicedSpriteOriginals;
	
	/// <summary>
	/// Each call adds to the last, so two AddY(20) calls equal one AddY(40) for anchors and
	/// sprites.
	/// </summary>
	public void AddY(float y)
	{
        float halfOffsetY = y/2;
        // 上ライン
        if(topAnchor != null)
        {
            Vector3 topAnchorLocalPos = topAnchor.transform.localPosition;
            topAnchorLocalPos.y += halfOffsetY;
            topAnchor.transform.localPosition = topAnchorLocalPos;
        }
        
        // 下ライン
        if(bottomAnchor != null)
        {
            Vector3 bottomAnchorLocalPos = bottomAnchor.transform.localPosition;
            bottomAnchorLocalPos.y -= halfOffsetY;
            bottomAnchor.transform.localPosition = bottomAnchorLocalPos;
        }
        
        // スプライト
		for(int i = 0, max = slicedSpriteObjs.Length; i < max; ++i)
		{
            if(slicedSpriteObjs[i] != null)
            {
                tk2dSlicedSprite slicedSprite = slicedSpriteObjs[i].GetComponent<tk2dSlicedSprite>();
                if(slicedSprite != null)
                {
                    Vector2 dimensions = slicedSprite.dimensions;
                    dimensions.y += y;
                    slicedSprite.dimensions = dimensions;
                }
            }
        }
		
        // スクロールビュー
		for(int i = 0, max = ScrollViewObjs.Length; i < max; ++i)
		{
            if(ScrollViewObjs[i] != null)
            {
                UIScrollViewController UIScrollViewController = ScrollViewObjs[i].GetComponent<UIScrollViewController>();
                if(UIScrollViewController != null)
                {
                    tk2dCustomCamera listCamera = UIScrollViewController.Tk2dListCamera;
                    // The scroll view's list camera gets y through AddForceResolution and -y
                    // through AddListCameraTopPosition, while the selection collider's height
                    // grows by y with width and depth kept.
                    listCamera.AddForceResolution(0, y);
                    BoxCollider selectViewCollider = UIScrollViewController.SelectViewCollider;
                    Vector3 selectViewColliderSize = selectViewCollider.size; 
                    selectViewCollider.size = new Vector3(selectViewColliderSize.x, selectViewColliderSize.y + y, selectViewColliderSize.z);
                    UIScrollViewController.AddListCameraTopPosition(-y);
                }
            }
		}
	}
	
    public void SetOffsetY(float y)
    {
        float halfOffsetY = y/2;
        // 上ライン
        if(topAnchor != null)
        {
            Vector3 topAnchorLocalPos = topAnchor.transform.localPosition;
            topAnchorLocalPos.y = topAnchorOriginal + halfOffsetY;
            topAnchor.transform.localPosition = topAnchorLocalPos;
        }
        
        // 下ライン
        if(bottomAnchor != null)
        {
            Vector3 bottomAnchorLocalPos = bottomAnchor.transform.localPosition;
            bottomAnchorLocalPos.y = bottomAnchorOriginal - halfOffsetY;
            bottomAnchor.transform.localPosition = bottomAnchorLocalPos;
        }
        
        // スプライト
		for(int i = 0, max = slicedSpriteObjs.Length; i < max; ++i)
		{
            if(slicedSpriteObjs[i] != null)
            {
                tk2dSlicedSprite slicedSprite = slicedSpriteObjs[i].GetComponent<tk2dSlicedSprite>();
                if(slicedSprite != null)
                {
                    Vector2 dimensions = slicedSprite.dimensions;
                    // Height is set from the Awake snapshot, so calling SetOffsetY(40) twice
                    // leaves the sprite 40 taller than at start, not 80.
                    dimensions.y = slicedSpriteOriginals[i] + y;
                    slicedSprite.dimensions = dimensions;
                }
            }
        }
    }
    
    void Awake()
    {
        // Only y is stored, because neither offset method changes anything else.
        if(topAnchor != null)
        {
            topAnchorOriginal = topAnchor.transform.localPosition.y;
        }
        if(bottomAnchor != null)
        {
            bottomAnchorOriginal = bottomAnchor.transform.localPosition.y;
        }
        if(slicedSpriteObjs != null)
        {
            slicedSpriteOriginals = new float[slicedSpriteObjs.Length];
            for(int i = 0, max = slicedSpriteOriginals.Length; i < max; ++i)
            {
                // Null entries are skipped here, as in AddY and SetOffsetY.
                if(slicedSpriteObjs[i] == null) continue;
                tk2dSlicedSprite slicedSprite = slicedSpriteObjs[i].GetComponent<tk2dSlicedSprite>();
                if(slicedSprite != null)
                {
                    slicedSpriteOriginals[i] = slicedSprite.dimensions.y;
                }
            }
        }
    }
}

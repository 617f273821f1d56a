/*
 * Moves the sprite's local position by half of its bounds so that the chosen anchor corner or edge
 * ends up at the parent's origin. Awake caches the sprite, and Start applies the offset once
 * through Reset. The serialized anchor defaults to MiddleCenter, which places the sprite at 0,0.
 */
using UnityEngine;

// スプライトのアンカーを指定した位置にずらすスクリプト
[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnchor : MonoBehaviour
{
	// 自身に付いてるスプライト
	private tk2dSprite sprite;

	[SerializeField]
	private tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	// リセット.
	public void Reset()
	{
		// Reset sets the x and y of the local position outright, so any earlier position on those
		// axes is replaced.
		Vector3 size = sprite.GetBounds().size;
		
		// Ｘ軸.
		switch(anchor)
		{
		case tk2dBaseSprite.Anchor.LowerLeft :
		case tk2dBaseSprite.Anchor.MiddleLeft :
		case tk2dBaseSprite.Anchor.UpperLeft :
			// Example: bounds 100 wide and 40 high with LowerLeft give x = 50 and y = 20.
			// UpperRight with the same bounds gives x = -50 and y = -20.
			this.transform.SetLocalPositionX(size.x / 2.0f);
			break ;
			
		case tk2dBaseSprite.Anchor.LowerCenter :
		case tk2dBaseSprite.Anchor.MiddleCenter :
		case tk2dBaseSprite.Anchor.UpperCenter :
			this.transform.SetLocalPositionX(0);
			break ;
			
		case tk2dBaseSprite.Anchor.LowerRight :
		case tk2dBaseSprite.Anchor.MiddleRight :
		case tk2dBaseSprite.Anchor.UpperRight :
			this.transform.SetLocalPositionX(-size.x / 2.0f);
			break ;
		}

		// Ｙ軸.
		switch(anchor)
		{
		case tk2dBaseSprite.Anchor.LowerLeft :
		case tk2dBaseSprite.Anchor.LowerCenter :
		case tk2dBaseSprite.Anchor.LowerRight :
			this.transform.SetLocalPositionY(size.y / 2.0f);
			break ;
			
		case tk2dBaseSprite.Anchor.MiddleLeft :
		case tk2dBaseSprite.Anchor.MiddleCenter :
		case tk2dBaseSprite.Anchor.MiddleRight :
			this.transform.SetLocalPositionY(0);
			break ;
			
		case tk2dBaseSprite.Anchor.UpperLeft :
		case tk2dBaseSprite.Anchor.UpperCenter :
		case tk2dBaseSprite.Anchor.UpperRight :
			this.transform.SetLocalPositionY(-size.y / 2.0f);
			break ;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake(){
    	sprite = GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// 開始.
	/// </summary>
	void Start()
	{
		Reset();
	}
}

/*
 * Lets the user drag a knob inside a box collider to set a zoom value. Update starts a drag only
 * when a touch begins inside the camera viewport, hits the collider and lands within half a knob
 * of the knob's position, which comes from the zoom getter given to Setup. The ScrollProcess
 * coroutine then reports the finger position each frame as a fraction until the touch ends. An
 * invalid state stops it.
 */
using System;
using System.Collections;
using UnityEngine;
using Ext;

public class ScrollableAreaController : MonoBehaviour
{
	private static readonly float KnobSizeRatio = 0.25f;

	[SerializeField] private BoxCollider boxCollider = null;
	
	
	private Camera viewCamera = null;
	private bool processing = false;
	
	private Func<float> zoomGetter = null;
	private Action<float> onZoomChanged = null;
	private Func<bool> validator = null;
	
	private float topPos = 0;
	private float bottomPos = 0;
	private float knobCenterOffset = 0;
	
	
	public void Setup(Camera viewCamera_, Func<float> zoomGetter_, Action<float> onZoomChanged_, Func<bool> validator_)
	{
		this.viewCamera = viewCamera_;
		this.zoomGetter = zoomGetter_;
		this.onZoomChanged = onZoomChanged_;
		this.validator = validator_;
	}
	
	
	
	//============================================================
	// private methods
	//============================================================
	private void Update()
	{
		if(!this.IsValid())
		{
			this.Abort();
			return;
		}
		
		if(this.processing)
		{
			return;
		}
		
		if(TouchUtility.HasTouchStarted())
		{
			Vector3 mousePosition = TouchUtility.GetPosition();
			Vector3 viewportPos = this.viewCamera.ScreenToViewportPoint(mousePosition);
			
			// ビューポートの外をクリックしても無視
			if(!MenuUtility.IsViewportValid(viewportPos))
			{
				return;
			}
			
			Ray ray = this.viewCamera.ScreenPointToRay(mousePosition);
			RaycastHit hit;
			if(this.boxCollider.Raycast(ray, out hit, 100000000f))
			{
				float screenYPos = this.viewCamera.ScreenToWorldPoint(mousePosition).y;
				// Example: a collider spanning y -60 to 60 gives a knobSize of 30, a travel range
				// of -45 to 45 and a length of 90. At zoom 0.5 the knob is at 0, so a touch at y =
				// 5 gives an offset of -5, within the 15 allowance.
				this.topPos = this.boxCollider.bounds.max.y;
				this.bottomPos = this.boxCollider.bounds.min.y;
				
				// knobの当たり判定を考慮する
				float length = this.topPos - this.bottomPos;
				float knobSize = length * ScrollableAreaController.KnobSizeRatio;
				this.topPos -= knobSize / 2f;
				this.bottomPos += knobSize / 2f;
				
				length -= knobSize;
				
				// knobの位置を求める（この時、knobの座標と当たり判定の座標が一致してない場合に用意に対応できるようにオフセットを求める）
				float knobPos = this.bottomPos + length * this.zoomGetter();
				this.knobCenterOffset = knobPos - screenYPos;
				
				// knobに当たったか。余裕を持たせるためにknobの半分のサイズを利用する。
				if(knobSize / 2f < Mathf.Abs(this.knobCenterOffset))
				{
					return;
				}
				
				this.StartCoroutine("ScrollProcess");
			}
		}
	}
	
	
	/// <summary>
	/// The processing flag is cleared here because stopping the coroutine skips its final line.
	/// </summary>
	private void Abort()
	{
		if(this.processing)
		{
			this.StopCoroutine("ScrollProcess");
			this.processing = false;
		}
	}
	
	
	private bool IsValid()
	{
		// カメラが外された場合など
		if(this.viewCamera == null)
		{
			return false;
		}
		
		return (this.validator == null || this.validator());
	}
	
	
	// zoomの可変処理
	private IEnumerator ScrollProcess()
	{
		this.processing = true;
		
		while(TouchUtility.IsTouching())
		{
			Vector3 mousePosition = TouchUtility.GetPosition();
			float pos = this.viewCamera.ScreenToWorldPoint(mousePosition).y;
			// The offset keeps the knob under the same point of the finger. In the example above,
			// a finger at y = 50 gives (50 - 5 + 45) / 90 = 1; the value is not clamped, so moving
			// past the ends yields values outside 0 to 1.
			float val = (pos + this.knobCenterOffset - this.bottomPos) / (this.topPos - this.bottomPos);
			
			if(this.onZoomChanged != null)
			{
				this.onZoomChanged(val);
			}
			
			yield return null;
		}
		
		this.processing = false;
	}
}

/*
 * Drives a vertical zoom bar: two buttons step the zoom by 0.1, and a ScrollableAreaController
 * lets the knob be dragged, both reporting through the callback given to Setup. The zoom is kept
 * as an absolute value between zoomMin and zoomMax and normalized for the knob and the scroll
 * area. As a UIAnimation it slides between a hidden and a visible x, which OnEnable mirrors when
 * GameManager's isLeftHand is set.
 */
using System;
using Ext;
using UnityEngine;

public class ZoomBarController : MonoBehaviour, UIAnimation
{
    private static readonly float HiddenDistance = 60f;
	private static readonly float KnobPosTop = 57f;
	private static readonly float KnobPosBottom = -57.0f;
	
	[SerializeField] private tk2dUIButton[] zoomButtons = null;
	[SerializeField] private GameObject knobObj = null;
	[SerializeField] private ScrollableAreaController zoomScroll = null;

    private float originalPosX;
	private float zoomMin = 0.4f;
	private float zoomMax = 1f;
	private float zoomRatio = 0.8f;
	private Action<float, bool> onZoomChanged = null;
	private Func<bool> validator = null;
    
    private float hiddenPosX;
    private float appearPosX;

    /// <summary>
    /// Captures the scene x before any slide moves the bar, so OnEnable always mirrors from that
    /// value.
    /// </summary>
    void Awake()
    {
        this.originalPosX = this.transform.localPosition.x;
    }

    /// <summary>
    /// An original x of 200 gives appear 200 and hidden 140, or with isLeftHand, appear -200 and
    /// hidden -140. The setting is reread each time the bar is enabled.
    /// </summary>
    void OnEnable()
    {
        bool isLeftHand = GameManager.Instance.isLeftHand;
        if (isLeftHand)
        {
            this.appearPosX = -this.originalPosX;
        }
		else
		{
			this.appearPosX = this.originalPosX;
		}

        this.hiddenPosX = (isLeftHand) ? this.appearPosX + ZoomBarController.HiddenDistance : this.appearPosX - ZoomBarController.HiddenDistance;
    }

    /// <summary>
    /// validator_ gates the two buttons while zoomValidator gates dragging. The scroll area reads
    /// the normalized ratio through GetZoomRatio and reports through OnScrollChanged.
    /// </summary>
    public void Setup(float zoomMin_, float zoomMax_, float zoomDefault, Camera viewCamera, Action<float, bool> onZoomChanged_, Func<bool> validator_, Func<bool> zoomValidator)
    {
        this.zoomMin = zoomMin_;
        this.zoomMax = zoomMax_;
        this.zoomRatio = zoomDefault;
        this.onZoomChanged = onZoomChanged_;
        this.validator = validator_;

		this.SetKnobPosition(this.zoomRatio);

		this.zoomScroll.Setup(viewCamera, this.GetZoomRatio, this.OnScrollChanged, zoomValidator);
    }
    

	/// <summary>
	/// Takes an absolute zoom, not a 0 to 1 value; button 0 is disabled at zoomMax and button 1 at
	/// zoomMin.
	/// </summary>
	public void SetKnobPosition(float zoomRatio_)
	{
		this.zoomRatio = zoomRatio_;
		
		this.zoomButtons[0].Disable = Mathf.Approximately(this.zoomRatio, this.zoomMax);
		this.zoomButtons[1].Disable = Mathf.Approximately(this.zoomRatio, this.zoomMin);
		
		// knobの位置を移動
		this.SetKnobPos();
	}


    public void ShowAnimation(float normalizedTime)
    {
		Vector3 pos = this.transform.localPosition;
		pos.x = Mathf.SmoothStep(this.hiddenPosX, this.appearPosX, normalizedTime);
		this.transform.localPosition = pos;
    }

    public void HideAnimation(float normalizedTime)
    {
		Vector3 pos = this.transform.localPosition;
		pos.x = Mathf.SmoothStep(this.appearPosX, this.hiddenPosX, normalizedTime);
		this.transform.localPosition = pos;
    }
    

    #region private
    private bool IsValid()
    {
        return (this.validator == null || this.validator());
    }
    
    
    /// <summary>
    /// Reports a zoom 0.1 higher, capped at zoomMax, with false to mark a button step. zoomRatio
    /// and the knob stay as they are until SetKnobPosition is called.
    /// </summary>
    private void TriggerZoomIn()
    {
        if(!this.IsValid())
        {
            return;
        }
        
		SoundManager.Instance.PlayOK();
		this.onZoomChanged.SafeInvoke(Mathf.Min((this.zoomRatio + 0.1f), this.zoomMax), false);
    }
    
    
    private void TriggerZoomOut()
    {
        if(!this.IsValid())
        {
            return;
        }
        
		SoundManager.Instance.PlayOK();
		this.onZoomChanged.SafeInvoke(Mathf.Max((this.zoomRatio - 0.1f), this.zoomMin), false);
    }
    
    
    /// <summary>
    /// With zoomMin 0.4, zoomMax 1 and a zoom of 0.8, the ratio is 0.667, so the knob goes to y =
    /// -57 + 114 × 0.667 = 19.
    /// </summary>
    private void SetKnobPos()
    {
        Vector3 pos = this.knobObj.transform.localPosition;
        pos.y = Mathf.Lerp(ZoomBarController.KnobPosBottom, ZoomBarController.KnobPosTop, this.GetZoomRatio());
        this.knobObj.transform.localPosition = pos;
    }
    
    
    /// <summary>
    /// Mathf.Lerp clamps val to 0 to 1, so a drag past either end still yields zoomMin or zoomMax;
    /// the callback gets true to mark a drag.
    /// </summary>
    private void OnScrollChanged(float val)
    {
        float zoomRatio = Mathf.Lerp(this.zoomMin, this.zoomMax, val);
        this.SetKnobPosition(zoomRatio);
		this.onZoomChanged.SafeInvoke(this.zoomRatio, true);
    }

    
    /// <summary>
    /// Maps the absolute zoom to 0 at zoomMin and 1 at zoomMax.
    /// </summary>
    private float GetZoomRatio()
    {
        return ((this.zoomRatio - this.zoomMin) / (this.zoomMax - this.zoomMin));
    }
	#endregion private
}

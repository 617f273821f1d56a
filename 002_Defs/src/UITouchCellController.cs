/*
 * Gives a touchable element inside a cell tap and long-press messages sent to targetObject, with
 * an option to ignore touches that drift. Start resolves viewCamera through the same chain of
 * fallbacks as the scroll cell classes and finds a child BoxCollider if none is serialized. Update
 * starts coHandleButtonPress on a new touch when this object's layer is rendered by viewCamera,
 * IsEnableSelect (if set) accepts the position, the touch lies in the viewport and the collider is
 * the front hit. With CancelCallingIfMoved set, drifting more than SensitivityLength screen units
 * suppresses both messages.
 */
using UnityEngine;

using System.Collections;
using System;

public class UITouchCellController : UITouchController {
	public Camera viewCamera;
	[SerializeField]
	private BoxCollider cellCollider;
	public GameObject targetObject;
	public string selectMessage = string.Empty;
	public string longSelectMessage = string.Empty;
	private float longSelectTime = 0.3f;
	private float sensitivityLength = 4f;
	private float startTime;
	public int Index;
	/// <summary>
	/// UIScrollCellController.Build overwrites viewCamera and IsEnableSelect on every such child it
	/// finds.
	/// </summary>
	private bool cancelCallingIfMoved = false;
	public Func<Vector2, bool> IsEnableSelect;
	
	public bool CancelCallingIfMoved
	{
		get{return cancelCallingIfMoved;}
		set{cancelCallingIfMoved = value;}
	}
	public float SensitivityLength
	{
		get{return sensitivityLength;}
		set{sensitivityLength = value;}
	}
	public float LongSelectTime
	{
		get{return longSelectTime;}
		set{longSelectTime = value;}
	}
	void OnEnable() {
		buttonDown = false;
	}
	void Start() {
		SetupViewCamera();
		
		if(cellCollider == null) {
			cellCollider = gameObject.GetComponentInChildren<BoxCollider>();
			
		}
		
	}
	public void SetupViewCamera()
	{
		if(viewCamera == null) {
			Transform parent = transform;
			// Climbs parents until one has a Camera or the chain ends at null.
			while (parent && parent.GetComponent<Camera>() == null) {
				parent = parent.parent;
			}
			
			if (parent && parent.GetComponent<Camera>() != null) {
				viewCamera = parent.GetComponent<Camera>();
			}
			
			if (viewCamera == null && tk2dCamera.Instance) {
				viewCamera = tk2dCamera.Instance.ScreenCamera;
			}
			
			if (viewCamera == null && tk2dCustomCamera.inst) {
				viewCamera = tk2dCustomCamera.inst.mainCamera;
			}
			if (viewCamera == null) {
				viewCamera = Camera.main;
			}
			
		}
	}
	private IEnumerator coHandleButtonPress() {
		buttonDown = true;
		bool buttonPressed = true;
		startTime = Time.time;
		bool hasMoved = false;
		Vector3 mousePos = TouchUtility.GetPosition();
		Vector2 startPos = new Vector2(mousePos.x, mousePos.y);

		while (TouchUtility.IsTouching()) {
			mousePos = TouchUtility.GetPosition();
			
			Ray ray = viewCamera.ScreenPointToRay(mousePos);
			RaycastHit hitInfo;
			bool colliderHit = cellCollider.Raycast(ray, out hitInfo, 100000000.0f);
			
			// Leaving the collider cancels the press for the rest of the touch, even if the finger
			// comes back.
			if (buttonPressed && !colliderHit) {
					buttonPressed = false;
			}
			
			if (buttonPressed) {
				Vector2 pos = new Vector2( mousePos.x, mousePos.y);
				// hasMoved stays true once set: with the default 4, a drift of 5 units marks the
				// press as moved even if the finger returns.
				if( sensitivityLength < (pos - startPos).magnitude){ 
					hasMoved = true;
				}
				// Even when no long message is sent, the press ends, so a hold past longSelectTime
				// never turns into a tap.
				if(Time.time - startTime > longSelectTime) {
					if(targetObject != null && longSelectMessage.Length > 0 && ( ! ( cancelCallingIfMoved  && hasMoved ) )) {
						PlayTypeSE ();
						targetObject.SendMessage(longSelectMessage, gameObject);
					}
					buttonPressed = false;
				}
				
			}
			
			
			yield return 0;
		}
		
		// Unlike the long press, the tap also requires IsTouchOK at the moment of release.
		if (buttonPressed && IsTouchOK()) {
			if(targetObject != null && selectMessage.Length > 0 && ( ! ( cancelCallingIfMoved  && hasMoved ) )) {
				PlayTypeSE ();
				targetObject.SendMessage(selectMessage, gameObject);
			}
		}
		
		
		buttonDown = false;
	}
	
	void Update() {
		if (IsTouchOK() && buttonDown == false && TouchUtility.HasTouchStarted()) {
			// Skips touches when viewCamera does not render this object's layer: for layer 5 the
			// bit is 32, and it must be set in cullingMask.
			int layerBit = 1 << gameObject.layer;
			if ((layerBit & viewCamera.cullingMask) == 0) {
				return;
			}
			
			Vector3 touchPos = TouchUtility.GetPosition();
			
			if ((IsEnableSelect != null) && (IsEnableSelect( touchPos ) == false) )
			{
				return;	
			}
			
			Vector3 pos = viewCamera.ScreenToViewportPoint(touchPos);
			
			if (MenuUtility.IsViewportValid(pos)) {
				Ray ray = viewCamera.ScreenPointToRay(touchPos);
				RaycastHit hitInfo;
				// Taps are blocked by any collider found in front of this cell's hit point.
				if (cellCollider.Raycast(ray, out hitInfo, 100000000.0f) &&
					Physics.Raycast(ray, hitInfo.distance-0.01f) == false) {
					StartCoroutine(coHandleButtonPress());
				}
			}
		} 
	}
}

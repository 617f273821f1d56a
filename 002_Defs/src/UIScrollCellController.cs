/*
 * Turns touches on a scroll-list cell into SendMessage calls on targetObject: a tap sends
 * selectMessage, and a hold longer than longSelectTime sends longSelectMessage. Update accepts a
 * new touch only if IsEnableSelect allows it, the touch lies in the camera viewport and it hits
 * the cell, then starts coHandleButtonPress to follow the touch until release. The hit test uses
 * the child BoxCollider, or the coliderRange rectangle when there is none. Build, called from
 * UIScrollCellModel, supplies camera, timing, callbacks and the filter, and passes the camera and
 * filter on to child buttons and touch controllers. No message is sent while isScrolling is set.
 */
using UnityEngine;

using System.Collections;

public class UIScrollCellController : UITouchController {
	
	static private string TAG = "UIScrollCellController";
	
	// スクロールビュー中か
	[HideInInspector] public bool isScrolling = false;
	
	[SerializeField]
	private Camera                		viewCamera;
	public string               		selectMessage = string.Empty;
	public string               		longSelectMessage = string.Empty;
	private BoxCollider         		cellCollider;
	public GameObject           		targetObject;
	private System.Func<Vector2, bool> 	IsEnableSelect;
	// コライダーなしで判定を行うための範囲
	[SerializeField] public Vector2 coliderRange = Vector2.zero;
	private float longSelectTime = 1.0f;  
	private float startTime;
	private int index; public int Index { get { return index; } }
	// 停止（削除されてくるときのために呼び出す）
	private bool disabled = false;  
	public bool Disabled {
		get { return disabled; }
		set { disabled = value; } 
	}
	// データモデル
	private UIScrollCellModel model = null;
	public  UIScrollCellModel Model { get { return model; } set { model = value; } }
	// 領域から外れているかどうか
	private Vector3  beforeMousePosition = Vector3.zero;
	private bool isRange = false; 
	// Collider未設定時の判定用
	private bool InRange {
		get
		{
			// Caches the result per screen position, so repeated checks during an unmoving touch
			// skip the world conversion.
			Vector3 touchPos = TouchUtility.GetPosition();
			if( Mathf.Approximately(beforeMousePosition.x, touchPos.x)
		   && Mathf.Approximately(beforeMousePosition.y, touchPos.y))
				return isRange;
			beforeMousePosition = touchPos;
			Vector3 mousePos = viewCamera.ScreenToWorldPoint(touchPos);
			isRange = false;
			// Strict box test centred on the cell: at x = 0 with a range width of 100, only world
			// x strictly between -50 and 50 counts.
			if( ( gameObject.transform.position.x + coliderRange.x / 2 ) > mousePos.x )
				if( ( gameObject.transform.position.x - coliderRange.x / 2 ) < mousePos.x )
					if( ( gameObject.transform.position.y + coliderRange.y / 2 ) > mousePos.y )
						if( ( gameObject.transform.position.y - coliderRange.y / 2 ) < mousePos.y )
							isRange = true;
			return isRange;
		}
	}
	// タッチ開始位置
	public Vector3 TouchStartPosition { get; private set; }
	// 表示を持っているかどうか
	private bool showed = false;
	public bool Showed { get { return showed; } }
	// タッチ開始及びタッチ終了
	private event System.Action<UIScrollCellController> ButtonDownEvent;
	private event System.Action<UIScrollCellController> ButtonUpEvent;

	// セルが表示されたときに呼び出す
	public void OnShow() {
		showed = true;
	}
	
	
	
	public void Build(Camera camera, float time, int index, System.Action<UIScrollCellController> whenDown, System.Action<UIScrollCellController> whenUp, System.Func<Vector2, bool> selectEvent) 
	{
		viewCamera = camera;
		longSelectTime = time;
		this.index = index;
		ButtonDownEvent = whenDown;
		ButtonUpEvent = whenUp;
		IsEnableSelect = selectEvent;
		// 子のTk2dUIButtonにもカメラを 
		tk2dUIButton[] buttons = gameObject.GetComponentsInChildren<tk2dUIButton>();
		if( buttons != null )
		{
			foreach( tk2dUIButton button in buttons )
			{
				button.viewCamera = camera;
				button.IsEnableSelect = selectEvent;
			}
		}

		UITouchCellController[] childControlles = gameObject.GetComponentsInChildren<UITouchCellController>();
		if( childControlles != null )
		{
			foreach( UITouchCellController childController in childControlles )
			{	
				childController.viewCamera  = camera;
				childController.IsEnableSelect = selectEvent;
			}
		}
	}
	
	void OnEnable() {
		// Clears the press flag on re-enable; the coroutine that would clear it stops when the
		// object is deactivated, and without this reset no new press could start.
		buttonDown = false;
	}
	
	void Start() {
		cellCollider = gameObject.GetComponentInChildren<BoxCollider>();
	}
	
	private IEnumerator coHandleButtonPress() {
		buttonDown = true;
		bool buttonPressed = true;
		startTime = Time.time;
		// ButtonDownEvent fires at the start of every press, before it is known whether the press
		// will turn into a tap, a long press or nothing.
		if(ButtonDownEvent != null) {
			ButtonDownEvent(this);
		}
		while (TouchUtility.IsTouching()) {
			bool colliderHit = false;
			if(cellCollider != null) {
				Ray ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
				RaycastHit hitInfo;
				colliderHit = cellCollider.Raycast(ray, out hitInfo, 100000000.0f);
			} else {
				colliderHit = InRange;
			}
			// Sliding off the cell ends the press without a message, and ButtonUpEvent fires once.
			if (buttonPressed == true && colliderHit == false) {
				if(ButtonUpEvent != null) {
					ButtonUpEvent(this);
				}
				buttonPressed = false;
			}
			
			if (buttonPressed == true) {
				// After a hold longer than longSelectTime, the long message is sent and the press
				// ends, so releasing afterwards sends no tap. ButtonUpEvent fires even when
				// scrolling blocked the message.
				if(Time.time - startTime > longSelectTime) {
					if(isScrolling == false && IsTouchOK()) {
						if(targetObject != null  && longSelectMessage.Length > 0) {
							PlayTypeSE ();
							targetObject.SendMessage(longSelectMessage, gameObject);
						}
					}
					if(ButtonUpEvent != null) {
						ButtonUpEvent(this);
					}
					buttonPressed = false;
				}
				
			}
			
			yield return 0;
		}
		
		// Still pressed at release means a tap: no slide-off and no long press happened first.
		if (buttonPressed == true) {
			if(isScrolling == false && IsTouchOK()) {
				if(targetObject != null && selectMessage.Length > 0)  {
					PlayTypeSE ();
					targetObject.SendMessage(selectMessage, gameObject);
				}
			}
			if(ButtonUpEvent != null) {
				ButtonUpEvent(this);
			}
		}
		
		
		// Lets Update start a new press once this one is finished.
		buttonDown = false;
	}
	
	protected virtual void Update() {
		if(Disabled == true){
			return;
		}
		
		if (IsTouchOK() && buttonDown == false && TouchUtility.HasTouchStarted()) {
			Vector3 touchPos = TouchUtility.GetPosition();
			
			/* メモリ50MB問題対応
			 * Updateが削除されたとき用 
			 * Update中にDestroy と同時に実行されたときの対応回避 */
			if( IsEnableSelect( touchPos ) == false )
				return;
				
            // The viewport check rejects touches outside the area this camera renders.
            Vector3 pos = viewCamera.ScreenToViewportPoint(touchPos);
			if (MenuUtility.IsViewportValid(pos)) {
				if(cellCollider != null) {
					Ray ray = viewCamera.ScreenPointToRay(touchPos);
					RaycastHit hitInfo;
					// The second raycast stops 0.01 short of the cell's hit, so it reports true
					// only if another collider lies in front of the cell, and that blocks the
					// press. The margin keeps the cell's own collider from counting.
					if (cellCollider.Raycast(ray, out hitInfo, 100000000.0f) &&
					    Physics.Raycast(ray, hitInfo.distance-0.01f) == false) {
						// Only the collider path records TouchStartPosition.
						TouchStartPosition = touchPos;
						StartCoroutine(coHandleButtonPress());
					}
				} else {
					if(InRange) {
						StartCoroutine(coHandleButtonPress());
					}
				}
			}
		} 
	}
}

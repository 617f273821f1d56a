/*
 * Abstract data model for a scroll cell that can exist with or without an attached controller.
 * Build stores the camera, long-press time, index, callbacks and selection filter, and marks setup
 * as pending. Parent and LocalPosition store their values and apply them to the controller's
 * GameObject when one is attached. Assigning Controller links the controller back to this model.
 * Active shows the object and, once per Build, passes the stored settings to controller.Build and
 * calls OnShow.
 */
using UnityEngine;
using System;

public abstract class UIScrollCellModel {
	
	// ビルド設定
	private Camera            camera;
	private float             time;
	// インデックス
	private int               index;
	public int Index {
		get { return index; }
	}
	// 長押し判定までの時間
	public float              LongSelectTime {
		get { return time; }
	}
	// コールバック
	private Action<UIScrollCellController> whenDown, whenUp;
	public bool CanCallWhenDown {
		get { return whenDown != null; }
	}
	public bool CanCallWhenUp {
		get { return whenUp != null; }
	}
	
	/* 
	 * 選択できるかどうかのメソッドの導入 
	 */
	Func<Vector2, bool> selectEvent = null;
	

	
	public void Build(Camera _camera, float _time, int _index
	                  ,Action<UIScrollCellController> _whenDown
	                  ,Action<UIScrollCellController> _whenUp
	                  , Func< Vector2 ,bool > _selectEvent) {
		// Makes the next Active push these values into the controller, even if an earlier Build
		// was already applied.
		onSetup = true;
		camera = _camera;
		time = _time;
		index = _index;
		whenDown = _whenDown;
		whenUp = _whenUp;
		selectEvent = _selectEvent;
	}
	
	// オブジェクト参照情報
	protected Transform    parent;
	public Transform Parent {
		get { return parent; }
		set { 
			parent = value;
			if(Controller != null) {
				// Only applies immediately with a controller; onParent records that a value was
				// set.
				Obj.transform.parent = parent; 
			}
			onParent = true; 
		}
	}
	protected bool         onParent = false;
	protected GameObject   target;
	public GameObject Target {
		get { return target; }
	}
	protected string       message;
	
	// 配置情報
	protected Vector3      localPosition;
	public Vector3 LocalPosition {
		get { return localPosition; }
		set { 
			localPosition = value; 
			if(Controller != null) {
				Obj.transform.localPosition = localPosition; 
			}
			onLocalPosition = true; 
		}
		
	}
	protected bool         onLocalPosition;
	
	// コントローラ
	private UIScrollCellController    controller;
	public  UIScrollCellController    Controller {
		get { return controller; }
		protected set { 
			controller = value; 
			if(controller != null) {
				controller.Model = this;
			}
		}
	}
	
	public GameObject Obj {
		// Null whenever no controller is attached, and Active and Deactive then do nothing.
		get { return (Controller == null) ? null : Controller.gameObject; }
	}
	
	/// <summary>
	/// 削除されたときに呼び出す
	/// </summary>
	public virtual void Remove() {
		
	}
	
	private bool onSetup;
	/// <summary>
	/// アクティブにする
	/// </summary>
	public virtual void Active() {
		if(Obj == null)
			return;
		UnityUtility.Active(Obj);
		ActiveSetup();
	}
	protected void ActiveSetup() {
		if(onSetup) {
			// Returns with onSetup still true, so a later call can apply the settings once a
			// controller exists.
			if(controller == null) {
				return;
			}
			controller.Build(camera, time, index, whenDown, whenUp, selectEvent );
			controller.OnShow();
			// Clearing the flag keeps repeated Active calls from rebuilding the controller until
			// Build runs again.
			onSetup = false;
		}
	}
	
	/// <summary>
	/// 非アクティブにする
	/// </summary>
	public virtual void Deactive() {
		if(Obj == null)
			return;
		UnityUtility.Deactive(Obj);
	}
}

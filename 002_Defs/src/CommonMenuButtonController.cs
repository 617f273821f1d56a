/*
 * Drives one menu button with the same label, background, collider and notification layout as a
 * list item, plus a press callback. Awake caches the components. Setup writes the title, applies
 * the size, stores the callback, clears the notification updater and hides the notification.
 * ReceivedCellMessage runs the stored callback, and the long-press message does nothing.
 */
using System;
using UnityEngine;

public class CommonMenuButtonController : MonoBehaviour
{
	public enum Size
	{
		Large ,
		Medium ,
		Small ,
	}

	#region Public field

	public GameObject			labelObj;

	public GameObject			bgObj;

	public GameObject			notificationObj;

	public GameObject			boxColliderObj;

	#endregion

	public Size size
	{
		get
		{
			return _size ;
		}
		set
		{
			_size = value ;
			// Assigning the size resizes the background and collider at once, so Setup gets this
			// as a side effect.
			UpdateSize() ;
		}
	}

	public string Title
	{
		set
		{
			label.text = value ;
			label.Commit() ;
		}
	}

	#region Private field

	private tk2dTextMesh				label ;
	private tk2dSlicedSprite			bg ;
	private BoxCollider					boxCollier ;
	private NotificationController	notification ;

	// タップ時の処理.
	private System.Action				onPressed	= null ;

	#endregion

	#region MonoBehaviour implement

	private void Awake()
	{
		label		= labelObj.GetComponent<tk2dTextMesh>();
		bg			= bgObj.GetComponent<tk2dSlicedSprite>();
		boxCollier	= boxColliderObj.GetComponent<BoxCollider>();
		notification= notificationObj.GetComponent<NotificationController>();
	}

	#endregion

	#region Private field

	private Size						_size		= Size.Large ;

	#endregion

	#region User call function

	public void Setup( string title , Size size_ , System.Action _onPressed )
	{
		label.text	= title ;
		label.Commit() ;

		size		= size_ ;

		// A null callback makes presses do nothing.
		onPressed	= _onPressed;

		// Notificationの表示位置をサイズに合わせて調整する.
		Vector3 pos = notificationObj.transform.localPosition;
		switch( size ){
		case Size.Large:
			pos.x		= 230f;
			break;
		default:
			pos.x		= 218f;
			break;
		}
		notificationObj.transform.localPosition = pos;

		// 通知の更新はしない.
		notification.SetUpdater( null );
		// The notification stays hidden until SetNotificationUpdater supplies a count function.
		notification.Enable		= false ;
	}

	public void SetNotificationUpdater( System.Func<int> updater )
	{
		notification.SetUpdater( updater ) ;
	}

	public void SetEnable( bool enable_ )
	{
		// This only recolours the button. It does not call Commit, and presses still reach
		// onPressed.
		if( enable_ ){
			label.color	= Color.white ;
			bg.color	= Color.white ;
		}
		else{
			Color color	= new Color( 0.5f , 0.5f , 0.5f , 1f ) ;
			label.color = color ;
			bg.color	= color ;
		}
	}

	public void UpdateSize()
	{
		switch( size )
		{
		case Size.Large:
			bg.dimensions	= new Vector2( 444f , 110f );
			break ;
		case Size.Medium:
			bg.dimensions	= new Vector2( 420f , 110f );
			break ;
		// Small keeps the background's current dimensions, and the collider copies them.
		default:
			break ;
		}

		Vector2 dim	= bg.dimensions ;
		// For example, Medium gives a collider of 420 × 110 × 1.
		boxCollier.size	= new Vector3( dim.x , dim.y, 1f ) ;
	}

	#endregion

	#region Message function

	private void ReceivedCellMessage()
	{
		// Runs the callback stored by Setup, if there is one.
		if( onPressed != null ){
			onPressed();
		}
	}

	/// <summary>
	/// Long presses are ignored.
	/// </summary>
	private void ReceivedCellLongMessage()
	{
	}

	#endregion
}

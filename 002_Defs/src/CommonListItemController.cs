/*
 * Drives one list entry made of a label, a sliced background, a hit collider and a notification
 * badge. Awake caches the components. Setup writes the title, applies the size, which resizes the
 * background and collider, stores the index and hides the notification. SetEnable greys the item
 * out and records the flag that IsEnable returns.
 */
using System;
using UnityEngine;

public class CommonListItemController : MonoBehaviour
{
	#region Public field

	public GameObject			labelObj;

	public GameObject			bgObj;

	public GameObject			notificationObj;

	public GameObject			boxColliderObj;

	#endregion

	#region Public enum

	public enum Size
	{
		Large ,
		Medium ,
		Small ,
	}

	#endregion

	/// <summary>
	/// Stays -1 until Setup assigns the item's position.
	/// </summary>
	private int					index		= -1 ;
	public int Index { get { return index; } }

	private bool				enable		= true ;
	public bool IsEnable { get { return enable; } }

	public Size size
	{
		get
		{
			return _size ;
		}
		set
		{
			// Setting the size resizes the background and collider immediately.
			_size = value ;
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
	private NotificationController		notification ;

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

	public void Setup( string title , Size size_ , int index_ )
	{
		label.text	= title ;
		label.Commit() ;

		size		= size_ ;

		index		= index_ ;

		// Notificationの表示位置をサイズに合わせて調整する.
		Vector3 pos = notificationObj.transform.localPosition;
		switch( size ){
		case Size.Large:
			// Large puts the notification at x 230, and every other size puts it at 218.
			pos.x		= 230f;
			break;
		default:
			pos.x		= 218f;
			break;
		}
		notificationObj.transform.localPosition = pos;

		// The notification starts hidden. Any updater set earlier with SetNotificationUpdater is
		// left in place.
		notification.Enable		= false ;
	}

	public void SetNotificationUpdater( System.Func<int> updater )
	{
		notification.SetUpdater( updater ) ;
	}

	public void SetEnable( bool enable_ )
	{
		this.enable		= enable_ ;

		if( enable_ ){
			label.color	= Color.white ;
			bg.color	= Color.white ;
		}
		else{
			// Disabled items are tinted 50% grey at full alpha.
			Color color	= new Color( 0.5f , 0.5f , 0.5f , 1f ) ;
			label.color = color ;
			bg.color	= color ;
		}
		// Only the label needs Commit to rebuild its mesh with the new colour.
		label.Commit() ;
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
		// Small sets no dimensions, so the background keeps its current size and the collider
		// copies it.
		default:
			break ;
		}

		Vector2 dim	= bg.dimensions ;
		// The collider matches the background, so Large gives 444 × 110 × 1.
		boxCollier.size	= new Vector3( dim.x , dim.y, 1f ) ;
	}

	#endregion
}

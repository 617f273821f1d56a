/*
 * Base for debug pages: Start insets the page's RectTransform by GameManager's scaled top and
 * bottom margins, and Open stores callbacks that Close, Next and Back each run once, then clear.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public abstract class UIGameDebugPageController : MonoBehaviour
{
	[SerializeField]
	private GameObject topRoot;


	private Action close = null;
	private Action next = null;
	private Action back = null;

	protected UIGameDebugPageController() { }


	protected void Start(){

		// レイアウトの調整	
		RectTransform rt = base.gameObject.GetComponent<RectTransform> ();
		if (rt != null) {
			float marginTop = GameManager.Instance.GetScaledMarginTop ();
			float marginBottom = GameManager.Instance.GetScaledMarginBottom ();

			// Negated so the top edge moves down by marginTop.
			rt.offsetMax = new Vector2( rt.offsetMax.x, -marginTop );
			rt.offsetMin = new Vector2( rt.offsetMin.x, marginBottom );
		}
	}

	/// <summary>
	/// Null _next or _back leaves Next or Back doing nothing.
	/// </summary>
	public virtual void Open( Action _close , Action _next = null , Action _back = null )
	{
		UnityUtility.Active (this.gameObject);
		this.close = _close;
		this.next = _next;
		this.back = _back;
	}

	public virtual void Close( )
	{
		UnityUtility.Deactive (this.gameObject);
		// Deactivation happens even when no callback is set.
		if (this.close != null) {
			this.close();
			this.close = null;
		}
	}

	public virtual void Next( )
	{
		if( this.next != null ) {
			this.next();
			this.next = null;
		}
	}

	public virtual void Back( )
	{
		if( this.back != null ) {
			this.back();
			this.back = null;
		}
	}

}

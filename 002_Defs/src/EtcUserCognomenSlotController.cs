/*
 * Shows one of the selected-cognomen slots, with a label for the cognomen id it holds and a
 * selection sprite whose alpha pulses each frame while selected.
 */
using System;
using UnityEngine;

public class EtcUserCognomenSlotController : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	private int index;

	[SerializeField]
	private UIShadowTextController label;

	[SerializeField]
	private tk2dSlicedSprite selectSprite;

	#endregion

	private UserCognomenMasterModel model;
	private float selectRad = 0f;

	public int Index
	{
		get{ return this.index; }
	}
	public int Id
	{
		get
		{
			return this.model == null ? 0 : this.model.id;
		}
	}
	public bool Selected
	{
		get
		{ return this.selectSprite.gameObject.activeSelf; }
		set
		{
			if( this.selectSprite.gameObject.activeSelf == value ){
				return;
			}

			UnityUtility.Active( this.selectSprite.gameObject, value );
			
			if( this.selectSprite.gameObject.activeSelf ){
				// Resetting the phase restarts the alpha pulse each time the slot becomes
				// selected.
				this.selectRad = 0;
			}
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		this.Selected = false;
	}

	private void Update()
	{
		if(this.selectSprite.gameObject.activeSelf )
		{
			Color c = this.selectSprite.color;
			// SelectItemAlphaUpdater advances selectRad by ref and its result becomes the sprite
			// alpha.
			c.a = MenuUtility.SelectItemAlphaUpdater( ref this.selectRad );
			this.selectSprite.color = c;
		}
	}

	/// <summary>
	/// Settings the label.
	/// </summary>
	public void SetLabel( int _id )
	{
        // Slot index 1 looks its id up in a different cognomen dictionary than the other slots; an
        // id with no entry leaves model null, so Id reports 0 and the label is emptied.
        this.model = UnityUtility.GetValue(MasterManager.Instance.GetUserCognomenDictionary(index == 1), _id, null);

		if( this.model == null )
		{
			UnityUtility.SetText( this.label, string.Empty );	
		}
		else
		{
			UnityUtility.SetText( this.label, model.name );
		}
		
	}

	public void Clear()
	{
		this.model = null;
		this.SetLabel( 0 );
	}
}

/*
 * Displays one panel of the cognomen list in one of three kinds: the empty clear entry, an
 * unacquired cognomen shown as "???", or an acquired cognomen shown by name. Setup sets the kind,
 * the label text and the background sprite together, while Selected and IsNew toggle the selection
 * and new markers.
 */
using UnityEngine;

public class EtcUserCognomenPanelController : MonoBehaviour
{
	public enum Kind
	{
		Clear,
		Unacquired,
		Acquired
	}
	/// <summary>
	/// Sprite ids per Kind, shared by all panels; -1 means not yet looked up, so each sprite name
	/// is resolved only on the first SetBgSprite for that kind.
	/// </summary>
	private static int[] bgSpriteId = new int[]{ -1, -1, -1 };

	private UserCognomenMasterModel model;
	private Kind type;

	#region SerializeField

	[SerializeField]
	private UIShadowTextController label;

	[SerializeField]
	private GameObject selectIcon;

	[SerializeField]
	private tk2dSlicedSprite bg;

	[SerializeField]
	private GameObject newIcon;

	#endregion

	private bool isNew;

	public UserCognomenMasterModel Model
	{
		get{ return this.model; }
	}

	public int Id
	{
		// 0 stands for no model, as on the clear panel.
		get
		{ return this.model == null ? 0 : this.model.id; }
	}

	/// <summary>
	/// Kind引数.
	/// </summary>
	public Kind GetKind()
	{
		return this.type;
	}

	/// <summary>
	/// Selected引数.
	/// </summary>
	public bool Selected
	{
		get {
			return this.selectIcon.activeSelf;
		}
		set {
			if( this.selectIcon.activeSelf == value ){
				return;
			}
			
			UnityUtility.Active( this.selectIcon, value );

		}
	}

	/// <summary>
	/// IsNew引数.
	/// </summary>
	public bool IsNew
	{
		get{ return this.isNew; }
		set
		{
			this.isNew = value;
			UnityUtility.Active(this.newIcon, this.isNew);
		}
	}

	private void Awake()
	{
		UnityUtility.Deactive( this.selectIcon );
		// The new icon is hidden here only when IsNew was not already set true, so a value set
		// before Awake is kept.
		if(!this.isNew)UnityUtility.Deactive( this.newIcon );
	}
	
	private void Start()
	{}

	private void Update()
	{}

	public void Dispose()
	{
		this.model = null;
		this.Selected = false;
	}

	public void Setup( UserCognomenMasterModel _model ,bool acquired)
	{
		this.model = _model;
		if (_model == null)
		{
			this.type = Kind.Clear;
		}
		else
		{
			this.type = acquired ? Kind.Acquired : Kind.Unacquired;
		}
		
		string name = _model != null ? _model.name : string.Empty;
		// cs, colorTxt and spriteNames are indexed by (int)Kind, so their order follows Clear,
		// Unacquired, Acquired: an acquired panel gets "^00" followed by the model name.
		string[] cs  = new[]{ "^02", "^30", "^00" };
		string[] colorTxt = new[]{StringUtility.CLEAR, "???", name};
		string txt  = cs[(int)this.type] + colorTxt[(int)this.type];
		UnityUtility.SetText(this.label, txt);
		SetBgSprite(this.type);
	}

	private void SetBgSprite(Kind _type)
	{
		if( bgSpriteId[ (int)_type ] < 0 ){
			string[] spriteNames = new string[]{"meu_frame06","meu_frame08","meu_frame07"};
			bgSpriteId[ (int)_type ] = this.bg.GetSpriteIdByName( spriteNames[ (int)_type ] );
		}
		
		this.bg.SetSprite( bgSpriteId[ (int)_type ] );
	}
}

/*
 * Shows a jewel as a unit icon, an attribute icon and a frame. Setup only stores the model and
 * raises initRequest; the drawing happens in Init, called from OnEnable and every Update, so it
 * takes effect once the object is active and then runs once per Setup. Clear hides all three parts
 * and drops the model, and OnDispose also resets IsSetup.
 */
using UnityEngine;

public class JewelCellController : MonoBehaviour
{
	[SerializeField]
	private GameObject unitSpriteObj;

	private tk2dSprite unitSprite;

	[SerializeField]
	private GameObject attrObj;

	private tk2dSprite attr;

	[SerializeField]
	private GameObject frameObj;

	private tk2dCustomSprite frame;

	// instance of model
	private JewelModel jewelModel;

	public JewelModel JewelModel 
	{ 
		get 
		{
			return this.jewelModel;
		}
	}

	private bool isSetup;

	public bool IsSetup
	{
		get
		{
			return this.isSetup;
		}
	}

	private bool initRequest = false;

	public void Setup(JewelModel jewelModel_)
	{
		this.Clear();

		this.jewelModel = jewelModel_;
		this.initRequest = true;
	}

	public void Clear()
	{
		this.initRequest = false;
		this.jewelModel = null;

		if (this.unitSpriteObj != null) {
			UnityUtility.Deactive(this.unitSpriteObj);
		}

		if (this.attrObj != null) {
			UnityUtility.Deactive(this.attrObj);
		}

		if (this.frameObj != null) {
			UnityUtility.Deactive(this.frameObj);
		}
	}

	[System.ObsoleteAttribute]
	public void OnRefresh()
	{

	}

	public void OnDispose()
	{
		this.Clear();
		this.isSetup = false;
	}

	void Awake()
	{
		// Each part is optional: a missing object leaves its component null and DoSetup skips that
		// part.
		if (this.unitSpriteObj != null) {
			this.unitSprite = this.unitSpriteObj.GetComponent<tk2dSprite>();
		}

		if (this.attrObj != null) {
			this.attr = this.attrObj.GetComponent<tk2dSprite>();
		}

		if (this.frameObj != null) {
			this.frame = this.frameObj.GetComponent<tk2dCustomSprite>();
		}
	}

	private void Init()
	{
		if (this.initRequest 
			&& this.jewelModel != null) {

			this.DoSetup(jewelModel);

			// Clearing the request makes later Update calls do nothing until the next Setup.
			this.initRequest = false;
			this.isSetup = true;
		}
	}

	void Update()
	{
		this.Init();
	}

	void OnEnable()
	{
		this.Init();
	}

	private void DoSetup(JewelModel model)
	{
		if (model != null) {
			
			if (this.unitSprite != null) {
				UnityUtility.Active(this.unitSpriteObj);
				JewelModel.SetUnitIcon(this.unitSprite, model);
				this.unitSprite.color = Color.white;
			}

			if (this.attr != null) {
				GameUtility.Attr _attr = model.Attr;

				// Attr.Num hides the attribute icon instead of drawing a sprite.
				if (_attr == GameUtility.Attr.Num) {

					UnityUtility.Deactive(this.attrObj);
				} else {
					UnityUtility.Active(this.attrObj);

					MasterManager.Instance.SetAttrSprite(this.attr, _attr);
					this.attr.color = Color.white;
				}
			}

			if (this.frame != null) {
				UnityUtility.Active(this.frameObj);

				UnitUtility.SetJewelFrame(this.frame, jewelModel);
			}
		}
	}
}

/*
 * Shows one unit icon cell built from tk2d sprites: the unit icon, attribute, rarity frame,
 * favorite mark, selection highlight and equip badges. Setup and SetupMaster call Clear to hide
 * every part, then only record the model and a pending request. Init does the actual drawing and
 * runs from OnEnable and from every Update, so a cell set up while inactive is drawn once it is
 * enabled. Badge drawing is also deferred, through an updateBadges flag that Update consumes.
 * Update animates the selection sprite: a negative blinkTimer gives an endless pulse, set by
 * SelectedMark, and a positive one counts down a fast blink started by Blink.
 */
using UnityEngine;

public class UnitCellController : MonoBehaviour
{
	/// <summary>
	/// One full turn in radians. Adding PI2 * deltaTime to a phase each frame completes one cosine
	/// cycle per second.
	/// </summary>
	private const float PI2 = Mathf.PI * 2f;

	[SerializeField] public GameObject unitSpriteObj;
	/// <summary>
	/// Each component cache is filled in Awake from its serialized object and stays null when that
	/// slot is empty. Later code skips any part whose cache is null.
	/// </summary>
	tk2dSprite unitSprite;
	[SerializeField] public GameObject attrObj;
	tk2dSprite attr;
	[SerializeField] public GameObject frameObj;
	tk2dSlicedSprite frame;
	[SerializeField] public GameObject favoriteObj;
	[SerializeField] public GameObject selectObj;
	tk2dSlicedSprite selectSprite;
	[SerializeField] public GameObject badgeObj;
	tk2dTextMesh badgeLabel;
	tk2dSprite badgeSprite;
	[SerializeField] public GameObject[] detailBadges;
	tk2dSprite[] datailBadgeSprites;

	UnitModel _unitModel;
	public UnitModel unitModel{
		get{
			return _unitModel;
		}
	}

	UnitMasterModel _unitMasterModel;
	public UnitMasterModel unitMasterModel{
		get{
			return _unitMasterModel;
		}
		set{
			_unitMasterModel = value;
		}
	}

	/// <summary>
	/// SetupMaster stores this value and Clear resets it to 1.
	/// </summary>
	int slv = 1;
	public int Slv{
		get{
			return slv;
		}
	}

	bool isSetup = false;
	public bool IsSetup{
		get{
			return isSetup;
		}
	}

	/// <summary>
	/// The favorite state is kept in the renderer of favoriteObj, not in a field. If that object is
	/// missing or inactive, reads return false and writes are ignored.
	/// </summary>
	public bool Favorite{
		get{
			if(favoriteObj == null || !favoriteObj.activeSelf)
			{
				return false;
			}
			return favoriteObj.GetComponent<Renderer>().enabled;
		}
		set{
			if(favoriteObj == null || !favoriteObj.activeSelf)
			{
				return;
			}
			favoriteObj.GetComponent<Renderer>().enabled = value;
		}
	}
	
	bool selected = false;
	public bool Selected{
		get{
			return selected;
		}
		set{
			selected = value;
			// SelectedSpriteの初期化前に呼ばれると分けわからなくなるので、初期化前はSelectObjは弄らない
			if(selectSprite != null){
				UnityUtility.Active(selectObj, value);
				selectSprite.color = Color.white;
			}
		}
	}
	/// <summary>
	/// Phase of the endless selection pulse in radians. SelectedMark resets it to 0 when the mark
	/// is turned on.
	/// </summary>
	float rad;
	public bool SelectedMark{
		get{
			return Selected;
		}
		set{
			Selected = value;
			// Turning the mark on sets blinkTimer to -1, which Update treats as an endless pulse.
			// Turning it off sets 0, so no animation runs, and this also cancels any Blink in
			// progress.
			if(value){
				blinkTimer = -1;
				rad = 0;
			}else{
				blinkTimer = 0;
			}
		}
	}
	
	public enum ShowBadgeType
	{
		None,
		Simple,
		Detail,
	}
	/// <summary>
	/// When only one kind of badge object exists, that kind wins. When both exist, the current
	/// active state of badgeObj decides, so the answer follows what UpdateBadges last drew.
	/// Example: both exist, HasBadge is true and badgeObj is inactive, so the result is Detail.
	/// </summary>
	public ShowBadgeType GetShowBadgeType
	{
		get{
			if(_unitModel == null || !_unitModel.HasBadge || (badgeObj == null && detailBadges == null)){
				return ShowBadgeType.None;
			}
			if(badgeObj == null){
				return ShowBadgeType.Detail;
			}
			if(detailBadges == null){
				return ShowBadgeType.Simple;
			}
			return badgeObj.activeSelf ? ShowBadgeType.Simple : ShowBadgeType.Detail;
		}
	}

	/// <summary>
	/// Only stores the model. Drawing waits for Init on the next OnEnable or Update, and Clear
	/// keeps every part hidden until then.
	/// </summary>
	public void Setup(UnitModel model, bool _isDetailBadge = false)
	{
		Clear();
		_unitModel = model;
		initRequest = InitRequest.Setup;
		isDetailBadge = _isDetailBadge;
	}
	
	public void SetupMaster(UnitMasterModel model, int _slv = 1)
	{
		Clear();
		_unitMasterModel = model;
		slv = _slv;
		initRequest = InitRequest.MasterSetup;
	}
	public void SetupMaster(int _id, int _slv = 1)
	{
		Clear();
		// If the lookup yields null, Init never completes the request and the cell stays cleared.
		_unitMasterModel = MasterManager.Instance.GetUnit(_id);
		slv = _slv;
		initRequest = InitRequest.MasterSetup;
	}
	
	/// <summary>
	/// Unlike Setup, this draws at once and marks the cell set up. Clear has already set
	/// initRequest to None, so Init will not draw over it.
	/// </summary>
	public void SetupExceptUnit(GameUtility.ExceptUnit exceptUnit)
	{
		Clear();
		if(unitSprite != null){
			UnityUtility.Active(unitSpriteObj);
			CoreUnitModel.SetUnitIcon((int)exceptUnit, unitSprite, false);
			unitSprite.color = Color.white;
		}
		if(frame != null){
			UnityUtility.Active(frameObj);
			int rarity = GameUtility.GetExceptUnitRarity(exceptUnit);
			UnitUtility.SetFrame(frame, rarity, false);
			frame.color = Color.white;
		}
		
		Selected = false;
		Favorite = false;
		isSetup = true;
	}
	
	public void SetupOverSprite(tk2dSpriteCollectionData data, int spriteId)
	{
		Clear();
		if(unitSprite != null){
			UnityUtility.Active(unitSpriteObj);
			unitSprite.SetSprite(data, spriteId);
			unitSprite.color = Color.white;
		}
		isSetup = true;
	}

	/// <summary>
	/// Resets the models and the pending request and hides each optional part. isSetup, the
	/// selected flag and the blink state are left alone; OnDispose resets those as well.
	/// </summary>
	public void Clear()
	{
		_unitModel = null;
		_unitMasterModel = null;
		initRequest = InitRequest.None;
		slv = 1;
		
		if(unitSpriteObj != null){
			UnityUtility.Deactive(unitSpriteObj);
		}
		if(attrObj != null){
			UnityUtility.Deactive(attrObj);
		}
		if(frameObj != null){
			UnityUtility.Deactive(frameObj);
		}
		if(selectObj != null){
			UnityUtility.Deactive(selectObj);
		}
		if(badgeObj != null){
			UnityUtility.Deactive(badgeObj);
		}
		if(detailBadges != null){
			for(int i = 0 ; i < detailBadges.Length ; ++i){
				UnityUtility.Deactive(detailBadges[i]);
			}
		}
		
		// The setter ignores this when favoriteObj is inactive.
		Favorite = false;
	}
	
	public void OnRefresh()
	{
		// Uidはユニークなので,こちらで新しいモデルを検索して引き直させる
		if(_unitModel != null){
			// If the user no longer has a unit with this Uid, the cell keeps showing the old
			// model.
			UnitModel model = UserManager.Instance.User.GetUnit(_unitModel.Uid);
			if(model != null){
				Setup(model, isDetailBadge);
			}
		}
	}

	/// <summary>
	/// isDetailBadge chooses between the single count badge and the per-slot detail badges.
	/// updateBadges asks the next Update to redraw them once.
	/// </summary>
	bool isDetailBadge = false;
	bool updateBadges = false;

	public void OnUpdateBadges(bool detail)
	{
		isDetailBadge = detail;
		updateBadges = true;
	}
	public void OnUpdateBadges()
	{
		OnUpdateBadges(isDetailBadge);
	}

	public void OnDispose()
	{
		Clear();
		blinkTimer = 0f;
		Selected = false;
		isSetup = false;
	}

	/// <summary>
	/// Returns before clearing the flag when there is no UnitModel, so a pending redraw waits until
	/// a model is set.
	/// </summary>
	void UpdateBadges()
	{
		if(_unitModel == null){
			return;
		}
		if(!updateBadges){
			return;
		}
		
		if(badgeObj != null){
			// Simple mode shows one badge with the equip badge count. Its sprite and label
			// components are looked up on first use and then reused.
			if(_unitModel.HasEquipBadge && !isDetailBadge){
				UnityUtility.Active(badgeObj);
				if(badgeSprite == null){
					badgeSprite = badgeObj.GetComponent<tk2dSprite>();
				}
				badgeSprite.color = Color.white;
				if(badgeLabel == null){
					badgeLabel = badgeObj.GetComponentInChildren<tk2dTextMesh>();
				}
				if(badgeLabel != null){
					badgeLabel.text = UnityUtility.NumString(_unitModel.EquipBadgeCount);
					badgeLabel.color = Color.white;
					badgeLabel.Commit();
				}
			}else{
				UnityUtility.Deactive(badgeObj);
			}
		}
		
		if(detailBadges != null){
			if(_unitModel.HasEquipBadge && isDetailBadge){
				BadgeModel[] badges = _unitModel.EquipBadgeModels;
				// Slot i shows badges[i]. Slots past the model's badge count, or with a null
				// entry, are hidden. Example: 3 slots and 2 badges show slots 0 and 1 and hide
				// slot 2.
				for(int i = 0 ; i < detailBadges.Length ; ++i){
					if(i < badges.Length && badges[i] != null){
						UnityUtility.Active(detailBadges[i]);
						BadgeModel badge = badges[i];
						BadgeUtility.SetAssetBundleSprite(datailBadgeSprites[i], badge.GetSmallIconSpriteName());
						datailBadgeSprites[i].color = Color.white;
					}else{
						UnityUtility.Deactive(detailBadges[i]);
					}
				}
			}else{
				for(int i = 0 ; i < detailBadges.Length ; ++i){
					UnityUtility.Deactive(detailBadges[i]);
				}
			}
		}

		updateBadges = false;
	}
	
	void Awake()
	{
		if(unitSpriteObj != null) unitSprite = unitSpriteObj.GetComponent<tk2dSprite>();
		if(attrObj != null) attr = attrObj.GetComponent<tk2dSprite>();
		if(frameObj != null) frame = frameObj.GetComponent<tk2dSlicedSprite>();
		if(selectObj != null) selectSprite = selectObj.GetComponent<tk2dSlicedSprite>();
		
		// Every entry of detailBadges must be non-null here, because each one is asked for its
		// sprite.
		if(detailBadges != null){
			datailBadgeSprites = new tk2dSprite[detailBadges.Length];
			for(int i = 0 ; i < detailBadges.Length ; ++i){
				datailBadgeSprites[i] = detailBadges[i].GetComponent<tk2dSprite>();
			}
		}
	}

	InitRequest initRequest = InitRequest.None;
	enum InitRequest
	{
		None,
		Setup,
		MasterSetup,
	}

	/// <summary>
	/// A request is cleared only when its model is present. While the model is null the request
	/// stays pending and is retried every frame.
	/// </summary>
	void Init()
	{
		switch(initRequest)
		{
		case InitRequest.Setup:
			if(_unitModel != null){
				DoSetup(_unitModel);
				initRequest = InitRequest.None;
				isSetup = true;
			}
			break;
		case InitRequest.MasterSetup:
			if(_unitMasterModel != null){
				DoSetupMaster(_unitMasterModel);
				initRequest = InitRequest.None;
				isSetup = true;
			}
			break;
		}
	}
	
	void Update()
	{
		// Init runs before UpdateBadges, so badges flagged by DoSetup are drawn in the same frame.
		Init();
		
		UpdateBadges();
		
		if(selectSprite != null){
			if(blinkTimer < 0){
				// Alpha = 0.75 + 0.25 * cos(rad), which swings between 0.5 and 1 once per second.
				// Example: rad 0 gives 1.0 and rad PI gives 0.5.
				float alpha = Mathf.Cos(rad) * 0.25f + 0.75f;
				rad += PI2 * Time.deltaTime;
				Color c = selectSprite.color;
				c.a = alpha;
				selectSprite.color = c;
			}
		}
		
		if(selectSprite != null){
			// While time remains, the highlight pulses eight times per second, with the phase
			// wrapped into 0..2PI. The countdown still runs when the cell is not selected. When
			// time runs out, alpha goes back to 1 and the end callback runs once.
			if(0 < blinkTimer)
			{
				blinkTimer -= Time.deltaTime;
				if(0 < blinkTimer)
				{
					if(Selected)
					{
						float alpha = Mathf.Cos(blinkRad) * 0.25f + 0.75f;
						blinkRad += PI2 * Time.deltaTime * 8f;
						if(PI2 < blinkRad) blinkRad -= PI2;
						Color c = selectSprite.color;
						c.a = alpha;
						selectSprite.color = c;
					}
				}
				else
				{
					blinkTimer = 0;
					Color c = selectSprite.color;
					c.a = 1f;
					selectSprite.color = c;
					if(whenBlinkEnd != null) whenBlinkEnd();
				}
			}
		}
	}
	float blinkTimer = 0f;
	float blinkRad = 0f;
	System.Action whenBlinkEnd = null;
	/// <summary>
	/// Forces selection on and starts a countdown of blinkTime seconds. A value of 0 never starts
	/// it. A negative value switches to the endless pulse instead, and the end callback is then not
	/// called.
	/// </summary>
	public void Blink(float blinkTime, System.Action whenEnd = null)
	{
		Selected = true;
		blinkTimer = blinkTime;
		whenBlinkEnd = whenEnd;
		blinkRad = 0f;
	}
	
	void OnEnable()
	{
		Init();
	}
	/// <summary>
	/// The favorite state comes from the menu's favorite list, keyed by Uid. Badges are only
	/// flagged here and are drawn later by UpdateBadges.
	/// </summary>
	void DoSetup(UnitModel model)
	{
		if(model != null)
		{
			if(unitSprite != null){
				UnityUtility.Active(unitSpriteObj);
				model.SetUnitIcon(unitSprite, model.isAwakenDashUnit);
				unitSprite.color = Color.white;
			}
			if(attr != null){
				UnityUtility.Active(attrObj);
				model.SetAttr(attr);
				attr.color = Color.white;
			}
			if(frame != null){
				UnityUtility.Active(frameObj);
				UnitUtility.SetFrame(frame, model.Master);
				frame.color = Color.white;
			}
			updateBadges = true;
			
			Selected = false;
			Favorite = MenuManager.Instance.FavoriteUnitContains(model.Uid);
		}
	}
	
	/// <summary>
	/// The awakening value decides whether the dash variant of the icon is used. Badges are hidden
	/// and the favorite mark cleared directly, with no deferred badge pass.
	/// </summary>
	void DoSetupMaster(UnitMasterModel model)
	{
		if(model != null)
		{
			if(unitSprite != null){
				UnityUtility.Active(unitSpriteObj);
				model.SetUnitIcon(unitSprite, model.awakening == (int)UnitAwakenType.AwakenDash);
				unitSprite.color = Color.white;
			}
			if(attr != null){
				UnityUtility.Active(attrObj);
				model.SetAttr(attr);
				attr.color = Color.white;
			}
			if(frame != null){
				UnityUtility.Active(frameObj);
				UnitUtility.SetFrame(frame, model);
				frame.color = Color.white;
			}
			if(badgeObj != null){
				UnityUtility.Deactive(badgeObj);
			}
			if(detailBadges != null){
				for(int i = 0 ; i < detailBadges.Length ; ++i){
					UnityUtility.Deactive(detailBadges[i]);
				}
			}
			
			Selected = false;
			Favorite = false;
		}
	}
	
	void DoSetupJewel(JewelModel model)
	{
		if(model != null)
		{
			if(unitSprite != null){
				UnityUtility.Active(unitSpriteObj);
				JewelModel.SetUnitIcon(unitSprite, model);
				unitSprite.color = Color.white;
			}
			if(attr != null){
				GameUtility.Attr attrModel = model.Attr;
				if(attrModel == GameUtility.Attr.Num){
					UnityUtility.Deactive(attrObj);
				}else{
					UnityUtility.Active(attrObj);
					MasterManager.Instance.SetAttrSprite(attr, attrModel);
					attr.color = Color.white;
				}
			}
			if(badgeObj != null){
				UnityUtility.Deactive(badgeObj);
			}
			if(detailBadges != null){
				for(int i = 0 ; i < detailBadges.Length ; ++i){
					UnityUtility.Deactive(detailBadges[i]);
				}
			}
			
			Selected = false;
			Favorite = false;
		}
	}
}

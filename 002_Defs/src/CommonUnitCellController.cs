/*
 * Drives one list cell that shows either a unit (through the serialized UnitCellController) or a
 * jewel (through JewelCellController), with status overlays on top: a decked or exploring mark,
 * checked and disabled masks, a selection count, a party-assist mark created on first use, and a
 * short horizontal shake. Callers pick one Setup method per cell. OnReset, which Awake and
 * OnDispose also run, returns the overlays and the label to their defaults before the cell is
 * reused. Sprite collection data and sprite IDs sit in static fields, so the first cell that looks
 * them up serves every other cell. Update polls badge state and animates the shake each frame.
 */
using System;
using UnityEngine;

public class CommonUnitCellController : MonoBehaviour
{
	/// <summary>
	/// Shared by all cells: Awake takes it from the first cell that has a unitSprite, and
	/// SetupUnknown passes it with unknownSpriteId.
	/// </summary>
	private static tk2dSpriteCollectionData spriteData;

	[SerializeField]
	private GameObject deckedMarkObj;

	private tk2dSprite deckedMark;

	private DeckedBlinker deckedBlinker;

	[SerializeField]
	private GameObject checkedObj;

	[SerializeField]
	private GameObject disabledObj;

	private tk2dSprite disabledSprite;

	[SerializeField]
	private tk2dTextMesh selectedCountLabel;

	[SerializeField]
	private tk2dTextMesh label;

	public static readonly float DEFAULT_LABEL_SCALE = 0.6f;

	public static readonly float ALBUM_LABEL_SCALE = 0.85f;

	[SerializeField]
	private GameObject anchor;

	[SerializeField]
	private bool isRemoveItem;

	/// <summary>
	/// Seconds the Shake animation runs; Update counts shakeTimer down from this value.
	/// </summary>
	private static readonly float ShakeTime = 0.3f;

	[SerializeField]
	private UnitCellController unitCell;

	[SerializeField]
	private JewelCellController jewelCell;

	private GameObject ptAssistMarkObj;

	private PtAssistMarkController ptAssistMark;

	private Defs.PtAssistType ptAssistType;

	private float shakeTimer;

	/// <summary>
	/// Starts true so that the DeckedMark = false in OnReset, run from Awake, passes the change
	/// check and actually hides the mark.
	/// </summary>
	private bool isDecked = true;

	private bool isExplore;

	/// <summary>
	/// A value of -1 means the ID has not been looked up yet; each ID is resolved by name once and
	/// then reused by every cell.
	/// </summary>
	private static int unknownSpriteId = -1;

	private static int deckedMarkSpriteId = -1;

	private static int exploreMarkSpriteId = -1;

	private bool isUnknown;

	public bool IsRemoveItem => isRemoveItem;

	public UnitModel unitModel
	{
		get
		{
			if (unitCell == null)
			{
				return null;
			}
			return unitCell.unitModel;
		}
	}

	public UnitMasterModel unitMasterModel
	{
		get
		{
			if (unitCell == null)
			{
				return null;
			}
			return unitCell.unitMasterModel;
		}
	}

	public ISortableUnit SortableUnit => unitMasterModel;

	public JewelModel JewelModel
	{
		get
		{
			if (jewelCell == null)
			{
				return null;
			}
			return jewelCell.JewelModel;
		}
	}

	/// <summary>
	/// The decked and explore marks share deckedMarkObj and its sprite. The object stays visible
	/// while either flag is set, and whichever flag was turned on last picks the sprite. Nothing
	/// happens when the value is unchanged or deckedMarkObj is missing.
	/// </summary>
	public bool DeckedMark
	{
		get
		{
			return isDecked;
		}
		set
		{
			if (!(deckedMarkObj == null) && isDecked != value)
			{
				isDecked = value;
				UnityUtility.Active(deckedMarkObj, value || isExplore);
				if (value)
				{
					if (deckedMarkSpriteId < 0)
					{
						deckedMarkSpriteId = deckedMark.GetSpriteIdByName("mmh_icon01");
					}
					if (deckedMark.spriteId != deckedMarkSpriteId)
					{
						deckedMark.spriteId = deckedMarkSpriteId;
					}
				}
			}
		}
	}

	public bool ExploreMark
	{
		get
		{
			return isExplore;
		}
		set
		{
			if (isExplore != value)
			{
				isExplore = value;
				// Visibility also honours isDecked, so clearing explore leaves the mark up on a
				// decked unit.
				UnityUtility.Active(deckedMarkObj, value || isDecked);
				if (value)
				{
					if (exploreMarkSpriteId < 0)
					{
						exploreMarkSpriteId = deckedMark.GetSpriteIdByName("mmh_icon04");
					}
					if (deckedMark.spriteId != exploreMarkSpriteId)
					{
						deckedMark.spriteId = exploreMarkSpriteId;
					}
				}
			}
		}
	}

	public tk2dTextMesh Label => label;

	public bool Selected
	{
		get
		{
			if (unitCell == null)
			{
				return false;
			}
			return unitCell.Selected;
		}
		set
		{
			if (!(unitCell == null))
			{
				unitCell.Selected = value;
			}
		}
	}

	public bool SelectedMark
	{
		get
		{
			if (unitCell == null)
			{
				return false;
			}
			return unitCell.SelectedMark;
		}
		set
		{
			if (!(unitCell == null))
			{
				unitCell.SelectedMark = value;
			}
		}
	}

	public bool Checked
	{
		get
		{
			return checkedObj.activeSelf;
		}
		set
		{
			if (!(checkedObj == null))
			{
				UnityUtility.Active(checkedObj, value);
			}
		}
	}

	public bool Disabled
	{
		get
		{
			return disabledObj.activeSelf;
		}
		set
		{
			disabledObj.SetActive(value);
			// Jewel cells also dim the label to grey when disabled and return it to white
			// otherwise; unit cells only toggle the mask.
			if (IsJewel)
			{
				label.color = (value ? new UnityEngine.Color32(128, 128, 128, 255) : new UnityEngine.Color32(255, 255, 255, 255));
			}
		}
	}

	public bool Favorite
	{
		get
		{
			if (unitCell != null)
			{
				return unitCell.Favorite;
			}
			return false;
		}
		set
		{
			if (unitCell != null)
			{
				unitCell.Favorite = value;
			}
		}
	}

	public bool IsUnknown => isUnknown;

	public bool IsJewel => jewelCell != null && jewelCell.gameObject.activeSelf;

	public int SelectedCount
	{
		get
		{
			return selectedCount;
		}
		set
		{
			if (selectedCount != value)
			{
				selectedCount = value;
				// Zero shows an empty label instead of "0". Because the field starts at 0,
				// assigning 0 before any other value leaves the label text as it is.
				if (selectedCount == 0)
				{
					UnityUtility.SetText(selectedCountLabel, string.Empty);
				}
				else
				{
					UnityUtility.SetText(selectedCountLabel, UnityUtility.NumString(selectedCount));
				}
			}
		}
	}

	[SerializeField]
	private tk2dSprite unitSprite;

	private int selectedCount;

	public void OnRefresh()
	{
		if (unitCell != null)
		{
			unitCell.OnRefresh();
		}
	}

	/// <summary>
	/// Returns the cell to a plain unit view: the jewel view is hidden and cleared, the marks,
	/// selection, check and mask are turned off, and the label's depth, scale and colour go back to
	/// defaults. A cell reused after an album or jewel setup therefore starts from the same state.
	/// </summary>
	public void OnReset()
	{
		if (unitCell != null)
		{
			unitCell.gameObject.SetActive(true);
		}
		if (jewelCell != null)
		{
			jewelCell.gameObject.SetActive(false);
			jewelCell.Clear();
		}
		DeckedMark = false;
		ExploreMark = false;
		Selected = false;
		Checked = false;
		Disabled = false;
		isUnknown = false;
		if (label != null)
		{
			Vector3 localPosition = label.transform.localPosition;
			localPosition.z = 0f;
			label.transform.localPosition = localPosition;
			label.scale = new Vector3(DEFAULT_LABEL_SCALE, DEFAULT_LABEL_SCALE, 1f);
			label.color = UnityEngine.Color.white;
			// Commit makes tk2d rebuild the text mesh so the new scale and colour take effect.
			label.Commit();
		}
		ResetDeckedBlinker();
		ptAssistType = Defs.PtAssistType.None;
		if (ptAssistMarkObj != null)
		{
			ptAssistMarkObj.SetActive(false);
		}
	}

	public void OnDispose()
	{
		OnReset();
		if (unitCell != null)
		{
			unitCell.OnDispose();
		}
		if (jewelCell != null)
		{
			jewelCell.OnDispose();
		}
	}

	/// <summary>
	/// Restarting the timer is all that is needed; Update reads shakeTimer every frame and moves
	/// the anchor until the timer reaches zero.
	/// </summary>
	public void Shake()
	{
		shakeTimer = ShakeTime;
	}

	/// <summary>
	/// Decked takes priority: the exploring state is queried only when the unit is not in a deck,
	/// so at most one of the two marks is turned on here. When either mark is shown, the blinker is
	/// reset.
	/// </summary>
	public void Setup(UnitModel unitModel, bool _isDetailBadge)
	{
		if (unitCell != null)
		{
			unitCell.Setup(unitModel, _isDetailBadge);
		}
		bool isDecked = UserManager.Instance.IsDecked(unitModel.Uid);
		bool isExploring = false;
		DeckedMark = isDecked;
		if (!isDecked)
		{
			isExploring = MenuManager.Instance.IsExploring(unitModel.Uid);
			ExploreMark = isExploring;
		}
		if ((isDecked || isExploring) && deckedBlinker != null)
		{
			deckedBlinker.Reset();
		}
		SetDisabledSprite(unitModel);
	}

	/// <summary>
	/// Unlike Setup, this clears both marks and takes the favourite flag from MenuManager's
	/// favourite list.
	/// </summary>
	public void SetupDeck(UnitModel unitModel, bool _isDetailBadge)
	{
		if (unitCell != null)
		{
			unitCell.Setup(unitModel, _isDetailBadge);
		}
		Favorite = MenuManager.Instance.FavoriteUnitContains(unitModel.Uid);
		DeckedMark = false;
		ExploreMark = false;
		SetDisabledSprite(unitModel);
	}

	/// <summary>
	/// Album mode enlarges the label to ALBUM_LABEL_SCALE, sets its texture gradient and clears the
	/// favourite flag; OnReset later restores the default scale.
	/// </summary>
	public void SetupMaster(UnitMasterModel model, bool isAlbum = false)
	{
		if (unitCell != null)
		{
			unitCell.SetupMaster(model, 1);
		}
		if (isAlbum)
		{
			label.scale = new Vector3(ALBUM_LABEL_SCALE, ALBUM_LABEL_SCALE, 1f);
			label.textureGradientX = 1;
			label.textureGradientY = 0;
			label.Commit();
			Favorite = false;
		}
		SetDisabledSprite(model);
	}

	/// <summary>
	/// Shows the shared placeholder sprite found in Awake instead of the unit's art, but still
	/// stores the master model, so unitMasterModel and SortableUnit return it. The mask uses the
	/// non-awakening variant.
	/// </summary>
	public void SetupUnknown(UnitMasterModel model)
	{
		if (unitCell != null)
		{
			unitCell.SetupOverSprite(spriteData, unknownSpriteId);
			unitCell.unitMasterModel = model;
		}
		Favorite = false;
		isUnknown = true;
		label.scale = new Vector3(ALBUM_LABEL_SCALE, ALBUM_LABEL_SCALE, 1f);
		label.textureGradientX = 1;
		label.textureGradientY = 0;
		label.Commit();
		SetDisabledSpriteDefault();
	}

	/// <summary>
	/// Switches the cell to its jewel view, clears the unit-only marks and the selection count, and
	/// picks the mask sprite from the jewel model.
	/// </summary>
	public void SetupJewel(JewelModel jewelModel)
	{
		unitCell.gameObject.SetActive(false);
		jewelCell.gameObject.SetActive(true);
		if (jewelCell != null)
		{
			jewelCell.Setup(jewelModel);
		}
		Favorite = false;
		DeckedMark = false;
		ExploreMark = false;
		SelectedCount = 0;
		SetJewelDisabledSprite(jewelModel);
	}

	public void UpdateBadges()
	{
		if (unitCell != null)
		{
			unitCell.OnUpdateBadges();
		}
	}

	public void Blink(float blinkTime, Action whenEnd = null)
	{
		if (unitCell != null)
		{
			unitCell.Blink(blinkTime, whenEnd);
		}
	}

	public void ResetDeckedBlinker()
	{
		if (deckedBlinker != null)
		{
			deckedBlinker.Reset();
		}
	}

	/// <summary>
	/// The assist type is always stored, but the mark is shown only when neither the decked nor the
	/// explore mark is on; a type of None hides it.
	/// </summary>
	public void UpdatePtAssist(Defs.PtAssistType ptAssistType_)
	{
		ptAssistType = ptAssistType_;
		if (!DeckedMark && !ExploreMark)
		{
			if (ptAssistType == Defs.PtAssistType.None)
			{
				if (ptAssistMarkObj != null)
				{
					ptAssistMarkObj.SetActive(false);
				}
			}
			else
			{
				ActivatePtAssistMark();
				if (ptAssistMark != null)
				{
					ptAssistMark.Setup(ptAssistType, unitModel);
				}
				else
				{
					Debug.LogError("error");
				}
			}
		}
		else if (ptAssistMarkObj != null)
		{
			ptAssistMarkObj.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the static sprite caches if this is the first cell to get here, finds the mark,
	/// blinker and mask components, then resets the cell.
	/// </summary>
	private void Awake()
	{
		if (spriteData == null && unitSprite != null)
		{
			spriteData = unitSprite.Collection;
		}
		if (unknownSpriteId < 0 && unitSprite != null)
		{
			unknownSpriteId = unitSprite.GetSpriteIdByName("mmi_frame01");
		}
		if (deckedMarkObj != null)
		{
			deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
			deckedBlinker = deckedMarkObj.GetComponent<DeckedBlinker>();
		}
		if (disabledObj != null)
		{
			disabledSprite = disabledObj.GetComponent<tk2dSprite>();
		}
		OnReset();
	}

	private void Update()
	{
		// Badges are refreshed every frame. In Simple mode this happens only while the label is
		// empty or reads NEW. In Detail mode it happens whenever the label has text, using simple
		// badges when the label reads NEW and detailed badges otherwise.
		if (Label != null && unitCell.GetShowBadgeType == UnitCellController.ShowBadgeType.Simple && (string.IsNullOrEmpty(Label.text) || Label.text == "NEW"))
		{
			unitCell.OnUpdateBadges(detail: false);
		}
		if (Label != null && unitCell.GetShowBadgeType == UnitCellController.ShowBadgeType.Detail && !string.IsNullOrEmpty(Label.text))
		{
			if (Label.text == "NEW")
			{
				unitCell.OnUpdateBadges(detail: false);
			}
			else
			{
				unitCell.OnUpdateBadges(detail: true);
			}
		}
		if (0f < shakeTimer)
		{
			shakeTimer -= Time.deltaTime;
			Vector3 localPosition = anchor.transform.localPosition;
			if (shakeTimer <= 0f)
			{
				// Snaps back to x = 0 so the last frame's offset does not remain.
				localPosition.x = 0f;
			}
			else
			{
				// A decaying sine: the amplitude falls from 6 at the start (0.3 × 20) to 0, and a
				// phase of timer × 20π gives three full swings in 0.3 s. For example, at
				// shakeTimer 0.275 the offset is sin(5.5π) × 5.5 = -5.5.
				float shakeAmplitude = shakeTimer * 20f;
				localPosition.x = Mathf.Sin(shakeTimer * (float)Math.PI * 20f) * shakeAmplitude;
			}
			anchor.transform.localPosition = localPosition;
		}
	}

	private void SetDisabledSpriteId(bool isAwakening)
	{
		MenuUtility.SetUnitMaskSpriteId(disabledSprite, isAwakening);
	}

	/// <summary>
	/// Every overload ends here. A missing mask sprite skips the update; otherwise the awakening
	/// flag picks the mask through MenuUtility.
	/// </summary>
	private void SetDisabledSprite(bool isAwakening)
	{
		if (!(disabledSprite == null))
		{
			SetDisabledSpriteId(isAwakening);
		}
	}

	/// <summary>
	/// A null model leaves the mask unchanged.
	/// </summary>
	private void SetDisabledSprite(UnitModel unitModel)
	{
		if (unitModel != null)
		{
			SetDisabledSprite(unitModel.IsAwakening);
		}
	}

	private void SetDisabledSprite(UnitMasterModel unitMasterModel)
	{
		if (unitMasterModel != null)
		{
			SetDisabledSprite(unitMasterModel.IsAwakening);
		}
	}

	private void SetDisabledSpriteDefault()
	{
		SetDisabledSprite(false);
	}

	private void SetJewelDisabledSprite(JewelModel jewelModel)
	{
		if (!(disabledSprite == null))
		{
			MenuUtility.SetJewelMaskSpriteId(disabledSprite, jewelModel);
		}
	}

	/// <summary>
	/// The mark is created from MenuFactory on first use and placed at the origin of the decked
	/// mark's parent; later calls only reactivate the existing object.
	/// </summary>
	private void ActivatePtAssistMark()
	{
		if (ptAssistMarkObj == null)
		{
			ptAssistMarkObj = MenuFactory.Instance.CreatePtAssistMark();
			ptAssistMarkObj.transform.parent = deckedMarkObj.transform.parent;
			ptAssistMarkObj.transform.localPosition = Vector3.zero;
			ptAssistMark = ptAssistMarkObj.GetComponent<PtAssistMarkController>();
		}
		else
		{
			ptAssistMarkObj.SetActive(true);
		}
	}
}

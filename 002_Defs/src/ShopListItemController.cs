/*
 * Fills one purchasable row of the shop list from a PurchaseModel. Awake caches the text and
 * sprite components, so it must run before Setup. Setup picks between two layouts. The plus layout
 * is used when the model reports a bonus and shows the name, store price, a limit label and the
 * first bonus reward. The normal layout shows only the name and price, and each layout has its own
 * background tint. A long press on the cell in the Menu scene hands the bonus unit stored by
 * SetupBonus to the list view that owns the cell.
 */
using UnityEngine;

public class ShopListItemController : MonoBehaviour
{
	public string numStringFormat				= string.Empty;
	public string priceStringFormat				= string.Empty;
	public string countLimitedFormat			= string.Empty;

	public GameObject bonusItemObj				= null;
	private RewardSlotItemController bonusItem	= null;
	public GameObject normalItemRoot			= null;
	public GameObject plusItemRoot				= null;
	public GameObject normalNumObj				= null;
	private UIShadowTextController normalNum	= null;
	public GameObject normalPriceObj			= null;
	private UIShadowTextController normalPrice	= null;
	public GameObject plusNumObj				= null;
	private UIShadowTextController plusNum		= null;
	public GameObject plusPriceObj				= null;
	private UIShadowTextController plusPrice	= null;
	public GameObject disabledObj				= null;
	public GameObject plus						= null;
	public GameObject limitedLabelObj			= null;
	private UIShadowTextController limitedLabel	= null;
	public GameObject normalNumOnIconObj		= null;
	private UIShadowTextController normalNumOnIcon	= null;
	public GameObject bgSpriteObj				= null;
	private tk2dSprite bgSprite					= null;

	private PurchaseModel model					= null;
	private UnitModel bonusUnit					= null;

	/// <summary>
	/// True only when a model is set and its bonuses array has at least one entry. SetupBonus
	/// checks this itself rather than relying on the mode Setup chose.
	/// </summary>
	private bool HasBonus { get { return model != null && model.bonuses != null && 0 < model.bonuses.Length;} }

	void Awake()
	{
		bgSprite				= bgSpriteObj.GetComponent<tk2dSprite>();
		bonusItem				= bonusItemObj.GetComponent<RewardSlotItemController>();
		normalNum				= normalNumObj.GetComponent<UIShadowTextController>();
		normalPrice				= normalPriceObj.GetComponent<UIShadowTextController>();
		plusNum					= plusNumObj.GetComponent<UIShadowTextController>();
		plusPrice				= plusPriceObj.GetComponent<UIShadowTextController>();
		limitedLabel			= limitedLabelObj.GetComponent<UIShadowTextController>();
		normalNumOnIcon			= normalNumOnIconObj.GetComponent<UIShadowTextController>();
	}

	public PurchaseModel purchaseModel { get { return model; } }

	private void SetupBonus()
	{
		if(!HasBonus) { UnityUtility.Deactive(bonusItemObj); return; }

		UnityUtility.Active(bonusItemObj);
		// Only the first bonus entry is displayed; any further entries are not read.
		PurchaseBonusData reward = model.bonuses[0];

		bonusItem.Setup((GameUtility.RewardType)reward.type, reward.id, reward.cnt, reward.monSlv, reward.badges, reward.monLv, reward.sub1Attr, reward.sub2Attr);

		// Kept for the long-press handler, and null until a bonus has been set up.
		bonusUnit = bonusItem.RewardUnit;
	}

	public void Setup(PurchaseModel _model, Camera _camera)
	{
		model = _model;

		bool plusMode = model.HasBonus;
		plusItemRoot.SetActive(plusMode);

		// Concatenating with string.Empty turns the stone count into text; for example, 120
		// becomes "120". The count is set in both layouts.
		normalNumOnIcon.Text	= string.Empty + model.mstone;

		if(plusMode)
		{
			plusNum.Text		= model.name;
			plusPrice.Text		= PurchaseManager.Instance.GetProductPrice(model.key, model.price);
			// The label object is shown only for a positive count, whose text goes through
			// countLimitedFormat. A negative count writes the no-limit text, and zero leaves the
			// text as it was.
			limitedLabelObj.SetActive(model.bnsLimitCnt > 0);

			if(model.bnsLimitCnt > 0) { limitedLabel.Text = string.Format(countLimitedFormat, model.bnsLimitCnt); }
			else if(model.bnsLimitCnt < 0)	{ limitedLabel.Text = StringUtility.PURCHASE_ITEM_LABEL_NONLIMIT_COUNTS; }
			SetupBonus();

			bgSprite.color		= new Color(1.0f, 0.917647064f, 0.0f, 1.0f);
		}
		else
		{
			normalNum.Text		= model.name;
			normalPrice.Text	= PurchaseManager.Instance.GetProductPrice(model.key, model.price);
			bgSprite.color		= new Color(0.9019608f, 0.854901969f, 0.7137255f, 1.0f);
		}

		// A status of 0 disables the scroll cell and leaves disabledObj as the prefab set it; any
		// other status hides disabledObj.
		if(model.status == 0)
		{
			UIScrollCellController cellController	= this.gameObject.GetComponent<UIScrollCellController>();
			cellController.Disabled					= true;
		}
		else
		{
			disabledObj.SetActive(false);
		}
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		// Long presses outside the Menu scene are ignored.
		if(SceneManager.Instance.Scene != SceneName.Menu) { return; }


		UIScrollCellController cell = this.gameObject.GetComponent<UIScrollCellController>();
		if(cell != null && cell.targetObject != null)
		{
			// A missing cell, target object or list controller ends the handler without doing
			// anything.
			MStoneListViewController controller = cell.targetObject.GetComponent<MStoneListViewController>();
			if(controller != null)
			{
				controller.OpenUnitDetail(bonusUnit);
			}
		}
	}
}

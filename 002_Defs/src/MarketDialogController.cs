/*
 * Fills a purchase confirmation dialog for a market item. Awake finds every label and the five
 * reward slots by child path under Base, so the prefab hierarchy must match those paths. Setup
 * then writes the texts, with the price coming from the purchase manager by product id, and lays
 * out the rewards: daily continuous-bonus contents take the first slots, regular contents follow,
 * and the slots left over are hidden.
 */
using System.Text;
using UnityEngine;

public class MarketDialogController : UIDialogViewController
{
	private const int SlotCount = 5;

	private tk2dTextMesh titleLabel;

	private tk2dTextMesh explainLabel;

	private tk2dTextMesh noticeLabel;

	private tk2dTextMesh infoLabel;

	private UIShadowTextController productNameLabel;

	private UIShadowTextController priceLabel;

	private tk2dTextMesh submitLabel;

	private tk2dTextMesh cancelLabel;

	private tk2dTextMesh detailLabel;

	private MarketSlotItemController[] rewardItems;

	private void Awake()
	{
		this.titleLabel = base.transform.Find("Base/Title/Text").GetComponent<tk2dTextMesh>();
		this.explainLabel = base.transform.Find("Base/explain").GetComponent<tk2dTextMesh>();
		this.noticeLabel = base.transform.Find("Base/notice").GetComponent<tk2dTextMesh>();
		this.infoLabel = base.transform.Find("Base/Bottom/info").GetComponent<tk2dTextMesh>();
		this.noticeLabel = base.transform.Find("Base/notice").GetComponent<tk2dTextMesh>();
		this.productNameLabel = base.transform.Find("Base/Bottom/TitlePrice/TitleLabel").GetComponent<UIShadowTextController>();
		this.priceLabel = base.transform.Find("Base/Bottom/TitlePrice/PriceLabel").GetComponent<UIShadowTextController>();
		this.submitLabel = base.transform.Find("Base/RightButton/ButtonText").GetComponent<tk2dTextMesh>();
		this.cancelLabel = base.transform.Find("Base/LeftButton/ButtonText").GetComponent<tk2dTextMesh>();
		this.detailLabel = base.transform.Find("Base/DetailButton/ButtonText").GetComponent<tk2dTextMesh>();
		// Slots Item1 to Item5 under Base/Items/RewardItemRoot, five in all to match SlotCount.
		this.rewardItems = new MarketSlotItemController[5];
		for (int i = 0; i < 5; i++)
		{
			this.rewardItems[i] = base.transform.Find("Base/Items/RewardItemRoot/Item" + (i + 1)).GetComponent<MarketSlotItemController>();
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(MarketItemModel model)
	{
		// A null model leaves the dialog as Awake built it.
		if (model == null)
		{
			return;
		}
		this.titleLabel.text = StringUtility.DIALOG_MARKET_CONFIRM_TITLE;
		this.titleLabel.Commit();
		this.explainLabel.text = model.description;
		this.explainLabel.Commit();
		StringBuilder stringBuilder = new StringBuilder();
		// The gacha notice, when needed, is placed before the mail-limit notice, which is
		// formatted with the maximum mail count.
		if (model.ContainsGacha)
		{
			stringBuilder.Append(StringUtility.DIALOG_MARKET_CONFIRM_NOTICE_GACHA);
		}
		stringBuilder.Append(string.Format(StringUtility.DIALOG_MARKET_CONFIRM_NOTICE_FORMAT, UnityUtility.NumString(GameUtility.MAIL_NUM_MAX)));
		this.noticeLabel.text = stringBuilder.ToString();
		this.noticeLabel.Commit();
		this.infoLabel.text = MenuUtility.GetMarketInfoString(model, WWWManager.Instance.Now);
		this.infoLabel.Commit();
		this.productNameLabel.Text = model.name;
		this.priceLabel.Text = PurchaseManager.Instance.GetProductPrice(model.productId, model.price);
		this.submitLabel.text = StringUtility.PURCHASE_MSTONE_YES;
		this.submitLabel.Commit();
		this.cancelLabel.text = StringUtility.BACK;
		this.cancelLabel.Commit();
		this.detailLabel.text = StringUtility.Menu.Parts.Market.ItemDetailButton;
		this.detailLabel.Commit();
		// Example: 2 daily contents and 2 regular contents fill slots 0-1 with the daily flag and
		// day count, fill slots 2-3 with regular items, and hide slot 4. The two counts together
		// must not exceed five.
		int continuousBonusCount = model.ContinuousBonusCount;
		if (0 < continuousBonusCount)
		{
			int days = model.daily.days;
			for (int i = 0; i < continuousBonusCount; i++)
			{
				MarketItemContentModel model2 = model.daily.contents[i];
				this.rewardItems[i].Setup(model2, true, days);
			}
		}
		// A null contents array counts as zero regular items.
		int num = (model.contents != null) ? model.contents.Length : 0;
		for (int j = 0; j < num; j++)
		{
			int num2 = continuousBonusCount + j;
			MarketItemContentModel model3 = model.contents[j];
			this.rewardItems[num2].Setup(model3, false, 0);
		}
		for (int k = continuousBonusCount + num; k < 5; k++)
		{
			this.rewardItems[k].gameObject.SetActive(false);
		}
	}
}

/*
 * Fills one market list row from a MarketItemModel: the name and price labels, up to five slot
 * items, an info or remaining-days label and a banner sprite. Awake looks up every child object by
 * path, so Setup must come after it. Setup then picks the suspended or the normal layout. While
 * the row is shown, Update refreshes the info text and disables the row once the model has
 * expired. A long message from a unit cell passes that cell's unit model to the callback given to
 * Setup.
 */
using System;
using UnityEngine;

public class MarketListItemController : MonoBehaviour
{
    #region members
    private MarketItemModel model;
    /// <summary>
    /// Five slot controllers found in Awake under Item1 to Item5; Setup fills them by index, so the
    /// daily count plus the contents count must not exceed five.
    /// </summary>
    private MarketSlotItemController[] items;
    private UIShadowTextController nameLabel;
    private UIShadowTextController priceLabel;
    private tk2dTextMesh infoLabel;
    private GameObject disabledObj;

    private GameObject normalAnchor;
    private GameObject suspendAnchor;
    private tk2dTextMesh suspendInfoLabel;

    private tk2dSprite bannerSprite;
    /// <summary>
    /// The collection the banner held when Awake ran, kept so the default sprite can still be shown
    /// when the collection passed to Setup is missing or lacks the sprite.
    /// </summary>
    private tk2dSpriteCollectionData originalBannerSpriteCollection;
    private System.Action<UnitModel> whenUnitDetail;

    private const string BannerSpriteNameDefault = "msp_banner01";

    private const int ItemNumMax = 5;
    #endregion

    public MarketItemModel Model
    {
        get
        {
            return model;
        }
    }

    public void Setup(MarketItemModel _model, tk2dSpriteCollectionData spColData, System.Action<UnitModel> _whenUnitDetail)
    {
        model = _model;
        whenUnitDetail = _whenUnitDetail;
        nameLabel.Text = model.name;
        priceLabel.Text = PurchaseManager.Instance.GetProductPrice(model.productId, model.price);

        // Daily bonus contents take the first slots and regular contents follow them. For example,
        // 2 daily and 2 regular contents fill slots 0 and 1 with daily items, slots 2 and 3 with
        // regular items, and the last loop hides slot 4.
        var continuousBonusCount = model.ContinuousBonusCount;
        if (0 < continuousBonusCount)
        {
            // Each daily slot receives the package length in days; regular slots receive 0 and
            // false.
            var length = model.daily.days;
            for (int i = 0; i < continuousBonusCount; i++)
            {
                UnityUtility.Active(items[i].gameObject);
                MarketItemContentModel content = model.daily.contents[i];
                items[i].Setup(content, true, length);
            }
        }

        var contentsCount = model.ContentsCount;
        for (int i = 0; i < contentsCount; i++)
        {
            var index = continuousBonusCount + i;
            UnityUtility.Active(items[index].gameObject);
            MarketItemContentModel content = model.contents[i];
            items[index].Setup(content, false, 0);
        }

        for (int i = (contentsCount + continuousBonusCount); i < items.Length; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        // In the suspended layout the label shows days left, computed as days minus days received:
        // a 7-day package with 3 days received shows 4. The row is then disabled.
        if (IsSuspended())
        {
            normalAnchor.SetActive(false);
            suspendAnchor.SetActive(true);
            var receivedDays = MenuManager.Instance.GetDailyPackageReceivedDays(model.id);
            UnityUtility.SetText(suspendInfoLabel, string.Format(StringUtility.Menu.Parts.Market.ItemRemainDays, model.daily.days - receivedDays));

            DisableCell();
        }
        else
        {
            normalAnchor.SetActive(true);
            suspendAnchor.SetActive(false);

            // 状態
            if (model.status == 0)
            {
                // Both branches set the Disabled flag and the overlay, so running Setup again with
                // another status leaves them consistent.
                DisableCell();
            }
            else
            {
                this.gameObject.GetComponent<UIScrollCellController>().Disabled = false;
                disabledObj.SetActive(false);
            }

            // 補足情報
            UpdateInfoLabel();
        }

        // 画像の適用
        SetBannerSprite(model.SpriteName, spColData);
    }

    private void Awake()
    {
        items = new MarketSlotItemController[ItemNumMax];

        for (int i = 0; i < ItemNumMax; i++)
        {
            string path = "Anchor/ItemAnchor/Item" + (i + 1);
            items[i] = transform.Find(path).GetComponent<MarketSlotItemController>();
        }

        nameLabel = transform.Find("Anchor/Title/NameLabel").GetComponent<UIShadowTextController>();
        priceLabel = transform.Find("Anchor/Price/PriceLabel").GetComponent<UIShadowTextController>();
        bannerSprite = transform.Find("Anchor/banner").GetComponent<tk2dSprite>();
        originalBannerSpriteCollection = bannerSprite.Collection;

        infoLabel = transform.Find("Anchor/NormalAnchor/infoLabel").GetComponent<tk2dTextMesh>();
        disabledObj = transform.Find("Anchor/Disabled").gameObject;

        normalAnchor = transform.Find("Anchor/NormalAnchor").gameObject;
        suspendAnchor = transform.Find("Anchor/SuspendAnchor").gameObject;
        suspendInfoLabel = transform.Find("Anchor/SuspendAnchor/Arrow/infoLabel").GetComponent<tk2dTextMesh>();
    }

    private void Update()
    {
        UpdateInfoLabel();

        // 終了を超えて来た場合、セルを無効にする
        if (!disabledObj.activeSelf && model.HasExpired(WWWManager.Instance.Now))
        {
            DisableCell();
        }
    }

    private void UpdateInfoLabel()
    {
        // The info label lives under the normal anchor, so it is only rewritten in the normal
        // layout, never in the suspended one.
        if (normalAnchor.activeSelf)
        {
            var now = WWWManager.Instance.Now;
            infoLabel.text = MenuUtility.GetMarketInfoString(model, now);
            infoLabel.Commit();
        }
    }

    /// <summary>
    /// Nothing happens when no callback was given, when the object has no UnitCellController, or
    /// when that cell has no unit model.
    /// </summary>
    private void RecievedCellLongMessage(GameObject obj)
    {
        if (whenUnitDetail == null)
        {
            return;
        }

        UnitCellController unitCell = obj.GetComponent<UnitCellController>();
        if (unitCell != null && unitCell.unitModel != null)
        {
            whenUnitDetail(unitCell.unitModel);
        }
    }

    private void SetDefaultBannerSprite()
    {
        bannerSprite.SetSprite(originalBannerSpriteCollection, BannerSpriteNameDefault);
    }

    /// <summary>
    /// Falls back to the default banner in three cases: spColData is null, the name is not found
    /// (the lookup returns the -1 passed as default), or the lookup throws.
    /// </summary>
    private void SetBannerSprite(string spriteName, tk2dSpriteCollectionData spColData)
    {
        if(bannerSprite == null)    {   return; }

        if(spColData == null)
        {
            SetDefaultBannerSprite();
            return;
        }

        try
        {
            int sprID = spColData.GetSpriteIdByName(spriteName, -1);
            if(sprID < 0)
            {
                SetDefaultBannerSprite();
                return;
            }

            bannerSprite.SetSprite(spColData, sprID);
        }
        catch(Exception)
        {
            SetDefaultBannerSprite();
        }
    }

    private void DisableCell()
    {
        UIScrollCellController cellController = this.gameObject.GetComponent<UIScrollCellController>();
        cellController.Disabled = true;
        disabledObj.SetActive(true);
    }

    /// <summary>
    /// A row counts as suspended only if the package has a continuous bonus and the model reports
    /// it receivable for the days already received, excluding the last day.
    /// </summary>
    private bool IsSuspended()
    {
        if (!model.HasContinuousBonus)
        {
            return false;
        }

        var receivedDays = MenuManager.Instance.GetDailyPackageReceivedDays(model.id);
        return model.IsContinuousBonusRecievableExceptLastDay(receivedDays);
    }
}

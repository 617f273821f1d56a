/*
 * Fills a gacha cell's mixed label with an extra draw's play count and price, and its limitation
 * label with the plays left. Awake looks up the "Label", "logoSprite" and "Limitation" children.
 * BuildExtra writes the main label according to the payment type and then calls UpdateLimitation,
 * which shows or hides the limitation root. Build only stores the master model that Id and Type
 * read. UpdateLimitation reads extraGacha, so it must follow a BuildExtra call.
 */
using UnityEngine;
using System;

public class GachaCellController : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Body
	//-------------------------------------------------------------------------

	private const float BodyNumberFontSize				= 1.0f;

	private const float BodyUnitFontSize				= 0.9f;
	
	private const float BodyPostfixFontSize				= 0.7f;

	private const float BodySpriteSize					= 0.48f;

	private const float BodyPayNoneFontSize             = 0.96428573f;

	//-------------------------------------------------------------------------
	// Limitation
	//-------------------------------------------------------------------------
	
	private const float LimitationBodyCharactorFontSize	= 0.57f;

	private const float LimitationBodyNumberFontSize	= 0.72f;

	//-------------------------------------------------------------------------

	private UIMixedLabelController label;

	// ロゴ
	private tk2dSprite logoSprite;
	
	// リミットルートオブジェクト
	private GameObject limitationRoot;
	
	// リミット矢印スプライト
	private tk2dSprite arrowSprite;
	
	// ラベル
	private UIMixedLabelController limitationLabel;

	// 情報
	private GachaMasterModel model = null;

	/// <summary>
	/// Extra draw data set by BuildExtra and read again whenever UpdateLimitation refreshes the
	/// remaining count.
	/// </summary>
	private ExtraGachaModel extraGacha = null;

	//-------------------------------------------------------------------------
	
	public GameUtility.GachaId Id {
		// Requires a model set through Build or BuildExtra, because the field starts out null.
		get { return (GameUtility.GachaId)model.id; }
	}

	public GameUtility.GachaType Type {
		// Only an exact NormalGachaMasterModel maps to Normal; any other runtime type, including a
		// subclass, maps to Fcoin.
		get { return (model.GetType() == typeof(NormalGachaMasterModel) ? GameUtility.GachaType.Normal : GameUtility.GachaType.Fcoin); }
	}

	public tk2dSprite LogoSprite {
		get { return logoSprite; }
	}

	public tk2dSprite ArrowSprite {
		get { return arrowSprite; }
	}
	
	//-------------------------------------------------------------------------
	
	public void Build(GachaMasterModel model_)
	{
		this.model = model_;
	}

	public void BuildExtra(GachaMasterModel model_, ExtraGachaModel extraGacha_)
	{
        this.model = model_;
		BuildExtra (extraGacha_);
	}

	public void BuildExtra(ExtraGachaModel extraGacha_)
	{
		this.extraGacha = extraGacha_;
		// price is shown only in the paid branches; the GachaPayType.None branch ignores it.
		int price = extraGacha.price;

		// Each BuildExtra call runs the whole Initialize, append and Build sequence on the label,
		// so calling it again rebuilds the label for new data.
		this.label.Initialize();
		label.AppendText(UnityUtility.NumString(this.extraGacha.playCnt), BodyNumberFontSize);
		label.AppendText(StringUtility.Menu.Gacha.ExtraPlayCount, BodyUnitFontSize);
		// Each paid type appends its currency icon, the price, that currency's unit and then the
		// postfix. None appends the no-payment text and postfix instead. A pay type not listed
		// here leaves only the play count and its unit, for example "10" followed by the
		// play-count text.
		switch (this.extraGacha.PayType) {
		case GachaPayType.None:
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayNone, BodyPayNoneFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		case GachaPayType.BTicket:
			label.AppendSprite(MenuUtility.GetLoginBonusSpriteName(GameUtility.RewardType.BTicket), BodySpriteSize);
			label.AppendText(UnityUtility.NumString(price), BodyNumberFontSize);
			label.AppendText(StringUtility.REWARD_TYPE_BTICKET_NUM_UNIT, BodyUnitFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		case GachaPayType.Gp:
			label.AppendSprite(MenuUtility.GetLoginBonusSpriteName(GameUtility.RewardType.Point), BodySpriteSize);
			label.AppendText(UnityUtility.NumString(price), BodyNumberFontSize);
			label.AppendText(StringUtility.REWARD_TYPE_POINT_NUM_UNIT, BodyUnitFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		case GachaPayType.Coin:
			label.AppendSprite(MenuUtility.GetLoginBonusSpriteName(GameUtility.RewardType.Coin), BodySpriteSize);
			label.AppendText(UnityUtility.NumString(price), BodyNumberFontSize);
			label.AppendText(StringUtility.REWARD_TYPE_COIN_NUM_UNIT, BodyUnitFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		case GachaPayType.Crystal:
			label.AppendSprite(MenuUtility.GetLoginBonusSpriteName(GameUtility.RewardType.Crystal), BodySpriteSize);
			label.AppendText(UnityUtility.NumString(price), BodyNumberFontSize);
			label.AppendText(StringUtility.REWARD_TYPE_CRYSTAL_NUM_UNIT, BodyUnitFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		case GachaPayType.Stone:
			label.AppendSprite(MenuUtility.GetLoginBonusSpriteName(GameUtility.RewardType.Stone), BodySpriteSize);
			label.AppendText(UnityUtility.NumString(price), BodyNumberFontSize);
			label.AppendText(StringUtility.REWARD_TYPE_STONE_NUM_UNIT, BodyUnitFontSize);
			label.AppendText(StringUtility.Menu.Gacha.ExtraPayPostfix, BodyPostfixFontSize);
			break;
		}
		this.label.Build();
		this.UpdateLimitation();
	}
	
	public void UpdateLimitation()
	{
		// The daily prefix wins when both flags are set. If neither flag is set, the count appears
		// with no prefix.
		if (extraGacha.HasLimit) {
			limitationRoot.SetActive(true);
			limitationLabel.Initialize();
			if (this.extraGacha.IsDailyLimit) {
				limitationLabel.AppendText(StringUtility.Menu.Gacha.ExtraLimitationDailyPrefix, LimitationBodyCharactorFontSize);
			} else if (this.extraGacha.IsTotalLimit) {
				limitationLabel.AppendText(StringUtility.Menu.Gacha.ExtraLimitationTotalPrefix, LimitationBodyCharactorFontSize);
			}
			// Remaining plays are cnt minus doneCnt; for example, a limit of 5 with 2 done shows
			// 3.
			limitationLabel.AppendText(UnityUtility.NumString(this.extraGacha.cnt - this.extraGacha.doneCnt), LimitationBodyNumberFontSize);
			limitationLabel.AppendText(StringUtility.Menu.Gacha.ExtraPlayCount, LimitationBodyCharactorFontSize);
			limitationLabel.Build();
		} else {
			limitationRoot.SetActive(false);
		}
	}

	/// <summary>
	/// A missing "Label", "logoSprite" or "Limitation" child leaves that field null. However, once
	/// "Limitation" exists, its "arrowSprite" and "Label" children must both be present.
	/// </summary>
	private void Awake()
	{
		// 個数・コストラベル
		Transform labelTransform = transform.Find("Label");
		if (labelTransform != null) {
			label = labelTransform.GetComponent<UIMixedLabelController>();
		}
		// ロゴ
		Transform logoSpriteTransform = transform.Find("logoSprite");
		if (logoSpriteTransform != null) {
			logoSprite = logoSpriteTransform.GetComponent<tk2dSprite>();
		}
		// リミット
		Transform limitationTransform = transform.Find("Limitation");
		if (limitationTransform != null) {
			limitationRoot = limitationTransform.gameObject;
			arrowSprite = limitationTransform.Find("arrowSprite").GetComponent<tk2dSprite>();
			limitationLabel = limitationTransform.Find("Label").GetComponent<UIMixedLabelController>();
		}
	}
}

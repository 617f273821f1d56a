using UnityEngine;

/// <summary>
/// Battle ranking list item controller.
/// バトル: ランキング一覧コンポーネント.
/// </summary>
public class BattleRankingListItemController : MonoBehaviour
{
	/// <summary>
	/// Background object.
	/// </summary>
	public GameObject bgObj;
	private tk2dSprite bg;

	/// <summary>
	/// UnitCell prefab.
	/// </summary>
	public GameObject unitCellObj;
	private UnitCellController unitCell;

	/// <summary>
	/// Number object.
	/// </summary>
	public GameObject numberSpriteObj;
	private tk2dSprite numberSprite;

	/// <summary>
	/// Attribute object.
	/// </summary>
	public GameObject attrSpriteObj;
	private tk2dSprite attrSprite;

	/// <summary>
	/// Ranking number label object.
	/// ランキングの順位.
	/// </summary>
	public GameObject numberLabelObj;
	private UIShadowTextController numberLabel;

	/// <summary>
	/// Name label object.
	/// </summary>
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;

	/// <summary>
	/// Level title object.
	/// </summary>
	public GameObject levelTitleObj;
	private UIShadowTextController levelTitle;

	/// <summary>
	/// Level label object.
	/// LV.
	/// </summary>
	public GameObject levelLabelObj;
	private UIShadowTextController levelLabel;

	/// <summary>
	/// Total bp title object.
	/// 通算.
	/// </summary>
	public GameObject totalBpTitleObj;
	private UIShadowTextController totalBpTitle;

	/// <summary>
	/// Total bp label object.
	/// </summary>
	public GameObject totalBpLabelObj;
	private UIShadowTextController totalBpLabel;

	/// <summary>
	/// Today bp title object.
	/// 本日.
	/// </summary>
	public GameObject todayBpTitleObj;
	private UIShadowTextController todayBpTitle;

	/// <summary>
	/// Today bp label object.
	/// </summary>
	public GameObject todayBpLabelObj;
	private UIShadowTextController todayBpLabel;

	/// <summary>
	/// Ranking user model.
	/// バトル: ランキングユーザーモデル.
	/// </summary>
	private RankingUserModel rankingUserModel;
	public RankingUserModel Model {
		get { return rankingUserModel; }
	}

	#region MonoBehaviour

	/// <summary>
	/// The number sprite, attribute sprite and number label are optional per prefab, and all other
	/// objects are required.
	/// </summary>
	void Awake() {
		bg = bgObj.GetComponent<tk2dSprite>();
		unitCell = unitCellObj.GetComponent<UnitCellController>();
		// 順位の数字は3位以降なら直接テキストをいじる.
		if (numberSpriteObj != null) {
			numberSprite = numberSpriteObj.GetComponent<tk2dSprite>();
		}
		// 属性の絵文字はあったらやる.
		if (attrSpriteObj != null) {
			attrSprite = attrSpriteObj.GetComponent<tk2dSprite>();
		}
		// ランキング10位以降は番号を直接入れる.
		if (numberLabelObj != null) {
			numberLabel = numberLabelObj.GetComponent<UIShadowTextController>();
		}
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		levelTitle = levelTitleObj.GetComponent<UIShadowTextController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		totalBpTitle = totalBpTitleObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		todayBpTitle = todayBpTitleObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// Fixed titles are set in Start, after Awake has fetched the labels.
	/// </summary>
	void Start() {
		levelTitle.Text = StringUtility.RANK;
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		todayBpTitle.Text = StringUtility.TODAY_BP_TITLE;
	}

	#endregion
	#region Public

	/// <summary>
	/// Ranks 1 to 3 need the number sprite and background, ranks 4 to 10 need the number sprite,
	/// and ranks above 10 need the number label; a prefab missing the one its rank uses throws.
	/// </summary>
	public void Setup(RankingUserModel model) {
		rankingUserModel = model;
		// The ranking data has only the leader id, so a generic level 1 unit model is built.
		UnitModel unitModel = UnitModel.GetUnitModel(model.lMid, 0, 1, 1, 0, 0, 0, null, null, 0); // 個体情報はもっていない.
		unitCell.Setup(unitModel);
		// 順位はねんどろいどを使うので、直接テキストをいじれない(下にずれちゃう).
		int ranking = rankingUserModel.rank;
		if (ranking <= 3) {
			// Example: rank 2 gives background "mbr_base02" and icon "mbr_ico_2".
			bg.SetSprite("mbr_base0" + ranking);
			numberSprite.SetSprite(string.Format("mbr_ico_{0}", ranking));
		}
		else if (ranking <= 10) {
			// Example: rank 5 gives "mbr_ico02", so the numbered icons start at 01 for rank 4.
			numberSprite.SetSprite(string.Format("mbr_ico{0:D2}", ranking - 3));
		}
		else {
			numberLabel.Text = string.Format(StringUtility.NUMBERING_FORMAT, ranking);
			if (numberSpriteObj != null) {
				numberSpriteObj.SetActive(false);
			}
		}
		// With no attribute sprite object, attrSprite is null here.
		CoreUnitModel.SetAttr(attrSprite, model.attr);
		nameLabel.Text = rankingUserModel.name;
		levelLabel.Text = rankingUserModel.lv.ToString();
		totalBpLabel.Text = rankingUserModel.rgeBPoint.ToString();
		todayBpLabel.Text = rankingUserModel.dPoint.ToString();
	}

	#endregion
}

using UnityEngine;

/// <summary>
/// Guild ranking list item controller.
/// ギルド: ランキング一覧コンポーネント.
/// </summary>
public class GuildRankingListItemController : MonoBehaviour
{
	#region SerializeField

	/// <summary>
	/// Background object.
	/// </summary>
	public GameObject bgObj;
	private tk2dSprite bg;
	
	/// <summary>
	/// Number object.
	/// </summary>
	public GameObject numberSpriteObj;
	private tk2dSprite numberSprite;
	
	/// <summary>
	/// Ranking number label object.
	/// 順位.
	/// </summary>
	public GameObject numberLabelObj;
	private UIShadowTextController numberLabel;
	
	/// <summary>
	/// Name label object.
	/// </summary>
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;
	
	/// <summary>
	/// Rank title object.
	/// 階級 ギルドレベルっていう文字らしい.
	/// </summary>
	public GameObject rankTitleObj;
	private UIShadowTextController rankTitle;

	/// <summary>
	/// Rank label object.
	/// 階級 (★).
	/// </summary>
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;
	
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
	/// Unit object.
	/// </summary>
	public GameObject unitObj;
	private UnitCellController unit;

	#endregion

	/// <summary>
	/// Guild ranking list model.
	/// ギルド: ランキング一覧モデル.
	/// </summary>
	private GuildRankingListModel model;
	/// <summary>
	/// Reading this before Setup dereferences a null model.
	/// </summary>
	public long Ranking {
		get { return model.rank; }
	}

	#region MonoBehaviour

	void Awake () {
		bg = bgObj.GetComponent<tk2dSprite>();
		// 順位の数字は3位以降なら直接テキストをいじる.
		if (numberSpriteObj != null) {
			numberSprite = numberSpriteObj.GetComponent<tk2dSprite>();
		}
		// ランキング10位以降は番号を直接入れる.
		if (numberLabelObj != null) {
			numberLabel = numberLabelObj.GetComponent<UIShadowTextController>();
		}
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankTitle = rankTitleObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		totalBpTitle = totalBpTitleObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		todayBpTitle = todayBpTitleObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();
		unit = unitObj.GetComponent<UnitCellController>();
	}

	void Start() {
		rankTitle.Text = StringUtility.GUILD_LEVEL_UNIT;
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		todayBpTitle.Text = StringUtility.TODAY_BP_TITLE;
	}

	#endregion
	#region Public

	/// <summary>
	/// Setup the specified model.
	/// </summary>
	/// <param name="_model">Model.</param>
	public void Setup(GuildRankingListModel _model) {
		model = _model;
		// 順位はねんどろいどを使うので、直接テキストをいじれない(下にずれちゃう).
		if (model.rank <= 3) {
			bg.SetSprite("mbr_base0" + model.rank);
			numberSprite.SetSprite(string.Format("mbr_ico_{0}", model.rank));
		}
		else if (model.rank <= 10) {
			numberSprite.SetSprite(string.Format("mbr_ico{0:D2}", model.rank - 3));
		}
		else {
			numberLabel.Text = string.Format(StringUtility.NUMBERING_FORMAT, model.rank);
			if (numberSpriteObj != null) {
				numberSpriteObj.SetActive(false);
			}
		}
		nameLabel.Text = model.name;
		rankLabel.Text = model.lv.ToString();
		totalBpLabel.Text = model.point.ToString();
		todayBpLabel.Text = model.dPoint.ToString();
		unit.SetupMaster(MasterManager.Instance.GetUnit(model.uLMid), 1);
	}

	#endregion
}

/*
 * Renders a ranking row for either a user entry or a guild entry, depending on which Setup
 * overload was called, and picks its rank visuals from that model's rank. Each overload stores its
 * model before SetRank so the Ranking property sees it, then fills the inherited user-info panel
 * through the base Setup.
 */
using UnityEngine;

/// <summary>
/// Ranking list item controller.
/// </summary>
public class RankingListItemController : UserInfoPanelController
{
	//===========================================================================
	// VARIABLE
	//===========================================================================
	/// <summary>
	/// Sprites的な何か
	/// </summary>
	[SerializeField]
	private tk2dSprite background;
	[SerializeField]
	private tk2dSprite numberSprite;
	[SerializeField]
	private UIShadowTextController numberLabel;
	[SerializeField]
	private UIShadowTextController rankTitle;
	[SerializeField]
	private tk2dSprite lineSprite;

	/// <summary>
	/// Gets the ranking user model.
	/// </summary>
	/// <value>The ranking user model.</value>
	public RankingUserModel RankingUserModel { get { return rankingUserModel; } }
	/// <summary>
	/// One of these two is set by each Setup overload; Ranking checks the user model first.
	/// </summary>
	private RankingUserModel rankingUserModel;
	private GuildRankingListModel guildRankModel;

	/// <summary>
	/// 順位
	/// </summary>
	/// <value>The ranking.</value>
	private int Ranking {
		get {
			// With neither model set, the rank falls back to 0, which takes the top-three branch
			// in SetRank.
			if(rankingUserModel != null){
				return rankingUserModel.rank;
			}
			if (guildRankModel != null) {
				return guildRankModel.rank;
			}
			return 0;
		}
	}
	private void Awake()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Setup the specified model.
	/// </summary>
	/// <param name="model">Model.</param>
	public void Setup(RankingUserModel model)
	{
		rankingUserModel = model;
		SetRank ();
		// The user model is stored and SetRank runs before the panel is filled.
		Setup (model.lMid, model.attr, model.name, model.lv, model.vCogs, model.vEmbs, model.rgeBPoint, model.dPoint, 0, false, false, true, false);
	}

	/// <summary>
	/// Setup the specified model.
	/// </summary>
	/// <param name="model">Model.</param>
	public void Setup(GuildRankingListModel model)
	{
		guildRankModel = model;
		SetRank ();
		// A guild row has no attribute and passes null for both list fields, and the rank title is
		// overwritten after the base Setup.
		Setup (model.uLMid, GameUtility.Attr.None, model.name, model.lv, null, null, model.point, model.dPoint, 0, false, false, true, false);
		rankTitle.Text = StringUtility.GUILD_LEVEL_UNIT;
	}

	/// <summary>
	/// Rankを表示
	/// </summary>
	private void SetRank()
	{
		int rank = Ranking;
		// Ranks up to 3 set background, line and number sprites from the rank, so rank 2 gives
		// names built from "2" and "02". Ranks 4 to 10 use number sprites offset by 3, so rank 7
		// gives "mbr_ico04". Higher ranks show a text label and hide the number sprite.
		if (rank <= 3) {
			background.SetSprite (string.Format ("mbr_base0{0}", rank));
			lineSprite.SetSprite (string.Format ("mbr_base{0:D2}_p", rank));
			numberSprite.SetSprite (string.Format ("mbr_ico_{0}", rank));
		} else if (rank <= 10) {
			numberSprite.SetSprite (string.Format ("mbr_ico{0:D2}", rank - 3));
		} else {
			numberLabel.Text = string.Format(StringUtility.NUMBERING_FORMAT, UnityUtility.NumString(rank));
			if (numberSprite != null) {
				UnityUtility.Deactive (numberSprite.gameObject);
			}
		}
	}
}

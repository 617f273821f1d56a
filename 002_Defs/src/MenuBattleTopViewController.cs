/*
 * Shows the battle top screen: the user's earned points, class icon and rank, the battle term, a
 * team view, and slide-in buttons that push ranking, matching and reward lists onto the shared
 * navigation stack. The parent passes the shared header through SetUp, and every pushed screen
 * receives the same header. Initialize builds or refreshes the team view, fills labels from
 * GuildManager's user, and slides the buttons in. When the slide-in finishes, a one-time tutorial
 * may run, followed by a pending battle bonus dialog. While the tutorial flag is set, Update and
 * every button handler return early; otherwise Update re-checks the term each frame, so the
 * ranking button enables or disables as time passes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SmoothMoves;
using System;
using System.Text;

/// <summary>
/// トップ画面
/// </summary>
public class MenuBattleTopViewController : UIViewController
{
	//===========================================================================
	// VARIABLE
	//===========================================================================
	/// <summary>
	/// TAG
	/// </summary>
	private const string TAG = "MenuBattleTopViewController";

	/// <summary>
	/// ヘッダー
	/// </summary>
	private ContentsHeaderViewController headerView;

	/// <summary>
	/// スライドするプレハブを配列で持っておく
	/// </summary>
	public GameObject[] slidePrefabs;

	/// <summary>
	/// 所持bpのラベル
	/// </summary>
	public GameObject earnedBpLabelObj;
	/// <summary>
	/// Resolved in Awake from the inspector object above; the rank, sprite and term fields below
	/// follow the same pattern.
	/// </summary>
	private UIShadowTextController earnedBpLabel;

	/// <summary>
	/// 順位ラベル
	/// </summary>
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;

	/// <summary>
	/// クラスアイコンラベル
	/// </summary>
	public GameObject rankSpriteObj;
	/// <summary>
	/// Its sprite id is looked up by the name that SpriteNameHelper gives for the user's battle
	/// class.
	/// </summary>
	private tk2dSprite rankSprite;

	/// <summary>
	/// 時間ラベル
	/// </summary>
	public GameObject termLabelObj;
	private UIShadowTextController termLabel;

	/// <summary>
	/// ランキングボタン
	/// </summary>
	public GameObject rankingButtonObj;
	/// <summary>
	/// Outside a battle period this button is disabled and its sprite greyed; inside one, both are
	/// restored.
	/// </summary>
	tk2dUIButton rankingButton;
	tk2dSprite rankingButtonSprite;

	/// <summary>
	/// スライドアニメーション
	/// </summary>
	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// チュートリアル
	/// </summary>
	private bool isTutorial;

	/// <summary>
	/// チュートリアル
	/// </summary>
	private bool IsTutorial { get { return isTutorial; } }

	/// <summary>
	/// ユニット詳細
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;

	//============================================
	//パーティ
	//============================================
	public GameObject TeamViewPrefab;
	public GameObject TeamViewRoot;
	/// <summary>
	/// Created on the first Initialize from TeamViewPrefab; later Initialize calls refresh its deck
	/// instead of creating another.
	/// </summary>
	private TeamViewController teamViewController;
	/// <summary>
	/// May be null if the prefab has no fade component; every use checks it first.
	/// </summary>
	private AlphaAnimationController teamViewAlphaAnimation;

	/// <summary>
	/// 文字
	/// </summary>
	[Serializable]
	private class TextLabel{
		/// <summary>
		/// ラベル
		/// </summary>
		public UIShadowTextController bpTitle;
		public UIShadowTextController soloTitle;

		[SerializeField]
		private tk2dTextMesh[] buttons;
		
		public void Setup()
		{
			bpTitle.Text = StringUtility.EARNED_BP_TITLE;
			soloTitle.Text = StringUtility.Menu.Tops.Battle.Title.SoloRank;
			// Labels are assigned by slot: 0 solo ranking, 1 guild ranking, 2 solo reward, 3 guild
			// reward; any slot beyond these gets an empty string.
			for(int i=0; i<buttons.Length; i++){
				string s = string.Empty;
				switch (i) {
				case 0:
					s = StringUtility.Menu.Tops.Battle.Button.SoloRanking;
					break;
				case 1:
					s = StringUtility.Menu.Tops.Battle.Button.GuildRanking;
					break;
				case 2:
					s = StringUtility.Menu.Tops.Battle.Button.SoloReward;
					break;
				case 3:
					s = StringUtility.Menu.Tops.Battle.Button.GuildReward;
					break;
				}
				UnityUtility.SetText(buttons[i], s);

			}
		}
	}

	[SerializeField]
	private TextLabel textLabel;

	//===========================================================================
	// FUNCTION
	//===========================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		earnedBpLabel = earnedBpLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController> ();
		rankSprite = rankSpriteObj.GetComponent<tk2dSprite>();
		termLabel = termLabelObj.GetComponent<UIShadowTextController> ();
		rankingButton = rankingButtonObj.GetComponent<tk2dUIButton> ();
		rankingButtonSprite = rankingButtonObj.GetComponent<tk2dSprite> ();
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected override void Start()
	{
		// The button cells are registered and hidden instantly here, so the Show call in
		// Initialize slides them in from hidden.
		base.Start ();
		SetButtons();
		textLabel.Setup();
		mSlideAnimController.Hide(0, false, null);
	}

	/// <summary>
	/// 設定
	/// </summary>
	public void SetUp(ContentsHeaderViewController hView)
	{
		headerView = hView;
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		// The term refresh is skipped during transitions and while the tutorial is up.
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		UpdatePeriod ();
	}

	private void CreateTeamView()
	{
		// The team view is placed under TeamViewRoot at zero local position and given this
		// screen's detail delegate, so both share one detail view, which Finish and BackMessage
		// close or defer to.
		GameObject res = GameObject.Instantiate(TeamViewPrefab) as GameObject;
		res.transform.parent = TeamViewRoot.transform;
		res.transform.localPosition = Vector3.zero;
		teamViewController = res.GetComponent<TeamViewController>();
		if (teamViewController != null) {
			teamViewController.SetUnitDetailViewDelegate (unitDetailView);
		}
		teamViewAlphaAnimation = res.GetComponent<AlphaAnimationController>();
	}

	/// <summary>
	/// ボタンの作成
	/// </summary>
	private void SetButtons()
	{
		mSlideAnimController.SetCell<GameObject[]>( slidePrefabs );
	}

	//-----------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize (arg, animated);
		if (teamViewController != null) {
			teamViewController.RefreshDeck (0);
		} else {
			CreateTeamView();
		}
		if (teamViewAlphaAnimation != null) {
			teamViewAlphaAnimation.StartAppear(0.2f, null);
		}
		// The header is rebuilt each time because pushed screens, such as the reward list,
		// reconfigure the same shared header through their own SetUp.
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mbb_f_rbt", false);
		headerView.Show (animated, null);
		GuildUserModel modelData = GuildManager.Instance.User;
		earnedBpLabel.Text = modelData.rgeBPoint + StringUtility.BP_NAME;
		rankSprite.spriteId = rankSprite.GetSpriteIdByName(SpriteNameHelper.GetBattleClass(modelData.bClass));
		// A rank of 0 means not ranked yet; a rank of 12 shows "12" followed by RANK_UNIT.
		if (modelData.bRank != 0) {
			rankLabel.Text = modelData.bRank.ToString() + StringUtility.RANK_UNIT;
		} else {
			rankLabel.Text = StringUtility.RANKING_NOT_YET;
		}
		UpdatePeriod ();
		// showedCallback runs once the buttons are in and starts the tutorial check.
		mSlideAnimController.Show(0, animated, showedCallback);
	}

	/// <summary>
	/// A single reused buffer; TimeFormat clears it through Length = 0 before each use.
	/// </summary>
	private StringBuilder sb_TimeFormat = new StringBuilder(32);
	/// <summary>
	/// Month, day and hour are not padded, and minutes are padded to two digits, so hour 9 and
	/// minute 5 give "9:05" after the month and day parts.
	/// </summary>
	private string TimeFormat(DateTime dt){
		sb_TimeFormat.Length = 0;
		sb_TimeFormat.Append(dt.Month);
		sb_TimeFormat.Append (StringUtility.TIME_MONTH);
		sb_TimeFormat.Append(dt.Day);
		sb_TimeFormat.Append (StringUtility.TIME_DAY);
		sb_TimeFormat.Append(dt.Hour);
		sb_TimeFormat.Append(":");
		sb_TimeFormat.Append(string.Format("{0:D2}", dt.Minute ));
		return sb_TimeFormat.ToString();
	}

	/// <summary>
	/// 終了
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish (animated);
		if(headerView != null){
			headerView.Hide(animated, null);
		}
		if (teamViewController != null) {
			// The team view is disabled before it finishes and fades out, so it takes no input
			// while leaving.
			teamViewController.Disabled = true;
			teamViewController.Finish ();
			if (teamViewAlphaAnimation != null) {
				teamViewAlphaAnimation.StartDisappear(null);
			}
		}
		unitDetailView.Close ();
		// Slides the buttons out from index 0; hidedCallBack then reports the hide as finished.
		mSlideAnimController.Hide(0, animated, hidedCallBack);
	}

	//-----------------------------------------------------------------------------------
	private void showedCallback()
	{
		// The show is reported finished first, and the bonus dialog waits until any tutorial has
		// ended.
		FinishShowAnimation ();
		CheckBattleTutorial (() => {
			if(GameManager.Instance.HasBattleBonus){
				// The flag is cleared before the dialog opens, so the bonus prompt appears once
				// per award.
				GameManager.Instance.HasBattleBonus = false;
				DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_BATTLE_REWARD_GET, StringUtility.YES, ()=>{
					MenuManager.Instance.CheckRTDataNoMp( ()=>{
						DialogManager.Instance.Hide(null);
					}, true, true);
				}, true, true);
			}
		});
	}
	private void hidedCallBack()
	{
		FinishHideAnimation ();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void UpdatePeriod()
	{
		RgeModel rge = UserManager.Instance.User.RewardRge;
		// In a period, the term shows begin and end and the ranking button is enabled. Outside
		// one, a missing rge or a past term shows BATTLE_TERM_EMPTY, and an upcoming term (now
		// before BeginAt) shows its dates but keeps the button disabled and greyed.
		if (UserManager.Instance.IsBattlePeriod()) {
			termLabel.Text = string.Format(StringUtility.BATTLE_TERM_FORMAT, TimeFormat(rge.BeginAt), TimeFormat(rge.EndAt));
			rankingButton.Disable = false;
			rankingButtonSprite.color = Color.white;
		} else {
			if (rge == null) {
				termLabel.Text = StringUtility.BATTLE_TERM_EMPTY;
			} else if (WWWManager.Instance.Now.Ticks < rge.BeginAt.Ticks) {
				termLabel.Text = string.Format(StringUtility.BATTLE_TERM_FORMAT, TimeFormat(rge.BeginAt), TimeFormat(rge.EndAt)); 
			} else { 
				termLabel.Text = StringUtility.BATTLE_TERM_EMPTY;
			}
			rankingButton.Disable = true;
			rankingButtonSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}
	}

	/// <summary>
	/// メッセージ受け取り
	/// </summary>
	private void RankingBattleMessage(int index)
	{
		// Each button handler shares this guard against transitions and the tutorial; the index
		// argument is not read.
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		CreateMatchingView ();
	}
	private void SoloRankingMessage(int index){
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		CreateSoloRankingView ();
	}
	private void GuildRankingMessage(int index){
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		CreateGuildRankingView ();
	}
	private void SoloRewardMessage(int index)
	{
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		CreateSoloRewardView ();
	}
	private void GuildRewardMessage(int index)
	{
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		CreateGuildRewardView();
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (IsTutorial) {
			return;
		}
		// Only long-pressed objects carrying a UnitCellController open the detail view.
		UnitCellController cell = obj.GetComponent<UnitCellController> ();
		if (cell != null) {
			unitDetailView.Open (cell.unitModel, null, true, false);
		}
	}

	public override bool BackMessage(bool goToTop = false)
	{
		// Returning true lets MenuBattleViewController pop this screen.
		return unitDetailView.BackMessage ();
	}

	//===========================================================================
	// OTHER
	//===========================================================================
	private void CreateMatchingView()
	{
		// Each Create method follows the same pattern: fetch the view by name, hand it the shared
		// header, leave it inactive, and push it onto the stack.
		GameObject listView = MenuFactory.Instance.GetBattleView ("BattleMatchingListView");
		BattleMatchingListViewController controller = listView.GetComponent<BattleMatchingListViewController> ();
		controller.SetUp (headerView);
		listView.SetActive(false);
		navigation.PushViewController (controller, Vector3.zero, true, null);
	}

	private void CreateSoloRankingView()
	{
		GameObject listView = MenuFactory.Instance.GetBattleView ("BattleRankingListView");
		BattleRankingListViewController controller = listView.GetComponent<BattleRankingListViewController> ();
		controller.SetUp (headerView);
		listView.SetActive(false);
		navigation.PushViewController (controller, Vector3.zero, true, null);
	}
	private void CreateGuildRankingView()
	{
		GameObject listView = MenuFactory.Instance.GetBattleView ("GuildRankingListView");
		GuildRankingListViewController controller = listView.GetComponent<GuildRankingListViewController> ();
		controller.SetUp (headerView);
		listView.SetActive(false);
		navigation.PushViewController (controller, Vector3.zero, true, null);

	}

	private void CreateSoloRewardView()
	{
		GameObject listView = MenuFactory.Instance.GetBattleView ("BattleRewardListView");
		BattleRewardListViewController controller = listView.GetComponent<BattleRewardListViewController> ();
		controller.SetUp (headerView);
		listView.SetActive(false);
		navigation.PushViewController (controller, Vector3.zero, true, null);
	}
	private void CreateGuildRewardView()
	{
		GameObject listView = MenuFactory.Instance.GetBattleView ("GuildRewardListView");
		GuildRewardListViewController controller = listView.GetComponent<GuildRewardListViewController> ();
		controller.SetUp (headerView);
		listView.SetActive(false);
		navigation.PushViewController (controller, Vector3.zero, true, null);
	}

	/// <summary>
	/// チュートリアルチェック
	/// </summary>
	private void CheckBattleTutorial(System.Action whenEnd)
	{
		// While the tutorial images are up, isTutorial blocks input. If result is true, the
		// tutorial is marked clear and endFunc runs through that call's callback; otherwise
		// endFunc runs at once and the tutorial stays uncleared. If it is already cleared, whenEnd
		// runs right away.
		if(!TutorialManager.Instance.IsExtTutorialClear(1070)) {
			// 未クリアなら作成
			isTutorial = true;
			DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1070), false, GameUtility.DialogPosition.Middle, (bool result) => {
				System.Action endFunc = () => {
					isTutorial = false;
					if( whenEnd != null ){
						whenEnd();
					}
				};
				if( result ){
					TutorialManager.Instance.SetExtTutorialClear(1070, endFunc);
				} else {
					endFunc();
				}
			}, false, true);
			
		}else if (whenEnd != null) {
			whenEnd();
		}
	}

}

/*
 * Shows a scrollable list of reward tiers from one of two sources, picked by the isClass flag:
 * rank-range rewards from RequestBattleGetReward, or point-threshold rewards from
 * RequestClassGetReward. A parent must pass the shared header through SetUp before Start, because
 * Start builds the header through it. Initialize locks scrolling and, when animated, fetches and
 * builds cells through RefreshList, which unlocks only after the cells slide in. ChangeMessage
 * flips isClass, slides the current cells out behind a loading dialog, and then fetches again. An
 * empty result or a not-found error shows the empty-list notice instead of cells, and back presses
 * go to the shared unit detail view.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle reward list view controller.
/// </summary>
public class BattleRewardListViewController : UIViewController, IContentsHeaderView
{
	//===========================================================================
	// VARIABLE
	//===========================================================================
	/// <summary>
	/// TAG
	/// </summary>
	private const string TAG = "BattleRewardListViewController";

	/// <summary>
	/// ヘッダー
	/// </summary>
	private ContentsHeaderViewController headerView;

	/// <summary>
	/// Holds the empty-list notice; it is hidden in Start and ChangeList and shown when a build
	/// yields no cells or the fetch reports not found.
	/// </summary>
	public GameObject noticeLabelObj;

	/// <summary>
	/// データがないよ
	/// </summary>
	private UIShadowTextController noticeLabel;

	/// <summary>
	/// Start sets this to fully transparent so that StartAppear in Initialize fades the view in
	/// from zero.
	/// </summary>
	private AlphaAnimationController alphaAnimation;

	/// <summary>
	/// リストのスクロールバー
	/// </summary>
	UIScrollViewController mScrollController;

	/// <summary>
	/// スライドアニメーション
	/// </summary>
	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// ユニット詳細
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;

	/// <summary>
	/// クラス
	/// </summary>
	private bool isClass;

	//===========================================================================
	// FUNCTION
	//===========================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		// All components are resolved once here; noticeLabelObj must be assigned in the inspector
		// or the lookup below fails.
		mScrollController = GetComponentInChildren<UIScrollViewController> ();
		mSlideAnimController = GetComponent<UISlideAnimController> ();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController> ();
		alphaAnimation = GetComponent<AlphaAnimationController>();
		// The detail view is rooted under this view's transform; Finish closes it and BackMessage
		// defers to it.
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void SetUp(ContentsHeaderViewController hView)
	{
		// The header is shared with the other battle screens and is not owned here; it must be set
		// before Start, since CreateHeader dereferences it.
		headerView = hView;
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected override void Start ()
	{
		// The header is configured before base.Start, and the notice and alpha are reset so the
		// first Initialize starts hidden.
		CreateHeader ();
		noticeLabelObj.SetActive (false);
		alphaAnimation.SetAlpha(0f);
		base.Start ();
	}

	/// <summary>
	/// ヘッダーの作成
	/// </summary>
	private void CreateHeader()
	{
		// Registers this view, which implements IContentsHeaderView, as the header's receiver, so
		// header button presses arrive as ChangeMessage, TopMessage and BottomMessage.
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.Slide, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		// Title and change-button sprite both depend on current state (battle period and isClass),
		// so they are set from it rather than fixed.
		UpdateHeaderTitle();
		SetChangeButton();
	}

	//-----------------------------------------------------------------------------------
	/// <summary>
	/// リストの作成
	/// </summary>
	private void CreateList (BattleRewardResultModel result)
	{
		MenuFactory factory = MenuFactory.Instance;
		// The scroll controller is reinitialized before any cell is added, and every rebuild after
		// a toggle repeats this.
		mScrollController.Initialize (true);
		for(int i=0; i<result.rewards.Length; i++){
			BattleRewardData reward = result.rewards [i];
			GameObject obj = factory.CreateRewardListItem ();
			RewardListItemController item = obj.GetComponent<RewardListItemController> ();
			// The title depends on the level bounds: maxLv 0 means open-ended, so minLv 101 and
			// maxLv 0 format RANK2 with "101" and an empty string; minLv 1 and maxLv 1 use the
			// single RANK title with "1"; minLv 4 and maxLv 10 format RANK2 with both numbers.
			if (reward.maxLv == 0) {
				item.Setup (string.Format (StringUtility.REWARD_CONDITION_TITLE_RANK2, UnityUtility.NumString (reward.minLv), string.Empty), reward, mScrollController.ListCamera, OpenUnitDetail);
			} else if (reward.minLv == reward.maxLv) {
				item.Setup (string.Format (StringUtility.REWARD_CONDITION_TITLE_RANK, UnityUtility.NumString (reward.minLv)), reward, mScrollController.ListCamera, OpenUnitDetail);
			} else {
				item.Setup (string.Format (StringUtility.REWARD_CONDITION_TITLE_RANK2, UnityUtility.NumString (reward.minLv), UnityUtility.NumString (reward.maxLv)), reward, mScrollController.ListCamera, OpenUnitDetail);
			}
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController> ();
			AddList (cell);
		}
		
		// The slide animator gets the full cell list and is hidden instantly at index 0, so cells
		// stay out of view until RefreshList calls Show(0, true, ...).
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
		mSlideAnimController.Hide(0, false, null);

		// Zero rewards in a successful response shows the notice here; a not-found error reaches
		// the same notice through RefreshList's failure callback instead.
		if (mScrollController.CellArray.Count == 0) {
			noticeLabelObj.SetActive (true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		}
	}
	
	/// <summary>
	/// リストの作成＿クラス
	/// </summary>
	private void CreateClassList (ClassRewardResultModel result)
	{
		MenuFactory factory = MenuFactory.Instance;
		mScrollController.Initialize (true);
		// Each point tier is titled through REWARD_CONDITION_TITLE_BP with its bPoint; unlike
		// CreateList, there is no range case.
		List<ClassRewardData> list = new List<ClassRewardData>(result.rewards);
		foreach(ClassRewardData reward in list){
			GameObject obj = factory.CreateRewardListItem ();
			RewardListItemController item = obj.GetComponent<RewardListItemController> ();
			item.SetupClass (string.Format (StringUtility.REWARD_CONDITION_TITLE_BP, UnityUtility.NumString (reward.bPoint)), reward, mScrollController.ListCamera, OpenUnitDetail);

			UIScrollCellController cell = obj.GetComponent<UIScrollCellController> ();
			AddList (cell);
		}
		
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
		mSlideAnimController.Hide(0, false, null);

		if (mScrollController.CellArray.Count == 0) {
			noticeLabelObj.SetActive (true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		}
	}

	/// <summary>
	/// リストに追加
	/// </summary>
	private void AddList(UIScrollCellController cell)
	{
		// Cells are parented under this view and target it before the scroll controller takes
		// them, so they move and deactivate together with this view.
		cell.gameObject.transform.parent = this.gameObject.transform;
		cell.targetObject = this.gameObject;
		mScrollController.AddCell (cell);
	}
	//-----------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize (arg, animated);
		// Scrolling is locked first; both branches unlock only in a show-completion callback,
		// after the cells have finished sliding in.
		mScrollController.OnLock ();
		// Animated entry fetches fresh data; non-animated entry reuses the existing cells and
		// shows them from the current top index.
		if (animated) {
			RefreshList (() => {
				FinishShowAnimation ();
			}, () => {
				// Runs on a not-found response, and the same callback is also given to the retry
				// dialog.
				noticeLabelObj.SetActive (true);
				noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
				FinishShowAnimation ();
			});
		} else {
			mSlideAnimController.Show (mScrollController.GetShowTopIndex (), animated, () => {
				mScrollController.OffLock ();
				FinishShowAnimation ();
			});
		}
		// Header and fade start at once, in parallel with the fetch, and do not wait for it.
		headerView.Show (animated, null);
		alphaAnimation.StartAppear(null);
	}

	/// <summary>
	/// 終了
	/// </summary>
	protected override void Finish (bool animated)
	{
		base.Finish (animated);
		// Scrolling is stopped and locked so no drag continues while the cells slide out.
		mScrollController.Stop ();
		mScrollController.OnLock ();
		// headerView is null if SetUp was never called, so the hide is guarded.
		if (headerView != null) {
			headerView.Hide (animated, null);
		}

		alphaAnimation.StartDisappear(null);
		unitDetailView.Close ();
		// hidedCallBack unlocks scrolling and signals FinishHideAnimation once the slide-out ends.
		mSlideAnimController.Hide (mScrollController.GetShowTopIndex (), animated, hidedCallBack);
	}

	//-----------------------------------------------------------------------------------
	private void showedCallback(){
		mScrollController.OffLock ();
		FinishShowAnimation ();
	}
	
	private void hidedCallBack(){
		mScrollController.OffLock ();
		FinishHideAnimation ();
	}

	//-----------------------------------------------------------------------------------
	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
	}
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
	}
	/// <summary>
	/// Ignored during transitions or while a unit detail is open; otherwise it toggles between the
	/// two reward lists.
	/// </summary>
	public void ChangeMessage(int index)
	{
		if (IsAnimation ()) {
			return;
		}

		if (unitDetailView.isOpen) {
			return;
		}

		SoundManager.Instance.PlayOK();
		ChangeList ();
	}
	public void TopMessage(bool page)
	{
		if (IsAnimation ()) {
			return;
		}

		if (unitDetailView.isOpen) {
			return;
		}

		// The page flag is passed straight through to the scroll controller; the same holds for
		// Bottom.
		mScrollController.Top (page, true);
	}
	public void BottomMessage(bool page)
	{
		if (IsAnimation ()) {
			return;
		}

		if (unitDetailView.isOpen) {
			return;
		}

		mScrollController.Bottom (page, true);
	}
	public override bool BackMessage(bool goToTop = false)
	{
		// The detail view decides the result; MenuBattleViewController pops this screen only when
		// this returns true.
		return unitDetailView.BackMessage ();
	}

	//===========================================================================
	// OTHER
	//===========================================================================
	/// <summary>
	/// チェンジのボタン変更
	/// </summary>
	private void SetChangeButton()
	{
		string[] buttonArray =new string[] {
			"mbh_b_class",
			"mbh_b_jyuni"
		};
		// Index 1 is used when isClass is true and index 0 otherwise, so after the first toggle
		// the second sprite name is shown.
		headerView.SetChangeButtonSprite(buttonArray[isClass ? 1 : 0]);
	}

	/// <summary>
	/// リストの切り替え
	/// </summary>
	private void ChangeList()
	{
		// The flag flips before anything else, so SetChangeButton and RefreshList in the hide
		// callback already see the new mode.
		isClass = !isClass;
		
		mScrollController.Stop ();
		if(headerView != null){
			headerView.Hide(true, null);
		}
		noticeLabelObj.SetActive (false);
		mScrollController.OnLock ();
		// The loading dialog covers the slide-out; RefreshList shows it again and hides it once
		// the response arrives.
		DialogManager.Instance.ShowLoadingDialog (StringUtility.COMMUNICATING);

		// The refetch waits until the old cells have finished sliding out.
		mSlideAnimController.Hide (mScrollController.GetShowTopIndex (), true, ChangeListHideCallBack);
	}

	/// <summary>
	/// リストが消えた時に呼ばれるコールバック
	/// </summary>
	private void ChangeListHideCallBack()
	{
		SetChangeButton ();
		// The header is shown again on both success and failure.
		RefreshList (() => {
		headerView.Show (true, null);
		}, () => {
			headerView.Show (true, null);
			noticeLabelObj.SetActive (true);
			noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
		});
	}
	
	/// <summary>
	/// リストが現れた時に呼ばれるコールバック
	/// </summary>
	private void ChangeListShowCallBack()
	{
		mScrollController.OffLock ();
	}

	private void RefreshList(System.Action whenEnd, System.Action whenFailed)
	{
		// Declared as null before the lambda is assigned so the lambda can refer to itself and
		// re-run from the retry dialog.
		System.Action<bool> attempt = null;
		// The mode is read once per call, so which builder and request run is fixed when
		// RefreshList starts.
		if (isClass) {
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog (StringUtility.COMMUNICATING);
				// On success, the title is refreshed, the loading dialog is hidden, the list is
				// built and slid in from index 0, whenEnd runs, and then scrolling unlocks.
				MenuManager.Instance.RequestClassGetReward ((ClassRewardResultModel res) => {
					UpdateHeaderTitle ();
					DialogManager.Instance.Hide (()=>{
						CreateClassList (res);
						mSlideAnimController.Show (0, true, ()=>{
							if (whenEnd != null) {
								whenEnd ();
							}
							mScrollController.OffLock ();
						});
					});
				}, (WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide (()=>{
						// Either not-found code counts as an empty list: the request state is
						// cleared and whenFailed runs with no retry offered.
						if (errorCode == WWW_ERROR_CODE.BattleRewardNotFound || errorCode == WWW_ERROR_CODE.BattleClassRewardNotFound) {
							WWWManager.Instance.Clear ();
							if (whenFailed != null) {
								whenFailed ();
							}
						} else {
							// Any other error offers a retry that re-runs this same attempt with
							// retry set to true.
							DialogManager.Instance.ShowRetryDialog (StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
								attempt (true);
							}, whenFailed, true);
						}
					});
				}, retry);
			};
		} else {
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog (StringUtility.COMMUNICATING);
				MenuManager.Instance.RequestBattleGetReward ((BattleRewardResultModel res) => {
					UpdateHeaderTitle ();
					DialogManager.Instance.Hide (()=>{
						CreateList (res);
						mSlideAnimController.Show (0, true, ()=>{
							if (whenEnd != null) {
								whenEnd ();
							}
							mScrollController.OffLock ();
						});
					});
				}, (WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide (()=>{
						if (errorCode == WWW_ERROR_CODE.BattleRewardNotFound || errorCode == WWW_ERROR_CODE.BattleClassRewardNotFound) {
							WWWManager.Instance.Clear ();
							if (whenFailed != null) {
								whenFailed ();
							}
						} else {
							DialogManager.Instance.ShowRetryDialog (StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
								attempt (true);
							}, whenFailed, true);
						}
					});
				}, retry);
			};
		}
		// The first try passes retry as false.
		attempt (false);
	}

	private void OpenUnitDetail( UnitModel model)
	{
		// Given to every list item as its unit-preview callback.
		unitDetailView.OpenWithMaxLv (model,null,true );
	}

	private void UpdateHeaderTitle()
	{
		string period;
		// The title sprite depends only on whether a battle period is active right now.
		if (UserManager.Instance.IsBattlePeriod()) {
			period = "mbh_f_hol";
		} else {
			period = "mbh_f_hol2";
		}
		headerView.SetTilte(period, false);
	}
}

/*
 * Shows the player's CP for the event whose rewards can be claimed, and a scrolling list of that
 * event's CP rewards. Awake builds a common list view and hands this class's header, item and
 * animation callbacks to its delegate. Initialize looks up eventId, which OnCreateItems reads,
 * before starting the delegate. An open unit detail, reached from a reward row, counts as an
 * animation and takes the back action.
 */
using UnityEngine;


public class CoopRewardViewController : UIViewController
{
	[SerializeField]
	private UIShadowTextController pointTitleLabel;
	[SerializeField]
	private UIShadowTextController pointBodyLabel;
	[SerializeField]
	private GameObject commonListViewPrefab;
	[SerializeField]
	private GameObject anchor;
	
	//スクリプト内で使用する
	private AlphaAnimationController alphaAnimation;

	private CommonMenuListViewDelegate commonListViewDelegate;
	private UnitDetailViewDelegate unitDetailView;

	//--------------------------------------------------------------------------------

	private static readonly float ItemHeight = 155;

	//--------------------------------------------------------------------------------

	private int eventId;

	//--------------------------------------------------------------------------------

	public override bool BackMessage(bool goToTop = false)
	{
		// The back action goes to the unit detail view.
		return this.unitDetailView.BackMessage();
	}

	public override bool IsAnimation()
	{
		if (base.IsAnimation()) {
			return true;
		}
		// An open unit detail counts as busy. This method is also the list delegate's isAnimation
		// check, so the list treats the open detail as busy too.
		if (this.unitDetailView.isOpen) {
			return true;
		}
		return false;
	}

	protected override void Awake()
	{
		base.Awake();
	
	   	var obj = MenuFactory.Instance.CreateCommonMenuListView(this.anchor);
		var controller = obj.GetComponent<CommonMenuListViewController>();
		this.commonListViewDelegate = CommonMenuListViewDelegate.Create(controller, ItemHeight);
		this.commonListViewDelegate.onCreateHeader = this.OnCreateHeader;
		this.commonListViewDelegate.onCreateItems = this.OnCreateItems;
		this.commonListViewDelegate.onFinishShowAnimation = this.FinishShowAnimation;
		this.commonListViewDelegate.onFinishHideAnimation = this.FinishHideAnimation;
		this.commonListViewDelegate.isAnimation = this.IsAnimation;
		this.alphaAnimation = this.gameObject.GetComponent<AlphaAnimationController>();
		this.unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
	}
	//--------------------------------------------------------------------------------

	protected override void Start()
	{
		base.Start();
		UnityUtility.SetText(this.pointTitleLabel , StringUtility.Menu.Coop.OwnedCP);
	}
	//--------------------------------------------------------------------------------

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		//報酬交換に使えるイベントIDへのアクセス
		eventId =  MpUtility.GetRewardEventId(WWWManager.Instance.Now);
		// The CP shown here and the owned CP used in OnCreateItems both come from GetUserCP for
		// the same eventId.
		UnityUtility.SetText(this.pointBodyLabel , MpUtility.GetUserCP(eventId));
		
		//現在の所有CP値をもとに、達成状態を再表示
		this.commonListViewDelegate.Initialize(animated);
		if (animated) {
			this.alphaAnimation.StartAppear(null);
		} else {
			this.alphaAnimation.SetAlpha(1.0f);
		}
	}
	//--------------------------------------------------------------------------------

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		// Closes any open unit detail before the view and list animate out.
		this.unitDetailView.Close();
		if (animated) {
			this.alphaAnimation.StartDisappear(null);
		}
		this.commonListViewDelegate.Finish(animated);
	}
	//--------------------------------------------------------------------------------

	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("map_f_chl");
	}
	//--------------------------------------------------------------------------------

	private void OnCreateItems()
	{
		var cells = MpUtility.GetMapRewards(eventId);
		// If the event has no reward list, no rows are added.
		if (cells == null) return;

		// 所有CP
		int ownedCp = MpUtility.GetUserCP(eventId);

		// 最初に受け取り可能になる位置
		int scrollIndex = -1;

		for (int i = 0; i < cells.Length; i++) {
			MpEventMapMasterRewardModel r = cells[i];
			var obj = MenuFactory.Instance.CreateCoopRewardListItem();
			var controller = obj.GetComponent<CoopRewardListItemController>();
			controller.Setup(r, ownedCp, this.OpenUnitDetail);
			// scrollIndex ends at the first reward above owned CP. With points 100, 200 and 300
			// and 150 CP it is 1; with 50 CP it is 0; with every reward reached it stays -1.
			if (scrollIndex == -1 && ownedCp < r.point) {
				// 最初に受け取れないアイテムが見つかったときのインデックス
				scrollIndex = i;
			}
			obj.transform.parent = this.gameObject.transform;
			var cell = obj.GetComponent<UIScrollCellController>();
			cell.Disabled = true;
			this.commonListViewDelegate.AddList(cell);
		}
		// Jumps only when the first unreached reward is not the top row; 0 and -1 leave the list
		// at its start.
		if (0 < scrollIndex) {
			commonListViewDelegate.GoToIndex(scrollIndex, false);
		}
	}
	//--------------------------------------------------------------------------------

	private void OpenUnitDetail(UnitModel model)
	{
		// Opens the reward unit's detail at max level; this is the callback each row receives in
		// Setup.
		this.unitDetailView.OpenWithMaxLv(model, null);
	}
}

/*
 * Runs a unit list screen made of a scrolling list of UnitCellModel entries, a header, optional
 * filter tabs and a slide panel. Decisions such as touch handling, truncation, removal, sort
 * triggering and tab changes are handed to a UnitCommonListViewDelegate that Setup wires in. Awake
 * must run before Setup, which uses listTab, elasticCtr and the scroll controller. Setup should
 * run before Initialize, so the delegate receives OnCreateHeader and OnCreateUnits. Input handlers
 * share a guard that drops input while the delegate reports animation or the detail view is open;
 * some also drop it while the slide plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitCommonListViewController : MonoBehaviour, IContentsHeaderView
{
	private const string TAG = "UnitCommonListViewController";

	[SerializeField]
	private GameObject	headerPrefab;
	[SerializeField]
	private GameObject	listTabRoot;

	private CommonUnitListTabController listTab;

	private ContentsHeaderViewController headerView;

	private UnitDetailViewDelegate	unitDetailView;
	private UnitCommonListViewDelegate	delegator;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	[SerializeField]
	private GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;
	private UIElasticController elasticCtr;

	private SortUtility.SortType sortType;
	private SortUtility.SortPlace sortPlace;
	private IComparer<UIScrollCellModel> comparer;

	private GameObject headerObject;
	private bool isInitialized = false;

	private GameObject[] centerAnchors;

	public void Setup(UnitCommonListViewDelegate _delegator, SortUtility.SortType _sortType, SortUtility.SortPlace _place, IComparer<UIScrollCellModel> _comparer, IList<SortUtility.FilterTab> tabs)
	{
		delegator = _delegator;
		sortType = _sortType;
		comparer = _comparer;
		sortPlace = _place;

		// With no tabs, the tab bar is hidden and its space handed back. The elastic area grows by
		// 43, and both anchors and the list camera move by half of that, 21.5. Each such call
		// applies the shift again.
		if (tabs == null || tabs.Count == 0)
		{
			listTab.gameObject.SetActive(false);
			elasticCtr.AddY(43f);
			for(int i = 0; i < centerAnchors.Length; i++)
			{
				centerAnchors[i].transform.AddLocalPositionY(21.5f);
			}
			mScrollController.Tk2dListCamera.AddOffset(0, 21.5f);
		}
		else
		{
			listTab.SetupTab(tabs);
			listTab.OnTabSelected += this.OnTabSelected;
		}
	}

	public void Initialize(bool animated)
	{
		// The first call builds the header and cells and snaps the panel hidden, so the following
		// Show starts from the hidden state. Later calls only refresh the existing cells.
		if(!isInitialized) {
			gameObject.SetActive(true);

			CreateHeader();
			CreateUnits(false);

			mSlideAnimController.Hide(false, null);

			isInitialized = true;
		}
		else {
			OnRefresh();
		}

		if ( delegator != null )
		{
			delegator.BeforeInitialize();
		}

		// Scrolling and deck blinking stay locked until showedCallback runs at the end of the
		// slide-in.
		mScrollController.OnLock();
		headerView.Show(animated);
		DeckedBlinker.Disabled = true;
		mSlideAnimController.Show( animated, showedCallback );
		alphaAnimation.StartAppear(null);
	}
	
	public void Finish( bool animated )
	{
		// Scrolling stays locked until hidedCallBack runs. The detail view is closed whether or
		// not it was open.
		mScrollController.Stop();
		mScrollController.OnLock();
		if(headerView != null) {
			headerView.Hide(animated);
		}
		unitDetailView.Close();
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide( animated, hidedCallBack );
	}
	
	public void AddList(UnitCellModel obj)
	{
		// Cells send their touch message by this method name to this object, so the string must
		// match RecievedCellMessage.
		obj.SetupFromCommonList(this.gameObject.transform, this.gameObject, "RecievedCellMessage", sortPlace);
		mScrollController.AddCell(obj);
	}
	
	public void Truncate()
	{
		if ( delegator == null ) return;

		mSlideAnimController.SetAlpha(1f);
		
		// The models are copied before Clear, so the loop still sees the old entries. A
		// truncatable cell is reported through OnRemoved and dropped; the others are added back in
		// order. Example: [A,B,C] with B truncatable gives OnRemoved(B) and then [A,C]. Entries
		// that are not UnitCellModel are dropped without a report.
		List<UIScrollCellModel> originalList = new List<UIScrollCellModel>(mScrollController.ModelArray);
		mScrollController.Clear();
		
		foreach ( UIScrollCellModel cell in originalList )
		{
			UnitCellModel model = cell as UnitCellModel;
			if(model == null) continue;

			if(delegator.CanTruncate(model))
			{
				delegator.OnRemoved(model);
			}
			else
			{
				AddList(model);
			}
		}
		
		mSlideAnimController.Hide(false, null);
	}

	public void Recreate(bool gotoTop)
	{
		if ( delegator == null ) return;

		CreateUnits(gotoTop);
	}

	public void OpenUnitDetailView(GameObject obj, Action whenClosed)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(unitDetailView.isOpen)
		{
			return;
		}
		
		// The first content found on the cell decides what opens, checked in this order: an owned
		// unit, a known master unit at level 1, then a jewel dialog.
		CommonUnitCellController controller = obj.GetComponent<CommonUnitCellController>();
		if(controller != null)
		{
			if(controller.unitModel != null)
			{
				SortModel sortModel = MenuManager.Instance.GetSort(sortPlace);
				// The awaken flag from this screen's sort settings is passed through to the detail
				// view.
				unitDetailView.Open(controller.unitModel, whenClosed, true, sortModel.IsAwaken);
			}
			else if(controller.unitMasterModel != null && !controller.IsUnknown)
			{
				SortModel sortModel = MenuManager.Instance.GetSort(sortPlace);
				unitDetailView.OpenMaster(controller.unitMasterModel, 1, whenClosed, true, sortModel.IsAwaken);
			}
			else if(controller.JewelModel != null)
			{
				// Scrolling is stopped before the jewel dialog opens.
				mScrollController.AbortMoving();
				MenuUtility.ShowJewelDetailDialog(controller.JewelModel,null);
			}
		}
	}

	public void ChangeMessage(int index)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(unitDetailView.isOpen)
		{
			return;
		}

		// The delegate's onSort chooses the new order.
		SoundManager.Instance.PlayOK();
		delegator.OnSort();
	}

	public void TopMessage(bool page)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Top(page, true);
	}

	public void BottomMessage(bool page)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	public void Sort(SortUtility.SortType _sortType, IComparer<UIScrollCellModel> _comparer)
	{
		// The type and comparer are stored so ReSort and ReSortRange can repeat them. The header
		// button sprite is updated to match the type.
		sortType = _sortType;
		comparer = _comparer;
		Sort(SortUtility.GetSortSpriteName(sortType), comparer);
	}

	public void SortRange(int _index, int count, SortUtility.SortType _sortType, IComparer<UIScrollCellModel> _comparer)
	{
		sortType = _sortType;
		comparer = _comparer;
		SortRange(SortUtility.GetSortSpriteName(sortType), _index, count, comparer);
	}

	public void ReSort()
	{
		Sort(SortUtility.GetSortSpriteName(sortType), comparer);
	}

	public void ReSortRange(int _index, int count)
	{
		SortRange(SortUtility.GetSortSpriteName(sortType), _index, count, comparer);
	}

	public void Top(bool page, bool animated)
	{
		mScrollController.Top(page, animated);
	}

	public bool BackMessage()
	{
		return unitDetailView.BackMessage();
	}

	public void ForEach(Action<UnitCellModel> action)
	{
		if(action == null)
			return;

		foreach ( UIScrollCellModel cell in mScrollController.ModelArray )
		{
			// An entry that is not a UnitCellModel reaches the action as null.
			UnitCellModel model = cell as UnitCellModel;
			action(model);
		}
	}
	
	void Awake()
	{
		mScrollController = gameObject.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = gameObject.GetComponent<UISlideAnimController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		elasticCtr = gameObject.GetComponent<UIElasticController>();

		listTab = MenuFactory.Instance.CreateCommonUnitListTab(listTabRoot.transform);

		// These two anchors, the scroll view and the child named Anchor, are the ones Setup shifts
		// when there are no tabs.
		centerAnchors = new GameObject[]{mScrollController.gameObject, transform.Find("Anchor").gameObject};
	}

	void OnDestroy()
	{
		// Applicationが終了シーケンス中だったらreturn
		if ( UnityUtility.IsQuitting ) return;

		// Gives the delegate each remaining cell model to release. An entry that is not a
		// UnitCellModel is passed as null.
		if ( delegator != null )
		{
			mSlideAnimController.SetAlpha(1f);
			foreach ( UIScrollCellModel cell in mScrollController.ModelArray )
			{
				UnitCellModel model = cell as UnitCellModel;
				delegator.OnDestroyUnit(model);
			}
		}
	}
	
	private void OnRefresh()
	{
		List<UIScrollCellModel> mScrollControllerArray = mScrollController.ModelArray;
		if (mScrollControllerArray == null) {
			return;
		}
		// Reuses the existing cells and asks each UnitCellModel to reload its data; other entries
		// are skipped.
		for (int i = 0; i < mScrollControllerArray.Count; ++i)
		{
			UnitCellModel m = mScrollControllerArray[i] as UnitCellModel;
			if (m != null) {
				m.OnRefresh();
			}
		}
	}
	
	private void CreateHeader()
	{
		// The header is built once; later calls keep it.
		if (headerObject != null) {
			return;
		}
		headerObject = GameObject.Instantiate( headerPrefab ) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
	    headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build( this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None );
		headerView.SetOffset( Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY );

		if ( delegator != null )
		{
			delegator.OnCreateHeader( headerView );
		}
	}
	
	private void CreateUnits(bool gotoTop)
	{
		if ( delegator == null ) {
			mScrollController.Initialize(gotoTop);
		}
		else {
			// With a delegate, every cell the scroll view drops while resetting is reported
			// through OnRemoved. OnCreateUnits is raised only after the reset.
			mScrollController.Initialize(
				gotoTop,
				(UIScrollCellModel cell)=>{
					UnitCellModel model = cell as UnitCellModel;
					if(model != null){
						delegator.OnRemoved( model );
					}
				}
			);
		}
		
		if ( delegator != null )
		{
			delegator.OnCreateUnits();
		}
	}

	void showedCallback()
	{
		// Releases the locks taken in Initialize.
		DeckedBlinker.Disabled = false;
		mScrollController.OffLock();
		if ( delegator != null )
		{
			delegator.OnFinishShowAnimation();
		}
	}
	
	void hidedCallBack()
	{
		mScrollController.OffLock();
		if ( delegator != null )
		{
			delegator.OnFinishHideAnimation();
		}
	}

	void RecievedCellMessage(GameObject obj)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(unitDetailView.isOpen)
		{
			return;
		}

		// Short touches are also dropped while the slide plays.
		if(mSlideAnimController.Playing)
		{
			return;
		}

		if ( delegator != null )
		{
			delegator.OnCellTouch( obj );
		}
	}

	void RecievedCellLongMessage(GameObject obj)
	{
		if ( delegator != null && delegator.IsAnimation() ) {
			return;
		}

		if(mSlideAnimController.Playing)
		{
			return;
		}

		// The detail view check is left to OpenUnitDetailView. When the view closes, the touched
		// cell's model is reported to the delegate as modified.
		OpenUnitDetailView(obj, ()=>{
			if(delegator != null){
				UIScrollCellController controller = obj.GetComponent<UIScrollCellController>();
				if(controller != null){
					UnitCellModel model = controller.Model as UnitCellModel;
					if(model != null){
						delegator.OnModified(model);
					}
				}
			}
		});
	}

	void Sort(string spriteName, IComparer<UIScrollCellModel> sorter)
	{
		mScrollController.Sort(sorter);
		headerView.SetChangeButtonSprite( spriteName );
	}

	void SortRange(string spriteName, int _index, int count, IComparer<UIScrollCellModel> sorter)
	{
		mScrollController.SortRange(_index, count, sorter);
		headerView.SetChangeButtonSprite( spriteName );
	}

	void OnTabSelected(int tab)
	{
		if (delegator != null && delegator.IsAnimation())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		if (mSlideAnimController.Playing)
		{
			return;
		}

		// The tab bar switches first, and the delegate then receives the filter of the tab that
		// became active.
		listTab.SetActiveTab(tab);

		if (delegator != null)
		{
			delegator.OnTabChanged(listTab.ActiveTab);
		}
	}
}

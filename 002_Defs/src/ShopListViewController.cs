/*
 * Menu screen that hosts the shop list. It builds a header and fades in, and hands the list itself
 * to an MStoneListViewController created from a prefab in Awake. Initialize sets up the simple
 * list, creates the header and calls SetUp with the age type stored through AgeType, so that
 * setter must be called before the view is initialized. Finish reverses these steps and completes
 * the hide animation only after the stone list has disposed of itself. Back, top and bottom
 * messages are forwarded to the stone list unless an animation blocks them.
 */
using UnityEngine;

public class ShopListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "ShopListViewController";
	public GameObject					headerPrefab;
	private ContentsHeaderViewController	headerView;
	public GameObject					listViewObj;
	private SimpleListViewController	listView;
	public GameObject					alphaAnimationObj;
	private AlphaAnimationController	alphaAnimation;
	public GameObject					mstoneListViewPfb;
	private MStoneListViewController	mstoneListView;

	private GameUtility.AgeType			ageType;
	public GameUtility.AgeType AgeType { set { ageType = value; } }

	void OnDestroy()
	{
	}

	protected override void Awake()
	{
		base.Awake();

		// Creates the stone list only once, as a child of this view at its local origin.
		if(mstoneListView == null)
		{
			GameObject obj				= GameObject.Instantiate(mstoneListViewPfb) as GameObject;
			obj.transform.parent		= this.gameObject.transform;
			obj.transform.localPosition	= Vector3.zero;
			mstoneListView				= obj.GetComponent<MStoneListViewController>();
		}

		this.listView	= listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation	= alphaAnimationObj.GetComponent<AlphaAnimationController>();
	}

	public void SetUp(GameUtility.AgeType aType)
	{
		// A set-up error and a later error both pop the navigation; only the set-up callbacks
		// finish the show animation, a later success does nothing.
		mstoneListView.SetUp(aType,
			setUpSuccess	: delegate () { FinishShowAnimation(); },
			setUpError		: delegate () { FinishShowAnimation(); navigation.PopViewController(true, 1); },
			success			: delegate () { },
			error			: delegate () { navigation.PopViewController(true, 1); },
			_animPlaying	: IsAnimation
		);
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Each call creates a new header under this view. Neither change direction is enabled, and the
	/// position uses the shared menu header camera offsets.
	/// </summary>
	private void CreateHeader()
	{
		GameObject obj				= GameObject.Instantiate(headerPrefab) as GameObject;
		obj.transform.parent		= this.gameObject.transform;
		obj.transform.localPosition	= Vector3.zero;
		this.headerView				= obj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		this.headerView.SetTilte("msh_f_knu");
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		this.listView.SetupSimple();

		CreateHeader();
		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
		// Runs after the header show and fade-in have started; SetUp's set-up callbacks are what
		// end the show animation.
		SetUp(ageType);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if(headerView != null) headerView.Hide(animated);
		alphaAnimation.StartDisappear(null);

		// FinishHideAnimation runs in the dispose callback, so this view's hide completes only
		// after the stone list finishes disposing.
		mstoneListView.Dispose(delegate(){ FinishHideAnimation(); }, animated);
	}



	/// <summary>
	/// goToTop is ignored; the result is whatever the stone list reports.
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		return mstoneListView.BackMessage();
	}



	public void ChangeMessage(int index)
	{
	}

	public void TopMessage(bool page)
	{
		if(IsAnimation()) { return; }

		if(mstoneListView != null)
		{
			mstoneListView.Top(page);
		}
	}

	public void BottomMessage(bool page)
	{
		// Unlike TopMessage, this also waits until the show animation has finished.
		if(IsAnimation() || this.isShowAnimation) { return; }

		if(mstoneListView != null)
		{
			mstoneListView.Bottom(page);
		}
	}
}

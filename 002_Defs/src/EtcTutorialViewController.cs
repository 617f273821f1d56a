/*
 * Shows a scrollable list of tutorial topics; tapping one opens that topic's tutorial images in a
 * dialog. Awake fills menuInfo with one MenuItemDescription per topic, each pairing a title with
 * its image ids. The first Initialize builds the header and one scroll cell per entry. Each
 * Initialize locks scrolling and slides the cells in from the visible top row, unlocking when the
 * animation ends; Finish hides them the same way. Taps reach RecievedMessage and go to the tapped
 * cell's MenuItemController.
 */
using UnityEngine;
using System.Collections.Generic;

public class EtcTutorialViewController : UIViewController, IContentsHeaderView
{
	const string TAG = "EtcTutorialViewController";

	[SerializeField] GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	UISlideAnimController mSlideAnimController;
	UIScrollViewController mScrollController;
	bool isInitialized = false;
	/// <summary>
	/// Topics in display order; it must be filled before CreateItems, which makes one cell per
	/// entry in this order.
	/// </summary>
	List<MenuItemDescription> menuInfo = new List<MenuItemDescription>();

	/// <summary>
	/// Each entry passes its ids, as listed, to ShowTutorialImages. An entry may hold one id or
	/// several; SUB_ATTR, for example, carries 11701, 11702 and 11703.
	/// </summary>
	void RegistItems()
	{
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.MONSTER_ATTACK, new int[] {10003}));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.ATTACK_COMBO, new int[] { 10004 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.HP, new int[] { 10005 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.DUNGEON, new int[] { 10006 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.ATTR, new int[] { 11601 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.SUB_ATTR, new int[] { 11701, 11702, 11703 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.STUN_GAUGE, new int[] { 11201, 11202 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.BOSS_AOE, new int[] { 11301, 11302 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.ADDITIONAL_ATTACK, new int[] { 11401 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.DECK_EDIT, new int[] { 11801, 11802 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.LEADER_SKILL, new int[] { 12901, 12902 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.PT_ASSIST, new int[] { 13001, 13002 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COMPOSITION, new int[] { 11901 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.EVOLUTION, new int[] { 12001 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.SOUL, new int[] { 10501 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.SOUL2, new int[] { 10511, 10512 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.JEWEL_BOX, new int[] { 14501, 14502, 14503, 14504, 14505}));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.EXPLORE, new int[] { 10101, 10102 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.TECH_DUNGEON, new int[] { 11501 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.TRADE, new int[] { 12201 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COIN_DUNGEON, new int[] { 12301 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GP_GACHA, new int[] { 10601 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.RARE_GACHA, new int[] { 10008 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.PREMIUM_GACHA, new int[] { 12101 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.RANKING, new int[] { 10701 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.RANKING_REWARD, new int[] { 10702 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.VS_TICKET, new int[] { 10703 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.BP_FEVER, new int[] { 10801 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GUILD, new int[] { 10901 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GUILD_REWARD, new int[] { 10902 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GUILD_GROW, new int[] { 10903, 11001 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GUILD_LEVEL, new int[] { 11002 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.GUILD_BP, new int[] { 11003 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.RAID, new int[] { 11004 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.MAIL, new int[] { 10301 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.MISSION, new int[] { 10401 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.SLATE, new int[] { 11101, 11102 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.NOVICE_BONUS, new int[] { 10201, 10202 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.AWAKEN, new int[] { 12801, 12802, 12803 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP, new int[] { 13101 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_MATCHING, new int[] { 13102, 13201, 13202, 13301, 13302, 13303}));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_HOWTO, new int[] { 13401, 13402 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_BOSS, new int[] { 13601 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_TREASURE, new int[] { 13701 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_LOCK, new int[] { 13801 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_ATTR, new int[] { 13501 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_WEATHER, new int[] { 14201 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_YELL, new int[] { 14301, 13901 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_CP, new int[] { 14001 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_MESSAGE, new int[] { 14401 }));
		menuInfo.Add(CreateMenuItem(StringUtility.Menu.Etc.TutorialView.COOP_COMM, new int[] { 14101, 14102 }));
	}
	
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		mScrollController = GetComponentInChildren<UIScrollViewController>();

		// Registered in Awake, so the list is complete before Init builds the cells on the first
		// Initialize; Awake runs once per instance, so entries are not added twice.
		RegistItems();
	}

	private void Init()
	{
		CreateHeader();
		CreateItems();
		// The cells start hidden with no animation, so the first Show can slide them in.
		mSlideAnimController.Hide(0, false, null);
	}
	
	/// <summary>
	/// Wraps a title and its ids in three callbacks: a title getter, a tap action that opens the
	/// images in a middle-positioned dialog, and one that always returns 0. Each lambda captures
	/// this call's own title and tutorialIds.
	/// </summary>
	MenuItemDescription CreateMenuItem(string title, int[] tutorialIds)
	{
		return new MenuItemDescription(
			() => { return title; },
			() => { DialogManager.Instance.ShowTutorialImages(tutorialIds, true, GameUtility.DialogPosition.Middle, null); },
			() => { return 0; });

	}
	
	void OnDisable()
	{
	}

	public void ChangeMessage(int index)
	{
		if( IsAnimation() )
		{
			return;
		}
	}
	
	/// <summary>
	/// Header top and bottom requests are ignored during animation; otherwise the scroll jumps with
	/// animation.
	/// </summary>
	public void TopMessage(bool page)
	{
		if( IsAnimation() )
		{
			return;
		}
		mScrollController.Top(page, true);
	}
	
	public void BottomMessage(bool page)
	{
		if( IsAnimation() )
		{
			return;
		}
		mScrollController.Bottom(page, true);
	}

	void CreateHeader()
	{
		var header = Instantiate(headerPrefab) as GameObject;
		header.transform.parent = gameObject.transform;
		header.transform.localPosition = Vector3.zero;
		headerView = header.GetComponent<ContentsHeaderViewController>();
		headerView.Build(
			this,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None
		);
		headerView.SetTilte("mei_f_asb");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	private void CreateItems()
	{
		// Cells are added in menuInfo order.
		mScrollController.Initialize(true);
		foreach (var m in menuInfo)
		{
			var newObj = MenuFactory.Instance.CreateEtcMenuItem();
			var itemCtrl = newObj.GetComponent<MenuItemController>();
			itemCtrl.Setup(m);
			newObj.transform.parent = gameObject.transform;
			var cell = newObj.GetComponent<UIScrollCellController>();
			// Each cell gets this object as its targetObject.
			cell.targetObject = gameObject;
			mScrollController.AddCell(cell);
		}
		// The slide controller animates exactly the cells in the scroll's CellArray.
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		if (isInitialized == false) {
			Init ();
			isInitialized = true;
		}
		// Scrolling stays locked until showedCallback runs at the end of the slide-in.
		mScrollController.OnLock();
		headerView.Show(animated);
		mSlideAnimController.Show(
			mScrollController.GetShowTopIndex(),
			animated,
			showedCallback
		);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if( headerView != null)
		{
			headerView.Hide (animated);
		}
		mScrollController.OffLock();
		// The slide-out starts from the row now at the top of the visible area; hidedCallBack then
		// unlocks scrolling and reports completion.
		mSlideAnimController.Hide(
			mScrollController.GetShowTopIndex(), 
			animated,
			hidedCallBack
		);
	}

	void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	public void RecievedMessage(GameObject obj)
	{
		if( IsAnimation() )
		{
			return;
		}
		// The touch goes to the tapped cell's MenuItemController, which CreateItems set up with
		// that cell's MenuItemDescription.
		var ctrl = obj.GetComponent<MenuItemController>();
		ctrl.OnTouch();
	}
}

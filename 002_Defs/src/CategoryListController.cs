/*
 * Shows the home quest categories as a scrolling list that slides in and out. SetUp must be called
 * before Start, because Start builds the cells, while Initialize and Finish use the header and a
 * tap uses onSelect. Start creates the cells, hides them at once and locks scrolling. Initialize
 * shows the header and slides the cells in, and Finish slides them out. In both cases the
 * end-of-animation callbacks unlock scrolling and report back to the base view. A tap reaches
 * RecievedCellMessage, which passes the cell's type to onSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext;

/// <summary>
/// ホームのクエストの最初の一覧：ダンジョンの種類（通常、協力、イベント、テクニカル、師範代★道場）。
/// セルを選ぶと SetUp で受けた onSelect に種類を渡す（MenuHomeViewController がダンジョン一覧か協力の画面を出す）。
/// </summary>
public class CategoryListController : UIViewController,
	IContentsHeaderView
{
	/// <summary>
	/// Stays null until SetUp. Initialize and Finish call it without a null check.
	/// </summary>
	private ContentsHeaderViewController headerView = null;

	/// <summary>
	/// Takes the type, an int (always 0 here) and a flag that is true for a tap and false for
	/// CreateCoopView.
	/// </summary>
	private Action<GameUtility.HomeDungeonType, int, bool> onSelect = null;

	private UIScrollViewController mScrollController = null;

	private UISlideAnimController mSlideAnimController = null;

	/// <summary>
	/// Holds the cells in the order they were added, for GetCell.
	/// </summary>
	private List<CategoryCellController> cells = new List<CategoryCellController>();

	protected override void Awake()
	{
		base.Awake();

		mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = base.GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// Start より前に呼ぶ
	/// </summary>
	public void SetUp(ContentsHeaderViewController hView, Action<GameUtility.HomeDungeonType, int, bool> onSelect)
	{
		headerView = hView;
		this.onSelect = onSelect;
	}

	protected override void Start()
	{
		CreateCategory();

		// Puts the cells in the hidden state with no animation, so the first Initialize can slide
		// them in.
		mSlideAnimController.Hide(0, false, null);
		mScrollController.OnLock();
		base.Start();
	}

	/// <summary>
	/// 出す種類：通常と協力はいつも、イベントは開いているものがある時、テクニカルは開放後、道場はあれば（ランク不足なら押せない）。
	/// </summary>
	private void CreateCategory()
	{
		// Gives the scroll view the factory's destroy method for its cells, and clears the local
		// list to match.
		mScrollController.Initialize(true, new Action<GameObject>(MenuFactory.Instance.DestroyCategoryCell));
		cells.Clear();

		UserManager user = UserManager.Instance;
		// The order of the AddList calls is the order on screen. For example, with no open events,
		// Technical locked and a challenge in the master, the list is Normal, Coop, Challenge.
		AddList(GameUtility.HomeDungeonType.Normal);
		AddList(GameUtility.HomeDungeonType.Coop);

		// Only the number of shown event dungeons matters here.
		List<int> events = new List<int>();
		DateTime nextUpdateAt;
		user.GetShowSpecialDungeons(WWWManager.Instance.Now, events, null, out nextUpdateAt);
		if (0 < events.Count)
		{
			AddList(GameUtility.HomeDungeonType.Event);
		}
		if (user.IsTechDungeonUnlocked())
		{
			AddList(GameUtility.HomeDungeonType.Technical);
		}
		if (MasterManager.Instance.HasChallenge)
		{
			AddList(GameUtility.HomeDungeonType.Challenge);
		}

		// Hands the finished cell array to the slide animator, so it must come after the last
		// AddList.
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	private void AddList(GameUtility.HomeDungeonType type)
	{
		CategoryCellController cell = MenuFactory.Instance.CreateCategoryCell(type, base.gameObject);
		cells.Add(cell);
		mScrollController.AddCell(cell.GetComponent<UIScrollCellController>());
	}

	/// <summary>
	/// Returns the first cell of the type, or null when that category was not added.
	/// </summary>
	private CategoryCellController GetCell(GameUtility.HomeDungeonType type)
	{
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i].Type == type)
			{
				return cells[i];
			}
		}
		return null;
	}

	protected override void Initialize(int arg, bool animated)
	{
		// Scrolling stays locked during the slide-in until showedCallback unlocks it.
		mScrollController.OnLock();
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.Show(animated);

		mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// Stops any scroll motion and locks scrolling before sliding out; hidedCallBack unlocks
		// it.
		mScrollController.Stop();
		mScrollController.OnLock();
		headerView.Hide(animated);

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	private void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	/// <summary>
	/// セルからのメッセージ
	/// </summary>
	public void RecievedCellMessage(GameObject obj)
	{
		// Taps are ignored while the view or its cells are animating.
		if (IsAnimation() || mSlideAnimController.Playing)
		{
			return;
		}
		CategoryCellController cell = obj.GetComponent<CategoryCellController>();
		// A disabled Challenge cell does nothing and plays no sound.
		if (cell == null || !cell.Enabled)
		{
			return;
		}
		SoundManager.Instance.PlayOK();
		onSelect(cell.Type, 0, true);
	}

	/// <summary>
	/// 協力の画面を続けて開く（ホームの引数 7）。開いたら whenEnd。
	/// </summary>
	public void CreateCoopView(Action whenEnd)
	{
		// whenEnd runs right after onSelect returns.
		onSelect(GameUtility.HomeDungeonType.Coop, 0, false);
		ActionUtility.SafeInvoke(whenEnd);
	}

	/// <summary>
	/// 道場のチュートリアルの矢印を道場のセルに付ける
	/// </summary>
	public void AttachArrowToChallenge()
	{
		CategoryCellController cell = GetCell(GameUtility.HomeDungeonType.Challenge);
		if (cell == null)
		{
			return;
		}
		// The arrow points from below and uses the cell's layer.
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Bottom, cell.transform, LayerMask.LayerToName(cell.gameObject.layer));
	}

	public void ChangeMessage(int index)
	{
	}

	public void TopMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		// Passes the page flag on to the scroll view; ignored during animation.
		mScrollController.Top(page, true);
	}

	public void BottomMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		mScrollController.Bottom(page, true);
	}
}

/*
 * Builds the scrolling list of dungeons for one home dungeon type and passes a tapped cell's id to
 * onSelect. SetUp must come before Start, since Start builds the cells from type and Initialize
 * uses the header. GetShowDungeons gets the ids from UserManager, along with the list positions of
 * released dungeons and, for events, the time the list next changes. Update rebuilds the cells
 * once server time reaches that time, while no animation runs and no dialog is open. Initialize
 * and Finish run the header and slide animations with scrolling locked until their callbacks
 * unlock it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームのクエストの二つ目の一覧：選んだ種類の今入れるダンジョン。セルを選ぶと onSelect にダンジョンの id を渡す
/// （MenuHomeViewController がフロア一覧を出す）。イベントの一覧は開催の切り替わりの時刻に作り直す。
/// </summary>
public class DungeonListController : UIViewController,
	IContentsHeaderView
{
	private ContentsHeaderViewController headerView = null;

	private GameUtility.HomeDungeonType type;

	private Action<int, bool> onSelect = null;

	private UIScrollViewController mScrollController = null;

	private UISlideAnimController mSlideAnimController = null;

	private List<int> dungeonList = new List<int>();

	/// <summary>
	/// Holds positions in dungeonList, not dungeon ids; CreateDungeon tests each cell's index i
	/// against it.
	/// </summary>
	private HashSet<int> releasedIndexSet = new HashSet<int>();

	/// <summary>
	/// MaxValue means never rebuild; only the Event type can set an earlier time.
	/// </summary>
	private DateTime nextUpdateAt = DateTime.MaxValue;

	protected override void Awake()
	{
		base.Awake();

		mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = base.GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// Start より前に呼ぶ
	/// </summary>
	public void SetUp(ContentsHeaderViewController hView, GameUtility.HomeDungeonType type, Action<int, bool> onSelect)
	{
		headerView = hView;
		this.type = type;
		this.onSelect = onSelect;
	}

	protected override void Start()
	{
		CreateDungeon();

		// Cells start hidden and scrolling locked, waiting for Initialize's show animation.
		mSlideAnimController.Hide(0, false, null);
		mScrollController.OnLock();
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		if (IsAnimation())
		{
			return;
		}
		// 開催が始まった、終わったダンジョンを出し入れする
		if (nextUpdateAt <= WWWManager.Instance.Now && !DialogManager.Instance.IsShowDialog)
		{
			CreateDungeon();
			mScrollController.OffLock();
		}
	}

	/// <summary>
	/// 種類ごとに UserManager が今出すダンジョンを選ぶ。チュートリアル中はチュートリアルのダンジョンだけ。
	/// </summary>
	public static void GetShowDungeons(GameUtility.HomeDungeonType type, DateTime now, List<int> outDungeonList, HashSet<int> outReleasedIndexSet, out DateTime nextUpdateAt)
	{
		UserManager user = UserManager.Instance;
		nextUpdateAt = DateTime.MaxValue;
		// Cleared here so the tutorial and the non-event types report no released dungeons;
		// outDungeonList itself is passed to UserManager as it is.
		outReleasedIndexSet.Clear();
		// Checked before type, so in the tutorial every type shows the same list and nextUpdateAt
		// stays MaxValue.
		if (GameManager.Instance.IsTutorial())
		{
			user.GetShowTutorialDungeons(outDungeonList);
			return;
		}
		switch (type)
		{
		case GameUtility.HomeDungeonType.Event:
			user.GetShowSpecialDungeons(now, outDungeonList, outReleasedIndexSet, out nextUpdateAt);
			break;
		case GameUtility.HomeDungeonType.Technical:
			user.GetShowTechnicalDungeons(outDungeonList);
			break;
		case GameUtility.HomeDungeonType.Challenge:
			user.GetShowChallengeDungeons(outDungeonList);
			break;
		// Normal and any type not listed above get the normal dungeons.
		default:
			user.GetShowNormalDungeons(outDungeonList);
			break;
		}
	}

	private void CreateDungeon()
	{
		mScrollController.Initialize(true);
		GetShowDungeons(type, WWWManager.Instance.Now, dungeonList, releasedIndexSet, out nextUpdateAt);
		for (int i = 0; i < dungeonList.Count; i++)
		{
			// The index i ties the cell to releasedIndexSet, which is filled by list position.
			GameObject cell = MenuFactory.Instance.CreateDungeonCell(dungeonList[i], releasedIndexSet.Contains(i));
			cell.transform.parent = base.gameObject.transform;
			UIScrollCellController cellController = cell.GetComponent<UIScrollCellController>();
			cellController.targetObject = base.gameObject;
			mScrollController.AddCell(cellController);
		}
		// The slide controller gets the new cells so its show and hide animations cover the
		// rebuilt list.
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	protected override void Initialize(int arg, bool animated)
	{
		mScrollController.OnLock();
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte(SpriteNameHelper.GetHomeDungeonTitle(type));
		headerView.Show(animated);

		mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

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
		// Taps during a view or slide animation are ignored, so a cell cannot be chosen
		// mid-transition.
		if (IsAnimation() || mSlideAnimController.Playing)
		{
			return;
		}
		DungeonCellController cell = obj.GetComponent<DungeonCellController>();
		if (cell == null)
		{
			return;
		}
		SoundManager.Instance.PlayOK();
		// The id is stored in GameManager before onSelect is called with true.
		GameManager.Instance.LastSelectedDungId = cell.Id;
		onSelect(cell.Id, true);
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

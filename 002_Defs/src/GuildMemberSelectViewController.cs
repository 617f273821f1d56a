/*
 * Shows a scrollable list of guild members that the player can pick as a partner before choosing a
 * guild deck. Initialize builds the header once and locks scrolling. It then fetches members
 * through GuildManager, and CreateMembers adds a cell only for members that
 * GameUtility.IsGvmMemberSelectable accepts at the server's current time; the same models go into
 * memberListForAbiFilter for the sort dialog. After the slide-in, showedCallback unlocks touch. A
 * tap stores the member in MenuManager.SelectedGvmMember and pushes the deck list view, while a
 * long press opens unit details. Finish locks and slides out, and hidedCallBack empties the scroll
 * only after the slide-out has ended.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SmoothMoves;

public class GuildMemberSelectViewController : UIViewController, IContentsHeaderView {

	private const string TAG = "GuildMemberSelectViewController";

	public GameObject headerPrefab;                 //UIパーツ[ヘッダー]
	public GameObject guildDeckListPrefab;          //UIパーツ[ギルドデッキリスト]

	/// <summary>
	/// Single key under which MenuManager keeps this screen's sort settings; sortType, Sorter, each
	/// cell's Setup and the sort dialog all use it.
	/// </summary>
	private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.SelectGvmMember;

	private AlphaAnimationController alphaAnimation;// スクロール表示アニメーション用アルファコントローラ

	private UIScrollViewController mScrollController;       // スクロールコントローラ
	private UISlideAnimController mSlideAnimController;     // スライドアニメーションコントローラ

	private GameObject headerObject;          //ユーザー情報用ビュー
	private ContentsHeaderViewController headerView;        // ヘッダー上部コントローラ
	private UnitDetailViewDelegate unitDetailView;          //ユニット詳細ビュー

	/// <summary>
	/// アビリティフィルター用のギルドメンバーリスト
	/// </summary>
	private List<GvmMemberModel> memberListForAbiFilter = new List<GvmMemberModel>(100);


	/// <summary>
	/// Read from MenuManager on every access rather than cached, so after the sort dialog changes
	/// the setting, the next Sort call picks up the new value.
	/// </summary>
	private SortUtility.SortType sortType
	{
		get
		{
			SortModel model = MenuManager.Instance.GetSort(sortPlace);
			return model.SortType;
		}
	}

	/// <summary>
	/// Also fetched on each use, so Sort always applies the comparer that matches the current
	/// setting.
	/// </summary>
	private IComparer<UIScrollCellModel> Sorter
	{
		get { return MenuManager.Instance.GetUnitCellModelSorter(sortPlace); }
	}

	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();

		// Input handlers check unitDetailView.isOpen and ignore taps while details are shown.
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}

	protected override void Start()
	{
		base.Start();
		// アルファをオフにしておく
		alphaAnimation.SetAlpha(0f);
	}

	/// <summary>
	/// ヘッダー生成.
	/// </summary>
	private void CreateHeader()
	{
		// headerObject is kept across Initialize calls, so the header is built only on the first
		// one and later calls reuse it.
		if (headerObject != null)
		{
			return;
		}

		headerObject = Instantiate(headerPrefab);
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_mst", false);
		// The change button shows the icon of the sort that is currently active.
		headerView.SetChangeButtonSprite(SortUtility.GetSortSpriteName(sortType));
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	/// <summary>
	/// ギルドメンバーを生成.
	/// </summary>
	/// <param name="res">通信レスポンス.</param>
	/// <param name="whenEnd">表示後のアクション.</param>
	private void CreateMembers(GvmGetMembersResultModel res, Action whenEnd)
	{
		// 一度クリアしておく
		mScrollController.Initialize(true);

		// Server-side time from WWWManager is the reference time for deciding whether each member
		// can be selected.
		DateTime now = WWWManager.Instance.Now;

		// Cleared so that a retried request does not add the same members to the filter list
		// twice.
		memberListForAbiFilter.Clear();

		// A null user list leaves the scroll empty, which later leads to the skip-or-back dialog.
		if (res.users != null)
		{
			foreach (GvmMemberModel model in res.users)
			{

				// Members that fail the check are neither shown nor offered to the ability filter.
				if (!GameUtility.IsGvmMemberSelectable(model, now))
				{
					continue;
				}

				var cell = new UnitGuildMemberCellModel();
				cell.Setup(model, gameObject, sortPlace);
				mScrollController.AddCell(cell);

				// フィルタ用リストに追加
				memberListForAbiFilter.Add(model);
			}
		}


		// Sorting happens before Hide, so the slide controller receives its cells in sorted order;
		// the non-animated Hide then places them out of view and runs whenEnd.
		Sort();
		// 生成イベントが終了してからtrueになるように
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, whenEnd);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		CreateHeader();
		// Scrolling stays locked until showedCallback runs at the end of the slide-in.
		mScrollController.OnLock();

		headerView.Show(animated, null);

		// attempt starts as null so the lambda can call itself from the retry button; the retry
		// flag is passed on to the request.
		Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

			GuildManager.Instance.RequestGuildGetGvmFriend(
				(GvmGetMembersResultModel res) =>
				{
					DialogManager.Instance.Hide(() => CreateMembers(res, () =>
					{
						mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () =>
						{
							// Unlocks touch and finishes the show animation before checking for an
							// empty list, so the dialog appears on a fully shown screen.
							showedCallback();


							// With no selectable members, Continue clears SelectedGvmMember and
							// goes straight to deck selection, and Back pops this view.
							if (mScrollController.Count == 0)
							{
								//リストが空なので選択せず続行するかバックするかのダイアログを表示
								DialogManager.Instance.ShowYesNoDialog(StringUtility.GVM_FRIEND_SELECT_SKIP_TITLE,
									StringUtility.GVM_FRIEND_SELECT_SKIP_EXPLAIN, StringUtility.CONTINUE, StringUtility.BACK,
									() =>
									{
										//それでも続行ならデッキ選択
										MenuManager.Instance.SelectedGvmMember = null;
										CreateGuildDeckListView();
									},
									() =>
									{
										//バックならバック（ギルド対戦しない選択をしたと判定）
										navigation.PopViewController(true);
									});
							}
						}
						);
						// The fade-in from the alpha of 0 set in Start runs alongside the
						// slide-in.
						alphaAnimation.StartAppear(null);
					}));
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// For a guild that no longer exists or a battle period that has ended, the
						// pending error is cleared and the view is popped after the message.
						if (errorCode == WWW_ERROR_CODE.GuildHasGone)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_HAS_GONE, StringUtility.YES, () =>
							{
								FinishShowAnimation();	// ShowAnimationが完了していない場合Coがクリアされないため
								navigation.PopViewController(true);
							});
						}
						else if (errorCode == WWW_ERROR_CODE.GvmOutOfTerm)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GVM_TERM_EMPTY, StringUtility.YES, () =>
							{
								FinishShowAnimation();	// ShowAnimationが完了していない場合Coがクリアされないため
								navigation.PopViewController(true);
							});
						}
						else
						{
							// Any other error offers a retry, which re-runs the whole request with
							// retry set to true; cancel pops the view instead.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() =>
								{
									attempt(true);
								},
								() =>
								{
									FinishShowAnimation();	// ShowAnimationが完了していない場合Coがクリアされないため
									navigation.PopViewController(true);
								},
								false);
						}
					});
				}, retry);
		};

		attempt(false);

	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		// Scrolling is stopped and locked before the exit animations start, so no scroll or tap
		// reaches the cells while leaving.
		mScrollController.Stop();
		mScrollController.OnLock();

		if (headerView != null)
		{
			headerView.Hide(animated);
		}
		alphaAnimation.StartDisappear(null);

		unitDetailView.Close();

		// Cells are not removed here; hidedCallBack removes them once this slide-out has finished.
		mSlideAnimController.Hide(
			mScrollController.GetShowTopIndex(),
			animated,
			hidedCallBack);
	}

	//　スライドアニメーション表示後のコールバック
	private void showedCallback()
	{
		//ユーザーのタッチ操作有効
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	//スライドアニメーション非表示後のコールバック
	private void hidedCallBack()
	{
		// Alpha goes back to 1 and every cell is removed, so the next Initialize starts with an
		// empty, fully opaque list.
		mSlideAnimController.SetAlpha(1f);					// アルファ戻しとく
		mSlideAnimController.Clear();						//スライドアニメーションのクリアー
		mScrollController.RemoveAll();						//スクロールに登録されたセルをすべて削除
		mScrollController.OffLock();
		mScrollController.Clear();

		// 終了アニメーション後ユニット画面を破棄する
		FinishHideAnimation();
	}

	//セルタップイベント
	public void RecievedCellMessage(GameObject obj)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		//詳細画面オープン中は無効
		if (unitDetailView.isOpen)
		{
			return;
		}

		// スライドアニメーション中は無効
		if (mSlideAnimController.Playing)
		{
			return;
		}

		// The selected member is stored in MenuManager before the deck list view is pushed.
		var controller = obj.GetComponent<GuildUnitListItemController>();
		MenuManager.Instance.SelectedGvmMember = controller.Model;

		SoundManager.Instance.PlayOK();

		CreateGuildDeckListView();
	}

	/// <summary>
	/// デッキリストビュー生成.
	/// </summary>
	private void CreateGuildDeckListView()
	{
		//ギルドパーティー選択GUI生成
		var guildDeckListObject = Instantiate(guildDeckListPrefab);
		UIViewController guildDeckListViewController = guildDeckListObject.GetComponent<UIViewController>();

		guildDeckListObject.SetActive(false);

		//ナビゲーションへ遷移申請
		navigation.PushViewController(guildDeckListViewController, Vector3.zero, true);
	}

	// セルタップイベント(詳細)
	public void RecievedCellLongMessage(GameObject obj)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		//詳細画面オープン中は無効
		if (unitDetailView.isOpen)
		{
			return;
		}

		var controller = obj.GetComponent<GuildUnitListItemController>();

		// Long presses on objects without a GuildUnitListItemController are ignored.
		if (controller != null)
		{
			// ユニット詳細ダイアログ表示
			UnitModel unitModel = GameUtility.GvmFriendToUnitModel(controller.Model);
			unitDetailView.Open(unitModel, null, true, false);
		}
	}

	//UI入力イベント(変更)
	public void ChangeMessage(int index)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		//詳細画面オープン中は無効
		if (unitDetailView.isOpen)
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		// The sort dialog gets the selectable-member list for its filter, and the callback
		// re-sorts when the dialog closes.
		MenuManager.Instance.ShowSortDialog(sortPlace, () =>
			{
				Sort();
			},
			memberListForAbiFilter);
	}

	//UI入力イベント(Top)
	public void TopMessage(bool page)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		//詳細画面オープン中は無効
		if (unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Top(page, true);
	}

	//UI入力イベント(Bottom)
	public void BottomMessage(bool page)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		//詳細画面オープン中は無効
		if (unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	// ListShowチェンジ後のコールバック
	private void ChangeListShowCallBack()
	{
		//ユーザーのタッチ操作有効
		mScrollController.OffLock();
	}

	//戻るボタンが押された
	public override bool BackMessage(bool goToTop = false)
	{
		// Returns true only when the detail view handled the back press; otherwise false is
		// returned.
		if (unitDetailView.BackMessage())
		{
			return true;
		}

		return false;
	}

	//セルのソート
	private void Sort()
	{
		// The button icon is refreshed even when the list is empty; only the actual sorting is
		// skipped then.
		headerView.SetChangeButtonSprite(SortUtility.GetSortSpriteName(sortType));

		if (mScrollController.Count == 0)
		{
			return;
		}
		// After sorting, each UnitCellModel is refreshed and its object collected in the new
		// order, so the slide animation runs in the sorted order; cells of other types are
		// skipped.
		mScrollController.Sort(Sorter);

		var cellGameObjectList = new List<GameObject>();
		for (int i = 0; i < mScrollController.ModelArray.Count; ++i)
		{
			var cellModel = mScrollController.ModelArray[i] as UnitCellModel;
			if (cellModel != null)
			{
				cellModel.OnModified();
				cellGameObjectList.Add(cellModel.Obj);
			}
		}
		mSlideAnimController.SetCell(cellGameObjectList);
	}
}

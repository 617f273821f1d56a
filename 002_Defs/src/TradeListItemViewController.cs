/*
 * Drives a scrollable exchange list in one of two modes: dungeon unlock offers, or items and
 * units, with data fetched through TradeManager. SetUp stores the callbacks and calls RefreshList.
 * RefreshList locks scrolling, slides the list out, shows a loading dialog and requests the list,
 * then rebuilds the cells in CreateList and slides them back in. A tapped cell reaches
 * RecievedCellMessage, which checks the guard flags and builds a confirmation dialog. On
 * acceptance it sends the exchange request, applies the returned balances or rewards and refreshes
 * again. Dispose drops the callbacks and sets disposed, which the unit cut-in path checks before
 * it refreshes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TradeListItemViewController : MonoBehaviour
{
	//リストで利用するスクローラービュー
	private UIScrollViewController mScrollController;
	//アニメーションに必要な物
	private UISlideAnimController mSlideAnimController;
	//装備選択ビューのデリゲート
	private UnitDetailViewDelegate unitDetailView;

	[SerializeField]
	public GameObject unitGetCutInViewPrefab;
	/// <summary>
	/// Overwritten by CreateNewUnitInfo each time a cut-in overlay is instantiated, so it always
	/// points at the most recent overlay, which ShowNewUnit sets up right after creating it.
	/// </summary>
	private UnitGetCutinViewController unitGetCutInView;

	// アセットバンドルのロードに使用
	private AssetBundleHelper assetHelper;
	private static readonly string TAG = "TradeItemListViewController";

	//クエスト一覧のリストを作成するかどうかのフラグ
	private bool isDungeonList;

	//交換一覧にならぶアイテムの元データの置き場
	private TradeListModel tradeListModel = null;

	/// <summary>
	/// Rebuilds and shows the confirmation dialog for the last tapped cell. It is kept in a field
	/// so that closing the unit detail view can reopen the dialog without animation.
	/// RecievedCellMessage resets it before each build, and Dispose clears it.
	/// </summary>
	private Action<bool> openDialog = null;
	/// <summary>
	/// The fetch step that RefreshList hands to the slide-out animation as its completion, so the
	/// server request starts only after the old cells are hidden.
	/// </summary>
	private Action getTradeList = null;

	/// <summary>
	/// Cleared by SetUp and set to true only when RefreshList's slide-in finishes;
	/// RecievedCellMessage ignores taps while it is false.
	/// </summary>
	private bool enable = false;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="TradeListItemViewController"/> is enable.
	/// </summary>
	/// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
	public bool Enable
	{
		get
		{
			return enable;
		}

		set
		{
			enable = value;
		}
	}

	//SetUpに成功した際のイベント
	private Action successCallback;
	//エラーが起こった際のイベント
	private Action errorCallback;
	//Animationが実行中かどうかを返すイベント
	private Func<bool> animPlaying;

	private GameObject tradeListItemPfb;
	private GameObject releaseDungeonItemPfb;

	/// <summary>
	/// Starts true, is cleared by SetUp and is set again by Dispose. The unit cut-in chain reads it
	/// so that a list torn down during the cut-ins is not refreshed.
	/// </summary>
	private bool disposed = true;

	/// <summary>
	/// Reused by GetReleaseTimeString, which empties it on every call and returns a new string from
	/// ToString.
	/// </summary>
	private StringBuilder sb_GetReleaseTimeString = new StringBuilder(32);

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		//内部変数にコンポーネントを代入する処理
		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		// The scroll controller may sit on any child, while the slide animator must be on this
		// object. Most methods use both without a null check.
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
	}

	// Use this for initialization
	void Start()
	{
		// アセットバンドルヘルパー生成
		if(this.assetHelper == null)
		{
			// ShowNewUnit loads unit bundles through this helper, so it relies on Start having run
			// first.
			this.assetHelper = AssetBundleHelper.Create(this.gameObject);
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// リストを先頭にスクロールする
	/// </summary>
	public void Top(bool page)
	{
		this.mScrollController.Top(page, true);
	}

	/// <summary>
	/// リストを末尾にスクロールする
	/// </summary>
	public void Bottom(bool page)
	{
		this.mScrollController.Bottom(page, true);
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="setUpSuccess">Setup success.</param>
	/// <param name="setUpError">Setup error.</param>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	/// <param name="_animPlaying">animPlaying.</param>
	public void SetUp(bool isDungList, Action setUpSuccess, Action setUpError, Action success, Action error, Func<bool> _animPlaying)
	{
		// A fresh detail view is created on every SetUp. Dispose closes it and sets it to null,
		// and BackMessage and RecievedCellMessage treat null as "no detail open".
		this.unitDetailView = new UnitDetailViewDelegate(base.gameObject.transform);
		this.isDungeonList = isDungList;
		this.successCallback = success;
		this.errorCallback = error;
		this.animPlaying = _animPlaying;

		// Taps stay ignored until the slide-in completion inside RefreshList sets this back to
		// true.
		this.Enable = false;

		// Cleared here so that the post-exchange unit cut-in chain is allowed to refresh the list.
		this.disposed = false;

		// setUpError handles a failed fetch, while errorCallback is passed as the empty-list
		// handler. If the list comes back empty, confirming the no-items dialog therefore reports
		// an error.
		this.RefreshList(
			() =>
		{
			if(setUpSuccess != null)
			{
				setUpSuccess();
			}

			// ※ボタンヒント用データ保存
			// アクセス時点でのデータを基に現在日付から進んでいくような機構なのでアクセスした時点での最終更新日時の保存処理はここ
			this.SaveLastTradeEventForButton();
			this.SaveUserLvWhenCheckReleaseDungeonForButton();
		}, setUpError, this.errorCallback);
	}


	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="whenEnd">ウィンドウ破棄したことをcallback</param>
	public void Dispose(Action whenEnd, bool animated)
	{
		// Later refreshes that read these fields receive null, and RefreshList null-checks whenEnd
		// and whenEmpty. A null animPlaying makes IsAnimation report idle.
		this.successCallback = null;
		this.errorCallback = null;
		this.animPlaying = null;
		this.openDialog = null;
		this.getTradeList = null;

		this.disposed = true;

		// Scrolling is stopped and locked for the whole hide. The lock is released in the hide
		// completion, before whenEnd runs.
		this.mScrollController.Stop();
		this.mScrollController.OnLock();

		if(unitDetailView != null)
		{
			//装備選択ビューもまとめて消す
			this.unitDetailView.Close();
			// Once this is null, BackMessage consumes the back press and RecievedCellMessage no
			// longer blocks on an open detail view.
			this.unitDetailView = null;
		}
		//本体の閉じる処理を行う
		this.mSlideAnimController.Hide(
				this.mScrollController.GetShowTopIndex(),
				animated,
				() =>
		{
			this.mScrollController.OffLock();

			if(whenEnd != null)
			{
				whenEnd();
			}
		});

		//ダイアログを閉じる必要があるなら閉じる
		if(DialogManager.Instance.IsShowDialog)
		{
			if(animated)
			{
				DialogManager.Instance.Hide();
			}
			else
			{
				DialogManager.Instance.HideNoAnimated();
			}
		}
	}

	/// <summary>
	/// 戻るボタン入力通知
	/// </summary>
	/// <returns>true = 通知を処理した,false = 通知を処理しない(他のオブジェクトが通知を処理するかもしれない)</returns>
	public bool BackMessage()
	{
		if(DialogManager.Instance.IsShowDialog)
		{
			return false;
		}

		// With no detail view the press is consumed here; otherwise the detail view decides.
		if(this.unitDetailView == null)
		{
			return true;
		}

		return this.unitDetailView.BackMessage();
	}

	public void Refresh()
	{
		// Uses errorCallback both for a failed fetch and for the empty-list dialog, sends no
		// success notice, and leaves ignoreCache at its default of false.
		this.RefreshList(null, errorCallback, errorCallback);
	}

	//アニメーションが終わっているどうかをフラグを参照して判断する
	private bool IsAnimation()
	{
		// With no delegate the list is treated as idle, so taps are allowed.
		if(animPlaying == null)
		{
			return false;
		}

		//アニメーション中かどうか(true = アニメーション中, false = アニメーション終了)
		return this.animPlaying();
	}

	private void CreateList(TradeListModel result)
	{
		// The list is reset before any cell is added. A null result or null items leaves it empty,
		// and RefreshList then shows the no-items dialog.
		this.mScrollController.Initialize(true);

		if(result != null && result.items != null)
		{
			if(this.isDungeonList)
			{
				// Only the cell height changes between modes: 164 for dungeon cells and 231 for
				// trade cells.
				this.mScrollController.cellSize = new Vector2(this.mScrollController.cellSize.x, 164f);

				var userManager = UserManager.Instance;
				var userData = userManager.User;

				// Two rules drop entries: a limited dungeon the user has already cleared, and a
				// dungeon whose openLv is above the player level. For example, openLv 30 at level
				// 25 is hidden.
				var filteredList = new List<TradeItemModel>(result.items.Length);
				for(int i = 0; i < result.items.Length; i++)
				{
					var t = result.items[i];
					var dngMst = MasterManager.Instance.GetDungeon(t.dungeon.dungeon_id);

					// この限定テクストはクリア済みなら表示しない
					if(dngMst.IsLimited && userManager.IsClearDungeon(dngMst.id))
					{
						continue;
					}

					// 現在プレイヤーのレベルで解放されているテクストだけ表示する
					if(dngMst.openLv > userData.Lv)
					{
						continue;
					}

					filteredList.Add(t);
				}

				// A stable partition: each entry that matches the menu filter is swapped down to
				// index topPinCount, so matches and non-matches both keep their relative order.
				// For example, with [a,B,c,D] where B and D match: at i=1, B moves to 0, giving
				// [B,a,c,D] and a count of 1. At i=3, D passes c and then a, giving [B,D,a,c] and
				// a count of 2.
				int topPinCount = 0;
				// フィルタに一致するものを順序を保ったまま先頭へ寄せる
				if(topPinCount < filteredList.Count)
				{
					var filter = MenuManager.Instance.DungeonFilter;

					// Swaps never change the count, so capturing size once is sound.
					for(int i = 0, size = filteredList.Count; i < size; i++)
					{
						var t = filteredList[i];
						var matched = filter.IsFiltered(t);

						if(matched)
						{
							for(int j = i; topPinCount < j; j--)
							{
								var tmp = filteredList[j];
								filteredList[j] = filteredList[j - 1];
								filteredList[j - 1] = tmp;
							}

							topPinCount++;
						}
					}
				}

				for(int i = 0, size = filteredList.Count; i < size; i++)
				{
					var t = filteredList[i];
					// The master record is looked up again because filteredList keeps only the
					// trade items.
					var dngMst = MasterManager.Instance.GetDungeon(t.dungeon.dungeon_id);
					// クエスト一覧のアイテム生成
					GameObject item = this.CreateListItem();
					var ctrl = item.GetComponent<ReleaseDungeonItemController>();
					ctrl.Setup(t, dngMst);
					var cell = item.GetComponent<UIScrollCellController>();
					this.AddList(cell);
				}
			}
			else
			{
				this.mScrollController.cellSize = new Vector2(this.mScrollController.cellSize.x, 231f);

				for(int i = 0; i < result.items.Length; i++)
				{
					// クエスト一覧のアイテム生成
					GameObject item = this.CreateListItem();
					var ctrl = item.GetComponent<TradeListItemController>();
					// Trade cells receive OpenUnitDetail so a cell can open a unit's detail view
					// through this controller.
					ctrl.Setup(result.items[i], OpenUnitDetail);
					var cell = item.GetComponent<UIScrollCellController>();
					this.AddList(cell);
				}
			}
		}

		// アニメーション初期化
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);
		this.mSlideAnimController.Hide(0, false, null);
	}

	/// <summary>
	/// リストに登録する
	/// </summary>
	private void AddList(UIScrollCellController cell)
	{
		//インスタンスを生成する際に親オブジェクトが管理され続けるのを避けるために親は更新しておく。
		cell.gameObject.transform.parent = this.gameObject.transform;
		//送信するメッセージ先の確保
		cell.targetObject = this.gameObject;
		//リストに登録
		this.mScrollController.AddCell(cell);
	}

	/// <summary>
	/// リストの更新
	/// </summary>
	private void RefreshList(Action whenEnd, Action whenFailed, Action whenEmpty, bool ignoreCache = false)
	{
		// Runs only after a successful fetch. It first closes the loading dialog, then reads the
		// list for the current server time from TradeManager rather than from the fetch result.
		var createList = new Action(() =>
		{
			DialogManager.Instance.Hide(
				() =>
			{
				// 破棄済みの場合は何もしない
				if(this.mScrollController == null || this.mSlideAnimController == null)
				{
					return;
				}

				// 交換リスト取得成功
				this.tradeListModel = TradeManager.Instance.GetCurrentListItems(this.isDungeonList, TradeManager.TradeListType.All, WWWManager.Instance.Now);
				// リストの作成
				this.CreateList(this.tradeListModel);
				// 開く演出開始
				this.mSlideAnimController.Show(
					0,
					true,
					() =>
				{
					// リスト操作許可
					this.Enable = true;
					// Releases the lock taken at the start of RefreshList; until this point the
					// scroll list ignores input.
					this.mScrollController.OffLock();

					// 成功時の通知
					if(whenEnd != null)
					{
						whenEnd();
					}

					// An empty list still slides in and unlocks. Confirming the dialog then calls
					// whenEmpty.
					if(this.mScrollController.CellArray.Count == 0)
					{
						// テクストがないというダイアログを表示する
						DialogManager.Instance.ShowSimpleDialog(
							isDungeonList ?
							global::StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_NO_ITEMS :
							global::StringUtility.Menu.Tops.Trade.Dialog.DIALOG_NO_ITEMS,
							StringUtility.YES,
							() =>
						{
							if(whenEmpty != null)
							{
								whenEmpty();
							}
						});
					}
				});
			});
		});

		//クエスト一覧が開いている時は操作できなくしておく
		mScrollController.OnLock();

		// サーバから交換リスト取得
		this.getTradeList = () =>
							{
								// The loading dialog opens after the slide-out has finished, and
								// createList closes it before it rebuilds the list.
								DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

								// 交換リスト取得
								TradeManager.Instance.GetTradeList(this.isDungeonList, createList, whenFailed, true, ignoreCache);
							};

		// 一度閉じてから交換リストを取得する
		this.mSlideAnimController.Hide(
			this.mScrollController.GetShowTopIndex(),
			true,
			this.getTradeList);
	}

	/// <summary>
	/// リスト再取得が必要かどうかを判定する
	/// </summary>
	/// <returns>リスト再取得の判別</returns>
	private bool NeedRefresh()
	{
		// Also true before the first successful fetch, so a tap then shows the expiry dialog and
		// refetches.
		if(this.tradeListModel == null)
		{
			return true;
		}

		var now = WWWManager.Instance.Now;

		// Both bounds are inclusive as valid. For example, with EndAt at 12:00, a tap at exactly
		// 12:00 proceeds, while one at 12:01 triggers a refetch.
		return (this.tradeListModel.BeginAt > now || this.tradeListModel.EndAt < now);
	}

	private void RecievedCellMessage(GameObject obj)
	{
		//交換リスト開いている最中? or アニメーション再生中?
		if(!Enable)
		{
			return;
		}
		if(IsAnimation())
		{
			return;
		}

		// ユニット詳細を開いている時クリックしても何も行わないようにする
		if(this.unitDetailView != null && this.unitDetailView.isOpen)
		{
			return;
		}

		// Every cell handed to this method must carry a CommonTradeListItemController.
		var ctrl = obj.GetComponent<CommonTradeListItemController>();
		if(!ctrl.IsTradeable)
		{
			return;
		}

		// 交換の許可
		SoundManager.Instance.PlayOK();

		// When the list has expired, the tap is dropped; after the dialog is confirmed, the list
		// is refetched with the cache bypassed.
		if(this.NeedRefresh())
		{
			// お終いを通知
			DialogManager.Instance.ShowSimpleDialog(
				global::StringUtility.Menu.Tops.Trade.Dialog.DIALOG_LIST_EXPIRED,
				global::StringUtility.YES,
				() =>
			{
				this.RefreshList(null, this.errorCallback, this.errorCallback, true);
			});
			return;
		}

		TradeItemModel tradeItemModel = ctrl.Model;
		// The exchange request identifies the list by its eid and the item by its id.
		int eid = tradeListModel.eid;
		int iid = tradeItemModel.id;
		var resourceType = (GameUtility.TradeItemType)tradeItemModel.type;

		var userManager = UserManager.Instance;
		var user = userManager.User;

		// attempt is declared as null first so the lambda can call itself from the retry dialog.
		// isRetry is passed through to the request.
		Action<bool> attempt = null;
		attempt = (isRetry) =>
				  {
					  TradeManager.Instance.RequestExchangeTradeItem(
						  this.isDungeonList,
						  eid,
						  iid,
						  (res) =>
					  {
						  DialogManager.Instance.Hide(() =>
						  {
							  //消費したリソースの所持数を更新
							  {
								  // The server's returned balance replaces the local value rather
								  // than the price being subtracted. resource_type 0 updates coin
								  // and 1 updates scoin.
								  if(tradeItemModel.resource_type == 0)
								  {
									  userManager.SetCoin(res.coin); // 交換所で+にゴールドを交換して個数が減って所持値より小さくなる場合もあるので要注意
								  }
								  else if(tradeItemModel.resource_type == 1)
								  {
									  userManager.SetScoin(res.scoin);
								  }
							  }

							  // 交換リストを更新する
							  if(this.isDungeonList)
							  {
								  // In dungeon mode only a dungeon-type result is handled. Any
								  // other type shows the unknown error dialog and returns to the
								  // title.
								  if(resourceType == GameUtility.TradeItemType.Dungeon)
								  {
									  // 解放済みテクストのキャッシュを更新する
									  TradeManager.Instance.AddReleasedDungeon(res.dungeon);
									  GameManager.Instance.UpdateInfoBar();

									  var dungeon = MasterManager.Instance.GetDungeon(res.dungeon.id);
									  var timeStr = this.GetReleaseTimeString(tradeItemModel.dungeon.time);

									  DialogManager.Instance.ShowSimpleDialog(
										  string.Format(StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_DONE_EXPLAIN, dungeon.name, timeStr),
										  StringUtility.OK,
										  () =>
									  {
										  // 交換リストを更新する
										  this.RefreshList(this.successCallback, this.errorCallback, this.errorCallback, true);
									  });
								  }
								  else
								  {
									  this.ShowUnknownErrorDialog(() =>
									  {
										  // タイトルに戻される
										  SceneManager.Instance.GoToTitle();
									  });
								  }
							  }
							  else
							  {
								  if(resourceType == GameUtility.TradeItemType.Item)
								  {
									  bool showError = false;
									  var rewardItem = res.item;
									  // Each known reward type adds the amount to its own counter.
									  // The Bp case changes no local value, and an unknown id sets
									  // showError.
									  switch((GameUtility.RewardType)rewardItem.id)
									  {
										  // 受け取ったアイテムを所持数に加算する
										  case GameUtility.RewardType.Coin:
											  userManager.AddCoin(rewardItem.amount);
											  break;
										  case GameUtility.RewardType.Point:
											  userManager.AddPoint(rewardItem.amount);
											  break;
										  case GameUtility.RewardType.BTicket:
											  userManager.AddVsTicket(rewardItem.amount);
											  break;
										  case GameUtility.RewardType.Stone:
											  userManager.AddStone(rewardItem.amount);
											  break;
										  case GameUtility.RewardType.ApDrug:
											  user.ApDrug += rewardItem.amount;
											  break;
										  case GameUtility.RewardType.StaDrug:
											  user.StaDrug += rewardItem.amount;
											  break;
										  case GameUtility.RewardType.Bp:
											  break;
										  case GameUtility.RewardType.BoxExpander:
											  // Each unit of this reward widens the box by
											  // EXT_MONSTER_BOX_NUM, so an amount of 2 adds twice
											  // that constant to the current maximum.
											  userManager.SetMonMax(userManager.GetMonMax() + rewardItem.amount * GameUtility.EXT_MONSTER_BOX_NUM);
											  break;
										  default:
											  showError = true;
											  break;
									  }

									  // Item種別の定義はクライアントありなので大丈夫だと思われるが一応エラー処理を入れておく
									  if(!showError)
									  {
										  this.ShowTradeDoneDialog(() =>
										  {
											  // 交換リストを更新する
											  this.RefreshList(this.successCallback, this.errorCallback, this.errorCallback, true);
										  });
									  }
									  else
									  {
										  this.ShowUnknownErrorDialog(() =>
										  {
											  // タイトルに戻される
											  SceneManager.Instance.GoToTitle();
										  });
									  }
								  }
								  else if(resourceType == GameUtility.TradeItemType.Monster)
								  {
									  // ユニットを取得した場合
									  if(res.unit != null)
									  {
										  for(int i = 0; i < res.unit.Length; i++)
										  {
											  var unit = res.unit[i];

											  //データ登録
											  user.AddUnit(unit);
											  //New設定
											  unit.IsNew = userManager.IsNewUnit(unit.mid);
											  //図鑑情報の更新する
											  userManager.UpdateBook(unit.mid, GameUtility.BookStatus.Geted);
											  //NEWメソッドを呼び出し、ボタンのNEWアイコン更新
											  MenuManager.Instance.NewUnitAdd(unit.muid);
										  }

										  this.ShowTradeDoneDialog(() =>
										  {
											  // 新規獲得演出を表示
											  ShowNewUnit(res.unit, () =>
											  {
												  // The cut-ins can outlast the window. If Dispose has
												  // run in the meantime, the refresh is skipped.
												  if(!this.disposed)
												  {
													  // 交換リストを更新する
													  this.RefreshList(this.successCallback, this.errorCallback, this.errorCallback, true);
												  }
											  });
										  });
									  }
								  }
								  else
								  {
									  this.ShowUnknownErrorDialog(() =>
									  {
										  // タイトルに戻される
										  SceneManager.Instance.GoToTitle();
									  });
								  }
							  }

						  });
					  },
					  // error
					  (errorCode) =>
					  {
						  DialogManager.Instance.Hide(() =>
						  {
							  // Error handling by code: expired refetches after a dialog; already
							  // released shows an error and returns to the title; already
							  // available only shows a dialog.
							  switch(errorCode)
							  {
								  case WWW_ERROR_CODE.TradeItemExpired:
									  // お終いを通知
									  DialogManager.Instance.ShowSimpleDialog(
										  this.isDungeonList ?
										  StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_LIST_EXPIRED2 :
										  StringUtility.Menu.Tops.Trade.Dialog.DIALOG_LIST_EXPIRED2,
										  StringUtility.OK,
										  () =>
									  {
										  // リストの再取得
										  this.RefreshList(null, this.errorCallback, this.errorCallback, true);
									  });
									  break;
								  case WWW_ERROR_CODE.TradeDungeonAlreadyReleased:
									  // テクストがリリース済みなためクライアント上のデータを現状に直す必要あり…とりあえずタイトルのやり直しに行く
									  DialogManager.Instance.ShowDialog(StringUtility.ERROR_TITLE, StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_ALREADY_RELEASED, StringUtility.OK, () =>
									  {
										  SceneManager.Instance.GoToTitle();
									  }, true, (int)errorCode);
									  break;

								  case WWW_ERROR_CODE.TradeDungeonAlreadyAvailable:
									  // テクストが既に利用可能なのでダイアログ表示のみ行い、リストは更新しない
									  DialogManager.Instance.ShowDialog(StringUtility.ERROR_TITLE, StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_ALREADY_AVAILABLE, StringUtility.OK, null, true, (int)errorCode);
									  break;

								  // The default label shares the retry branch, so any code not
								  // listed above offers a retry through attempt(true) or, if
								  // declined, a fatal dialog and a return to the title.
								  default:
								  case WWW_ERROR_CODE.TradeItemSoldOut:
								  case WWW_ERROR_CODE.TradeNotEnoughResource:
									  // やりなおせ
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
										  DialogManager.Instance.ShowSimpleDialog(
											  StringUtility.ERROR_FATAL_ERROR,
											  StringUtility.YES,
											  () =>
										  {
											  SceneManager.Instance.GoToTitle();
										  });
									  });
									  break;
							  }
						  });
					  },
						  // begin
						  () =>
					  {
						  // The begin callback opens a loading dialog with the text for the
						  // current mode. Both the success and error handlers close it before
						  // acting.
						  if(this.isDungeonList)
						  {
							  DialogManager.Instance.ShowLoadingDialog(StringUtility.Menu.Tops.Trade.Dialog.DungeonProcessing);
						  }
						  else
						  {
							  DialogManager.Instance.ShowLoadingDialog(StringUtility.Menu.Tops.Trade.Dialog.TradeProcessing);
						  }
					  }, isRetry);
				  };

		// These locals make up the confirmation dialog, and openDialog captures them, so a rebuilt
		// dialog shows the same text.
		GameObject embedObj = null;
		string title = string.Empty;
		string explainTop = string.Empty;
		string explainBottom = string.Empty;
		string buttonYesString = string.Empty;
		float objectHeight = 0f;
		// resource_type 0 is shown as coin and any other value as scoin. The price is formatted
		// with separators.
		string resourceUnit = (tradeItemModel.resource_type == 0) ? StringUtility.COIN_NAME : StringUtility.SCOIN_NAME;
		string dialogExplain = string.Format(StringUtility.Menu.Tops.Trade.Dialog.DIALOG_NEED_PRICE, resourceUnit, MenuUtility.Commalize(tradeItemModel.resource));
		bool unknownItem = false;
		bool overLimit = false;
		openDialog = null;

		int dungeonId = 0;

		if(isDungeonList)
		{
			dungeonId = tradeItemModel.dungeon.dungeon_id;
			var dungeonMaster = MasterManager.Instance.GetDungeon(dungeonId);

			var now = WWWManager.Instance.Now;

			// If the dungeon is already open, a dialog is shown and the tap ends here.
			if(!this.CheckDungeonAvaliable(dungeonId, now))
			{
				return;
			}

			var seconds = TimeSpan.FromSeconds(tradeItemModel.dungeon.time);
			var timeStr = this.GetReleaseTimeString(tradeItemModel.dungeon.time);

			var between = string.Empty;
			// Steps forward from now in 30-minute increments, clamped to the end of the release
			// period, looking for any moment when the dungeon is already open. For example, with
			// 5400 seconds it checks now+30, +60 and +90 minutes and then stops because now equals
			// end. A time of 0 skips the scan.
			if(tradeItemModel.dungeon.time > 0)
			{
				var end = now.AddTicks(seconds.Ticks);

				do
				{
					now = now.AddMinutes(30);
					if(now > end)
					{
						now = end;
					}

					// 解放期間中にテクストが開放されるかを判定する
					if(GameUtility.IsDungeonAvailable(dungeonId, now))
					{
						between = string.Format(StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_CHECK_ACCEPT_CAUTION, timeStr);
						break;
					}
				}
				while(now < end);
			}


			// Counts the shown floors, skipping cleared floors of a limited dungeon. A floor lacks
			// stamina when its cost is above the player's maximum stamina.
			var userMaxSta = userManager.GetStaminaMax();
			var floors = userManager.GetShowFloors(dungeonId);
			if(floors != null)
			{
				int lackStaCount = 0;
				int availableCount = 0;

				UserDungeonModel userDungeon = userManager.GetDungeon(dungeonId);
				for(int i = 0, size = floors.Length; i < size; i++)
				{
					var id = floors[i];

					// 限定テクスト、クリア済みフロアはスタミナチェック対象外
					if(dungeonMaster.IsLimited && userDungeon != null)
					{
						var userFlo = userDungeon.GetFloor(id);
						if(userFlo != null && userFlo.Cleared)
						{
							continue;
						}
					}

					FloorMasterModel floorMaster = dungeonMaster.GetFloor(id);

					var stamina = MenuUtility.GetStaminaCost(dungeonMaster, floorMaster.sta);
					if(stamina > userMaxSta)
					{
						lackStaCount++;
					}

					availableCount++;
				}

				// スタミナ足りないぜ！ってパターン
				// 物によっては完走出来る物もあるので注意を促すため別のダイアログ表示する
				// ※ダイアログ内の交換確認含めてすべての面で足りないなら振り分けてはじく
				if(lackStaCount > 0)
				{
					if(lackStaCount >= availableCount)
					{
						DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_CHECK_STA_CAUTION1, StringUtility.OK, null);
						return;
					}
					else
					{
						if(between.Length > 0)
						{
							between += "\n";
						}

						between += StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_CHECK_STA_CAUTION2;
					}
				}
			}

			title = StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_TRADE_ACCEPT_TITLE;
			explainTop = string.Format(StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_CHECK_ACCEPT_TRADE, dungeonMaster.name, timeStr);

			// Without any caution, the lower text is just the price line.
			if(string.IsNullOrEmpty(between))
			{
				explainBottom = dialogExplain;
			}
			else
			{
				explainBottom = string.Format("{0}\n{1}", dialogExplain, between);
			}

			buttonYesString = StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_TRADE;
		}
		else
		{
			string unit = string.Empty;
			long current = 0;
			long result = 0;

			if(resourceType == GameUtility.TradeItemType.Item)
			{
				var itemInfo = tradeItemModel.item;

				switch((GameUtility.RewardType)itemInfo.id)
				{
					// 交換所で上限を超えずに交換できるアイテム
					case GameUtility.RewardType.Coin:
						unit = StringUtility.REWARD_TYPE_COIN_NUM_UNIT;
						current = user.Coin;
						result = current + tradeItemModel.number;
						// An exchange that would push the total above the cap is refused. For
						// example, holding the cap minus 10 and receiving 20 sets overLimit.
						overLimit = result > GameUtility.COIN_COUNT_MAX;
						break;
					case GameUtility.RewardType.Point:
						unit = StringUtility.REWARD_TYPE_POINT_NUM_UNIT;
						current = user.Point;
						result = current + tradeItemModel.number;
						overLimit = result > GameUtility.POINT_COUNT_MAX;
						break;
					case GameUtility.RewardType.BTicket:
						unit = StringUtility.REWARD_TYPE_BTICKET_NUM_UNIT;
						current = user.VsTicket;
						result = current + tradeItemModel.number;
						overLimit = result > GameUtility.VS_TICKET_COUNT_MAX;
						break;
					case GameUtility.RewardType.Stone:
						unit = StringUtility.REWARD_TYPE_STONE_NUM_UNIT;
						current = user.Mstone;
						result = current + tradeItemModel.number;
						overLimit = result > GameUtility.MSTONE_COUNT_MAX;
						break;
					case GameUtility.RewardType.ApDrug:
						unit = StringUtility.REWARD_TYPE_AP_DRUG_NUM_UNIT;
						current = user.ApDrug;
						result = current + tradeItemModel.number;
						overLimit = result > GameUtility.AP_DRUG_NUM_MAX;
						break;
					case GameUtility.RewardType.StaDrug:
						unit = StringUtility.REWARD_TYPE_STA_DRUG_NUM_UNIT;
						current = user.StaDrug;
						result = current + tradeItemModel.number;
						overLimit = result > GameUtility.STA_DRUG_NUM_MAX;
						break;
					case GameUtility.RewardType.Bp:
						unit = StringUtility.REWARD_TYPE_BP_NUM_UNIT;
						// BP is read from the guild user, and an exchange is never over a limit.
						current = GuildManager.Instance.User.avblBPoint;
						result = current + tradeItemModel.number;
						overLimit = false; // BPには上限が無い
						break;
					case GameUtility.RewardType.BoxExpander:
						unit = StringUtility.REWARD_TYPE_BOX_EXPANDER_NUM_UNIT;
						current = userManager.GetMonMax();
						// The shown result is the box maximum after expansion: current plus number
						// times EXT_MONSTER_BOX_NUM.
						result = current + (tradeItemModel.number * GameUtility.EXT_MONSTER_BOX_NUM);
						overLimit = result > GameUtility.EXT_MONSTER_BOX_LIMIT;
						break;

					default:
						// サーバと整合が取れていないので処理しない
						unknownItem = true;
						break;
				}
			}
			else if(resourceType == GameUtility.TradeItemType.Monster)
			{
				unit = StringUtility.REWARD_TYPE_MONSTER_NUM_UNIT;
				current = user.GetUnitCount(tradeItemModel.unit.mid);
				result = current + tradeItemModel.number;
				// The dialog shows the count of this unit kind, but the limit test uses the total
				// unit count. For example, 98 units, MonMax 100 and number 3 gives 101 > 100, so
				// the box-limit dialog reports 1 over.
				overLimit = (user.UnitCount + tradeItemModel.number) > user.MonMax;
			}
			else
			{
				unknownItem = true;
			}

			if(!unknownItem && !overLimit)
			{
				string between = string.Format(StringUtility.Menu.Tops.Trade.Dialog.DIALOG_BRING_COUNTS,
											   MenuUtility.Commalize(current), unit,
											   MenuUtility.Commalize(result), unit);

				title = StringUtility.Menu.Tops.Trade.Dialog.DIALOG_TRADE_ACCEPT_TITLE;
				explainTop = string.Format(StringUtility.Menu.Tops.Trade.Dialog.DIALOG_CHECK_ACCEPT_TRADE, tradeItemModel.name);
				explainBottom = string.Format("{0}\n{1}", dialogExplain, between);
				buttonYesString = StringUtility.Menu.Tops.Trade.Dialog.DIALOG_TRADE;

				// In trade mode the icon is copied once here. In dungeon mode the embed is built
				// anew inside openDialog on every show.
				embedObj = Instantiate(ctrl.ItemIconObj) as GameObject;
				objectHeight = 75;
			}
		}

		if(!unknownItem)
		{
			if(!overLimit)
			{
				// Held in a field so the dialog can be reopened with isAnim false after the unit
				// detail view closes.
				openDialog = (isAnim) =>
							 {
								 // 確認のダイアログ表示
								 if(isDungeonList)
								 {
									 // 選択したダンジョンのユニットを取得してリストを作る
									 embedObj = MenuFactory.Instance.CreateCoinDungeonEmbed(
										 MasterManager.Instance.GetDungeonUnitIds(dungeonId),
										 ctrl.ItemIconObj,
										 out objectHeight,
											 (unitMaster) =>
									 {
										 //　ユニット詳細を表示する
										 DialogManager.Instance.HideNoAnimated(
											 () =>
										 {
											 unitDetailView.OpenMaster(unitMaster, 1, () =>
											 {
												 //　ユニット詳細を閉じた時に開く処理
												 if(openDialog != null)
												 {
													 openDialog(false);
												 }
											 });
										 });
									 });
									 embedObj.transform.localScale = Vector3.one;
								 }

								 string cancelStr = StringUtility.BACK;
								 string thirdButtonStr = string.Empty;

								 DialogManager.Instance.ShowEmbedObjDialog(title, explainTop, explainBottom, embedObj, objectHeight, cancelStr, buttonYesString, thirdButtonStr, null,
											 () =>
								 {
									 // Time passes while the dialog is open, so availability is
									 // checked again before the request is sent.
									 if(this.isDungeonList)
									 {
										 // 直前に解け放題になった可能性もあるので未リリースチェック
										 {
											 var now = WWWManager.Instance.Now;

											 if(!this.CheckDungeonAvaliable(tradeItemModel.dungeon.dungeon_id, now))
											 {
												 return;
											 }
										 }

										 // ユニットが満杯の場合、ダンジョン交換ができてしまうので、警告ダイアログを出します。
										 if(user.UnitCount > user.MonMax)
										 {
											 DialogManager.Instance.ShowYesNoDialog(
												 StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_TRADE_ACCEPT_TITLE,
												 StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_MONSTER_BOX_FULL,
												 buttonYesString,
												 StringUtility.BACK,
												 () =>
											 {
												 // 交換リクエスト発行する
												 attempt(false);
											 });
											 return;
										 }
									 }

									 // 交換リクエスト発行する
									 attempt(false);
								 }, null, true, isAnim);
							 };

				openDialog(true);
			}
			else if(resourceType == GameUtility.TradeItemType.Monster)
			{
				// Passes the excess count: current units plus the number received, minus the box
				// maximum.
				DialogManager.Instance.ShowUnitBoxLimitDialog(user.UnitCount + tradeItemModel.number - user.MonMax, UnitBoxLimitType.Trade, true);
			}
			else
			{
				// A non-unit reward that would pass its cap ends with the counter-stop dialog.
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Tops.Trade.Dialog.DIALOG_COUNTER_STOP, StringUtility.OK, null);
			}
		}
		else
		{
			// An item type or reward id not handled above is treated as out of step with the
			// server, and the player is returned to the title.
			this.ShowUnknownErrorDialog(() =>
			{
				// タイトルに戻される
				SceneManager.Instance.GoToTitle();
			});
		}
	}

	/// <summary>
	/// 消費アイテム一覧- 交換が完了しました
	/// </summary>
	/// <param name="whenEnd"></param>
	private void ShowTradeDoneDialog(Action whenEnd)
	{
		DialogManager.Instance.ShowSimpleDialog(global::StringUtility.Menu.Tops.Trade.Dialog.DIALOG_DONE_EXPLAIN, StringUtility.OK, whenEnd);
	}

	/// <summary>
	/// 想定外のエラー発生(交換の通信成功時にクライアントとサーバで何らかの不整合あり)
	/// </summary>
	/// <param name="whenEnd"></param>
	private void ShowUnknownErrorDialog(Action whenEnd)
	{
		DialogManager.Instance.ShowSimpleDialog(global::StringUtility.Menu.Tops.Trade.Dialog.DIALOG_UNKNOWN_ERROR, StringUtility.OK, whenEnd);
	}

	/// <summary>
	/// ダンジョン交換にて、既にダンジョンが解け放題になっているかをチェック
	/// </summary>
	/// <returns>解け放題なりしか</returns>
	private bool CheckDungeonAvaliable(int dungeonId, DateTime now)
	{
		// 交換ボタン押下から交換リクエスト送信までの間にダンジョンが開放されている場合があるので
		// 交換リクエスト送信の前にチェック
		if(GameUtility.IsDungeonAvailable(dungeonId, now))
		{
			DialogManager.Instance.ShowSimpleDialog(global::StringUtility.Menu.Tops.DungeonTrade.Dialog.DIALOG_ALREADY_AVAILABLE, global::StringUtility.OK, null);
			return false;
		}

		return true;
	}

	private string GetReleaseTimeString(int second)
	{
		// Splits the seconds into days, hours, minutes and seconds and appends only the nonzero
		// parts. For example, 90061 gives 1 day, 1 hour, 1 minute and 1 second, 3600 gives only
		// the hour part, and 0 gives an empty string.
		var t = TimeSpan.FromSeconds(second);

		{
			this.sb_GetReleaseTimeString.Length = 0;

			if(t.Days > 0)
			{
				this.sb_GetReleaseTimeString.AppendFormat(global::StringUtility.TIME_BETWEEN_DAY, UnityUtility.NumString(t.Days));
			}


			if(t.Hours > 0)
			{
				this.sb_GetReleaseTimeString.AppendFormat(global::StringUtility.TIME_BETWEEN_HOUR, UnityUtility.NumString(t.Hours));
			}

			if(t.Minutes > 0)
			{
				this.sb_GetReleaseTimeString.AppendFormat(global::StringUtility.TIME_BETWEEN_MINUTE, UnityUtility.NumString(t.Minutes));
			}

			if(t.Seconds > 0)
			{
				this.sb_GetReleaseTimeString.AppendFormat(global::StringUtility.TIME_BETWEEN_SECOND, UnityUtility.NumString(t.Seconds));
			}
		}

		return this.sb_GetReleaseTimeString.ToString();
	}

	private GameObject CreateNewUnitInfo()
	{
		// 獲得演出のオーバーレイを生成する
		GameObject obj = Instantiate(this.unitGetCutInViewPrefab) as GameObject;
		// The reference is stored in a field so ShowNewUnit can set up the overlay right after
		// this call returns it.
		unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>() as UnitGetCutinViewController;

		return obj;
	}

	/// <summary>
	/// 指定したユニットたちの新規獲得演出を表示する
	/// </summary>
	/// <param name="units"></param>
	/// <param name="whenEnd"></param>
	/// <returns></returns>
	private void ShowNewUnit(AddUnitModel[] units, Action whenEnd)
	{
		// With nothing to show, whenEnd runs at once, so the caller's refresh still happens.
		if(units == null || units.Length == 0)
		{
			if(whenEnd != null)
			{
				whenEnd();
			}

			return;
		}

		// アセットバンドルロードリスト生成
		var list = new List<int>();
		// Bundles are loaded for every unit, including those that will not get a cut-in.
		for(int i = 0; i < units.Length; i++)
		{
			var unit = units[i];
			list.Add(unit.mid);
		}

		// cnt is shared across the recursive attempt calls. Each call either shows one overlay and
		// resumes when it closes, or skips ahead. For example, with three units where the second
		// is not new, it shows the first, skips the second, shows the third, then calls _end.
		int cnt = 0;
		Action<Action> attempt = null;
		attempt = (_end) =>
				  {
					  if(cnt == units.Length)
					  {
						  if(_end != null)
						  {
							  _end();
						  }
						  return;
					  }

					  var unit = units[cnt];
					  // 無効ユニットは飛ばす
					  if(unit != null)
					  {
						  // 新規ユニット及び、ボーナスを含む演出を表示する
						  if(unit.IsNew || (unit.HasBadge && !TutorialManager.Instance.IsExtTutorialClear(1050)))
						  {
							  OverlayManager.Instance.ShowOverlay(
								  (start) =>
							  {
								  // オーバーレイ生成
								  GameObject overlay = CreateNewUnitInfo();

								  unitGetCutInView.SetUp(unit.muid, false, false, false, false, false);

								  // 表示開始
								  start(overlay);
							  }, () =>
							  {
								  cnt++;
								  attempt(_end);
							  });
							  return;
						  }
					  }

					  cnt++;
					  attempt(_end);
				  };

		// 通信中ダイアログを表示
		if(DialogManager.Instance.IsShowDialog == false)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
		}

		this.assetHelper.LoadUnitAssetBundleComplite(
			list,
			(res, code) =>
		{
			DialogManager.Instance.Hide(
				() =>
			{
				// ロード完了
				if(res == WWW_RESULT.SUCCESS)
				{
					attempt(() =>
					{
						if(whenEnd != null)
						{
							whenEnd();
						}
					});
				}
				else
				{
					// エラーの場合は演出を飛ばして終了する
					if(whenEnd != null)
					{
						whenEnd();
					}
				}
			});
		});
	}

	/// <summary>
	/// Trade cells call this to show a unit at its maximum level, using the detail view that SetUp
	/// creates.
	/// </summary>
	public void OpenUnitDetail(UnitModel bonusUnit)
	{
		//ユニットの詳細を開く
		this.unitDetailView.OpenWithMaxLv(bonusUnit, null);
	}

	/// <summary>
	/// リストのアイテム生成
	/// </summary>
	/// <returns>The list item.</returns>
	private GameObject CreateListItem()
	{
		// Each mode's prefab is loaded from Resources on first use and cached in a field. Every
		// call creates a new instance.
		GameObject pfb = null;
		if(isDungeonList)
		{
			if(releaseDungeonItemPfb == null)
			{
				releaseDungeonItemPfb = Resources.Load("Prefabs/Menu/Parts/ReleaseDungeonItem") as GameObject;
			}
			pfb = releaseDungeonItemPfb;
		}
		else
		{
			if(tradeListItemPfb == null)
			{
				tradeListItemPfb = Resources.Load("Prefabs/Menu/Parts/TradeListItem") as GameObject;
			}
			pfb = tradeListItemPfb;
		}

		GameObject obj = Instantiate(pfb) as GameObject;

		return obj;
	}

	/// <summary>
	/// ICOIN交換所ボタンハイライト演出判定に使う最終更新日時の保存
	/// </summary>
	private void SaveLastTradeEventForButton()
	{
		// Stores the fetched list's BeginAt for the matching mode; nothing is stored when no list
		// is held.
		if(this.tradeListModel != null)
		{
			var type = isDungeonList ? MenuManager.LastTradeEventType.ReleaseDungeonForButton : MenuManager.LastTradeEventType.TradeForButton;
			MenuManager.Instance.SetLastTradeEventAt(type, this.tradeListModel.BeginAt);
		}
	}

	/// <summary>
	/// ICOIN交換所ボタンハイライト演出判定に使うユーザーLVの保存・ダンジョン
	/// </summary>
	private void SaveUserLvWhenCheckReleaseDungeonForButton()
	{
		// ダンジョン交換において、ユーザーLVで見せるテクストを判定する必要があるため保存する
		MenuManager.Instance.UserLvWhenCheckReleaseDungeonForButton = UserManager.Instance.User.Lv;
	}
}

/*
 * Lists the floors of one dungeon as scroll cells and starts play on a floor when the player taps
 * one. Build should run before Start, because Start builds the cells from dungeonId; SetUp must
 * run before Initialize and Finish, which use the header it supplies. Initialize slides the cells
 * in and unlocks scrolling in showedCallback, and Finish locks scrolling and slides them out. A
 * tap goes through RecievedCellMessage, which may first show a dialog about the technical deck
 * conditions, then the break dialog; confirming checks stamina, calls BreakDungeon and loads the
 * game scene. The openDialog closure lets a dialog be rebuilt, without animation, after a unit
 * detail view closes.
 */
using System;
using UnityEngine;


public class FloorListController : UIViewController,
	IContentsHeaderView
{
	//APIリクエスト用タグ
	private const string TAG = "FloorListController";

	/// <summary>
	/// Assigned only by SetUp; Initialize and Finish use it without a null check.
	/// </summary>
	private ContentsHeaderViewController headerView = null;

	/// <summary>
	/// Zero means no dungeon is set yet, and Update skips all of its checks while it stays zero.
	/// </summary>
	private int dungeonId = 0;

	private UIScrollViewController mScrollController = null;

	private UISlideAnimController mSlideAnimController = null;

	private UnitDetailViewDelegate unitDetailView = null;

	/// <summary>
	/// Builds and shows the current dialog, with the bool choosing whether to animate. Unit detail
	/// close callbacks call it with false to bring the dialog back, and Finish clears it so those
	/// callbacks do nothing once the screen is closing.
	/// </summary>
	private Action<bool> openDialog = null;

	/// <summary>
	/// Set once Update has asked to go to the Home tab, so the request is not repeated every frame;
	/// SetUp clears it again.
	/// </summary>
	private bool isGoingToTab = false;

	public delegate void SelectFloorHandler(int floorId);


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = base.GetComponent<UISlideAnimController>();
	}

	public void Build(int dungeonId)
	{
		this.dungeonId = dungeonId;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		if (GameManager.Instance.IsTutorial())
		{
			CreateTutorialFloor();
		}
		else
		{
			CreateFloor();
		}

		// Finish sets this to null and Initialize creates a new one, so each showing of the screen
		// gets its own detail view.
		unitDetailView = new UnitDetailViewDelegate(base.gameObject.transform);

		// Puts the cells in their hidden state at once, with no callback, so the show animation in
		// Initialize starts from hidden.
		mSlideAnimController.Hide(0, false, null);

		//画面更新を停止しておく
		mScrollController.OnLock();
		base.Start();
	}

	public void SetUp(ContentsHeaderViewController hView)
	{
		headerView = hView;
		isGoingToTab = false;
	}

	protected override void Update()
	{
		base.Update();

		//開閉中は処理しない
		if (IsAnimation())
		{
			return;
		}

		//モンスター情報表示中は処理しない
		if (unitDetailView != null && unitDetailView.isOpen)
		{
			return;
		}

		//ダイアログ表示中なら
		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}

		//ダンジョンが設定されていなければ
		if (dungeonId == 0)
		{
			return;
		}

		//イベントの場合
		if (GameUtility.IsEventDungeon(dungeonId) && !isGoingToTab)
		{
			// Uses the server clock held by WWWManager rather than the device clock.
			var now = WWWManager.Instance.Now;

			//何かの理由でそのダンジョンが実行中（not無効！）のはず...エラー。
			if (!GameUtility.IsDungeonAvailable(dungeonId, now))
			{
				// A released dungeon counts as open only when BeginAt <= now < EndAt. For example,
				// EndAt equal to now already counts as closed, and the player is sent Home.
				var releasedDungeon = TradeManager.Instance.GetReleasedDungeon(dungeonId);
				//かつ、現在有効なイベントダンジョンでない場合
				if (releasedDungeon == null || releasedDungeon.BeginAt > now || releasedDungeon.EndAt <= now)
				{
					isGoingToTab = true;
					GameManager.Instance.GoToTab(GameUtility.TabType.Home);
				}
			}
		}
	}



	/// <summary>
	/// フロアリスト作成 テスト用に関数に切り出し
	/// </summary>
	private void CreateFloor()
	{
		//スクロールを初期化
		mScrollController.Initialize(true);

		// The floor type is fixed per dungeon and decides both the cell size and which cell prefab
		// AddList creates.
		Defs.FloorType floorType = DungeonUtility.GetDungeonFloorType(dungeonId);
		DungeonMasterModel dungeonMaster = MasterManager.Instance.GetDungeon(dungeonId);
		// A one-shot flag: it is true only for Extra dungeons and is cleared at the first floor
		// that reaches the Extra check with a user dungeon record.
		var extraDungeonCleared = (floorType == Defs.FloorType.Extra);

		//セルのサイズを決める
		mScrollController.cellSize = GetDungeonFloorCellSize(floorType);

		// フロアの配列　から　セルの配列　に変更する
		// フロアのデータからセルのオブジェクトを作る
		int[] floorArray = UserManager.Instance.GetShowFloors(dungeonId);
		if (floorArray != null)
		{
			var dungeon = UserManager.Instance.GetDungeon(dungeonId);

			for (int i = 0; i < floorArray.Length; i++)
			{
				var floorId = floorArray[i];

				// In limited dungeons, floors the user has already cleared are left out, so only
				// uncleared floors get cells. Skipped floors do not consume the Extra flag below.
				if (dungeonMaster.IsLimited && dungeon != null)
				{
					var floor = dungeon.GetFloor(floorId);
					if (floor != null && floor.Cleared)
					{
						continue;
					}
				}

				// Only the first floor checked here can change the size. If it is cleared, the
				// cell height drops by 40, e.g. from 360 to 320, before that floor's cell is
				// added.
				if (extraDungeonCleared && dungeon != null)
				{
					var floor = dungeon.GetFloor(floorId);
					if (floor != null && floor.Cleared)
					{
						//今のエクストラ
						mScrollController.cellSize = mScrollController.cellSize + new Vector2(0, -40);
					}
					extraDungeonCleared = false;
				}

				AddList(floorId);
			}
		}

		//スクロールの挙動を制御する
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	private void CreateTutorialFloor()
	{
		//スクロールを初期化
		mScrollController.Initialize(true);

		// フロアモデルのリストからセルのオブジェクトを作る
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		// The tutorial path takes floors from the master data instead of the user's list of shown
		// floors, and skips no cleared floors.
		for (int i = 0; i < dungeon.floors.Length; i++)
		{
			var floorId = dungeon.floors[i].id;

			//チュートリアルダンジョンの場合は、チュートリアル戦闘のフロアを追加しない
			if (dungeonId == GameUtility.TutorialDungeon && floorId == 2000001)
			{
				continue;
			}

			AddList(floorId);
		}

		//スクロールの挙動を制御する
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}


	/// <summary>
	/// リストにセルを一つ追加する
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="floorId">Floor identifier.</param>
	private GameObject AddList(int floorId)
	{
		// セルを作る工程は別に作る
		Defs.FloorType floorType = DungeonUtility.GetDungeonFloorType(dungeonId);
		// The floor type is looked up again for each cell from dungeonId, so it matches the type
		// CreateFloor used for the cell size.
		GameObject cell = CreateFloorCell(floorType, floorId);

		// 親オブジェクトの子にする
		cell.transform.parent = base.gameObject.transform;

		// 親オブジェクトをセット
		UIScrollCellController cellController = cell.GetComponent<UIScrollCellController>();
		// Each cell is given this screen's object as its target.
		cellController.targetObject = base.gameObject;

		// セルをスクロールコンポーネントに入れる
		mScrollController.AddCell(cellController);

		return cell;
	}



	/// <summary>
	/// Initialize the specified arg and animated.
	/// </summary>
	/// <param name="arg">Arg.</param>
	/// <param name="animated">If set to <c>true</c> animated.</param>
	protected override void Initialize(int arg, bool animated)
	{
		//表示を始めるまでスクロールの更新を停止しておく
		mScrollController.OnLock();
		// Finish set the detail view to null, so a screen that is shown again needs a new one.
		if (unitDetailView == null)
		{
			unitDetailView = new UnitDetailViewDelegate(base.gameObject.transform);
		}
		//タブを非表示に
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mhf_f_fs");
		headerView.Show(animated);

		// The slide starts from the top visible index; scrolling stays locked until showedCallback
		// runs at the end of the animation.
		mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
	}

	/// <summary>
	/// Finish the specified animated.
	/// </summary>
	/// <param name="animated">If set to <c>true</c> animated.</param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		//閉じる間はスクロール出来ないように、処理を止めて
		mScrollController.Stop();
		mScrollController.OnLock();

		//タブを非表示に
		headerView.Hide(animated);

		// With this null, any unit detail view that closes later will not reopen a dialog on the
		// closing screen.
		openDialog = null;

		if (unitDetailView != null)
		{
			unitDetailView.Close();
			unitDetailView = null;
		}

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	/// <summary>
	/// Showed the callback.
	/// </summary>
	private void showedCallback()
	{
		//スクロール開始
		mScrollController.OffLock();
		FinishShowAnimation();

		//チュートリアル
		var gm = GameManager.Instance;
		if (gm.IsTutorialState(GameUtility.TutorialStateNew.StartToBreakDungeon))
		{
			// Points the tutorial arrow at the first cell, which requires the list to have at
			// least one cell.
			var first = mScrollController.CellArray[0];
			gm.CreateTutorialArrow(GameUtility.Dir.Bottom, first.transform, new Vector3(0f, -40, -5));
		}
	}

	/// <summary>
	/// Hided the call back.
	/// </summary>
	private void hidedCallBack()
	{
		//スクロール開始
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	/// <summary>
	/// セルからのメッセージ
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RecievedCellMessage(GameObject obj)
	{
		//開閉中は処理しない
		if (IsAnimation())
		{
			return;
		}

		//セルのスライド動作中は処理しない
		if (mSlideAnimController.Playing)
		{
			return;
		}

		//モンスター情報表示中は処理しない
		if (unitDetailView != null && unitDetailView.isOpen)
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		FloorCellController floorCell = obj.GetComponent<FloorCellController>();
		var dungeonMaster = MasterManager.Instance.GetDungeon(this.dungeonId);
		// Technical dungeons that are not challenge dungeons first check the deck against the
		// floor's technical parameters. Any reason other than None shows the rejection dialog in
		// place of the break dialog.
		if(dungeonMaster.IsTech && !GameUtility.IsChallengeDungeon(dungeonId)) { 
			var floorMaster = dungeonMaster.GetFloor(floorCell.Id);
			var reason = UserManager.Instance.GetDeckTechnicalNgReason(floorMaster.techType, floorMaster.techPrm1, floorMaster.techPrm2, floorMaster.techPrm3, floorMaster.techPrm4, floorMaster.techPrm5);
			if (reason != GameUtility.TechnicalNgReason.None)
			{
				// Kept in openDialog so that closing a unit detail view can show this dialog again
				// without animation.
				openDialog = (animated) =>
				{
					DialogManager.Instance.ShowTechnicalNgDialog(reason, dungeonMaster.id, floorMaster.id,
						(index) =>
						{
							// Both buttons refresh the team view after the dialog hides; index 1
							// also opens the deck list.
							DialogManager.Instance.Hide(() =>
							{
								RefreshTeamView();
								if (index == 1)
								{
									MenuManager.Instance.GotoUnitDeckList();
								}
							});
						},
						isMask: true,
						whenUnitSelected:(unitModel)=>
						{
							if (unitDetailView == null)
							{
								return;
							}
							// The dialog is hidden without animation while the unit detail view is
							// open, and it is rebuilt from openDialog when that view closes.
							DialogManager.Instance.HideNoAnimated(() =>
							{
								unitDetailView.Open(unitModel, () => {
									if (openDialog != null)
									{
										openDialog(false);
									}
								});
							});
						},
						whenUnitMasterSelected: (unitMasterModel) => {
							if (unitDetailView == null)
							{
								return;
							}
							DialogManager.Instance.HideNoAnimated(() =>
							{
								unitDetailView.OpenMaster(unitMasterModel, 1, () => {
									if (openDialog != null)
									{
										openDialog(false);
									}
								});
							});
						},
						animated: animated);
				};
				openDialog(true);
				return;
			}
		}

		// When the deck passes the check, or the dungeon is not technical, the tapped cell's floor
		// id and stamina cost go straight to the break dialog.
		ShowBreakChallengeDungeonDialog(floorCell.Id, floorCell.GetStaminaCost());
	}

	private void ShowBreakChallengeDungeonDialog(int floorId, int stamina)
	{
		// The dialog is chosen in order: challenge, then technical, then normal. A challenge
		// dungeon marked technical therefore gets the challenge dialog.
		openDialog = (animated)=> {
			Action<int> action = (index) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					RefreshTeamView();
					if (index == 1)
					{
						// Only index 1, the confirming button, moves on to the stamina check and
						// the start of play.
						ValidGoToGame(floorId, stamina);
					}
				});
			};
			if (GameUtility.IsChallengeDungeon(dungeonId))
			{
				DialogManager.Instance.ShowBreakChallengeDungeonDialog(dungeonId, floorId,
					action,
					isMask: true,
					whenUnitSelected: (unitModel) =>
					{
						if (unitDetailView == null)
						{
							return;
						}
						DialogManager.Instance.HideNoAnimated(() =>
						{
							// Challenge dialogs pass a unit model and open it with
							// OpenWithoutOwendCount, while the other two dialogs pass master
							// models to OpenMaster.
							unitDetailView.OpenWithoutOwendCount(unitModel, () => {
								if (openDialog != null)
								{
									openDialog(false);
								}
							});
						});
					},
					animated:animated);
				return;
			}
			var dungeonMaster = MasterManager.Instance.GetDungeon(dungeonId);
			if (dungeonMaster.IsTech)
			{
				DialogManager.Instance.ShowBreakTechnicalDungeonDialog(dungeonId, floorId,
					action,
					isMask: true,
					whenUnitSelected: (unitMasterModel) =>
					{
						if (unitDetailView == null)
						{
							return;
						}
						DialogManager.Instance.HideNoAnimated(() =>
						{
							unitDetailView.OpenMaster(unitMasterModel, 1, () => {
								if (openDialog != null)
								{
									openDialog(false);
								}
							});
						});
					},
					animated:animated);
				return;
			}
			DialogManager.Instance.ShowBreakDungeonDialog(dungeonId, floorId,
				action,
				isMask: true,
				whenUnitSelected: (unitMasterModel) =>
				{
					if (unitDetailView == null)
					{
						return;
					}
					DialogManager.Instance.HideNoAnimated(() =>
					{
						unitDetailView.OpenMaster(unitMasterModel, 1, () => {
							if (openDialog != null)
							{
								openDialog(false);
							}
						});
					});
				},
				animated: animated);
		};
		openDialog(true);
	}

	private void ValidGoToGame(int floorId, int stamina)
	{
		Action goToAction = () =>
		{
			// If BreakDungeon returns false, play does not start; a file access error is shown and
			// its OK button returns to the title.
			if (!GamePlayManager.Instance.BreakDungeon(dungeonId, floorId, false))
			{
				DialogManager.Instance.ShowDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () =>
				{
					SceneManager.Instance.GoToTitle();
				});
				return;
			}
			GoToGame();
		};

		//スタミナ確認
		if (UserManager.Instance.GetStamina() < stamina)
		{
			MenuUtility.ShowStaminaRecoverDialog(false, () =>
				{
					goToAction();
				},
				MenuUtility.GotoShopView);
		}
		else
		{
			goToAction();
		}
	}

	private void GoToGame()
	{
		GameManager gm = GameManager.Instance;
		// Records the dungeon that was entered on GameManager before the scene change begins.
		gm.LastSelectedDungId = dungeonId;

		SceneManager.Instance.GoToGame(false, false, (error) =>
		{
			// Each of these three error codes deletes the resume data and returns to the title
			// after its dialog. Any other value marks the dungeon list for refresh and switches to
			// the Home tab.
			if (error == WWW_ERROR_CODE.SaveFileDamaged)
			{
				DialogManager.Instance.ShowWWWDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () =>
				{
					SaveManager.Instance.DeleteResume();
					SceneManager.Instance.GoToTitle();
				}, false, error);
			}
			else if (error == WWW_ERROR_CODE.MemoryCheatException)
			{
				DialogManager.Instance.ShowWWWDialog(StringUtility.MEMORY_CHEAT_TITLE, StringUtility.MEMORY_CHEAT_MESSAGE, StringUtility.OK, () =>
				{
					SaveManager.Instance.DeleteResume();

					// For this error, an error log entry is also saved with the class name and
					// GamePlayManager's hash before going to the title.
					SaveManager.Instance.SaveErrorLog(GetType().Name, GamePlayManager.Instance.Hash, WWW_ERROR_CODE.MemoryCheatException);

					SceneManager.Instance.GoToTitle();
				}, false, error);
			}
			else if (error == WWW_ERROR_CODE.DungeonInUserLvUnder)
			{
				DialogManager.Instance.ShowWWWDialog(StringUtility.REAZON_CHEAT_GO_TO_TITLE, StringUtility.REAZON_CHEAT_GO_TO_MESSAGE, StringUtility.OK, () =>
				{
					SaveManager.Instance.DeleteResume();

					SceneManager.Instance.GoToTitle();
				}, false, error);
			}
			else
			{
				MenuManager.Instance.NeedDungeonRefresh = true;
				GotoHomeView();
			}
		});
	}

	/// <summary>
	/// ホーム画面へ移動する
	/// </summary>
	private void GotoHomeView()
	{
		// Like GotoShopView and RefreshTeamView, this does nothing when no object tagged MenuTab
		// or no UITabController on it is found.
		GameObject ob = GameObject.FindGameObjectWithTag("MenuTab");
		if (ob != null)
		{
			UITabController tab = ob.GetComponent<UITabController>();
			if (tab != null)
			{
				tab.GoToTab(GameUtility.TabType.Home);
			}
		}
	}



	/// <summary>
	/// テキストエリアのメッセージ
	/// </summary>
	/// <param name="index">Index.</param>
	public void ChangeMessage(int index)
	{
		//開閉中は処理しない
		if (IsAnimation())
		{
			return;
		}

		//モンスター情報表示中は処理しない
		if (unitDetailView != null && unitDetailView.isOpen)
		{
			return;
		}
	}

	/// <summary>
	/// 押された時 上に飛ぶ
	/// </summary>
	/// <param name="page">If set to <c>true</c> page.</param>
	public void TopMessage(bool page)
	{
		//開閉中は処理しない
		if (IsAnimation())
		{
			return;
		}

		//モンスター情報表示中は処理しない
		if (unitDetailView != null && unitDetailView.isOpen)
		{
			return;
		}


		// Passes the page flag through and asks for the jump to be animated.
		mScrollController.Top(page, true);
	}

	/// <summary>
	/// 押された時 下に飛ぶ
	/// </summary>
	/// <param name="page">If set to <c>true</c> page.</param>
	public void BottomMessage(bool page)
	{
		//開閉中は処理しない
		if (IsAnimation())
		{
			return;
		}

		//モンスター情報表示中は処理しない
		if (unitDetailView != null && unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	/// <summary>
	/// バックキー押された時
	/// </summary>
	/// <param name="goToTop">If set to <c>true</c> go to top.</param>
	public override bool BackMessage(bool goToTop = false)
	{
		//開閉中は処理しない
		if (IsAnimation())
		{
			return true;
		}

		//モンスター情報がなかったら
		if (unitDetailView == null)
		{
			//何もしない
			return true;
		}
		// Returns true while animating or when no detail view exists; otherwise the detail view
		// decides how the back key is handled.
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// スタミナ回復
	/// </summary>
	/// <param name="whenRecover"></param>
	private void RequestRecoverStamina(bool useDrug, Action whenRecover)
	{
		// Declared as null first so the lambda can refer to itself when the retry dialog calls
		// attempt(true).
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
			MenuManager.Instance.RequestRecoverStamina(useDrug, () =>
			{
				DialogManager.Instance.Hide(whenRecover);
			}, (errorCode) =>
			{
				DialogManager.Instance.Hide(() => {
					// The three known failures clear WWWManager and show a single message; any
					// other error code offers a retry, which sends the request again with retry
					// set to true.
					if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfMstone)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_MSTONE, StringUtility.YES, null);
					}
					else if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfDrug)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_DRUG, StringUtility.YES, null);
					}
					else if (errorCode == WWW_ERROR_CODE.RecoverStaminaFull)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.STAMINA_RECOVER_ERROR_FULL, StringUtility.YES, null);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
							() =>
							{
								attempt(true);
							}, null);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// 大人買いへ画面へ移動する
	/// </summary>
	private void GotoShopView()
	{
		GameObject ob = GameObject.FindGameObjectWithTag("MenuTab");
		if (ob != null)
		{
			UITabController tab = ob.GetComponent<UITabController>();
			if (tab != null)
			{
				tab.GoToTab(GameUtility.TabType.Shop);
			}
		}
	}

	/// <summary>
	/// チーム表示を再読み込みする
	/// </summary>
	private void RefreshTeamView()
	{
		GameObject ob = GameObject.FindGameObjectWithTag("MenuTab");
		if (ob != null)
		{
			UITabController tab = ob.GetComponent<UITabController>();
			if (tab != null)
			{
				tab.RefreshTeamView();
			}
		}		
	}

	/// <summary>
	/// ダンジョンタイプごとにセルのサイズを返す
	/// </summary>
	/// <returns>The dungeon floor cell size.</returns>
	/// <param name="floorType">Floor type.</param>
	private Vector2 GetDungeonFloorCellSize(Defs.FloorType floorType)
	{
		// Only the height changes with the type and the width stays 460: Extra 360,
		// LimitedTechnical 225, Technical 195, Limited 142 and any other type 102.
		if (floorType == Defs.FloorType.Extra)
		{
			// EXフロア
			return new Vector2(460f, 360f);

		}
		else if (floorType == Defs.FloorType.LimitedTechnical)
		{
			// 軽減ありテクニカルモード
			return new Vector2(460f, 225f);

		}
		else if (floorType == Defs.FloorType.Technical)
		{
			// テクニカルモード
			return new Vector2(460f, 195f);

		}
		else if (floorType == Defs.FloorType.Limited)
		{
			// こだわり編成あり
			return new Vector2(460f, 142f);

		}
		else
		{
			// 通常フロア
			return new Vector2(460f, 102f);
		}
	}

	/// <summary>
	/// ダンジョンタイプにより表示するフロアセルを変更する
	/// </summary>
	/// <returns>The dungeon floor cell.</returns>
	/// <param name="floorType">Floor type.</param>
	/// <param name="floorId">Floor identifier.</param>
	private GameObject CreateFloorCell(Defs.FloorType floorType, int floorId)
	{
		// Uses the same type order as GetDungeonFloorCellSize, so each prefab is paired with its
		// own cell height.
		if (floorType == Defs.FloorType.Extra)
		{
			// EXフロア
			return MenuFactory.Instance.CreateFloorCellExtra(floorId, dungeonId);

		}
		else if (floorType == Defs.FloorType.LimitedTechnical)
		{
			// 軽減ありテクニカルモード
			return MenuFactory.Instance.CreateFloorCellLimitedTechnical(floorId, dungeonId);

		}
		else if (floorType == Defs.FloorType.Technical)
		{
			// テクニカルモード
			return MenuFactory.Instance.CreateFloorCellTechnical(floorId, dungeonId);

		}
		else if (floorType == Defs.FloorType.Limited)
		{
			// こだわり編成あり
			return MenuFactory.Instance.CreateFloorCellLimited(floorId, dungeonId);

		}
		else
		{
			// 通常フロア
			return MenuFactory.Instance.CreateFloorCell(floorId, dungeonId);
		}
	}
}

/*
 * Room-code screen of co-op mode, where a player can create a room, enter a room code to find and
 * join one, or open help. Joining takes two requests: RequestRoomSearch looks up the code and
 * shows a confirm dialog, and only accepting it runs RequestRoomIn. Each failure handler sorts the
 * error code into fatal, room-state, back-to-title-or-coop-top and retryable cases, and each retry
 * calls the same request with retry set. A successful create or join switches to a new coop top
 * view through GotoCoopRoot. After each slide-in, a tutorial is shown if it has not been cleared,
 * and then FinishShowAnimation runs.
 */
using UnityEngine;
using Ext;


public class CoopRoomViewController : UIViewController
{
	[SerializeField]
	private tk2dTextMesh createLabel;
	[SerializeField]
	private tk2dTextMesh createLabel2;
	[SerializeField]
	private tk2dTextMesh inputLabel;
	[SerializeField]
	private tk2dTextMesh helpLabel;

	[SerializeField]
	private GameObject headerPrefab;


	private ContentsHeaderViewController headerView;


	/// <summary>
	/// Set by Init, so the header and slide cells are built only once, on the first Initialize.
	/// </summary>
	private bool isInitialized = false;

	private UISlideAnimController slideAnim;
	//--------------------------------------------------------------------------------

	protected override void Awake()
	{
		this.slideAnim = GetComponent<UISlideAnimController>();
	}



	protected override void Start()
	{
		UnityUtility.SetText(this.createLabel, StringUtility.Menu.Coop.RoomCreateButton);
		UnityUtility.SetText(this.createLabel2, StringUtility.Menu.Coop.RoomCreateButton2);
		UnityUtility.SetText(this.inputLabel, StringUtility.Menu.Coop.RoomInputButton);
		UnityUtility.SetText(this.helpLabel, StringUtility.Menu.Coop.RoomHelpButton);
	}
	//--------------------------------------------------------------------------------

	protected override void Initialize(int arg, bool animated)
	{
		if (!this.isInitialized) {
			this.Init();
		}

		this.headerView.Show(animated);
		//コンテンツを非表示にしている。
		this.slideAnim.Hide(0, false, null);
		// FinishShowAnimation waits until the tutorial images are closed or skipped.
		this.slideAnim.Show(animated, () => {
			//期間コープチュートリアルをここでチェックする
			this.CheckCoop3Tutorial(this.FinishShowAnimation);
		});
	}
	//--------------------------------------------------------------------------------

	protected override void Finish(bool animated)
	{
		// base.Finish runs before the header and cells animate out, and FinishHideAnimation is
		// called when the slide hide ends.
		base.Finish(animated);

		this.headerView.Hide(animated);
		this.slideAnim.Hide(animated, this.FinishHideAnimation);
	}
	//--------------------------------------------------------------------------------

	private void Init()
	{
		this.isInitialized = true;

		//ヘッダー作成
		this.CreateHeader();

		//スライドさせるセルを設定
		GameObject[] cells = new GameObject[]
        {
			this.createLabel.transform.parent.gameObject,
			this.inputLabel.transform.parent.gameObject,
			this.helpLabel.transform.parent.gameObject,
		};
		// The slide cells are the parent objects of the create, input and help labels, in that
		// order.
		slideAnim.SetCell(cells);
	}

	private void CreateHeader()
	{
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		this.headerView = obj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		this.headerView.SetTilte("mcm_f_rcm");
	}
	//--------------------------------------------------------------------------------

	//部屋作成のコールバック
	private void TriggerCreate(int index)
	{
		// Taps are ignored while anything animates or slides, or while a dialog is open.
		if (IsAnimation() ||
			this.slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}

        // Creating a room first asks for confirmation, and the request then runs with retry off.
        DialogManager.Instance.ShowYesNoDialog(
            StringUtility.Dialogs.CoopRoomCreateDialog.ConfirmTitle,
            StringUtility.Dialogs.CoopRoomCreateDialog.ConfirmBody,
            StringUtility.Dialogs.CoopRoomCreateDialog.Create,
            StringUtility.BACK,
            () => {
                this.RequestCreateRoom(false);
            }, 
            () => {
                // Choosing back cancels pending web operations instead of creating a room.
                WWWManager.Instance.CancelOperations();
            },
            true, 
            0
        );
	}
	//--------------------------------------------------------------------------------

	//コード入力ボタンのコールバック
	private void TriggerInput(int index)
	{
		if (IsAnimation() ||
			this.slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}

		this.ShowRoomCodeInputDialog();
	}
	//--------------------------------------------------------------------------------

	//ヘルプボタンのコールバック
	private void TriggerHelp(int index)
	{
		if (IsAnimation() ||
			this.slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}
		
		DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_HELP);
	}
	//--------------------------------------------------------------------------------

	/**
	* コープモード - 部屋を作る
	*/
	private void RequestCreateRoom(bool retry)
	{
		// On success the room code is shown in a dialog, and closing it returns to coop top. retry
		// is passed on to MenuManager with the request.
		MenuManager.Instance.RequestMpRoomCreate(
			// success: 作成を受け付けましたダイアログを表示してTOPに戻す
			(string roomCode) => {
				DialogManager.Instance.ShowCoopRoomCreatedDialog(
					roomCode,
					() => {
						this.GotoCoopRoot();
					},
					true
				);
			},
			// fail
			(WWW_ERROR_CODE errorCode) => {
				// Fatal errors cancel pending operations and end at the title screen.
				if (WWWManager.IsFatalError(errorCode)) {
					// システムエラーのため強制タイトルへ
					WWWManager.Instance.CancelOperations();
					DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
						SceneManager.Instance.GoToTitle();
					});
				} else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
					// CoopTopへ遷移かTitleへ遷移
					WWWManager.Instance.CancelOperations();
					// isMpNeedReturnToTitle chooses where MpUtility.ErrorHandling goes afterwards:
					// the title when true, coop top otherwise.
					if (WWWManager.isMpNeedReturnToTitle(errorCode)) {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode,
								() => SceneManager.Instance.GoToTitle(), false);
						}, true);
					}
					else {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode,
								() => this.GotoCoopRoot(), false);
						}, false);
					}
				} else if (errorCode == WWW_ERROR_CODE.Timeout || errorCode == WWW_ERROR_CODE.Normal) {
					// Timeout and Normal errors offer a retry that calls this method again with
					// retry set.
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						this.RequestCreateRoom(true);
					}, false);
				} else {
					// 不明なエラーなのでリトライ
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						// Any other error also offers a retry, here with a null second callback.
						this.RequestCreateRoom(true);
					}, null, false);
				}
			},
			retry
		);
	}

	/**
	* コープモード - 部屋を検索する(出したコードの内容を見る、まだ入らない)
	*/
	private void RequestRoomSearch(string roomCode, bool retry)
	{
		// Looks up a room by its code without joining. Accepting the confirm dialog calls
		// RequestRoomIn with the same code and retry off.
		MenuManager.Instance.RequestMpRoomSearch(
			roomCode,
			// success: 入室確認ダイアログを表示
			(MpRoomSearchModel res) => {
				DialogManager.Instance.ShowCoopRoomJoinConfirmDialog(
					res,
					() => {
						this.RequestRoomIn(roomCode, false);
					},
					true
				);
			},
			// fail
			(WWW_ERROR_CODE errorCode) => {
				// Fatal errors are checked first. The room-state errors after them (not found or
				// expired, closed to joining, full) each show a message whose OK reopens the code
				// input dialog, so another code can be tried.
				if (WWWManager.IsFatalError(errorCode)) {
					// A fatal error here first calls DialogManager.Hide and shows the fatal dialog
					// from that callback.
					DialogManager.Instance.Hide(() => {
						DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
							// システムメンテナンスならリターントゥタイトル
							SceneManager.Instance.GoToTitle();
						});
					});
				} else if (errorCode == WWW_ERROR_CODE.MpRoomNotFound || errorCode == WWW_ERROR_CODE.MpRoomExpired) {
					// 存在しない or 寿命切れ
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomNotExistsError,
						StringUtility.YES,
						ShowRoomCodeInputDialog,
						true,
						true
					);
				} else if (errorCode == WWW_ERROR_CODE.MpRoomStatusDenyingJoining || errorCode == WWW_ERROR_CODE.MpRoomFortressCompleted) {
					// 入室受け付けを終了してます
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomClosedError,
						StringUtility.YES,
						ShowRoomCodeInputDialog,
						true,
						true
					);
				} else if (errorCode == WWW_ERROR_CODE.MpRoomMemberMaxSize) {
					// 定員オーバー
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomFullError,
						StringUtility.YES,
						ShowRoomCodeInputDialog,
						true,
						true
					);
				} else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
					// CoopTopへ遷移かTitleへ遷移
					if (WWWManager.isMpNeedReturnToTitle(errorCode)) {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle(), false);
						}, false);
					}
					else {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode, () => this.GotoCoopRoot(), false);
						}, false);
					}
				} else {
					// Errors not matched above offer a retry of the search with the same code.
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						this.RequestRoomSearch(roomCode, true);
					}, null, false);
				}
		   	},
			retry
		);
	}

	/**
	* コープモード - 部屋に入る
	*/
	private void RequestRoomIn(string roomCode, bool retry)
	{
		// Joins the room. There are three outcomes: success, failure with an error code, and a
		// mismatch with the room's entry condition.
		MenuManager.Instance.RequestMpRoomIn(
			roomCode,
			// success
			() => {
                // The MpManager flag is set before GotoCoopRoot builds the new coop top view.
                MpManager.Instance.rescueTickerOnceThrough = true;
				this.GotoCoopRoot();
			},
			// failure
			(WWW_ERROR_CODE errorCode) => {
                // Each failure branch except the retry ones cancels pending operations first.
                // Room-state errors here only show a message and do not reopen the input dialog.
                if (WWWManager.IsFatalError(errorCode)) {
                    // システムエラーのため強制タイトルへ
                    WWWManager.Instance.CancelOperations();
                    DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
                        SceneManager.Instance.GoToTitle();
                    });
				} else if (errorCode == WWW_ERROR_CODE.MpRoomNotFound || errorCode == WWW_ERROR_CODE.MpRoomExpired) {
					// なくなってた
					WWWManager.Instance.CancelOperations();
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomNotExistsError,
						StringUtility.YES,
						null,
						true,
						true
					);
				} else if (errorCode == WWW_ERROR_CODE.MpRoomStatusDenyingJoining || errorCode == WWW_ERROR_CODE.MpRoomFortressCompleted) {
					// 受け付け終了しました
					WWWManager.Instance.CancelOperations();
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomClosedError,
						StringUtility.YES,
						null,
						true,
						true
					);
				} else if (errorCode == WWW_ERROR_CODE.MpRoomMemberMaxSize) {
					// 定員オーバー
					WWWManager.Instance.CancelOperations();
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.Dialogs.CoopRoomInputDialog.RoomFullError,
						StringUtility.YES,
						null,
						true,
						true
					);
				} else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
					// CoopTopへ遷移かTitleへ遷移
					WWWManager.Instance.CancelOperations();
					if (WWWManager.isMpNeedReturnToTitle(errorCode)) {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle(), false);
						}, false);
					} else {
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
							MpUtility.ErrorHandling(errorCode, () => this.GotoCoopRoot(), false);
						}, false);
					}
                } else if (errorCode == WWW_ERROR_CODE.Timeout || errorCode == WWW_ERROR_CODE.Normal) {
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
                        this.RequestRoomIn(roomCode, true);
					}, false);
				} else {
					// 不明なエラーなのでリトライ
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						// In the unknown-error retry dialog, the second callback cancels pending
						// operations.
						this.RequestRoomIn(roomCode, true);
					}, () => {
						WWWManager.Instance.CancelOperations();
					}, false);
				}
		   	},
			// mismatch 「コマンド指定されてるけどそのコマンドは持ってないよ」のエラーのときは「コマンド１は持ってないよ、以上」のようになる
			(WWWMpRoomInResponseModel mismatchReason) => {
                WWWManager.Instance.CancelOperations();
				// The response's limit_type is cast to a lobby condition type and, together with
				// limit_number, turned into text for the condition error message.
				string reason = StringUtility.Menu.Coop.Lobby.GetCondition((Defs.Coop.LobbyConditionType)mismatchReason.limit_type, mismatchReason.limit_number);
				string msg = string.Format(StringUtility.Dialogs.CoopRoomInputDialog.RoomConditionError, reason);
				DialogManager.Instance.ShowSimpleDialog(
					msg,
					StringUtility.YES,
					null,
					true,
					true
				);
			},
			retry
		);
	}
	//--------------------------------------------------------------------------------

	// ルームコードを入力するダイアログを出す
	void ShowRoomCodeInputDialog()
	{
		// IsRoomCodeValid is passed as the input check, and the entered code goes to
		// RequestRoomSearch with retry off.
		DialogManager.Instance.ShowCommonInputDialog(
			StringUtility.Dialogs.CoopRoomInputDialog.Title,
			StringUtility.Dialogs.CoopRoomInputDialog.Body,
			null,
			StringUtility.Dialogs.CoopRoomInputDialog.Search,
			StringUtility.BACK,
			(roomCode) => {
				this.RequestRoomSearch(roomCode, false);
			},
			null,
			this.IsRoomCodeValid,
			10,
			true
		);
	}
	//--------------------------------------------------------------------------------

	/// <summary>
	/// CO-OPトップへ戻る（最前面に戻す）
	/// </summary>
	private void GotoCoopRoot()
	{
		// The new coop top view is created inactive and swapped in with ChangeViewController.
		var controller = MenuManager.Instance.CreateCoopTopView();
		controller.gameObject.SetActive(false);
		navigation.ChangeViewController(controller, Vector3.zero, true, 2, null);
	}
	//--------------------------------------------------------------------------------

	private bool IsRoomCodeValid(string roomCode)
	{
		// 正規表現の実装を迷ったが、コード分かりやすさ優先
		if (string.IsNullOrEmpty(roomCode)) {
			return false;
		}
		// Only the exact length is accepted. Null or empty input is rejected first, and a code
		// that is one character short or long is rejected as well.
		return roomCode.Length == Defs.Coop.RoomCodeCharLength;
	}

	private void CheckCoop3Tutorial(System.Action whenEnd)
	{
		int tutorialId = 1330;
		// If tutorial 1330 has not been cleared, its images are shown and whenEnd runs once they
		// close; otherwise whenEnd runs at once.
		if (!TutorialManager.Instance.IsExtTutorialClear(tutorialId)) {
			DialogManager.Instance.ShowTutorialImages(
				TutorialManager.GetExtTutorialAssetIds(tutorialId),
				false,
				GameUtility.DialogPosition.Middle,
				(result) => {
					// Completing the tutorial records the clear and passes whenEnd to run
					// afterwards. A skip, such as the back button, runs whenEnd without recording,
					// so the images appear again the next time.
					if (result) {// 選択
						// 終了記録
						TutorialManager.Instance.SetExtTutorialClear(tutorialId, whenEnd);
					} else {// 飛ばした、つか状況証拠「バックボタンが押された」
						// クリア記録実施はしない
						whenEnd.SafeInvoke();
					}
				},
				false,
				true
			);
		} else {
			whenEnd.SafeInvoke();
		}
	}
}

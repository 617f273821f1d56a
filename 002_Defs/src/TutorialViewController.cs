/*
 * Runs the first-run tutorial screen. The player picks a hand, views the tutorial images and
 * chooses a starting unit. The controller then registers user info, loads user data, downloads
 * tutorial assets and moves to the home menu. Each network step sets restState before it starts,
 * and Complete and Retry both dispatch through arrays indexed by that value. That one field routes
 * every result and every retry to the current step.
 */
using UnityEngine;

public class TutorialViewController : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate {

	private static readonly string TAG = "TutorialViewController";

	// 第一回選択キャラクター表示
	private SelectFirstUnitViewController selectUnitView;

	/// <summary>
	/// The values are array indexes in Complete and Retry, so both handler arrays must keep this
	/// exact order.
	/// </summary>
	private enum RestState {
		SetUserInfo=0,
		LoadData,
		AssetBundleDownload
	};

	// ユーザー情報設定
	private RestState restState;

	// 残りのダウンロード
	private int countingSemaphore;
	/// <summary>
	/// Update moves on only when this flag is true and countingSemaphore has reached zero, and it
	/// clears the flag so the transition runs once.
	/// </summary>
	private bool successDownloadAssetBundle;

	/// <summary>
	/// This field is kept because ShowErrorDialogExec takes no arguments, which lets it be passed
	/// to DialogManager.Hide.
	/// </summary>
	private WWW_ERROR_CODE errorCode;

	/// <summary>
	/// The unit view starts locked and is unlocked only after the images dialog closes; choosing a
	/// unit starts the user-info request.
	/// </summary>
	private void Awake()
	{
		SelectFirstUnitViewController view = gameObject.GetComponentInChildren<SelectFirstUnitViewController> ();
		selectUnitView = view;
		view.SetUp (GoToSetUserInfo);
		view.OnLock ();
	}

	private void Start()
	{
		DialogManager.Instance.ShowSelectDialog (
			StringUtility.Tutorial.TUTORIAL_SELECT_HAND_TITLE,
			StringUtility.Tutorial.TUTORIAL_SELECT_HAND_MSG, 
			StringUtility.Tutorial.TUTORIAL_SELECT_HAND_LEFT,
			StringUtility.Tutorial.TUTORIAL_SELECT_HAND_RIGHT,
			() => ShowFirstDialog(true),
			() => ShowFirstDialog(false));
	}

	private void ShowFirstDialog(bool isLeftHand)
	{
		GameManager.Instance.isLeftHand = isLeftHand;
		SaveManager.Instance.SaveLeftHand (isLeftHand);

		int[] assetIds = new int[]{10001, 10002};

		// The view is unlocked whatever the images dialog returns.
		DialogManager.Instance.ShowTutorialImages(assetIds, false, GameUtility.DialogPosition.Middle, isOKNG => {
			selectUnitView.OffLock();
		});
	}

	private void Update()
	{
		if (successDownloadAssetBundle && countingSemaphore == 0) {
			successDownloadAssetBundle = false;
			SuccessDownloadAssetBundle ();
		}
	}

	private void GoToSetUserInfo(GameUtility.Attr attr)
	{
		SetUserInfoExec(attr);
	}

	/// <summary>
	/// The retry flag is ignored here. Calling SetUserInfoExec with its default attribute makes it
	/// resend the pending request through WWWManager.Retry instead of building a new one.
	/// </summary>
	private void SetUserInfo( bool retry ) {
		SetUserInfoExec ();
	}

	private void SetUserInfoExec(GameUtility.Attr attr = GameUtility.Attr.None)
	{
		ShowLoadDialog ( StringUtility.SET_USER );
		restState = RestState.SetUserInfo;

		WWWManager apiMng = WWWManager.Instance;
		// None means a retry; any real attribute builds and queues a fresh
		// WWWSetUserInfoOperation.
		if (UnityUtility.isNone(attr)) {
			apiMng.Retry (this);
		} else {
			WWWSetUserInfoOperation operation = WWWManager.GetOperation<WWWSetUserInfoOperation> (this, this);
			operation.Build (attr);
			apiMng.SetOperation (operation);
			apiMng.StartOperations (this);
		}
	}

	private void LoadData( bool retry ) {
		restState = RestState.LoadData;
		ShowLoadDialog ( StringUtility.LOAD );
		WWWManager apiMng = WWWManager.Instance;
		// With retry set, only the pending operations are resent; otherwise the user and guild
		// requests are queued and started together.
		if ( retry ) {
			apiMng.Retry ( this );
		} else {
			// ユーザー情報
			UserManager.Instance.SetOperation( this );
			// ギルドに注目ユーザーを表示する為に取得
			GuildManager.Instance.LoadHasBecomeMaster();
			GuildManager.Instance.RequestGuildUser (null, null, null, false, this, false);
			// 開始
			apiMng.StartOperations ( this );
		}
	}

	#region AssetBundle

	private void LoadAssetBundle() {
		LoadAssetBundleExec ();
	}

	private void LoadAssetBundleExec( bool retry = false ) {
		restState = RestState.AssetBundleDownload;
		DoLoadAssetBundle ();
	}

	private void DoLoadAssetBundle() {
		TutorialManager.Instance.LoadExtTutorialAsset (this, AssetBundleDownloadCallBack);
		WWWManager apiMng = WWWManager.Instance;
		// Counts the operations queued after the tutorial assets are requested, and
		// AssetBundleDownloadCallBack counts it down. If nothing is queued, the step finishes at
		// once.
		countingSemaphore = apiMng.Count;
		if (countingSemaphore > 0)
		{
			// When bundles must be downloaded, the player confirms first, and the operations start
			// only from the dialog's callback.
			if (apiMng.AssetBundleCount > 0) {
				ShowAssetDownloadDialog (apiMng.AssetBundleCount, () => {
					apiMng.StartOperations (this);
				});
			} else {
				ShowLoadDialog ( StringUtility.ASSET_LOAD );
				apiMng.StartOperations (this);
			}
		} else {
			SuccessDownloadAssetBundle ();
		}
	}

	/// <summary>
	/// AssetBundleのダウンロード結果を集計する
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="type">Type.</param>
	private void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
	{
		countingSemaphore--;
	}

	private void ShowAssetDownloadDialog( int assetNum, System.Action download )
	{
		DialogManager.Instance.ShowAssetDownloadDialog (assetNum, download);
	}

	private void SuccessDownloadAssetBundle()
	{
		// ロードダイアログ 
		ShowLoadDialog (StringUtility.LOAD);
		// The scene switch to the home tab waits until the cache has been cleared and the loading
		// dialog has been hidden.
		TutorialFactory.Instance.CacheClear( () => {
			DialogManager.Instance.Hide(() =>{
				SceneManager.Instance.GoToMenu(GameUtility.TabType.Home, null);
			});
		});
	}


	/// <summary>
	/// WWWの通信に成功したときに実行するメソッドを登録した処理が呼ばれる
	/// </summary>
	/// <param name="op">Operation.</param>
	public void WWWSuccess( WWWOperation op, System.Action whenEnd ) {
		if (whenEnd != null)
		{
			whenEnd ();
		}
	}

	/// <summary>
	/// WWWの通信がキャンセルされたときに実行するメソッドを登録した処理が呼ばれる
	/// </summary>
	/// <param name="op">Operation.</param>
	public void WWWCancel( WWWOperation op ) { }

	/// <summary>
	/// WWWの通信に失敗したときに実行するメソッドを登録した処理が呼ばれる
	/// </summary>
	/// <param name="op">Operation.</param>
	public void WWWFailed( WWWOperation op ) {
	}

	#endregion

	#region WebAPI Complite Status

	private delegate void GameCompliteHandler( WWW_RESULT rCode, WWW_ERROR_CODE errorCode );
	/// <summary>
	/// 通信完了
	/// </summary>
	public void Complete (WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The order must match RestState, so restState LoadData (1) selects LoadDataComplite.
		GameCompliteHandler[] handlers = new GameCompliteHandler[] {
			this.SetUserInfoComplite,
			this.LoadDataComplite,
			this.AssetBundleComplite
		};

		GameCompliteHandler handler = handlers [(int)this.restState];

		if(handler != null)
		{
			handler(rCode, errorCode);
		}
	}

	private void SetUserInfoComplite( WWW_RESULT rCode, WWW_ERROR_CODE errorCode )
	{
		if ( rCode == WWW_RESULT.SUCCESS ) {
			GameManager.Instance.FinishTutorial (GameUtility.TutorialStateNew.RuleExplain);
			LoadData (false);
		} else {
			// AddedUserData is handled like success, after the pending WWWManager operations are
			// cleared.
			if (errorCode == WWW_ERROR_CODE.AddedUserData)
			{
				GameManager.Instance.FinishTutorial (GameUtility.TutorialStateNew.RuleExplain);
				WWWManager.Instance.Clear ();
				LoadData (false);
			} else {
				ShowErrorDialog ( rCode, errorCode );
			}
		}
	}

	private void LoadDataComplite( WWW_RESULT rCode, WWW_ERROR_CODE errorCode ) {
		if ( rCode == WWW_RESULT.SUCCESS ) {
			UserManager.Instance.SetUpUserModel();
			TradeManager.Instance.GetTradeInfo(() => {
				LoadAssetBundle();
			});
		} else {
			ShowErrorDialog ( rCode, errorCode);
		}
	}

	private void AssetBundleComplite( WWW_RESULT rCode, WWW_ERROR_CODE errorCode ) {
		if ( rCode == WWW_RESULT.SUCCESS ) {
			// Update moves on only once every download callback has also arrived.
			successDownloadAssetBundle = true;
		} else {
			ShowErrorDialog ( rCode, errorCode);
		}
	}
	#endregion

	#region ErrorDialog

	private void ShowLoadDialog( string message ) {
		DialogManager.Instance.ShowLoadingDialog ( message );
	}

	private void ShowErrorDialog( WWW_RESULT rCode, WWW_ERROR_CODE errorCode ) {
		this.errorCode = errorCode;
		// Any open dialog, such as the loading one, is hidden first, and the retry dialog opens
		// from its callback.
		if (DialogManager.Instance.IsShowDialog) {
			DialogManager.Instance.Hide(ShowErrorDialogExec);
		} else {
			ShowErrorDialogExec ();
		}
	}

	private void ShowErrorDialogExec() {
		DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {
			Retry ();
		}, false);
	}

	private void Retry() {
		// Same order as RestState. LoadAssetBundleExec reruns the whole asset request rather than
		// calling WWWManager.Retry.
		RetryAction[] handlers = new RetryAction[] {
			this.SetUserInfo,
			this.LoadData,
			this.LoadAssetBundleExec
		};

		RetryAction handler = handlers [(int)this.restState];

		if(handler != null)
		{
			handler(true);
		}
	}

	private delegate void RetryAction( bool retry );

	#endregion
}

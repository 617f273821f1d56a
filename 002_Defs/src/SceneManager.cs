/*
 * Moves the game between its scenes, each driven by a SceneController on an entry of the scenes
 * array. A GoTo call records the scene being left, shows a loading dialog, initializes the target
 * controller as nextScene and asks it to download data. DidDownloadData then tears down the old
 * contents and starts the asset bundle download, asking the user first when bundles are needed.
 * DidDownloadAssetBundle hides the dialog and destroys the old background and scene.
 * DidDestroyScene then promotes nextScene to activeScene and builds it. Failures reach the
 * caller's whenFailed once; retryable results show retry dialogs.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// シーン管理クラス
/// </summary>
public class SceneManager : SingletonMonoBehaviour {
	/// <summary>
	/// Indexed by the integer value of SceneName, for example scenes[(int)SceneName.Game], so the
	/// array order must match the enum, and each entry needs a SceneController component.
	/// </summary>
	public GameObject[] scenes;
	/// <summary>
	/// None makes Initialize return at once, so no scene is loaded on start.
	/// </summary>
	public SceneName firstScene;


	// シーンクラスなどを格納しておくプール
	[HideInInspector]
	public GameObject scenePool;

	// アクティブなシーンオブジェクト
	private SceneController activeScene;
	// 次に行くシーンオブジェクト
	private SceneController nextScene;


	/**
	 * 今どこのシーンか
	 */
	public SceneName Scene {
		// Reports the scene from the type of activeScene, so during a transition it still names
		// the old scene until DidDestroyScene swaps the controllers. It returns None when nothing
		// is active or the controller is none of the four types.
		get {
			if(activeScene != null) {
				if (activeScene is MenuSceneController) {
					return SceneName.Menu;
				}
				else if (activeScene is GameSceneController) {
					return SceneName.Game;
				}
				else if (activeScene is TitleSceneController) {
					return SceneName.Title;
				}
				else if (activeScene is TutorialSceneController) {
					return SceneName.Tutorial;
				}
			}
			return SceneName.None;
		}
	}

	/// <summary>
	/// Set from Scene at the start of every GoTo call that proceeds, so it holds the scene that was
	/// left.
	/// </summary>
	private SceneName  fromScene = SceneName.None;
	public SceneName FromScene {
		get { return fromScene; }
	}

	/// <summary>
	/// Kept so that calls to ShowLoadDialog without a message, on resume or retry, reuse the last
	/// loading text.
	/// </summary>
	private string dialogMsg;

	public GameObject backgroundRoot;
	/// <summary>
	/// Written only when GoToMenu passes the reload check.
	/// </summary>
	private GameUtility.TabType goToMenuTab;
	public GameUtility.TabType GoToMenuTab {
		get { return goToMenuTab; }
	}

	private static readonly string TAG = "SceneManager";

	#region シングルトン処理
	private static SceneManager instance = null;

	public static SceneManager Instance {
		get {
			// Fetched lazily and cached until OnDestroy clears it.
			if (instance == null) {
				instance = SingletonMonoBehaviour.GetManager<SceneManager>(true);
			}

			return instance;
		}
	}

	public static bool isNullInstance {
		get { return instance == null; }
	}

	protected override void OnDestroy() {
		instance = null;
	}
	#endregion


	/**
	 * 失敗時のコールバック
	 */
	private Action<WWW_ERROR_CODE> whenFailed;


	void Awake() {
	}

	// Use this for initialization
	void Start () {
		Initialize ();
	}

	/// <summary>
	/// The first scene becomes activeScene directly and nextScene stays null. DidDownloadData and
	/// DidDownloadAssetBundle therefore take their branch that builds it without destroying
	/// anything.
	/// </summary>
	private void Initialize() {
		if (firstScene == SceneName.None) {
			return;
		}
		var sceneObject = scenes [ (int)firstScene ];
		activeScene = sceneObject.GetComponent<SceneController> ();
		activeScene.Initialize ();
		activeScene.DownLoadData (DidDownloadData, false);
	}

	/// <summary>
	/// チュートリアルシーンへ遷移
	/// </summary>
	public void GoToTutorial(Action<WWW_ERROR_CODE> _whenFailed = null) {
		if (activeScene is TutorialSceneController) {
			return;
		}
		// Each call replaces the stored callback, so only the latest caller hears about a failure.
		whenFailed = _whenFailed;
		fromScene = Scene;

		if (!MpManager.IsNullInstance) {
			MpManager.Instance.Callback.Clear();
		}

		ShowLoadDialog (StringUtility.LOAD);
		activeScene.SetUp (false);

		var sceneObject = scenes [ (int)SceneName.Tutorial ];
		nextScene = sceneObject.GetComponent<SceneController> ();
		nextScene.Initialize ();
		nextScene.DownLoadData (DidDownloadData, false);
	}

	/// <summary>
	/// タイトルシーンへ遷移
	/// </summary>
	public void GoToTitle(Action<WWW_ERROR_CODE> _whenFailed = null) {
		if (activeScene is TitleSceneController) {
			return;
		}
		whenFailed = _whenFailed;
		fromScene = Scene;

		GameManager.Instance.LastSelectedDungId = 0;

		ShowLoadDialog (StringUtility.LOAD);

		var sceneObject = scenes [ (int)SceneName.Title ];
		TitleSceneController title = sceneObject.GetComponent<TitleSceneController> ();
		title.OnInstruction (false);

		nextScene = title;
		nextScene.Initialize ();
		nextScene.DownLoadData (DidDownloadData, false);
	}

	/// <summary>
	/// ゲームシーンへ遷移
	/// </summary>
	public void GoToGame(bool isMpMode, bool isMpFortress, Action<WWW_ERROR_CODE> _whenFailed = null) {
		if (activeScene is GameSceneController) {
			return;
		}
		whenFailed = _whenFailed;
		fromScene = Scene;

		if (!MpManager.IsNullInstance) {
			MpManager.Instance.Callback.Clear();
			MpManager.Instance.SetStampCallback ();
			MpManager.Instance.SetTickerCallback();
		}

		ShowLoadDialog (StringUtility.BREAKDUNGEON_DIALOG);

		var sceneObject = scenes [ (int)SceneName.Game ];
		nextScene = sceneObject.GetComponent<SceneController> ();
		nextScene.Initialize ();
		nextScene.DownLoadData (DidDownloadData, false);
	}


	/// <summary>
	/// メニューシーンへ遷移
	/// </summary>
	public void GoToMenu(GameUtility.TabType _goToMenuTab, Action<WWW_ERROR_CODE> _whenFailed = null) {
		if(activeScene is MenuSceneController) {
			return;
		}
		whenFailed = _whenFailed;
		fromScene = Scene;

		if (!MpManager.IsNullInstance) {
			MpManager.Instance.Callback.Clear();
			MpManager.Instance.SetStampCallback ();
			MpManager.Instance.SetTickerCallback();
		}

		// When the reload time has passed, the menu is not loaded: after OK the user is sent to
		// the title. fromScene and the MpManager callbacks have already been updated by then.
		if (CheckReload()) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.RELOAD_DATA_MESSAGE, StringUtility.OK, () => {
				GoToTitle();
			}, false, true);
			return;	
		}

		goToMenuTab = _goToMenuTab;

		ShowLoadDialog (StringUtility.LOAD);

		var sceneObject = scenes [ (int)SceneName.Menu ];
		nextScene = sceneObject.GetComponent<SceneController> ();
		nextScene.Initialize ();
		nextScene.DownLoadData (DidDownloadData, false);
	}

	/// <summary>
	/// True only outside the tutorial, when not already in the menu, and when the server's current
	/// time is later than the user's NextReloadTime.
	/// </summary>
	bool CheckReload() {
		if (GameManager.Instance.IsPlayTutorial) {
			return false;
		}
		if(Instance.Scene == SceneName.Menu) {
			return false;
		}
		if (WWWManager.Instance.Now > UserManager.Instance.NextReloadTime) {
			return true;
		}
		return false;
	}

	private IEnumerator WaitForFrame() {
		yield return new WaitForEndOfFrame ();
	}

	/// <summary>
	/// データダウンロードが終わったら呼ばれる
	/// </summary>
	private void DidDownloadData (SceneResult res, WWW_ERROR_CODE error) {

		if (res == SceneResult.Success) {
			// Asks the scene how many bundles it needs and either shows the download prompt or
			// starts the download directly.
			Action<SceneController> callback = (scene) => {
				int assetNum = scene.SetUpDownLoadAssetBundle ();
				// プレイヤー表示リソースに変更があるか
				ShowAssetDownloadDialog (assetNum, () => {
					scene.DownLoadAssetBundle(DidDownloadAssetBundle);
				});
			};

			// Null nextScene means the first scene from Initialize. Null activeScene means nothing
			// to tear down. Otherwise the old scene's contents are destroyed before the new
			// scene's bundles are prepared.
			if (nextScene == null) {
				callback (activeScene);
			} else if (activeScene == null) {
				callback (nextScene);
			} else {
				activeScene.DestroyContents(() => {
					callback (nextScene);
				});
			}
		}
		else if(res == SceneResult.Retry) {
			// Shows the loading dialog again and reruns DownLoadData, passing true, on the pending
			// controller.
			RetryLoadData ();
		}
		else {
			// whenFailed is cleared after one call, so a later failure cannot reach a stale
			// caller.
			WWWManager.Instance.Clear ();
			if (whenFailed != null) {
				whenFailed (error);
				whenFailed = null;
			}
		}
	}

	private void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode) {
		// The dialog is hidden first. The background, then the scene, are destroyed before the
		// controllers are swapped.
		if (res == WWW_RESULT.SUCESS) {
			DialogManager.Instance.Hide (() => {
				if (nextScene == null) {
					CreateScene ();
				} 
				else if (activeScene == null) {
					DidDestroyScene ();
				}
				else {
					activeScene.DestroyBackground(() => {
						activeScene.DestroyScene(DidDestroyScene);
					});
				}
			});
		}
		else {
			ShowAssetErrorDialog (res, errorCode);
		}
	}

	private void DidDestroyScene() {
		// From here Scene reports the new scene.
		activeScene = nextScene;
		nextScene = null;
		CreateScene ();
	}

	private void CreateScene() {
		GameUtility.Assert (activeScene != null, TAG, "Scene Not Found!!");
		activeScene.CreateScene ();
	}


	private void ShowLoadDialog(string message = null) {
		// A null or empty message keeps the previous dialogMsg.
		if(!string.IsNullOrEmpty(message)) {
			dialogMsg = message;
		}
		// WWWダウンロード時の電波画像などは
		// NoAnimationの方が見きれない
		if (Instance.Scene == SceneName.Title) {
			DialogManager.Instance.HideNoAnimated (() => {
				DialogManager.Instance.ShowLoadingDialog (dialogMsg);
			});
		} else {
			DialogManager.Instance.Hide (() => {
				DialogManager.Instance.ShowLoadingDialog (dialogMsg);
			});
		}
	}

	/// <summary>
	/// ダウンロードダイアログ表示
	/// </summary>
	/// <param name="assetNum">Asset number.</param>
	private void ShowAssetDownloadDialog(int assetNum, Action download) {
		// Zero or fewer bundles skips the prompt. For example, assetNum 0 calls download
		// immediately.
		if (assetNum < 1) {
			if (download != null) {
				download.Invoke ();
			}
			return;
		}
		DialogManager.Instance.Hide (() => {
			DialogManager.Instance.ShowAssetDownloadDialog (assetNum, download);
		});
	}

	/// <summary>
	/// ロード中ダイアログを中断して
	/// 上層で処理をしなければならない時
	/// </summary>
	public void PauseLoadingDialog(Action<Action> toPlay){
		// Hides the loading dialog and hands the caller an action that shows it again with the
		// last message once its own dialog is done.
		DialogManager.Instance.Hide (() => {
			toPlay ( () => {
				ShowLoadDialog();
			});
		});
	}

	private void ShowAssetErrorDialog(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
		Action showDialog = () => {
			// ロード再トライ
			DialogManager.Instance.ShowRetryDialog (StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {
				// nextScene when a transition is pending, otherwise activeScene for the
				// first-scene load. The bundle count is recomputed before retrying.
				SceneController target = nextScene != null ? nextScene : activeScene;
				int assetNum = target.SetUpDownLoadAssetBundle ();
				// ダウンロード
				ShowAssetDownloadDialog (assetNum, () => {
					target.DownLoadAssetBundle (DidDownloadAssetBundle);
				});
			});
		};
		DialogManager.Instance.Hide(showDialog);

	}

	private void RetryLoadData() {
		Action action = () => {
			ShowLoadDialog ();
			SceneController target = nextScene != null ? nextScene : activeScene;
			target.DownLoadData (DidDownloadData, true);
		};
		DialogManager.Instance.Hide (action);
	}
}

/*
 * Runs the title screen: after an optional instruction view and the agreement and policy dialogs
 * it signs in, fetches a flag and the banner list, and then drives a chain of server steps
 * (register, login, optional error-log upload, user info, user data, master data, trade, tutorial
 * and promo data, asset bundles) that ends in the menu, the tutorial or the resume of an
 * interrupted game. Each server step stores its stage in restState before queuing work on
 * WWWManager, passing this object as the receiver. Complete and Retry both index handler arrays by
 * restState, so those arrays must stay in RestState order. Update animates and rotates the
 * banners, keeps the sign-in buttons in step, handles the back key and finishes the asset-bundle
 * stage once every download callback has arrived. Device-transfer and data-recovery dialogs reuse
 * the same dialog and retry helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ext;

public class TitleController : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate
{
	/// <summary>
	/// Holds the text mesh that RefleshBundleText fills with the bundle version.
	/// </summary>
	public GameObject BundleVersion;

	public GameObject startBtnObj;
	/// <summary>
	/// Cached in Awake; Update stops it while any dialog is showing and plays it otherwise.
	/// </summary>
	private TitleStartBtnController startCtl;

	/// <summary>
	/// Both sign buttons are hidden in Start, and from then on Update keeps exactly one of them
	/// active, according to GooglePlayGamesManager.Authenticated.
	/// </summary>
	public GameObject GoogleSignIn;
	public GameObject GoogleSignOut;

	public GameObject transferBtnObj;
	/// <summary>
	/// bannerRoot is the object that slides vertically; bannerObj renders the banner texture and is
	/// switched on only while banners are shown.
	/// </summary>
	public GameObject bannerRoot;
	public GameObject bannerObj;

	/// <summary>
	/// Shown in Start when showInstruction is true; its close callback starts the agreement and
	/// policy flow.
	/// </summary>
	public GameObject InstructionView;
	private InstructionViewController instructionViewController;

	[SerializeField]
	private AudioClip titleBgm;
	/// <summary>
	/// Multiplayer error code kept from data recovery or from the real-time check in GoToResume;
	/// Normal means none. RecoverDataSuccessAction and GoToResume branch on it, and GoToResume
	/// clears it before resuming.
	/// </summary>
	private WWW_ERROR_CODE mpRebreakNeedLeaveRoomErrorCode = WWW_ERROR_CODE.Normal;

	/// <summary>
	/// Set through SetUp before Start runs; false hides the instruction view and goes straight to
	/// StartTitle.
	/// </summary>
	private bool showInstruction = true;

	/// <summary>
	/// Stage of the server chain that the next Complete or Retry refers to. The integer values
	/// index the arrays in Complete and Retry, so a new stage must be added to both arrays at the
	/// same position. Num is a count, not a stage.
	/// </summary>
	private enum RestState
	{
		Register = 0,
		Login,
		RecErrorLog,
		SetUserInfo,
		LoadData,
		LoadMasterData,
		AssetBundleDownload,
		RecoverData,
		GetMdCodeLogin,

		Num
	};

	private RestState restState = RestState.Register;

	/// <summary>
	/// Latches the Escape key, so that holding it opens the quit dialog only once; it is cleared on
	/// the first frame without the key.
	/// </summary>
	private bool isTouching = false;

	/// <summary>
	/// The disk-full scan in RecErrorLog runs only on its first call, because the finally block
	/// sets this flag even when the scan returns early.
	/// </summary>
	private bool alreadyRecErrorLog = false;

	/// <summary>
	/// Set to WWWManager.Count when asset downloads are queued and decremented by each
	/// AssetBundleDownloadCallBack; Update moves on only once it is back to zero.
	/// </summary>
	private int countingSemaphore = 0;

	/// <summary>
	/// Picks the multiplayer recover operation in RecoverData(bool); it stays set, so a retry
	/// repeats the same kind of recovery.
	/// </summary>
	private bool isMpRecoverData = false;

	/// <summary>
	/// Set by AssetBundleComplite; Update then waits for countingSemaphore to reach zero before
	/// calling SuccessDownloadAssetBundle.
	/// </summary>
	private bool successDownloadAssetBundle = false;

	/// <summary>
	/// Every banner whose image downloaded without error; the models are disposed in OnDestroy.
	/// </summary>
	private List<BannerModel> bannerList = new List<BannerModel>();

	/// <summary>
	/// The head of the queue is the banner on screen; SetBannerQue refills it from bannerList
	/// whenever it runs empty.
	/// </summary>
	private Queue<BannerModel> bannerQue = new Queue<BannerModel>();

	/// <summary>
	/// Logical visibility of the banner; StartBannnerAnimation starts a slide only when this value
	/// changes.
	/// </summary>
	private bool isBannerShowed = false;

	private bool isBannerShowAnimation = false;

	private bool isBannerHideAnimation = false;

	/// <summary>
	/// Elapsed time of the current slide, its length (0.3 s) and the hidden offset: the banner
	/// rests at y = -128 when hidden and y = 0 when shown.
	/// </summary>
	private float bannerAnimationTimer = 0f;

	private float bannerAnimationTime = 0.3f;

	private float bannerOffsetY = 128f;

	/// <summary>
	/// Same signature as Complete; one handler per RestState.
	/// </summary>
	private delegate void GameCompliteHandler(WWW_RESULT rCode, WWW_ERROR_CODE errorCode);

	/// <summary>
	/// One restart method per RestState; true asks the method to re-run the pending operations
	/// rather than queue new ones.
	/// </summary>
	private delegate void RetryAction(bool retry);

	#region Developper

	private readonly string TAG = "TitleController";

	#endregion



	/// <summary>
	/// Puts the controller back to the state the login chain starts from, with normal time scale
	/// and no pending stage. It is called from Awake, from RestartLogin and after a fatal error
	/// dialog in GoToResume.
	/// </summary>
	private void Reset()
	{
		alreadyRecErrorLog = false;

		GameManager.Instance.needBackToMapUI = false;

		restState = RestState.Register;

		countingSemaphore = 0;

		isMpRecoverData = false;

		restState = RestState.Register;

		Time.timeScale = 1f;

		Od.Reset();
		isTouching = false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// Components are cached here so that Start and Update can use them; Reset then clears the
		// chain state.
		startCtl = startBtnObj.GetComponent<TitleStartBtnController>();

		instructionViewController = InstructionView.GetComponent<InstructionViewController>();

		Reset();
	}

	private void OnDestroy()
	{
		// StopCoroutine with a name only stops coroutines started by that name, which is how
		// StartTitle and ShowBanner start these two.
		StopCoroutine("LoadBannerData");
		StopCoroutine("LoadRalnebexFlag");

		if (bannerList != null)
		{
			for (int i = 0; i < bannerList.Count; i++)
			{
				BannerModel model = bannerList[i];

				// Each downloaded banner is disposed before the list is cleared, so that no model
				// outlives the scene.
				model.Dispose();
			}

			bannerList.Clear();
		}

		bannerQue.Clear();
	}

	private void RefleshBundleText()
	{
		tk2dTextMesh textMesh = BundleVersion.GetComponent<tk2dTextMesh>();
		textMesh.text = "Ver " + BuildManager.Instance.BundleVersion;
		textMesh.Commit();
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	private void Start()
	{
		AIDManager.Start();

		//引き継ぎボタンのSprite変更
		tk2dBaseSprite tbSprite = transferBtnObj.GetComponent<tk2dBaseSprite>();
		if (tbSprite != null)
		{
			// Swaps the transfer button's sprite for the one named here, when the object has a
			// sprite component.
			tbSprite.SetSprite(tbSprite.GetSpriteIdByName("title_data_and"));
		}

		RefleshBundleText();

		// バナー
		Material bannerMaterial = bannerObj.GetComponent<Renderer>().material;
		// A single 640x128 RGB texture without mipmaps is shared by all banners; each banner gets
		// it through SetTexture when it becomes the head of the queue.
		Texture2D bannerTexture = new Texture2D(640, 128, TextureFormat.RGB24, false);
		bannerMaterial.mainTexture = bannerTexture;

		// The banner starts hidden, one offset below its shown position.
		bannerRoot.transform.localPosition = new Vector3(0f, -bannerOffsetY, 0f);
		if (DeviceUtility.IsPhoneX())
		{
			Vector3 scale = bannerRoot.transform.localScale;
			// On devices matched by IsPhoneX the banner is scaled by 584/640, for example a scale
			// of 1 becomes 0.9125 on both axes.
			scale.x = scale.x * 584f / 640f;
			scale.y = scale.y * 584f / 640f;
			bannerRoot.transform.localScale = scale;
		}

		//ガチャ動画用のバナーを表示しないように設定
		bannerObj.SetActive(false);


		// Google Play Gamesアカウント
		GoogleSignIn.SetActive(false);
		GoogleSignOut.SetActive(false);

		if (showInstruction)
		{
			// After the instruction view closes, the agreement dialog comes first and then the
			// policy dialog; a saved acceptance skips its dialog, and StartTitle runs only when
			// both are accepted.
			instructionViewController.Show(() =>
			{
				//ここから先は許諾系の処理
				if (SaveManager.Instance.LoadAgreement())
				{
					if (SaveManager.Instance.LoadPolicy())
					{
						StartTitle();
					}
					else
					{
						ShowPolicy();
					}
				}
				else
				{
					ShowAgreement();
				}
			});
		}
		else
		{
			// Without the instruction view the agreement and policy checks are skipped here as
			// well.
			InstructionView.SetActive(false);
			StartTitle();
		}
	}

	private void ShowBanner()
	{
		StartCoroutine("LoadBannerData");
	}

	public void SetUp(bool _showInstruction)
	{
		showInstruction = _showInstruction;
	}

	/// <summary>
	/// AGREEMENT
	/// </summary>
	private void ShowAgreement()
	{
		// Loops until the user accepts: index 0 shows a notice whose button reopens this dialog,
		// any other index asks for confirmation, and No reopens it too. Accepting here saves
		// nothing; the flags are written after registration in RegistComplite.
		DialogManager.Instance.ShowAgreementDialog((index) =>
		{
			DialogManager.Instance.Hide(() =>
			{
				if (index == 0)
				{
					DialogManager.Instance.ShowSimpleDialog(StringUtility.Title.Agreement.AGREEMENT_01, StringUtility.BACK, () =>
					{
						ShowAgreement();
					}, true, true);
				}
				else
				{
					DialogManager.Instance.ShowYesNoDialog(StringUtility.CONFIRM, StringUtility.Title.Agreement.AGREEMENT_02,
						StringUtility.YES, StringUtility.NO,
						() =>
						{
							//許諾完了
							if (SaveManager.Instance.LoadPolicy())
							{
								StartTitle();
							}
							else
							{
								ShowPolicy();
							}
						}, () =>
						{
							//キャンセル
							ShowAgreement();
						}, true, 0);
				}
			});
		}, true);
	}

	/// <summary>
	/// POLICY
	/// </summary>
	private void ShowPolicy()
	{
		// Works like ShowAgreement; the Yes answer goes straight to StartTitle.
		DialogManager.Instance.ShowPolicyDialog((index) =>
		{
			DialogManager.Instance.Hide(() =>
			{
				if (index == 0)
				{
					DialogManager.Instance.ShowSimpleDialog(StringUtility.Title.Policy.POLICY_01, StringUtility.BACK, () =>
					{
						ShowPolicy();
					}, true, true);
				}
				else
				{
					DialogManager.Instance.ShowYesNoDialog(StringUtility.CONFIRM, StringUtility.Title.Policy.POLICY_02,
						StringUtility.YES, StringUtility.NO,
						() =>
						{
							//同意完了
							StartTitle();
						}, () =>
						{
						//キャンセル
						ShowPolicy();
						}, true, 0);
				}
			});
		}, true);
	}

	private void StartTitle()
	{
		// Sign-in is only requested when not already authenticated; Update keeps the buttons
		// matched to the outcome.
		if (!GooglePlayGamesManager.Instance.Authenticated)
		{
			GooglePlayGamesManager.Instance.SignIn();
		}

		// Both coroutines are started by name so that OnDestroy can stop them by name.
		StartCoroutine("LoadRalnebexFlag");

		ShowBanner();

		Time.timeScale = 1.0f;

		SoundManager.Instance.PlayMusic(titleBgm);
	}

	private void Update()
	{
		BannerAnimation();

		// The asset stage ends only when AssetBundleComplite has reported success and every
		// download callback has arrived, whichever of the two happens last.
		if (successDownloadAssetBundle && countingSemaphore == 0)
		{
			successDownloadAssetBundle = false;
			SuccessDownloadAssetBundle();
		}

		//バナー
		if (bannerQue.Count > 0)
		{
			BannerModel model = bannerQue.Peek();
			if (model.time > 0)     // timeが0以下はで切り替えを実施しない
			{
				// The head banner's timer advances only when its time is positive, so a banner
				// with time 0 stays until the queue is refilled.
				model.timer += Time.deltaTime;
				if (model.timer > model.time)
				{
					// After the head expires, the next banner gets the shared texture. When the
					// queue empties, the next frame's else branch calls SetBannerQue, which
					// rebuilds the queue from bannerList, so the banners rotate in a loop.
					bannerQue.Dequeue();
					if (bannerQue.Count > 0)
					{
						bannerQue.Peek().SetTexture((Texture2D)bannerObj.GetComponent<Renderer>().material.mainTexture);
					}
				}
			}
		}
		else
		{
			// This also runs on every frame before the banner data arrives; with an empty list
			// SetBannerQue only requests a hide, which does nothing while no banner is showing.
			SetBannerQue();
		}

		if (DialogManager.Instance.IsShowDialog)
		{
			startCtl.Stop();
		}
		else
		{
			startCtl.Play();
		}

		// SetActive is called only when the state differs, so nothing changes on frames where the
		// sign-in state is steady.
		if (GooglePlayGamesManager.Instance.Authenticated)
		{
			if (GoogleSignIn.activeSelf) GoogleSignIn.SetActive(false);
			if (!GoogleSignOut.activeSelf) GoogleSignOut.SetActive(true);
		}
		else
		{
			if (!GoogleSignIn.activeSelf) GoogleSignIn.SetActive(true);
			if (GoogleSignOut.activeSelf) GoogleSignOut.SetActive(false);
		}

		// Escape also receives the Android back button. The quit prompt opens only when no other
		// dialog is up, and the key must be released before it can open again.
		if (Input.GetKey(KeyCode.Escape))
		{
			if (isTouching) return;
			isTouching = true;

			if (!DialogManager.Instance.IsShowDialog)
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.APP_QUIT_TITLE, StringUtility.APP_QUIT_MESSAGE, StringUtility.APP_QUIT_OK, StringUtility.NO, () =>
				{
					Application.Quit();
				}, () =>
				{
				}, true, 0);
			}
		}
		else
		{
			isTouching = false;
		}
	}

	private void BannerAnimation()
	{
		// Returns at once when no slide is in progress, so the banner position is left alone.
		if (!isBannerShowAnimation && !isBannerHideAnimation)
		{
			return;
		}

		bannerAnimationTimer += Time.deltaTime;

		if (bannerAnimationTimer < bannerAnimationTime)
		{
			// Eases with the sine of a quarter turn. For example, at 0.15 s of 0.3 s the angle is
			// 45°, sin ≈ 0.707, so a show gives y ≈ -128 + 90.5 = -37.5 and a hide gives y ≈
			// -90.5.
			float degree = 90.0f * bannerAnimationTimer / bannerAnimationTime * Mathf.Deg2Rad;
			float sinTheta = Mathf.Sin(degree);
			float y = isBannerShowAnimation ?
				Mathf.Lerp(-bannerOffsetY, 0f, sinTheta) :
				Mathf.Lerp(0f, -bannerOffsetY, sinTheta);
			bannerRoot.transform.localPosition = new Vector3(0f, y, 0f);
		}
		else
		{
			// Snaps to the final position so that the last frame never stops short.
			bannerRoot.transform.localPosition = new Vector3(0f, isBannerShowAnimation ? 0f : -bannerOffsetY, 0f);
			bannerAnimationTimer = 0f;

			isBannerShowAnimation = false;

			// The object is deactivated only after the hide slide ends, so it stays visible while
			// sliding out.
			if (isBannerHideAnimation)
			{
				isBannerHideAnimation = false;
				bannerObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Entry point of the server chain.
	/// </summary>
	private void Login()
	{
		LoginExec();
	}

	/// <summary>
	/// アセットバンドルが読み込み失敗した場合はキャッシュクリアして読み込み再開
	/// </summary>
	/// <returns></returns>
	private bool ReLoadAsset()
	{
		//アセットバンドル読み込み失敗情報フラグがtrueならキャッシュクリアする
		if (SaveManager.Instance.LoadAssetError())
		{
			// Returns false only when a needed cache clear fails, which stops the caller;
			// otherwise the caller continues.
			return CleanCache();
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// アセットバンドルのキャッシュクリアを行う
	/// </summary>
	/// <returns></returns>
	private bool CleanCache()
	{
		// With nothing cached there is nothing to clear, so only the saved error flag is reset.
		if (Caching.spaceOccupied == 0)
		{
			SaveManager.Instance.SaveAssetError(false);
			return true;
		}
		else
		{
			//アセットバンドル読み込んだオブジェクトのキャッシュをクリアする
			if(MpFactory.IsNullInstance == false)
				MpFactory.Instance.AllClearAssetCache();

			// The factory's loaded objects are released before the cache is cleared.
			bool result = Caching.ClearCache();

			if (result)
			{
				SaveManager.Instance.SaveAssetError(false);
				return true;
			}
			else
			{
				// On failure the error flag stays set, so the next login tries the clear again;
				// the dialog offers a restart link.
				DialogManager.Instance.ShowURLDialog(
					StringUtility.EXCEPTION_ASSETBUNDLE_TITLE,
					StringUtility.EXCEPTION_ASSETBUNDLE_MESSAGE,
					StringUtility.REBOOT_URL_MESSAGE,
					GameUtility.REBOOT_URL,
					StringUtility.OK,
					null,
					true);
				return false;
			}
		}
	}

	/// <summary>
	/// ログイン処理
	/// </summary>
	private void LoginExec()
	{
		// The chain does not start without the required permission, nor when a needed cache clear
		// failed.
		if (UnityUtility.IsInvalidPermission()) return;

		if(!ReLoadAsset())
		{
			return;
		}

		restState = RestState.Register;
		// The chain always begins with registration, even on a registered device; RegistComplite
		// treats AddedUserData as an already-registered device.
		Register(false);
	}

	private void Register(bool retry)
	{
		// Only the first stage uses the animated loading dialog. restState is set before the
		// request so that Complete routes the result to RegistComplite.
		ShowLoadDialog(StringUtility.REGISTER, true);
		restState = RestState.Register;

		var manager = WWWManager.Instance;

		// Retry re-runs the operations already held by the manager; the first attempt queues a new
		// register operation.
		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			manager.SetOperation(WWWManager.GetOperation<WWWRegisterOperation>(this, this));
			manager.StartOperations(this);
		}
	}

	private void LoginExec(bool retry)
	{
		// This overload is the one called from RegistComplite and from the Retry array; it uses
		// StartLogin instead of a queued operation.
		ShowLoadDialog(StringUtility.LOGIN, false);
		restState = RestState.Login;

		var manager = WWWManager.Instance;

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			manager.StartLogin(this);
		}
	}

	/// <summary>
	/// エラーログ取得
	/// </summary>
	/// <param name="retry"></param>
	private void RecErrorLog(bool retry)
	{
		try
		{
			Dictionary<int, string> errorLogList = SaveManager.Instance.LoadErrorLog();
			// Only the first call scans the stored logs. A log whose text holds DISK_FULL_SEARCH
			// after its first character stops the chain with a restart dialog, and no upload is
			// made.
			if (!alreadyRecErrorLog && errorLogList != null && errorLogList.Count > 0)
			{
				foreach (string eStr in errorLogList.Values)
				{
					//ディスク壊れている場合はユーザー情報登録しない。
					if (eStr.IndexOf(GameUtility.DISK_FULL_SEARCH) > 0)
					{
						// The loading dialog is hidden before the disk-full dialog is shown.
						DialogManager.Instance.Hide(() =>
						{
							DialogManager.Instance.ShowURLDialog(
								StringUtility.EXCEPTION_DISK_FULL_TITLE,
								StringUtility.EXCEPTION_DISK_FULL_MESSAGE,
								StringUtility.REBOOT_URL_MESSAGE,
								GameUtility.REBOOT_URL,
								StringUtility.OK,
								null,
								true);
						});
						return;
					}
				}
			}

			// restState is set only once the scan has passed, so an early return leaves the
			// previous stage in place.
			restState = RestState.RecErrorLog;

			var manager = WWWManager.Instance;

			if (retry)
			{
				manager.Retry(this);
			}
			else
			{
				manager.SetOperation(WWWManager.GetOperation<WWWRecErrorLogOperation>(this, this));
				manager.StartOperations(this);
			}
		}
		finally
		{
			// Runs even on the early return, so a later call skips the scan.
			alreadyRecErrorLog = true;
		}
	}

	private void SetUserInfo(bool retry)
	{
		// Decides between the tutorial scene, skipping the user-info request, or sending it. While
		// the tutorial is being played, FixTutorialState supplies the skip flag, and an unfinished
		// RuleExplain step sends the user to the tutorial scene and ends the chain here.
		bool needTutorialSkip = false;

		//BMスキップOFF時且つ、条件に満たない場合、スキップしてからチュートリアルへ
		if (GameManager.Instance.IsPlayTutorial)
		{
			// 違う分岐に飛ばないようにここでもチュートリアルスキップフラグ処理
			needTutorialSkip = GameManager.Instance.FixTutorialState();
			if (!GameManager.Instance.IsFinishTutorial(GameUtility.TutorialStateNew.RuleExplain))
			{
				GoToTutorial();
				return;
			}
		}
		//BMスキップONでもチュートリアルへ飛べるように遷移前の判定へ
		if (GameManager.Instance.PlayTutorial && !needTutorialSkip)
		{
			// With PlayTutorial set and no skip needed, the user-info request is skipped and the
			// chain goes straight to data loading.
			LoadDataExec(false);
			return;
		}
		// Every other path sends the user info, and SetUserInfoComplite continues the chain.
		ShowLoadDialog(StringUtility.SET_USER, false);
		restState = RestState.SetUserInfo;

		var manager = WWWManager.Instance;

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			manager.SetOperation(WWWManager.GetOperation<WWWSetUserInfoOperation>(this, this));
			manager.StartOperations(this);
		}
	}

	private void LoadDataExec(bool retry)
	{
		// Restores explore data first, when its saved flag asks for it, and only then queues the
		// data requests.
		RestoreExploreData(() =>
		{
			restState = RestState.LoadData;

			ShowLoadDialog(StringUtility.LOAD, false);

			var manager = WWWManager.Instance;

			if (retry)
			{
				manager.Retry(this);
			}
			else
			{
				// The user operation and the two guild requests are queued before StartOperations,
				// so that one Complete call reports on all of them.
				UserManager.Instance.SetOperation(this);
				GuildManager.Instance.LoadHasBecomeMaster();
				GuildManager.Instance.RequestGuildUser(null, null, null, false, this, false, false);
				manager.StartOperations(this);
			}
		});
	}
	private void LoadMasterDataExec(bool retry)
	{
		restState = RestState.LoadMasterData;

		var manager = WWWManager.Instance;

		if (retry)
		{
			ShowLoadDialog(StringUtility.LOAD, false);
			manager.Retry(this);
		}
		else
		{
			// SetMasterOperation may queue nothing; the Count check below tells the two cases
			// apart.
			MasterManager.Instance.SetMasterOperation(this);

			// WWWManager.Count is read after SetMasterOperation, so it counts the master
			// operations just queued.
			if (WWWManager.Instance.Count > 0)
			{
				ShowLoadDialog(StringUtility.LOAD, false);
				manager.StartOperations(this);
			}
			else
			{
				// With nothing to download, this does the same as a successful
				// LoadMasterDataComplite.
				UserManager.Instance.SetUpUserModel();
				LoadTradeData();
			}
		}
	}

	private  void LoadTradeData()
	{
		ShowLoadDialog(StringUtility.LOAD, false);

		// From here to LoadAssetBundle each step runs in the previous step's callback and does not
		// change restState.
		TradeManager.Instance.GetTradeInfo(() =>
		{
			//チュートリアル
			FixExtTutorial();
		}, false);
	}

	private void FixExtTutorial()
	{
		ShowLoadDialog(StringUtility.LOAD, false);

		// Tutorial fixes run after trade data, then promo data.
		TutorialManager.Instance.FixExtTutorial(() =>
		{
			LoadPromoData();
		});
	}

	private void LoadPromoData()
	{
		List<int> promos = UserManager.Instance.PromoDungs;
		// Downloads promo dungeon data only when the cache lacks it; otherwise the chain moves
		// straight on to asset bundles.
		if (!MasterManager.Instance.CachedPromoDungeons(promos))
		{
			ShowLoadDialog(StringUtility.LOAD, false);

			MasterManager.Instance.GetPromoDungeonData(promos, (result, code) =>
			{
				if (result == WWW_RESULT.Success)
				{
					LoadAssetBundle();
				}
				else
				{
					DialogManager.Instance.Hide(() =>
					{
						// A retry action is passed because restState still says LoadMasterData, so
						// the default Retry would restart the wrong step.
						ShowErrorDialogExec(code, () =>
						{
							ShowLoadDialog(StringUtility.LOAD, false);
							LoadPromoData();
						});
					});
				}
			});
		}
		else
		{
			LoadAssetBundle();
		}
	}

	/// <summary>
	/// アセットバンドルのダウンロード
	/// </summary>
	private void LoadAssetBundle()
	{
		// Entry to the asset stage; always a fresh start.
		LoadAssetBundleExec(false);
	}

	private void LoadAssetBundleExec(bool retry)
	{
		// The retry flag is not read, so a retry queues the downloads again from scratch.
		restState = RestState.AssetBundleDownload;

		//アセットバンドル同時読み出し
		DoLoadAssetBundle();
	}

	/// <summary>
	/// 受け取り
	/// </summary>
	private void DoLoadAssetBundle()
	{
		// Both calls register AssetBundleDownloadCallBack, which lowers countingSemaphore once per
		// finished download.
		GameUtility.SetAbsoluteAssetOperation(this, AssetBundleDownloadCallBack);
		TutorialManager.Instance.LoadExtTutorialAsset(this, AssetBundleDownloadCallBack);

		var manager = WWWManager.Instance;

		// Counts every queued operation. For example, with 3 queued the counter starts at 3, and
		// Update continues only after three callbacks and AssetBundleComplite's success flag.
		countingSemaphore = manager.Count;
		if (countingSemaphore > 0)
		{
			// When bundles are pending, the user confirms the download count before anything
			// starts; otherwise only the loading dialog is shown.
			if (manager.AssetBundleCount > 0)
			{
				DialogManager.Instance.HideNoAnimated(() =>
				{
					ShowAssetDownloadDialog(manager.AssetBundleCount, () =>
					{
						manager.StartOperations(this);
					});
				});
			}
			else
			{
				ShowLoadDialog(StringUtility.ASSET_LOAD, false);
				manager.StartOperations(this);
			}
		}
		else
		{
			// Nothing to download, so the chain continues at once without waiting in Update.
			SuccessDownloadAssetBundle();
		}
	}

	//アセットバンドル読み込み終了コールバック
	private void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
	{
		countingSemaphore--;
	}

	private void SuccessDownloadAssetBundle()
	{
		ShowLoadDialog(StringUtility.LOAD, false);

		// The tutorial cache is cleared before choosing the next scene.
		TutorialFactory.Instance.CacheClear(() =>
		{
			GoToNextScene();
		});
	}

	private void RecoverData(bool retry, bool isMpMode)
	{
		// Stores the mode so that RecoverData(bool) and any later retry use the same operation
		// type.
		isMpRecoverData = isMpMode;
		RecoverData(retry);
	}

	private void RecoverData(bool retry)
	{
		ShowLoadDialog(StringUtility.LOAD, false);

		restState = RestState.RecoverData;

		var manager = WWWManager.Instance;

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			// The multiplayer operation takes no hashes; the single-player one is built from all
			// five stored hashes.
			if (isMpRecoverData)
			{
				manager.SetOperation(WWWManager.GetOperation<WWWMpRecoverDataOperation>(this, this));
			}
			else
			{
				manager.SetOperation(
					WWWManager.GetOperation<WWWRecoverDataOperation>(this, this)
						.Build(UserManager.Instance.DHash, UserManager.Instance.BHash, UserManager.Instance.GHash, UserManager.Instance.MpdHash, UserManager.Instance.MpfHash)
				);
			}
			manager.StartOperations(this);
		}
	}

	/// WWWOperationDelegate
	/// <summary>
	/// 成功
	/// </summary>
	/// <param name="op"></param>
	/// <param name="whenEnd">ネットワーク通信終了後のデータ処理終了のタイミングで発行される</param>
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		// Calls whenEnd so that the manager's post-processing can finish; results are handled in
		// Complete, not here.
		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// キャンセル時
	/// </summary>
	/// <param name="op"></param>
	public void WWWCancel(WWWOperation op)
	{

	}

	/// <summary>
	/// 失敗
	/// </summary>
	/// <param name="op"></param>
	public void WWWFailed(WWWOperation op)
	{

	}
	/// ~WWWOperationDelegate

	/// <summary>
	/// ネットワーク通信完了
	/// </summary>
	/// <param name="rCode"></param>
	/// <param name="errorCode"></param>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// A version update restarts the whole login chain, whatever the current stage.
		if (errorCode == WWW_ERROR_CODE.VersionUpdated)
		{
			DialogManager.Instance.Hide(RestartLogin);
			return;
		}

		// The array order must match RestState: for example, restState LoadData (4) selects
		// LoadDataComplite.
		GameCompliteHandler[] handlers = new GameCompliteHandler[]
		{
			RegistComplite,
			LoginComplite,
			RecErrorLogComplite,
			SetUserInfoComplite,
			LoadDataComplite,
			LoadMasterDataComplite,
			AssetBundleComplite,
			RecoverDataComplite,
			GetMdCodeLoginComplete,
		};

		GameCompliteHandler handle = handlers[(int)restState];
		if (handle != null) handle(rCode, errorCode);
	}

	private void RegistComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			// Saved data is wiped on a fresh registration, so the agreement and policy flags,
			// cleared with it, are written again.
			SaveManager.Instance.DeleteAllData();
			// ユーザー情報を上書きする為 未登録であれば燃え尽きたぜ
			SaveManager.Instance.SaveAgreement(true);
			SaveManager.Instance.SavePolicy(true);
			LoginExec(false);
		}
		else if (errorCode == WWW_ERROR_CODE.AddedUserData)
		{
			// AddedUserData means the device is already registered: existing data is kept, missing
			// flags are filled in, the queue is cleared and login continues.
			if (!SaveManager.Instance.LoadAgreement())
			{
				SaveManager.Instance.SaveAgreement(true);
			}
			if (!SaveManager.Instance.LoadPolicy())
			{
				SaveManager.Instance.SavePolicy(true);
			}
			WWWManager.Instance.Clear();
			LoginExec(false);
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void LoginComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			// The error-log upload is inserted only when the save manager reports logs to send.
			if (SaveManager.Instance.IsRecErrorLog())
			{
				RecErrorLog(false);
			}
			else
			{
				//ログイン終了時にuser情報取得
				SetUserInfo(false);
			}
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void RecErrorLogComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The chain continues whatever the result, so a failed log upload never blocks login.
		SetUserInfo(false);
	}

	private void SetUserInfoComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			// Outside the tutorial, the tutorial is marked as skipped before data loading.
			if (!GameManager.Instance.IsPlayTutorial)
			{
				// チュートリアルを飛ばしてゲーム開始
				GameManager.Instance.FinishTutorial(GameUtility.TutorialStateNew.SkipTutorial);
			}
			LoadDataExec(false);
		}
		else if (errorCode == WWW_ERROR_CODE.AddedUserData)
		{
			if (!GameManager.Instance.IsPlayTutorial)
			{
				// チュートリアルを飛ばしてゲーム開始
				GameManager.Instance.FinishTutorial(GameUtility.TutorialStateNew.SkipTutorial);
			}
			// AddedUserData is treated as success once the queue is cleared.
			WWWManager.Instance.Clear();
			LoadDataExec(false);
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void LoadDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			LoadMasterDataExec(false);
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void LoadMasterDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			UserManager.Instance.SetUpUserModel();
			LoadTradeData();
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void AssetBundleComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			// Only marks success; Update waits for the outstanding callbacks before moving on.
			successDownloadAssetBundle = true;
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}

	private void RecoverDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			RecoverDataSuccessAction();
		}
		else if (errorCode == WWW_ERROR_CODE.MpDungeonRecoverFailure || errorCode == WWW_ERROR_CODE.MpRequestParamError)
		{
			// These two codes switch to multiplayer recovery and request again.
			RecoverData(false, true);
		}
		//現状リトライする方法がないので再起動を促し全エラーを表示させる
		else if (errorCode == WWW_ERROR_CODE.MpEventNotBeingHeld || errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
		{
			// The code is kept and the flow continues, so that RecoverDataSuccessAction leaves the
			// room before recovering again.
			mpRebreakNeedLeaveRoomErrorCode = errorCode;
			RecoverDataSuccessAction();
		}
		else if (WWWManager.IsFatalError(errorCode))
		{
			// A fatal error shows its dialog with an empty close action, so the chain stops here.
			DialogManager.Instance.Hide(() =>
			{
				DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {

				});
			});
		}
		else if (errorCode == WWW_ERROR_CODE.Normal || errorCode == WWW_ERROR_CODE.Timeout)
		{
			// Normal and Timeout offer a retry, which re-runs RecoverData(true) through Retry in
			// the same mode.
			DialogManager.Instance.Hide(() =>
			{
				DialogManager.Instance.ShowRetryDialog(
				StringUtility.ERROR_COMMUNICATION_TITLE,
				StringUtility.COMMUNICATION_GO_RETRY,
				errorCode,
				() =>
				{
					Retry();
				},
				false);
			});
		}
		else
		{
			// Any other code shows the multiplayer error dialog and then carries on as if recovery
			// had succeeded.
			ShowRecoverDataErrorDialog(rCode, errorCode);
		}
	}

	/// <summary>
	/// データ取得成功後のアクション.
	/// 削除は一番最初に持ってかないとダメ...
	/// </summary>
	public void RecoverDataSuccessAction()
	{
		// The comparison relies on every error code being ordered above Normal. With a stored code
		// and single-player recovery, the controller switches to multiplayer recovery and leaves
		// the room (passing whether the user was kicked), and the next Complete brings it back
		// here with isMpRecoverData true.
		if (mpRebreakNeedLeaveRoomErrorCode > WWW_ERROR_CODE.Normal && !isMpRecoverData)
		{
			OnForceLeavedRoomError(mpRebreakNeedLeaveRoomErrorCode);
			MpManager.Instance.LeaveRoom(mpRebreakNeedLeaveRoomErrorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked);
			return;
		}
		// The resume file is deleted before any scene change, so the interrupted game is not
		// offered again.
		SaveManager.Instance.DeleteResume();
		// A tutorial paused at BreakDungeon goes back into the tutorial dungeon.
		if(GameManager.Instance.IsPlayTutorial && GameManager.Instance.IsTutorialState(GameUtility.TutorialStateNew.BreakDungeon))
		{
			GoToTutorialDungeon();
		}
		else if (mpRebreakNeedLeaveRoomErrorCode == WWW_ERROR_CODE.MpEventNotBeingHeld)
		{
			// An event that has ended restarts the login chain instead of opening the menu.
			RestartLogin();
		}
		else
		{
			RecoverDataCompleteOnNotTutorial();
		}
	}
	
	private void RecoverDataCompleteOnNotTutorial()
	{
		DialogManager.Instance.Hide(() =>
		{
			GoToMenu();
		});
	}

	/// <summary>
	/// 次のシーンへ
	/// </summary>
	private void GoToNextScene()
	{
		// Picks the first non-empty hash in the order D, B, G, Mpd, Mpf and sets the mode to
		// match. For example, an empty DHash with a non-empty BHash gives Battle, and the later
		// checks are skipped because hash is no longer empty.
		GameMode gameMode = GameMode.Dungeon;
		string hash = UserManager.Instance.DHash;
		bool isMp = false;
		bool isFortress = false;
		
		if (string.IsNullOrEmpty(hash))
		{
			hash = UserManager.Instance.BHash;
			gameMode = GameMode.Battle;
		}

		if (string.IsNullOrEmpty(hash))
		{
			hash = UserManager.Instance.GHash;
			gameMode = GameMode.GVM;
		}

		if (string.IsNullOrEmpty(hash))
		{
			hash = UserManager.Instance.MpdHash;
			gameMode = GameMode.Dungeon;
			isMp = true;
		}

		if (string.IsNullOrEmpty(hash))
		{
			hash = UserManager.Instance.MpfHash;
			gameMode = GameMode.Dungeon;
			isMp = true;
			isFortress = true;
		}

		// With no hash at all, the multiplayer flags are cleared and the menu opens.
		if (string.IsNullOrEmpty(hash))
		{
			isMp = false;
			isFortress = false;
		}

		if (!string.IsNullOrEmpty(hash))
		{
			// During the tutorial, an interrupted game is ignored unless the tutorial is at
			// BreakDungeon.
			if (GameManager.Instance.IsPlayTutorial && !GameManager.Instance.IsTutorialState(GameUtility.TutorialStateNew.BreakDungeon))
			{
				GoToMenu();
			}
			else
			{
				// A local resume file lets the user choose; without one the state is recovered
				// from the server.
				if (SaveManager.Instance.ExistResume())
				{
					DialogManager.Instance.Hide(() =>
					{
						ConfirmResume(hash, gameMode, isMp, isFortress);
					});
				}
				else
				{
					RecoverData(false, false);
				}
			}
		}
		else
		{
			GoToMenu();
		}
	}

	private void ConfirmResume(string hash, GameMode gameMode, bool isMpMode, bool isMpFortress)
	{
		// messages is indexed by (int)gameMode, so Dungeon, Battle and GVM must be 0, 1 and 2 in
		// that order.
		string[] messages = { StringUtility.RESUME_DUNGEON_MESSAGE, StringUtility.RESUME_BATTLE_MESSAGE, StringUtility.RESUME_GVM_MESSAGE };
		// Multiplayer games use the coop texts, fortress or 1x1, instead of the mode text.
		string message = isMpMode ? isMpFortress ? StringUtility.RESUME_COOP_FORTRESS_MESSAGE : StringUtility.RESUME_COOP1x1_MESSAGE : messages[(int)gameMode];
		DialogManager.Instance.ShowYesNoDialog(StringUtility.RESUME_TITLE, message, StringUtility.RESUME_YES, StringUtility.RESUME_NO,
			() =>
			{
				GoToResume(hash, gameMode, isMpMode, isMpFortress);
			},
			() =>
			{
				// Declining asks a second time; only a second No discards the resume, through
				// server recovery.
				DialogManager.Instance.ShowYesNoDialog(StringUtility.RESUME_TITLE, StringUtility.RESUME_CONFIRM_MESSAGE, StringUtility.RESUME_YES, StringUtility.RESUME_NO,
					() =>
					{
						GoToResume(hash, gameMode, isMpMode, isMpFortress);
					},
					() =>
					{
						RecoverData(false, false);
					}, false, 0);
			}, false, 0);
	}

	/// <summary>
	/// マルチ強制退出のエラー
	/// </summary>
	/// <param name="errorCode"></param>
	private void OnForceLeavedRoomError(WWW_ERROR_CODE errorCode)
	{
		// The error code is not read; any forced leave switches to multiplayer recovery.
		RecoverData(false, true);
	}

	/// <summary>
	/// Resumeへ
	/// </summary>
	/// <param name="hash"></param>
	/// <param name="gameMode"></param>
	/// <param name="isMpMode"></param>
	private void GoToResume(string hash, GameMode gameMode, bool isMpMode, bool isMpFortress)
	{
		// Clears any earlier multiplayer error before a fresh resume attempt; the CheckRTData
		// error callback may set it again.
		mpRebreakNeedLeaveRoomErrorCode = WWW_ERROR_CODE.Normal;
		// Resuming needs both the resume file and a successful ReBreak; otherwise the save is
		// treated as damaged.
		if (SaveManager.Instance.ExistResume()
			&& GamePlayManager.Instance.ReBreak(hash, UserManager.Instance.DDungId, UserManager.Instance.DFid, gameMode, isMpMode, isMpFortress))
		{
			if (isMpMode)
			{
				var currentEventId = MpManager.Instance.event_id;
				MenuManager.Instance.CheckRTData(() =>
				{
					// After the real-time check, a missing event, a status other than InRoom or
					// any recorded error stops the resume; a fatal code shows its dialog and
					// resets, and other codes recover from the server.
					if (MpManager.Instance.event_id == 0
					|| MpManager.Instance.mp_status.status != MpPlayStat.InRoom
				    || mpRebreakNeedLeaveRoomErrorCode != WWW_ERROR_CODE.Normal)
					{
						//起動時に検知したエラーコードが致命的エラーだった場合はクリアする
						if (WWWManager.IsFatalError(mpRebreakNeedLeaveRoomErrorCode))
						{
							DialogManager.Instance.ShowFatalErrorDialog(mpRebreakNeedLeaveRoomErrorCode, () => {
								Reset();
							});
						}
						else
						{
							RecoverData(false, false);
						}
					}
					else
					{
						GoToGame(isMpMode, isMpFortress);
					}
				}, true, false, GameUtility.CHECK_UPDATE_TIMEOUT, false, CheckRTMode.OnlyMp,
				 (errorCode) =>
				 {
					 // Records the error seen during the check so that the completion callback
					 // above can branch on it.
					 mpRebreakNeedLeaveRoomErrorCode = errorCode;
				 });
			}
			else
			{
				GoToGame(isMpMode, isMpFortress);
			}
		}
		else
		{
			ResumeFileDamageRecover(isMpMode);
		}
	}

	private void GoToGame(bool isMpMode, bool isMpFortress)
	{
		// The callback runs only on failure; the current dialog is hidden before deciding.
		SceneManager.Instance.GoToGame(isMpMode, isMpFortress, (error) =>
		{
			DialogManager.Instance.Hide(() =>
			{
				if (error == WWW_ERROR_CODE.SaveFileDamaged)
				{
					ResumeFileDamageRecover(isMpMode);
				}
				else
				{
					switch (error)
					{
						// These three GVM codes recover from the server without showing a dialog.
						case WWW_ERROR_CODE.GvmUpdated:
						case WWW_ERROR_CODE.GvmBossUpdate:
						case WWW_ERROR_CODE.GvmGuildOut:
							RecoverData(false, false);
							break;
						default:
							// Codes that need a return to the title or coop top show the
							// multiplayer error first; other codes end with only the dialog
							// hidden.
							if (WWWManager.IsNeedBackToTitleOrCoopTop(error))
							{
								DialogManager.Instance.ShowMpErrorDialog(error, () =>
								{
									RecoverData(false, false);
								},
								true);
							}
							break;
					}
				}
			});
		});
	}

	/// <summary>
	/// セーブファイル壊れた場合
	/// </summary>
	private void ResumeFileDamageRecover(bool isMpMode)
	{
		// After the notice, server recovery runs in single-player mode.
		DialogManager.Instance.ShowSimpleDialog(StringUtility.SAVE_FILE_DAMAGE_MESSAGE, StringUtility.OK, () =>
		{
			RecoverData(false, false);
		}, false, true);
	}

	/// <summary>
	/// Menuへ
	/// </summary>
	private void GoToMenu()
	{
		SceneManager.Instance.GoToMenu(GameUtility.TabType.Home, null);
	}

	/// <summary>
	/// Tutorialへ
	/// </summary>
	private void GoToTutorial()
	{
		SceneManager.Instance.GoToTutorial(null);
	}

	/// <summary>
	/// Tutorial（ダンジョン）へ
	/// ※Breakが呼ばれないと"DO_BREAK"無効の為ココで呼ぶ
	/// </summary>
	private void GoToTutorialDungeon()
	{
		//配置データが取れない場合に処理が終了しなかった為、エラー処理を追加
		if (!GamePlayManager.Instance.BreakDungeon(GameUtility.TutorialDungeon, 2000002, false, false,1))
		{
			// When BreakDungeon fails, the user is sent back to the title scene instead of being
			// left in an unfinished state.
			DialogManager.Instance.ShowDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () => {
				SceneManager.Instance.GoToTitle(null);// タイトルに強制戻される
			}, false, 0);
			return;
		}

		GoToGame(false, false);
	}

	private void ShowLoadDialog(string message, bool withAnimation = false)
	{
		// Loading dialogs shown through this helper all pass the same fixed flags; only the
		// message and the animation vary.
		DialogManager.Instance.ShowLoadingDialog(message, false, withAnimation, true);
	}

	private void ShowAssetDownloadDialog(int assetNum, System.Action download)
	{
		DialogManager.Instance.ShowAssetDownloadDialog(assetNum, download, false, false);
	}

	private void ShowErrorDialog(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// Hides a dialog that is already showing and opens the error dialog in Hide's
		// continuation; with nothing showing, the error dialog opens directly.
		Action<Action> hideAction = DialogManager.Instance.IsShowDialog ?
			new Action<Action>(DialogManager.Instance.Hide) : null;

		// RegistStop gets its own dialog; every other code gets the general retry dialog.
		if (errorCode == WWW_ERROR_CODE.RegistStop)
		{
			ShowErrorDialogWrap(hideAction, () =>
			{
				ShowNewAccountStopDialogExec(errorCode);
			});
		}
		else
		{
			ShowErrorDialogWrap(hideAction, () =>
			{
				ShowErrorDialogExec(errorCode);
			});
		}
	}

	private void ShowErrorDialogWrap(Action<Action> hideAction, Action inAction)
	{
		// Hide takes the next action as its continuation, so the error dialog appears only after
		// the hide finishes.
		if (hideAction != null)
		{
			hideAction(inAction);
		}
		else
		{
			ActionUtility.SafeInvoke(inAction);
		}
	}

	/// <summary>
	/// Recoverdata のエラーダイアログ
	/// </summary>
	/// <param name="rCode"></param>
	/// <param name="errorCode"></param>
	private void ShowRecoverDataErrorDialog(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// Closing the error continues the flow as a successful recovery would.
		DialogManager.Instance.Hide(() =>
		{
			DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
			{
				RecoverDataSuccessAction();
			}, true);
		});
	}

	private void ShowNewAccountStopDialogExec(WWW_ERROR_CODE errorCode)
	{
		DialogManager.Instance.ShowRetryDialog(
			StringUtility.Dialogs.RegisterTempStopDialog.TITLE,
			StringUtility.Dialogs.RegisterTempStopDialog.LABEL,
			errorCode, () =>
			{
				Retry();
			}, () =>
			{
				// Cancel clears the queued operations so that nothing stale is retried later.
				WWWManager.Instance.Clear();
			},
			false
		);
	}

	private void ShowErrorDialogExec(WWW_ERROR_CODE errorCode, System.Action retryAction = null)
	{
		DialogManager.Instance.ShowRetryDialog(
			StringUtility.ERROR_COMMUNICATION_TITLE,
			StringUtility.COMMUNICATION_GO_RETRY,
			errorCode,
			() =>
			{
				// Without a retry action the stage is re-run through restState.
				if (retryAction == null) Retry();
				else retryAction();
			}, () =>
			{
				// Cancel drops the queued operations and leaves the chain stopped.
				WWWManager.Instance.Clear();
			},
			false
		);
	}

	private void Retry()
	{
		// Same order as RestState: for example, restState RecoverData (7) calls RecoverData(true),
		// which reuses isMpRecoverData.
		RetryAction[] retryActions = new RetryAction[]
		{
			Register,
			LoginExec,
			RecErrorLog,
			SetUserInfo,
			LoadDataExec,
			LoadMasterDataExec,
			LoadAssetBundleExec,
			RecoverData,
			GetMdCodeLoginExec
		};

		RetryAction retryAction = retryActions[(int)restState];
		if (retryAction != null) retryAction(true);
	}

	#region Developper
	/// <summary>
	/// アセットバンドル全量を入手
	/// </summary>
	private void AllAssetDownload()
	{
		// Stops when a needed cache clear fails, as in LoginExec.
		if (!ReLoadAsset())
		{
			return;
		}

		// Clearing the cache asks for confirmation and reports success only when CleanCache
		// returns true.
		Action cleanTask = () =>
		{
			//確認文挟む
			DialogManager.Instance.ShowYesNoDialog(StringUtility.Title.AssetBundle.CACHE_CLEAR, StringUtility.Title.AssetBundle.CACHE_CLEAR_MESSAGE,
				StringUtility.YES, StringUtility.NO,
				() =>
				{
					if (CleanCache())
					{
						DialogManager.Instance.ShowSimpleDialog(StringUtility.Title.AssetBundle.SUCCESS_CACHE_CLEAR, StringUtility.OK, null, false, true);
					}
				}, null, false, 0);
		};

		// Fetches the asset list first; the queued bundle count decides the message and whether to
		// download.
		Action downloadTask = () =>
		{
			//アセットバンドル一覧の取得
			MasterManager.Instance.SetAllAssetDownload((rCode, errorCode) =>
			{
				if (rCode == WWW_RESULT.Success)
				{
					int assetNum = WWWManager.Instance.AssetBundleCount;

					if (assetNum < 1)
					{
						DialogManager.Instance.ShowSimpleDialog(StringUtility.Title.AssetBundle.DO_DOWNLOAD_NO_MESSAGE, StringUtility.YES, null, false, true);
						return;
					}

					// Rounds up to batches of 120. For example, 250 assets give 2 full batches
					// with 10 left over, so the message shows 3.
					int counter = assetNum / 120;
					if (assetNum % 120 > 0)
					{
						counter++;
					}

					if (counter < 1)
					{
						counter = 1;
					}

					DialogManager.Instance.ShowYesNoDialog(StringUtility.Title.AssetBundle.DOWNLOAD_TITLE, string.Format(StringUtility.Title.AssetBundle.DO_DOWNLOAD_MESSAGE, counter),
						StringUtility.YES, StringUtility.NO,
						() =>
						{
							MasterManager.Instance.AllAssetDownload((r, error) =>
							{
								if (r == WWW_RESULT.Success)
								{
									DialogManager.Instance.ShowSimpleDialog(StringUtility.SUCCESS_ACTION, StringUtility.OK, null, false, true);
								}
								else
								{
									DialogManager.Instance.ShowWWWDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, StringUtility.OK, null, false, error);
								}
							});
						}, () =>
						{
							// Declining clears the queued asset list.
							WWWManager.Instance.Clear();
						}, true, 0);
				}
				else
				{
					WWWManager.Instance.Clear();
					DialogManager.Instance.ShowWWWDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, StringUtility.OK, null, false, errorCode);
				}
			});
		};

		// Offers the clear and download tasks from a single dialog.
		DialogManager.Instance.ShowRecoveryAssetDataDialog(StringUtility.NO, StringUtility.Title.AssetBundle.CACHE_CLEAR, StringUtility.Title.AssetBundle.DOWNLOAD, true, true, true, null, cleanTask, downloadTask, true);
	}

	/// <summary>
	/// Transfer のダイアログ
	/// </summary>
	private void TransferMessage(int index)
	{
		// After the notice, the user ID dialog opens.
		DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_NOTICE, StringUtility.YES, ShowInputIdDialog, true, true);
	}

	private void ShowInputIdDialog()
	{
		DialogManager.Instance.ShowInputIdDialog(StringUtility.DIALOG_TRANSFER_ID_TITLE, StringUtility.DIALOG_TRANSFER_ID_EXPLAIN,
			StringUtility.OK, StringUtility.BACK,
			(userId) =>
			{
				// A non-numeric ID shows the invalid-ID message; a numeric ID is passed through
				// UserIdDecode before use.
				int user_id = 0;
				if (int.TryParse(userId, out user_id))
				{
					user_id = GameUtility.UserIdDecode(user_id);

					//移行コード入力
					DialogManager.Instance.ShowInputMdCodeDialog((mdCode) =>
					{
						// attempt is declared null first so that the lambda can call itself from
						// the retry dialog.
						Action<bool> attempt = null;
						attempt = (retry) =>
						{
							//通信中
							DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING,true,false,false);

							// The retry flag is passed on, so a second attempt tells the request
							// it is a retry.
							MenuManager.Instance.RequestCertifyMdCode(user_id, mdCode,
								//CertifyMdCode返戻
								(res) =>
								{
									try
									{
										// On success the user confirms the source account's name,
										// level and mstone before the move.
										DialogManager.Instance.Hide(() =>
										{
											//ユーザ名確認
											string confirmMsg = string.Format(StringUtility.DIALOG_TRANSFER_CONFIRM, res.name, res.lv, res.mstone);
											DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_TRANSFER_CONFIRM_TITLE, confirmMsg,
												StringUtility.DIALOG_TRANSFER_CONFIRM_YES, StringUtility.BACK,
												() =>
												{
													MoveDevice(user_id, mdCode, res.hash);
												}, null, true, 0);
										});
									}
									catch (Exception exc)
									{
										// Exceptions raised while building the dialogs are written
										// to the error log instead of being thrown further.
										SaveManager.Instance.SaveErrorLog(TAG, "MoveDevice(S) Exception:" + exc + "\nStackTrace: " + exc.StackTrace, WWW_ERROR_CODE.SystemException);
									}
								},
								//エラー
								(errorCode) =>
								{
									try
									{
										DialogManager.Instance.Hide(() =>
										{
											//UserID, 移行コード, hash → 指定ユーザー、指定コードが無い
											if (errorCode == WWW_ERROR_CODE.NotUserData ||
												errorCode == WWW_ERROR_CODE.MdCodeNotFound)
											{
												// Unknown user, unknown code, a used code and an
												// expired code each clear the queue and show their
												// message; other errors offer a retry.
												WWWManager.Instance.Clear();
												DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_FAILURE, StringUtility.YES, null, true, true);
											}
											//移行コード使用済
											else if (errorCode == WWW_ERROR_CODE.MdCodeAlreadyUsed)
											{
												WWWManager.Instance.Clear();
												DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_ALREADY_USED, StringUtility.YES, null, true, true);
											}
											//移行コード期限切れ
											else if (errorCode == WWW_ERROR_CODE.MdCodeExpired)
											{
												WWWManager.Instance.Clear();
												DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_EXPIRED, StringUtility.YES, null, true, true);
											}
											else
											{
												DialogManager.Instance.ShowRetryDialog(
													StringUtility.ERROR_COMMUNICATION_TITLE,
													StringUtility.COMMUNICATION_RETRY,
													errorCode,
													() =>
													{
														attempt(true);
													},
													true
												);
											}
										});
									}
									catch (Exception exc)
									{
										SaveManager.Instance.SaveErrorLog(TAG, "MoveDevice(F) Exception:" + exc + "\nStackTrace: " + exc.StackTrace, WWW_ERROR_CODE.SystemException);
									}
								}, retry);
						};
						// Starts the first attempt with retry set to false.
						attempt(false);
					}, ShowInputIdDialog);
				}
				else
				{
					//IDの形式不正時のダイアログ
					DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_INVALID_USER_ID, StringUtility.YES, null, true, true);
				}
			}, null, true);
	}

	/// <summary>
	/// 端末移行
	/// </summary>
	/// <param name="userId">移行元ユーザID</param>
	/// <param name="mCode">移行コード</param>
	/// <param name="hash">移行時User hash</param>
	private void MoveDevice(int userId, string mCode, string hash)
	{
		// Same recursive retry pattern as the code-entry step.
		Action<bool> attempt = null;
		attempt = (retry) =>
		{
			//通信中
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DATA_TRANSFERING, true, false, false);


			MenuManager.Instance.RequestMoveDevice(userId, mCode, hash, (res) =>
			{
				// On success the backup is imported and the flags are set so that the next start
				// restores explore data and skips the new-user info screen; the only way forward
				// is the restart dialog, which quits the app.
				GameUtility.ImportTransferBackup(res);
				SaveManager.Instance.SaveRestoreExplore(true);

				//端末移行が行われた場合、ユーザー情報画面(3.1)の確認を行わない
				SaveManager.Instance.SaveIgnoreNewUserInfo(true);

				DialogManager.Instance.Hide(() =>
					{
						//ゲーム再起動ダイアログ
						DialogManager.Instance.ShowURLDialog(
							StringUtility.DIALOG_TRANSFER_CONFIRM_TITLE,
							StringUtility.DIALOG_TRANSFER_DONE,
							StringUtility.REBOOT_URL_MESSAGE,
							GameUtility.REBOOT_URL,
							StringUtility.YES,
							() =>
							{
								Application.Quit();
							},
							true);
					});
			}, (errorCode) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					//移行先でMdCodeが取れていない
					if (errorCode == WWW_ERROR_CODE.MdCodeAlreadyUsed)
					{
						// These three codes end the transfer with a message after clearing the
						// queue; any other code offers a retry.
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_ALREADY_USED, StringUtility.YES, null, true, true);
					}
					//移行開始時点でt_user_transfer.user_hash = 0（未整備）
					else if (errorCode == WWW_ERROR_CODE.MdCodeHashExpired)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_HASH_EXPIRED, StringUtility.YES, null, true, true);
					}
					//現端末に登録済みのデータあり
					else if (errorCode == WWW_ERROR_CODE.AddedUserData)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_UIID_ALREADY_REGISTERED, StringUtility.YES, null, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							() =>
							{
								attempt(true);
							},
							true
						);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	private void RestoreExploreData(Action whenEnd)
	{
		// Without the restore flag, whenEnd runs at once with no request.
		bool doRestore = SaveManager.Instance.LoadRestoreExplore();
		if (!doRestore)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		Action<bool> attempt = null;
		// On success the explore data is loaded and whenEnd runs once the loading dialog is
		// hidden; errors offer a retry that calls attempt again.
		attempt = (retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.EXPLORE_DATA_TRANSFERING, false, false, false);

			MenuManager.Instance.RestoreExplore((res) =>
			{
				MenuManager.Instance.LoadExplore();

				DialogManager.Instance.Hide(whenEnd);
			}, (errorCode) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						StringUtility.COMMUNICATION_RETRY,
						errorCode,
						() =>
						{
							attempt(true);
						},
						true
					);
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// CodeIssue のダイアログ
	/// </summary>
	/// <param name="index"></param>
	private void CodeIssueMessage(int index)
	{
		// On Yes, logs in before requesting a transfer code.
		DialogManager.Instance.ShowYesNoDialog(StringUtility.CONFIRM, StringUtility.DIALOG_TRANSFER_TRANS_CODE_CONFIRM,
			StringUtility.YES, StringUtility.NO,
			() =>
			{
				GetMdCodeLoginExec(false);
			}, null, false, 0
		);
	}

	private void RequestGetMdCode()
	{
		Action<bool> attempt = null;
		// Sends the exported backup and shows the issued code; an already-issued code gets its own
		// message, and other errors offer a retry.
		attempt = (retry) =>
		{
			//通信中
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

			//移行コード要求
			MenuManager.Instance.RequestGetMdCode(GameUtility.ExportTransferBackup(),
				(res) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						//移行コード発行完了ダイアログ
						string msg = string.Format(StringUtility.DIALOG_TRANSFER_TRANS_CODE_ISSUED2, res.mCode);
						DialogManager.Instance.ShowSimpleDialog(msg, StringUtility.YES, null, false, true);
					});
				},
				(errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						if (errorCode == WWW_ERROR_CODE.MdCodeAlreadyIssued)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED, StringUtility.YES, null, false, true);
						}
						else
						{
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() =>
								{
									attempt(true);
								},
								null,
								true
							);
						}
					});
				}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// 移行コード発行のログイン処理
	/// </summary>
	private void GetMdCodeLoginExec(bool retry)
	{
		// Uses its own stage so that Complete and Retry route to GetMdCodeLoginComplete and back
		// here.
		ShowLoadDialog(StringUtility.LOGIN, false);
		restState = RestState.GetMdCodeLogin;

		var manager = WWWManager.Instance;

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			manager.StartLogin(this);
		}
	}

	private void GetMdCodeLoginComplete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			// The transfer code is requested only after a successful login.
			DialogManager.Instance.Hide(() =>
			{
				RequestGetMdCode();
			});
		}
		else if (errorCode == WWW_ERROR_CODE.NotUserData)
		{
			// NotUserData means the device has no registered account, so the queue is cleared and
			// a message shown instead of a retry.
			WWWManager.Instance.Clear();
			DialogManager.Instance.Hide(() =>
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_TRANSFER_TRANS_CODE_NOT_REGISTERD, StringUtility.YES, null, false, true);
			});
		}
		else
		{
			ShowErrorDialog(rCode, errorCode);
		}
	}
	#endregion

	#region Developper

	#region バナー
	private void SetBannerQue()
	{
		// Queues every banner whose start and end times enclose the current time and whose dwDay
		// matches the current week day; it runs each time the queue empties, so banners starting
		// or ending are picked up on the next cycle.
		for (int i = 0; i < bannerList.Count; i++)
		{
			BannerModel model = bannerList[i];
			if (model.BeginAt < DateTime.Now && model.EndAt > DateTime.Now && GameUtility.IsTargetWeek(model.dwDay))
			{
				model.timer = 0;        // quequに入る毎に初期化
				bannerQue.Enqueue(model);
			}
		}

		// Any queued banner slides the banner in and gets the shared texture; an empty queue
		// slides it out.
		if (bannerQue.Count > 0)
		{
			StartBannnerAnimation(true);

			bannerQue.Peek().SetTexture((Texture2D)bannerObj.GetComponent<Renderer>().material.mainTexture);
		}
		else
		{
			StartBannnerAnimation(false);
		}


	}

	private void StartBannnerAnimation(bool enable)
	{
		if (enable)
		{
			// Already shown: no restart, so refills during the loop do not replay the slide.
			if (isBannerShowed)
			{
				return;
			}

			isBannerShowed = true;
			bannerAnimationTimer = 0f;

			isBannerShowAnimation = true;
			bannerObj.SetActive(true);
		}
		else
		{
			// Already hidden: nothing to animate.
			if (!isBannerShowed)
			{
				return;
			}

			isBannerShowed = false;
			bannerAnimationTimer = 0f;

			// bannerObj stays active until BannerAnimation finishes the hide.
			isBannerHideAnimation = true;
		}
	}

	/// <summary>
	/// サーバーに送るフラグの取得
	/// </summary>
	private IEnumerator LoadRalnebexFlag()
	{
		// Fetches a text value and parses it into Od.sendFlag; text that is not an integer gives
		// 0, and a network error leaves the value unchanged.
		WWW www = new WWW(WWWManager.Instance.RalnebexURL);
		yield return www;

		if (www == null || !string.IsNullOrEmpty(www.error))
		{
			if (www != null)
			{
				www.Dispose();
			}
			yield break;
		}

		if (www != null && !string.IsNullOrEmpty(www.text))
		{
			if (!int.TryParse(www.text, out Od.sendFlag))
			{
				Od.sendFlag = 0;
			}
		}

		if (www != null)
		{
			www.Dispose();
		}
	}

	private IEnumerator LoadBannerData()
	{
		// Downloads the banner list, then each banner image in turn.
		WWW www = new WWW(WWWManager.Instance.BannerURL);
		yield return www;

		if (www == null || !string.IsNullOrEmpty(www.error))
		{
			if (www != null)
			{
				www.Dispose();
			}
			yield break;
		}

		// Wraps the response in an object under the key vals for the deserializer and turns
		// escaped quotes into plain ones, for example [{...}] becomes {"vals":[{...}]}.
		string json = "{\"vals\":" + www.text.Replace("\\\"", "\"") /* エスケープシーケンスのダブルクォートをクォーテーションにする */  + "}";


		WWWBannerModel bannerModel = JSONSerializer.Deserialize<WWWBannerModel>(json, false);
		// A list that cannot be read leaves bannerList empty, so no banner is ever shown.
		if (bannerModel == null || bannerModel.vals == null)
		{
			www.Dispose();
			yield break;
		}

		for (int i = 0; i < bannerModel.vals.Length; i++)
		{
			BannerModel model = bannerModel.vals[i];
			// Images are fetched one at a time; only those without an error are kept, each model
			// keeping its own request.
			WWW w = new WWW(model.img);
			yield return w;

			if (w != null && w.error == null)
			{
				model.www = w;
				bannerList.Add(model);
			}
		}

		// Fills the queue as soon as the list is ready instead of waiting for Update.
		SetBannerQue();

		if (www != null) { www.Dispose(); }
	}

	private void BannerMessage(int index)
	{
		// Acts on the banner at the head of the queue, the one on screen.
		if (bannerQue.Count > 0)
		{
			string url = bannerQue.Peek().url;
			// A URL holding opennative= always opens in the native browser; otherwise https URLs
			// open in the in-app web view and all others in the native browser.
			if (url.IndexOf("opennative=") >= 0)
			{
				DialogManager.Instance.ShowNativeBrowser(url);
			}
			else
			{
				if (url.StartsWith("https"))
				{
					DialogManager.Instance.ShowWebView(url);
				}
				else
				{
					DialogManager.Instance.ShowNativeBrowser(url);
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// データを復帰させる。
	/// </summary>
	private void RecoveryData()
	{
		// Any index above zero asks for confirmation. On success the options and menu cache are
		// reset and the restore flags are set before the restart dialog; on failure only a failure
		// dialog is shown.
		DialogManager.Instance.ShowRecoveryDataDialog((index) =>
		{
			DialogManager.Instance.Hide(() =>
			{
				if (index > 0)
				{
					DialogManager.Instance.ShowYesNoDialog(StringUtility.RECOVERY_DATA_CONFIRM_TITLE, StringUtility.RECOVERY_DATA_CONFIRM_MESSAGE, StringUtility.YES, StringUtility.NO,
						() =>
						{
							if (SaveManager.Instance.RecoveryData())
							{
								GameManager.Instance.ResetOption();
								SoundManager.Instance.ResetOption();
								GamePlayManager.Instance.ResetOption();
								MenuManager.Instance.ClearCache(true);
								SaveManager.Instance.SaveRestoreExplore(true);
								//ユーザー情報登録可能状態にする場合は双方必要
								SaveManager.Instance.SaveIgnoreNewUserInfo(true);
								DialogManager.Instance.ShowURLDialog(
									StringUtility.RECOVERY_DATA_CONFIRM_TITLE,
									StringUtility.RECOVERY_DATA_RESULT_SUCCESS,
									StringUtility.REBOOT_URL_MESSAGE,
									GameUtility.REBOOT_URL,
									StringUtility.OK,
									null,
									true);
							}
							else
							{
								DialogManager.Instance.ShowURLDialog(
									StringUtility.RECOVERY_DATA_CONFIRM_TITLE,
									StringUtility.RECOVERY_DATA_RESULT_FAILED,
									StringUtility.REBOOT_URL_MESSAGE,
									GameUtility.REBOOT_URL,
									StringUtility.OK,
									null,
									true);
							}
						}, null, true, 0);
				}
			});
		}, true);
	}

	/// <summary>
	/// Google関連
	/// </summary>
	/// <param name="index"></param>
	private void GoogleMessage(int index)
	{
		// Index 0 signs in, 1 shows achievements and 2 shows the leaderboard; other values do
		// nothing.
		switch (index)
		{
			case 0:
				GooglePlayGamesManager.Instance.SignIn();
				break;
			case 1:
				GooglePlayGamesManager.Instance.ShowAchievements();
				break;
			case 2:
				GooglePlayGamesManager.Instance.ShowLeaderboard();
				break;
		}
	}

	private void RestartLogin()
	{
		Reset();
		// Reset and the cancel run before LoginExec, so the restarted chain starts from Register
		// with no old operations left in the queue.
		WWWManager.Instance.CancelOperations(false);
		LoginExec();
	}
	#endregion
}

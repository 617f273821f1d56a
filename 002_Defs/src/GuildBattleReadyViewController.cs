/*
 * Shows the guild defence battle (GVM) screen: boss name, level, HP gauge, countdown or time
 * limit, combo and overkill info, and buttons for party setup, log and rewards. Initialize hides
 * the windows and runs MenuManager's GVM notification check. It then fetches the battle through
 * RequestGvmGetBattle, stores it in gvmBattle, and applies it with Refresh and RefreshWindow
 * before sliding the windows in. Once the view is idle, Update re-checks the state every frame
 * against server time. It sends the player to the Guild tab when the finished state flips. It
 * slides the windows out and back in when the ready state flips. Otherwise it re-runs Refresh so
 * the timers stay current. The disposed flag, set by Finish, stops a late notification callback
 * from fetching after the view has closed.
 */
using System;
using UnityEngine;

public class GuildBattleReadyViewController : UIViewController, IAnimationReceiver
{
	/** タグ */
	private const string TAG = "GuildBattleReadyViewController";
	/** 成長位置1 */
	private const int GROW_UP_THRESHELD1 = 15;
	/** 成長位置2 */
	private const int GROW_UP_THRESHELD2 = 30;

	/** ヘッダープレハブ */
	public GameObject headerPrefab;
	/** ヘッダー */
	private ContentsHeaderViewController headerView;

	/** 対象外Window */
	public GameObject[] slideObjs;
	/** 期間内ウィンドウ */
	public GameObject[] inTermObjs;
	/** 期間外ウィンドウ */
	public GameObject[] outTermObjs;

	/** ボス名 */
	public GameObject bossNameRoot;
	/** ボス名ラベル */
	public GameObject bossNameLabelObj;
	private UIShadowTextController bossNameLabel;
	/** ボスレベルラベル */
	public GameObject bossLevelLabelObj;
	private UIShadowTextController bossLevelLabel;
	/** 時間制限 */
	public GameObject timeLimitRoot;
	/** 時間制限 */
	public GameObject timeLimitLabelObj;
	private UIShadowTextController timeLimitLabel;
	/** 集計期間 */
	public GameObject periodLabelObj;
	private UIShadowTextController periodLabel;
	/** HPゲージ */
	public GameObject hpGaugeObj;
	private MenuGaugeController hpGauge;
	/** ユニット詳細 */
	public GameObject unitLargeObj;
	/// <summary>
	/// Shows the boss artwork that SetAssetBundleUnitData sets once the unit asset bundle has
	/// loaded.
	/// </summary>
	private tk2dSprite unitLarge;
	/** チャレンジボタン */
	public GameObject battleButtonObj;
	private tk2dUIButton battleButton;
	/** ログボタン */
	public GameObject logButtonObj;
	private tk2dUIButton logButton;

	/** パーティー編成プレハブ */
	public GameObject guildMemberSelectPrefab;
	/** 報酬リストプレハブ */
	public GameObject gvmRewardListPrefab;

	/** ウィンドウ攻撃情報（左上） */
	public GameObject information1;
	private UIShadowTextController information1Label;
	/** ウィンドウ攻撃情報（右上） */
	public GameObject information2;
	private UIShadowTextController information2Label;

	/// <summary>
	/// GVMから取得したデータ
	/// </summary>
	private GvmGetBattleResultModel gvmBattle = null;

    /** 初期化済みフラグ */
    private bool isInitialized = false;
	/** スライドアニメーションコントローラー */
	private UISlideAnimController mSlideAnimController;
	/** アセットバンドルヘルパー */
	private AssetBundleHelper assetHelper;
	/** ユニットファクトリー */
	private UnitFactory unitFactory;
	/** ユニットID */
	private int unitId;
	/** ユニットモデル */
	private GameUnitModel unitModel = null;

	/// <summary>
	/// ギルド防衛戦期間かどうか
	/// </summary>
	private bool isGvmPeriod;
	/// <summary>
	/// ギルド防衛戦期間（討伐開始準備期間中）かどうか
	/// </summary>
	private bool isGvmReady;
	/// <summary>
	/// ギルド防衛戦期間（討伐終了期間中）かどうか
	/// </summary>
	private bool isGvmFinished;

	/// <summary>
	/// Holds the button text meshes that Start fills with localized strings.
	/// </summary>
	[SerializeField] private TextLabel textLabel;

	/// <summary>
	/// Starts true and is true again after Finish. It is false only between Initialize and Finish,
	/// and the notification callback checks it before fetching.
	/// </summary>
	private bool disposed = true;

    /// <summary>
    /// Caches components and creates the asset helper on this object. The second info window starts
    /// hidden until Refresh has combo and overkill data to show.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		bossNameLabel = bossNameLabelObj.GetComponent<UIShadowTextController>();
		bossLevelLabel = bossLevelLabelObj.GetComponent<UIShadowTextController>();
		timeLimitLabel = timeLimitLabelObj.GetComponent<UIShadowTextController>();
		periodLabel = periodLabelObj.GetComponent<UIShadowTextController>();
		information1Label = information1.GetComponentInChildren<UIShadowTextController>();
		information2Label = information2.GetComponentInChildren<UIShadowTextController>();
		hpGauge = hpGaugeObj.GetComponent<MenuGaugeController>();
		unitLarge = unitLargeObj.GetComponent<tk2dSprite>();
		battleButton = battleButtonObj.GetComponent<tk2dUIButton>();
		logButton = logButtonObj.GetComponent<tk2dUIButton>();

		assetHelper = AssetBundleHelper.Create(gameObject);
		unitFactory = UnitFactory.Instance;

		UnityUtility.Deactive(information2);
	}
    
    protected override void Start()
    {
        base.Start();
        textLabel.Setup();
    }


	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
        // Sets the flag before building the header and giving slideObjs to the slide controller as
        // the cells it animates.
        isInitialized = true;
		CreateHeader();

		mSlideAnimController.SetCell(slideObjs);
	}

	protected override void Update()
	{
		// Nothing is checked while animating, while a dialog is open, during loading, or before
		// the first fetch succeeds. Because the refresh dialogs below stay open, these guards keep
		// them from reopening every frame.
		if (IsAnimation()) {
			return;
		}
		if (mSlideAnimController.Playing) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		if (WWWManager.Instance.IsLoading) {
			return;
		}
		if (gvmBattle == null) {
			return;
		}

		var now = WWWManager.Instance.Now;
		// isGvmFinished holds the value from the last Refresh. A change means the battle ended or
		// restarted, so the player is sent back to the Guild tab instead of refreshing in place.
		if (isGvmFinished != IsGvmFinished(gvmBattle, now)) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.GVM_REFRESHED, StringUtility.YES, () => {
				GameManager.Instance.GoToTab(GameUtility.TabType.Guild);
			}, true, true);
			return;
		}

		// unitModel stays null while Refresh has only taken its no-boss branch. If the period has
		// since started, the screen is stale and the player is sent back.
		if (unitModel == null) {
			if (gvmBattle.IsGvmNow(now)) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GVM_REFRESHED, StringUtility.YES, () => {
					GameManager.Instance.GoToTab(GameUtility.TabType.Guild);
				}, true, true);
			}
			return;
		}
		// Refresh inside the callback updates isGvmReady before RefreshWindow reads it, so the
		// windows switch to the new state while hidden.
		if (isGvmReady != gvmBattle.IsGvmReady(now)) {
			mSlideAnimController.Hide(0, true, delegate() {
				Refresh(gvmBattle);
				RefreshWindow(isGvmReady);
				mSlideAnimController.Show(0, true, null);
			});
			return;
		}

		// Re-running every frame keeps the countdown and combo timers current.
		Refresh(gvmBattle);
	}

	/// <summary>
	/// Treats missing data as not finished.
	/// </summary>
	private bool IsGvmFinished(GvmGetBattleResultModel _gvmBattle, DateTime now) {
		if (_gvmBattle == null) {
			return false;
		}
		return _gvmBattle.IsGvmFinished(now);
	}

	private void CreateHeader()
    {
		GameObject headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_mtb", false, null, null, null);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}
	/// <summary>
	/// 初期化時の処理
	/// </summary>
	/// <param name="arg"></param>
	/// <param name="animated"></param>
	protected override void Initialize(int arg, bool animated)
	{
        // Init runs on the first call only. disposed is cleared so the notification callback can
        // proceed, and the windows are hidden at once so they slide in after the data arrives.
        base.Initialize(arg, animated);
		if (!isInitialized)
		{
			Init();
		}
		disposed = false;
		mSlideAnimController.Hide(0, false, null);

		// On a fetch failure the show animation is finished and the view is popped. On success the
		// mission check runs only after the slide-in.
		MenuManager.Instance.CheckGvmNotification (() => {
			// 処理が残っていたら離脱
			if (disposed) {
				return;
			}
			RequestGvmGetBattle((GvmGetBattleResultModel res) => {
				// 共通ヘッダを表示する
				headerView.Show(animated, null);
				// オプション情報を更新
				Refresh(res);
				// Window更新
				RefreshWindow(isGvmReady);

				// 初期設定
				mSlideAnimController.Show(0, animated, () => {
					// 終わったらMission情報を更新
					MenuManager.Instance.CheckMissionUpdated (FinishShowAnimation);
				});
			}, () => {
				FinishShowAnimation();
                navigation.PopViewController(true);
            });
		}, true, true);
	}

	/// <summary>
	/// 終了時の処理
	/// </summary>
	/// <param name="animated"></param>
	protected override void Finish(bool animated)
	{
        base.Finish(animated);
        // Before Init has run there is no header or slide cell set, so Finish returns early.
        if (!isInitialized) {
            return;
        }
		// Marks the view closed so a pending notification callback does not start a fetch.
		disposed = true;
		if (headerView != null) {
			//ヘッダを非表示にする
			headerView.Hide(animated, null);
		}

		mSlideAnimController.Hide(0, animated, FinishHideAnimation);

		// Closes any open dialog, matching the requested animation, and stops pending asset loads.
		if (DialogManager.Instance.IsShowDialog) {
			if (animated) {
				DialogManager.Instance.Hide(null);
			}
			else {
				DialogManager.Instance.HideNoAnimated(null);
			}
		}

		if (assetHelper != null) {
			assetHelper.Stop();
		}
	}

	/// <summary>
	/// アニメーション完了時の処理
	/// </summary>
	/// <param name="ctrl"></param>
	/// <param name="tag"></param>
    public void ReceiveMessage(AnimationController ctrl, string tag)
    {
	}

	/// <summary>
	/// パーティー編成が押されたとき
	/// </summary>
	/// <param name="arg"></param>
	private void ReadyMessage(int arg) {
		if (IsAnimation()) {
			return;
		}

		GameObject prefab = Instantiate(guildMemberSelectPrefab) as GameObject;
		GuildMemberSelectViewController controller = prefab.GetComponent<GuildMemberSelectViewController>();
		navigation.PushViewController (controller, Vector3.zero, true);
	}

	/// <summary>
	/// ログ閲覧が押されたとき
	/// </summary>
	/// <param name="arg"></param>
	private void LogMessage(int arg) {
		if (IsAnimation()) {
			return;
		}

		// The second argument is true when the battle period is not running, as last computed by
		// Refresh.
		DialogManager.Instance.ShowGvmLogDialog(1, !isGvmPeriod);
	}

	/// <summary>
	/// 報酬確認が押されたとき
	/// </summary>
	/// <param name="arg"></param>
	private void RewardMessage(int arg) {
		if (IsAnimation()) {
			return;
		}

		GameObject prefab = Instantiate(gvmRewardListPrefab) as GameObject;
		UIViewController controller = prefab.GetComponent<UIViewController>();
		navigation.PushViewController(controller, Vector3.zero, true, null);
	}

	/// <summary>
	/// オプション情報の表示を更新する
	/// </summary>
	/// <param name="model"></param>
	private void Refresh(GvmGetBattleResultModel model) {
		// All three state flags are recomputed from server time each call and are read later by
		// Update and the button handlers.
		var now = WWWManager.Instance.Now;
		isGvmPeriod = model.IsGvmNow(now);
		isGvmReady = model.IsGvmReady(now);
		isGvmFinished = model.IsGvmFinished(now);

		// && binds tighter than ||, so boss info is hidden when there is no monster, or when
		// outside the period with no previous data. For example, outside the period with previous
		// data and a monster, the boss branch runs.
		if (!isGvmPeriod && !model.HasPreviousData(now) || !model.HasMonster) {
			// Boss情報のないとき
			bossNameRoot.SetActive(false);
			timeLimitRoot.SetActive(false);
			information1.SetActive(true);
			information1Label.Text = StringUtility.GVM_DATA_NOT_FOUND;
			UnityUtility.Deactive(information2);
			hpGauge.SetValue(0.0f);
			battleButton.Disable = true;
			return;
		}

		bossNameRoot.SetActive(true);

		var monsterModel = model.GetCurrentMonster();
		// The unit model and boss name are rebuilt only when the monster id or level changes, so
		// per-frame calls skip the master lookup. The HP maximum comes from the master's eHpMax.
		if (unitModel == null || unitModel.Id != monsterModel.id || unitModel.Lv != model.monLv) {
			var unit = MasterManager.Instance.GetUnit(monsterModel.id);
			unitModel = new GameUnitModel(
				monsterModel.id,
			0, // no use
			monsterModel.lv,
			monsterModel.badges,
			BadgeUtility.CreateEquipBadges(monsterModel.badges),
			unit.eHpMax,
			0); // no use
			bossNameLabel.Text = unit.name;
		}
		bossLevelLabel.Text = "Lv" + monsterModel.lv;

		// Before the period starts, the label counts down to BeginAt. During the period it shows
		// the time left until EndAt. The period label shows both dates as month and day.
		if (isGvmReady) {
			// GVM開催中
			timeLimitRoot.SetActive(true);
			if (!isGvmPeriod) {
				timeLimitLabel.Text = string.Format(StringUtility.GVM_COUNT_DOWN_FORMAT, GameUtility.ToTimeLeftHourString(model.gvmRge.BeginAt, now));
			} else {
				timeLimitLabel.Text = string.Format(StringUtility.GVM_TIME_LIMIT_FORMAT, GameUtility.ToTimeLeftHourString(model.gvmRge.EndAt, now));
			}
			periodLabel.Text = string.Format(StringUtility.GVM_PERIOD_FORMAT,
				UnityUtility.NumString(model.gvmRge.BeginAt.Month),
				UnityUtility.NumString(model.gvmRge.BeginAt.Day),
				UnityUtility.NumString(model.gvmRge.EndAt.Month),
				UnityUtility.NumString(model.gvmRge.EndAt.Day));
			hpGauge.SetValue(model.monHp, unitModel.Hp);
			// Four cases. With both combo and overkill, combo goes in the left window and overkill
			// in the right. With only one of them, it goes in the left window. With neither, both
			// windows are hidden.
			if (gvmBattle.IsComboNow(now) && gvmBattle.OverKillCount > 0) {
				UnityUtility.Active(information1);
				information1Label.Text = string.Format(StringUtility.GVM_COMBO_FORMAT, UnityUtility.NumString(model.comboCnt), GameUtility.ToTimeLeftMinuteString(model.ComboEndAt, now));
				UnityUtility.Active(information2);
				information2Label.Text = string.Format(StringUtility.GVM_OVERKILL_FORMAT, model.OverKillCount);
			} else if (gvmBattle.IsComboNow(now)) {
				UnityUtility.Active(information1);
				information1Label.Text = string.Format(StringUtility.GVM_COMBO_FORMAT, model.comboCnt, GameUtility.ToTimeLeftMinuteString(model.ComboEndAt, now));
				UnityUtility.Deactive(information2);
			} else if (gvmBattle.OverKillCount > 0) {
				UnityUtility.Active(information1);
				information1Label.Text = string.Format(StringUtility.GVM_OVERKILL_FORMAT, model.OverKillCount);
				UnityUtility.Deactive(information2);
			} else {
				UnityUtility.Deactive(information1);
				UnityUtility.Deactive(information2);
			}
			// Battle and log are enabled only inside the period itself, not during the countdown.
			battleButton.Disable = !isGvmPeriod;
			logButton.Disable = !isGvmPeriod;
		} else {
			// GVM終了後
			timeLimitRoot.SetActive(false);
			// After the ready window has passed, the screen shows the total defeat count if it is
			// above zero, otherwise a could-not-defeat message.
			hpGauge.SetValue(model.monHp, unitModel.Hp);
			UnityUtility.Active(information1);
			if (0 < gvmBattle.totalMonCnt) {
				information1Label.Text = string.Format(StringUtility.GVM_DEFEAT_COUNT_FORMAT, UnityUtility.NumString(model.totalMonCnt));
			} else {
				information1Label.Text = StringUtility.GVM_COULDNT_DEFEAT;
			}
			UnityUtility.Deactive(information2);
		}

		// unitId starts at 0. The artwork bundle loads only when the boss id differs from the last
		// requested one.
		if (unitId != unitModel.Id) {
			// ユニットアセットロード
			unitId = unitModel.Id;
			assetHelper.LoadUnitAssetBundle(unitId, SetAssetBundleUnitData);
		}
	}

	/// <summary>
	/// GVM情報を更新し、更新されたときの処理を呼び出す
	/// </summary>
	/// <param name="whenEnd"></param>
	/// <param name="whenFailed"></param>
	private void RequestGvmGetBattle(Action<GvmGetBattleResultModel> whenEnd, Action whenFailed) {
		// attempt calls itself from the retry dialog. gvmBattle is stored before the loading
		// dialog closes, and whenEnd runs after it closes. An out-of-term error ends with
		// whenFailed; other errors offer a retry, and declining it also calls whenFailed.
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGvmGetBattle((GvmGetBattleResultModel res) => {
				gvmBattle = res;
				DialogManager.Instance.Hide(() => {
					if (whenEnd != null) {
						whenEnd(res);
					}
				});
			}, (WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					if (errorCode == WWW_ERROR_CODE.GvmOutOfTerm) {
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GVM_TERM_EMPTY, StringUtility.YES, whenFailed, true, true);
					} else {
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							() => {
								attempt(true);
							}, whenFailed);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// ユニットのアセットバンドルロード完了時の処理
	/// </summary>
	/// <param name="_unitId"></param>
	private void SetAssetBundleUnitData(int _unitId) {
		// Does nothing when no sprite collection is available. Otherwise it activates the artwork
		// object, sets the master's detail sprite and resets the colour to white.
		tk2dSpriteCollectionData collectionData = unitFactory.GetUnitDetailSprite(_unitId);
		if (collectionData != null) {
			UnitMasterModel m = MasterManager.Instance.GetUnit(_unitId);			
			if (!unitLargeObj.activeSelf) {
				unitLargeObj.SetActive(true);
			}
			unitLarge.SetSprite(collectionData, m.DetailFileName);
			unitLarge.color = Color.white;
		}
	}

	/// <summary>
	/// 管理Windowの更新時の処理
	/// </summary>
	/// <param name="_isGvmReady"></param>
	private void RefreshWindow(bool _isGvmReady) {
		// Exactly one group is visible: the in-term windows while ready, the out-term windows
		// otherwise.
		if (_isGvmReady) {
			foreach (var item in inTermObjs) {
				item.SetActive(true);
			}
			foreach (var item in outTermObjs) {
				item.SetActive(false);
			}
		} else {
			foreach (var item in inTermObjs) {
				item.SetActive(false);
			}
			foreach (var item in outTermObjs) {
				item.SetActive(true);
			}
		}
	}
    
    /// <summary>
    /// A serializable holder for the reward and log button labels, localized once in Start.
    /// </summary>
    [Serializable]
    private class TextLabel
    {
        [SerializeField] public tk2dTextMesh rewardButton;
        [SerializeField] public tk2dTextMesh logButton;

        public void Setup()
        {
            // ローカライズ対象のラベルの画言語対応.
            UnityUtility.SetText(rewardButton, StringUtility.Menu.Guild.GuildBattleReadyView.REWARD_BUTTON);
            UnityUtility.SetText(logButton, StringUtility.Menu.Guild.GuildBattleReadyView.LOG_BUTTON);
        }
    }
}

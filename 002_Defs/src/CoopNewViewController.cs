/*
 * Drives the coop mode top screen: it shows the running co-op event, or the most recent one after
 * it ends, with its boss art, name and period, and enables the auto-matching, room-code and reward
 * buttons to match. Initialize runs Refresh, which sets the labels, asks for the boss asset bundle
 * and then starts the RT data check, whose completion slides the cells in. While nothing is
 * animating, no dialog is open and no web request is loading, Update finishes any boss art load
 * that was put off and reacts when an event starts or ends. eventStatus, bossAid and
 * loadingBossAid are shared by Refresh, Update and the asset bundle callback.
 */
using UnityEngine;
using System;

/// <summary>
/// メニュートップ画面のコープモード選択画面
/// </summary>
public class CoopNewViewController : UIViewController {

	#region event status
	/// <summary>
	/// Display state chosen by Refresh: Open when an event is running now, Finished when none is
	/// running but a last event exists, None when neither exists. Update reads it to notice that an
	/// event has started or ended.
	/// </summary>
	enum EventStatus : int
	{
		None = 0,   // 開催中のイベントがない状態
		Open = 1,   // 開催中のイベントがある状態
		Finished = 2 // イベント終了直後の状態
	}
	#endregion
	
	[SerializeField]
	private GameObject[] slideObjs;

	[SerializeField]
	private UIShadowTextController bossNameLabel;
	[SerializeField]
	private UIShadowTextController noEventLabel;
	[SerializeField]
	private GameObject unitObj;
	private tk2dSprite unitSprite;
	[SerializeField]
	private UIShadowTextController eventNameLabel;
	[SerializeField]
	private UIShadowTextController eventPeriodLabel;

	[SerializeField]
	private tk2dTextMesh autoMatchingLabel;
	[SerializeField]
	private tk2dTextMesh roomCodeLabel;
	[SerializeField]
	private tk2dTextMesh rewardLabel;

	[SerializeField]
	private tk2dUIButton autoMatchingButton;
	[SerializeField]
	private tk2dUIButton roomCodeButton;
	[SerializeField]
	private tk2dUIButton rewardButton;

	[SerializeField]
	private GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	private bool isInitialized = false;

	private UISlideAnimController slideAnim;
	private AssetBundleHelper assetHelper;
	private UnitFactory unitFactory;
	/// <summary>
	/// Asset id of the boss art now shown. SetAssetBundleUnitData sets it, and while it differs
	/// from loadingBossAid, Update asks for the bundle again.
	/// </summary>
	private int bossAid = 0;
	/// <summary>
	/// Cache key (the event's boss id) and asset id of the requested boss bundle.
	/// RequestLoadUnitAssetBundle sets them, and they are read whenever the load is started.
	/// </summary>
	private int loadingCacheKey = 0;
	private int loadingBossAid = 0;
	private EventStatus eventStatus = EventStatus.None;

	//--------------------------------------------------------------------------------

	protected override void Awake()
	{
		// The slide animator must sit on this same GameObject, and its cells are the serialized
		// slideObjs.
		this.slideAnim = GetComponent<UISlideAnimController>();
		this.slideAnim.SetCell(this.slideObjs);
		this.unitSprite = this.unitObj.GetComponent<tk2dSprite>();
		this.unitFactory = UnitFactory.Instance;
	}
	//--------------------------------------------------------------------------------
	
	protected override void Start()
	{
		UnityUtility.SetText(this.autoMatchingLabel, StringUtility.Menu.Coop.AutoMatchingButton);
		UnityUtility.SetText(this.roomCodeLabel, StringUtility.Menu.Coop.RoomCodeButton);
		UnityUtility.SetText(this.rewardLabel, StringUtility.Menu.Coop.Button.Reward);
	}
	//--------------------------------------------------------------------------------

	protected override void Update()
	{
		base.Update();

		// Skips all polling while the screen is busy. The web-loading check also keeps the bundle
		// load and the event checks from starting during a request, such as the RT check that
		// Refresh starts.
		if (this.IsAnimation() ||
			this.slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog ||
			WWWManager.Instance.IsLoading) {
			return;
		}

		// アセットバンドルのロード処理
		if (this.bossAid != this.loadingBossAid) { 
			// Starts the boss bundle load that RequestLoadUnitAssetBundle put off. It is asked for
			// again on later idle frames until the callback makes bossAid equal loadingBossAid.
			this.assetHelper.LoadUnitAssetBundleByAssetId(this.loadingBossAid, this.loadingCacheKey, SetAssetBundleUnitData, false);
		}
		
		DateTime now = WWWManager.Instance.Now;
		var eventMaster = MpUtility.GetCurrentEventMaster( now );
		switch (this.eventStatus) {
		case EventStatus.None :
		case EventStatus.Finished :
			// イベントがない（終了直後を含む）状態で、新しいイベントが起動した場合は、
			// 表示内容を更新する
			if (eventMaster != null) {
				// A new event began while None or Finished was shown: slide out, Refresh with the
				// same time, then slide back in once the RT check completes.
				this.slideAnim.Hide(
					true, 
					() => this.Refresh(now,
						() => this.slideAnim.Show(true, null)
					) 
				);
			}
			break;
		case EventStatus.Open :
			// 当該イベントが終了するタイミングまで待つ
			if (eventMaster == null) {
				// The event being shown has ended, so tell the user and go back to the home root.
				// While this dialog is up, IsShowDialog makes Update return early, so the dialog
				// is not shown a second time.
				DialogManager.Instance.ShowSimpleDialog(
					StringUtility.Menu.Coop.EventFinished,
					StringUtility.YES,
					() => {

						MenuManager.Instance.GetTab().HomeBackRoot();

					},
					true,
					true
				);
			}
			break;
		}
	}
	//--------------------------------------------------------------------------------

	protected override void Initialize(int arg, bool animated)
	{
		// The header and asset helper are made once, on the first Initialize.
		if (!this.isInitialized) this.Init();
		this.headerView.Show(animated);
		// Hides the cells at once so that they only slide in after Refresh and its RT check have
		// finished.
		this.slideAnim.Hide( 0 ,false, null); 

	   	MenuManager.Instance.PlayMusic(Defs.Sound.Bgm.Menu);

		DateTime now = WWWManager.Instance.Now;
		this.Refresh(now, () => this.slideAnim.Show(animated, this.FinishShowAnimation));
	}
	//--------------------------------------------------------------------------------

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		// Before the first Initialize there is no header or asset helper to hide or stop.
		if (!this.isInitialized) return;
		// Stops any boss bundle load that is still running as the screen leaves.
		if (this.assetHelper != null) this.assetHelper.Stop();
		this.headerView.Hide(animated);
		this.slideAnim.Hide(animated, this.FinishHideAnimation);
	}
	//--------------------------------------------------------------------------------

	private void Init()
	{
		this.isInitialized = true;
		this.CreateHeader();
		this.assetHelper = AssetBundleHelper.Create(this.gameObject);
	}
	//--------------------------------------------------------------------------------

	// 受けとった日付情報から必要な情報に更新する
	// （当処理を実行するときのみWebAPIの実処理通信を行う可能性がある）
	private void Refresh(DateTime now, Action onCompleted)
	{
		// Picks the event to show: the current one if there is one, otherwise the last one that
		// ran.
		var eventMaster = MpUtility.GetCurrentEventMaster( now );
		bool needMpUpdate = false;

		if (eventMaster != null) {
			this.eventStatus = EventStatus.Open;
			// イベントが更新された場合は、mpの更新を行う状態にしておく
			needMpUpdate = eventMaster.id != MpManager.Instance.event_id;
		} else {
			// 直近に開催されていたイベントを取得する
			eventMaster = MpUtility.GetLastEventMaster( now );
			// With no current event the status is Finished if a last event exists and None if not;
			// needMpUpdate stays false in both cases.
			this.eventStatus = eventMaster != null ? EventStatus.Finished: EventStatus.None;
		}

		switch (this.eventStatus) {
		case EventStatus.None :
			this.eventStatus = EventStatus.None;
			this.unitObj.SetActive(false);
			this.noEventLabel.gameObject.SetActive(true);
			UnityUtility.SetText(this.bossNameLabel, string.Empty);
			UnityUtility.SetText(this.eventNameLabel, string.Empty);
			UnityUtility.SetText(this.eventPeriodLabel, string.Empty);
			UnityUtility.SetText(this.noEventLabel, StringUtility.Menu.Coop.NoEvent);
			// With no event at all, every button is disabled and the boss art is hidden.
			this.autoMatchingButton.Disable = true;
			this.roomCodeButton.Disable = true;
			this.rewardButton.Disable = true;
			// Zeroing both ids makes them equal, so Update won't try to load a bundle. A later
			// event with any non-zero asset id then differs from bossAid and triggers a fresh
			// request.
			this.bossAid = 0;
			this.loadingBossAid = 0;
			break;
		case EventStatus.Open :
		default :
			this.noEventLabel.gameObject.SetActive(false);
			// Open and Finished both reach here. When the current event differs from MpManager's
			// event id, the bundle load is put off and left to Update, which starts it once no web
			// request is loading.
			this.RequestLoadUnitAssetBundle(eventMaster.bossId, eventMaster.bossDetailAid, needMpUpdate); // ユニットのAssetBundleの情報を渡す
			UnityUtility.SetText(this.bossNameLabel, eventMaster.bossName);
			UnityUtility.SetText(this.eventNameLabel, string.Format(StringUtility.Menu.Coop.EventNameFormat, eventMaster.name));
			if (this.eventStatus == EventStatus.Finished) {
				UnityUtility.SetText(this.eventPeriodLabel, StringUtility.Menu.Coop.EventOutOfPeriod);
			} else {
				var beginAt = eventMaster.BeginAt;
				var endAt = eventMaster.EndAt;
				// Eight values are passed: begin month, day, hour and minute, then the same four
				// for the end. For example, a begin of 3/5 12:00 gives 3, 5, 12, 0.
				var text = string.Format(StringUtility.Menu.Coop.EventPeriodFormat, beginAt.Month, beginAt.Day, beginAt.Hour, beginAt.Minute, endAt.Month, endAt.Day, endAt.Hour, endAt.Minute);
				UnityUtility.SetText(this.eventPeriodLabel, text);
			}
			// For a finished event only the reward button stays usable; auto-matching and room
			// codes are disabled.
			this.autoMatchingButton.Disable = this.eventStatus == EventStatus.Finished;
			this.roomCodeButton.Disable = this.eventStatus == EventStatus.Finished;
			this.rewardButton.Disable = false;
			break;
		}

		// これをすることでイベント関係のRTデータを最新にしておく
		this.CheckRtData(needMpUpdate, onCompleted);
	}

	private void CreateHeader()
	{
		// Instantiates the header as a child of this view at its local origin and sets it up; Init
		// calls this once.
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		this.headerView = obj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		this.headerView.SetTilte("mcm_f_cmap");
	}
	//--------------------------------------------------------------------------------

	private void TriggerAutoMatching(int index)
	{
		// Button handlers ignore taps while the screen or slide is animating or a dialog is open.
		if (IsAnimation() ||
			slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}
		var obj = MenuFactory.Instance.CreateCoopLobbyListView();
		var controller = obj.GetComponent<CoopLobbyListViewController>();
		// The lobby view is created inactive and then pushed onto the navigation stack; the room
		// and reward views are opened the same way.
		obj.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}
	//--------------------------------------------------------------------------------

	private void TriggerRoomCode(int index)
	{		
		if (IsAnimation() ||
			slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}
		var obj = MenuFactory.Instance.CreateCoopRoomView();
		var controller = obj.GetComponent<CoopRoomViewController>();
		obj.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}
	//--------------------------------------------------------------------------------

	private void TriggerReward(int index)
	{
		if (IsAnimation() ||
			slideAnim.Playing ||
			DialogManager.Instance.IsShowDialog) {
			return;
		}

		this.CreateRewardView();
	}
	//--------------------------------------------------------------------------------

	// ユニットのAssetBundle情報を受け取ってセットする
	private void SetAssetBundleUnitData(int _unitId)
	{
		// Commits the requested asset id as the shown one, which also stops Update from asking for
		// the load again.
		this.bossAid = this.loadingBossAid;
		tk2dSpriteCollectionData sc = unitFactory.GetUnitDetailSpriteByAssetId(this.bossAid);
		// If no sprite collection is found for the id, unitObj stays hidden, as
		// RequestLoadUnitAssetBundle left it.
		if( sc != null)
		{
			this.unitObj.SetActive(true);
			this.unitSprite.SetSprite(sc, this.GetDetailFileName(this.bossAid));
			this.unitSprite.color = Color.white;
		}
	}

	public string GetDetailFileName(int assetId)
	{
		// Keeps the remainder after 3000000, zero-padded to five digits: asset id 3001234 gives
		// ut01234_d.
		return string.Format("ut{0:D5}_d", assetId % 3000000);
	}

	private void CreateRewardView()
	{
		var obj = MenuFactory.Instance.CreateCoopRewardView();
		var controller = obj.GetComponent<CoopRewardViewController>();
		obj.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}
	//--------------------------------------------------------------------------------

	private void RequestLoadUnitAssetBundle(int bossId_, int bossAid_, bool skipLoading)
	{
		// Only a change of boss asset id hides the old art and records a new request. Refreshing
		// with the same id leaves the current art in place.
		if (this.bossAid != bossAid_) { 
			this.unitObj.SetActive(false);
			this.loadingCacheKey = bossId_;
			this.loadingBossAid = bossAid_;    // AssetBundleのロード情報
			// この場所でロード処理に行かないように
			// 第二引数にロードしない指定を追加
			// 実際のロードにAssetBundleがロードされびビジー状態になることを防ぐため
			if( !skipLoading && !WWWManager.Instance.IsLoading ){
				// AssetBundleのロード処理
				assetHelper.LoadUnitAssetBundleByAssetId(loadingBossAid, loadingCacheKey, SetAssetBundleUnitData, false);
			}
		}
	}

	/// <summary>
	///  最新のコープイベントチェック
	/// </summary>
	/// <param name="needMpUpdate">コープイベントを更新するか</param>
	private void CheckRtData(bool needMpUpdate, Action onCompleted)
	{
		// Runs the RT data check with a loading dialog and cache clearing. The full RT API is used
		// only when the event id changed, and onCompleted is handed on for the caller's next step.
		MenuManager.Instance.CheckRTData(
			onCompleted,
			needLoadingDialog:true,
			cacheClear:true,
			timeout:0.0f,
			useApi:needMpUpdate ? CheckRTMode.RtAll :  CheckRTMode.None
		);
	}
}

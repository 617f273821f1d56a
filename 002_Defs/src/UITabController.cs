/*
 * Builds a tab bar in which each tab pairs a content view with a right-hand and a left-hand
 * button, and only the button set that matches GameManager's handedness is driven. Awake builds
 * one tab entry per index, gives each notification icon a method that supplies its count, and
 * finds the paired detail-switch, matching-status and loading widgets. Start opens the tab that
 * SceneManager asks for and moves those widgets onto the overlay camera. Tab changes go through
 * On, which closes the old view, opens the new one and holds a short global lock that OffLock
 * releases after responseTime; lockTabs keeps longer per-tab locks that OffLock leaves in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * タブコントローラー
 */
public class UITabController : MonoBehaviour {

	/// <summary>
	/// One tab: its view plus the buttons for each hand at the same index. Any field is null when
	/// its inspector slot was empty.
	/// </summary>
	struct StTab
	{
		public UITabViewController view;
		public UITabButtonController rButton;
		public UITabButtonController lButton;

		public StTab(UITabViewController view,UITabButtonController rButton,UITabButtonController lButton){
			this.view = view;
			this.rButton = rButton;
			this.lButton = lButton;
		}
	}
		
	[SerializeField]
	private Camera tabCamera;
	
	//それぞれのView
	[SerializeField]
	private GameObject[] tabViews;	
	//右手用タブボタン
	[SerializeField]
	private GameObject[] rightTabButtons;
	//左手用タブボタン
	[SerializeField]
	private GameObject[] leftTabButtons;



	//ユニット通知アイコン
	[SerializeField]
	private GameObject[] unitNotifications;
	//ガチャ通知
	[SerializeField]
	private GameObject[] gachaNotifications;
	//その他ガチャ(ミッション由来ポイントガチャなど) 通知
	[SerializeField]
	private GameObject[] extraGachaNotifications;
	//ギルド通知
	[SerializeField]
	private GameObject[] guildNotifications;
	//その他通知
	[SerializeField]
	private GameObject[] etcNotifications;

	[SerializeField]
	private GameObject[] otherBtnObjects;

	[SerializeField]
	private GameObject homeViewObj;
	private MenuHomeViewController homeView;

	[SerializeField]
	private Camera contentsLayer2Camera;

	public Camera ContentsLayer2Camera {
		get {
			return contentsLayer2Camera;
		}
	}

	private GameManager gameManager;

	/// <summary>
	/// Indexed by TabType cast to int. Awake adds one entry per rightTabButtons element, so the
	/// view array and both button arrays must line up index by index.
	/// </summary>
	private List<StTab> tabArray = new List<StTab>();
	//個々のビュー　List上、番号で管理できるように。
	private List<tk2dUIButton> btnArray = new List<tk2dUIButton>();

	//選択したボタン(ビュー) -1で未選択を表す
	private int selectedIndex = -1;
	
	//ボタンのロック レスポンスタイムの間ロックします
	[SerializeField]
	private float responseTime = 0.2f;	//タブボタンを押した時に押しっぱなしにしない為の時間

	/// <summary>
	/// Per-tab locks by tab index, kept apart from isLock; OffLock re-enables only buttons whose
	/// flag is false. The length of seven sets the range of the lock-all loops, so every index from
	/// 0 to 6 must exist in tabArray.
	/// </summary>
	private bool[] lockTabs = new bool[7];

	/// <summary>
	/// Short lock set by OnLock during a switch or a back press; On and PressedOn ignore input
	/// while it is set.
	/// </summary>
	private bool isLock;

	// Use this for initialization
	void Awake()
	{
		// The loop below walks rightTabButtons and reads leftTabButtons and tabViews with the same
		// i, so all three must be at least that long, although only the two button arrays are
		// compared here.
		GameUtility.Assert(rightTabButtons.Length == leftTabButtons.Length, TAG, "ButtonSetErrot");
		
		for (int i = 0, len = rightTabButtons.Length; i < len; i++)
		{
			//南無三、3項演算子を使うと、switchの仕様のせいで、Awakeが走るタイミングがかはやく、nullご例外が出るのだ！
			UITabViewController viewController = null;
			if( tabViews[i] != null)
			{
				viewController = tabViews[i].GetComponentInChildren<UITabViewController>();
			}
	
			UITabButtonController rButtonController = null;
			if( rightTabButtons[i] != null)
			{
				rButtonController = rightTabButtons[i].GetComponentInChildren<UITabButtonController>();
			}
	
			UITabButtonController lButtonController = null;
			if( leftTabButtons[i] != null)
			{
				lButtonController = leftTabButtons[i].GetComponentInChildren<UITabButtonController>();
			}
				
			StTab tab = new StTab(viewController, rButtonController, lButtonController);
		
			tabArray.Add(tab);
		}		


		if (otherBtnObjects != null) {
			//その他ボタンのボタンを追加
			foreach( GameObject btn in  otherBtnObjects)
			{
				// These extra buttons are disabled and re-enabled together with the tab buttons in
				// OnLock and OffLock.
				btnArray.Add(btn.GetComponentInChildren<tk2dUIButton>());
			}
		}
	

		//通知のアップデート用メソッドを設定
		if(unitNotifications != null){
			foreach( GameObject notification in unitNotifications)
			{
				NotificationController notifiController = notification.GetComponent<NotificationController>();
				// Each icon gets a method that returns its count, so MenuManager and GuildManager
				// instances must already exist when this Awake runs.
				notifiController.SetUpdater(MenuManager.Instance.GetUnitNotificationCount);

			}
		}

		if(gachaNotifications != null){
			foreach( GameObject notification in gachaNotifications)
			{
				NotificationController notifiController = notification.GetComponent<NotificationController>();
				notifiController.SetUpdater(MenuManager.Instance.GetPointGachaCount);

			}
		}

		if(extraGachaNotifications != null){
			foreach( GameObject notification in extraGachaNotifications)
			{
				NotificationController notifiController = notification.GetComponent<NotificationController>();
				notifiController.SetUpdater(MenuManager.Instance.GetExtraGachaCount);

			}
		}

		if(guildNotifications != null){
			foreach( GameObject notification in guildNotifications)
			{
				NotificationController notifiController = notification.GetComponent<NotificationController>();
				notifiController.SetUpdater(GuildManager.Instance.GetNotificationCount);

			}
		}

		if(etcNotifications != null){
			foreach( GameObject notification in etcNotifications)
			{
				NotificationController notifiController = notification.GetComponent<NotificationController>();
				notifiController.SetUpdater(MenuManager.Instance.GetEtcNotificationCount);

			}
		}

		homeView = homeViewObj.GetComponent<MenuHomeViewController>();

		//スイッチボタン初期化
		detailSwitches = new UnitDetailSwitchController[2];
		// Index 0 is the right-hand frame and index 1 the left; these fixed hierarchy paths must
		// exist under this object. Both switches start hidden.
		detailSwitches[0] = transform.Find("RightFrames/TabView/DetailSwitch").GetComponent<UnitDetailSwitchController>();
		detailSwitches[1] = transform.Find("LeftFrames/TabView/DetailSwitch").GetComponent<UnitDetailSwitchController>();
		SetDetailSwitchActive(false);
		
		// PT補助説明表示更新
		ptAssistAdvice = transform.Find("PtAssistAdvice").GetComponent<PtAssistAdviceController>();
		SetPtAssistAdviceActive(false);
		
		//マッチング状況アイコン
		matchingStatusIcons = new MatchingStatusIconController[2];
		matchingStatusIcons[0] = transform.Find("RightFrames/TabView/MatchingStatus").GetComponent<MatchingStatusIconController>();
		matchingStatusIcons[1] = transform.Find("LeftFrames/TabView/MatchingStatus").GetComponent<MatchingStatusIconController>();
		SetMatchingStatusIconActive(false);

		loadingIcons = new MenuLoadingIconController[2];
		loadingIcons[0] = transform.Find("RightFrames/TabView/LoadingIcon").GetComponent<MenuLoadingIconController>();
		loadingIcons[1] = transform.Find("LeftFrames/TabView/LoadingIcon").GetComponent<MenuLoadingIconController>();
	}
	
	// Use this for initialization
	void Start () {
		gameManager = GameManager.Instance;
		// Snapshot of the handedness; Update compares it with GameManager every frame to detect a
		// change.
		isLeftHand  = gameManager.isLeftHand;

		//最初のタブを選択
		int index = (int)SceneManager.Instance.GoToMenuTab;
		// The requested tab opens directly rather than through On, so no lock is taken and no
		// previous tab is closed. The view opens with arg 0 and no animation.
		StTab tab = tabArray[index];
		
		UITabButtonController button = isLeftHand ? tab.lButton : tab.rButton;
		button.On();

		tab.view.On(0, false, null);

		selectedIndex = index;

		// Must run after Awake has filled detailSwitches, matchingStatusIcons and loadingIcons.
		Overlaylize();

		//メニューBGMを再生
		if( index == 0 && GameManager.Instance.needBackToMapUI) {
			// チュートリアル以外を選んだ状態からマップに戻ったときに、ホーム画面では無くCoopメニューを開き、Coopのメニュー曲を出す必要がある
			SoundManager.Instance.PlayCoopMapBgm();
		}
		else {
			MenuManager.Instance.PlayMusic(Defs.Sound.Bgm.Menu);
		}
	}
	
	private bool isLeftHand;
	
	// Update is called once per frame
	void Update () {
		// Start has not run yet.
		if( gameManager == null) return;

		//チュートリアル中の利き手チェック（チュートリアル中に設定変更されるかもしれないので）
		if(  isLeftHand != gameManager.isLeftHand ){
			foreach( StTab tab in tabArray )
			{
				UITabButtonController btn = isLeftHand ? tab.lButton : tab.rButton;
				UITabButtonController another = isLeftHand ? tab.rButton : tab.lButton;
				if( btn.IsOn) {
					another.On();
				} else {
					another.Off();
				}
			}
			isLeftHand = GameManager.Instance.isLeftHand;
		}

		// Only one arrow exists at a time. On each frame without an arrow, the current tutorial
		// step picks which tab button to point at.
		if (gameManager.IsPlayTutorial && !gameManager.HasTutorialArrow()) {
			if( gameManager.IsTutorialState( GameUtility.TutorialStateNew.DeckEdit ) ) {
				CreateTutorialArrow( GameUtility.TabType.Monster );
			} else if( gameManager.IsTutorialState( GameUtility.TutorialStateNew.DeckEditDone2 ) ) {
				CreateTutorialArrow( GameUtility.TabType.Home );
			} else if( gameManager.IsTutorialState( GameUtility.TutorialStateNew.RuleExplain ) ) {
				CreateTutorialArrow( GameUtility.TabType.Gacha );
			}
		}
	}
	
	/// <summary>
	/// Points at the current hand's tab button: the left-handed layout uses Dir.Right on
	/// leftTabButtons, otherwise Dir.Left on rightTabButtons, with tabType cast to the array index.
	/// </summary>
	public void CreateTutorialArrow( GameUtility.TabType tabType ) {
		if(gameManager == null) gameManager = GameManager.Instance;
		if( isLeftHand ) {
			gameManager.CreateTutorialArrow( GameUtility.Dir.Right, leftTabButtons[ (int)tabType ].transform, "Dialog", false );
		} else {
			gameManager.CreateTutorialArrow( GameUtility.Dir.Left, rightTabButtons[ (int)tabType ].transform, "Dialog", false );
		}
	}
	
	//タブボタンとその他ボタンをロックする
	private void OnLock()
	{
		// Disables the current hand's tab buttons and every extra button. Per-tab flags are left
		// untouched, so OffLock can restore the earlier state.
		isLock = true;
		
		int index = 0;
		foreach (StTab tab in tabArray)
		{
			UITabButtonController btn = isLeftHand ? tab.lButton : tab.rButton;
			if ( btn != null)
			{
				btn.Disable(true);
			}
			index ++;
		}

		foreach( tk2dUIButton tkButton in btnArray )
		{
			tkButton.Disable = true;

		}
		
	}

	
	/// <summary>
	/// Runs through Invoke by name after responseTime, so renaming it breaks those delayed calls.
	/// </summary>
	private void OffLock()
	{
		int index = 0;
		foreach (StTab tab in tabArray)
		{
			UITabButtonController btn =  isLeftHand ? tab.lButton : tab.rButton;
			// Tabs still flagged in lockTabs stay disabled, so a per-tab lock outlives the short
			// switch lock.
			if (btn != null && !lockTabs[index])
			{
				btn.Disable(false);
			}
			index ++;
		}

		foreach( tk2dUIButton tkButton in btnArray )
		{
			tkButton.Disable = false;
		}

		isLock = false;
	}
	
	//ビューを開く処理
	public void GoToHome() {
		On(0);
	}

	/// <summary>
	/// arg is passed through to the opened view's Show.
	/// </summary>
	public void GoToTab(GameUtility.TabType tab, int arg = 0) {
		On((int) tab, arg);
	}
		
	public void GoToCoopView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;

		// If the top of the active tab's navigation stack is already the Coop top view, nothing
		// happens; otherwise the Home tab opens with arg 7.
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			Type vcType = vc.GetType();
			if (vcType.Equals(MenuManager.Instance.GetCoopTopViewType())) {
				return;
			}
		}		
		On((int)GameUtility.TabType.Home, 7);

	}

	public void GoToMailView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			// Exact runtime type match: a subclass of the mailbox controller would not count as
			// already shown. If no match, the Etc tab opens with arg 1.
			if( vc.GetType().Equals(typeof(EtcMailBoxViewController))){
				return;
			}
		}
		
		On((int)GameUtility.TabType.Etc, 1);
		
	}
	
	public void GoToUserInfoView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			if( vc.GetType().Equals(typeof(EtcUserInfoViewController))){
				return;
			}
		}
		
		On((int)GameUtility.TabType.Etc, 6);
		
	}

	public void GoToSlateListView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			if( vc.GetType().Equals(typeof(EtcSlateListViewController))){
				return;
			}
		}
		
		On((int)GameUtility.TabType.Etc, 2);
		
	}



	public void GoToMissionListView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			if( vc.GetType().Equals(typeof(EtcMissionListViewController))){
				return;
			}
		}
		
		On((int)GameUtility.TabType.Etc, 5);
		
	}

	public void GoToInvitationListView(){
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			if( vc.GetType().Equals(typeof(GuildInvitationListViewController))){
				return;
			}
		}
		
		// Same top-of-stack check as the methods above; otherwise the Guild tab opens with arg 3.
		On((int)GameUtility.TabType.Guild, 3);
		
	}

	public void GoToUnitDeckListView() {
		//ガチャチケット処理の為のコードなので一階層目だったら返す
		UITabViewController tab = GetActiveView();
		UIViewController viewController = tab.ContentsViewController;
		UINavigationController navigation = viewController.Navigation;
		
		if (navigation != null && navigation.Count > 0) {
			UIViewController vc = navigation.PeekViewController();
			if( vc.GetType().Equals(typeof(UnitDeckListViewController))){
				return;
			}
		}
		
		On((int)GameUtility.TabType.Monster, 4);
		
	}

	public void RefreshTeamView()
	{
		//非アクティブ時に呼ばれるとエラーになるのでチェックしています
		if( homeView == null || !homeViewObj.activeInHierarchy) return;
		homeView.RefreshTeamView();
	}

	/**
	 * ホームビューの地下迷宮克から挑戦に遷移中に非表示とする処理が必要です
	 * そのために追加
	 */ 
	 public void SetDungeonViewVisible(bool visible )
	{
		//非アクティブ時に呼ばれるとエラーになるのでチェックしています
		if( homeView == null || !homeViewObj.activeInHierarchy) return;
		homeView.SetDungeonViewVisible(visible);
	}

	/// <summary>
	/// Sends the home view back to its root through BackMessage(true), and does nothing while the
	/// home object is inactive.
	/// </summary>
	public void HomeBackRoot() {
		if( homeView  == null || !homeViewObj.activeInHierarchy) {
			return;
		}
		homeView.BackMessage(true);	
	}

	public void OnLockTab(GameUtility.TabType tab)
	{
		LockTab((int)tab, true);
	}

	/// <summary>
	/// Flags every index 0 to 6 as locked except tab, which is explicitly unlocked; e.g. passing
	/// Gacha leaves only Gacha usable.
	/// </summary>
	public void OnLockTabExcept(GameUtility.TabType tab)
	{
		for (int i = 0; i < lockTabs.Length; ++i)
		{
			LockTab(i, i != (int)tab);
		}
	}

	public void OnLockTabAll()
	{
		for (int i = 0; i < lockTabs.Length; ++i)
		{
			LockTab(i, true);
		}
	}

	public void OffLockTab(GameUtility.TabType tab)
	{
		LockTab((int)tab, false);
	}

	public void OffLockTabAll()
	{
		for (int i = 0; i < lockTabs.Length; ++i)
		{
			LockTab(i, false);
		}
	}

	/// <summary>
	/// Stores the flag and disables only the current hand's button; the other hand's buttons are
	/// not changed here.
	/// </summary>
	private void LockTab(int tabIndex, bool locked)
	{
		lockTabs[tabIndex] = locked;

		UITabButtonController tabButton = isLeftHand ? tabArray[tabIndex].lButton : tabArray[tabIndex].rButton;
		if (tabButton != null)
		{
			tabButton.Disable(locked);
		}
	}

#region internal

	private void On(int index)
	{
		On(index, 0);
	}


	private void On(int index, int arg)
	{
		// A refused switch turns the pressed button back off so it does not stay highlighted.
		// index must be valid for both lockTabs and tabArray.
		if (isLock || lockTabs[index])
		{
			UITabButtonController tbButton = isLeftHand ? tabArray[index].lButton : tabArray[index].rButton;
			tbButton.Off();
			return;
		}

		// Locks before any state changes so a second press inside the response window is refused.
		OnLock();

		//	以前、センメツが選択されていたら
		if (selectedIndex >= 0){
			StTab oldTab = tabArray[selectedIndex];
			
			UITabButtonController oldButton =  isLeftHand ? oldTab.lButton : oldTab.rButton;
			if (oldButton != null)
			{
				oldButton.Off();
			}
			
			//以前選択したビューがnullじゃなかったら_(:_」∠)_
			if( oldTab.view != null){
				// The old view closes without animation, while the new one below opens animated.
				oldTab.view.Off(false,null);
			}
		}
		
		//選択中のタブを更新
		selectedIndex = index;

		StTab tab = tabArray[selectedIndex];
		
		UITabButtonController button = isLeftHand ? tab.lButton : tab.rButton;

		if( button != null){
			button.On();
		}
		
		if( tab.view != null) {
			tab.view.On(arg, true, null);
		}
		
		// OffLock runs responseTime seconds later, 0.2 by default.
		Invoke("OffLock",responseTime);
	}


	//プレスボタンで遷移するメソッド
	private void PressedOn(int index)
	{
		// Instead of switching tabs, this asks the active view's contents to go back. index is
		// used only for the lock check.
		if (isLock) {
			return;
		}

		if (lockTabs[index]) {
			return;
		}

		//ビューが戻り処理中だったらならそっとしておこう
		UITabViewController tabView = GetActiveView();
		UIViewController viewController = tabView.ContentsViewController;
		// Skips while the contents controller or its navigation is still animating.
		if( viewController.IsAnimation() || viewController.Navigation.IsViewAnimPlaying()){
			return;
		}

		//ボタンを送り返す処理中は送り返すことが出来ないのでロック
		OnLock();
		
		//選択されている画面の戻る処理
		viewController.BackMessage(true);

		Invoke("OffLock",responseTime);
	}

	/// <summary>
	/// Returns the first tab whose view reports Enable, which is the view opened by Start or On, or
	/// null if none is open.
	/// </summary>
	public UITabViewController GetActiveView() {
		for (int i = 0; i < tabArray.Count; ++i) {
			StTab tab = tabArray[i];
			if (tab.view.Enable) {
				return tab.view;
			}
		}
		return null;
	}

	public bool IsActive(GameUtility.TabType tab)
	{
		// Compares with the tab chosen by Start or On; the initial -1 matches no tab.
		return selectedIndex == (int)tab;
	}
#endregion

	private UnitDetailSwitchController[] detailSwitches = null;
	/// <summary>
	/// Callback run by SwitchTrigger; when it is null, nothing runs.
	/// </summary>
	private Action onSwitch;
	
	//詳細スイッチ(Enable状態)をセットする（タブを触ったら非Enable状態になる）
	public void SetDetailSwitchCallback(Action onSwitch)
	{
		this.onSwitch = onSwitch;
	}
	
	//詳細スイッチの表示/非表示の設定
	public void SetDetailSwitchActive(bool bActive)
	{
		// Both hands' switches are updated together so either layout stays in sync.
		detailSwitches[0].SetActive(bActive);
		detailSwitches[1].SetActive(bActive);
	}
	
	//詳細スイッチの表示切替
	public void SetDetailSwitch(bool isEnable, bool isAwaken)
	{
		detailSwitches[0].SetSwitch(isEnable, isAwaken);
		detailSwitches[1].SetSwitch(isEnable, isAwaken);
	}
	
	//詳細スイッチがON状態になった場合の処理
	private void SwitchTrigger()
	{
		if (onSwitch != null) {
			onSwitch();
		}
	}

	
	private PtAssistAdviceController ptAssistAdvice = null;
	
	// PT補助説明表示更新の初期化
	public void SetPtAssistAdviceActive(bool bActive)
	{
		ptAssistAdvice.SetActive(bActive);
	}
	
	// PT補助説明表示更新
	public void UpdatePtAssistAdvice()
	{
		ptAssistAdvice.UpdatePtAssistAdvice();
	}
	
	private MatchingStatusIconController[] matchingStatusIcons = null;
	private MenuLoadingIconController[] loadingIcons = null;

	public void SetLoadingButtonActive( bool bActive)
	{
		loadingIcons[0].SetActive(bActive);
		loadingIcons[1].SetActive(bActive);
	}


	//コントローラーをオーバレイ化する
	private void Overlaylize()
	{
		// Each widget's local position is shifted by the gap between the overlay camera and
		// tabCamera, and its layer is set to Overlay. E.g. overlay camera at (1000,0,-10), tab
		// camera at (0,0,-10), switch at local (-50,200,0) moves to (950,200,0). Each call adds
		// the offset again, so it runs once, from Start.
		if (detailSwitches != null) {
			Camera camera = OverlayManager.Instance.GetCamera();
			Vector3 overlayPosi = camera.transform.position;
			Vector3 tabPosi = tabCamera.transform.position;

			//スイッチボタン
			for (int i = 0, len = detailSwitches.Length; i < len; ++i) {
				tk2dUIButton button = detailSwitches[i].GetComponent<tk2dUIButton>();
				Vector3 swtchPosi = detailSwitches[i].transform.localPosition;
				swtchPosi = swtchPosi + (overlayPosi - tabPosi);
				detailSwitches[i].transform.localPosition = swtchPosi;

				// The switch button's viewCamera follows it to the overlay camera, to match its
				// new layer.
				button.viewCamera = camera;
				GameUtility.ChangeLayersRecursively(detailSwitches[i].gameObject, Defs.Layer.Overlay);
			}

			//マッチング状況アイコン
			for (int i = 0, len = matchingStatusIcons.Length; i < len; ++i) {
				Vector3 swtchPosi = matchingStatusIcons[i].transform.localPosition;
				swtchPosi = swtchPosi + (overlayPosi - tabPosi);
				matchingStatusIcons[i].transform.localPosition = swtchPosi;
				
				GameUtility.ChangeLayersRecursively(matchingStatusIcons[i].gameObject, Defs.Layer.Overlay);
			}

			//ローディングアイコン
			for (int i = 0, len = loadingIcons.Length; i < len; ++i) {
				Vector3 swtchPosi = loadingIcons[i].transform.localPosition;
				swtchPosi = swtchPosi + (overlayPosi - tabPosi);
				loadingIcons[i].transform.localPosition = swtchPosi;
				
				GameUtility.ChangeLayersRecursively(loadingIcons[i].gameObject, Defs.Layer.Overlay);
			}
		}
	}
	
	//マッチングステータスの表示/非表示の設定
	private void SetMatchingStatusIconActive(bool bActive)
	{
		// Right and left icons are set together.
		matchingStatusIcons[0].SetActive(bActive);
		matchingStatusIcons[1].SetActive(bActive);
	}
	
	/// <summary>
	/// Tag passed to GameUtility.Assert in Awake.
	/// </summary>
	private static string TAG = "UITabController";
}

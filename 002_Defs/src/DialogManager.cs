/*
 * Shows the game's modal dialogs. Each public Show method loads a dialog prefab by type, caching
 * it after the first Resources.Load, instantiates it and configures its controller. It then hands
 * the controller to the private Show, which parents it under Anchor, sets the shared mask and
 * records it in targetDialog. Only one dialog is tracked at a time, and most Show methods return
 * at once while targetDialog is set. Clicks reach clickedButtonAtIndex through ClickedButton;
 * hiding runs through Hide, the dialog's HidEvent, DialogHid and HidMessage, which clears
 * targetDialog before running the pending hideCallback so that callback may open the next dialog.
 * A time-filtered list of DialogModel entries can be shown page by page, and the class acts as its
 * own WWW delegate to record that such a dialog was seen, with retry on failure.
 */
using UnityEngine;
using Ext;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements both WWW delegate interfaces so it can pass itself to WWWManager as listener and
/// delegate; the three callback fields near the end of the class hold the state of the single
/// request it makes.
/// </summary>
public class DialogManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate {
	/// <summary>
	/// Log tag for the Awake assertion and for the fallback in ShowFatalErrorDialog.
	/// </summary>
	private static readonly string TAG = "DialogManager";

	// dialog id
	private enum eDialogType {
		/// <summary>
		/// Every value indexes both pNames and loadPrefabs, so the order of this enum must match
		/// pNames entry for entry; Loading is 0 and each following value is one more than the
		/// previous.
		/// </summary>
		Loading = 0,
		AssetDownLoad,
		Error,
		Simple,
		Shihandai,
		ShihandaiSelect,
		Common,
		URL,
		Select,
		WebView,
		EmbedObj,
		Image,
		Agreement,
		UpdateUserInfo,
		RecoveryData,
		RecoveryAssetData,
		SelectUnit,
		BreakDungeon,
		BreakTechnicalDungeon,
		BreakChallengeDungeon,
		BreakCoopDungeon,
		ClearBonus,
		Option,
		SystemOption,
		BattleOption,
		CoopOption,
		BattleIntruderReward,
		UnitBoxLimit,
		UnitCompose,
		GuildJoinWithBuff,
		GuildJoinCancelWithBuff,
		GuildCreate,
		GuildCreation,
		TopNews,
		Mail,
		GvmRewardMail,
		UserId,
		UserName,
		GuildMember,
		GuildPolicy,
		GuildMessage,
		Purchase,
		LoginBonus,
		UnitExplore,
		TimeSelect,
		TicketSelect,
		Gacha,
		PremiumGacha,
		BattleUser,
		GuildJoinGame,
		GuildRecruitGame,
		Sort,
		CustomSort,
		CustomSortSelect,
		Filter,
		Priority,
		DungeonFilter,
		LoginBonusReward,
		Reward,
		UserReview,
		Formation,
		Collabo,
		ApConfirm,
		GvmLog,
		MissionList,
		DbgTitleDialog,
		Policy,
		SubAttrSetting,
		Market,
		Invisible,
		Dungeon,
		CoopRoomCreated,
		CommonInput,
		CoopRoomJoinConfirm,
		CoopWeather,
		CoopCommonList,
		CoopMessage,
		CoopLockDialog,
		GachaRatioDialog,
		GachaMsgDialog,
		JewelDetailDialog,
		JewelizeConfirmDialog,
		JewelInputDialog,
		JewelSkillUpInputDialog,
		JewelAttrInputDialog,

		/// <summary>
		/// Num is the count of real types and sizes loadPrefabs; Awake asserts it equals
		/// pNames.Length, so a new type goes just before Num with its prefab name added at the same
		/// position in pNames.
		/// </summary>
		Num
	};

	/// <summary>
	/// Prefab names under PrefabPath, in eDialogType order: GetDialog loads PrefabPath +
	/// pNames[type], so eDialogType.Error, value 2, loads Prefabs/Dialogs/ErrorDialog. Several
	/// names differ from their enum value, for example UnitCompose maps to UnitConfirmDialog,
	/// GuildCreate to GuildNameDialog and Filter to FilterDialogRoot.
	/// </summary>
	private readonly string[] pNames = {
		"Loading",
		"AssetDownloadDialog",
		"ErrorDialog",
		"SimpleDialog",
		"ShihandaiDialog",
		"ShihandaiSelectDialog",
		"CommonDialog",
		"URLDialog",
		"SelectDialog",
		"WebViewDialog",
		"EmbedObjDialog",
		"ImageDialog",
		"AgreementDialog",
		"UpdateUserInfoDialog",
		"RecoveryDataDialog",
		"RecoveryAssetDataDialog",
		"SelectUnitDialog",
		"BreakDungeonDialog",
		"BreakTechnicalDungeonDialog",
		"BreakChallengeDungeonDialog",
		"BreakCoopDungeonDialog",
		"ClearBonusDialog",
		"OptionDialog",
		"SystemOptionDialog",
		"BattleOptionDialog",
		"CoopOptionDialog",
		"BattleIntruderRewardDialog",
		"UnitBoxLimitDialog",
		"UnitConfirmDialog",
		"GuildJoinWithBuffDialog",
		"GuildJoinCancelWithBuffDialog",
		"GuildNameDialog",
		"GuildCreationDialog",
		"TopNewsDialog",
		"MailDialog",
		"GvmRewardMailDialog",
		"UserIdDialog",
		"UserNameDialog",
		"GuildMemberDialog",
		"GuildPolicyDialog",
		"GuildMessageDialog",
		"PurchaseDialog",
		"LoginBonusDialog",
		"UnitExploreDialog",
		"TimeSelectDialog",
		"TicketSelectDialog",
		"GachaDialog",
		"PremiumGachaDialog",
		"BattleUserDialog",
		"GuildJoinGameDialog",
		"GuildRecruitGameDialog",
		"SortDialog",
		"SortCustomDialog",
		"SortSelectCustomDialog",
		"FilterDialogRoot",
		"SortPriorityDialog",
		"DungeonFilterDialog",
		"LoginBonusRewardDialog",
		"RewardDialog",
		"ReviewDialog",
		"FormationDialog",
		"CollaboDialog",
		"ApConfirmDialog",
		"GvmLogDialog",
		"MissionListDialog",
		"DbgTitleDialog",
		"PolicyDialog",
		"SubAttrSettingDialog",
		"MarketConfirmDialog",
		"InvisibleDialog",
		"DungeonDialog",
		"CoopRoomCreatedDialog",
		"CommonInputDialog",
		"CoopRoomJoinConfirmDialog",
		"CoopWeatherDialog",
		"CoopCommonListDialog",
		"CoopMessageDialog",
		"CoopLockDialog",
		"GachaRatioDialog",
		"GachaMsgDialog",
		"JewelDetailDialog",
		"JewelizeConfirmDialog",
		"JewelInputDialog",
		"JewelSkillUpInputDialog",
		"JewelAttrInputDialog",
	};

	/// <summary>
	/// Resources-relative folder put in front of every name in pNames; it is protected and not
	/// readonly, so a subclass can point the loader at another folder.
	/// </summary>
	protected string PrefabPath = "Prefabs/Dialogs/";
	/// <summary>
	/// Per-type prefab cache filled lazily by GetDialog; a null slot means not loaded yet. Awake
	/// and Dispose both replace it with an empty array of Num slots.
	/// </summary>
	private GameObject[] loadPrefabs;

	/// <summary>
	/// Shared backdrop behind dialogs. Show turns it on or off according to isMask and DialogHid
	/// turns it off on every hide; its sprite is sized to the screen in Start and again when the
	/// status bar changes.
	/// </summary>
	public GameObject mask;
	tk2dSlicedSprite maskSprite;
	/// <summary>
	/// Every dialog is moved under this transform at its local origin before it is shown.
	/// </summary>
	public GameObject Anchor;

	/// <summary>
	/// Source of the Camera given to the text input dialogs and returned by ViewCamera.
	/// </summary>
	public GameObject viewCameraObj;

	/// <summary>
	/// The one dialog currently tracked. Show sets it and HidMessage clears it before the hide
	/// callback runs; while it is non-null most Show methods return without doing anything.
	/// </summary>
	UIDialogViewController targetDialog;

	/// <summary>
	/// Receives the selected button index of the current dialog through ClickedButton. Show sets it
	/// to the caller's handler or to _hide, and the multi-page dialogs reassign it after each page
	/// turn.
	/// </summary>
	System.Action<int> clickedButtonAtIndex;
	/// <summary>
	/// Run once by HidMessage after the current dialog has hidden. Hide and HideNoAnimated
	/// overwrite it with their argument, which is why the click handlers in this class append to it
	/// with += only after calling Hide(null).
	/// </summary>
	System.Action hideCallback;

	UIDialogViewController mCreateController;
	System.Action<int> mCreateCallback;
	bool mCreateIsMask;

	/// <summary>
	/// Menu tab controller found through the MenuTab tag the first time ShowUnitBoxLimitDialog
	/// needs it; Dispose clears it so the next use looks it up again.
	/// </summary>
	UITabController menuTab;

	/// <summary>
	/// Set from outside through FullScreen; while true, IsShowDialog reports a dialog as showing
	/// even when targetDialog is null.
	/// </summary>
	bool isFullScreen = false;
	public bool IsShowDialog {
		get {
			return (isFullScreen || targetDialog != null);
		}
	}
	public bool FullScreen {
		get {
			return isFullScreen;
		}
		set {
			isFullScreen = value;
		}
	}

	/// <summary>
	/// Fetches the Camera component on every read; the input dialogs below read it the same way
	/// rather than through this property.
	/// </summary>
	public Camera ViewCamera {
		get {
			return viewCameraObj.GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Assigned in the inspector and instantiated at most once; the instance lives on in
	/// loadingDialog and is reused by every loading screen.
	/// </summary>
	public GameObject LoadingDialogPrefab;
	GameObject loadingDialog;

	/// <summary>
	/// Creates the loading instance on first use and only reactivates it on later calls, so
	/// repeated loading screens share one GameObject instead of instantiating a new one each time.
	/// </summary>
	GameObject CreateLoadingDialog()
	{
		if( loadingDialog == null ){
			loadingDialog = Instantiate(LoadingDialogPrefab) as GameObject;
		}
		
		loadingDialog.SetActive(true);
		return loadingDialog;
	}
	/// <summary>
	/// The instance is not destroyed: its controller is disposed, it is moved under pool at the
	/// origin and deactivated, ready for the next CreateLoadingDialog. DialogHid calls this on
	/// every hide, and the activeSelf check makes it a no-op when the loading dialog is not in use.
	/// </summary>
	public void DestroyLoadingDialog()
	{
		if( loadingDialog != null && loadingDialog.activeSelf ){
			UIDialogViewController dialog = loadingDialog.GetComponent<UIDialogViewController>();
			dialog.Dispose();

			loadingDialog.transform.parent = pool.transform;
			loadingDialog.transform.localPosition = Vector3.zero;
			
			loadingDialog.SetActive(false);
		}
	}

	/// <summary>
	/// Parent under which the inactive loading dialog is kept between uses.
	/// </summary>
	public GameObject pool;

	private static DialogManager instance;
	/// <summary>
	/// Resolved lazily through GetManager the first time it is read and cached in the static field;
	/// OnDestroy clears that field so a later read looks the manager up again instead of returning
	/// a destroyed object.
	/// </summary>
	public static DialogManager Instance {
		get {
			if (instance == null){
				instance = GetManager<DialogManager>(false);
				
			}
			return instance;
		}
	}

	protected override void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Drops every cached prefab by allocating a fresh array, so later shows load from Resources
	/// again, and forgets the click handler and the tab controller. targetDialog, hideCallback and
	/// the mask are left as they are.
	/// </summary>
	public void Dispose()
	{
		loadPrefabs = new GameObject[(int)eDialogType.Num];
		clickedButtonAtIndex = null;
		menuTab = null;
	}

	void Awake()
	{
		// Catches an enum and name table that have drifted apart; without it GetDialog would load
		// the wrong prefab for a type or index past the end of pNames.
		GameUtility.Assert( (int)eDialogType.Num == pNames.Length, TAG, "define Error!!" );
		maskSprite = mask.GetComponent<tk2dSlicedSprite>();

		loadPrefabs = new GameObject[(int)eDialogType.Num];
	}

	void Start()
	{
		// Sizes the mask from GameManager's screen size and hides it until a masked dialog is
		// shown.
		maskSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x,GameManager.Instance.GetScreen().y);
		mask.SetActive(false);
	}

	void OnEnable()
	{
		// Subscribed while enabled and removed in OnDisable, so a disabled or destroyed manager
		// stops receiving status bar changes and is not kept alive by the event.
		DeviceUtility.OnStatusBarChanged += this.RequestRecalcMaskSize;
	}

	void OnDisable()
	{
		DeviceUtility.OnStatusBarChanged -= this.RequestRecalcMaskSize;
	}

	/// <summary>
	/// Resizes the mask to the current screen when the status bar changes; the sprite is fetched
	/// here if the cached reference is still null.
	/// </summary>
	void RequestRecalcMaskSize()
	{
		if ( this.maskSprite == null ){
			this.maskSprite = this.mask.GetComponent<tk2dSlicedSprite>();
		}
		
		maskSprite.dimensions = GameManager.Instance.GetScreen();
	}

	/// <summary>
	/// Returns the prefab for type, loading it from Resources on the first request and caching it
	/// in loadPrefabs. If the load fails the slot stays null, so the next call tries again, and the
	/// caller's Instantiate is handed null.
	/// </summary>
	GameObject GetDialog(eDialogType type)
	{
		GameObject p = loadPrefabs[(int)type];
		if (p != null) {
			return p;
		}
		p =  Resources.Load(this.PrefabPath + pNames[(int)type]) as GameObject;

		loadPrefabs[(int)type] = p;
		
		return p;
	}
	
	// loading
	public void ShowLoadingDialog(string message = "", bool isMask = false, bool isAnim = false, bool isOverrideMsg = false)
	{
		// While any dialog is tracked nothing new is shown; with isOverrideMsg the message of the
		// current dialog is replaced, but only when that dialog carries a LoadingController.
		// Otherwise the reused loading instance gets the message and goes through Show with a null
		// handler, so Show falls back to _hide for clicks.
		if( targetDialog != null ){
			if( isOverrideMsg ){
				LoadingController lctr = targetDialog.GetComponent<LoadingController>();
				if( lctr != null ){
					lctr.Message = message;
				}
			}
			return;
		}
		
		GameObject dialog = this.CreateLoadingDialog();
		
		LoadingController ctr = dialog.GetComponent<LoadingController>();
		ctr.Message = message;

		Show(ctr, null, isMask, isAnim);
	}

	public void ShowAssetDownloadDialog(int assetNum, System.Action doDownload, bool isMask = false, bool isAnim = false)
	{
		// The download callback is not run here but from the controller's ShowedEvent, so it
		// starts only once the dialog reports itself shown. DidDownloadAsset and Progress then
		// drive this same dialog through targetDialog.
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.AssetDownLoad)) as GameObject;

		AssetDownloadDialogController ctr = dialog.GetComponent<AssetDownloadDialogController>();
		ctr.SetUp(assetNum);
		ctr.ShowedEvent += (UIDialogViewController dialog2) =>
		{
			if( doDownload != null ){
				doDownload();
			}
		};
		
		Show(ctr, null, isMask, isAnim);
	}

	public void DidDownloadAsset()
	{
		// Advances the downloaded count on the asset download dialog; ignored when nothing is
		// tracked or when the tracked dialog is another kind and the as-cast gives null.
		if( targetDialog == null )
		{
			return;
		}
		AssetDownloadDialogController ctr = targetDialog as AssetDownloadDialogController;
		if( ctr == null ){
			return;
		}
		ctr.CountUp();
	}

	/// <summary>
	/// Write-only; forwards the value to the asset download dialog under the same conditions as
	/// DidDownloadAsset, otherwise the value is dropped.
	/// </summary>
	public float Progress {
		set {
			if( targetDialog == null )
			{
				return;
			}
			
			AssetDownloadDialogController ctr = targetDialog as AssetDownloadDialogController;
			if( ctr == null ){
				return;
			}
			ctr.Progress = value;
		}
	}

	/// <summary>
	/// SimpleDialogを表示(表示・非表示のアニメ付)
	/// </summary>
	/// <param name="explain">説明文.</param>
	/// <param name="okLabel">OKボタンの文字.</param>
	/// <param name="whenEnd">OK押された後の処理.</param>
	/// <param name="isMask">trueでマスクを表示する.</param>
	public void ShowSimpleDialog(string explain, string okLabel, System.Action whenEnd = null, bool isMask = true, bool isAnim = true)
	{
		// The click handler hides first and appends whenEnd afterwards: Hide(null) resets
		// hideCallback to null, so appending before it would lose whenEnd. whenEnd therefore runs
		// after the hide, when targetDialog is already null, and may open another dialog.
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.Simple)) as GameObject;
		
		SimpleDialogController ctr = dialog.GetComponent<SimpleDialogController>();
		ctr.Setup(explain, okLabel);

		Show(ctr, (index)=>{
			this.Hide(null);

			if( whenEnd != null ){
				this.hideCallback += whenEnd;
			}

		}, isMask, isAnim);
	}

	/// <summary>
	/// Paged image dialog: explains and imageNames are read at the same index, so imageNames needs
	/// at least as many entries as explains, and explains at least one. The button reads OK for a
	/// single page and NEXT otherwise until the last page.
	/// </summary>
	private void ShowSimpleImageDialog(SimpleImageDialogController ctr, string[] explains, string[] imageNames, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		if( targetDialog != null ){
			return;
		}
		
		string ok = null;
		
		if( explains.Length <= 1 ){
			ok = StringUtility.OK;
		}else{
			ok = StringUtility.NEXT;
		}
		
		// Index of the page on screen, captured by onClick and advanced by it on each click.
		var cnt = 0;
		
		ctr.Setup(explains[0], ok, GameUtility.TutorialDialogPosition[(int)pos]);
		ctr.SetImage(imageNames[0]);
		Action onClick = null;
		// Each click either closes on the last page or advances one page in place without showing
		// the dialog again. With three pages: click one shows page 1, click two shows page 2 and
		// relabels the button OK, click three hides and queues whenEnd.
		onClick = () => {
			if ( cnt == explains.Length-1 )
			{
				this.Hide(null);
				this.hideCallback += whenEnd;
				
			}else{
				cnt++;
				ctr.SetExplain( explains[cnt] );
				if ( cnt == explains.Length-1 )
				{
					// 最後
					ctr.SetButtonLabel( StringUtility.OK );
				}
				// Points the click handler straight at onClick; Show installed a wrapper that also
				// calls onClick, so later pages keep the same behaviour.
				this.clickedButtonAtIndex = (int index) => { onClick(); };
				ctr.SetImage(imageNames[cnt]);
			}
			
		};
		
		Show(ctr, (index)=>{
			onClick();

		}, isMask);
	}
	
		
	public void ShowSimpleImageDialog(SimpleImageDialogController ctr, string explain, string[] imageNames, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// Wraps the single text into a one-element array; the button then reads OK and the first
		// click closes, so only imageNames[0] is ever used.
		this.ShowSimpleImageDialog(ctr, new string[]{explain}, imageNames, pos, whenEnd, isMask);
	}
	
	public void ShowSimpleImageDialog(SimpleImageDialogController ctr, string explain, string imageName, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// Both values become one-element arrays, giving a single page with one image whose first
		// click closes the dialog.
		this.ShowSimpleImageDialog(ctr, new string[]{explain}, new string[]{imageName}, pos, whenEnd, isMask);
	}



	// エラーダイアログ
	public void ShowDialog(string title, string explain, string button1Label, System.Action whenEnd = null, bool isMask = true, int errorCode = 0)
	{
		// Unlike ShowWWWDialog, the code is not screened for fatal errors; a nonzero errorCode
		// only switches the prefab to the error dialog.
		if( targetDialog != null ){
			return;
		}

		this.ShowDialogExec( title, explain, button1Label, whenEnd, isMask, errorCode );
	}
	
	public void ShowWWWDialog(string title, string explain, string button1Label, System.Action whenEnd, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}

		// A fatal code shows the matching fatal dialog instead and this dialog is dropped, so the
		// caller's whenEnd is never called in that case.
		if( !this.CheckErrorCode( errorCode ) ){
			return;
		}

		this.ShowDialogExec( title, explain, button1Label, whenEnd, isMask, (int)errorCode );
	}
	
	/// <summary>
	/// errorCode 0 picks the common single-button dialog; any other value picks the error dialog,
	/// which also receives the code. Show gets no click handler, so any button hides via _hide, and
	/// whenEnd is delivered through HidEvent instead.
	/// </summary>
	private void ShowDialogExec(string title, string explain, string button1Label, System.Action whenEnd, bool isMask, int errorCode)
	{		
		UIDialogViewController ctr = null;
		if( errorCode != 0 ){
			GameObject dialog = Instantiate(GetDialog(eDialogType.Error)) as GameObject;
			
			ErrorDialogController c = dialog.GetComponent<ErrorDialogController>();
			c.SetupSingle(title, explain, button1Label, errorCode);
			ctr = c;
		}else{
			GameObject dialog = Instantiate(GetDialog(eDialogType.Common)) as GameObject;
			
			CommonDialogController c = dialog.GetComponent<CommonDialogController>();
			c.SetupSingle(title, explain, button1Label);
			ctr = c;
		}
		
		if( whenEnd != null ){
			// Subscribed before Show adds DialogHid, so with ordinary multicast event order this
			// handler runs first and has already appended whenEnd when HidMessage reads
			// hideCallback.
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( whenEnd != null ){
					this.hideCallback += whenEnd;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}



	public void ShowNoDialog(string title, string explain, string button1Label, System.Action whenEnd, bool isMask)
	{
		// Same wiring as the non-error path of ShowDialogExec, but set up with SetupSingleNo; the
		// error prefab is never used here.
		if( targetDialog != null ){
			return;
		}
		
		UIDialogViewController ctr = null;

			GameObject dialog = Instantiate(GetDialog(eDialogType.Common)) as GameObject;
			
			CommonDialogController c = dialog.GetComponent<CommonDialogController>();
			c.SetupSingleNo(title, explain, button1Label);
			ctr = c;
		
		if( whenEnd != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( whenEnd != null ){
					this.hideCallback += whenEnd;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}



	public void ShowYesNoDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo = null, bool isMask = true, int errorCode = 0)
	{
		// Passes errorCode through unchecked; only ShowYesNoWWWDialog diverts fatal WWW codes
		// first.
		if( targetDialog != null ){
			return;
		}
		
		this.ShowYesNoDialogExec( title, explain, yesLabel, noLabel, whenYes, whenNo, isMask, errorCode);
	}
	
	public void ShowYesNoWWWDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}
		
		// A fatal code replaces this dialog with the fatal one and neither whenYes nor whenNo is
		// ever called.
		if( !this.CheckErrorCode( errorCode ) ){
			return;
		}
		
		this.ShowYesNoDialogExec( title, explain, yesLabel, noLabel, whenYes, whenNo, isMask, (int)errorCode );
	}
	
	private void ShowYesNoDialogExec(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask, int errorCode )
	{
		UIDialogViewController ctr = null;
		if( errorCode != 0 ){
			GameObject dialog = Instantiate(GetDialog(eDialogType.Error)) as GameObject;
			
			ErrorDialogController c = dialog.GetComponent<ErrorDialogController>();
			c.SetupDouble(title, explain, yesLabel, noLabel, errorCode);
			ctr = c;
		}else{
			GameObject dialog = Instantiate(GetDialog(eDialogType.Common)) as GameObject;
			
			CommonDialogController c = dialog.GetComponent<CommonDialogController>();
			c.SetupDouble(title, explain, yesLabel, noLabel);
			ctr = c;
		}

		// SelectedIndex 1 is the yes button and 0 the no button; any other index queues neither
		// callback. The handler is attached only when at least one callback exists, and clicks
		// hide through _hide.
		if( whenYes != null || whenNo != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 1 && whenYes != null ){
					this.hideCallback += whenYes;
				}
				
				if( dialog.SelectedIndex == 0 && whenNo != null ){
					this.hideCallback += whenNo;
				}
			};
		}

		Show(ctr, null, isMask);
	}

	public void Show3ButtonDialog(string title, string explain, string button1, string button2, string button3,
								  bool button1Enabled, bool button2Enabled, bool button3Enabled,
	                              System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask = true, int errorCode = 0)
	{
		// Thin guard around Show3ButtonDialogExec with no fatal-code screening; errorCode only
		// chooses the prefab.
		if( targetDialog != null ){
			return;
		}

		Show3ButtonDialogExec( title, explain, button1, button2, button3, 
		                       button1Enabled, button2Enabled, button3Enabled, 
		                       whenEnd1, whenEnd2, whenEnd3, 
		                       isMask, errorCode);
	}
	
	public void Show3ButtonWWWDialog(string title, string explain, string button1, string button2, string button3,
	                                 bool button1Enabled, bool button2Enabled, bool button3Enabled, 
	                                 System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask, WWW_ERROR_CODE errorCode = WWW_ERROR_CODE.Normal)
	{
		if (targetDialog != null) {
			return;
		}

		// Fatal codes end here with the fatal dialog, so none of the three callbacks runs.
		if( !this.CheckErrorCode( errorCode ) ){
			return;
		}

		Show3ButtonDialogExec( title, explain, button1, button2, button3, 
		                       button1Enabled, button2Enabled, button3Enabled, 
		                       whenEnd1, whenEnd2, whenEnd3, 
		                       isMask, (int)errorCode );
	}
	
	/// <summary>
	/// The enable flags only reach the common dialog; the error dialog's SetupTriple takes the
	/// error code in their place.
	/// </summary>
	void Show3ButtonDialogExec(string title, string explain, string button1, string button2, string button3,
	                           bool button1Enabled, bool button2Enabled, bool button3Enabled,
	                           System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask, int errorCode = 0)
	{		
		UIDialogViewController ctr = null;
		if( errorCode != 0 ){
			GameObject dialog = Instantiate(GetDialog(eDialogType.Error)) as GameObject;
			
			ErrorDialogController c = dialog.GetComponent<ErrorDialogController>();
			c.SetupTriple(title, explain, button1, button2, button3, errorCode);
			ctr = c;
		}else{
			GameObject dialog = Instantiate(GetDialog(eDialogType.Common)) as GameObject;
			
			CommonDialogController c = dialog.GetComponent<CommonDialogController>();
			c.SetupTriple(title, explain, button1, button2, button3, button1Enabled, button2Enabled, button3Enabled);
			ctr = c;
		}
		
		// Index 0 and 1 map to the first two callbacks; every other index, not only 2, goes to
		// whenEnd3.
		ctr.HidEvent += (UIDialogViewController dialog) =>
		{
			switch( dialog.SelectedIndex ){
			case 0: 
				if( whenEnd1 != null ) { this.hideCallback += whenEnd1; }
				break;
			case 1:
				if( whenEnd2 != null ) { this.hideCallback += whenEnd2; }
				break;
			default:
				if( whenEnd3 != null ) { this.hideCallback += whenEnd3; }
				break;
			}
		};
		
		Show(ctr, null, isMask);
	}

	public void ShowURLDialog(string title, string explain, string urlText, string url, string button1Label, System.Action whenEnd, bool isMask)
	{
		if( targetDialog != null ){
			return;
		}
		
		// Single-button dialog with a link line; whenEnd is delivered after the hide through
		// HidEvent, as in ShowDialogExec.
		this.ShowURLDialogExec( title, explain, urlText, url, button1Label, whenEnd, isMask );

	}

	private void ShowURLDialogExec(string title, string explain, string urlText, string url, string button1Label, System.Action whenEnd, bool isMask)
	{		
		GameObject dialog = Instantiate(GetDialog(eDialogType.URL)) as GameObject;
		
		URLDialogController c = dialog.GetComponent<URLDialogController>();
		c.SetupSingle(title, explain, urlText, url, button1Label);
		
		if( whenEnd != null ){
			c.HidEvent += (UIDialogViewController dialog)=>{
				if( whenEnd != null ){
					this.hideCallback += whenEnd;
				}
			};
		}
		
		Show(c, null, isMask);
	}

	// リトライ（WWW系エラー）
	public void ShowRetryDialog(string title, string explain, WWW_ERROR_CODE errorCode, System.Action whenRetry, bool isMask = true)
	{
		// Fatal codes are diverted by CheckErrorCode before anything is built. The only button
		// reads RETRY and whenRetry runs after the hide, so it may show a new dialog or restart
		// the request.
		if( targetDialog != null ){
			return;
		}
		
		if( !this.CheckErrorCode( errorCode ) ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Error)) as GameObject;

		ErrorDialogController c = dialog.GetComponent<ErrorDialogController>();
		c.SetupSingle(title, explain, StringUtility.RETRY, (int)errorCode);
		
		Show(c, (index)=>{
			this.Hide(null);
			
			if( whenRetry != null ){
				this.hideCallback += whenRetry;
			}
				
		} , isMask);
	}
	
	public void ShowRetryDialog(string title, string explain, WWW_ERROR_CODE errorCode, System.Action whenRetry, System.Action whenCanceled, bool isMask = true)
	{
		if( targetDialog != null ){
			return;
		}
		
		if( !this.CheckErrorCode( errorCode ) ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Error)) as GameObject;
		
		ErrorDialogController c = dialog.GetComponent<ErrorDialogController>();
		c.SetupDouble(title, explain, StringUtility.RETRY, StringUtility.NO, (int)errorCode);

		// Index 0 is the NO button: pending WWWManager work is cleared before whenCanceled is
		// queued. Index 1 is RETRY. Any other index only hides.
		this.Show(c, (index)=>{
			this.Hide(null);
				
			if( index == 0 ){
				WWWManager.Instance.Clear();
				if( whenCanceled != null ){
					this.hideCallback += whenCanceled;
				}
			}else if( index == 1 ){
				if( whenRetry != null ){
					this.hideCallback += whenRetry;
				}
			}
			
		} , isMask);
	}
	
	private bool CheckErrorCode(WWW_ERROR_CODE errorCode)
	{
		// Returns false, after showing the fatal dialog, when WWWManager classes the code as
		// fatal; every caller here then abandons its own dialog.
		if( WWWManager.IsFatalError( errorCode ) ){
			this.ShowFatalErrorDialog( errorCode );
			return false;
		}
		return true;
	}

	public void ShowFatalErrorDialog(WWW_ERROR_CODE errorCode, System.Action onCompleted = null)
	{
		// Dispatches each fatal code to its dialog; ClientVersionFailed ignores onCompleted, and a
		// code with no case reaches GameUtility.FatalError tagged with TAG. Most helpers build
		// through ShowSimpleDialog or ShowDialog and so show nothing while another dialog is
		// tracked.
		switch( errorCode ){
		case WWW_ERROR_CODE.ClientVersionFailed:
			ShowClientVersionUpDialog(true);
			break;
		case WWW_ERROR_CODE.Maintenance:
			ShowMaintenanceDialog(true, onCompleted);
			break;
		case WWW_ERROR_CODE.VersionUpdated:
			ShowReturnTitleDialog(true, onCompleted);
			break;
		case WWW_ERROR_CODE.ReloadData:
			ShowReloadDataDialog(true, onCompleted);
			break;
		case WWW_ERROR_CODE.CheatUserData:
			ShowCheatUserDialog(true, onCompleted);
			break;
		case WWW_ERROR_CODE.LimitFreezeUserData:
			ShowLimitFreezeUserDataDialog(true, onCompleted);
			break;
		case WWW_ERROR_CODE.FreezeUserData:
			ShowFreezeUserDataDialog(true, onCompleted);
			break;
		default:
			GameUtility.FatalError(TAG, "Fatal error occur:" + errorCode);
			break;
		}
	}

	/// <summary>
	/// Coroutine that yields one frame and then invokes onCompleted; ShowMpErrorDialog uses it to
	/// report completion on the next frame when it skips its dialog.
	/// </summary>
	System.Collections.IEnumerator WaitOneFrame(System.Action onCompleted)
	{
		yield return null;
		Ext.ActionUtility.SafeInvoke(onCompleted);
	}

	public void ShowMpErrorDialog(WWW_ERROR_CODE errorCode, System.Action onCompleted, bool isKickedOnTitle = false)
	{
		// Maps coop error codes to simple masked dialogs whose OK runs onCompleted. A code with no
		// case shows nothing and never calls onCompleted.
		switch (errorCode) {
		case WWW_ERROR_CODE.MpEventNotBeingHeld:
			bool isShowed = true;
			
			// 入室画面では MpManager の初期化前に showDialog を読んだ場合のため
			if (!MpManager.IsNullInstance) {
				// isShowed ends true when the dialog should appear: always when MpManager has no
				// instance, otherwise only the first time, because the flag on MpManager is set
				// here and stays set. Two such errors in a row: the first shows the dialog, the
				// second only delays onCompleted by one frame.
				isShowed = !MpManager.Instance.IsMpEventNotBeingHeldDlgShowed;
				MpManager.Instance.IsMpEventNotBeingHeldDlgShowed = true;
			}
			
			if (isShowed) {
				this.ShowSimpleDialog("協力マップの\nイベント期間が終了しました", StringUtility.OK,
				                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			} else {
				StartCoroutine(this.WaitOneFrame(onCompleted));
			}
			break;
				
		case WWW_ERROR_CODE.MpRoomNotFound:
			this.ShowSimpleDialog("該当のルームは存在しません", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;
				
		case WWW_ERROR_CODE.MpRoomExpired:
			this.ShowSimpleDialog("ルームの有効期間が終了しました", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;
				
		case WWW_ERROR_CODE.MpMatchingStatusIsKicked:
			// isKickedOnTitle chooses both the body text and the button label.
			this.ShowSimpleDialog(isKickedOnTitle ? StringUtility.Dialogs.CoopErrorDialog.BodyKickedOnTitle : StringUtility.Dialogs.CoopErrorDialog.BodyKicked, 
			                      isKickedOnTitle ?  StringUtility.OK : StringUtility.YES,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;
			
		case WWW_ERROR_CODE.MpDungeonRecoverFailure:
			this.ShowSimpleDialog("再開処理の例外が発生しました", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;
				
		case WWW_ERROR_CODE.MpServerFailureData:
		case WWW_ERROR_CODE.MpServerFailureDataJsonDecoding:
		case WWW_ERROR_CODE.MpServerFailureDataJsonEncoding:
		case WWW_ERROR_CODE.MpDungeonFinishNotMatchedEvent:
		case WWW_ERROR_CODE.MpDungeonFinishNotMatchedHash:
		case WWW_ERROR_CODE.MpErrorIdMin:
		case WWW_ERROR_CODE.MpServerFailureFw:
		case WWW_ERROR_CODE.MpRequestParamError:
		case WWW_ERROR_CODE.MpRequestParameterInsuffIcient:
		case WWW_ERROR_CODE.MpRequestDataInconsistency:
		case WWW_ERROR_CODE.MpEventInvalidId:
		case WWW_ERROR_CODE.MpMatchingStatusNotFound:
		case WWW_ERROR_CODE.MpMatchingStatusError:
		case WWW_ERROR_CODE.MpMatchingStatusIsNotReady:
		case WWW_ERROR_CODE.MpMatchingStatusIsNotJoinedRoom:
		case WWW_ERROR_CODE.MpMatchingStatusIsNotWaiting:
		case WWW_ERROR_CODE.MpMatchingUserNotFound:
		case WWW_ERROR_CODE.MpTreasureBoxInvalidCondition:
		case WWW_ERROR_CODE.MpMapCanNotMove:
			// These codes share one message that includes the numeric code, so a code whose value
			// is 123 would read Code:123.
			this.ShowSimpleDialog(string.Format("協力マップ処理の例外が発生しました\nCode:{0}", (int)errorCode), StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;

		case WWW_ERROR_CODE.MpRoomFortressCompleted:
		case WWW_ERROR_CODE.MpFortressMonstersCompleted:
			this.ShowSimpleDialog("完全撃破済み！\n他のメンバーが撃破しました！", StringUtility.OK, () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;

		case WWW_ERROR_CODE.MpDungeonAlreadyFinished:
			this.ShowSimpleDialog("ダンジョンの潜入情報に不整合が生じました\nタイトルに戻ります", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;

		case WWW_ERROR_CODE.MpDungeonAlreadyBreaking:
			this.ShowSimpleDialog("ダンジョンの潜入情報に不整合が生じました\nタイトルに戻ります", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;

		case WWW_ERROR_CODE.MpDungeonSecretBreakingFailed:
			this.ShowSimpleDialog("ダンジョンの開放期間が終了しました", StringUtility.OK,
			                      () => { Ext.ActionUtility.SafeInvoke(onCompleted); }, true);
			break;

		default:
			break;
		}
	}
	
	public void ShowMaintenanceDialog(bool isMask, System.Action onCompleted = null)
	{
		// Pending WWW work is cleared first. On the Title scene OK only closes the dialog and
		// onCompleted is ignored; in other scenes OK runs onCompleted or, when there is none,
		// returns to the title.
		WWWManager.Instance.Clear();

		if (SceneManager.Instance.Scene == SceneName.Title) {
			ShowSimpleDialog(StringUtility.MAINTENANCE_MESSAGE, StringUtility.OK, ()=>{
				return;
			}, isMask);
			
		} else {
			ShowSimpleDialog(StringUtility.MAINTENANCE_MESSAGE_GOTO_TITLE, StringUtility.OK, ()=>{
				if (onCompleted != null) {
					onCompleted();
				} else {
					SceneManager.Instance.GoToTitle();
				}
			}, isMask);
		}
	}

	public void ShowReturnTitleDialog(bool isMask, System.Action onCompleted = null)
	{
		// Clears pending WWW work; OK runs onCompleted if given, otherwise goes to the title.
		WWWManager.Instance.Clear();
		
		ShowSimpleDialog(StringUtility.RETURN_TITLE_MESSAGE, StringUtility.OK, ()=>{
			if (onCompleted != null) {
				onCompleted();
			} else {
				SceneManager.Instance.GoToTitle();
			}
		}, isMask);
	}
		
	
	// クライアントバージョンアップダイアログを表示
	void ShowClientVersionUpDialog(bool isMask)
	{
		// Outside the Title scene this becomes the return-to-title dialog. On the title the simple
		// dialog is built directly, without a busy check, and its button opens the URL constant
		// from GameUtility without hiding, so the dialog stays up and each press opens the URL
		// again.
		WWWManager.Instance.Clear();

		if (SceneManager.Instance.Scene != SceneName.Title) {
			this.ShowReturnTitleDialog(true, null);
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Simple)) as GameObject;
		SimpleDialogController ctr = dialog.GetComponent<SimpleDialogController>();
		ctr.Setup(StringUtility.CLIENTVERSIONUP_MESSAGE, StringUtility.CLIENTVERSIONUP_OK);

		Show(ctr, (index)=>{
			Application.OpenURL( GameUtility.URL_GOOGLE_PLAY );
		}, isMask);
	}
	
	void ShowReloadDataDialog(bool isMask, System.Action onCompleted = null)
	{
		// Same flow as ShowReturnTitleDialog with the reload message: OK runs onCompleted or,
		// without one, goes to the title.
		WWWManager.Instance.Clear();

		ShowSimpleDialog(StringUtility.RELOAD_DATA_MESSAGE, StringUtility.OK, ()=>{
			if (onCompleted != null) {
				onCompleted();
			} else {
				SceneManager.Instance.GoToTitle();
			}
		}, isMask);
	}
	
	public void ShowCheatUserDialog(bool isMask, System.Action onCompleted = null)
	{
		WWWManager.Instance.Clear();
		
		// Goes through ShowDialog with a nonzero error code, so the error prefab is used and the
		// code is passed to it; OK runs onCompleted or returns to the title.
		ShowDialog(StringUtility.EXCEPTION_TITLE, StringUtility.CHEAT_USER_ERROR_MESSAGE, StringUtility.OK, ()=>{
			if (onCompleted != null) {
				onCompleted();
			} else {
				SceneManager.Instance.GoToTitle();
			}
		}, isMask, 20010005);
	}
	
	public void ShowLimitFreezeUserDataDialog(bool isMask, System.Action onCompleted = null)
	{
		WWWManager.Instance.Clear();
		
		// The unfreeze time from WWWManager fills the month and day placeholders; an UnfreezedAt
		// on the 9th of March gives the arguments 3 and 9.
		DateTime unfreezedAt = WWWManager.Instance.UnfreezedAt;
		string message = string.Format(StringUtility.LIMIT_FREEZE_MESSAGE, unfreezedAt.Month, unfreezedAt.Day);
		
		ShowDialog(StringUtility.LIMIT_FREEZE_TITLE, message, StringUtility.OK, ()=>{
			if (onCompleted != null) {
				onCompleted();
			} else {
				SceneManager.Instance.GoToTitle();
			}
		}, isMask);
	}
	
	public void ShowFreezeUserDataDialog(bool isMask, System.Action onCompleted = null)
	{
		WWWManager.Instance.Clear();
		
		// Uses ShowDialog's default errorCode 0, so the common prefab is shown rather than the
		// error one.
		ShowDialog(StringUtility.FREEZE_TITLE, StringUtility.FREEZE_MESSAGE, StringUtility.OK, ()=>{
			if (onCompleted != null) {
				onCompleted();
			} else {
				SceneManager.Instance.GoToTitle();
			}
		}, isMask);
	}
	

	public void ShowSelectDialog(string title, string explain, string select1Label, string select2Label, System.Action whenSelect1, System.Action whenSelect2, bool isMask = true)
	{
		if( targetDialog != null ){
			return;
		}

		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Select)) as GameObject;
		
		CommonDialogController c = dialog.GetComponent<CommonDialogController>();
		// select2Label fills SetupDouble's first label and select1Label its second; the HidEvent
		// handler below maps SelectedIndex 0 to whenSelect1 and 1 to whenSelect2.
		c.SetupDouble(title, explain, select2Label, select1Label);
		ctr = c;
		
		if( whenSelect1 != null || whenSelect2 != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 0 && whenSelect1 != null && whenSelect1 != null ){
					this.hideCallback += whenSelect1;
				}
				
				if( dialog.SelectedIndex == 1 && whenSelect2 != null ){
					this.hideCallback += whenSelect2;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}

	public void ShowWebView(string url)
	{
		// Hands the URL to the web view helper; this method does not touch targetDialog or the
		// mask.
		BriterenWebViewHelper.Show( url );
	}

	public void ShowNativeBrowser(string url)
	{
		// Opens the URL through Unity's Application.OpenURL; no dialog is tracked for it.
		Application.OpenURL(url);
	}


	public void ShowEmbedObjDialog(string title, string explainTop, string explainBottom, GameObject embedObj, float embedObjHeight, string button1Label, string button2Label, string button3Label, System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask, bool isAnim)
	{
		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.EmbedObj)) as GameObject;

		EmbedObjDialogController c = dialog.GetComponent<EmbedObjDialogController>();
		c.Setup(title, explainTop, explainBottom, embedObj, embedObjHeight, button1Label, button2Label, button3Label);
		ctr = c;
		
		// Index 0, 1 and 2 select whenEnd1 to whenEnd3; any other index queues nothing, and every
		// click hides through _hide.
		if( whenEnd1 != null || whenEnd2 != null || whenEnd3 != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 0 && whenEnd1 != null ){
					this.hideCallback += whenEnd1;
				}
				
				if( dialog.SelectedIndex == 1 && whenEnd2 != null ){
					this.hideCallback += whenEnd2;
				}

				if( dialog.SelectedIndex == 2 && whenEnd3 != null ){
					this.hideCallback += whenEnd3;
				}
			};
		}
		
		Show(ctr, null, isMask, isAnim);
	}

	// 利用規約の同意
	public void ShowAgreementDialog(System.Action<int> callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.Agreement)) as GameObject;
		AgreementDialogController ctr = dialog.GetComponent<AgreementDialogController>();
			
		// isAnimated を true でしておかないと viewCamera に割り当てられた MenuController が
		// 「OnDisable()」されず、レイキャストがブロック解除されずに先に進めなくなる.
		Show(ctr, callback, isMask, true);
	}

	public void ShowUpdateUserInfoDialog(bool updateCogs, bool updateEmbs, System.Action close, System.Action goToUserInfo, bool isMask)
	{
		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UpdateUserInfo)) as GameObject;

		UpdateUserInfoDialogController c = dialog.GetComponent<UpdateUserInfoDialogController>();
		c.Setup(updateCogs, updateEmbs);
		ctr = c;
		
		// Index 1 queues goToUserInfo and 0 queues close; other indexes only hide.
		if( close != null || goToUserInfo != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 1 && goToUserInfo != null ){
					this.hideCallback += goToUserInfo;
				}
				
				if( dialog.SelectedIndex == 0 && close != null ){
					this.hideCallback += close;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}

	// データの復旧
	public void ShowRecoveryDataDialog(System.Action<int> callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.RecoveryData)) as GameObject;

		// The prefab must contain the Title, Explain and SubTitle text meshes at these paths; Find
		// returns null otherwise and GetComponent on it throws. The caller's callback replaces
		// _hide, so it receives every index and has to hide the dialog itself.
		var ctr = dialog.GetComponent<UIDialogViewController>();

		// タイトル
		UnityUtility.SetText (dialog.transform.Find ("Base/Contents/Title").GetComponent<tk2dTextMesh>(), StringUtility.Dialogs.RecoveryDataDialog.TITLE);
		// 説明文
		UnityUtility.SetText (dialog.transform.Find ("Base/Contents/Explain").GetComponent<tk2dTextMesh>(), StringUtility.Dialogs.RecoveryDataDialog.EXPLAIN);
		// 下部分の文章
		UnityUtility.SetText (dialog.transform.Find ("Base/Contents/SubTitle").GetComponent<tk2dTextMesh>(), StringUtility.Dialogs.RecoveryDataDialog.SUB_TITLE);
			
		Show(ctr, callback, isMask);
	}

	// アセットデータのダウンロード
	public void ShowRecoveryAssetDataDialog(string button1, string button2, string button3,
	                              bool button1Enabled, bool button2Enabled, bool button3Enabled,
	                              System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask)
	{
		if( targetDialog != null ){
			return;
		}

		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.RecoveryAssetData)) as GameObject;
		
		CommonDialogController c = dialog.GetComponent<CommonDialogController>();
		// Title and explain go to SetupTriple as null and are then written directly to the text
		// meshes found by path below; the button mapping is the same as Show3ButtonDialogExec.
		c.SetupTriple(null, null, button1, button2, button3, button1Enabled, button2Enabled, button3Enabled);
		ctr = c;

		// タイトル
		UnityUtility.SetText (dialog.transform.Find ("Base/Title/Text").GetComponent<tk2dTextMesh>(), StringUtility.Title.AssetBundle.DOWNLOAD_TITLE);

		// 説明文
		UnityUtility.SetText (dialog.transform.Find ("Base/Explain").GetComponent<tk2dTextMesh>(), StringUtility.Title.AssetBundle.DOWNLOAD_EXPLAIN);

		ctr.HidEvent += (UIDialogViewController dialog) =>
		{
			switch( dialog.SelectedIndex ){
			case 0: 
				if( whenEnd1 != null ) { this.hideCallback += whenEnd1; }
				break;
			case 1:
				if( whenEnd2 != null ) { this.hideCallback += whenEnd2; }
				break;
			default:
				if( whenEnd3 != null ) { this.hideCallback += whenEnd3; }
				break;
			}
		};
		
		Show(ctr, null, isMask);
	}

	public void ShowPolicyDialog(System.Action<int> callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.Policy)) as GameObject;
		PolicyDialogController ctr = dialog.GetComponent<PolicyDialogController>();
		
		// The callback replaces _hide, so the caller sees every index and is responsible for
		// hiding.
		Show(ctr, callback, isMask);
	}

	public void ShowSelectUnitDialog(int id, string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.SelectUnit)) as GameObject;
	
		SelectUnitDialogController c = dialog.GetComponent<SelectUnitDialogController>();
		c.Setup(explain, id, yesLabel, noLabel);
		ctr = c;
		
		// Same mapping as the yes/no dialog: index 1 queues whenYes and 0 queues whenNo.
		if( whenYes != null || whenNo != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 1 && whenYes != null ){
					this.hideCallback += whenYes;
				}
				
				if( dialog.SelectedIndex == 0 && whenNo != null ){
					this.hideCallback += whenNo;
				}
			};
		}

		Show(ctr, null, isMask);
	}

	public void ShowBreakDungeonDialog(int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitMasterModel> whenUnitSelected, bool animated){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakDungeon)) as GameObject;
		BreakDungeonDialogController ret = dialog.GetComponent<BreakDungeonDialogController>();
		ret.Setup(dungeonId, floorId, whenUnitSelected);

		// callback replaces _hide, so it receives each button index and must hide the dialog
		// itself; animated is passed straight to Show.
		Show(ret, callback, isMask, animated);
	}

	public void ShowBreakTechnicalDungeonDialog(int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitMasterModel> whenUnitSelected, bool animated){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakTechnicalDungeon)) as GameObject;
		BreakTechnicalDungeonDialogController ret = dialog.GetComponent<BreakTechnicalDungeonDialogController>();
		ret.Setup(dungeonId, floorId, whenUnitSelected);

		// Same flow as ShowBreakDungeonDialog with the technical-dungeon prefab and controller.
		Show(ret, callback, isMask, animated);
	}

	public void ShowTechnicalNgDialog(GameUtility.TechnicalNgReason reason, int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitModel> whenUnitSelected, System.Action<UnitMasterModel> whenUnitMasterSelected, bool animated){
		if (targetDialog != null) {
			
			return;
		}

		// Records the dungeon and floor in GamePlayManager before the dialog is built, and only
		// after the busy check has passed.
		GamePlayManager.Instance.SetDungeonFloor (dungeonId, floorId);

		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakTechnicalDungeon)) as GameObject;
		BreakTechnicalDungeonDialogController ret = dialog.GetComponent<BreakTechnicalDungeonDialogController>();
		// Reuses the technical break prefab in its NG mode with the reason and both selection
		// callbacks.
		ret.SetupNg(reason, dungeonId, floorId, whenUnitSelected, whenUnitMasterSelected);

		Show(ret, callback, isMask, animated);
	}

	public void ShowBreakChallengeDungeonDialog(int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitModel> whenUnitSelected, bool animated){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakChallengeDungeon)) as GameObject;
		BreakChallengeDungeonDialogController ret = dialog.GetComponent<BreakChallengeDungeonDialogController>();
		ret.Setup(dungeonId, floorId, whenUnitSelected);

		// Challenge variant; its unit callback takes a UnitModel rather than a UnitMasterModel.
		Show(ret, callback, isMask, animated);
	}

	public void ShowBreakCoopDungeonDialog(FmNode node, MpRtMapPointModel rtMapPoint, int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitMasterModel> whenUnitSelected, bool animated){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakCoopDungeon)) as GameObject;
		BreakCoopDungeonDialogController ret = dialog.GetComponent<BreakCoopDungeonDialogController>();
		ret.Setup(node, rtMapPoint, dungeonId, floorId, whenUnitSelected);

		// Coop variant; the map node and runtime map point are passed to the controller together
		// with the dungeon and floor.
		Show(ret, callback, isMask, animated);
	}
	
	public void ShowCoopNgDialog(FmNode node, GameUtility.TechnicalNgReason reason, int dungeonId, int floorId, System.Action<int> callback, bool isMask, System.Action<UnitModel> whenUnitSelected, System.Action<UnitMasterModel> whenUnitMasterSelected, bool animated){
		if (targetDialog != null) {
			return;
		}

		// As in ShowTechnicalNgDialog, the floor is stored in GamePlayManager only once the busy
		// check has passed.
		GamePlayManager.Instance.SetDungeonFloor (dungeonId, floorId);

		GameObject dialog = Instantiate(GetDialog(eDialogType.BreakCoopDungeon)) as GameObject;
		BreakCoopDungeonDialogController ret = dialog.GetComponent<BreakCoopDungeonDialogController>();
		ret.SetupNg(node, reason, dungeonId, floorId, whenUnitSelected, whenUnitMasterSelected);

		Show(ret, callback, isMask, animated);
	}


	public void ShowClearBonusDialog(RewardModel rModel, bool toBox, System.Action whenEnd, bool isMask){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.ClearBonus)) as GameObject;
		ClearBonusDialogController c = dialog.GetComponent<ClearBonusDialogController>();
		c.Setup(rModel, toBox);


		// Any button hides, and whenEnd runs after the hide.
		Show(c, (index)=>{
			this.Hide(null);
			
			if( whenEnd != null ){
				this.hideCallback += whenEnd;
			}

		} , isMask);
	}

	public void ShowClearBonusDialog(GameUtility.RewardType type, int cnt, bool toBox, System.Action whenEnd, bool isMask){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.ClearBonus)) as GameObject;
		ClearBonusDialogController c = dialog.GetComponent<ClearBonusDialogController>();
		// Overload built from a reward type and count instead of a RewardModel; the click flow is
		// identical.
		c.Setup(type, cnt, toBox);


		Show(c, (index)=>{
			this.Hide(null);
			
			if( whenEnd != null ){
				this.hideCallback += whenEnd;
			}

		} , isMask);
	}

	public void ShowOptionDialog(System.Action<int> callback, bool isMask)
	{
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.Option)) as GameObject;
		OptionDialogViewController ret = dialog.GetComponent<OptionDialogViewController>();

		// Always shown animated, whatever the caller's mask choice.
		Show(ret, callback, isMask, true);
	}

	public void ShowSystemOptionDialog(System.Action<int> callback = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.SystemOption)) as GameObject;
		CommonOptionDialogViewController ret = dialog.GetComponent<CommonOptionDialogViewController>();
		// The shared common-option controller gets its title and a BACK label; the coop variant
		// below differs only in prefab and title.
		ret.Setup(StringUtility.Dialogs.SystemOptionDialog.TITLE, StringUtility.BACK);
		
		Show(ret, callback, isMask, true);
	}

	public void ShowCoopOptionDialog(System.Action<int> callback = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopOption)) as GameObject;
		CommonOptionDialogViewController ret = dialog.GetComponent<CommonOptionDialogViewController>();
		ret.Setup(StringUtility.Dialogs.CoopOptionDialog.TITLE, StringUtility.BACK);
		
		Show(ret, callback, isMask, true);
	}
	
	public void ShowBattleOptionDialog(System.Action<int> callback = null, bool isMask = true)
	{
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BattleOption)) as GameObject;
		BattleOptionDialogViewController ret = dialog.GetComponent<BattleOptionDialogViewController>();
		
		// Animated like the other option dialogs; the caller's callback receives every index.
		Show(ret, callback, isMask, true);
	}

	public void ShowBattleIntruderRewardDialog(int[] bonuses, AddUnitModel[] units, System.Action whenEnd, bool isMask){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.BattleIntruderReward)) as GameObject;
		BattleIntruderRewardDialogController c = dialog.GetComponent<BattleIntruderRewardDialogController>();
		c.Setup(bonuses, units);


		Show(c, (index)=>{
			this.Hide(null);
			// whenEnd is appended without a null check; += with a null delegate leaves
			// hideCallback unchanged.
			this.hideCallback += whenEnd;
			
		} , isMask);
	}

	public void ShowUnitBoxLimitDialog(int over, UnitBoxLimitType type = UnitBoxLimitType.Info, bool isMask = true){
		if (targetDialog != null) {
			return;
		}
		GameObject dialog = Instantiate(GetDialog(eDialogType.UnitBoxLimit)) as GameObject;
		UnitBoxLimitDialogController c = dialog.GetComponent<UnitBoxLimitDialogController>();
		c.Setup(over, type);


		// The tab switch runs before Hide. Index 0 flags the shop to scroll to its bottom and
		// opens the Shop tab; any other index opens the Monster tab. Without a MenuTab-tagged
		// object the tabs are left alone but the dialog still hides.
		Show(c, (index)=>{

			if (menuTab == null) {
				GameObject tabObj = GameObject.FindGameObjectWithTag("MenuTab");
				if (tabObj != null) {
					this.menuTab = tabObj.GetComponent<UITabController>();
				}
			} 
			if (menuTab != null) {
				if (index == 0) {
					MenuManager.Instance.IsShopScrollToBottom = true;
					menuTab.GoToTab(GameUtility.TabType.Shop, 0);
				} else {
					menuTab.GoToTab(GameUtility.TabType.Monster, 0);
				}
			}
			
			this.Hide(null);
			
		} , isMask);
	}
	
	/// <summary>
	/// Shared by the sell and composition dialogs: only index 1 queues whenYes and any other index
	/// only hides.
	/// </summary>
	private void ShowUnitConfirmDialog(UnitConfirmDialogController.DialogType type,  string title, string explain, string yesLabel, UnitModel baseUnitModel, IList<UnitModel> unitModels, int soulSlotOpenUnitCount, IList<BadgeModel> badges, System.Action whenYes, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UnitCompose)) as GameObject;
		
		UnitConfirmDialogController c = dialog.GetComponent<UnitConfirmDialogController>();
		c.Setup(title, explain, yesLabel, baseUnitModel, unitModels , soulSlotOpenUnitCount, badges, type);
		
		
		this.Show(c, (index)=>{
			this.Hide(null);
			
			if( index == 1 ){
				this.hideCallback += whenYes;
			}
			
		} , isMask);
	}
	
	public void ShowUnitSellDialog(string title, string explain, string yesLabel, UnitModel[] unitModels, System.Action whenYes, bool isMask) {
		// Sell passes no base unit, no badges and 0 as soulSlotOpenUnitCount.
		ShowUnitConfirmDialog (UnitConfirmDialogController.DialogType.Sell, title, explain, yesLabel, null, unitModels , 0, null, whenYes, isMask);
	}

	public void ShowUnitCompositionDialog(string title, string explain, string yesLabel, UnitModel baseUnitModel, IList<UnitModel> unitModels, int soulSlotOpenUnitCount, IList<BadgeModel> badges, System.Action whenYes, bool isMask) {
		ShowUnitConfirmDialog (UnitConfirmDialogController.DialogType.Composition, title, explain, yesLabel, baseUnitModel, unitModels, soulSlotOpenUnitCount, badges, whenYes, isMask);
	}
	
	public void ShowUnitCompositionByJewelDialog(string title, string explain, string yesLabel, UnitModel baseUnitModel, IList<JewelModel> jewels, int soulSlotOpenUnitCount, IList<BadgeModel> badges, System.Action whenYes, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UnitCompose)) as GameObject;
		
		UnitConfirmDialogController c = dialog.GetComponent<UnitConfirmDialogController>();
		// Same prefab and controller as composition, set up with jewels instead of units.
		c.SetupJewel(title, explain, yesLabel, baseUnitModel, jewels , soulSlotOpenUnitCount, badges);
		
		
		this.Show(c, (index)=>{
			this.Hide(null);
			
			if( index == 1 ){
				this.hideCallback += whenYes;
			}
			
		} , isMask);
	}

	public void ShowGuildJoinDialog(GuildListModel model, System.Action whenJoined, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildJoinWithBuff)) as GameObject;
		
		GuildJoinDialogController c = dialog.GetComponent<GuildJoinDialogController>();
		// The controller receives whenJoined itself and Show has no handler, so a click hides
		// through _hide.
		c.Setup(model, StringUtility.GUILD_JOIN_DIALOG_TITLE, StringUtility.GUILD_JOIN_DIALOG_EXPLAIN, StringUtility.APPLY, whenJoined);
		Show(c, null, isMask);
	}

	public void ShowGuildAcceptInvitationDialog(GuildListModel model, System.Action whenJoined, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildJoinWithBuff)) as GameObject;
		
		GuildJoinDialogController c = dialog.GetComponent<GuildJoinDialogController>();
		// Same controller as the join dialog with the invitation texts and the JOIN label.
		c.Setup(model, StringUtility.GUILD_JOIN_TITLE, StringUtility.GUILD_JOIN_EXPLAIN, StringUtility.JOIN, whenJoined);
		Show(c, null, isMask);
	}

	public void ShowGuildJoinCancelWithBuffDialog(GuildListModel model, string title, string explain, string explain2, string explain3, string buttonYes, string buttonNo, System.Action whenJoined) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildJoinCancelWithBuff)) as GameObject;
		
		GuildJoinCancelDialogController c = dialog.GetComponent<GuildJoinCancelDialogController>();
		c.Setup(model, title, explain, explain2, explain3, buttonYes, buttonNo, whenJoined);
		// Mask is always on here, whatever the caller prefers.
		Show(c, null, true);
	}

	public void ShowGuildNameDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildCreate)) as GameObject;
		
		GuildNameDialogController ctr = dialog.GetComponent<GuildNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		ctr.SetupGuildName(title, explain, yesLabel, noLabel, camera);
		Show(ctr, (int index)=>{
			this.Hide(null);

			if( index == 1 ){
				// InputText is read inside hideCallback, so whenSubmit gets the text as it stands
				// when the hide completes.
				this.hideCallback += ()=>{
					if( whenSubmit != null ) whenSubmit(ctr.InputText);
				};
			}
			
		}, isMask);
	}

	public void ShowInputIdDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, System.Action whenCanceled, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildCreate)) as GameObject;
		
		GuildNameDialogController ctr = dialog.GetComponent<GuildNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Reuses the guild-name prefab in input mode; the validator decides which strings are
		// accepted and submit or cancel are reported by the controller.
		ctr.SetupInput(title, explain, yesLabel, noLabel, camera, whenSubmit, whenCanceled, GameUtility.IsValidUserIdString );
		Show(ctr, null, isMask);
	}

	public void ShowGuildCreationDialog(string guildName, GameUtility.GuildStance stance, int[] message, System.Action whenCreate, System.Action whenCanceled , System.Action whenStance, System.Action whenPolicy, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildCreation)) as GameObject;
		
		GuildCreationDialogController ctr = dialog.GetComponent<GuildCreationDialogController>();
		ctr.SetupCreation(guildName, stance, message, whenStance, whenPolicy);
		Show(ctr, (int index)=>{
			this.Hide(null);
			
			// Index 1 queues whenCreate and 0 whenCanceled; other indexes, such as stance or
			// policy buttons handled inside the controller, only hide here.
			if( index == 1 ){
				this.hideCallback += whenCreate;
			} else if( index == 0) {
				this.hideCallback += whenCanceled;
			}
			
		}, isMask);
	}

	public void ShowGuildChangeDetailDialog(string guildName, GameUtility.GuildStance stance, int[] message, System.Action whenChange, System.Action whenStance, System.Action whenPolicy, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildCreation)) as GameObject;
		
		GuildCreationDialogController ctr = dialog.GetComponent<GuildCreationDialogController>();
		ctr.SetupChange(guildName, stance, message, whenStance, whenPolicy);
		Show(ctr, (int index)=>{
			this.Hide(null);
			
			// Only index 1 queues whenChange; every other index just hides.
			if( index == 1 ){
				this.hideCallback += whenChange;
			}
		}, isMask);
	}

	public void ShowInputMdCodeDialog(System.Action<string> whenSubmit, System.Action whenCanceled) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildCreate)) as GameObject;
		
		GuildNameDialogController ctr = dialog.GetComponent<GuildNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Same input prefab as the user id dialog with the transfer-code texts and the MdCode
		// validator; the mask is always on.
		ctr.SetupInput( StringUtility.DIALOG_TRANSFER_TRANS_CODE_TITLE,
		                StringUtility.DIALOG_TRANSFER_TRANS_CODE_EXPLAIN,
		                StringUtility.OK,
		                StringUtility.BACK,
		                camera,
		                whenSubmit,
		                whenCanceled,
		                GameUtility.IsValidMdCodeString );
		Show(ctr, null, true);
	}

	public void ShowMenuDialog(string title, string explain, string yesLabel, string noLabel, System.Action whenYes, bool isMask = true) {
		// Yes/no dialog without a no callback or error code; any click hides it.
		ShowYesNoDialog(title, explain, yesLabel, noLabel, whenYes, null, isMask);
	}

	public void ShowOkDialog(string title, string explain, string okLabel, System.Action whenYes, bool isMask) {
		// Thin alias of ShowDialog with errorCode 0, so the common prefab is used.
		ShowDialog(title, explain, okLabel, whenYes, isMask);
	}

	public void ShowTopNewsDialog(string news, System.Action whenEnd, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.TopNews)) as GameObject;
		
		TopNewsDialogController ctr = dialog.GetComponent<TopNewsDialogController>();
		ctr.Setup();
		// The news text is shown only after ShowedEvent and hidden again before Hide on click.
		ctr.ShowedEvent += (UIDialogViewController dialog) =>
		{
			ctr.ShowText(news);
		};

		Show(ctr, (int index)=>{
			ctr.HideText();
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowMailDialog(MailModel mail, AdminDetailMsgData detailMsgData, System.Action whenEnd, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		// Mails whose IsGvmReward is true pick their own prefab; both kinds use
		// MailDialogController.
		GameObject dialog = Instantiate(GetDialog ((mail.IsGvmReward) ? eDialogType.GvmRewardMail : eDialogType.Mail)) as GameObject;
		
		MailDialogController ctr = dialog.GetComponent<MailDialogController>();
		ctr.Setup(mail, detailMsgData);
		Show(ctr, (int index) =>{
			// The clicked index is stored in mail.receiveState before hiding.
			mail.receiveState = index;
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowUserIdDialog(int userId, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UserId)) as GameObject;
		
		UserIdDialogController ctr = dialog.GetComponent<UserIdDialogController>();
		ctr.Setup(userId);
		Show(ctr, null, isMask);
	}
	
	public void ShowUserNameDialog(string title, string explain, string yesLabel, string noLabel, System.Action<string> whenSubmit, bool isMask) {
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.UserName)) as GameObject;
		
		UserNameDialogController ctr = dialog.GetComponent<UserNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// The controller reports submission through whenSubmit; Show has no handler, so clicks
		// hide through _hide.
		ctr.Setup(title, explain, yesLabel, noLabel, camera, whenSubmit);
		Show(ctr, null, isMask);
	}

	public void ShowRegistUserNameDialog(System.Action<string> whenSubmit) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UserName)) as GameObject;
		
		UserNameDialogController ctr = dialog.GetComponent<UserNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Registration variant with the tutorial texts; the mask is always on.
		ctr.SetupRegist(StringUtility.Tutorial.TUTORIAL_NAME_INPUT_TITLE, StringUtility.Tutorial.TUTORIAL_NAME_INPUT_EXPLAIN,
		                StringUtility.Tutorial.TUTORIAL_NAME_INPUT_EXPLAIN2,StringUtility.INPUT, camera, whenSubmit);
		Show(ctr, null, true);
	}

	public void ShowDeckNameDialog(System.Action<string> whenSubmit) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UserName)) as GameObject;
		
		UserNameDialogController ctr = dialog.GetComponent<UserNameDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Reuses the user name prefab with the deck name texts and CHANGE/BACK labels.
		ctr.Setup(StringUtility.Dialogs.DeckNameDialog.Title, StringUtility.Dialogs.DeckNameDialog.Explain,
		          StringUtility.CHANGE, StringUtility.BACK, camera, whenSubmit);
		Show(ctr, null, true);
	}

	public void ShowGuildAcceptDialog(GuildRequestMemberModel model, System.Action whenAccepted, System.Action whenDenied, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
		GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
		c.SetupRequest(model, StringUtility.GUILD_ACCEPT_DIALOG_TITLE, StringUtility.GUILD_ACCEPT_DIALOG_EXPLAIN, StringUtility.GUILD_ACCEPT_DIALOG_YES, StringUtility.NO);
		Show(c, (int index) => {
			this.Hide(null);
			// Index 1 queues whenAccepted and 0 whenDenied.
			if (index == 1) {
				this.hideCallback += whenAccepted;
			} else if (index == 0) {
				this.hideCallback += whenDenied;
			}
		}, isMask);
	}

	public void ShowGuildRecruitDialog(GuildSimpleMemberListModel model, System.Action whenAccepted, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
		GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
		c.SetupSimple(model, StringUtility.GUILD_RECRUIT_DIALOG_TITLE, StringUtility.GUILD_RECRUIT_DIALOG_EXPLAIN, StringUtility.GUILD_RECRUIT_DIALOG_YES, StringUtility.BACK);
		Show(c, (int index) => {
			this.Hide(null);
			// Only index 1 queues whenAccepted; BACK and others only hide.
			if (index == 1) {
				this.hideCallback += whenAccepted;
			}
		}, isMask);
	}

	public void ShowGuildMemberDialog(GuildMemberModel model, string title, string explain, string yesLabel, string noLabel, System.Action whenYes, bool isMask) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
		GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
		c.Setup(model, title, explain, yesLabel , noLabel);
		Show(c, (int index) => {
			this.Hide(null);
			if (index == 1) {
				this.hideCallback += whenYes;
			}
		}, isMask);
	}

	public void ShowGuildCancelRecruitDialog(GuildRequestMemberModel model, System.Action whenYes, bool isMask = true) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
		GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
		c.SetupRequest(model, StringUtility.GUILD_CANCEL_RECRUIT_DIALOG_TITLE, StringUtility.GUILD_CANCEL_RECRUIT_DIALOG_EXPLAIN, StringUtility.CANCELLATION, StringUtility.NO);
		Show(c, (int index) => {
			this.Hide(null);
			if (index == 1) {
				this.hideCallback += whenYes;
			}
		}, isMask);
	}

	public void ShowGuildPolicyDialog(System.Action whenExpert, System.Action whenNormal, System.Action whenBeginner, bool isMask = true) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildPolicy)) as GameObject;
		GuildPolicyDialogController c = dialog.GetComponent<GuildPolicyDialogController>();
		Show(c, (int index) => {
			this.Hide(null);
			// Indexes 1 to 3 select expert, normal and beginner; 0 or any other index only hides.
			if (index == 1) {
				if (whenExpert != null) {
					this.hideCallback += whenExpert;
				}
			} else if (index == 2) {
				if (whenNormal != null) {
					this.hideCallback += whenNormal;
				}
			} else if (index == 3) {
				if (whenBeginner != null) {
					this.hideCallback += whenBeginner;
				}
			}
		}, isMask);
	}

	public void ShowGuildMessageDialog(int[] message, string yesButton, System.Action<int[]> whenYes, System.Action whenCanceled, bool isMask = true) {
		if( targetDialog != null ){
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMessage)) as GameObject;
		GuildMessageDialogController c = dialog.GetComponent<GuildMessageDialogController>();
		c.Setup(message, yesButton, whenYes, whenCanceled);
		// Submit and cancel are reported by the controller; clicks hide through _hide.
		Show(c, null, isMask);
	}

	public void ShowPurchaseDialog(System.Action under16, System.Action under20, System.Action over20, System.Action whenCanceled, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Purchase)) as GameObject;
		PurchaseDialogController c = dialog.GetComponent<PurchaseDialogController>();
		
		Show(c, (int index) => {
			this.Hide(null);
			// Indexes 1 to 3 map to the three purchase callbacks; index 0 appends whenCanceled
			// without a null check, which += tolerates.
			if (index == 1) {
				if (under16 != null) {
					this.hideCallback += under16;
				}
			} else if (index == 2) {
				if (under20 != null) {
					this.hideCallback += under20;
				}
			} else if (index == 3) {
				if (over20 != null) {
					this.hideCallback += over20;
				}
			} else if (index == 0) {
				this.hideCallback += whenCanceled;
			}
			
		}, isMask);
	}

	public void ShowLoginBonusDialog(PurchaseBonusData bonusData, bool effectOn, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.LoginBonus)) as GameObject;
		LoginBonusDialogController c = dialog.GetComponent<LoginBonusDialogController>();
		c.Setup(bonusData, effectOn);
		
		// Any button hides, and whenEnd runs afterwards.
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}
	
	public void ShowUnitExploreDialog(ExploreAcquireResultModel model, int expDiff, int levelDiff, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.UnitExplore)) as GameObject;
		UnitExploreDialogController c = dialog.GetComponent<UnitExploreDialogController>();
		c.Setup(model, expDiff, levelDiff);
		
		// Same single-callback flow as the login bonus dialog.
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}
	
	public void ShowTimeSelectDialog(System.Action<int> whenEnd, bool isMask = true) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.TimeSelect)) as GameObject;
		TimeSelectDialogController c = dialog.GetComponent<TimeSelectDialogController>();
		c.Setup();
		
		// whenEnd is wrapped so it receives the selected index after the hide.
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += ()=>{
				whenEnd(index);
			};
		}, isMask);
	}
	
	public void ShowTicketSelectDialog(bool isBpFever, System.Action<int> whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.TicketSelect)) as GameObject;
		TicketSelectDialogController c = dialog.GetComponent<TicketSelectDialogController>();
		// Passes the user's current VsTicket count from UserManager.
		c.Setup(UserManager.Instance.User.VsTicket, isBpFever);
		
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += ()=>{
				whenEnd(index);
			};
		}, isMask);
	}
	
	public void ShowTutorialDialog(string[] explains, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		if( targetDialog != null ){
			return;
		}
		
		// Same paging as ShowSimpleImageDialog without images: with two explains the button reads
		// NEXT, the first click shows page 1 and relabels it OK, and the second click hides and
		// queues whenEnd.
		GameObject dialog = Instantiate(GetDialog(eDialogType.Simple)) as GameObject;
		
		SimpleDialogController ctr = dialog.GetComponent<SimpleDialogController>();
		string ok = null;
		
		if( explains.Length <= 1 ){
			ok = StringUtility.OK;
		}else{
			ok = StringUtility.NEXT;
		}
		
		var cnt = 0;
		
		ctr.Setup(explains[0], ok, GameUtility.TutorialDialogPosition[(int)pos]);
		Action onClick = null;
		onClick = () => {
			if ( cnt == explains.Length-1 )
			{
				Hide(null);
				hideCallback += whenEnd;
			}else{
				cnt++;
				ctr.SetExplain( explains[cnt] );
				if ( cnt == explains.Length-1 )
				{
					// 最後
					ctr.SetButtonLabel( StringUtility.OK );
				}
				this.clickedButtonAtIndex = (int index) => { onClick(); };
			}
			
		};

		Show(ctr, (index) => {
			onClick();
			
		}, isMask);
	}
	
	public void ShowTutorialDialog(string explain, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// A single text gives one page with an OK button; the first click closes.
		this.ShowTutorialDialog(new string[]{explain}, pos, whenEnd, isMask);
	}
	
	public void ShowShihandaiDialog(string _explain, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// スケジュールの設定のため翻訳時にページ区切りにあえてタグを付与している箇所がある
		string str = _explain.Replace("#", "\n");
		// '#' becomes a line break and '@' separates pages, so "A#B@C" yields the two pages "A\nB"
		// and "C". "@"[0] is the char '@' for the Split overload.
		string[] explains = str.Split("@"[0]);

		this.ShowShihandaiDialog (explains, pos, whenEnd, isMask);
	}

	public void ShowShihandaiDialog(string[] explains, GameUtility.DialogPosition pos, System.Action whenEnd, bool isMask = false)
	{
		// No NEXT/OK relabelling here; each click advances one page and the click on the last page
		// hides and queues whenEnd.
		if( targetDialog != null ){
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.Shihandai)) as GameObject;
		ShihandaiDialogController ctr = dialog.GetComponent<ShihandaiDialogController>();

		var cnt = 0;
		
		ctr.Setup(explains[0], GameUtility.TutorialDialogPosition[(int)pos]);
		Action onClick = null;
		onClick = () => {
			if ( cnt == explains.Length-1 )
			{
				this.Hide(null);
				this.hideCallback += whenEnd;
			}else{
				cnt++;
				ctr.SetExplain( explains[cnt] );
				this.clickedButtonAtIndex = (int index) => { onClick(); };
			}			
		};

		Show(ctr, (index)=>{
			onClick();
		}, isMask); 
	}

	public void ShowShihandaiSelectDialog(string explain, string yesLabel, string noLabel, System.Action whenYes, System.Action whenNo, bool isMask = false)
	{
		// This select dialog skips the busy check; index 1 queues whenYes and 0 whenNo.
		UIDialogViewController ctr = null;

		GameObject dialog = Instantiate(GetDialog( eDialogType.ShihandaiSelect )) as GameObject;
		
		ShihandaiDialogController c = dialog.GetComponent<ShihandaiDialogController>();
		c.Setup(explain, yesLabel, noLabel);
		ctr = c;
		
		if( whenYes != null || whenNo != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( dialog.SelectedIndex == 1 && whenYes != null ){
					this.hideCallback += whenYes;
				}
				
				if( dialog.SelectedIndex == 0 && whenNo != null ){
					this.hideCallback += whenNo;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}
	
	public void ShowGachaDialog(int gp, int gachaCost, System.Action<int> whenGacha) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Gacha)) as GameObject;
		GachaDialogController c = dialog.GetComponent<GachaDialogController>();
		// whenGacha goes to the controller; the mask is always on and clicks hide through _hide.
		c.Setup(gp, gachaCost, whenGacha);
		Show(c, null, true);
	}

	public void ShowPremiumGachaDialog(GameUtility.PremiumGachaType _type, int _number, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.PremiumGacha)) as GameObject;
		PremiumGachaDialogController c = dialog.GetComponent<PremiumGachaDialogController>();
		c.Setup(_type, _number);
		
		// Any button hides; whenEnd, if given, runs afterwards.
		Show(c, (index) => {
			this.Hide(null);
			if (whenEnd != null) {
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	public void ShowBattleUserDialog(BattleUserModel model, System.Action whenYes, System.Action whenTicketSelect,  bool isMask , bool needResetBetStone) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.BattleUser)) as GameObject;
		BattleUserDialogController c = dialog.GetComponent<BattleUserDialogController>();
		// The controller receives the yes and ticket-select callbacks and the reset flag; Show has
		// no handler.
		c.Setup(model, StringUtility.RANKING_BATTLE_START_TITLE, StringUtility.RANKING_BATTLE_START_YES, StringUtility.BACK, whenYes, whenTicketSelect, needResetBetStone);
		
		Show(c, null, isMask);
	}

	public void ShowGuildJoinGameDialog(UnitModel model, string name, string level, int stance, int[] policy, System.Action whenYes, System.Action whenNo, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildJoinGame)) as GameObject;
		GuildJoinGameDialogController c = dialog.GetComponent<GuildJoinGameDialogController>();
		// Both callbacks are handed to the controller; clicks hide through _hide.
		c.Setup(model, name, level, stance, policy, whenYes, whenNo);
		Show(c, null, isMask);
	}

	public void ShowGuildRecruitGameDialog(UnitModel model, string name, string rank, System.Action whenYes, System.Action whenNo, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildRecruitGame)) as GameObject;
		GuildRecruitGameDialogController c = dialog.GetComponent<GuildRecruitGameDialogController>();
		// Recruit texts and labels come from StringUtility; callbacks are handled by the
		// controller.
		c.Setup(model, name, rank, StringUtility.GUILD_RECRUIT_DIALOG_TITLE, StringUtility.GUILD_RECRUIT_DIALOG_EXPLAIN, StringUtility.GUILD_RECRUIT_DIALOG_YES, StringUtility.BACK, whenYes, whenNo);
		Show(c, null, isMask);
	}

	public void ShowSortDialog(int depth, SortUtility.SortPlace place, System.Action<int> whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}

		// A negative depth selects the plain sort prefab and a depth of 0 or more the custom one;
		// both carry SortDialogController and whenEnd gets the selected index after the hide.
		var dialogType = depth < 0 ?
			eDialogType.Sort : eDialogType.CustomSort;
		
		GameObject dialog = Instantiate(GetDialog(dialogType)) as GameObject;
		SortDialogController c = dialog.GetComponent<SortDialogController>();
		c.Setup(depth, place);
		
		Show(c, (selectedIndex) => {
			this.Hide(null);
			this.hideCallback += () => {
				whenEnd(selectedIndex);
			};
		}, isMask);
	}
	
	public void ShowSortSelectDialog(SortUtility.SortPlace place, System.Action<int> whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CustomSortSelect)) as GameObject;
		var c = dialog.GetComponent<SortSelectCustomDialogController>();
		c.Setup(place);
		
		// whenEnd receives the selected index after the hide.
		Show(c, (selectedIndex) => {
			this.Hide(null);
			this.hideCallback += () => {
				whenEnd(selectedIndex);
			};
		}, isMask);
	}

	public void ShowFilterDialog(SortUtility.SortPlace place, System.Action whenEnd, bool isMask, List<GvmMemberModel> gvmMemberList = null) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Filter)) as GameObject;
		FilterDialogController c = dialog.GetComponent<FilterDialogController>();
		// gvmMemberList is optional and passed through as is.
		c.Setup(place, gvmMemberList);
		
		Show(c, (selectedIndex) => {
			this.Hide(null);
			this.hideCallback += () => {
				whenEnd();
			};
		}, isMask);
	}
	
	public void ShowPriorityDialog(SortUtility.SortPlace place, System.Action whenEnd) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Priority)) as GameObject;
		SortPriorityDialogController c = dialog.GetComponent<SortPriorityDialogController>();
		c.Setup(place);
		
		// Mask is always on; whenEnd runs after the hide whatever the index.
		Show(c, (selectedIndex) => {
			this.Hide(null);
			this.hideCallback += () => {
				whenEnd();
			};
		}, true);
	}
	
	public void ShowDungeonFilterDialog(System.Action whenEnd) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.DungeonFilter)) as GameObject;
		DungeonFilterDialogController c = dialog.GetComponent<DungeonFilterDialogController>();
		// No setup call; mask on, and whenEnd runs after the hide.
		Show(c, (selectedIndex) => {
			this.Hide(null);
			this.hideCallback += () => {
				whenEnd();
			};
		}, true);
	}

	public void ShowSrvSelect(System.Action whenEnd) {
	}

	public void ShowLoginBonusRewardDialog(int itemType, int itemCount, string title, string explan, string button, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.LoginBonusReward)) as GameObject;
		LoginBonusRewardDialogController c = dialog.GetComponent<LoginBonusRewardDialogController>();
		// Any button hides and whenEnd runs afterwards.
		c.Setup(itemType, itemCount, title, explan, button);
		
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowRewardDialog(GameUtility.RewardType type, int id, string gachaAssetId, int count, int slv, List<BadgeModel> badges, string title, string explan, string button, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		if (type == GameUtility.RewardType.Dungeon) {
			
			// ダンジョンの場合はミッションの報酬がダンジョンであるケースを想定し専用のダイアログを使用する
			var name = MenuUtility.GetDungeonName(id, StringUtility.Menu.DefaultDungeonName);
			// The dungeon name, with DefaultDungeonName as fallback, is formatted into the
			// additional text and appended to explan; ShowDungeonDialog then gets an empty top
			// text and isReward true.
			var text = explan + string.Format(StringUtility.Dialogs.DungeonDialog.AdditionalMissionExplain, name);
			this.ShowDungeonDialog(id, title, string.Empty, text, StringUtility.YES, true, whenEnd, isMask);

		} else {
			GameObject dialog = Instantiate(GetDialog(eDialogType.Reward)) as GameObject;
			RewardDialogController c = dialog.GetComponent<RewardDialogController>();
			c.Setup(type, id, gachaAssetId, count, slv, badges, title, explan, button);
			
			Show(c, (index) => {
				this.Hide(null);
				this.hideCallback += whenEnd;
			}, isMask);
		}
	}

	public void ShowPremiumLoginBonusDialog(MarketItemModel bonuses, string title, string explan, string button, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		// Reuses the reward prefab set up from a market item.
		GameObject dialog = Instantiate(GetDialog(eDialogType.Reward)) as GameObject;
		RewardDialogController c = dialog.GetComponent<RewardDialogController>();
		c.Setup(bonuses, title, explan, button);
		
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);
	}

	public void ShowTreasureDialog(PurchaseBonusData[] bonuses, bool confirm, MpEventMapTreasureModel treasureModel, System.Action whenEnd) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Reward)) as GameObject;
		RewardDialogController c = dialog.GetComponent<RewardDialogController>();
		
		string bodyText = null;
		
		if (confirm) {
			Defs.Coop.TreasureStatus status = MpUtility.GetTreasureStatus(treasureModel);
			
			// For the CP shortfall case the format gets the required CP and the missing amount
			// clamped at 0: required 500 with room CP 320 gives 500 and 180, with room CP 600 it
			// gives 500 and 0.
			if(status == Defs.Coop.TreasureStatus.NgCp){
				int lackRequiredCp = treasureModel.RequiredCp;
				int currentCp = MpUtility.GetRoomCp();
				
				bodyText = string.Format(StringUtility.Dialogs.CoopTreasureDialog.ConfrimBodyWithCP, lackRequiredCp, Math.Max(lackRequiredCp - currentCp, 0));
			}else{
				bodyText = StringUtility.Dialogs.CoopTreasureDialog.ConfrimBody;
			}

		} else {
			bodyText = StringUtility.Dialogs.CoopTreasureDialog.Body;

			bool hasStone = false;
			for (int i = 0; i < bonuses.Length; ++i) {
				if (bonuses[i].RewardType == GameUtility.RewardType.Stone) {
					continue;
				}
				hasStone = true;
			}
			if (hasStone) {
				bodyText += StringUtility.Dialogs.CoopTreasureDialog.BodyCaution2;
			}
		}
		
		c.Setup(bonuses, StringUtility.Dialogs.CoopTreasureDialog.Title, bodyText, StringUtility.OK);
		
		Show(c, (index) => {
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, true);
	}

	public FormationDialogController ShowFormationDialog(bool isGvm, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return null;
		}

		// IsGvmDeckEdit is true from just before the dialog is built until its first button click.
		MenuManager.Instance.IsGvmDeckEdit = isGvm;

		GameObject dialog = Instantiate(GetDialog(eDialogType.Formation)) as GameObject;
		FormationDialogController c = dialog.GetComponent<FormationDialogController>();
		c.Setup(null);
		
		Show(c, (index) => {
			MenuManager.Instance.IsGvmDeckEdit = false;
			this.Hide(null);
			this.hideCallback += whenEnd;
		}, isMask);

		// Returns the controller, or null when another dialog was already tracked.
		return c;
	}

	public void ShowApConfirmDialog(int apPur, GvmGetBattleResultModel model, Action<bool> whenNormal , Action<bool> whenNormal2, Action<bool> whenAll, bool isMask = true) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.ApConfirm)) as GameObject;
		ApConfirmDialogController c = dialog.GetComponent<ApConfirmDialogController>();
		c.Setup(apPur, model, whenNormal , whenNormal2, whenAll);
		// The three callbacks are handled by the controller; clicks hide through _hide.
		Show(c, null, isMask);
	}

	public void ShowApConfirmDialogProduction(int apPur, GvmGetBattleResultModel model, int ap, System.Action whenEnd, bool isMask = true) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.ApConfirm)) as GameObject;
		ApConfirmDialogController c = dialog.GetComponent<ApConfirmDialogController>();
		c.SetupProduction(apPur, model, ap);
		// Any button hides and whenEnd runs afterwards.
		Show(c, (index)=>{
			this.Hide(null);
			
			if( whenEnd != null ){
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	public void ShowGvmLogDialog(int page, bool isPrevious, bool isMask = true) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GvmLog)) as GameObject;
		GvmLogDialogController c = dialog.GetComponent<GvmLogDialogController>();
		c.Setup(page, isPrevious);
		// Every click only hides; there is no caller callback.
		Show(c, (index) => {
			this.Hide(null);
		}, isMask);
	}

	public void ShowMissionListDialog(IList<MissionInProgressModel> inProgress/* 受領可能クエスト */, List<MissionMasterModel> models/* 残クエスト */, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.MissionList)) as GameObject;
		MissionListDialogController c = dialog.GetComponent<MissionListDialogController>();
		c.Setup(inProgress, models);
		// Any button hides; whenEnd, if given, runs after the hide.
		Show(c, (index) => {
			this.Hide(null);
			if (whenEnd != null) {
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	public void ShowDungeonDialog(int dungeonId, string title, string topText, string bottomText, string yesText, bool isReward, System.Action whenEnd = null, bool isMask = true) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Dungeon)) as GameObject;
		DungeonDialogController c = dialog.GetComponent<DungeonDialogController>();
		c.SetupYes(dungeonId, title, topText, bottomText, StringUtility.YES, isReward);
		// Any click hides and queues whenEnd.
		Show(c, (index) => {
			this.Hide(null);
			if (whenEnd != null) {
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	public void ShowConfirmAgeDialog(System.Action<GameUtility.AgeType> whenOK, System.Action<GameUtility.AgeType> whenNG = null) {
		// Chains two dialogs: the purchase dialog's callbacks run from hideCallback after
		// targetDialog is cleared, so the yes/no dialog can open. The first two age choices ask
		// for confirmation and report yes through whenOK and no through whenNG with their age
		// type.
		this.ShowPurchaseDialog(() => {
			this.ShowYesNoDialog(StringUtility.PUCHASE_CONFIRM_TITLE, StringUtility.PUCHASE_CONFIRM_EXPLAIN, StringUtility.YES, StringUtility.NO,
			                     () => { if (whenOK != null) { whenOK(GameUtility.AgeType.Under16); } },
			                     () => { if (whenNG != null) { whenNG(GameUtility.AgeType.Under16); } }, true);
		}, () => {
			this.ShowYesNoDialog(StringUtility.PUCHASE_CONFIRM_TITLE, StringUtility.PUCHASE_CONFIRM_EXPLAIN, StringUtility.YES, StringUtility.NO,
			                     () => { if (whenOK != null) { whenOK(GameUtility.AgeType.Under20); } },
			                     () => { if (whenNG != null) { whenNG(GameUtility.AgeType.Under20); } }, true);
		}, () => {
			// The third choice reports Over20 directly; index 0 reports AgeType.None through
			// whenOK, not whenNG.
			if (whenOK != null) {
				whenOK(GameUtility.AgeType.Over20);
			}
		}, () => {
			if (whenOK != null) {
				whenOK(GameUtility.AgeType.None);
			}
		}, true);
	}

	public void ShowSubAttrSettingDialog(UnitModel unitModel, SubAttrSettingRequestParams requestParams, System.Action whenOk, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.SubAttrSetting)) as GameObject;
		SubAttrSettingDialogController c = dialog.GetComponent<SubAttrSettingDialogController>();
		c.Setup(unitModel, requestParams);
		// Any button hides and whenOk runs afterwards.
		Show(c, (index) => {
			this.Hide(null);
			if (whenOk != null) {
				this.hideCallback += whenOk;
			}
		}, isMask);
	}

	public void ShowImageDialog(string[] title, string[] spriteName, string[] explain1, string[] explain2, GameUtility.DialogPosition dialogPos, string[] button1Label, string[] button2Label, string[] button3Label, System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask) {
		// title.Length sets the page count, so every non-null array needs at least that many
		// entries. A null array leaves its field empty, except button1Label, which falls back to
		// OK.
		if (targetDialog != null) {
			return;
		}

		var count = 0;

		// dialogPos is used as an index into TutorialDialogPosition.
		Vector3 pos = GameUtility.TutorialDialogPosition[(int)dialogPos];

		GameObject dialog = Instantiate(GetDialog(eDialogType.Image)) as GameObject;
		ImageDialogController ctr = dialog.GetComponent<ImageDialogController>();
		ctr.Setup(title[count], spriteName[count],
		          explain1 != null ? explain1[count] : null,
		          explain2 != null ? explain2[count] : null,
		          button1Label != null ? button1Label[count] : StringUtility.OK,
		          button2Label != null ? button2Label[count] : null,
		          button3Label != null ? button3Label[count] : null,
		          pos);
		
		System.Action<int> onClick = null;
		// On the last page the pressed button picks whenEnd1, whenEnd2 or, for any other index,
		// whenEnd3; on earlier pages any button advances to the next page in place.
		onClick = (int buttonIndex) => {
			if (count == title.Length - 1) {
				this.Hide(null);
				if (buttonIndex == 0) {
					if (whenEnd1 != null) {
						this.hideCallback += whenEnd1;
					}
				} else if (buttonIndex == 1) {
					if (whenEnd2 != null) {
						this.hideCallback += whenEnd2;
					}
				} else {
					if (whenEnd3 != null) {
						this.hideCallback += whenEnd3;
					}
				}

			} else {
				count++;
				ctr.Setup(title[count], spriteName[count],
				          explain1 != null ? explain1[count] : null,
				          explain2 != null ? explain2[count] : null,
				          button1Label != null ? button1Label[count] : StringUtility.OK,
				          button2Label != null ? button2Label[count] : null,
				          button3Label != null ? button3Label[count] : null,
				          pos);
				this.clickedButtonAtIndex = (int index) => { onClick(index); };
			}
		};

		Show(ctr, (index) =>{
			onClick(index);
		} , isMask);
	}
	
	public void ShowImageDialog(string title, string spriteName, string explain1, string explain2, GameUtility.DialogPosition dialogPos,
	                            string button1Label, string button2Label, string button3Label,
	                            System.Action whenEnd1, System.Action whenEnd2, System.Action whenEnd3, bool isMask)
	{
		// Each value becomes a one-element array and null stays null, giving a single page.
		this.ShowImageDialog( new string[]{title}, new string[]{spriteName},
		                     	explain1 != null ? new string[]{explain1} : null,
		                     	explain2 != null ? new string[]{explain2} : null,
		                     	dialogPos,
		                     	button1Label != null ? new string[]{button1Label} : null,
		                     	button2Label != null ? new string[]{button2Label} : null,
		                     	button3Label != null ? new string[]{button3Label} : null,
		                     	whenEnd1, whenEnd2, whenEnd3, isMask);
	}
	
	public void ShowTutorialImages(IList<int> tutorialIds, bool isHowTo, GameUtility.DialogPosition dialogPos, System.Action<bool> whenEnd, bool isMask = false, bool isLoadAsset = true) {
		if (targetDialog != null) {
			return;
		}
		
		// Collects the image ids to download, skipping 0 and duplicates: tutorials with images 4,
		// 0, 4 and 7 give [4, 7].
		List<int> imageIds = new List<int>();
		foreach (int tutorialId in tutorialIds) {
			TutorialMasterModel masterTutorial = TutorialMasterModel.GetMaster(tutorialId);
			int imageId = masterTutorial.imageId;
			if (imageId == 0) {
				continue;
			}
			
			if (!imageIds.Contains(imageId)) {
				imageIds.Add(imageId);
			}
		}

		System.Action showImages = null;
		// Runs after the asset load or at once. HideNoAnimated first removes whatever is tracked,
		// such as the invisible dialog shown during loading, and the image dialog is built in its
		// callback once targetDialog is null.
		showImages = () => {
			this.HideNoAnimated(() => {
				Vector3 pos = GameUtility.TutorialDialogPosition[(int)dialogPos];

				GameObject dialog = Instantiate(GetDialog(eDialogType.Image)) as GameObject;
				ImageDialogController ctr = dialog.GetComponent<ImageDialogController>();
				// The enumerator walks tutorialIds, one page per id, including ids whose image is
				// 0; the first MoveNext needs at least one id.
				var it = tutorialIds.GetEnumerator();
				it.MoveNext();
				var tutorialId = it.Current;
				TutorialMasterModel tutorialMaster = TutorialMasterModel.GetMaster(tutorialId);
				ctr.SetupTutorial(tutorialMaster.title, tutorialMaster.imageId,
				                  tutorialMaster.explain1,
				                  tutorialMaster.explain2,
				                  isHowTo ? tutorialMaster.buttonLabelForHowTo : tutorialMaster.buttonLabel,
				                  null, null, pos);
				System.Action<int> onClick = null;
				// When the enumerator is exhausted the dialog hides; whenEnd(true) is queued only
				// if the last press was button 0.
				onClick = (int buttonIndex) => {
					if (!it.MoveNext()) {
						Hide(null);
						if (buttonIndex == 0) {
							if (whenEnd != null) {
								this.hideCallback += () => {
									whenEnd(true);
								};
							}
						}
												
					} else {
						tutorialId = it.Current;
						tutorialMaster = TutorialMasterModel.GetMaster(tutorialId);
						ctr.SetupTutorial(tutorialMaster.title, tutorialMaster.imageId,
						                  tutorialMaster.explain1,
						                  tutorialMaster.explain2,
						                  isHowTo ? tutorialMaster.buttonLabelForHowTo : tutorialMaster.buttonLabel,
						                  null, null, pos);
						this.clickedButtonAtIndex = (int index) => { onClick(index); };
					}
				};
				
				Show(ctr, (index) => {
					onClick(index);
					
				} , isMask);
			});
		};
		
		System.Action<WWW_ERROR_CODE> retry = null;
		// Load failure handler: hides the current dialog and offers retry or cancel. Retry shows
		// the invisible dialog again and restarts the load with the same callbacks; cancel clears
		// WWW work and reports whenEnd(false) after removing any tracked dialog.
		retry = (errorCode) => {
			Instance.Hide(() => {
				Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode,
				                         () => {
					this.ShowInvisible();
					TutorialFactory.Instance.LoadTutorialAssetBundles(imageIds.ToArray(), showImages, retry, null, null, true, true);
				}, () => {
					WWWManager.Instance.Clear();
					this.HideNoAnimated(() => {
						if (whenEnd != null) {
							whenEnd(false);
						}
					});
				}, false);
			});
		};
		
		// With isLoadAsset the invisible dialog occupies targetDialog during the download; without
		// it the images are shown straight away.
		if (isLoadAsset) {
			ShowInvisible();
			TutorialFactory.Instance.LoadTutorialAssetBundles(imageIds.ToArray(), showImages, retry, null, null, true, true);
		} else {
			showImages();
		}
	}
	
	public void ShowTutorialImage(int tutorialId, bool isHowTo, GameUtility.DialogPosition dialogPos, System.Action<bool> whenEnd, bool isMask = false, bool isLoadAsset = true) {
		// A single tutorial id wrapped in an array.
		this.ShowTutorialImages (new int[]{ tutorialId }, isHowTo, dialogPos, whenEnd, isMask, isLoadAsset);
	}

	public void ShowInvisible() {
		// No busy check, no mask and no animation; it only occupies targetDialog, so most other
		// Show calls return early until it is hidden.
		GameObject dialog = Instantiate(GetDialog(eDialogType.Invisible)) as GameObject;
		InvisibleDialogController c = dialog.GetComponent<InvisibleDialogController>();
		Show(c, null, false, false);
	}

	public void ShowCoopRoomCreatedDialog(string roomCode, System.Action whenEnd, bool isMask) {
		if (targetDialog != null) {
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopRoomCreated)) as GameObject;
		CoopRoomCreatedDialogController c = dialog.GetComponent<CoopRoomCreatedDialogController>();
		c.Setup(roomCode);
		// Any button hides; whenEnd, if given, runs afterwards.
		Show(c, (index) => {
			this.Hide(null);
			if (whenEnd != null) {
				this.hideCallback += whenEnd;
			}
		}, isMask);
	}

	public void ShowCommonInputDialog(string title, string body, string body2, string yesLabel, string noLabel, System.Action<string> whenSubmit, System.Action whenCanceled, System.Predicate<string> textValidator, int maxChars, bool isMask) {
		if (targetDialog != null) {
			return;
		}

		GameObject dialog = Instantiate(GetDialog(eDialogType.CommonInput)) as GameObject;
		
		CommonInputDialogController c = dialog.GetComponent<CommonInputDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// -1 goes to Setup as the character limit, and SetMaxChars is applied only for a positive
		// maxChars, so 0 or less keeps whatever Setup produced.
		c.Setup(title, body, body2, yesLabel, noLabel, camera, whenSubmit, whenCanceled, textValidator, -1);
		if (0 < maxChars) {
			c.SetMaxChars(maxChars);
		}
		Show(c, null, isMask);
	}

	public void ShowCoopRoomJoinConfirmDialog(MpRoomSearchModel model, System.Action whenYes, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		UIDialogViewController ctr = null;

		// A room that is not auto-matching and has an existing room master uses the member prefab;
		// otherwise the dedicated confirm prefab. Either way only index 1 queues whenYes.
		if (!model.room.isAutoMatching && model.RoomMasterExists()) {
			GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
			GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
			c.SetupCoopRoom(model, StringUtility.Dialogs.CoopRoomJoinDialog.Title, StringUtility.Dialogs.CoopRoomJoinDialog.Body, StringUtility.Dialogs.CoopRoomJoinDialog.Join, StringUtility.BACK);
			ctr = c;
		} else {
			GameObject dialog = Instantiate(GetDialog(eDialogType.CoopRoomJoinConfirm)) as GameObject;
			CoopRoomJoinConfirmDialogController c = dialog.GetComponent<CoopRoomJoinConfirmDialogController>();
			c.Setup(model);
			ctr = c;
		}

		Show(ctr, (index) => {
			this.Hide(null);
			if (index == 1) {
				this.hideCallback += whenYes;
			}
		}, isMask);
	}

	public void ShowCoopRoomKickConfirmDialog(MpRoomStatusMemberInfo member, System.Action whenYes, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		UIDialogViewController ctr = null;
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GuildMember)) as GameObject;
		GuildMemberDialogController c = dialog.GetComponent<GuildMemberDialogController>();
		// Reuses the member prefab in coop-member mode; only index 1 queues whenYes.
		c.SetupCoopMember(member, StringUtility.Dialogs.CoopRoomKickDialog.Title, StringUtility.Dialogs.CoopRoomKickDialog.Body, StringUtility.YES, StringUtility.BACK);
		ctr = c;
		
		Show(ctr, (index) => {
			this.Hide(null);
			if (index == 1) {
				this.hideCallback += whenYes;
			}
		}, isMask);
	}

	/// <summary>
	/// Returns false when a dialog is already tracked; the impl decides the list contents and
	/// reports selection itself.
	/// </summary>
	private bool ShowCoopCommonListDialog(CoopCommonListDialogImpl impl, bool isMask) {
		if (targetDialog != null) {
			return false;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopCommonList)) as GameObject;
		CoopCommonListDialogController c = dialog.GetComponent<CoopCommonListDialogController>();
		c.SetImpl(impl);
		Show(c, null, isMask);

		return true;
	}

	public void ShowWeatherDialog(int currentWeatherId, int nextWeatherId) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopWeather)) as GameObject;
		CoopWeatherDialogController c = dialog.GetComponent<CoopWeatherDialogController>();
		// Mask always on; clicks hide through _hide.
		c.Setup(currentWeatherId, nextWeatherId);
		Show(c, null, true);
	}

	public bool ShowStampListDialog(bool isMenu, System.Action<MpStampMasterModel> whenSelected, System.Action onCanceled, bool isMask) {
		// Passes on ShowCoopCommonListDialog's result, so the caller learns whether the list
		// opened.
		var impl = new StampListDialogImpl(isMenu, whenSelected, onCanceled);
		return this.ShowCoopCommonListDialog(impl, isMask);
	}
	
	public void ShowMessageListDialog(System.Action<MpMsgMasterModel> whenSelected, System.Action onCanceled, AudioClip okSe, bool isMask) {
		// Message list on the common list dialog; the result of the open is not passed on.
		var impl = new MessageListDialogImpl(whenSelected, onCanceled, okSe);
		this.ShowCoopCommonListDialog(impl, isMask);
	}

	public void ShowYellListDialog(int selectedYellId, System.Action<MpYellMasterModel> whenSelected, bool isMask) {
		// Yell list with the current selection preselected by id.
		var impl = new YellListDialogImpl(selectedYellId, whenSelected);
		this.ShowCoopCommonListDialog(impl, isMask);
	}

	public void ShowMessageDialog(MpMsgSettings[] msgs, System.Action<int> onSelect, System.Action<int> onRemove, System.Action onCanceled, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopMessage)) as GameObject;
		CoopMessageDialogController c = dialog.GetComponent<CoopMessageDialogController>();
		// The callbacks are handled by the controller; clicks hide through _hide.
		c.Setup(msgs, onSelect, onRemove, onCanceled);
		Show(c, null, isMask);
	}

	public void ShowCoopLockDialog(FmNode node, System.Action onCompleted)
	{
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.CoopLockDialog)) as GameObject;
		CoopLockDialogController c = dialog.GetComponent<CoopLockDialogController>();
		c.Setup(node);
		// Any button hides and onCompleted runs afterwards.
		Show(c, (int idx) => {
			this.Hide(null);
			this.hideCallback += onCompleted;
		}, true);
	}

	public void ShowGachaRatioDialog(IList<GachaProbUnitModel> units, DateTime autoCloseAt, System.Action onCompleted, System.Action onNotice) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GachaRatioDialog)) as GameObject;
		GachaRatioDialogController c = dialog.GetComponent<GachaRatioDialogController>();
		c.Setup(units, autoCloseAt);

		// Index 0 queues onCompleted; any other index queues onNotice.
		Show(c, (int idx) => {
			this.Hide(null);
			if (idx == 0) {
				this.hideCallback += onCompleted;
			} else {
				this.hideCallback += onNotice;
			}
		}, true);
	}

	public void ShowGachaMsgDialog(GachaProbNotesModel notes, DateTime autoCloseAt, System.Action onCompleted) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.GachaMsgDialog)) as GameObject;
		GachaMsgDialogController c = dialog.GetComponent<GachaMsgDialogController>();
		c.Setup(notes, autoCloseAt);

		// Any button hides and onCompleted runs afterwards.
		Show(c, (int idx) => {
			this.Hide(null);
			hideCallback += onCompleted;

		}, true);
	}

	public void ShowTutorialGachaNoticeDialog(string title, string body, System.Action onCompleted = null) {
		if (targetDialog != null) {
			return;
		}
		
		UIDialogViewController ctr = null;
		// Mask is always on for this notice.
		bool isMask = true;
		GameObject dialog = Instantiate(GetDialog(eDialogType.Common)) as GameObject;
		
		CommonDialogController c = dialog.GetComponent<CommonDialogController>();

		// チュートリアルガチャの告知は文字数が多く画面内に収まらないためサイズを上げていたが、
		// 値を大きくしていると今度はメジャーバージョンアップ後のダイアログが画面外にはみ出てしまうので
		// 既存のダイアログに中央揃え風・文字左寄せになるように微調整を入れておく、という対応にしている
		c.ExplainWordWrapWidth = c.ExplainWordWrapWidth + 10;

		c.SetupSingleNo(title, body, StringUtility.BACK);
		ctr = c;

		if( onCompleted != null ){
			ctr.HidEvent += (UIDialogViewController dialog)=>{
				if( onCompleted != null ){
					this.hideCallback += onCompleted;
				}
			};
		}
		
		Show(ctr, null, isMask);
	}

	public void ShowJewelDetailDialog(JewelModel jewelModel, System.Action onCompleted) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelDetailDialog)) as GameObject;
		JewelDetailDialogController c = dialog.GetComponent<JewelDetailDialogController>();
		c.Setup(jewelModel);

		// Any button hides and onCompleted runs afterwards.
		Show(c, (int idx) => {
			this.Hide(null);
			this.hideCallback += onCompleted;
			
		}, true);
	}

	public void ShowJewelizeConfirmDialog(IList<UnitModel> units, System.Action onDecided, System.Action onCanceled = null) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelizeConfirmDialog)) as GameObject;
		JewelizeConfirmDialogController c = dialog.GetComponent<JewelizeConfirmDialogController>();
		c.Setup(units);
		
		// Index 0 queues onDecided and any other index onCanceled; a null onCanceled leaves
		// hideCallback unchanged.
		Show(c, (int idx) => {
			this.Hide(null);
			if (idx == 0) {
				this.hideCallback += onDecided;
			} else {
				this.hideCallback += onCanceled;
			}
		}, true);
	}

	public void ShowJewelExpInputDialog(JewelModel jewelModel, UnitModel baseUnit, int selectedCount, int otherExp, System.Action<int> onSubmited, System.Action onCanceled) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelInputDialog)) as GameObject;
		JewelInputDialogController c = dialog.GetComponent<JewelInputDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Exp variant of the jewel input; the controller reports submit and cancel.
		c.SetupExp(jewelModel, baseUnit, selectedCount, otherExp, camera, onSubmited, onCanceled);
		Show(c, null, true);
	}

	public void ShowJewelBadgeInputDialog(JewelModel jewelModel, BadgeModel badgeUnit, int selectedCount, System.Action<int> onSubmited, System.Action onCanceled) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelInputDialog)) as GameObject;
		JewelInputDialogController c = dialog.GetComponent<JewelInputDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// Badge variant of the same prefab; the controller reports submit and cancel.
		c.SetupBadge(jewelModel, badgeUnit, selectedCount, camera, onSubmited, onCanceled);
		Show(c, null, true);
	}

	public void ShowJewelSkillUpInputDialog(JewelModel jewelModel, UnitModel baseUnit, int selectedCount, System.Action<int> onSubmited) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelSkillUpInputDialog)) as GameObject;
		JewelSkillUpInputDialogController c = dialog.GetComponent<JewelSkillUpInputDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		c.Setup(jewelModel, baseUnit, selectedCount, camera);
		
		// onSubmited receives the clicked index through SafeInvoke after the hide.
		Show(c, (int idx) => {
			this.Hide(null);
			this.hideCallback += () => {
				ActionUtility.SafeInvoke(onSubmited, idx);
			};
			
		}, true);
	}

	public void ShowJewelAttrInputDialog(JewelModel jewelModel, UnitModel baseUnit, int selectedCount, System.Action<int> onSubmited, System.Action onCanceled) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.JewelAttrInputDialog)) as GameObject;
		JewelAttrInputDialogController c = dialog.GetComponent<JewelAttrInputDialogController>();
		Camera camera = viewCameraObj.GetComponent<Camera>();
		// The controller reports submit and cancel itself; clicks hide through _hide.
		c.Setup(jewelModel, baseUnit, selectedCount, camera, onSubmited, onCanceled);
		Show(c, null, true);
	}

	// 以下ダイアログテーブルマスタからの表示
	// 変更したらサーバ側の管理ページも変更する
	private List<DialogModel> dialogList = new List<DialogModel>();
	/// <summary>
	/// Exposes the live list, not a copy; changes made through it are not reflected in
	/// DialogDicByType until SetDialogList rebuilds the index.
	/// </summary>
	public List<DialogModel> DialogList {
		get {
			return this.dialogList;
		}
	}
	/// <summary>
	/// Lazily built index of dialogList by model.type; null means it must be rebuilt on the next
	/// read.
	/// </summary>
	private Dictionary<int, List<DialogModel>> dialogDicByType;
	public Dictionary<int, List<DialogModel>> DialogDicByType {
		get {
			// Builds the index in list order, so each bucket keeps dialogList order: types [2, 1,
			// 2] give {2: [first, third], 1: [second]}.
			if (this.dialogDicByType == null) {
				this.dialogDicByType = new Dictionary<int, List<DialogModel>>(UnityUtility.IntComparer);
				for (int i = 0; i < dialogList.Count; i++) {
					var model = dialogList[i];
					if (dialogDicByType.ContainsKey(model.type)) {
						dialogDicByType[model.type].Add(model);
					} else {
						var tmpList = new List<DialogModel>();
						tmpList.Add(model);
						dialogDicByType[model.type] = tmpList;
					}
				}
			}
			
			return this.dialogDicByType;
		}
	}
	/// <summary>
	/// Copies the array into a new list and drops the index so it is rebuilt from the new data.
	/// </summary>
	public void SetDialogList(DialogModel[] dialogs){
		this.dialogList = new List<DialogModel>(dialogs);
		this.dialogDicByType = null;
	}
	/// <summary>
	/// Removes the model from the list and, if the index exists, from its type bucket, keeping both
	/// in step without a rebuild; an emptied bucket stays in the dictionary.
	/// </summary>
	public void RemoveDialog(DialogModel model){
		this.dialogList.Remove(model);
		if( dialogDicByType != null && dialogDicByType.ContainsKey(model.type) ){
			dialogDicByType[model.type].Remove(model);
		}
	}
	/// <summary>
	/// Orders by seq ascending: seq 3 against seq 5 gives -2, so the seq 3 model comes first.
	/// </summary>
	private static int SortAscentBySeq(DialogModel model1, DialogModel model2) {
		return model1.seq - model2.seq;
	}
	/// <summary>
	/// Returns the models of the type whose time window contains WWWManager's now, sorted by seq,
	/// or null rather than an empty list when none qualify. An empty beginAt or endAt leaves that
	/// side open, and now equal to a bound still passes.
	/// </summary>
	public List<DialogModel> GetCurrentDialogs(GameUtility.DialogType type) {
		List<DialogModel> models = null;
		int key = (int)type;
		if (DialogDicByType.ContainsKey(key)) {
			var dialogModels = DialogDicByType[key];
			var now = WWWManager.Instance.Now;
			for (int i = 0; i < dialogModels.Count; i++) {
				var model = dialogModels[i];
				if ((!string.IsNullOrEmpty(model.beginAt) && now < model.BeginAt) ||
				    (!string.IsNullOrEmpty(model.endAt) && now > model.EndAt)) {
					continue;
				}
				
				if (models == null) {
					models = new List<DialogModel>();
				}
				models.Add(model);
			}
		}

		if (models != null) {
			models.Sort(SortAscentBySeq);
		}

		return models;
	}
	public void ShowDialogModel(List<DialogModel> models, System.Action whenEnd, bool isMask){
		// A null or empty list calls whenEnd at once.
		if (models == null || models.Count == 0) {
			if (whenEnd != null) {
				whenEnd();
			}
			return;
		}
		var index = 0;
		System.Action showDialog = null;
		// Shows the models one after another: each next model starts from the previous one's
		// whenEnd and the outer whenEnd runs after the last. A model that cannot be shown calls
		// its whenEnd at once so the chain moves on, while a tab-jump button skips whenEnd and
		// ends the chain there.
		showDialog = () => {
			this.ShowDialogModel(models[index], () => {
				index++;
				if (index < models.Count) {
					showDialog();
				} else if (whenEnd != null) {
					whenEnd();
				}
			}, isMask);
		};
		showDialog();
	}
	public void ShowDialogModel(DialogModel model, System.Action whenEnd, bool isMask){
		// Returns through whenEnd at once when a dialog is tracked or the model has no pages.
		if (this.targetDialog != null || model == null || model.pages == null || model.pages.Length == 0) {
			if (whenEnd != null) {
				whenEnd();
			}
			return;
		}
		int dialogId = model.id;
		var pages = model.pages;
		var cnt = 0;
		// One cached instance per page type; page types must be 0, 1 or 2 to index these arrays.
		var dialogObjs = new GameObject[3];
		var dialogCtrs = new UIDialogViewController[3];
		System.Action showDialog = null;
		System.Action<bool> showDialogSub = null;
		System.Action<int> onClick = null;
		// Dispatches on the action of the pressed button on the current page.
		onClick = (int buttonIndex) => {
			var action = pages[cnt].buttons[buttonIndex].action;
			bool doWhenEnd = true;
			bool needHide = false;
			GameUtility.TabType gotoTab = GameUtility.TabType.None;
			switch (action) {
			case 1:	// 次ページ
				// Next page advances and redraws; on the last page it behaves like close.
				if (cnt == pages.Length - 1) {
					needHide = true;
				} else {
					cnt++;
					showDialog();
					// Handler reassigned after the page turn, because a type change shows a new
					// dialog through Show, which installs its own wrapper.
					this.clickedButtonAtIndex = (int index) => { onClick(index); };
					return;
				}
				break;
			case 0: // 非表示
			{
				needHide = true;
				break;
			}
			case 2:	// ガチャ
			case 3:	// クエスト
			case 4:	// 強化
			case 5:	// 進化
			case 6:	// 交換所
			case 7:	// メール
			case 8:	// アイテム
				// Tab actions map to TabType by subtracting 2, so action 5 gives (TabType)3.
				// Outside the Menu scene gotoTab stays None, and in both cases whenEnd is
				// suppressed.
				if (SceneManager.Instance.Scene == SceneName.Menu)
					gotoTab = (GameUtility.TabType)(action - 2);
				doWhenEnd = false;
				needHide = true;
				break;
			case 9: // ネイティブURL
				// A URL containing opennative= always goes to the native browser; otherwise one
				// starting with https opens in the web view and anything else in the native
				// browser. An empty URL just closes.
				var url = pages[cnt].url;
				if (!string.IsNullOrEmpty(url)) {
					if (url.IndexOf("opennative=") >= 0) {
						DialogManager.Instance.ShowNativeBrowser(url);
					} else if (url.StartsWith("https")) {
						DialogManager.Instance.ShowWebView(url);
					} else {
						DialogManager.Instance.ShowNativeBrowser(url);
					}
				}
				needHide = true;
				break;
			default:
				needHide = true;
				break;
			}
			
			if (needHide) {
				// Runs after the hide: a tab jump goes through GameManager, otherwise whenEnd runs
				// when doWhenEnd allows it.
				System.Action postProcess = () => {
					if (gotoTab != GameUtility.TabType.None) {
						GameManager.Instance.GoToTab(gotoTab);
					} else {
						if (doWhenEnd && whenEnd != null) {
							whenEnd();
						}
					}
				};
				
				Hide(() => {
					// The history is saved only while hadSaveHistory is false; postProcess then
					// runs after a successful save or after the user cancels its retry.
					if (!model.hadSaveHistory) {
						SaveDialogHistory(model, postProcess);
					} else {
						postProcess();
					}
				});
			}
		};
		
		showDialog = () => {
			// Hides before the first page and whenever the page type changes, then shows that
			// type's dialog; same-type pages reuse the dialog on screen. Types [0, 0, 1]: page 0
			// shows the image dialog, page 1 refills it in place, page 2 hides it and shows the
			// type 1 dialog.
			var needHide = cnt == 0 || !(pages[cnt - 1].type == pages[cnt].type);
			if (needHide) {
				Hide(() => {
					showDialogSub(true);
				});
			} else {
				showDialogSub(false);
			}
		};
		
		showDialogSub = (needDoShow) => {
			// Creates the controller for the page type on first use and fills it with the page.
			// Only when needDoShow is true is it passed to Show; otherwise the tracked dialog
			// simply displays the new page.
			var type = pages[cnt].type;
			var dialogObj = dialogObjs[type];
			var dialogCtr = dialogCtrs[type];
			switch (type) { // 種別ごとの格納と生成
			case 0:
				if (dialogObj == null) {
					dialogObjs[type] = dialogObj = Instantiate(GetDialog(eDialogType.Image)) as GameObject;
					dialogCtrs[type] = dialogCtr = dialogObj.GetComponent<ImageDialogController>();
				}
				var dialog1 = dialogCtr as ImageDialogController;
				dialog1.Setup(dialogId, pages[cnt]);
				break;
			case 1:
				if (dialogObj == null) {
					dialogObjs[type] = dialogObj = Instantiate(GetDialog(eDialogType.Shihandai)) as GameObject;
					dialogCtrs[type] = dialogCtr = dialogObj.GetComponent<ShihandaiDialogController>();
				}
				var dialog2 = dialogCtr as ShihandaiDialogController;
				dialog2.Setup(pages[cnt]);
				break;
			case 2:
				if (dialogObj == null) {
					dialogObjs[type] = dialogObj = Instantiate(GetDialog(eDialogType.ShihandaiSelect)) as GameObject;
					dialogCtrs[type] = dialogCtr = dialogObj.GetComponent<ShihandaiDialogController>();
				}
				var dialog3 = dialogCtr as ShihandaiDialogController;
				dialog3.Setup(pages[cnt]);
				break;
			}
			if (needDoShow && dialogCtr != null) {
				Show(dialogCtr, (int index) => { onClick(index); } , isMask);
			}
		};
		showDialog();
	}
	public void SaveDialogHistory(DialogModel model, System.Action _whenSuccess) {
		System.Action<bool> attempt = null;
		// Sends the seen record for the model. Success removes the model when display is 0 or 1,
		// otherwise sets hadSaveHistory so later ShowDialogModel calls skip saving, then calls
		// _whenSuccess.
		attempt = (isRetry) => {
			RequestSaveDialogHistory(model, () => { // success
				// Hide removes the loading dialog opened by the start callback before the result
				// is applied.
				Hide(() => {
					if (model.display == 1 || model.display == 0) {
						RemoveDialog(model);
					} else {
						model.hadSaveHistory = true;
					}
					if (_whenSuccess != null) {
						_whenSuccess();
					}
				});
			}, (errorCode) => { // fail
				Hide(() => {
					// A timeout offers only retry; other errors also offer cancel, which still
					// removes a display 0 or 1 model and calls _whenSuccess so the flow continues.
					if (errorCode == WWW_ERROR_CODE.Timeout) {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {
							attempt(true);
						}, true);
					
					} else {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
						                                       () => {
							attempt(true);

						},
						                                       () => {
							if (model.display == 1 || model.display == 0) {
								RemoveDialog(model);
							}
						
							if (_whenSuccess != null) {
								_whenSuccess();
							}
						}, true);

					}
				});
			}, () => { // start
				// Start callback: loading dialog without mask while the request runs.
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			}, isRetry);
		};
		
		attempt(false);
	}
	
	private void RequestSaveDialogHistory(DialogModel model, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, System.Action whenStartOperation, bool retry) {
		// Installs the shared callbacks: whenSuccess is called from WWWSuccess and only arms
		// whenCompleted, and _whenSuccess runs later from Complete with a success result.
		this.whenSuccess = (WWWOperation op) => {
			this.whenCompleted = () => {
				if (_whenSuccess != null) {
					_whenSuccess();
				}
			};
		};
		this.whenFailed = (errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		
		WWWManager w = WWWManager.Instance;
		// A retry calls WWWManager.Retry instead of building a new operation.
		if (retry) {
			if (whenStartOperation != null) {
				whenStartOperation();
			}
			w.Retry(this);
			
		} else {
			WWWSaveDialogHistoryOperation api = WWWManager.GetOperation<WWWSaveDialogHistoryOperation>(this, this);
			// The operation carries the dialog's id and version.
			api.AddParam(model.id, model.version);
			
			w.SetOperation(api);
			
			if (whenStartOperation != null) {
				whenStartOperation();
			}
			w.StartOperations(this);
		}
	}

	public void ShowMarketConfirmDialog(MarketItemModel model, System.Action whenConfirm, System.Action whenDetail, bool isMask) {
		if (targetDialog != null) {
			return;
		}
		
		GameObject dialog = Instantiate(GetDialog(eDialogType.Market)) as GameObject;
		MarketDialogController c = dialog.GetComponent<MarketDialogController>();
		c.Setup(model);
		
		Show(c, (int index) => {
			// Index 2 calls whenDetail while the dialog stays shown; other indexes hide, and only
			// 0 queues whenConfirm.
			if (index == 2) {
				if (whenDetail != null) {
					whenDetail();
				}
			} else {
				this.Hide(null);
				if (index == 0) {
					if (whenConfirm != null) {
						this.hideCallback += whenConfirm;
					}
				}
			}
		}, isMask);
	}
	
	/// <summary>
	/// Default click handler installed by Show when the caller gives none: any button hides the
	/// dialog with no callback.
	/// </summary>
	void _hide(int index)
	{
		Hide(null);
	}

	private void Show(UIDialogViewController dialog, System.Action<int> m, bool isMask, bool animated = true)
	{
		// The mask follows isMask and is only toggled when its state differs.
		if (isMask) {
			if (!mask.activeSelf) {
				mask.SetActive (true);
			}
		} else {
			if (mask.activeSelf) {
				mask.SetActive (false);
			}
		}

		// ダイアログが閉じられるときに決められた処理を呼ぶ
		if (m != null) {
			// The handler m, or _hide when m is null, becomes clickedButtonAtIndex. Show does not
			// check targetDialog; its callers do, and those that skip the check take over
			// targetDialog.
			clickedButtonAtIndex = m;
		} else {
			clickedButtonAtIndex = this._hide;    
		}

		dialog.transform.parent = Anchor.transform;
		dialog.transform.localPosition = Vector3.zero;
		targetDialog = dialog;
		

		// These subscriptions come after any HidEvent handler the caller added, so DialogHid runs
		// after those handlers have appended to hideCallback.
		targetDialog.SelectedEvent += ClickedButton;
		targetDialog.HidEvent += DialogHid;
		dialog.Show(animated);
	}
		
	public void Hide(System.Action m = null)
	{
		// With no tracked dialog m runs at once, synchronously. Otherwise it replaces any pending
		// hideCallback and runs after the dialog raises HidEvent, which is why click handlers
		// append after calling Hide(null).
		if( targetDialog == null )	
		{
			if( m != null ){
				m();
			}
			return;
		}
		hideCallback = m;
		targetDialog.Hide(true);
	}

	public void HideNoAnimated(System.Action m = null)
	{
		// Same contract as Hide but asks the dialog to hide without animation.
		if( targetDialog == null )
		{
			if( m != null ){
				m();
			}
			return;
		}
		hideCallback = m;
		targetDialog.Hide(false);
	}

	private void ClickedButton(UIDialogViewController dialog)
	{
		// The handler is copied to a local before the call, because multi-page handlers reassign
		// clickedButtonAtIndex while running.
		if (clickedButtonAtIndex != null)
		{
			var a = clickedButtonAtIndex;
			a(dialog.SelectedIndex);
		}
	}
	
	private void DialogHid(UIDialogViewController dialog)
	{
		// Runs for every hide: the mask goes off, the loading dialog is parked if active, then
		// HidMessage finishes.
		if (mask.activeSelf) {
			mask.SetActive (false);
		}
		DestroyLoadingDialog();	
		HidMessage();
	}
		
	private void HidMessage()
	{
		// targetDialog is cleared before the callback so it can open the next dialog; the callback
		// is taken and nulled first, so one that sets a new hideCallback is neither lost nor
		// rerun.
		targetDialog = null;
		if (hideCallback != null)
		{
			var a = hideCallback;
			hideCallback = null;
			a();
		}
	}

	// WWWManagerDelegateとWWWOperationDelegate共用
	System.Action<WWWOperation> whenSuccess = null;		// 成功時の処理
	/// <summary>
	/// The three fields hold the one request in flight; a new RequestSaveDialogHistory call
	/// overwrites them.
	/// </summary>
	System.Action<WWW_ERROR_CODE> whenFailed = null;	// 失敗時の処理
	System.Action whenCompleted = null;	// 通信終了時の処理
	
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// Final report for the request: success runs whenCompleted, failure runs whenFailed with
		// the code. Fields are cleared before the call so a retry inside the callback can install
		// new ones.
		if (rCode == WWW_RESULT.SUCCESS) {
			if (whenCompleted != null) {
				var tmp = whenCompleted;
				ClearCallback();
				tmp();
			}
			
		} else {
			if (whenFailed != null) {
				var tmp = whenFailed;
				ClearCallback();
				tmp(errorCode);
			}
		}
	}
		
	// 成功したとき
	public void WWWSuccess(WWWOperation op, System.Action whenEnd)
	{
		// Clearing must come before the call: the success handler sets whenCompleted, and clearing
		// afterwards would erase it before Complete reads it. whenEnd then lets WWWManager
		// continue.
		if (whenSuccess != null) {
			var tmp = whenSuccess;
			ClearCallback();
			tmp(op);
		}
		
		// 次の処理をする
		if (whenEnd != null) {
			whenEnd();
		}
	}
	// 失敗したとき
	public void WWWFailed(WWWOperation op)
	{
	}

	// 処理が全部中断した
	public void WWWCancel(WWWOperation op)
	{
	}	

	/// <summary>
	/// Resets all three request callbacks so none can run twice.
	/// </summary>
	private void ClearCallback() {
		whenSuccess = null;
		whenFailed = null;
		whenCompleted = null;
	}
}

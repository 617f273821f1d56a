/*
 * Runs the guild management menu screen: on Start it builds a header and one list cell per
 * inspector-configured Menu entry, then each Initialize fetches the pending join requests before
 * revealing the list with a slide and fade-in. After that fetch it enables or disables cells by
 * member count, kickability and whether leaving is allowed. Cell taps come back through
 * RecievedCellMessage, which maps the cell's stored index to menus[index] and either opens a
 * dialog (rename, dissolve, policy) or pushes the entry's prefab view. The acceptance-mode toggle
 * and label share the isAuto flag. Every server call follows the same pattern: a loading dialog, a
 * retry dialog on communication errors, and a specific message for known failure codes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GuildManageViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildManageViewController";

	//--------------------------------------
	// Type / Menu
	//--------------------------------------
	public enum Type
	{
		/// <summary>
		/// The order of these values must match the order of the titles array in Menu.title,
		/// because that getter indexes the array with (int)type.
		/// </summary>
		Acception,
		InvitationList,
		Invitation,
		Policy,
		Kicking,
		NameChange,
		Dissolution,
		MasterChange,
	}
	
	/// <summary>
	/// One inspector-configured entry in the menu list, pairing a Type with the view prefab to push
	/// when the entry is tapped.
	/// </summary>
	[Serializable]
	public class Menu
	{
		public Type type;
		public GameObject viewPrefab;
		bool _enable = true;
		
		/// <summary>
		/// Builds the lookup on every call and indexes it by the enum value. For example,
		/// Type.Policy (3) returns GUILD_MANAGE_POLICY. The Acception title is a format template
		/// that RefreshGuildRequest later fills with the request count.
		/// </summary>
		public string title {
			get {
				string[] titles = {
					StringUtility.GUILD_ACCEPTION_TITLE_TMPL,
					StringUtility.GUILD_MANAGE_INVITATION_LIST,
					StringUtility.GUILD_MANAGE_INVITATION,
					StringUtility.GUILD_MANAGE_POLICY,
					StringUtility.GUILD_MANAGE_KICKING,
					StringUtility.GUILD_MANAGE_NAMECHANGE,
					StringUtility.GUILD_MANAGE_DISSOLUTION,
					StringUtility.GUILD_MANAGE_MASTER_CHANGE,
				};
				return titles [(int)type];
			}
		}
		
		public bool enable {
			get { return _enable; }
			set { _enable = value; }
		}
	}
	
	//--------------------------------------
	// UI
	//--------------------------------------
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;

	public GameObject configureLabelObj;
	UIShadowTextController configureLabel;
	
	tk2dUIButton toggleButton;
	UIShadowTextController toggleLabel;
	
	/// <summary>
	/// Cells are created in this array's order, so a cell's position in the scroll controller's
	/// CellArray equals its index here. Initialize and RefreshGuildRequest rely on fixed positions
	/// 0, 4, 6 and 7.
	/// </summary>
	public Menu[] menus;

	/// <summary>
	/// Every tk2d sprite and text mesh under these objects is faded together by SetAlpha. They are
	/// collected once in Awake.
	/// </summary>
	public GameObject[] alphaAnimationObjs;

	const float SpriteAppearProductionTime = 0.1f;
	const float SpriteDisappearProductionTime = 0.1f;

	List<tk2dBaseSprite> alphaAnimationSprites = new List<tk2dBaseSprite>();
	List<tk2dTextMesh> alphaAnimationTexts = new List<tk2dTextMesh>();

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	//--------------------------------------
	// Logic
	//--------------------------------------

	bool isAuto = true;
	/// <summary>
	/// Lets LateUpdate zero the fade targets exactly once, on the first frame after Start.
	/// </summary>
	bool isInitialized = false;

	protected override void Awake()
	{
		base.Awake ();

		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		configureLabel = configureLabelObj.GetComponent<UIShadowTextController>();

		// These child paths must exist under this object, otherwise Find returns null and the
		// GetComponent calls fail.
		toggleButton = transform.Find ("Anchor/ToggleButton").GetComponent<tk2dUIButton> ();
		toggleLabel = transform.Find ("Anchor/ToggleButton/Label").GetComponent<UIShadowTextController> ();


		// Children are collected once here, so objects added under alphaAnimationObjs later are
		// not faded.
		foreach( GameObject obj in alphaAnimationObjs )
		{
			foreach( tk2dBaseSprite sprite in obj.GetComponentsInChildren<tk2dBaseSprite>() )
			{
				alphaAnimationSprites.Add (sprite);
			}

			foreach( tk2dTextMesh text in obj.GetComponentsInChildren<tk2dTextMesh>() )
			{
				alphaAnimationTexts.Add (text);
			}
		}
	}

	protected override void Start()
	{
		CreateHeader();
		CreateMenu();
		// Hides the freshly built cells immediately, without animation, so they stay invisible
		// until Initialize slides them in.
		mSlideAnimController.Hide (0, false, null);
		base.Start ();
	}

	/// <summary>
	/// The alpha is cleared here rather than in Awake, so it runs after other components have
	/// finished their own start-up.
	/// </summary>
	void LateUpdate()
	{
		if (!isInitialized) {
			SetAlpha (0.0f);
			isInitialized = true;
		}
	}

	void CreateHeader()
	{
		GameObject headerObject = Instantiate (headerPrefab);
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build( this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None );

		// The header is built with no change buttons on either side (ChangeType.None twice).
		headerView.SetTilte("mbg_f_gkm");
		headerView.SetOffset (Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	void CreateMenu()
	{
		// Cells are created every time CreateMenu runs. CreateMenu is only called from Start, so
		// the list is built once per instance.
		mScrollController.Initialize( true );

		MenuFactory factory = MenuFactory.Instance;
		for (int i = 0; i<menus.Length; i++) {
			Menu m = menus[i];

			GameObject panel = factory.CreateCommonListItem();
			CommonListItemController panelController = panel.GetComponent<CommonListItemController>();

			// Passing i as the index is what lets RecievedCellMessage find the matching Menu from
			// a tapped cell.
			panelController.Setup(m.title, CommonListItemController.Size.Medium, i);
			panelController.SetEnable(m.enable);
			
			UIScrollCellController cell = panel.GetComponent<UIScrollCellController>();
			// Both the visual state and the scroll cell's Disabled flag are set, and the later
			// refresh code keeps these two in step.
			cell.Disabled = !m.enable;
			
			AddList(cell);
		}

		// Hands the finished cell list to the slide animator. Show and Hide in Initialize and
		// Finish animate these cells.
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
	}
	
	void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	protected override void Initialize( int arg, bool animated )
	{
		base.Initialize (arg, animated);
		
		GuildManager guild_manager = GuildManager.Instance;

		// A nonzero auto value from the guild model means automatic acceptance.
		SetAcceptionMode( guild_manager.Guild.auto != 0 );
		
		// Scrolling stays locked until showedCallback runs after the slide-in. If the request
		// fails, the view is popped instead.
		mScrollController.OnLock ();
		headerView.Show (animated);
		
		RefreshGuildRequest (
			() => {
				// Cell 6 is enabled only when the guild has exactly one member, while cell 7 is
				// the opposite case.
				GameObject obj = mScrollController.CellArray [6];
				CommonListItemController controller = obj.GetComponent<CommonListItemController> ();
				bool enable = guild_manager.Guild.mCnt == 1;
				controller.SetEnable (enable);
				UIScrollCellController cell = obj.GetComponent<UIScrollCellController> ();
				cell.Disabled = !enable;

				GameObject objChangeMaster = mScrollController.CellArray[7];
				CommonListItemController controllerChangeMaster = objChangeMaster.GetComponent<CommonListItemController>();
				bool enableChangeMaster = guild_manager.Guild.mCnt != 1;
				controllerChangeMaster.SetEnable(enableChangeMaster);
				UIScrollCellController cellChangeMaster = objChangeMaster.GetComponent<UIScrollCellController>();
				cellChangeMaster.Disabled = !enableChangeMaster;

				GameObject objKicking = mScrollController.CellArray[4];
				CommonListItemController controllerKicking = objKicking.GetComponent<CommonListItemController>();
				UIScrollCellController cellKicking = objKicking.GetComponent<UIScrollCellController>();
				// Cell 4 needs both more than one member and the guild's Kickable flag.
				bool enableKicking = guild_manager.Guild.mCnt != 1 && guild_manager.Guild.Kickable;
				controllerKicking.SetEnable(enableKicking);
				cellKicking.Disabled = !enableKicking;
				
				// Runs after the member-count rule, so when leaving is not allowed it disables
				// cell 6 again even for a one-member guild.
				if( !guild_manager.IsLeavable() ){
					GameObject objDissolute = mScrollController.CellArray[6];
					CommonListItemController controllerDissolute = objDissolute.GetComponent<CommonListItemController>();
					UIScrollCellController cellDissolute = objDissolute.GetComponent<UIScrollCellController>();
					controllerDissolute.SetEnable(false);
					cellDissolute.Disabled = true;
				}
				
				// The list is revealed only after the request data has been applied, so cells
				// never show stale enabled states.
				mSlideAnimController.Show (mScrollController.GetShowTopIndex(), animated, showedCallback);
				
				StartCoroutine(SpriteAppearProduction(null));
			},
			() => {
				navigation.PopViewController(true, 1);
			}
		);
	}
	
	/// <summary>
	/// Locks scrolling for the hide animation. hidedCallBack unlocks it and reports the end of the
	/// hide.
	/// </summary>
	protected override void Finish( bool animated )
	{
		base.Finish (animated);
		
		mScrollController.Stop ();
		mScrollController.OnLock ();
		if (headerView != null) {
			headerView.Hide (animated);
		}
		// A coroutine cannot be started on an inactive object, so the fade-out is skipped when the
		// view is already hidden in the hierarchy.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(SpriteDisappearProduction(null));
		}
		mSlideAnimController.Hide (mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	void showedCallback(){
		mScrollController.OffLock ();
		FinishShowAnimation ();
	}
	
	void hidedCallBack(){
		mScrollController.OffLock ();
		FinishHideAnimation ();
	}
	
	/// <summary>
	/// Fetches pending join requests and updates cell 0. whenEnd runs after the update. whenFailed
	/// is handed to the retry dialog, so it runs when the user gives up retrying. The attempt
	/// delegate calls itself from the retry button, passing retry = true to the request.
	/// </summary>
	void RefreshGuildRequest( Action whenEnd, Action whenFailed ){
		Action<bool> attempt = null;
		attempt = (bool retry) => {
			GuildManager.Instance.RequestGuildGetRequests((res)=>{
				DialogManager.Instance.Hide(()=>{
					
					int cnt = res.users.Length;
					
					GameObject obj = mScrollController.CellArray[0];
					CommonListItemController controller = obj.GetComponent<CommonListItemController>();
					// Cell 0 is enabled only when at least one user is waiting. For 3 requests,
					// the title is the template filled with NumString(3).
					bool enable = 0 < cnt;
					controller.SetEnable(enable);
					controller.SetNotificationUpdater(GuildManager.Instance.GetNotificationCount);
					controller.Title = string.Format( StringUtility.GUILD_ACCEPTION_TITLE_TMPL, UnityUtility.NumString(cnt) );
					UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
					cell.Disabled = !enable;
					
					if(null != whenEnd){
						whenEnd();
					}
				});
			},(errorCode)=>{ 
				DialogManager.Instance.Hide(()=>{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
						() => {
							attempt(true);
						},
						whenFailed
					);
				});
			},()=>{
			  	// This callback, which shows the loading dialog, is handed to the request along
			  	// with the success and error handlers. Both handlers close it with Hide before
			  	// acting.
			  	DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false );
			},retry);
		};
		
		attempt (false);
	}
	
	//--------------------------------------
	// Message
	//--------------------------------------
	
	public void RecievedCellMessage(GameObject obj)
	{
		// Taps are ignored while the view animates or any dialog is open. This prevents opening a
		// second dialog or view on top of the first.
		if(IsAnimation()){
			return;
		}
		
		if( DialogManager.Instance.IsShowDialog ){
			return;
		}
		
		CommonListItemController controller = obj.GetComponent<CommonListItemController>();
		// Valid because CreateMenu set each cell's Index to its position in menus.
		int index = controller.Index;
		Menu menu = menus[index];

		if( menu.type == Type.NameChange ){
			ShowGuildNameDialog();

		}else if( menu.type == Type.Dissolution ){
			// Dissolving is offered only when the player is the guild's sole member.
			if( GuildManager.Instance.Guild.mCnt > 1 ){
				return;
			}
			DialogManager.Instance.ShowMenuDialog( StringUtility.GUILD_DISSOLVE_TITLE, 
                    StringUtility.GUILD_DISSOLVE_EXPLAIN, 
					StringUtility.YES, StringUtility.NO, ()=>{
				
				Action<bool> attempt = null;
				attempt = (bool retry) => {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false );
					GuildManager.Instance.RequestGuildDissolve(
						()=>{
							// On success the navigation root is reset first, then the success
							// dialog's button pushes the guild creation view onto the new stack.
							navigation.ChangeRootViewController(null, Vector3.zero, true);
							
							DialogManager.Instance.Hide(()=>{
								DialogManager.Instance.ShowSimpleDialog( StringUtility.GUILD_DISSOLVE_SUCCESS, 
									StringUtility.YES,
									()=>{
										GameObject thisObj = MenuFactory.Instance.CreateGuildNewView();
										UIViewController nextController = thisObj.GetComponent<UIViewController>();
										navigation.PushViewController( nextController, Vector3.zero, true, null );
									});
							});
						},(errorCode)=>{
							DialogManager.Instance.Hide(()=>{
								// This known failure code clears WWWManager, shows a fixed message
								// and leaves the screen. Any other code offers a retry.
								if(errorCode == WWW_ERROR_CODE.GuildMasterDissolveFailed){
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog( StringUtility.GUILD_DISSOLVE_FAILED, 
										StringUtility.YES,
										()=>{
											navigation.PopViewController(true, 1);
								});
								}else{
									DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
										() => {
											attempt(true);
								});
								}
							});
						},retry);
				};
				attempt (false);
			} );
			
		}else if( menu.type == Type.Policy ){
			// The policy dialog starts from the current policy values and reports the user's
			// choice to ChangeGuildPolicy.
			DialogManager.Instance.ShowGuildMessageDialog(GuildManager.Instance.Guild.policy, StringUtility.CHANGE, ChangeGuildPolicy, null );
			
		}else if( menu.type == Type.Kicking ){
			// Kicking and master change need at least one other member. This check repeats the
			// rule applied to cells in Initialize, in case a tap arrives anyway.
			if( GuildManager.Instance.Guild.mCnt <= 1 ){
				return;
			}
			GameObject prefab = menus[index].viewPrefab;
			CreateView(prefab);
			
		}else if( menu.type == Type.MasterChange ){
			if( GuildManager.Instance.Guild.mCnt <= 1 ){
				return;
			}
			GameObject prefab = menus[index].viewPrefab;
			CreateView(prefab);
			
		}else if( menu.type == Type.Acception ){
			// Acception and Invitation rely on the cell's current enabled state. Invitation also
			// refuses when the guild is already full.
			if( !controller.IsEnable ){
				return;
			}
			GameObject prefab = menus[index].viewPrefab;
			CreateView(prefab);
			
		}else if( menu.type == Type.Invitation ){
			if( !controller.IsEnable ){
				return;
			}
			if(GuildManager.Instance.Guild.IsMemberFull){
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES);
				return;
			}
			GameObject prefab = menus[index].viewPrefab;
			CreateView(prefab);
			
		}else{
			GameObject prefab = menus[index].viewPrefab;
			CreateView(prefab);
		}
	}
	
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation()){
			return;
		}
	}

	public void ChangeMessage(int index)
	{
	}
	
	public void TopMessage( bool page )
	{
		if(IsAnimation()){
			return;
		}
		
		mScrollController.Top(page, true);
	}
	
	public void BottomMessage( bool page )
	{
		if(IsAnimation()){
			return;
		}
		
		mScrollController.Bottom(page, true);
	}
	
	void ChangeListShowCallBack()
	{
		mScrollController.OffLock ();
	}


	// フェードはComponentの有効・無効では実現できないのでAlpha値を変更することで実現する
	void SetAlpha( float alpha )
	{
		// Only the alpha channel is replaced, so the tint set elsewhere is kept.
		foreach( tk2dBaseSprite sprite in alphaAnimationSprites )
		{
			Color color = sprite.color;
			sprite.color = new Color( color.r, color.g, color.b, alpha );
		}
		
		foreach( tk2dTextMesh text in alphaAnimationTexts )
		{
			Color color = text.color;
			text.color = new Color( color.r, color.g, color.b, alpha );
			// Text meshes need Commit for a color change to be rebuilt. Sprites apply it directly.
			text.Commit();
		}
	}

	/// <summary>
	/// Ramps alpha linearly over 0.1 s using the frame delta. At time 0.05 the alpha is 0.5. The
	/// final SetAlpha(1) ensures full opacity even when the last frame overshoots.
	/// </summary>
	IEnumerator SpriteAppearProduction( Action whenEnd )
	{
		float time = 0.0f;
		while( time < SpriteAppearProductionTime )
		{
			SetAlpha( time / SpriteAppearProductionTime );
			yield return null;
			time += Time.deltaTime;
		}
		
		SetAlpha( 1.0f );
		
		if(whenEnd != null){
			whenEnd();
		}
	}
	
	/// <summary>
	/// The mirror of SpriteAppearProduction: alpha runs from 1 down to 0, for example 0.5 at 0.05
	/// s, and ends pinned at 0.
	/// </summary>
	IEnumerator SpriteDisappearProduction( Action whenEnd )
	{
		float time = 0.0f;
		while( time < SpriteDisappearProductionTime )
		{
			float alpha = 1.0f - time / SpriteDisappearProductionTime;
			SetAlpha( alpha );
			yield return null;
			time += Time.deltaTime;
		}
		
		SetAlpha( 0.0f );
		
		if(whenEnd != null){
			whenEnd();
		}
	}

	// 個々に許可ボタン
	void IndividualMessage(GameObject obj)
	{
		// Only sends a request when the mode actually changes. Pressing the already active mode
		// does nothing.
		if( isAuto ){
		  	SoundManager.Instance.PlayOK();
			GuildAutoRequest(false);
		}
	}

	// 自動許可ボタン
	void AutoMessage(GameObject obj)
	{
		if( !isAuto ){
		  	SoundManager.Instance.PlayOK();
			GuildAutoRequest(true);
		}
	}

	/// <summary>
	/// Sends the acceptance-mode change to the server. Local state and labels change only after
	/// success, through SetAcceptionMode.
	/// </summary>
	void GuildAutoRequest(bool _isAuto)
	{
		Action<bool> attempt = null;
		attempt = (bool retry) => {
		  	DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false );

			GuildManager.Instance.RequestGuildAutoRequest ( _isAuto, ()=>{
				DialogManager.Instance.Hide(()=>{
					SetAcceptionMode(_isAuto);
					
					string messageFormat = _isAuto ? StringUtility.GUILD_ACCEPT_AUTO : StringUtility.GUILD_ACCEPT_MANUAL;
					DialogManager.Instance.ShowSimpleDialog(string.Format(StringUtility.GUILD_ACCEPT_POLICY_CHANGED, messageFormat), StringUtility.YES);
				});
			}, (errorCode)=>{ 
				DialogManager.Instance.Hide(()=>{
					// On this known failure the request list is fetched again to resync the
					// screen. If that fetch is abandoned, the view is popped.
					if( errorCode == WWW_ERROR_CODE.GuildAutoRequestFailed ){
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog( 
							StringUtility.GUILD_AUTO_REQUEST_FAILED, 
							StringUtility.OK, ()=>{
							RefreshGuildRequest( null, 
								()=>{
								navigation.PopViewController(true, 1);
							});
						} );
					}else{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
							() => {
								attempt(true);
							} );
					}
				});
			}, retry );
		};
		
		attempt (false);
	}

	void AcceptMessage(GameObject obj)
	{
	}
	
	void RecruitListMessage(GameObject obj)
	{
	}
	
	void RecruitMessage(GameObject obj)
	{
	}
	
	void KickMessage(GameObject obj)
	{
	}

	
	void ChangeNameMessage(GameObject obj)
	{
	}

	/// <summary>
	/// The view is created inactive and activated by the push. A null prefab does nothing.
	/// </summary>
	void CreateView(GameObject prefab){
		if(prefab != null){
			GameObject viewObject = Instantiate(prefab);
			viewObject.SetActive(false);
			UIViewController controller = viewObject.GetComponent<UIViewController>();
			navigation.PushViewController(controller, Vector3.zero, true, null);
		}
	}

	/// <summary>
	/// Keeps isAuto, the mode label and the toggle button in agreement. It runs on Initialize and
	/// after every successful mode change.
	/// </summary>
	void SetAcceptionMode( bool _isAuto ){
		isAuto = _isAuto;
		if( isAuto ){
			configureLabel.Text = string.Format( StringUtility.GUILD_ACCEPT_MODE, StringUtility.GUILD_ACCEPT_MODE_AUTO );
		}else{
			configureLabel.Text = string.Format( StringUtility.GUILD_ACCEPT_MODE, StringUtility.GUILD_ACCEPT_MODE_INDIVIDUAL );
		}
		SetToggleButton (isAuto);
	}

	void ChangeGuildPolicy( int[] message )
	{
		GuildManager gm = GuildManager.Instance;

		// 値が変わっていなかったら、Dialogを表示しない.
		int[] lastPolicy = gm.Guild.policy;
		// The flag stays true only if the arrays have equal length and every element matches. In
		// that case no request is sent. Arrays of different lengths always go to the server.
		if( lastPolicy.Length == message.Length )
		{
			bool changed = true;
			for( int i=0; i<message.Length; ++i )
			{
				if( lastPolicy[i] != message[i] )
				{
					changed = false;
					break;
				}
			}

			if( changed )
			{
				return;
			}
		}
		
		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false );
			gm.RequestGuildChangePolicyRequest ( message, ()=>{
				DialogManager.Instance.Hide(()=>{
					DialogManager.Instance.ShowSimpleDialog( StringUtility.GUILD_CHANGE_POLICY_DONE, StringUtility.YES);
				});
			}, (errorCode)=>{
				DialogManager.Instance.Hide(()=>{
					if( errorCode == WWW_ERROR_CODE.GuildChangePolicyFailed ){
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog( StringUtility.GUILD_CHANGE_POLICY_FAILED, StringUtility.YES);
					}else{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
							() => {
								attempt(true);
							} );
					}
				});
			}, retry );
		};
		
		attempt (false);
	}
	
	void ShowGuildNameDialog()
	{
		DialogManager.Instance.ShowGuildNameDialog( StringUtility.GUILD_CHANGE_NAME_TITLE, 
			StringUtility.GUILD_CHANGE_NAME_EXPLAIN,
			StringUtility.GUILD_CHANGE_NAME_YES,
			StringUtility.BACK,
			(string guildName )=>{
				// A name hit by the NG-word check shows an error, and its OK button reopens the
				// name dialog so the user can try again.
				if( GameUtility.IsNgWord(guildName) ) {
					DialogManager.Instance.ShowSimpleDialog(
					StringUtility.GUILD_CREATE_INVALID_NAME, StringUtility.YES,
						() => {
							ShowGuildNameDialog();
						}
					);
				}else{
					Action<bool> attempt = null;
					attempt = (bool retry) => {
					DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING, false, false, false );
						GuildManager.Instance.RequestGuildChangeName(guildName,()=>{
							DialogManager.Instance.Hide(()=>{
								DialogManager.Instance.ShowSimpleDialog( StringUtility.GUILD_NAME_CHANGE_SUCCESS, StringUtility.YES);
							});
						}, (errorCode)=>{
							DialogManager.Instance.Hide(()=>{
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
									() => {
										attempt(true);
									} );
							});
						}, retry );
					};
					
					attempt (false);
				}
		}, true );
	}

	/// <summary>
	/// The toggle visual is updated before the guards, so it follows the press even when the
	/// request is skipped because of an animation or an open dialog.
	/// </summary>
	void TriggerOn(){
		SetToggleButton ( true );
		
		if(IsAnimation()){
			return;
		}
		
		if( DialogManager.Instance.IsShowDialog ){
			return;
		}
		
		SoundManager.Instance.PlayOK();
		GuildAutoRequest(false);
	}
	
	void TriggerOff(){
		SetToggleButton ( false );
		
		if(IsAnimation()){
			return;
		}
		
		if( DialogManager.Instance.IsShowDialog ){
			return;
		}
		
		SoundManager.Instance.PlayOK();
		GuildAutoRequest(true);
	}
	
	/// <summary>
	/// Besides the label text, the label is moved to one side or the other of the button for each
	/// state.
	/// </summary>
	void SetToggleButton( bool isAuto ){
		if( isAuto ){
			toggleButton.Off();
			toggleLabel.Text = StringUtility.GUILD_ACCEPT_AUTO;
			toggleLabel.gameObject.transform.localPosition = new Vector3 ( 16f, 1f, -1f );
		}else{
			toggleButton.On();
			toggleLabel.Text = StringUtility.GUILD_ACCEPT_MANUAL;
			toggleLabel.gameObject.transform.localPosition = new Vector3 ( -23f, 1f, -1f );
		}
	}
}

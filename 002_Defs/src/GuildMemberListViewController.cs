/*
 * Shows the guild's member list. Initialize fetches all members and then builds one user-info
 * panel per member before sliding the list in and fading in the decoration. A header change button
 * switches every panel between a points display and an achievements display, tracked by
 * userInfoBp. Tapping a member pushes that player's detail view. If the guild no longer exists, a
 * failed fetch leaves the screen, and so does giving up on a retry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildMemberListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildMemberListViewController";

	// UI
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	GameObject headerObject = null;
	
	public GameObject listViewObj;
	SimpleListViewController listView;

	public GameObject alphaAnimationObj;
	AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Also picks the header button sprite and whether UpdateInfos shows points or achievements.
	/// </summary>
	bool userInfoBp = true;	// ブラウズ表示以外は偽

	protected override void Awake()
	{
		base.Awake ();
		
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
	}
	
	protected override void Start()
	{
		base.Start ();

		alphaAnimation.SetAlpha( 0.0f );
	}

	/// <summary>
	/// Guarded so that repeated Initialize calls reuse the same header. Each new header starts in
	/// achievements mode.
	/// </summary>
	void CreateHeader()
	{
		if(headerObject != null){
			return;
		}
		headerObject = Instantiate (headerPrefab);
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		// The header's left-hand change button is Static, and ChangeMessage handles its presses.
		headerView.Build( this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None );

		headerView.SetTilte("mbg_f_glm");
		headerView.SetOffset (Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

		userInfoBp = false;
		SetButton( userInfoBp );
	}
	
	/// <summary>
	/// Builds one panel per member from the freshly fetched model. The text box then shows count
	/// over maximum, for example 12/30.
	/// </summary>
	void CreateMembers()
	{
		mScrollController.Initialize( true );
		
		MenuFactory factory = MenuFactory.Instance;
		GuildMemberListModel model = GuildManager.Instance.Members;
		foreach( GuildMemberModel member in model.MemberList )
		{
			GameObject panel = factory.CreateUserInfoPanel( true );
			UserInfoPanelController panelController = panel.GetComponent<UserInfoPanelController>();
			panelController.Setup( member );
			
			UIScrollCellController cell = panel.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		// UIの更新
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
		// The cells are hidden at once, so the Show call made after CreateMembers slides them in
		// from the hidden state.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		
		GuildModel guild = GuildManager.Instance.Guild;
		listView.SetupTextBox(StringUtility.Menu.Guild.GuildMemberListView.TEXT_BOX_TITLE, string.Format("{0}/{1}", model.Count, guild.maxMCnt));
		// New panels are set to the current display mode straight away.
		UpdateInfos();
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
		CreateHeader();

		mScrollController.OnLock ();
		headerView.Show (animated);

		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false );
			
			// The response is ignored and the members are read from GuildManager afterwards in
			// CreateMembers.
			GuildManager.Instance.RequestGuildGetMembersAll((_)=>{
				DialogManager.Instance.Hide(()=>{
					CreateMembers();
					
					mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
					
					alphaAnimation.StartAppear(null);
				});
			},(errorCode)=>{ 
				DialogManager.Instance.Hide(()=>{
					if(errorCode == WWW_ERROR_CODE.GuildHasGone){
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_HAS_GONE, StringUtility.YES, 
							()=>{
								// On these failure paths showedCallback never runs, so the show
								// animation is ended here directly before popping.
								FinishShowAnimation ();
								navigation.PopViewController(true, 1);
							});
					}else{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
							() => {
								attempt(true);
							},
							() => {
						FinishShowAnimation ();
								navigation.PopViewController(true, 1);
							}, false );
					}
				});
			}, retry );
		};
		
		attempt (false);
	}
	
	protected override void Finish( bool animated )
	{
		base.Finish (animated);
		
		mScrollController.Stop ();
		mScrollController.OnLock ();
		if (headerView != null) {
			headerView.Hide (animated);
		}
		
		alphaAnimation.StartDisappear(null);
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

	//--------------------------------------
	// Message
	//--------------------------------------
	
	public void RecievedCellMessage(GameObject obj)
	{
		if(IsAnimation()){
			return;
		}
		
		// The tap is also refused while the slide animator is still playing.
		if(mSlideAnimController.Playing){
			return;
		}
		
		SoundManager.Instance.PlayOK();
		
		UserInfoPanelController controller = obj.GetComponent<UserInfoPanelController>();
		
		GameObject thisObj = MenuFactory.Instance.CreatePlayerDetailView(controller.Model);
		UIViewController nextController = thisObj.GetComponent<UIViewController>();
		navigation.PushViewController( nextController, Vector3.zero, true, null );
	}
	
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation()){
			return;
		}
	}
	
	/// <summary>
	/// Each press flips between points and achievements and refreshes every existing panel. The
	/// index argument is ignored.
	/// </summary>
	public void ChangeMessage(int index)
	{
		if(IsAnimation()){
			return;
		}
		
		SoundManager.Instance.PlayOK();
		userInfoBp = !userInfoBp;
		SetButton( userInfoBp );
		UpdateInfos();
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
	
	//--------------------------------------
	// Logic
	//--------------------------------------
		
	void SetButton( bool onBp){
		string sprite = onBp ? "mbg_b_syogo" : "mbg_b_kakutoku";
		headerView.SetChangeButtonSprite( sprite );
	}

	void UpdateInfos()
	{
		if (userInfoBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAhievements();
		}
	}
	
	/// <summary>
	/// Switches every built cell to points. With no cells, the loop does nothing.
	/// </summary>
	void ShowPoints()
	{
		List<GameObject> cells =  mScrollController.CellArray;
		for( int i = 0 ; ( cells.Count > i ) ; ++i )
		{
			GameObject obj = cells[i];			
			UserInfoPanelController controller = obj.GetComponent<UserInfoPanelController>();
			controller.ShowPoints ();
		}
	}

	void ShowAhievements()
	{
		List<GameObject> cells =  mScrollController.CellArray;
		for( int i = 0 ; ( cells.Count > i ) ; ++i )
		{
			GameObject obj = cells[i];			
			UserInfoPanelController controller = obj.GetComponent<UserInfoPanelController>();
			controller.ShowAchievements ();
		}
	}
}

/*
 * Builds and runs a user-info menu screen: a profile panel, a title header and a scrolling list of
 * menu items that open sub-screens, dialogs or a browser page. Initialize builds the list, panel
 * and header, each only once, then locks scrolling and plays the slide-in animation.
 * showedCallback unlocks scrolling once that animation ends. Finish reverses this with a
 * slide-out, and hidedCallBack disposes the scroll contents. The isInitialized flag and the scroll
 * lock are shared across these steps. The public message methods check the animation state and
 * whether the unit detail view is open before acting, and the network actions use a
 * self-referencing retry closure.
 */
using UnityEngine;

public class EtcUserInfoViewController : UIViewController {

	private static readonly string TAG = "EtcUserInfoViewController";

	/// <summary>
	/// Parent transform for the user info panel that SetupUserInfo creates.
	/// </summary>
	[SerializeField] private GameObject userInfoAnchor;
	/// <summary>
	/// Created on first SetupUserInfo call; null means the panel and its status-update callback do
	/// not exist yet.
	/// </summary>
	private UserInfoPanelController   userInfoPanel;
	[SerializeField] private AlphaAnimationController alphaAnimation;
	[SerializeField] private GameObject headerPrefab;
	/// <summary>
	/// Created lazily by CreateHeader; Initialize must create it before calling Show, and Finish
	/// relies on it for Hide.
	/// </summary>
	private ContentsHeaderViewController headerView;
	
	/// <summary>
	/// Built in Awake so it is non-null for Finish, BackMessage and every message handler that
	/// reads isOpen.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;

	/// <summary>
	/// True only between the end of Initialize's setup and the end of Finish; Finish and
	/// RecievedCellMessage return early while it is false.
	/// </summary>
	private bool isInitialized = false;
	
	private UIScrollViewController scrollView;

	//アニメコントローラ
	private UISlideAnimController mSlideAnimController;

	//ヘッダー生成
	private void CreateHeader()
	{
		// Repeated Initialize calls reuse the existing header instead of instantiating another.
		if( headerView == null )
		{
			GameObject obj = GameObject.Instantiate( headerPrefab ) as GameObject;
			
			// Parenting to this view and zeroing the local position places the header at this
			// view's origin.
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;

			headerView = obj.GetComponent< ContentsHeaderViewController >();
			
			headerView.Build( null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None );
			headerView.SetTilte( "meu_f_usj", false );
			headerView.SetOffset( Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY );
		}
	}
	
	protected override void Awake()
	{
		// The scroll view is found on a child object, the slide controller on this object itself.
		scrollView = GetComponentInChildren< UIScrollViewController >();
		mSlideAnimController = GetComponent< UISlideAnimController >();
		
		unitDetailView = new UnitDetailViewDelegate( this.gameObject.transform );
	}

	// ユーザー情報の生成
	private void SetupUserInfo()
	{
		// Only the first call creates the panel and registers the callback; later calls skip
		// straight to refreshing the displayed values.
		if( userInfoPanel == null )
		{
			// 生成
			GameObject obj = MenuFactory.Instance.CreateUserInfoPanel( false );
			
			obj.transform.parent = userInfoAnchor.transform;
			obj.transform.localPosition = Vector3.zero;

			userInfoPanel = obj.GetComponent< UserInfoPanelController >();
			
			// Keyed by this instance's ID so OnDestroy can remove exactly this entry; the callback
			// refreshes only the name.
			UserManager.Instance.SetStatusUpdate( GetInstanceID(), delegate()
			{
				userInfoPanel.SetName( UserManager.Instance.User.Name );
			} );

			// Gives the alpha fade the panel, so Start, Initialize and Finish fade it in and out.
			alphaAnimation.SetObject( obj );
		}

		UserModel user = UserManager.Instance.User;

		// The first active deck slot is used as the leader, so an empty active deck throws
		// IndexOutOfRangeException here.
		int[] deckList = user.Deck.ActiveDeck;
		UnitModel leaderModel = user.GetUnit( deckList[ 0 ] );
		userInfoPanel.Setup( leaderModel.Id,
		                     user.Attr,
		                     user.Name,
		                     user.Lv,
		                     UserManager.Instance.GetVCogs(),
		                     UserManager.Instance.GetVEmbs(),
		                     false,
		                     true );
	}
	
	//UserManagerにセットしたStatusUpdateを解除
	void OnDestroy()
	{
		// Removal is skipped when no UserManager instance exists.
		if( ! UserManager.IsNullInstance )
		{
			UserManager.Instance.RemoveStatusUpdate( GetInstanceID() );
		}
	}
	
	protected override void Start()
	{
		// The panel starts fully transparent; Initialize sets alpha to 1 and starts the appear
		// animation.
		alphaAnimation.SetAlpha( 0.0f );
	}

	//リストの生成
	private void SetupList()
	{
		// Returning when cells already exist keeps repeated Initialize calls from adding the seven
		// items twice.
		if( scrollView.Count > 0 )
		{
			return;
		}
		
		// Each description pairs a label getter with a touch action; the cognomen and emblem
		// entries also pass a fifth delegate reading MenuUtility's new-item flags.
		MenuItemDescription[] items = new MenuItemDescription[]
		{
			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.ACHIVEMENT; },
				() =>
				{
					CreateAchievementView();
				}
			),
			
			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.COGNOMEN; },
				() =>
				{
					CreateCognomenView();
				},
				null,
				null,
				() => { return MenuUtility.HasNewCognomen; }
			),
			
			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.EMBLEM; },
				() =>
				{
					CreateEmblemView();
				},
				null,
				null,
				() => { return MenuUtility.HasNewEmblem; }
			),

			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.USER_ID; },	// ユーザーID
				() =>
				{
					DialogManager.Instance.ShowUserIdDialog( WWWManager.Instance.Uid, true );
				} ),

			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.CHANGE_NAME; },	// 名前を変更
				() =>
				{
					// 名前の変更
					TryChangeName();
				} ),

			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.DATA_MOVE; },	// データ移行
				() =>
				{
					// データ移行
					CreateEtcMdDeviceView();
				} ),

			new MenuItemDescription(
				() => { return StringUtility.Menu.Etc.UserInfoView.BUY_LIST; },	// 購入履歴
				() =>
				{
					DialogManager.Instance.ShowNativeBrowser( WWWManager.Instance.URL_STONE_HIS );
				} )
		};
		
		// スクロールリストの生成
		for( int i = 0; i < items.Length; i ++ )
		{
			// One cell is created per description, in array order, so the list order matches the
			// array.
			GameObject	obj = MenuFactory.Instance.CreateEtcMenuItem();
			MenuItemController instance = obj.GetComponent< MenuItemController >();
				
			instance.Setup( items[ i ] );
			
			UIScrollCellController cell = obj.GetComponent< UIScrollCellController >();
			
			// Each cell's target is set to this view's object.
			cell.targetObject = this.gameObject;
			
			scrollView.AddCell( cell );							
		}
		
		// Set after every cell is added so the slide controller receives the complete cell array.
		mSlideAnimController.SetCell( scrollView.CellArray );		
	}
	
	// 実績画面へ
	private void CreateAchievementView()
	{
		// 取得データ更新
		MenuManager.Instance.UpdateUserAchivement
		(
			() => 
			{
				// The loading dialog shown by the third callback is hidden first, and the
				// achievement view is pushed only after that hide finishes.
				DialogManager.Instance.Hide( ()=>
				{
					GameObject   obj      = MenuFactory.Instance.CreateUserAchievementView();
					EtcUserAchievementListViewController instance = obj.GetComponent< EtcUserAchievementListViewController >();
					
					navigation.PushViewController( instance, Vector3.zero, true );
				})
				;
			},
			( WWW_ERROR_CODE errorCode ) =>
			{
				// On failure the loading dialog is hidden, then an error dialog carrying the error
				// code is shown; its OK button just hides it.
				DialogManager.Instance.Hide( ()=>{
					DialogManager.Instance.ShowWWWDialog( StringUtility.UserInfo.Achievement.LOAD_ERROR_TITLE,
					                                      StringUtility.UserInfo.Achievement.LOAD_ERROR_MESSAGE,
					                                      StringUtility.OK ,
					                                      delegate()
					                                      {
						                                      DialogManager.Instance.Hide( null );
					                                      },
					                                      false,
					                                      errorCode );
				});
			},
			() =>
			{
				// Third callback passed to UpdateUserAchivement; it shows the loading dialog that
				// the other two callbacks hide.
				DialogManager.Instance.ShowLoadingDialog( StringUtility.LOAD,
				                                          false,
				                                          false,
				                                          false );
			}
		);	
	}
	
	// 称号一覧へ
	private void CreateCognomenView()
	{
		// Unlike achievements, no data is fetched first; the view is created and pushed directly.
		GameObject   obj      = MenuFactory.Instance.CreateUserCognomenView();
		EtcUserCognomenViewController instance = obj.GetComponent< EtcUserCognomenViewController >();
		
		navigation.PushViewController( instance, Vector3.zero, true );
	}
	
	// エンブレム一覧へ
	private void CreateEmblemView()
	{
		GameObject   obj      = MenuFactory.Instance.CreateUserEmblemView();
		EtcUserEmblemViewController instance = obj.GetComponent< EtcUserEmblemViewController >();
		
		navigation.PushViewController( instance, Vector3.zero, true );
	}
	
	protected override void Initialize( int arg, bool animated )
	{
		// Alpha is reset to 1 because Start left the panel at 0.
		alphaAnimation.SetAlpha( 1.0f );
		
		base.Initialize( arg, animated );
		
		// List, panel and header are built in this order; each step builds only once, so
		// re-entering the screen rebuilds nothing that still exists.
		SetupList();
		SetupUserInfo();
		CreateHeader();
		
		// ヘッダーを表示
		headerView.Show( animated );
		
		// Scrolling stays locked until the slide-in finishes and showedCallback unlocks it.
		scrollView.OnLock();
		
		//初期化完了フラグを建てる
		isInitialized = true;
		
		alphaAnimation.StartAppear(null);
		
		//アニメーションでリストを表示
		mSlideAnimController.Show( animated, showedCallback );
	}

	protected override void Finish( bool animated )
	{
		// The base call runs even when the view was never initialized; only the teardown below is
		// skipped.
		base.Finish( animated );

		// Initialize中または完了前なら処理を返す
		if( ! isInitialized )
		{
			return;
		}

		headerView.Hide( animated );

		// An open unit detail view is closed before the list slides away.
		unitDetailView.Close();

		// Scrolling is stopped and locked during the slide-out; hidedCallBack unlocks it
		// afterwards.
		scrollView.Stop();
		scrollView.OnLock();

		alphaAnimation.StartDisappear(null);
		
		//アニメーションでリストを非表示
		mSlideAnimController.Hide( animated, hidedCallBack );
		
		// Cleared so a second Finish without a new Initialize does nothing.
		isInitialized = false;
	}
	
	private void showedCallback()
	{
		scrollView.OffLock();
		
		FinishShowAnimation();
	}

	private void hidedCallBack()
	{
		// Disposing here happens after the slide-out, so the cells are not removed while still
		// animating.
		scrollView.Dispose();
		scrollView.OffLock();

		FinishHideAnimation();
	}

	/// <summary>
	/// The four scroll handlers share the same guards: ignored while an animation plays or the unit
	/// detail view is open. The page variants differ only by passing true as the first argument.
	/// </summary>
	public void TopMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( unitDetailView.isOpen == true )
		{
			return;
		}
		
		scrollView.Top( false, true );
	}

	public void BottomMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( unitDetailView.isOpen == true )
		{
			return;
		}
		
		scrollView.Bottom( false, true );
	}

	public void TopPageMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( unitDetailView.isOpen == true )
		{
			return;
		}
		
		scrollView.Top( true, true );
	}

	public void BottomPageMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( unitDetailView.isOpen == true )
		{
			return;
		}
		
		scrollView.Bottom( true, true );
	}

	/// <summary>
	/// Unlike the scroll handlers, this checks the slide animation instead of the unit detail view,
	/// then runs the touched item's action through OnTouch.
	/// </summary>
	public void RecievedMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( mSlideAnimController.Playing ) 
		{
			return;
		}

		MenuItemController instance = obj.GetComponent< MenuItemController >();

		instance.OnTouch();
	}

	/// <summary>
	/// Only performs the guard checks; no action follows them.
	/// </summary>
	public void RecievedCellMessage( GameObject obj )
	{
		if( !isInitialized )
		{
			return;
		}

		if( IsAnimation() )
		{
			return;
		}

		if( unitDetailView.isOpen == true )
		{
			return;
		}
	}

	/// <summary>
	/// Long-press opens unit detail only for objects carrying a CommonUnitCellController; it is
	/// ignored during animation or the tutorial, and the back type is set before opening.
	/// </summary>
	public void RecievedCellLongMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}

		if( GameManager.Instance.IsPlayTutorial )
		{
			return;
		}

		CommonUnitCellController instance = obj.GetComponent< CommonUnitCellController >();

		if( instance != null )
		{
			GameManager.Instance.SetBackType( GameManager.BackType.Return );

			unitDetailView.Open( instance.unitModel, delegate()
	        {
	        } );
		}
	}

	public void RecievedDeckLongMessage( GameObject obj )
	{
		if( IsAnimation() )
		{
			return;
		}
		
		if( GameManager.Instance.IsPlayTutorial )
		{
			return;
		}

		UnitDeckSlotController instance = obj.GetComponent< UnitDeckSlotController >();
		
		// Both the slot component and its Reference must exist, since the unit model is read
		// through Reference.
		if( instance != null && instance.Reference != null )
		{
			GameManager.Instance.SetBackType( GameManager.BackType.Return );

			unitDetailView.Open( instance.Reference.UnitModel, delegate()
	        {
	        } );
		}
	}

	public override bool BackMessage( bool goToTop = false )
	{
		// Back handling is passed entirely to the unit detail view, and its result is returned.
		return unitDetailView.BackMessage();
	}

	public void TryChangeName()
	{
		DialogManager.Instance.ShowUserNameDialog( StringUtility.USER_NAME_CHANGE_TITLE,
		                                           StringUtility.USER_NAME_CHANGE_EXPLAIN,
		                                           StringUtility.CHANGE,
		                                           StringUtility.BACK,
		                                           ( string user_name ) =>
		                                           {
                                                      // A name that fails the NG-word check shows a dialog
                                                      // whose YES button calls TryChangeName again,
                                                      // reopening the input.
                                                      if( GameUtility.IsNgWord( user_name ) )
                                                      {
                                                          DialogManager.Instance.ShowSimpleDialog( StringUtility.USER_NAME_INVALID, StringUtility.YES, TryChangeName, isMask: true, isAnim: true );
                                                      }
                                                      else
                                                      {
		                                                  // Declared null first so the delegate can refer to
		                                                  // itself; the retry button calls attempt(true),
		                                                  // which sends the request again with retry set.
		                                                  System.Action <bool> attempt = null;
		                                                  attempt =
		                                                  delegate( bool retry )
		                                                  {
		                                                      // Every attempt shows the loading dialog; both the
		                                                      // success and error paths hide it before showing
		                                                      // their own dialog.
		                                                      DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING,
		                                                                                                false, false, false );
		                                                      
		                                                      MenuManager.Instance.RequestChangeName( user_name, 
		                                                      delegate()
		                                                      {
		                                                          DialogManager.Instance.Hide( () =>
		                                                          {
		                                                              // ユーザー名が変更されたことをMessageBox表示
		                                                              DialogManager.Instance.ShowOkDialog( StringUtility.DIALOG_NAME_CHANGED_TITLE,
		                                                                                                   StringUtility.DIALOG_NAME_CHANGED_DONE, StringUtility.YES, null , true);
		                                                          } );
		                                                      },
		                                                      delegate( WWW_ERROR_CODE errorCode )
		                                                      {
		                                                          DialogManager.Instance.Hide( () =>
		                                                          {
		                                                              DialogManager.Instance.ShowRetryDialog( StringUtility.ERROR_COMMUNICATION_TITLE,
		                                                                                                      StringUtility.COMMUNICATION_RETRY,
		                                                                                                      errorCode,
		                                                                                                      delegate()
		                                                                                                      {
		                                                                                                          attempt( true );
		                                                                                                      }, null, isMask: true );
		                                                          } );
		                                                      }, retry );
		                                                  };
		                                                  attempt( false );
                                                      }
		                                           }, isMask: true );
	}

	public void CreateEtcMdDeviceView()
	{
		// The shared list view is fetched by name and filled with two items: a browser guide and a
		// confirmed transfer-code request.
		GameObject obj = MenuFactory.Instance.GetEtcView( "EtcCommonListView" );

		EtcCommonListViewController instance = obj.GetComponent< EtcCommonListViewController >();

		instance.Setup
		(
			new MenuItemDescription[]
			{
				new MenuItemDescription
				(
					() => { return StringUtility.ETC_TRANSFER_GUIDE; },
					() =>
					{
						// 機種変更の遷移説明
						DialogManager.Instance.ShowNativeBrowser( WWWManager.Instance.URL_MOVE_DEVICE_GUIDE );
					}
				),
				new MenuItemDescription
				(
					() => { return StringUtility.ETC_TRANSFER_CODE_ISSUE; },
					() =>
					{
						// 機種変更の遷移コード発行
						DialogManager.Instance.ShowYesNoDialog( StringUtility.ETC_TRANSFER_CODE_ISSUE_TITLE, 
						                                        StringUtility.ETC_TRANSFER_CODE_ISSUE_EXPLAIN, 
						                                        StringUtility.ETC_TRANSFER_CODE_ISSUE_YES, 
						                                        StringUtility.BACK, 
						                                        RequestGetMdCode );
					}
				)
			},
			"med_f_dht"
		);

		// The view object is inactive at the moment it is pushed.
		obj.SetActive( false );

		navigation.PushViewController( instance, Vector3.zero, true );
	}

	// 機種変更用の遷移MDコードを発行する
	private void RequestGetMdCode()
	{
		// Same self-referencing retry closure as TryChangeName; the first call passes false, and
		// each retry passes true.
		System.Action <bool> attempt = null;
		attempt =
		delegate( bool retry )
		{
			DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING,
			                                          false, false, false );

			// The exported transfer backup is sent with the request.
			MenuManager.Instance.RequestGetMdCode( GameUtility.ExportTransferBackup(), ( MdCodeGetResultModel res )=>
			{
				DialogManager.Instance.Hide( ()=>
				{
					// 正常にコード発行されたメッセージを表示
					DialogManager.Instance.ShowSimpleDialog( StringUtility.DIALOG_TRANSFER_TRANS_CODE_ISSUED,
												             StringUtility.YES,
					                                         () =>
					                                         {
			                                                    // After the issued message is acknowledged,
			                                                    // CheckRTDataNoMp runs and its callback hides the
			                                                    // dialog.
			                                                    MenuManager.Instance.CheckRTDataNoMp( ()=>
			                                                	{
			                                                		DialogManager.Instance.Hide( null );
			                                                	}, true, true);
			                                                }, false, true );
				} );
			},
			(WWW_ERROR_CODE errorCode)=>
			{
				DialogManager.Instance.Hide( () =>
				{
					// An already-issued code is handled without retry: WWWManager is cleared and a
					// notice is shown. Any other error offers the retry dialog.
					if( errorCode == WWW_ERROR_CODE.MdCodeAlreadyIssued )
					{
						WWWManager.Instance.Clear();

						DialogManager.Instance.ShowSimpleDialog( StringUtility.DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED, StringUtility.YES, null, false, true );
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog( StringUtility.ERROR_COMMUNICATION_TITLE,
						                                        StringUtility.COMMUNICATION_RETRY,
						                                        errorCode,
						                                        delegate()
						                                        {
						                                            attempt( true );
						                                        }, null, isMask: true );
					}
				} );
			}, retry );
		};
		attempt( false );
	}
}

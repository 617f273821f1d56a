/*
 * Guild menu shown to a player who has not joined a guild. On the first Initialize it builds the
 * header and a pool of five menu buttons, plus the join-promotion object, as slide cells. Each
 * Initialize asks GuildManager for the user's guild state. If the player has joined, it swaps the
 * root view to the guild top. Otherwise it checks invitations, fills the buttons from menus
 * according to GuildManager.JoinRequesting, slides them in, and may show tutorial 1090 and the
 * invitation list. Buttons start the creation dialog chain, send a join cancel, or push the menu's
 * own prefab. changeTopView tells Finish to skip its slide-out when leaving for the guild top.
 */
using UnityEngine;
using System;

// ギルド未加入時のギルドメニュー
public class GuildNewViewController : UIViewController {

	private const string TAG = "GuildNewViewController";

	public GameObject headerPrefab;                 //UIパーツ[ヘッダ]

	private ContentsHeaderViewController headerView;        // ヘッダー上部コントローラ

	/// <summary>
	/// CreateInvitationListView reads menus[(int)Type.InvitationList], so the inspector's menus
	/// array must keep an InvitationList entry at index 3.
	/// </summary>
	public enum Type : int
	{
		Creation = 0,
		Join,
		JoinCancel,
		InvitationList,
		Ranking,
		Reward,
	}

	/// <summary>
	/// Serializable so each entry can be filled in the inspector with its type, button title and
	/// the prefab pushed for that menu.
	/// </summary>
	[System.Serializable]
	public class Menu
	{
		public Type type = Type.Creation;
		public string title;
		public GameObject prefab = null;
	}

	public Menu[] menus = null;
	/// <summary>
	/// Number of pooled menu buttons; SetupMenu fills them in order and hides the ones left over.
	/// </summary>
	private readonly int menuMaxNum = 5;
	/// <summary>
	/// Holds menuMaxNum buttons plus the join-promotion object in the last slot, and is used as the
	/// slide-animation cell list.
	/// </summary>
	private GameObject[] menuObjs = null;
	public GameObject buttonRoot = null;

	/// <summary>
	/// Set only when the user is found to have joined, so Finish skips the header and slide-out
	/// animations.
	/// </summary>
	private bool changeTopView = false;

	public GameObject guildJoinPromotionObj;
	private UISlideAnimController mSlideAnimController;     // スライドアニメーションコントローラ

	/// <summary>
	/// Ensures the header and button pool are created only once even though Initialize runs each
	/// time this view is shown.
	/// </summary>
	private bool isInitialized = false;

	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}

	private void Init()
	{
		CreateHeader();
		CreateMenu();
	}

	private void OnDestroy()
	{
		// Destroys every non-null entry in the pool, including the join-promotion object stored in
		// the last slot.
		DestroyMenuObjs();
	}

	private void DestroyMenuObjs()
	{
		if (menuObjs != null)
		{
			foreach (GameObject obj in menuObjs)
			{
				if (obj != null)
				{
					Destroy(obj);
				}
			}
		}
	}

	/// <summary>
	/// ヘッダー生成.
	/// </summary>
	private void CreateHeader()
	{
		GameObject headerObj = Instantiate(headerPrefab);
		headerObj.transform.parent = gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;
		headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gld", false);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// 初回のみ処理
		if (!isInitialized)
		{
			Init();
			isInitialized = true;
		}

		// A non-animated call with arg 3 finishes the show at once and sends no request.
		if (!animated && arg == 3)
		{
			FinishShowAnimation();
			return;
		}

		// Reset on every load so a previous switch to the top view does not affect this Finish.
		changeTopView = false;

		Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			var gm = GuildManager.Instance;

			// The last callback shows the loading dialog while the request is sent; success and
			// error both hide it before continuing.
			gm.RequestGuildUser(
				(GuildUserResultModel obj) =>
				{
					// 加入済みの場合はギルドトップに遷移
					if (gm.HasJoined)
					{
						DialogManager.Instance.Hide(() =>
						{
							FinishShowAnimation();
							changeTopView = true;
							ChangeTopView();
						});
					}
					else
					{
						// Invitations are fetched first; the menu is only built and shown once
						// that request has finished.
						CheckInvitations(()=>
						{
							SetupMenu();
							headerView.Show(animated, null);
							mSlideAnimController.Show(0, animated, () =>
							{
								FinishShowAnimation();
								// ギルド新規
								if (!TutorialManager.Instance.IsExtTutorialClear(1090))
								{
									DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1090), false, GameUtility.DialogPosition.Middle, (bool result) =>
									{
										System.Action onEnd = () =>
										{
											// 招待リスト表示指定があれば招待リストを開く
											if (arg == 3)
											{
												CreateInvitationListView(null);
											}
										};

										if (result)
										{
											// 複数回表示されないようにクリアフラグ入れる
											TutorialManager.Instance.SetExtTutorialClear(
												1090,
												onEnd);
										}
										else
										{
											// スキップの場合
											onEnd();
										}
									}, false, true);
								}
								else if (arg == 3)
								{
									// 招待リスト表示指定があれば招待リストを開く
									CreateInvitationListView(null);
								}
							});
						});
					}

				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
						{
							// The dialog here has only a retry action, so the screen stays until
							// the request succeeds.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() =>
								{
									attempt(true);
								});
						});
				},
				() =>
				{
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				}, true, null, retry, true);
		};

		attempt(false);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// トップ表示に切り替わる場合はトップ表示のアニメーションに切り替わる
		if (changeTopView)
		{
			FinishHideAnimation();
		}
		else
		{
			if (headerView != null)
			{
				headerView.Hide(animated);
			}

			mSlideAnimController.Hide(
				0,
				animated,
				() =>
				{
					FinishHideAnimation();
				});
		}
	}

	// ボタンが押された.
	private void ButtonMessage(Menu menu)
	{
		// アニメーション中は無効
		if (IsAnimation())
		{
			return;
		}

		switch (menu.type)
		{
			case Type.Creation:
				//ギルドの新規作成
				TryCreateGuild();
				break;

			case Type.JoinCancel:
				//参加キャンセル
				ShowJoinCancelDialog();
				break;

			// Join, InvitationList, Ranking and Reward simply push the prefab set on that menu
			// entry.
			default:
				// それ以外は遷移するだけ
				GameObject newViewObject = Instantiate(menu.prefab);
				UIViewController newViewcontroller = newViewObject.GetComponent<UIViewController>();
				navigation.PushViewController(newViewcontroller, Vector3.zero, true);
				break;
		}
	}

	/// <summary>
	/// タブが押された.
	/// </summary>
	/// <param name="index">タブの番号.</param>
	public void TabMessage(int index)
	{
	}

	/// <summary>
	/// ギルド新規作成。
	/// </summary>
	private void TryCreateGuild()
	{
		// ギルド名入力ダイアログ
		DialogManager.Instance.ShowGuildNameDialog(
			StringUtility.GUILD_CREATE_TITLE, 
			StringUtility.GUILD_CREATE_EXPLAIN,
			StringUtility.NEXT,
			StringUtility.BACK,
			(string guildName) =>
			{
				// A name containing a banned word shows an error, and then the name dialog opens
				// again.
				if(GameUtility.IsNgWord(guildName))
				{
					// 入力されたギルド名に不適切な文字が有った場合はやり直し
					DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CREATE_INVALID_NAME, StringUtility.YES, TryCreateGuild);
				}
				else
				{
					//確認と作成完了
					ShowGuildCreationDialog(guildName, GameUtility.GuildStance.None, new int[] { 6 });
				}
			}, true);
	}

	/// <summary>
	/// ギルド作成確認ダイアログ.
	/// </summary>
	/// <param name="guildName">作成するギルド名.</param>
	/// <param name="stance">作成するギルドの趣向.</param>
	/// <param name="message">作成するギルドのイメージ.</param>
	private void ShowGuildCreationDialog(string guildName, GameUtility.GuildStance stance, int[] message)
	{

		// The dialog's four actions are OK, back, policy change and message change; each change
		// reopens this dialog with the new values, so the choices travel through parameters rather
		// than fields.
		DialogManager.Instance.ShowGuildCreationDialog(guildName, stance, message,

			//OKボタン
			() =>
			{
				Action<bool> attempt = null;
				attempt = (bool retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
					
					// ギルド新規作成
					GuildManager.Instance.RequestGuildCreate(guildName, stance, message,
					(GuildCreateResultModel res) =>
					{
						// On success the user confirms the message and is then moved to the guild
						// top view.
						DialogManager.Instance.Hide(() => DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CREATE_SUCCESS, StringUtility.YES, ChangeTopView));
					},
					(WWW_ERROR_CODE errorCode) =>
					{
						DialogManager.Instance.Hide(() =>
						{
							string explain = StringUtility.COMMUNICATION_RETRY;
						
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE, 
								explain,
								errorCode,
								() =>
								{
									attempt(true);
								});
						});
					}, retry);
				};

				attempt(false);
			//戻る
			}, () =>
			{
				TryCreateGuild();
			},
			//ポリシー変更
			() =>
			{
				DialogManager.Instance.ShowGuildPolicyDialog(

					//アクティブ
					() => 
						ShowGuildCreationDialog(guildName, GameUtility.GuildStance.Active, message)
					,
					//ノーマル
					() => 
						ShowGuildCreationDialog(guildName, GameUtility.GuildStance.Normal, message)
					,
					//マイペース
					() => 
						ShowGuildCreationDialog(guildName, GameUtility.GuildStance.MyPace, message)
				);					
			//メッセージ変更
			}, () =>
			{
				DialogManager.Instance.ShowGuildMessageDialog(message, StringUtility.DECISION, (int[] ret) =>
				{
					ShowGuildCreationDialog(guildName, stance, ret);
				},
				() =>
				{
					ShowGuildCreationDialog(guildName, stance, message);
				});			
			}, true);
	}

	/// <summary>
	/// メニュー生成.
	/// </summary>
	private void CreateMenu()
	{
		MenuFactory factory = MenuFactory.Instance;
		// One slot more than the buttons, to hold the join-promotion object.
		menuObjs = new GameObject[menuMaxNum + 1];

		Vector3 localPosition = Vector3.zero;
		for(int i=0;i<menuMaxNum;++i)
		{
			GameObject obj = factory.CreateCommonMenuButton();
			menuObjs[i] = obj;

			obj.transform.parent = buttonRoot.transform;
			obj.transform.localPosition = localPosition;
			// Buttons are placed 120 units apart downward, so button i sits at y = -120 × i; for
			// example, the fifth is at -480.
			localPosition.y -= 120f;
		}

		guildJoinPromotionObj.GetComponent<GuildJoinPromotionViewController>().Build();
		guildJoinPromotionObj.SetActive(true);

		menuObjs[menuMaxNum] = guildJoinPromotionObj;

		// After the cells are registered, they are hidden without animation so that the later Show
		// can slide them in.
		mSlideAnimController.SetCell(menuObjs);
		// 生成イベントが終了してからtrueになるように
		mSlideAnimController.Hide(0, false, null);
	}

	/// <summary>
	/// メニューをセットアップ.
	/// </summary>
	private void SetupMenu()
	{
		GuildManager manager = GuildManager.Instance;
		// i counts the buttons used so far, while f walks through the menus entries.
		int i = 0;
		for (int f = 0; f < menus.Length; ++f)
		{
			// While a join request is pending, Creation and Join are hidden and JoinCancel is
			// shown; without one it is the reverse. For example, menus Creation, Join, JoinCancel,
			// InvitationList, Ranking with no pending request fill four buttons and hide the
			// fifth.
			Menu menu = menus[f];
			
			// 参加申請中は作成メニュー表示しない
			if (menu.type == Type.Creation && manager.JoinRequesting)
			{
				continue;
			}

			//参加申請中は参加メニュー表示しない
			if (menu.type == Type.Join && manager.JoinRequesting)
			{
				continue;
			}

			// 参加申請中でなければキャンセルメニュー表示しない
			if (menu.type == Type.JoinCancel && !manager.JoinRequesting)
			{
				continue;
			}

			GameObject obj = menuObjs[i];
			obj.SetActive(true);
			CommonMenuButtonController controller = obj.GetComponent<CommonMenuButtonController>();
			// menu is a local inside the loop body, so each button's callback keeps its own entry.
			controller.Setup(menu.title,CommonMenuButtonController.Size.Large, () =>
				{
					ButtonMessage(menu);
				});
			controller.SetEnable(true);

			//招待リストのメニューには届いている招待の件数を表示
			if (menu.type == Type.InvitationList)
			{
				// The invitation button gets its badge count from
				// GuildManager.GetNotificationCount.
				controller.SetNotificationUpdater(GuildManager.Instance.GetNotificationCount);
			}

			i++;
		}

		// Hides the pool buttons that no visible menu filled.
		for(int f=i;f<menuMaxNum;++f)
		{
			menuObjs[f].SetActive(false);
		}
	}

	/// <summary>
	/// ギルドトップに遷移.
	/// </summary>
	private void ChangeTopView()
	{
		GameObject newViewObject = MenuFactory.Instance.CreateGuildTopView();
		UIViewController newViewcontroller = newViewObject.GetComponent<UIViewController>();
		// Replaces the navigation root instead of pushing, so this menu does not stay on the stack
		// beneath the guild top.
		navigation.ChangeRootViewController(newViewcontroller, Vector3.zero, true);
	}

	/// <summary>
	/// ギルド参加キャンセル確認ダイアログを出す.
	/// </summary>
	private void ShowJoinCancelDialog()
	{
		var gm = GuildManager.Instance;
		GuildModel joiningGuild = gm.GetJoiningGuild();
		// With no guild to cancel, the success message is shown and no request is sent.
		if( joiningGuild == null )
		{
			DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CANCEL_SUCCESS,StringUtility.YES,null);
			return;
		}
		
		GuildListModel guildListModel = GameUtility.ToGuildListModel(joiningGuild);

		DialogManager.Instance.ShowGuildJoinCancelWithBuffDialog(guildListModel, StringUtility.GUILD_JOIN_CANCEL_TITLE, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN2, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN3, StringUtility.GUILD_JOIN_CANCEL_YES, StringUtility.BACK, () =>
		{
			Action<bool> attempt = null;
			attempt = (bool retry) =>
			{
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

				// Cancels the pending join request for the current user's Uid.
				GuildManager.Instance.RequestGuildCancelRequest(WWWManager.Instance.Uid, () =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// After success a new instance of this view becomes the root, so the menu
						// is rebuilt for the no-request state.
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CANCEL_SUCCESS, StringUtility.YES, CreateGuildNewView);
					});
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// If the user has already been accepted, the view moves to the guild top;
						// if the cancel failed, this menu is rebuilt; any other error offers a
						// retry.
						if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, ChangeTopView);
						}
						else if (errorCode == WWW_ERROR_CODE.GuildJoinCancelFailed)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CANCEL_FAILED, StringUtility.YES, CreateGuildNewView);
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
								});
						}
					});
				}, retry);
			};

			attempt(false);

		});
	}

	/// <summary>
	/// ギルド新規ビュー作成.
	/// </summary>
	private void CreateGuildNewView()
	{
		GameObject newViewObject = MenuFactory.Instance.CreateGuildNewView();
		GuildNewViewController newViewcontroller = newViewObject.GetComponent<GuildNewViewController>();
		navigation.ChangeRootViewController(newViewcontroller, Vector3.zero, true);
	}

	/// <summary>
	/// ギルド招待されたリストビューを作成.
	/// </summary>
	public void CreateInvitationListView(Action whenEnd)
	{
		// Looks up the prefab by the enum value, which relies on the ordering rule noted on Type.
		GameObject newViewObject = Instantiate(menus[(int)Type.InvitationList].prefab);
		UIViewController newViewcontroller = newViewObject.GetComponent<UIViewController>();
		navigation.PushViewController(newViewcontroller, Vector3.zero, true, whenEnd);
	}

	/// <summary>
	/// ギルドから招待を受けているかチェックする.
	/// </summary>
	private void CheckInvitations(Action whenEnd)
	{
		Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			var gm = GuildManager.Instance;

			gm.RequestGuildGetInvitations(
				(GuildGetInvitationsResultModel res) =>
				{
					// The loading dialog is hidden before whenEnd runs.
					DialogManager.Instance.Hide(whenEnd);
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// Already being in a guild is not treated as a failure here: the error is
						// cleared and whenEnd still runs if it is set.
						if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
						{
							WWWManager.Instance.Clear();
							if (whenEnd != null)
							{
								whenEnd();
							}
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
								});
						}
					});
				},
				() =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				}, false, retry);
		};

		attempt(false);
	}
}

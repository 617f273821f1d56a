using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 中断地メニュートップビュー
/// </summary>
public class MenuEtcTopViewController : UIViewController, IContentsHeaderView
{
	// ビューでの名前
	private const string TAG = "EtcShopTopViewController";

	// 最新チュートリアルバージョン
	private const int HowToVersion = 1;

	// ヘッダー
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	// メニュー用
	List<MenuItemDescription> menuInfo = new List<MenuItemDescription>();

	// アニメーション
	private UISlideAnimController mSlideAnimController;
	// スクロール用
	private UIScrollViewController mScrollController;

	private AlphaAnimationController alphaAnimation;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		mSlideAnimController = GetComponent<UISlideAnimController>();
		mScrollController = GetComponentInChildren<UIScrollViewController>();

		alphaAnimation = GetComponent<AlphaAnimationController>();

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.NewInfo; },
			() => { DialogManager.Instance.ShowWebView(GameUtility.URL_NEWS); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.HintInfo; },
			() => { CreateEtcUpdateView(); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.UserInfo; },
			() => { CreateEtcUserInfoView(); },
			null,
			null,
			HasNewUserInfo));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Mission; },
			() => { CreateEtcMissionListView(); },
			MenuManager.Instance.GetMissionCountInView));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Mail; },
			() => { CreateEtcMailBoxView(); },
			MenuManager.Instance.GetUnreadMailCount));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Slate; },
			() => { CreateEtcSlateListView(); },
			MenuManager.Instance.GetReceivableSlateRewardCount));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Album; },
			() => { CreateEtcUnitAlbumView(); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Option; },
			() => { CreateEtcOptionView(); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.HowTo; },
			() => { CreateEtcTutorialView(); MenuManager.Instance.HowToVersion = HowToVersion; },
			null,
			null,
			() => { return (MenuManager.Instance.HowToVersion < HowToVersion); }));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Help; },
			() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_HELP); },
			null));
		
		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Support; },
			() => { CreateEtcSupportView(); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.ETC_TOP_TITLE_REVIEW; },
			() => { OpenReviewUrl(); },
			null,
			() => { return (MenuManager.Instance.HasReviewed == false); }));
		

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Rule; },
			() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_RULES); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Money; },
			() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_SHIKIN); },
			null));

		#if !UNITY_IOS
		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.ETC_TOP_TITLE_TOKUSHOHO; },
			() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_TOKUSHOHO); },
			null));
		#endif

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Policy; },
			() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_PRIVACY_POLICY); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Credit; },
			() => { DialogManager.Instance.ShowNativeBrowser(WWWManager.Instance.URL_CREDIT); },
			null));

		menuInfo.Add(new MenuItemDescription(
			() => { return StringUtility.Menu.Tops.Etc.Button.Title; },
			() => { GoToTitle(); },
			null));
	}
	

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		CreateHeader();

		CreateItems();

		mSlideAnimController.Hide(0, false, null);
		alphaAnimation.SetAlpha(0.0f);

		base.Start();
	}


	// ヘッダーの作成
	private void CreateHeader()
	{
		GameObject header = GameObject.Instantiate(headerPrefab) as GameObject;
		header.transform.parent = this.gameObject.transform;
		header.transform.localPosition = UnityEngine.Vector3.zero;

		headerView = header.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("me_f_snt");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}


	/// <summary>
	/// アイテムの作成
	/// </summary>
	void CreateItems()
	{
		mScrollController.Initialize(true);

		foreach(MenuItemDescription description in menuInfo) {
			GameObject item = MenuFactory.Instance.CreateEtcMenuItem();
			MenuItemController itemController = item.GetComponent<MenuItemController>();
			itemController.Setup(description);
			item.transform.parent = this.gameObject.transform;
			UIScrollCellController scrollcell = item.GetComponent<UIScrollCellController>();
			scrollcell.targetObject = this.gameObject;

			mScrollController.AddCell(scrollcell);
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);
	}


	/// <summary>
	/// 最上部へ移動したとき
	/// </summary>
	/// <param name="arg"></param>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if (0 < arg) {
			alphaAnimation.SetAlpha(0.0f);
			return;
		}

		mScrollController.OnLock();

		headerView.Show(animated);

		foreach (var item in mScrollController.CellArray) {
			MenuItemController controller = item.GetComponent<MenuItemController>();
			controller.Update();
		}

		alphaAnimation.StartAppear(null);

		mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
			mScrollController.OffLock();
			FinishShowAnimation();
		}); 
	}


	/// <summary>
	/// 次に移動するときのアニメーション
	/// </summary>
	/// <param name="animated"></param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		if (headerView != null) {
			headerView.Hide(animated);
		}

		mScrollController.Stop();
		mScrollController.OnLock();

		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack); 
	}

	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}


	/// <summary>
	/// 子からのメッセージの受信
	/// </summary>
	/// <param name="obj"></param>
	public void RecievedMessage(GameObject obj)
	{
		if (IsAnimation()) { return; }
		if (mSlideAnimController.Playing) { return; }

		MenuItemController controller = obj.GetComponent<MenuItemController>();
		controller.OnTouch();
	}


	/// <summary>
	/// 攻略Wiki情報画面
	/// </summary>
	void CreateEtcUpdateView() {
		const int shihandaiIndex = 2;

		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcCommonListView");
		EtcCommonListViewController viewCtl = viewObj.GetComponent<EtcCommonListViewController>();

		MenuItemDescription[] descriptions = new MenuItemDescription[GameUtility.URL_CONQUEST_SITES.Length];
		for (int i = 0; i < descriptions.Length; i++) {
			int index = i;	// これを入れないと、クリックしたインデックスが保持できない
			descriptions[i] = new MenuItemDescription(
				() => { return StringUtility.ETC_CONQUEST_INFOS[index]; },
				() => { DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_CONQUEST_SITES[index]); },
				null,
				() => { return (index == shihandaiIndex); });
		}

		viewCtl.Setup(descriptions, "mea_f_upk");

		viewCtl.SetIcon(shihandaiIndex, MenuFactory.Instance.CreateShihandai(), new Vector3(-150.0f, 0.0f, -1.0f), new Vector3(0.6f, 0.6f));

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}


	/// <summary>
	/// ヘルプ画面
	/// </summary>
	void CreateEtcHelpView()
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcHelpView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}


	/// <summary>
	/// ユーザ情報画面
	/// </summary>
	public void CreateEtcUserInfoView(Action whenEnd = null) {
		GameObject viewObj = MenuFactory.Instance.CreateUserInfoView();
		EtcUserInfoViewController viewCtl = viewObj.GetComponent<EtcUserInfoViewController>();

		navigation.PushViewController(viewCtl, UnityEngine.Vector3.zero, whenEnd == null, true, whenEnd);
	}


	/// <summary>
	/// 新しいユーザ情報があるかどうか
	/// </summary>
	/// <returns></returns>
	public bool HasNewUserInfo()
	{
		if (MenuUtility.HasNewCognomen) { return true; }
		if (MenuUtility.HasNewEmblem) { return true; }

		return false;
	}


	/// <summary>
	/// メールボックス画面
	/// </summary>
	public void CreateEtcMailBoxView(Action whenEnd = null)
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcMailBoxView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, UnityEngine.Vector3.zero, whenEnd == null, whenEnd);
	}


	/// <summary>
	/// ユニットアルバム画面
	/// </summary>
	void CreateEtcUnitAlbumView() {
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcUnitAlbumView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}


	/// <summary>
	/// スレートリスト画面
	/// </summary>
	public void CreateEtcSlateListView(Action whenEnd = null)
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcSlateListView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, UnityEngine.Vector3.zero, whenEnd == null, whenEnd);
	}


	/// <summary>
	/// ミッションリスト画面
	/// </summary>
	public void CreateEtcMissionListView(Action whenEnd = null)
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcMissionListView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, UnityEngine.Vector3.zero, whenEnd == null, whenEnd);
	}


	/// <summary>
	/// オプションを開く
	/// </summary>
	void CreateEtcOptionView()
	{
		DialogManager.Instance.ShowOptionDialog((index) => {
			DialogManager.Instance.Hide(() => {
				if (index == 1) {

					DialogManager.Instance.ShowSystemOptionDialog((index1) => {
						DialogManager.Instance.Hide(() => {
							CreateEtcOptionView();
						});
					});
				}
				else if (index == 2) {

					DialogManager.Instance.ShowBattleOptionDialog((index2) => {
						DialogManager.Instance.Hide(() => {
							CreateEtcOptionView();
						});
					});
				}
			});
		}, true);
	}


	/// <summary>
	/// チュートリアル画面
	/// </summary>
	void CreateEtcTutorialView()
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcTutorialView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}
	

	/// <summary>
	/// ゲームレビュー
	/// </summary>
	void OpenReviewUrl()
	{
		TutorialManager.Instance.SetExtTutorialClear(1240, ()=>{
			// レビューサイトURL
			Application.OpenURL(GameUtility.URL_REVIEW_SITE);
		});
	}


	/// <summary>
	/// サポート画面
	/// </summary>
	void CreateEtcSupportView()
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcSupportView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}


	/// <summary>
	/// タイトルへ戻る
	/// </summary>
	void GoToTitle()
	{
		MenuManager.Instance.ResetNextCheckUpdateTime();
		SceneManager.Instance.GoToTitle();
	}


	/// <summary>
	/// デバッグ画面
	/// </summary>
	void CreateDebugView()
	{
		GameObject viewObj = MenuFactory.Instance.GetEtcView("EtcSupportView");
		UIViewController viewCtl = viewObj.GetComponent<UIViewController>();

		viewObj.SetActive(false);

		navigation.PushViewController(viewCtl, Vector3.zero, true);
	}


	/// <summary>
	/// カテゴリ切り替え
	/// </summary>
	public void ChangeMessage(int index)
	{
		if (IsAnimation()) { return; }
	}


	/// <summary>
	/// 最上部へ移動する
	/// </summary>
	/// <param name="page"></param>
	public void TopMessage(bool page)
	{
		if (IsAnimation()) { return; }

		mScrollController.Top(page, true);
	}


	/// <summary>
	/// 最下部へ移動する
	/// </summary>
	/// <param name="page"></param>
	public void BottomMessage(bool page)
	{
		if (IsAnimation()) { return; }

		mScrollController.Bottom(page, true);
	}
}

/*
 * Shows a header and a one-item simple menu, building both only on the first Initialize, guarded
 * by isInitialized. Initialize shows them and reports FinishShowAnimation when the menu's show
 * animation ends; Finish hides them and reports FinishHideAnimation when the menu has hidden.
 */
using System;
using UnityEngine;

public class EtcUpdateViewController : UIViewController
{
	private const string TAG = "EtcUpdateViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	// メニューリスト
	public GameObject simpleMenuObj;
	private SimpleMenuController simpleMenu;
	
	private bool isInitialized;

	protected override void Awake()
	{
		base.Awake();
		// simpleMenuObj must carry a SimpleMenuController; Init, Initialize and Finish all use
		// this cached reference.
		this.simpleMenu = this.simpleMenuObj.GetComponent<SimpleMenuController>();
	}
	
	private void Init()
	{
		this.CreateHeader();
		this.CreateItems();
	}
	
	private void CreateHeader()
	{
		var headerObj = UnityEngine.Object.Instantiate(this.headerPrefab);
		headerObj.transform.parent = this.gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;

		this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetTilte("mea_f_upk", false, null, null, null);

		this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}
	
	private void CreateItems()
	{
		// The single item takes its label from the first ETC_CONQUEST_INFOS entry through a
		// delegate, and its action does nothing.
		MenuItemDescription[] simples = {
		 	new MenuItemDescription(() => StringUtility.ETC_CONQUEST_INFOS[0]    , () => {}, null),
		};

		this.simpleMenu.Setup(simples);
    }

	/// <summary>
	/// ビューの表示の開始処理
	/// </summary>
	/// <param name="arg"> パラメータ </param>
	/// <param name="animated"> アニメーションさせるか </param>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// Header and menu are created once and reused, so later shows do not instantiate a second
		// header.
		if (!this.isInitialized)
		{
			this.Init();
			this.isInitialized = true;
		}

		this.headerView.Show(animated, null);
		this.simpleMenu.Show(animated, () =>
		{
			this.FinishShowAnimation();
		});
	}

	/// <summary>
	/// ビューの非表示の開始処理
	/// </summary>
	/// <param name="animated"> アニメーションさせるか </param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// ヘッダ ( 自画面の非表示開始時に非表示にする )
		if (this.headerView != null)
			this.headerView.Hide(animated, null);

		// Screen completion is tied to the menu's hide callback, not the header's.
		this.simpleMenu.Hide(animated, () =>
		{
			this.FinishHideAnimation();
		});
	}

	/// <summary>
	/// メッセージ受信処理
	/// </summary>
	/// <param name="index"> インデックス </param>
	public void RecievedMessage(int index)
	{
		// アニメーション中
		if (this.IsAnimation())
			return;
	}
}

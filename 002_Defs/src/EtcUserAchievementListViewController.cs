/*
 * Lists user achievements as panels in a scroll view that a slide animation brings in and out.
 * Initialize builds the header once and the panels on every show; Finish disposes the list after
 * the hide animation, so the next show starts from an empty list. The scroll view is locked for
 * the length of each slide animation and unlocked in its completion callback. The header is built
 * with this controller as its IContentsHeaderView, whose TopMessage and BottomMessage scroll the
 * list unless a screen animation is running.
 */
using System;
using UnityEngine;

public class EtcUserAchievementListViewController : UIViewController, IContentsHeaderView
{

	private const string TAG = "EtcUserAchievementListViewController";

	[SerializeField]
	private GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	private UISlideAnimController mSlideAnimController;
	private UIScrollViewController mScrollController;
	
	public EtcUserAchievementListViewController()
	{
	}

	/// <summary>
	/// Awakeの仮想関数
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
		// The slide animation is looked up on this object and the scroll view on a child; both
		// must exist before Initialize.
		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
	}

	/// <summary>
	/// ビューの表示の開始処理
	/// </summary>
	/// <param name="arg"> パラメータ </param>
	/// <param name="animated"> アニメーションさせるかどうか </param>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		this.CreateHeader();
		this.CreatePanels();

		this.headerView.Show(true, null);

		this.mScrollController.OnLock();
		// The slide starts from the scroll view's top visible index.
		this.mSlideAnimController.Show(this.mScrollController.GetShowTopIndex(), animated, () =>
		{
			this.mScrollController.OffLock();
			this.FinishShowAnimation();
		});
	}

	/// <summary>
	/// ビューの非表示の開始処理
	/// </summary>
	/// <param name="animated"> アニメーションさせるかどうか </param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		if (this.headerView != null)
			this.headerView.Hide(animated, null);

		this.mScrollController.OnLock();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, () =>
		{
			// リストをクリアする
			this.mScrollController.Dispose();
			this.mScrollController.OffLock();
			this.FinishHideAnimation();
		});
	}

	/// <summary>
	/// ヘッダービューの作成
	/// </summary>
	private void CreateHeader()
	{
		if (this.headerView == null)
		{
			var headerObj = UnityEngine.Object.Instantiate(this.headerPrefab);
			headerObj.transform.parent = this.gameObject.transform;
			headerObj.transform.localPosition = Vector3.zero;

			this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
			this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
			this.headerView.SetTilte("meu_f_usi", false, null, null, null);
			this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		}
	}

	/// <summary>
	/// パネルの作成
	/// </summary>
	private void CreatePanels()
	{
        UserAchievementMasterModel[] models = UserAchievementMasterModel.GetModels();
        long[] value = MenuManager.Instance.Achievement;

        // Models and values are paired by position and the loop stops at the shorter array: for 5
        // models and 3 values, 3 panels are made.
        for (int i = 0; i < models.Length; i++)
        {
            if (i >= value.Length)
                break;

            var panel = MenuFactory.Instance.CreateUserAchievementPanel();
            EtcUserAchievementPanelController ctrl = panel.GetComponent<EtcUserAchievementPanelController>();
            ctrl.Setup(models[i].name, models[i].ConvertData(value[i]));
            this.mScrollController.AddCell(panel, null);
		}

		// The slide animation receives the cell list only after all panels are added, so it covers
		// every panel.
		this.mSlideAnimController.SetCell(this.mScrollController.CellList);
	}

	/// <summary>
	/// 受信処理
	/// </summary>
	/// <param name="obj"> 対象のレイアウトオブジェクト </param>
	private void RecievedCellMessage(GameObject obj)
	{
		// アニメーション中は処理しない
		if (this.IsAnimation())
			return;

		// リスト表示のアニメーション中は処理しない
		if (this.mSlideAnimController.Playing)
			return;
	}

	public void ChangeMessage(int index)
	{
	}

	public void TopMessage(bool page)
	{
		if (this.IsAnimation())
			return;
		this.mScrollController.Top(page, true);
	}
	public void BottomMessage(bool page)
	{
		if (this.IsAnimation())
			return;
		this.mScrollController.Bottom(page, true);
	}
}

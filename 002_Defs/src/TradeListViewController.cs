/*
 * Shows the trade item list screen, optionally in a dungeon-release mode that has a filter button
 * and a different header title. Awake instantiates the item list view under this object and caches
 * the list and alpha animation components. Initialize sets up the scroll list, builds and shows
 * the header, fades in, and passes the mode and callbacks to the item view. IsDungRelMode must be
 * set before Initialize, because CreateHeader and SetUp read it there. Finish hides the header,
 * fades out, and disposes the item view, which then calls FinishHideAnimation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeListViewController : UIViewController, IContentsHeaderView 
{
	private const string TAG = "TradeListViewController";

	// prefab
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	
	public GameObject listViewObj;
	SimpleListViewController listView;

	public GameObject alphaAnimationObj;
	AlphaAnimationController alphaAnimation;

	public GameObject tradeItemListViewPfb;
    TradeListItemViewController tradeListItemView;

    // メンバー変数
    // ダンジョン解放からの遷移か
    private bool isDungRelMode = false;

    // セッター
    public bool IsDungRelMode { set { isDungRelMode = value; } }

    protected override void Awake() { 
		base.Awake();

		// view生成
		if (tradeListItemView == null) {
			GameObject obj = Instantiate(tradeItemListViewPfb) as GameObject;
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			tradeListItemView = obj.GetComponent<TradeListItemViewController>();
		}

		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController> ();
	}

    public void SetUp(bool isDungeonReleaseList)
    {
        isDungRelMode = isDungeonReleaseList;
		
		// The five callbacks are passed to TradeListItemViewController.SetUp by position. The
		// first two end the show animation, and the second also pops one view controller. The
		// third does nothing, the fourth pops one view controller, and the last reports whether an
		// animation is running.
		tradeListItemView.SetUp(
			isDungRelMode,
			() => {
				FinishShowAnimation();
			},
			() => {
				FinishShowAnimation();
				// 装備所持規定数オーバーのため、戻る
				navigation.PopViewController(true, 1);
			},
			() => {
			},
			() => {
				navigation.PopViewController(true, 1);
			},
			() => {
				return IsAnimation();
			}
		);
    }
	
	protected override void Start ()
	{
		base.Start ();
	}
    
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		
		// Only dungeon-release mode gets a static change button, which ChangeMessage uses to open
		// the filter.
		if (isDungRelMode) {
			headerView.Build(
				this,
				ContentsHeaderViewController.ChangeType.Static,
				ContentsHeaderViewController.ChangeType.None
			);
			headerView.SetChangeButtonSprite("mmh_b_sort_fil");
		} else {
			headerView.Build(
				this,
				ContentsHeaderViewController.ChangeType.None,
				ContentsHeaderViewController.ChangeType.None
			);
		}
		
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		if (!isDungRelMode) { headerView.SetTilte("mss_f_sck", false); }
        else { headerView.SetTilte("msd_f_dnk", false); }
	}

    protected override void Initialize(int arg,bool animated) 
	{
        base.Initialize(arg,animated);

        // スクロール部
		listView.SetupSimple();
		
		// ヘッダー
		CreateHeader();
		headerView.Show(animated);
		
		alphaAnimation.StartAppear (null);

        // SetUp reads isDungRelMode again, so the mode set before Initialize reaches the item
        // view.
        SetUp(isDungRelMode);
    }

	protected override void Finish(bool animated)
	{
        base.Finish (animated);

		// ヘッダー
		if(headerView != null) headerView.Hide(animated);

        alphaAnimation.StartDisappear(null);

        tradeListItemView.Dispose( () => {
            FinishHideAnimation();
        }, animated);
    }

	public override bool BackMessage(bool goToTop = false) {
		return tradeListItemView.BackMessage();
	}

	public void ChangeMessage(int index)
	{
        // The filter dialog opens only in dungeon-release mode and only when no animation is
        // running; closing it refreshes the list.
        if (IsAnimation() || !isDungRelMode) { return; }

        SoundManager.Instance.PlayOK();
        DialogManager.Instance.ShowDungeonFilterDialog(()=> {
            RefreshList();
        });
    }

    public void TopMessage(bool page) {
		if (IsAnimation()) { return; }

		if (tradeListItemView != null) {
			tradeListItemView.Top(page);
		}
	}

	public void BottomMessage(bool page) {
		// Unlike TopMessage, this also ignores input while the show animation is running.
		if (IsAnimation() || isShowAnimation) { return; }

		if (tradeListItemView != null) {
			tradeListItemView.Bottom(page);
		}
	}

    private void RefreshList() {
		if (tradeListItemView != null) {
			tradeListItemView.Refresh();
		}
    }
}

/*
 * Hosts a deck page view that is created from a prefab under a root object, and drives its slide
 * in and out and its page switching. Awake builds the page and looks up the slide controller, so
 * Setup and Refresh need Awake to have run first. Initialize stores the parent list view, does
 * one-time setup on the first call, and refreshes the page before sliding it in. When the slide
 * finishes, it asks the parent to load unit animations for the active deck. Finish clears the
 * parent reference, and from then on the page and animation handlers return early until Initialize
 * runs again.
 */
using UnityEngine;
using System;

/// <summary>
/// UnitDeckDetailListWindowのコントローラ。
/// </summary>
public class UnitDeckDetailListWindowController : MonoBehaviour
{
	// Property

	/// <summary> デッキビュー </summary>
	public UnitDeckPageViewController DeckPage
	{
		get { return this.deckPage; }
	}
	
	// Public

	/// <summary> 初期化 </summary>
	public void Setup(Action<int> _editAction,
	                  Action<UnitModel, Action> _showDetailView,
					  Action _playPage,
					  Action _stopPage)
	{
		this.deckPage.Setup(_editAction, _showDetailView, _playPage, _stopPage);
	}
	
	/// <summary> リフレッシュ </summary>
	public void Refresh()
	{
		this.deckPage.DoRefresh();
	}
	
	// MonoBehaviourコールバック

	/// <summary> 開始時初期化 </summary>
	private void Awake()
	{
		// The page is parented under deckPageViewRoot at the local origin, and deckPage is fixed
		// here for the rest of this component's life.
		GameObject obj = GameObject.Instantiate(this.deckPageViewPfb) as GameObject;
		obj.transform.parent = this.deckPageViewRoot.transform;
		obj.transform.localPosition = Vector3.zero;
		this.deckPage = obj.GetComponent<UnitDeckPageViewController>();
		this.slideAnimController = GetComponent<UISlideAnimController>();
	}
	
	/// <summary> 破棄処理 </summary>
	private void OnDestroy()
	{
		this.deckPage.DestroyUnitAnim();
	}
	
	// コールバック
	
	/// <summary> ページメッセージコールバック </summary>
	private void OnPageMessage(int index)
	{
		// Page changes are ignored during the tutorial and while the lock set below is held.
		if (GameManager.Instance.IsPlayTutorial || this.pageLock)					return;
		// A null parent means Finish has run or Initialize has not. In that case, and while the
		// parent or page is still animating, the page stays where it is.
		if (this.parentView == null || this.parentView.IsAnimation() || this.deckPage.Playing)	return;
		// Choosing the deck that is already active returns early, so nothing is refreshed and no
		// unit animation restarts.
		if (UserManager.Instance.User.deck.ActiveDeckIndex == index) return;
		UserManager.Instance.User.deck.ActiveDeckIndex = index;
		this.deckPage.DoRefresh();
		// ユニットアニメ開始
		this.parentView.StartUnitAnimLoading(index);
		
		// After a change, further page changes are blocked for 0.8 seconds. Invoke finds
		// OffPageLock by name, so renaming that method breaks the unlock.
		this.pageLock = true;
		Invoke("OffPageLock", 0.8f);
	}
	
	/// <summary> ページロック解除 </summary>
	private void OffPageLock()
	{
		this.pageLock = false;
	}
	
	// Public
	/// <summary> 開始 </summary>
	public void Initialize(UnitDeckListViewController parentView_, bool animated, Action onCompleted = null)
	{
		this.parentView = parentView_;
		
		// 初期化
		if( this.isInitialized == false )
		{
			this.Init();
		}
		
		// リフレッシュ
		this.deckPage.DoRefresh();
		this.deckPage.SetUnitAnim();
		
		// UI開始処理
		slideAnimController.Show(0, animated, delegate()
		{
			if (this.parentView != null)
			{
				// ユニットアニメ開始
				this.parentView.StartUnitAnimLoading(UserManager.Instance.User.deck.ActiveDeckIndex);
			}
			
			if (onCompleted != null) onCompleted();
		});
	}

	/// <summary> 終了 </summary>
	public void Finish(bool animated, Action onCompleted)
	{
		this.deckPage.DoRefresh();
		// Clearing the parent makes later page messages and PlayNextPage/StopNextPage return
		// early.
		this.parentView = null;

		// UI終了処理
		slideAnimController.Hide(0, animated, onCompleted);
	}

	/// <summary> ユニットアニメ開始 </summary>
	public void SetUnitAnim()
	{
		this.deckPage.SetUnitAnim();
	}
	
	// private
	
	/// <summary> 初期化 </summary>
	private void Init()
	{
		this.isInitialized = true;
		
		// スライドアニメセル
		slideAnimController.SetCell(new GameObject[]{this.transform.Find("Anchor").gameObject});
		// The cell is hidden at once, without animation, so the first Show starts from the hidden
		// state.
		slideAnimController.Hide(0, false, null);
	}

	private void PlayNextPage()
	{
		// Stops the parent's asset helper, which is the unit animation playback, while the page
		// moves.
		if (this.parentView == null) return;
		
		// ユニットアニメ終了
		this.parentView.AssetHelper.Stop();
	}

	private void StopNextPage()
	{
		// Restarts unit animation loading for the deck that is active after the page moved.
		if (this.parentView == null) return;

		// ユニットアニメ再生
		this.parentView.StartUnitAnimLoading(UserManager.Instance.User.deck.ActiveDeckIndex);
	}

	// Serialize変数
	[SerializeField] private GameObject deckPageViewPfb;
	[SerializeField] private GameObject deckPageViewRoot;

	// 変数

	// ビュー
	private UnitDeckPageViewController	deckPage;

	// 引き出しアニメ
	private UISlideAnimController		slideAnimController;

	// 親ビュー
	private UnitDeckListViewController	parentView;
	
	// ページ変更ロック
	private bool						pageLock;
	
	// 初期化済み
	private bool						isInitialized;
}

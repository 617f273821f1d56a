/*
 * Hosts the battle menu's navigation stack and one shared header. The first Initialize creates the
 * header and pushes the battle top screen as root, handing it the header. Later Initialize calls
 * with screens already on the stack re-initialize them instead. Finish and back presses are
 * forwarded to the stack, and back presses pop only when the top screen allows it.
 */
using UnityEngine;

/// <summary>
/// バトル
/// </summary>
public class MenuBattleViewController : UIViewController
{
	//===========================================================================
	// VARIABLE
	//===========================================================================
	/// <summary>
	/// TAG
	/// </summary>
	private const string TAG = "MenuBattleViewController";

	/// <summary>
	/// ヘッダーのセットアップ
	/// </summary>
	public GameObject HeaderRoot;
	
	/// <summary>
	/// ヘッダーのプレハブ
	/// </summary>
	public GameObject headerPrefab;

	/// <summary>
	/// ヘッダー
	/// </summary>
	ContentsHeaderViewController headerView = null;

	public GameObject NavigationObj;

	//===========================================================================
	// FUNCTION
	//===========================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake ()
	{
		navigation = NavigationObj.GetComponent<UINavigationController> ();
	}

	// ヘッダー作成
	private void CreateHeader()
	{
		// This guard keeps exactly one header, however often Initialize runs.
		if (headerView != null) {
			return;
		}
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = HeaderRoot.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
	}

	//-----------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize (arg, animated);
		
		CreateHeader();
		
		// A non-empty stack keeps the screens already there; only an empty stack gets a new root.
		if (navigation.Count > 0) {
			navigation.Initialize (animated, FinishShowAnimation);
		} else {
			GameObject listView = MenuFactory.Instance.GetContentsTopView ("MenuBattleTop");
			MenuBattleTopViewController controller = listView.GetComponent<MenuBattleTopViewController> ();
			controller.SetUp (headerView);
			navigation.PushViewController (controller, Vector3.zero, animated, FinishShowAnimation);
		}
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish (animated);
		// If no navigation exists, the hide is reported finished at once.
		if (navigation != null) {
			navigation.Finish(animated, FinishHideAnimation);
		} else {
			FinishHideAnimation();
		}
	}
	
	//-----------------------------------------------------------------------------------
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public override bool BackMessage(bool goToTop)
	{
		// If the top screen declines, this returns false. With two or more screens, a true result
		// pops one screen, or returns to root when goToTop is set, and still returns false. With
		// only the root left, it returns true so the caller handles the press.
		UIViewController vc = navigation.PeekViewController ();
		if (vc == null) {
			return true;
		}
		
		if (vc.BackMessage ()) {
			if (navigation.Count < 2) {
				return true;
			}
			if(goToTop){
				navigation.PopToRootViewController(true, null);
			}else{
				navigation.PopViewController(true, 1);
			}
		}
		return false;
	}
}

/*
 * Hosts the menu's navigation stack. On the first show it pushes the top view; when the stack
 * already has views, it re-initialises them. In both cases, an arg that matches the Mail,
 * UserInfo, Slate or Mission type then opens that screen on the top view. FinishShowAnimation is
 * passed as that screen's completion, so the show finishes only after the extra push. Back
 * requests go to the top view first, and this view reports itself finished only when the stack has
 * nothing left to pop.
 */
using UnityEngine;

/// <summary>
/// 中断地メニュートップビュー
/// </summary>
public class MenuEtcViewController : UIViewController
{
	// ビューでの名前
	private const string TAG = "MenuEtcViewController";


	public GameObject NavigationObj;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		// The inspector object must carry a UINavigationController, because Initialize, Finish and
		// BackMessage all use navigation.
		navigation = NavigationObj.GetComponent<UINavigationController>();
	}


	/// <summary>
	/// Initialize the specified arg.
	/// </summary>
	/// <param name="arg">Argument.</param>
	protected override void Initialize(int arg, bool animated)
	{
		// Any positive arg turns off animation for both the base call and the navigation calls
		// below.
		if (0 < arg) {
			animated = false;
		}

		base.Initialize(arg, animated);

		if (navigation.Count > 0) {
			// ビューの初期化
			navigation.Initialize(arg, animated, () => {
				if (arg == (int)MenuManager.EtcTopViewType.Mail) {
					// The cast assumes the root of the stack is the top view; any other controller
					// throws InvalidCastException.
					MenuEtcTopViewController viewCtl = (MenuEtcTopViewController)navigation.PeekViewController();
					// A non-null whenEnd makes the push unanimated, and FinishShowAnimation runs
					// when the push ends.
					viewCtl.CreateEtcMailBoxView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.UserInfo) {
					MenuEtcTopViewController viewCtl = (MenuEtcTopViewController)navigation.PeekViewController();
					viewCtl.CreateEtcUserInfoView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.Slate) {
					MenuEtcTopViewController viewCtl = (MenuEtcTopViewController)navigation.PeekViewController();
					viewCtl.CreateEtcSlateListView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.Mission) {
					MenuEtcTopViewController viewCtl = (MenuEtcTopViewController)navigation.PeekViewController();
					viewCtl.CreateEtcMissionListView(FinishShowAnimation);
				}
				else {
					// If arg matches no screen, the show ends once the stack has re-initialised.
					FinishShowAnimation();
				}
			});
		}
		else {
		
			// トップビューの表示
			GameObject topView = MenuFactory.Instance.GetContentsTopView("MenuEtcTop");
			MenuEtcTopViewController ctl = topView.GetComponent<MenuEtcTopViewController>();

			// 初期ビューが切り替わった後に移動
			navigation.PushViewController(ctl, arg, UnityEngine.Vector3.zero, animated, () => {
				if (arg == (int)MenuManager.EtcTopViewType.Mail) {
					ctl.CreateEtcMailBoxView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.UserInfo) {
					ctl.CreateEtcUserInfoView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.Slate) {
					ctl.CreateEtcSlateListView(FinishShowAnimation);
				}
				else if (arg == (int)MenuManager.EtcTopViewType.Mission) {
					ctl.CreateEtcMissionListView(FinishShowAnimation);
				}
				else {
					FinishShowAnimation();
				}
			});
		}
	}


	/// <summary>
	/// Finish the specified animated.
	/// </summary>
	/// <param name="animated">If set to <c>true</c> animated.</param>
	protected override void Finish(bool animated)
	{
		if (navigation != null) {
			// The hide completes only after the stack has finished its own hide.
			navigation.Finish(animated, () => {
				FinishHideAnimation();
			});
		}
		else {
			FinishHideAnimation();
		}
	}


	/// <summary>
	/// 戻る指示を受けたときのメッセージ 戻り値で対象ビューコントロール自体の終了判定を返すのに注意
	/// </summary>
	/// <param name="goToTop"></param>
	/// <returns></returns>
	public override bool BackMessage(bool goToTop)
	{
		UIViewController topViewController = navigation.PeekViewController();
		if (topViewController == null) {
			return true;
		}

		// The child's answer decides whether this controller pops anything at all.
		bool finish = topViewController.BackMessage(false);
		if (finish) {
			// With only the root left, it returns true so the owner closes this whole view.
			if (navigation.Count < 2) {
				return true;
			}

			if (goToTop) {
				navigation.PopToRootViewController(true);
			}
			else {
				navigation.PopViewController(true);
			}
		}

		// False keeps this view open, either after a pop or when the child handled the back
		// itself.
		return false;
	}
}

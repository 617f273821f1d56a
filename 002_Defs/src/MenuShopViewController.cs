/*
 * Shop container view that owns a UINavigationController: on the first show it pushes the shop top
 * view, on later shows it reinitializes the existing stack, and BackMessage decides whether back
 * leaves the shop or pops inside it.
 */
using UnityEngine;

public class MenuShopViewController : UIViewController
{
    public GameObject NavigationObj;

    private const string TAG = "MenuShopViewController";

    protected override void Awake()
    {
        navigation = NavigationObj.GetComponent<UINavigationController>();
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        // A non-empty stack means views remain from an earlier visit, so they are reinitialized
        // instead of pushing a second top view.
        if (navigation.Count > 0)
        {
            // 戻ってきたとき
            navigation.Initialize(animated, FinishShowAnimation);
            return;
        }

        // トップViewを作成
        GameObject obj = MenuFactory.Instance.GetContentsTopView("MenuShopTop");
        MenuShopTopViewController topView = obj.GetComponent<MenuShopTopViewController>();
        navigation.PushViewController(topView, Vector3.zero, animated, FinishShowAnimation);
    }

    protected override void Finish(bool animated)
    {
        if (navigation != null)
        {
            navigation.Finish(animated, FinishHideAnimation);
            return;
        }
        
        FinishHideAnimation();
    }

    /// <summary>
    /// Returns true to leave the shop and false when back was handled inside. If the visible view
    /// accepts back and the stack has at least two views, goToTop pops to the root, otherwise one
    /// view is popped.
    /// </summary>
    public override bool BackMessage(bool goToTop)
    {
        UIViewController viewController = navigation.PeekViewController();

        if (viewController == null)
        {
            // トップへ戻る
            return true;
        }

        if (viewController.BackMessage(false))
        {
            if (navigation.Count < 2)
            {
                // トップへ戻る
                return true;
            }

            // 一つ前へ戻る
            if (goToTop)
            {
                navigation.PopToRootViewController(true, null);
            }
            else
            {
                navigation.PopViewController(true, 1);
            }
        }

        return false;
    }
}

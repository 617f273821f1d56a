/*
 * Container for the unit menu, holding its own navigation stack. On show, it either re-initializes
 * an existing stack or pushes a new MenuUnitTopViewController, and an arg of 4 continues straight
 * into the deck list. Finish hides through the stack, and BackMessage pops it one level at a time
 * or back to the root.
 */
using UnityEngine;
using System;

public class MenuUnitViewController : UIViewController {
    private const string TAG = "MenuUnitViewController";

    public GameObject NavigationObj;
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        this.navigation = this.NavigationObj.GetComponent<UINavigationController>();
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <param name="arg">Argument.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Initialize(int arg, bool animated)
    {
        // Any positive arg turns off animation for this opening.
        if(0 < arg) animated = false;

        base.Initialize(arg, animated);

        if(0 < this.navigation.Count) {
            this.navigation.Initialize(animated, delegate() {
                // For arg 4, the top view is hidden and the deck list is pushed without animation.
                // FinishShowAnimation runs only after that push completes.
                if(arg == 4) {
                    var menunit = (MenuUnitTopViewController)this.navigation.PeekViewController();
                    menunit.gameObject.SetActive(false);
                    menunit.CreateUnitDeckView(false, this.FinishShowAnimation);
                }
                else {
                    this.FinishShowAnimation();
                }
            });
        }
        else {
            var go   = MenuFactory.Instance.GetContentsTopView("MenuUnitTop");
            var ctl  = go.GetComponent<MenuUnitTopViewController>();
            go.SetActive(false);
            this.navigation.PushViewController(ctl, arg, Vector3.zero, animated, delegate() {
                if(arg == 4) {
                    ctl.CreateUnitDeckView(false, this.FinishShowAnimation);
                }
                else {
                    this.FinishShowAnimation();
                }
            });
        }
    }

    /// <summary>
    /// Finish this instance.
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Finish(bool animated)
    {
        if(this.navigation != null) {
            this.navigation.Finish(animated, this.FinishHideAnimation);
        }
        else {
            this.FinishHideAnimation();
        }
    }

    /// <summary>
    /// Backs the message.
    /// </summary>
    /// <returns><c>true</c>, if message was backed, <c>false</c> otherwise.</returns>
    /// <param name="goToTop">If set to <c>true</c> go to top.</param>
    public override bool BackMessage(bool goToTop)
    {
        UIViewController view = this.navigation.PeekViewController();
        if (view == null) return true;

        // The top view is asked first. If it agrees and only one view remains, true is returned
        // with the stack unchanged; otherwise one view is popped, or all views down to the root
        // when goToTop is set.
        if (view.BackMessage(false)) {

            if(this.navigation.Count < 2) {
                return true;
            }

            if(goToTop) this.navigation.PopToRootViewController(true);
            else this.navigation.PopViewController(true);
        }

        return false;
    }
}

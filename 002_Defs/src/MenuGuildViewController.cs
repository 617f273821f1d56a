/*
 * The guild menu screen. It hosts a navigation stack and, on Initialize, either re-shows the
 * existing stack or pushes a first screen chosen by guild membership: members get the guild top
 * view and everyone else gets the new-guild view. Follow-up views opened from the push callbacks
 * depend on arg and on whether IsExtTutorialClear(1090) returns true. FinishShowAnimation is
 * called only after the last of these views appears. BackMessage passes back presses to the top
 * view and pops the stack.
 */
using System;
using UnityEngine;

public class MenuGuildViewController : UIViewController
{
    const string TAG = "MenuGuildViewController";

    public GameObject NavigationObj;

    protected override void Awake()
    {
        navigation = NavigationObj.GetComponent<UINavigationController>();
    }

    protected override void Initialize(int arg, bool animated)
    {
        bool is_tutorial_clear = TutorialManager.Instance.IsExtTutorialClear(1090);
        // A positive arg with the tutorial cleared skips the show animation.
        if (0 < arg && is_tutorial_clear)
        {
            animated = false;
        }
        base.Initialize(arg, animated);

        // A non-empty stack is re-shown as it is instead of pushing a new view. With arg
        // FROM_COUNTER and the tutorial cleared, the invitation list is opened when the top view
        // is a GuildNewViewController.
        if (0 < navigation.Count)
        {
            navigation.Initialize(animated, () => {
                if (arg == GameUtility.MenuGuideType.FROM_COUNTER)
                {
                    if (!is_tutorial_clear)
                    {
                        FinishShowAnimation();
                        return;
                    }
                    GuildNewViewController ctl = navigation.PeekViewController() as GuildNewViewController;
                    if (ctl == null)
                    {
                        FinishShowAnimation();
                        return;
                    }
                    ctl.CreateInvitationListView(()=>{
                        FinishShowAnimation();
                    });
                }
                else
                {
                    FinishShowAnimation();
                }
            });
            return;
        }

        GuildManager guild_manager = GuildManager.Instance;
        if (guild_manager.HasJoined)
        {
            CreateTopView(animated, arg);
            return;
        }

        if (guild_manager.JoinRequesting)
        {
            CreateNewView(animated, arg, is_tutorial_clear);
            return;
        }

        CreateNewView(animated, arg, is_tutorial_clear);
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

    void CreateTopView(bool animated, int arg)
    {
        GameObject prefab = MenuFactory.Instance.CreateGuildTopView();
        GuildViewController ctl = prefab.GetComponent<GuildViewController>();
        navigation.PushViewController(ctl, arg, Vector3.zero, animated, () => {
            // Any positive arg opens the battle-ready view before the show is reported finished.
            if (0 < arg)
            {
                ctl.CreateBattleReadyView(()=>{
                    FinishShowAnimation();
                });
                return;
            }
            FinishShowAnimation();
        });
    }

    void CreateNewView(bool animated, int arg, bool isTutorialClear)
    {
        GameObject prefab = MenuFactory.Instance.CreateGuildNewView();
        GuildNewViewController ctl = prefab.GetComponent<GuildNewViewController>();
        navigation.PushViewController(ctl, arg, Vector3.zero, animated, () => {
            if (arg == GameUtility.MenuGuideType.FROM_COUNTER)
            {
                if (isTutorialClear)
                {
                    ctl.CreateInvitationListView(()=>{
                        FinishShowAnimation();
                    });
                    return;
                }
                FinishShowAnimation();
                return;
            }
            FinishShowAnimation();
        });
    }

    public override bool BackMessage(bool goToTop)
    {
        // Returns true only when there is nothing to pop: either the stack is empty, or the top
        // view accepts back and fewer than two views are stacked.
        UIViewController current_view = navigation.PeekViewController();
        if (current_view == null)
        {
            return true;    // このアニメーションが終わったら閉じる
        }

        if (current_view.BackMessage(false))
        {
            if (navigation.Count < 2)
            {
                return true;    // このアニメーションが終わったら閉じる
            }

            // goToTop pops to the root, and otherwise one view is popped; in both cases the method
            // returns false.
            if (goToTop)
            {
                navigation.PopToRootViewController(true, null);
            }
            else
            {
                navigation.PopViewController(true);
            }
        }

        return false;    // 今自分でアニメーションすると勝手にMenuCommonViewControllerにgoNextされてしまう。
    }
}

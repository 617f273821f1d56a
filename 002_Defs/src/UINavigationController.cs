/*
 * Manages a stack of UIViewController views in which only the top one is shown, and moves views
 * through a hide, then stack change, then show sequence that is driven by the Hide and Show
 * completion callbacks. A push or a view change first waits one frame in a coroutine, then hides
 * the current top and continues in BeforePushView or AfterPopView; a plain pop hides at once.
 * Shared fields carry each transition's settings across those callbacks: hidingViewController and
 * showingViewController mark the view in mid-animation, changingViewController holds the view
 * waiting to be pushed, and showingArg, showingAnimated, popCount and the root flags tell the
 * callback what to do. Finish cancels pending work and, through OnFinished, leaves only the bottom
 * view on the stack, which Initialize can show again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ビューの切り替えを制御するクラス.
/// 流れとしては ビュー非表示 → ビュー切り替え → ビュー表示 となる.
/// ビュー非表示ロジックはhidingViewController,changingViewController,poping,popCount,goToRoot
/// ビュー切り替えロジックは BeforePushView,AfterPopView,PushChangingView
/// ビュー表示ロジックは showingViewController,showingAnimated,showingArg
/// BeforePushView ... 隠すビューが非表示になった後、新しいビューがスタックに積まれる前のタイミング.
/// AfterPopView   ... 隠すビューを破棄した後、必要に応じてスタックから取り除いたビューを OnPopView で破棄するタイミング.
/// </summary>
public class UINavigationController : MonoBehaviour
{
    /// <summary>
    /// Non-null while a view's Hide is running; Finish and IsViewAnimPlaying use it to detect a
    /// hide in progress.
    /// </summary>
    private UIViewController hidingViewController;
    /// <summary>
    /// Non-null from the start of a Show until AfterShown clears it.
    /// </summary>
    private UIViewController showingViewController;
    /// <summary>
    /// View given to SetChangingView that waits to be pushed after the current top is hidden; null
    /// for plain pops.
    /// </summary>
    private UIViewController changingViewController;
    private System.Action onFinished;
    private System.Action onShown;
    private System.Action onHidden;
    /// <summary>
    /// Set when the hiding view was already popped off the stack, so Finish must destroy it itself.
    /// </summary>
    private bool poping;
    /// <summary>
    /// Views to remove besides the one already popped; AfterPopView subtracts one for that view.
    /// </summary>
    private int popCount;
    /// <summary>
    /// goToRoot keeps only the bottom view; with changeRoot as well, the bottom view is removed too
    /// so the changing view becomes the new root.
    /// </summary>
    private bool goToRoot;
    private bool changeRoot;
    private bool hidingAnimated;
    private bool showingAnimated;
    private int showingArg;
    /// <summary>
    /// True while a delay coroutine waits its one frame, so IsViewAnimPlaying reports busy and
    /// CancelDelayProcess knows what to stop.
    /// </summary>
    private bool delayPushViewProcessing;
    private bool delayPopViewProcessing;

    private Stack<UIViewController> viewStack = new Stack<UIViewController>();

    /// <summary>
    /// スタックの数.
    /// </summary>
    public int Count { get { return viewStack.Count; } }
    /// <summary>
    /// Stack.ToArray lists the views from the top of the stack down to the root.
    /// </summary>
    public UIViewController[] ToArray()
    {
        return viewStack.ToArray();
    }

    /// <summary>
    /// UINavigationControllerを初期化.<br/>
    /// スタックの先頭を<see cref="UIViewController.Show"/>する.
    /// </summary>
    /// <param name="animated"></param>
    /// <param name="onCompleted"></param>
    public void Initialize(bool animated, System.Action onCompleted = null)
    {
        Initialize(0, animated, onCompleted);
    }

    /// <summary>
    /// UINavigationControllerを初期化.<br/>
    /// スタックの先頭を<see cref="UIViewController.Show"/>する.
    /// </summary>
    /// <param name="arg"></param>
    /// <param name="animated"></param>
    /// <param name="onCompleted"></param>
    public void Initialize(int arg, bool animated, System.Action onCompleted = null)
    {
        // With an empty stack nothing is shown and onCompleted goes straight to SafeInvoke.
        if(0 < viewStack.Count)
        {
            onShown = onCompleted;
            showingViewController = viewStack.Peek();
            showingViewController.gameObject.SetActive(true);
            showingViewController.Show(arg, animated, AfterShown);
            return;
        }

        Ext.ActionUtility.SafeInvoke(onCompleted);
    }

    /// <summary>
    /// UINavigationControllerを終了.<br/>
    /// スタックにある全てのビューを<see cref="UIViewController.Hide"/>する.
    /// </summary>
    /// <param name="animated"></param>
    /// <param name="onCompleted"></param>
    public void Finish(bool animated, System.Action onCompleted = null)
    {
        // Stops a push or change that is still waiting its frame, so it cannot start hiding after
        // teardown.
        CancelDelayProcess();

        bool alreadyHiding = false;

        // A hide already in progress is cut short without animation; a popped view is no longer on
        // the stack, so it is destroyed here.
        if (hidingViewController != null)
        {
            alreadyHiding = true;

            hidingViewController.Hide(false, null);
            if (poping)
            {
                Destroy(hidingViewController.gameObject);
            }

            hidingViewController = null;
        }

        if (showingViewController != null)
        {
            showingViewController = null;
        }

        // A view waiting to be pushed never reached the stack, so it is destroyed here.
        if (changingViewController != null)
        {
            Destroy(changingViewController.gameObject);
            changingViewController = null;
        }

        onShown = null;
        poping = false;
        popCount = 0;
        onHidden = null;

        goToRoot = false;
        changeRoot = false;

        // Views below the top that are still active are hidden at once without animation; only the
        // top view may animate.
        if (0 < viewStack.Count)
        {
            onFinished = onCompleted;

            hidingViewController = viewStack.Peek();

            foreach(UIViewController v in viewStack)
            {
                if(v != hidingViewController && v.gameObject.activeSelf)
                {
                    v.Hide(false, null);
                }
            }

            // After an interrupted hide, OnFinished runs immediately without hiding the current
            // top.
            if (alreadyHiding)
            {
                OnFinished();
            }
            else
            {
                hidingViewController.Hide(animated, OnFinished);                
            }

            return;
        }

        Ext.ActionUtility.SafeInvoke(onCompleted);
    }

    /// <summary>
    /// スタックの１番上に表示するビューを登録し表示する。前スタックの一番上にあったビューは非表示になる。
    /// </summary>
    /// <param name="ctl">スタックに登録するビュー</param>
    /// <param name="pos">新たに表示するビューの表示位置</param>
    /// <param name="animated">前スタックの一番上のビューを非表示にする際と、登録したビューを表示する際のアニメーション</param>
    /// <param name="onCompleted">スタック登録したビュー表示時のアニメーションが終了して呼ばれる関数</param>
    public void PushViewController(UIViewController ctl, Vector3 pos, bool animated, System.Action onCompleted = null)
    {
        PushViewController(ctl, 0, pos, animated, onCompleted);
    }

    /// <summary>
    /// スタックの１番上に表示するビューを登録し表示する。前スタックの一番上にあったビューは非表示になる。
    /// </summary>
    /// <param name="ctl">スタックに登録するビュー</param>
    /// <param name="pos">新たに表示するビューの表示位置</param>
    /// <param name="outAnimated">前スタックの一番上のビューを非表示にする際のアニメーション</param>
    /// <param name="inAnimated">スタックに登録したビュー表示時のアニメーション</param>
    /// <param name="onCompleted">スタック登録したビュー表示時のアニメーションが終了して呼ばれる関数</param>
    public void PushViewController(UIViewController ctl, Vector3 pos, bool outAnimated, bool inAnimated, System.Action onCompleted = null)
    {
        PushViewController(ctl, 0, pos, outAnimated, inAnimated, onCompleted, null);
    }

    public void PushViewController(UIViewController ctl, int arg, Vector3 pos, bool animated, System.Action onCompleted = null)
    {
        PushViewController(ctl, arg, pos, animated, animated, onCompleted, null);
    }

    /// <summary>
    /// Stores the new view and its show settings. DelayPushViewProcess then hides the current top
    /// on the next frame, and BeforePushView pushes the new view.
    /// </summary>
    public void PushViewController(UIViewController ctl, int arg, Vector3 pos, bool outAnimated, bool inAnimated, System.Action onCompleted = null, System.Action onHidden_ = null)
    {
        SetChangingView(ctl, arg, pos, inAnimated, onCompleted);
        hidingAnimated = outAnimated;
        onHidden = onHidden_;

        // Started by name so that CancelDelayProcess can stop it with StopCoroutine(string).
        StartCoroutine("DelayPushViewProcess");
    }

    /// <summary>
    /// スタックの一番上にあるビューを削除して、新たにスタックの一番上になった表示する。
    /// </summary>
    /// <param name="arg">真上のスタックを非表示にした後，スタック内表示するビューの引数</param>
    /// <param name="animated">真上のスタックを非表示にする際のアニメーション</param>
    /// <param name="popCount_">削除するスタックの数</param>
    /// <param name="onHidden_">真上のスタックを非表示にするアニメーションが終了して呼ばれる関数</param>
    public void PopViewController(int arg, bool animated, int popCount_ = 1, System.Action onHidden_ = null)
    {
        // The bottom view is never popped; with one view or none the call does nothing.
        if (viewStack.Count <= 1)
        {
            return;
        }

        showingArg = arg;
        showingAnimated = animated;

        // The top view leaves the stack before its hide starts, so AfterPopView destroys it and
        // then shows whatever is on top with showingArg.
        hidingViewController = viewStack.Pop();
        poping = true;
        // The first view is popped here and AfterPopView subtracts one for it; the cap keeps at
        // least one view. Example: popCount_ 3 with 5 views gives min(3, 4) = 3.
        popCount = Mathf.Min(popCount_, viewStack.Count);
        onHidden = onHidden_;

        hidingViewController.Hide(animated, AfterPopView);
    }

    public void PopViewController(bool animated, int popCount_ = 1)
    {
        PopViewController(0, animated, popCount_, null);
    }
    
    /// <summary>
        /// スタックの一番下のビューまで戻す.
        /// </summary>
        /// <param name="arg">一番下のビューを表示する際の引数</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        /// <param name="onHidden_">真上のスタックを非表示にするアニメーションが終了して呼ばれる関数</param>
    public void PopToRootViewController(int arg, bool animated, System.Action onHidden_ = null)
    {
        if (viewStack.Count <= 1)
        {
            return;
        }

        showingArg = arg;
        showingAnimated = animated;

        // Example: with 4 views, the top is popped here, then AfterPopView pops two more and shows
        // the remaining root.
        hidingViewController = viewStack.Pop();
        poping = true;
        onHidden = onHidden_;

        goToRoot = true;

        hidingViewController.Hide(animated, AfterPopView);
    }

    public void PopToRootViewController(bool animated, System.Action onHidden_ = null)
    {
        PopToRootViewController(0, animated, onHidden_);
    }

    /// <summary>
    /// Ends with only ctl on the stack: after a frame the top is popped and hidden, AfterPopView
    /// removes every remaining view because changeRoot is set, and then it pushes ctl. An empty
    /// stack returns at once.
    /// </summary>
    public void ChangeRootViewController(UIViewController ctl, Vector3 pos, bool animated)
    {
        if (viewStack.Count == 0)
        {
            return;
        }

        SetChangingView(ctl, 0, pos, animated, null);

        hidingAnimated = animated;
        poping = true;
        goToRoot = true;
        changeRoot = true;

        StartCoroutine("DelayPopViewProcess");
    }

    /// <summary>
    /// スタックの一番上にあるビューを非表示・削除して、指定したビューをスタックに登録し表示する。
    /// </summary>
    /// <param name="ctl">スタックに登録するビュー</param>
    /// <param name="pos">新たにスタックに登録するビューの表示位置</param>
    /// <param name="animated">ビューを非表示にするアニメーション</param>
    /// <param name="popCount_">ビューを削除するスタックの数</param>
    /// <param name="onHidden_">ビューを非表示にするアニメーションが終了した時に呼ばれる関数</param>
    public void ChangeViewController(UIViewController ctl, Vector3 pos, bool animated, int popCount_ = 1, System.Action onHidden_ = null)
    {
        if (viewStack.Count == 0)
        {
            return;
        }

        SetChangingView(ctl, 0, pos, animated, null);

        hidingAnimated = animated;
        poping = true;
        // popCount_ is not capped here; AfterPopView caps it against the stack. Example: popCount_
        // 2 with 4 views pops the top, then one more, then pushes ctl, which leaves 3.
        popCount = popCount_;
        onHidden = onHidden_;

        goToRoot = false;
        changeRoot = false;

        StartCoroutine("DelayPopViewProcess");
    }

    /// <summary>
    /// スタック一番上にあるビューを返す
    /// </summary>
    /// <returns></returns>
    public UIViewController PeekViewController()
    {
        // Stack.Peek throws on an empty stack, so the count is checked and null is returned
        // instead.
        if (0 < viewStack.Count)
        {
            return viewStack.Peek();
        }

        return null;
    }

    /// <summary>
    /// ビューが追加表示、削除非表示アニメーションしているかどうかを返す
    /// </summary>
    /// <returns></returns>
    public bool IsViewAnimPlaying()
    {
        // ビューが表示アニメーション中
        if (showingViewController != null)
        {
            return true;
        }

        // ビューが非表示アニメーション中
        if (hidingViewController != null)
        {
            return true;
        }

        // A pending delay coroutine counts as busy even before any hide has begun.
        if (delayPushViewProcessing || delayPopViewProcessing)
        {
            return true;
        }

        return false;
    }

    private void AfterShown()
    {
        // Clearing this marks the show as finished for IsViewAnimPlaying.
        showingViewController = null;

		if(onShown != null)
		{
        	// The callback is detached before it runs, so a callback that starts a new transition
        	// and sets onShown again keeps its new value.
        	System.Action action = onShown;
        	onShown = null;
        	action();
		}
    }

    private void OnFinished()
    {
        hidingViewController = null;

        // The bottom view stays on the stack so Initialize can show it again; the views above it
        // are destroyed.
        while (1 < viewStack.Count)
        {
            UIViewController ctl = viewStack.Pop();
            OnPopView(ctl);
        }

		if(onFinished != null)
		{
        	System.Action action = onFinished;
        	onFinished = null;
        	action();
		}
    }

    private void SetChangingView(UIViewController view, int arg, Vector3 pos, bool animated, System.Action onCompleted)
    {
        // The settings are kept in fields because the push happens later, after the delay frame
        // and the current top's Hide callback.
        changingViewController = view;

        if (changingViewController != null)
        {
            // Parents the view under this controller and sets its position before it is activated.
            changingViewController.gameObject.transform.parent = gameObject.transform;
            changingViewController.transform.localPosition = pos;
            changingViewController.Navigation = this;
        }

        showingArg = arg;
        showingAnimated = animated;
        onShown = onCompleted;
    }

    //スタックに登録しビューを表示する
    private void PushChangingView()
    {
        if (changingViewController != null)
        {
            showingViewController = changingViewController;
            changingViewController = null;

            viewStack.Push(showingViewController);

            showingViewController.gameObject.SetActive(true);
            showingViewController.Show(showingArg, showingAnimated, AfterShown);
        }
        else
        {
            // With no view to push, AfterShown is still called so that onShown fires and the
            // showing state clears.
            Debug.LogError("null");
            AfterShown();
        }
    }

    /// <summary>
    /// Runs as the Hide callback during a push. The hidden view is only deactivated, not destroyed,
    /// because it stays on the stack beneath the new view.
    /// </summary>
    private void BeforePushView()
    {
        Ext.ActionUtility.SafeInvoke(onHidden);
        onHidden = null;

        hidingViewController.gameObject.SetActive(false);
        hidingViewController = null;

        PushChangingView();
    }

    /// <summary>
    /// Runs as the Hide callback after the top was popped. The hidden view is destroyed, further
    /// views are removed as the flags direct, and then the next view is shown.
    /// </summary>
    private void AfterPopView()
    {
        Ext.ActionUtility.SafeInvoke(onHidden);
        onHidden = null;

        hidingViewController.gameObject.SetActive(false);
        Destroy(hidingViewController.gameObject);
        hidingViewController = null;

        if (goToRoot)
        {
            if (changeRoot)
            {
                while (0 < viewStack.Count)
                {
                    UIViewController ctl = viewStack.Pop();
                    OnPopView(ctl);
                }
            }
            else
            {
                while (1 < viewStack.Count)
                {
                    UIViewController ctl = viewStack.Pop();
                    OnPopView(ctl);
                }
            }
        }
        else if (1 <= popCount)
        {
            // One is subtracted for the view already popped before the hide, and the result is
            // capped to the views left. Example: popCount 5 with 2 views left gives min(4, 2) = 2,
            // which empties the stack.
            popCount--;
            popCount = System.Math.Min(popCount, viewStack.Count);

            for (int i = 0; i < popCount; ++i)
            {
                UIViewController ctl = viewStack.Pop();
                OnPopView(ctl);
            }
        }

        // A waiting changing view is pushed; otherwise the new top is reactivated and shown with
        // the saved showingArg and showingAnimated.
        if (changingViewController != null)
        {
            PushChangingView();
        }
        // 新しくビューを追加しない場合はPushしない
        else if (0 < viewStack.Count)
        {
            showingViewController = viewStack.Peek();
            showingViewController.gameObject.SetActive(true);
            showingViewController.Show(showingArg, showingAnimated, AfterShown);
        }

        // The pop flags are reset so the next transition starts from the default state.
        poping = false;
        popCount = 0;

        goToRoot = false;
        changeRoot = false;
    }

    private void OnPopView(UIViewController view)
    {
        // Unity defers Destroy to the end of the frame, so the view's object still exists until
        // then.
        Destroy(view.gameObject);
    }
    
    private void CancelDelayProcess()
    {
        if(delayPushViewProcessing)
        {
            StopCoroutine("DelayPushViewProcess");
            delayPushViewProcessing = false;
        }
        
        if(delayPopViewProcessing)
        {
            StopCoroutine("DelayPopViewProcess");
            delayPopViewProcessing = false;
        }
    }
    
    private IEnumerator DelayPushViewProcess()
    {
        this.delayPushViewProcessing = true;
        // Waits one frame before hiding the current top; with an empty stack the new view is
        // pushed straight away.
        yield return null;
        this.delayPushViewProcessing = false;

        if (0 < viewStack.Count)
        {
            hidingViewController = viewStack.Peek();
            hidingViewController.Hide(hidingAnimated, BeforePushView);
        }
        else
        {
            PushChangingView();
        }
    }

    private IEnumerator DelayPopViewProcess()
    {
        this.delayPopViewProcessing = true;
        yield return null;
        this.delayPopViewProcessing = false;
        // The top view is popped before hiding, which is what AfterPopView expects; both callers
        // return early on an empty stack before starting this.
        hidingViewController = viewStack.Pop();
        hidingViewController.Hide(hidingAnimated, AfterPopView);
    }
}

/*
 * Base class for screens that open and close through Show and Hide. Each stores a completion
 * callback and calls the overridable Initialize or Finish. It then either completes at once, or
 * sets a flag so that Update passes Time.deltaTime to ShowAnimation or HideAnimation every frame.
 * A subclass ends an animation by calling FinishShowAnimation or FinishHideAnimation, which reset
 * the timer, clear the flag and invoke the stored callback once.
 */
using UnityEngine;

// UIViewControllerクラス
public abstract class UIViewController : MonoBehaviour
{
    // 表示中？
    protected bool isShowAnimation = false;
    // 非表示中？
    protected bool isHideAnimation = false;
    // アニメーションタイマー
    protected float animationTimer = 0f;
    // 画面表示が終了時のデリゲート
    protected System.Action showDelegate = null;
    // 画面を閉じ終了時のデリゲート
    protected System.Action hideDelegate = null;

    /// <summary>
    /// Show and Hide reset this before calling Initialize or Finish, and both Finish*Animation
    /// methods set it. This lets Show and Hide see that completion already happened inside the
    /// hook.
    /// </summary>
    private bool finishAnimation = false;
    protected UINavigationController navigation = null;

    public UINavigationController Navigation
    {
        get { return this.navigation; }
        set { this.navigation = value; }
    }

    // 初期化済み?
    protected bool uiViewInitialized = false;
    // 終了済み?
    protected bool uiViewFinished = false;

    /// <summary>
    /// 現在のビューの終了処理が終わっているか.
    /// </summary>
    public bool HasFinished
    {
        get { return uiViewFinished; }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    protected virtual void Initialize(int arg, bool animated)
    {
        // Marks the view initialised and not finished; an override that skips the base call leaves
        // HasFinished as it was.
        this.uiViewFinished = false;
        this.uiViewInitialized = true;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    /// <param name="animated"></param>
    protected virtual void Finish(bool animated)
    {
        this.uiViewFinished = true;
        this.uiViewInitialized = false;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        float deltaTime = Time.deltaTime;
        // The two flags are checked independently, so if both are set, the show step runs before
        // the hide step in the same frame.
        if (isShowAnimation)
        {
            ShowAnimation(deltaTime);
        }

        if (isHideAnimation)
        {
            HideAnimation(deltaTime);
        }
    }

    protected virtual void ShowAnimation(float deltaTime)
    {
    }

    /// <summary>
    /// 画面の表示が完了した時に呼ばれる
    /// </summary>
    protected virtual void FinishShowAnimation()
    {
        this.animationTimer = 0f;
        this.isShowAnimation = false;
        this.finishAnimation = true;

        // アニメーションの終了を通知
        if (this.showDelegate != null)
        {
            // The callback is cleared after it runs, so it fires at most once per Show.
            this.showDelegate();
            this.showDelegate = null;
        }
    }

    protected virtual void HideAnimation(float deltaTime)
    {
    }

    /// <summary>
    /// 画面が終了した時に呼ばれる
    /// </summary>
    protected virtual void FinishHideAnimation()
    {
        this.animationTimer = 0f;
        this.isHideAnimation = false;
        this.finishAnimation = true;

        // アニメーションの終了を通知
        if (this.hideDelegate != null)
        {
            this.hideDelegate();
            this.hideDelegate = null;
        }
    }

    /// <summary>
    /// 画面を開く
    /// </summary>
    /// <param name="arg"></param>
    /// <param name="animated"></param>
    /// <param name="m">Action.</param>
    public virtual void Show(int arg, bool animated, System.Action m)
    {
        // The callback is stored before Initialize, because an Initialize that completes the
        // animation itself needs it in place. A second Show before completion replaces the earlier
        // callback, which then never runs.
        this.showDelegate = m;
        this.finishAnimation = false;
        this.Initialize(arg, animated);

        if (this.finishAnimation)
        {
            // Initialize 中にアニメーションの終了処理まで行われた場合
            return;
        }

        // An animated open waits for a subclass to call FinishShowAnimation from ShowAnimation.
        // Without animation, the finish runs immediately, so m is called before Show returns.
        if (animated)
        {
            this.animationTimer = 0;
            this.isShowAnimation = true;
        }
        else
        {
            this.FinishShowAnimation();
        }
    }

    /// <summary>
    /// 画面を閉じる
    /// </summary>
    /// <param name="animated"></param>
    /// <param name="m">Action.</param>
    public void Hide(bool animated, System.Action m)
    {
        // Mirrors Show but is not virtual; subclasses change closing through Finish and
        // HideAnimation instead.
        this.hideDelegate = m;
        this.finishAnimation = false;
        this.Finish(animated);

        if (this.finishAnimation)
        {
            // Finish() 中にアニメーションの終了処理まで行われた場合
            return;
        }

        if (animated)
        {
            this.animationTimer = 0;
            this.isHideAnimation = true;
        }
        else
        {
            this.FinishHideAnimation();
        }
    }

    /// <summary>
    /// アニメーション中なのか？
    /// </summary>
    /// <returns>true/false</returns>
    public virtual bool IsAnimation()
    {
        if (this.isShowAnimation || this.isHideAnimation)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// バックキーで戻る処理
    /// </summary>
    /// <returns></returns>
    public virtual bool BackMessage(bool goToTop = false)
    {
        // The default returns true for every screen and ignores goToTop.
        return true;
    }
}

/*
 * Shows the guild war log a page at a time in a scrolling text cell, fetching pages from
 * GuildManager when they are not in the cached GvmLogModel. Setup picks the page and whether the
 * previous log is shown; the first request is made once the dialog has been shown. RequestPage
 * then either renders from cache or disables the buttons, shows a pulsing loader and asks the
 * server. RefreshPage rebuilds the text and button states. SetFit grows the dialog vertically
 * within the screen margins as content height and paging change, with screen and status bar
 * changes deferred to Update.
 */
using System;
using System.Text;
using UnityEngine;

public class GvmLogDialogController : UIDialogViewController
{
    /// <summary>
    /// Baseline dialog height subtracted from the usable screen height in SetFit.
    /// </summary>
    private const float DefaultHeight = 775f;
    /// <summary>
    /// Content height the baseline layout holds; only the excess over it grows the dialog.
    /// </summary>
    private const float DefaultContentHeight = 535f;

    #region field

    [SerializeField]
    private GameObject titleTextObj;
    private tk2dTextMesh titleText;

    [SerializeField]
    private GameObject buttonLabelObj;
    private tk2dTextMesh buttonLabel;

    [SerializeField]
    private GameObject refreshButtonObj;
    private tk2dUIButton refreshButton;

    [SerializeField]
    private GameObject prevButtonObj;
    private tk2dUIButton prevButton;
    private tk2dSprite prevButtonSprite;

    [SerializeField]
    private GameObject nextButtonObj;
    private tk2dUIButton nextButton;
    private tk2dSprite nextButtonSprite;

    [SerializeField]
    private GameObject loadingSpriteObj;
    private tk2dSprite loadingSprite;
    private float loadingCounter;

    private GameObject scrollTextObj;
    [SerializeField]
    private GameObject scrollViewObj;
    private ScrollTextController scrollText;
    private UIScrollCellController scrollCell;

    private UIScrollViewController mScrollController;

    private System.Text.StringBuilder sb = new StringBuilder(2048);

    #region GvmLog
    /// <summary>
    /// Last server response; null until the first load and after a refresh, which forces a new
    /// request.
    /// </summary>
    private GvmLogModel gvmLog;
    private bool isPrevious;
    private int currentPage = 1;

    #endregion GvmLog

    #endregion field

    #region property

    #endregion property

    #region method
    #region Gvm Log

    public void Setup(int page, bool _isPrevious)
    {
        isPrevious = _isPrevious;
        currentPage = page;

        if (isPrevious) {
            SetTitle(StringUtility.GVM_LOG_PREVIOUS_TITLE);
            refreshButtonObj.SetActive(false);
        } else {
            SetTitle(StringUtility.GVM_LOG_TITLE);
        }

        SetButtonLabel(StringUtility.BACK);
    }

    public void SetTitle(string title)
    {
        titleText.text = title;
        titleText.Commit();
    }

    public void SetButtonLabel(string label)
    {
        buttonLabel.text = label;
        buttonLabel.Commit();
    }

    #endregion Gvm Log

    protected override void Start()
    {
        base.Start();

        loadingSpriteObj.SetActive(false);

        // contentHeight is still 0 here and both paging buttons were disabled in Awake, so SetFit
        // finds no extra height and leaves the layout alone.
        SetFit(contentHeight);

        ShowedEvent += OnShowed;
    }

    protected override void Update()
    {
        base.Update();

        // While the dialog animates, both the loader pulse and any queued refit wait.
        if (IsAnimating) {
            return;
        }

        if (loadingSpriteObj.activeSelf) {
            loadingCounter += Time.deltaTime;

            // One full pulse per second: at 0 s, cos(π) = −1 gives alpha 0.5, and at 0.5 s,
            // cos(2π) = 1 gives 1.0. Alpha therefore stays within 0.5–1.0 and starts where
            // ShowLoadingSprite set it.
            var theta = Mathf.PI + loadingCounter * Mathf.PI * 2;
            var color = loadingSprite.color;
            color.a = Mathf.Cos(theta) * 0.25f + 0.75f;
            loadingSprite.color = color;
        }
        
        // Size change events only set a flag, so the dialog refits at most once per frame and
        // never during the animation.
        if (requestSetFit) {
            requestSetFit = false;
            SetFit(contentHeight);
        }
    }

    public override void Hide(bool animated = true)
    {
        base.Hide(animated);

        // Destroys every cell the scroll view holds before clearing it, so no log text is kept
        // once the dialog is hidden.
        foreach (var cell in mScrollController.CellArray) {
            UnityEngine.Object.Destroy(cell);
        }
        mScrollController.Clear();
    }

    #region private

    private void Awake()
    {
        titleText = titleTextObj.GetComponent<tk2dTextMesh>();
        buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
        refreshButton = refreshButtonObj.GetComponent<tk2dUIButton>();
        prevButton = prevButtonObj.GetComponent<tk2dUIButton>();
        prevButton.Disable = true;
        prevButtonSprite = prevButtonObj.GetComponent<tk2dSprite>();
        nextButton = nextButtonObj.GetComponent<tk2dUIButton>();
        nextButton.Disable = true;
        nextButtonSprite = nextButtonObj.GetComponent<tk2dSprite>();
        loadingSprite = loadingSpriteObj.GetComponent<tk2dSprite>();
        mScrollController = scrollViewObj.GetComponent<UIScrollViewController>();
        elasticCtl = GetComponent<UIElasticController>();
        var anchor = transform.Find("Anchor");
        anchorCtl = anchor.GetComponent<UIAnchorFitController>();
    }

    private UIElasticController elasticCtl;
    private UIAnchorFitController anchorCtl;
    private float prevDiff;
    private bool requestSetFit;
    private float contentHeight;

    private void OnEnable()
    {
        DeviceUtility.OnStatusBarChanged += RequestSetFit;
        if (!GameManager.IsNullInstance) {
            GameManager.Instance.OnScreenSizeChanged += RequestSetFit;
        }
    }

    private void OnDisable()
    {
        if (UnityUtility.IsQuitting) {
            return;
        }

        DeviceUtility.OnStatusBarChanged -= RequestSetFit;
        GameManager.Instance.OnScreenSizeChanged -= RequestSetFit;
    }

    private float CreateScrollText(string text)
    {
        mScrollController.Initialize(true);

        scrollTextObj = MenuFactory.Instance.CreateGvmScrollText();
        scrollText = scrollTextObj.GetComponent<ScrollTextController>();
        scrollCell = scrollTextObj.GetComponent<UIScrollCellController>();

        scrollText.Setup(text);

        // メッセージのサイズに合ったマスク
        var extents = scrollText.Label.GetCustomMeshDimensionsForString(text);
        // The cell is as tall as the rendered text, using the absolute value of the mesh height.
        this.mScrollController.cellSize = new Vector2(this.mScrollController.cellSize.x, Mathf.Abs(extents.y));

        // メッセージトップを合わせる
        var textPos = scrollText.Label.transform.localPosition;
        textPos.y = this.mScrollController.cellSize.y / 2;
        scrollText.Label.transform.localPosition = textPos;

        this.mScrollController.AddCell(this.scrollCell);

        scrollTextObj.transform.localScale = Vector3.one; // 親オブジェクトの影響で初期値が変更される

        // RefreshPage compares this height with contentHeight to decide whether to refit.
        return this.mScrollController.cellSize.y;
    }
    #region GvmLog

    private void RequestPage(int page)
    {
        // Cached pages render at once, with no request or loader.
        if (gvmLog != null && gvmLog.PageContains(page)) {
            RefreshPage(page);
            return;
        }

        ButtonDisable();
        ClearText();
        ShowLoadingSprite(true);

        // NOTE:GuildWarLogにページ情報が無いのでログ総数からリクエストページを算出する
        int reqPage = page;
        // Pages below the response's sPage are mapped from the log total. With total 45 and per
        // 10, total / per is 4 by integer division, so page 6 asks for 6 − 4 + 1 = 3, and page 3
        // clamps to 1.
        if (gvmLog != null && page < gvmLog.sPage) {
            reqPage = Math.Max(page - gvmLog.total / gvmLog.per + 1, 1);
        }

        GuildManager.Instance.RequestGvmGetLog(
                reqPage,
                (GvmLogModel res) =>
                {
                    // The response replaces the cache, and the originally asked page, not reqPage,
                    // is rendered from it.
                    gvmLog = res;
                    ShowLoadingSprite(false);
                    RefreshPage(page);
                },
                (WWW_ERROR_CODE errorCode) =>
                {
                    // On failure every dialog is hidden and a retry dialog is shown; retrying
                    // reopens this log dialog at the same page and mode.
                    DialogManager.Instance.Hide(
                        () =>
                        {
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
                                () =>
                                {
                                    DialogManager.Instance.ShowGvmLogDialog(page, isPrevious, true);
                                },
                                null, true);
                        }
                    );
                },
                null,
                false
            );
    }

    private void RefreshPage(int page)
    {
        this.currentPage = page;

        var text = this.BuildString(page);
        var height = this.CreateScrollText(text);

        SetPrevButtonEnable(1 < page);
        // Next is enabled if the cache already holds the following page or the server reports
        // more.
        SetNextButtonEnable(gvmLog.PageContains(page + 1) || gvmLog.HasNextPage);
        refreshButton.Disable = false;

        // Refits only when the text height changed, so paging between pages of equal height leaves
        // the layout as it is.
        if (!Mathf.Approximately(this.contentHeight, height)) {
            this.contentHeight = height;
            SetFit(this.contentHeight);
        }
    }

    private string BuildString(int page)
    {
        if (!gvmLog.PageContains(page)) {
            return StringUtility.GVM_LOG_NOT_FOUND;
        }

        int begin = gvmLog.PageIndexBegin(page);
        int end = gvmLog.PageIndexEnd(page);

        var now = WWWManager.Instance.Now;

        sb.Length = 0;

        // Entries from begin to end inclusive are separated by a newline. Each starts with the
        // fixed prefix, then its time relative to the server clock, a newline and the detail text.
        for (int i = begin; i <= end; ++i) {
            if (i != begin) {
                sb.Append("\n");
            }

            var log = gvmLog.logs[i];
            sb.Append("^17");

            var timeStr = GameUtility.ToGvmLogTimeString(log.CreatedAt, now);
            sb.Append(timeStr);
            sb.Append("\n");
            sb.Append(GameUtility.ToGvmLogDetailString(log));
        }

        return sb.ToString();
    }

    private void ButtonDisable()
    {
        refreshButton.Disable = true;
        SetPrevButtonEnable(false);
        SetNextButtonEnable(false);
    }

    private bool GetPrevButtonEnable()
    {
        return !prevButton.Disable;
    }

    private bool GetNextButtonEnable()
    {
        return !nextButton.Disable;
    }

    private void SetPrevButtonEnable(bool enable)
    {
        prevButton.Disable = !enable;
        if (enable) {
            prevButtonSprite.spriteId = prevButtonSprite.GetSpriteIdByName("mbg_b_back_a");
        } else {
            prevButtonSprite.spriteId = prevButtonSprite.GetSpriteIdByName("mbg_b_back_b");
        }
    }

    private void SetNextButtonEnable(bool enable)
    {
        nextButton.Disable = !enable;
        if (enable) {
            nextButtonSprite.spriteId = nextButtonSprite.GetSpriteIdByName("mbg_b_next_a");
        } else {
            nextButtonSprite.spriteId = nextButtonSprite.GetSpriteIdByName("mbg_b_next_b");
        }
    }

    private void ShowLoadingSprite(bool visible)
    {
        if (visible) {
            loadingSpriteObj.SetActive(true);
            var color = loadingSprite.color;
            color.a = 0.5f;
            loadingSprite.color = color;
            loadingCounter = 0;
        } else {
            loadingSpriteObj.SetActive(false);
        }
    }

    private void ClearText()
    {
        if (scrollText == null) {
            return;
        }

        scrollText.Setup(string.Empty);
    }

    private void NextMessage(int arg)
    {
        RequestPage(currentPage + 1);
    }

    private void PrevMessage(int arg)
    {
        RequestPage(currentPage - 1);
    }

    /// <summary>
    /// Dropping the cache makes RequestPage go to the server, restarting from page 1.
    /// </summary>
    private void RefreshMessage(int arg)
    {
        gvmLog = null;
        RequestPage(1);
    }
    #endregion GvmLog

    private void TopMessage(GameObject arg)
    {
        if (WWWManager.Instance.IsLoading) {
            return;
        }

        mScrollController.Top(false, true);
    }

    private void OnShowed(UIDialogViewController ctrl)
    {
        RequestPage(currentPage);
    }

    private void RequestSetFit()
    {
        requestSetFit = true;
    }

    private void SetFit(float contentHeight_)
    {
        var screen = GameManager.Instance.GetScaledScreen().y;
        var top = GameManager.Instance.GetScaledMarginTop();
        var bottom = GameManager.Instance.GetScaledMarginBottom();
        var margin = screen - top - bottom - DefaultHeight;

        float diff;
        // With paging available the dialog takes the whole spare margin. Otherwise it takes only
        // the content's excess over DefaultContentHeight, capped at the margin.
        if (GetPrevButtonEnable() || GetNextButtonEnable()) {
            diff = margin;
        } else {
            diff = Mathf.Min(Mathf.Max(contentHeight_ - DefaultContentHeight, 0), margin);
        }

        // A zero or negative result returns without changing prevDiff or the layout.
        if (Mathf.Approximately(diff, 0) || diff < 0) {
            return;
        }

        // AddY receives only the change since the last fit. If the margin is 361 and the content
        // is 700, diff is 165, so with prevDiff 0 it adds 165; a later content height of 600 gives
        // diff 65 and adds −100.
        var calc = diff - prevDiff;
        prevDiff = diff;

        elasticCtl.AddY(calc);
        anchorCtl.Reset();
    }

    #endregion private
    #endregion method
}

/*
 * Overlay that opens and closes by animating the border width of a reverse-sliced sprite. Show
 * sizes the sprite to four times the larger screen dimension and grows the border from 0 to half
 * that size over animationTime seconds. Hide shrinks the border back to 0. Update advances
 * whichever animation flag is set; both animations share one timer, and each calls its stored
 * callback once when it ends.
 */
using UnityEngine;

public class ContinueViewController : MonoBehaviour, IGameOverlayView
{

    tk2dReverseSlicedSprite sprite;

    bool isShowAnimation = false;
    bool isHideAnimation = false;
    float animationTimer = 0.0f;
    /// <summary>
    /// Duration in seconds of both the show and the hide animation.
    /// </summary>
    float animationTime = 1.0f;
    /// <summary>
    /// Half of the sprite dimension chosen in Show; Hide animates down from this value, so it
    /// depends on an earlier Show.
    /// </summary>
    int endSize = 0;

    /// <summary>表示終了時イベント</summary>
    System.Action showCallBack;
    /// <summary>非表示終了時イベント</summary>
    System.Action hideCallBack;

    /// <summary>生成したユーザーデータをキャッシュするか</summary>
    bool cached;
    
    #region IGameOverlayView
    readonly string TAG ="ContinueViewController";
    /// <summary>
    /// Build data.
    /// </summary>
    /// <param name="helper">Helper.</param>
    public void Build(IGameMain helper,bool _cached)
    {
        cached = _cached;
    }
    //アニメの再生中であるか

    public bool AnimPlaying
    {
        get
        {
            return false;
        }
    }
    //生成したユーザーデータをキャッシュするか

    public bool Cached
    {
        get
        {
            return cached;
        }
    }
    #endregion


    void Awake()
    {
        sprite = base.gameObject.GetComponentInChildren<tk2dReverseSlicedSprite>();
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    /// <summary>
    /// Drops the stored callbacks, since they are never cleared after they fire.
    /// </summary>
    void OnDestroy()
    {
        showCallBack = null;
        hideCallBack = null;
    }

	// Update is called once per frame
	void Update () 
    {
        float deltaTime = Time.deltaTime;

        ShowAnimation(deltaTime);
        HideAnimation(deltaTime);
	}

    void ShowAnimation(float deltaTime)
    {
        if (!isShowAnimation) { return; }
        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            // Eases twice, first with sin(90° × progress) and then with SmoothStep. Halfway
            // through, r ≈ 0.707 and SmoothStep gives about 0.79 of endSize.
            float r = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);
            int size = (int)Mathf.SmoothStep(0.0f, endSize, r);
            sprite.SetBorderSize(size, size, size, size);
        }
        else
        {
            // Snaps to the exact end size, because the last in-progress frame can stop short of
            // it.
            sprite.SetBorderSize(endSize, endSize, endSize, endSize);
            animationTimer = 0.0f;
            isShowAnimation = false;
            if (showCallBack != null) { showCallBack(); };
        }
    }

    void HideAnimation(float deltaTime)
    {
        if (!isHideAnimation) { return; }
        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            float r = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);
            // Reversed easing: halfway through, about 0.21 of endSize remains.
            int size = (int)Mathf.SmoothStep(endSize, 0.0f, r);
            sprite.SetBorderSize(size, size, size, size);
        }
        else
        {
            sprite.SetBorderSize(0,0,0,0);
            animationTimer = 0.0f;
            isHideAnimation = false;
            if (hideCallBack != null) { hideCallBack(); };
        }
    }

	#region tool method
	/// <summary>
	/// 表示.
	/// </summary>
	/// <param name="callback">コールバック.</param>
    public void Show(System.Action callback,bool animated,System.Action effectCallback)
    {
        // A Show during a running show is ignored. Hide has no such guard and restarts the shared
        // timer.
        if (isShowAnimation) { return; }
        showCallBack = callback;
        // Example: a 1136×640 screen gives size 4544 and endSize 2272.
        int size = (int)(Mathf.Max(GameManager.Instance.GetScreen().y, GameManager.Instance.GetScreen().x) * 4);
        endSize = size / 2;

        sprite.dimensions = new Vector2(size, size);
        sprite.SetBorderSize(0, 0, 0, 0);

        animationTimer = 0.0f;
        isShowAnimation = true;
    }

	/// <summary>
	/// 非表示.
	/// </summary>
	/// <param name="callback">コールバック.</param>
    public void Hide(System.Action callback)
    {
        hideCallBack = callback;

        animationTimer = 0.0f;
        isHideAnimation = true;
    }
	#endregion


}

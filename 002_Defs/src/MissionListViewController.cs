/*
 * Paging bar for a list, made of two button objects and a page text. The owner sets PrevButton and
 * NextButton, which show or hide the matching button and store the flag the owner reads back to
 * decide whether a tap counts. The owner also sets the page text through SetPageText. Button
 * clicks are forwarded to the onPrev and onNext callbacks the owner assigns, and Disappear
 * destroys the bar's objects.
 */
using System;
using UnityEngine;

/// <summary>
/// 任務リストのビューコントローラ
/// </summary>
public class MissionListViewController : MonoBehaviour
{

    // 戻るボタンが有効か
    private bool mPrevButton = false;
    public bool PrevButton
    {
        get { return mPrevButton; }
        // Setting the flag goes through UpdatePrevButton, so the stored flag and the button's
        // active state change together; NextButton works the same way.
        set { UpdatePrevButton(value); }
    }

    // 進むボタンが有効か
    private bool mNextButton = false;
    public bool NextButton
    {
        get { return mNextButton; }
        set { UpdateNextButton(value); }
    }

    public Action onNext = null;
    public Action onPrev = null;

    // 戻るボタン
    [SerializeField]
    private GameObject mPrevButtonObj;
    public GameObject PrevButtonObj
    {
        get { return mPrevButtonObj; }
    }

    // 進むボタン
    [SerializeField]
    private GameObject mNextButtonObj;
    public GameObject NextButtonObj
    {
        get { return mNextButtonObj; }
    }

    // ページ
    [SerializeField]
    private GameObject mPageTextObj;
    [SerializeField]
    private UIShadowTextController mPageText;

    /// <summary>
    /// ページテキストをセットする
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetPageText(string text)
    {
        mPageText.Text = text;

    }

    void Awake()
    {
    }

    /// <summary>
    /// 表示
    /// </summary>
    void Appear()
    {
        // 非表示処理を取り消す
        UnityUtility.CancelInvoke(this);
    }

    /// <summary>
    /// 削除
    /// </summary>
    void Disappear()
    {
        // 全部消す
        AllDestroy();
    }

    /// <summary>
    /// 戻るボタンアップ
    /// </summary>
    void OnClickPrevSlideButton()
    {
        // Clicks are ignored until the owner assigns the callback.
        if(onPrev != null)
        {
            onPrev();
        }
    }

    /// <summary>
    /// 次のボタンアップ
    /// </summary>
    void OnClickNextSlideButton()
    {
        if(onNext != null)
        {
            onNext();
        }
    }

    /// <summary>
    /// 戻るボタン更新
    /// </summary>
    /// <param name="isActive">Active.</param>
    void UpdatePrevButton(bool isActive)
    {
        mPrevButton = isActive;

        // 表示変更
        if (isActive)
        {
            mPrevButtonObj.SetActive(true);
        }
        else
        {
            mPrevButtonObj.SetActive(false);
        }
    }

    /// <summary>
    /// 進むボタン更新
    /// </summary>
    /// <param name="isActive">Active.</param>
    void UpdateNextButton(bool isActive)
    {
        mNextButton = isActive;

        // 表示変更
        if (isActive)
        {
            mNextButtonObj.SetActive(true);
        }
        else
        {
            mNextButtonObj.SetActive(false);
        }
    }

    /// <summary>
    /// 全削除
    /// </summary>
    void AllDestroy()
    {
        // Destroys both buttons and the page text object through UnityUtility.
        UnityUtility.Destroy(mPrevButtonObj);
        UnityUtility.Destroy(mPageTextObj);
        UnityUtility.Destroy(mNextButtonObj);
    }
}

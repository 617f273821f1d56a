/*
 * Base class for menu debug pages. The window calls Open with a close callback and optional next
 * and back callbacks. Open activates the page, moves topRoot down by the status-bar offset and
 * stores those callbacks. Close, Next and Back each run their callback at most once and then clear
 * it, so repeated presses do nothing until the page is opened again. Close deactivates the page
 * even when no callback is stored.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// デバッグメニューのページ
/// </summary>
public abstract class UIMenuDebugPageController : MonoBehaviour  {

    /// <summary>
    /// 最上段にあるオブジェクト。
    /// UIセーフティを考慮して，一律でUIオフセットを参照し，
    /// 上部を調節する。
    /// </summary>
    [SerializeField]
    private GameObject topRoot;

    // --------------------------------------- //
    // Private   
    // --------------------------------------- //

     private System.Action close;
     private System.Action next;
     private System.Action back;

    // --------------------------------------- //
    // Private   
    // --------------------------------------- //

     private void Start() {
        // 上部オブジェクトの位置をセーフティマージンを
        // 加味して調整
        RectTransform rectTransform 
            = topRoot.GetComponent<RectTransform>();
        
        // Shifts topRoot down by UIDeviceStatusBarHelper.Offset, and sets x to 0 whatever the
        // prefab position was.
        rectTransform.localPosition 
            =new Vector3(0f,-UIDeviceStatusBarHelper.Offset,0f);
    }

    /// <summary>
    /// ページを開く。
    /// </summary>
    /// <param name="_close">ページが閉じたとき、ウィンドウ側から呼ばれる</param>
    /// <param name="_next">「次へ」ボタンが押されたとき、ウィンドウ側から呼ばれる</param>
    /// <param name="_back">「前へ」ボタンが押されたとき、ウィンドウ側から呼ばれる</param>
     public  virtual void Open (System.Action _close, System.Action _next = null, System.Action _back = null){
        UnityUtility.Active(gameObject);

        // 派生クラスが独自の Start を持つ場合にも上部を調整する
        topRoot.GetComponent<RectTransform>().localPosition
            =new Vector3(0f,-UIDeviceStatusBarHelper.Offset,0f);

         close = _close;
         next = _next;
         back = _back;
     }

     /// <summary>
     /// 閉じる。
     /// </summary>
     public virtual void Close(){
        UnityUtility.Deactive(gameObject);

        // The callback is cleared after one call, so the window's CloseAllPage on an already
        // closed page does not run Finish again.
        if(close != null) {
            close();
            close = null;
        }
     }

    // ----------------------------------- //
    // UIボタンの通知  
    // ----------------------------------- //
     public virtual void Next() {
        // Next and back are cleared after use as well. When the window moves to another page, it
        // opens that page with fresh callbacks.
        if(next != null) {
            next();
            next = null;
        }
     }

     public virtual void Back() {
        if(back != null) {
            back();
            back = null;
        }
     }
}

/*
 * Owns the menu debug window's pages and its pause state. Show closes every page, pauses input and
 * game time, marks the window open, and opens the chosen page with three callbacks. Closing the
 * page calls Finish, which unpauses and clears the open flag. Next and back call Show with the
 * neighbouring index and do nothing past either end. UIMenuDebugController reads Opend to ignore
 * requests while a page is shown.
 */
using UnityEngine;

//============================================================================
/// <summary>
/// class:UIMenuDebugWindowController
/// </summary>
//============================================================================
public class UIMenuDebugWindowController : MonoBehaviour {
	//----------------------------------------------------------------------
    [SerializeField]
    UIMenuDebugPageController[] pages;

    private bool opend;


    //----------------------------------------------------------------------
    /// <summary>オープンフラグ</summary>
    public bool Opend { get{ return opend; } }


    //----------------------------------------------------------------------
	// @brief	Use this for initialization
	//----------------------------------------------------------------------
	void Start () 
	{
	}
	//----------------------------------------------------------------------
	// @brief	Update is called once per frame
	//----------------------------------------------------------------------
	void Update () 
	{
	}

	//----------------------------------------------------------------------
    /// <summary>Full Lock のオンオフ制御</summary>
    /// <param name="_on">オンにするかどうか</param>
	//----------------------------------------------------------------------
    void FullLock(bool _on)
    {
        // Pausing sets timeScale to 0, and resuming sets it to 1 rather than to any earlier value.
        if(_on){
            UITouchController.FullLock = true;
            Time.timeScale = 0;
        }
        else{
            UITouchController.FullLock = false;
            Time.timeScale = 1;
        }
    }

    void CloseAllPage(){
        foreach (UIMenuDebugPageController ctrl in pages)
        {
            if (ctrl != null)
            {
                ctrl.Close();
            }
        }
    }

    public void Show(int index){
        if (pages == null) { return; }
        // Order matters here. Closing the previous page runs its close callback, which calls
        // Finish and unlocks, so the lock and the open flag are set only after this.
        CloseAllPage();

        FullLock(true);

        opend = true;
        // index must lie within pages, since it is used directly.
        pages[index].Open(
            () => { // close
                Finish();
            },
            () => { // next
                // Example with 3 pages: next from index 2 stops because 3 <= 3, and back from
                // index 0 stops as well.
                if (pages.Length <= index + 1) { return; }
                Show(index + 1);
            },
            () => { // back
                if (index == 0) { return; }
                Show(index - 1);
            }
            );
    }

    void Finish()
    {
        FullLock(false);
        opend = false;
    }
}

/*
 * Runs the in-game debug window, opening one debug panel at a time. While a panel is open, all
 * touch input is blocked and game time is paused, and Finish undoes both when the panel closes.
 * Show opens a paged panel whose next and back callbacks call Show again with the neighbouring
 * index. Its close callback checks DebugManager modes to decide whether to hand off to the
 * item-placement panel, the field-object panel or the log before finishing. The other Show methods
 * close everything, lock, and open one panel with Finish as its close callback.
 */
using UnityEngine;


/// <summary>
/// ゲームデバッグウィンドウ管理
/// </summary>
public class UIGameDebugWindowController : MonoBehaviour
{
    [SerializeField] private UIGameDebugPageController[] pages;
    [SerializeField] private UIGameDebugUnitStatusController unitStatus;
    [SerializeField] private UIGameDebugSetItemController setItem;
    [SerializeField] private UIGameDebugSetFieldItemController setFieldObj;
    [SerializeField] private UIGameDebugSelectItemFromDBController setItemFromDB;
    [SerializeField] private UIGameDebugLogController log;
    [SerializeField] private UIGameDebugUnitAwakenController unitAwaken;
    /// <summary>開いている場合はTrue</summary>
    private bool opend = false;
    public bool Opend { get { return opend; } }

    // Use this for initialization
    void Start ()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {

    }

    /// <summary>
    /// With true, this blocks all touches and sets timeScale to 0. With false, it releases touch
    /// and restores timeScale from DebugManager.GameTimeScale rather than from a value saved when
    /// locking.
    /// </summary>
    private void FullLock(bool _on)
    {
        if(_on == true)
        {
            UITouchController.FullLock = true;
            if(Time.timeScale != 0)
            {
                Time.timeScale = 0;
            }
        }
        else
        {
            UITouchController.FullLock = false;
            Time.timeScale = DebugManager.Instance.GameTimeScale;
        }
    }
    /// <summary>
    /// 全てのページを閉じる
    /// </summary>
    private void CloseAllPage()
    {
        // Null entries in the array are skipped, so unassigned slots do no harm.
        foreach(UIGameDebugPageController page in this.pages)
        {
            if(page != null) page.Close();
        }
        if(this.unitStatus != null) this.unitStatus.Close();
        if(this.setItem != null) this.setItem.Close();
        if(this.setItemFromDB != null) this.setItemFromDB.Close();
        if(this.setFieldObj != null)this.setFieldObj.Close();
        if(this.log != null)this.log.Close();
    }
    /// <summary>
    /// 指定したページを表示
    /// </summary>
    /// <param name="index"></param>
    public void Show(int index)
    {
        if(this.pages == null)return;
        CloseAllPage();
        FullLock(true);
        opend = true;
        // On close, the SetItem and SetObj modes release the lock before opening their placement
        // panel, so the game runs during placement. Their mode is cleared and Finish runs only
        // when that panel closes. In Log mode, Finish runs right after opening the log, so the log
        // stays visible while the window counts as closed.
        this.pages[index].Open(
            _close: () =>{
                if(DebugManager.Instance.IsActive(DebugManager.GameMode.SetItem))
                {
                    FullLock(false);
                    this.setItem.Open(
                        () => {
                            DebugManager.Instance.OffActive(DebugManager.GameMode.SetItem);
                            this.Finish();
                        },
                        null, null);
                }
                else if(DebugManager.Instance.IsActive(DebugManager.GameMode.SetObj))
                {
                    FullLock(false);
                    this.setFieldObj.Open(
                        () => {
                            DebugManager.Instance.OffActive(DebugManager.GameMode.SetObj);
                            this.Finish();
                        },
                        null, null);
                }
                else if(DebugManager.Instance.IsActive(DebugManager.GameDisp.Log))
                {
                    this.log.Open(null, null, null);
                    this.Finish();
                }
                else
                {
                    this.Finish();
                }
            },
            _next: () => {
                // This stops at the last page. For example, with 3 pages at index 2, 3-1<=2 is
                // true, so next does nothing.
                if(pages.Length - 1<= index)return;
                Show(index + 1);
            },
            _back: () => {
                // This stops at the first page, so back never asks for index -1.
                if(index == 0)return;
                Show(index - 1);
            });
    }

    /// <summary>
    /// ユニットステータスを表示する
    /// </summary>
    public void ShowUnitStatus(UnitController _unit)
    {
        if(this.unitStatus == null) return;
        FullLock(true);
        CloseAllPage();
        opend = true;
        // Passing Finish as the close callback means the lock is released and Opend becomes false
        // only when the status panel closes.
        this.unitStatus.Open(_unit, Finish);
    }
    /// <summary>
    /// 武器・防具覚醒を表示
    /// </summary>
    /// <param name="_unit"></param>
    public void ShowUnitAwaken(UnitController _unit)
    {
        if(this.unitAwaken == null) return;
        FullLock(true);
        CloseAllPage();
        opend = true;
        this.unitAwaken.Open(_unit, Finish);
    }
    /// <summary>
    /// DBからアイテム選択表示
    /// </summary>
    /// <param name="col"></param>
    /// <param name="row"></param>
    public void ShowSetItemFromDB(int col, int row)
    {
        if(this.setItemFromDB == null) return;
        FullLock(true);
        CloseAllPage();
        opend = true;
        this.setItemFromDB.Open(col, row, Finish);
    }
    /// <summary>
    /// 終了
    /// </summary>
    private void Finish()
    {
        FullLock(false);
        opend = false;
    }
}

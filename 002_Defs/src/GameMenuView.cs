/*
 * Base for game menu panels: holds the showing flag that subclasses set in Show and Hide. Update
 * lets the Escape key, which is the Android back key, close the panel through Hide(0).
 */
using UnityEngine;

public abstract class GameMenuView : MonoBehaviour {

	protected bool showing = false;
	bool isTouchAndroidReturnKey = false;
	bool isAndroidReturnKeyLock = false;

	public abstract void Show(GameMenuViewController.GameMenuViewHandler m);
	public abstract void Hide(int index);

    #region ゲームメニュー閉じる制御

    #region AndroidReturnKey
    void LockAndroidReturnKey(float unlockTime = 0.3f)
    {
        isAndroidReturnKeyLock = true;
        Invoke("UnLockAndroidReturnKey", unlockTime);// 0.3秒後に関数「UnLockAndroidReturnKey」を呼びます。
    }

    void UnLockAndroidReturnKey()
    {
        isAndroidReturnKeyLock = false;
    }

    protected void Update()
    {
        // While a dialog is shown, Escape is ignored and the held flag is not updated.
        if (DialogManager.Instance.IsShowDialog)
        {
            return;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            // GetKey stays true while the key is held, so this flag limits the action to one close
            // per press.
            if (isTouchAndroidReturnKey)
            {
                return;
            }

            isTouchAndroidReturnKey = true;
            if (isAndroidReturnKeyLock)
            {
                return;
            }
            Hide(0);
            // For 0.3 seconds after a close, a new press only marks the key as held.
            LockAndroidReturnKey(0.3f);
        }
        else
        {
            isTouchAndroidReturnKey = false;
        }
    }
    #endregion
    #endregion

    #region ゲームメニューをを閉じることを制御

    // ゲームメニューを閉じる時にbool変数「showing」をfalseにする。
    // ゲームメニュー出す時と閉じる時に必ずbool変数「showing」を触るように制御
    void OnDisable()                
    {
        // Resets showing when the object is disabled, so a later Show is not ignored.
        showing = false;
    }
    #endregion
}

using UnityEngine;

/// <summary>
/// 表示物だけ違うが、リストによるまとめ系の
/// 共通スクロールウィンドウの挙動を決めます。
/// </summary>
public abstract class CoopCommonListDialogImpl
{
    //コントローラー
	protected CoopCommonListDialogController dialog;
    
	/// <summary>
	/// Closes the dialog on any button by default; override this to tell the buttons apart.
	/// </summary>
	public virtual void OnReceivedMessage(int index)
	{
		this.dialog.Hide(true);
	}
	
	/// <summary>
	/// Setup コントローラーに対して、設定する必要のある
	/// リストなどを設定していく
	/// </summary>
	public abstract void OnSetup();
	
	/// <summary>
	/// OnCreateItem は、ダイアログ初期化時に呼ばれる。
	/// </summary>
	public virtual void OnCreateItem()
	{
		
	}

    /// <summary>
    /// リストのセル用のオブジェクトからのメッセージ。
    /// </summary>
	public virtual void OnReceivedCellMessage(GameObject obj)
	{

	}

	//コントローラーの初期化時に実行。
	public void Initialize(CoopCommonListDialogController dialog_)
	{
		// dialog must be set before OnSetup, since OnSetup works through it.
		dialog = dialog_;
		OnSetup();
	}


    protected CoopCommonListDialogImpl()
	{
	}
	
}

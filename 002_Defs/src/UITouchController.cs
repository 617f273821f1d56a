/*
 * Base class for touch-driven UI. It decides whether input is accepted from a static FullLock
 * shared by all instances, the dialog and overlay state and GameManager's lock layer. It also
 * gives each instance a lock flag that can be released later through Invoke.
 */
using UnityEngine;
using System.Collections;

public abstract class UITouchController : MonoBehaviour {

	//ボタンのレイヤー
	public int layer = 0;
	public bool unLock = false;	//強制操作したい時用にアンロックするか

	//全KUIボタンストップ
	private static bool fullLock = false;
	
	public static bool FullLock{
		get{ return fullLock; }
		set{ fullLock = value; }
	}

	protected bool buttonDown = false;


	//
	protected bool IsTouchOK()
	{
		//フルロックだったらNO
		if(FullLock) return false;

		bool isOk = true;
		// Controls on the Dialog layer are blocked only by FullLock. Other controls are refused
		// while a dialog shows, while the overlay animates unless they sit on the Overlay layer,
		// or when layer is at or below LockLayer, e.g. layer 2 with LockLayer 2 is refused.
		if( !IsDialog){
			//ダイアログが出ていたらNO
			if( DialogManager.Instance.IsShowDialog) {
				isOk = false;
			}
			//自分がオーバレイではなくオーバレイのアニメーション中だったらNO
			if( !IsOverlay && OverlayManager.Instance.Playing){
				isOk = false;
			}
			//ボタンのレイヤーが最前面のレイヤー以下だったらNO
			if( layer <= GameManager.Instance.LockLayer){
				isOk = false;
			}
		} else {
		}
		return isOk;
	}

	//ダイアログ上に乗っているかどうか
	public bool IsDialog
	{
		get{
			return LayerMask.NameToLayer("Dialog") == gameObject.layer;
		}
	}
	
	//オーバレイ上に置いているかどうか
	public bool IsOverlay
	{
		get{
			return LayerMask.NameToLayer("Overlay") == gameObject.layer;
		}
	}

	public enum TypeSE{
		None,	//なし
		Ok,		//決定
		Cancel,	//キャンセル
		Auto,	//なんか色々
	}

	public TypeSE typeSe;

	//SE再生
	protected void PlayTypeSE()
	{
		// None and Auto play no sound.
		switch(typeSe){
		case TypeSE.Ok:
			SoundManager.Instance.PlayOK();
			break;
		case TypeSE.Cancel:
			SoundManager.Instance.PlayCancel();
			break;
		}
	}

	protected void PlayTypeSE(TypeSE type)
	{
		switch(type){
		case TypeSE.Ok:
			SoundManager.Instance.PlayOK();
			break;
		case TypeSE.Cancel:
			SoundManager.Instance.PlayCancel();
			break;
		}
	}


	//ロック時のアンロック出来ない不具合回避
	public bool IsLock{
		get{ return isLock; }
	}

	protected bool isLock	= false;

	//ロックするメソッドを用意
	public virtual void OnLock()
	{
		// With unLock set, OnLock and OnShortLock leave isLock unchanged, though OffLock still
		// clears it.
		if (unLock) return;	//強制的に動かせるようにする用

		isLock				= true;
	}

	//ロックを外すメソッドを用意
	public virtual void OffLock()
	{
		isLock				= false;
	}

	public void OnShortLock()
	{
		if (unLock) return;	//強制的に動かせるようにする用

		isLock				= true;
		Invoke("OffLock",0.2f);
	}

	//リザルトのメソッドをコピペで使う前提で
	public void OffLock(float delayTime)
	{
		Invoke("OffLock",delayTime);
	}


	#region import

	public float pressedWaitTime = 0.3f;

	/// <summary>
	/// Measures real time, so the wait ignores Time.timeScale. It yields once per frame and may end
	/// slightly after the given seconds.
	/// </summary>
	protected IEnumerator LocalWaitForSeconds(float seconds) {
		float t0 = Time.realtimeSinceStartup;
		float s = 0;
		while (s < seconds) {
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
	}
	
	
	protected void PlaySound(AudioClip source) {
		SoundManager.Instance.PlayOneShot(source);
	}
	
	#endregion
}

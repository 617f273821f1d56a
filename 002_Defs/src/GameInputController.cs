/*
 * Combines two input locks, the one on the GameMainController of the same GameObject and the one
 * on the GameGuiController found among its children, selected by GameInputType bit masks. Awake
 * must run before any call, because every method uses both references. Timed variants lock at once
 * and start a coroutine that calls OffLock with the same mask after the delay.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ゲームの入力状態の管理クラス
/// </summary>
public class GameInputController : MonoBehaviour {

    #region Variable
    // main
    private GameMainController main;
	// gui
	private GameGuiController gui;
	// ショートのときの固定時間
	public float shortLockTime = 0.3f;
	
	#endregion
	#region Public Method
	
	/// <summary>
	/// 入力ロック中か
	/// </summary>
	public bool IsLocked()
	{
		// True only when both parts are locked; a lock on only one part reports false here.
		return main.IsLocked && gui.IsLocked;
	}
	
	/// <summary>
	/// 入力ロック中か
	/// 個別確認
	/// </summary>
	public bool IsLocked(GameInputType type)
	{
		// With both bits set, both locks are required. A single bit checks that part alone, and a
		// mask with neither bit gives false.
		if( ( type & GameInputType.Main ) > 0 && 
		(type & GameInputType.Gui ) > 0 ) {
			return main.IsLocked && gui.IsLocked;
		}
		if( ( type & GameInputType.Main ) > 0 ) {
			return main.IsLocked;
		}
		if( ( type & GameInputType.Gui ) > 0 ) {
			return gui.IsLocked;
		}
		return false;
	}
#endregion

#region Unity Event

	void Awake() {
		main = gameObject.GetComponent<GameMainController>();
		gui = gameObject.GetComponentInChildren<GameGuiController>();
	}
#endregion
	
#region Lock Method
	
	/// <summary>
	/// ある一定時間だけ、ロックをかける
	/// </summary>
	public void OnShortLock()
	{
		OnShortLock( GameInputType.All );
	}
	/// <summary>
	/// ある一定時間だけ、ロックをかける（秒数指定）
	/// </summary>
	/// <param name="time"></param>
	public void OnShortLock( float time )
	{
		OnShortLock(GameInputType.All, time );
	}
	/// <summary>
	/// ある一定時間だけ、ロックをかける
	/// </summary>
	public void OnShortLock(GameInputType type)
	{
		if( ( type & GameInputType.Main ) > 0 ) {
			main.OnLock();
		}
		if( ( type & GameInputType.Gui ) > 0 ) {
			gui.OnLock();
		}
		// Unlocks after shortLockTime, which is 0.3 s unless changed on the component. The
		// coroutine runs on this component, so destroying or deactivating this GameObject before
		// then leaves the lock in place.
		StartCoroutine( OffLockAfterDelay( type, shortLockTime ) );
	}
	/// <summary>
	/// ある一定時間だけ、ロックをかける（秒数指定）
	/// </summary>
	/// <param name="time"></param>
	public void OnShortLock(GameInputType type, float time )
	{
		if( ( type & GameInputType.Main ) > 0 ) {
			main.OnLock();
		}
		if( ( type & GameInputType.Gui ) > 0 ){
			gui.OnLock();
		}
		StartCoroutine( OffLockAfterDelay( type, time ) );
	}

	public void OnLock() {
		OnLock( GameInputType.All );
	}
	/// <summary>タッチをロックする</summary>
	public void OnLock( GameInputType type )
	{
		if ( (type & GameInputType.Main) > 0 ){
			main.OnLock();
		}
		if ( (type & GameInputType.Gui) > 0 ){
			gui.OnLock();
		}
	}

	public void OffLock() {
		OffLock( GameInputType.All );
	}
	/// <summary>タッチのロックを解除する</summary>
	public void OffLock( GameInputType type )
	{
		if ( (type & GameInputType.Main) > 0 ){
			main.OffLock();
		}
		
		if ( (type & GameInputType.Gui) > 0 ){
			gui.OffLock();
		}
	}
	
	public void OffLock( float delayTime )
	{
		StartCoroutine( OffLockAfterDelay( GameInputType.All, delayTime ) );
	}
	/// <summary>指定した秒数後にタッチのロックを解除する</summary>
	public void OffLock( GameInputType type, float delayTime )
	{
		StartCoroutine( OffLockAfterDelay( type, delayTime ) );
	}
	
	/// <summary>指定した秒数後にタッチのロックを解除する</summary>
	private IEnumerator OffLockAfterDelay( GameInputType type, float delayTime )
	{
		// WaitForSeconds counts scaled time, so a Time.timeScale of zero holds the lock until time
		// resumes.
		yield return new WaitForSeconds( delayTime );
		OffLock( type );
	}
#endregion
}

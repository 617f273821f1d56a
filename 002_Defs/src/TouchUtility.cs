/*
 * Reports one pointer's press state and screen position. In the Unity editor it reads mouse button
 * 0; on a device it reads only the touch whose fingerId is 0. Nothing is cached, and each call
 * rescans Input.
 */
using UnityEngine;

/// <summary>
/// タッチ操作に関する共通の処理
/// </summary>
public static class TouchUtility
{
#region 操作系
	/// <summary>
	/// 新規でタッチを開始したかどうか
	/// </summary>
	/// <returns></returns>
	public static bool HasTouchStarted()
	{
		if (Application.isEditor)
		{
			return Input.GetMouseButtonDown(0);
		}
		
		// デバイスならタッチ
		int touchCount = Input.touchCount;
		if (touchCount == 0)
		{
			return false;
		}
		
		for (int i = 0; i < touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			// Only fingerId 0 is followed. If that finger is not among the current touches, the
			// loop ends and the default result is returned even while other fingers are down.
			if (t.fingerId == 0)
			{
				return (t.phase == TouchPhase.Began);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// タッチ中かどうか
	/// </summary>
	/// <returns></returns>
	public static bool IsTouching()
	{
		if (Application.isEditor)
		{
			return Input.GetMouseButton(0);
		}
		
		// デバイスならタッチ
		int touchCount = Input.touchCount;
		if (touchCount == 0)
		{
			return false;
		}
		
		for (int i = 0; i < touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			if (t.fingerId == 0)
			{
				return (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// タッチした位置(タッチ中じゃない時はVector3.zero)
	/// </summary>
	/// <returns></returns>
	public static Vector3 GetPosition()
	{
		if (Application.isEditor)
		{
			// In the editor the mouse position is returned whether or not a button is held, so
			// Vector3.zero only comes from the device path.
			return Input.mousePosition;
		}
		
		// デバイスならタッチ
		int touchCount = Input.touchCount;
		if (touchCount == 0)
		{
			return Vector3.zero;
		}
		
		for (int i = 0; i < touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			if (t.fingerId == 0)
			{
				return new Vector3(t.position.x, t.position.y);
			}
		}
		
		return Vector3.zero;
	}
#endregion // 操作系
}

/*
 * Extension methods that overwrite or offset single components of a Transform's local position and
 * local scale. Because localPosition and localScale return Vector3 structs by value, each per-axis
 * method copies the vector, changes the chosen components and assigns the whole vector back. The
 * other axes keep their values.
 */
using UnityEngine;

/// <summary>
/// Transformの拡張メソッド集
/// </summary>
public static class TransformExtension
{
	/// <summary>
	/// local座標を変更
	/// </summary>
	public static void SetLocalPosition(this Transform trans, Vector3 pos)
	{
		trans.localPosition = pos;
	}
	
	/// <summary>
	/// X座標のみ変更
	/// </summary>
	public static void SetLocalPositionX(this Transform trans, float posX)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localPosition;
		// Assigning trans.localPosition.x directly is rejected by the compiler, since the property
		// yields a copy; the write-back on the next line is what actually moves the transform.
		v.x = posX;
		trans.localPosition = v;
	}
	
	/// <summary>
	/// Y座標のみ変更
	/// </summary>
	public static void SetLocalPositionY(this Transform trans, float posY)
	{
		Vector3 v = trans.localPosition;
		v.y = posY;
		trans.localPosition = v;
	}
	
	/// <summary>
	/// Z座標のみ変更
	/// </summary>
	public static void SetLocalPositionZ(this Transform trans, float posZ)
	{
		Vector3 v = trans.localPosition;
		v.z = posZ;
		trans.localPosition = v;
	}
	
	/// <summary>
	/// X/Y座標のみ変更
	/// </summary>
	public static void SetLocalPositionXY(this Transform trans, float posX, float posY)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localPosition;
		v.x = posX;
		v.y = posY;
		trans.localPosition = v;
	}
	

	/// <summary>
	/// 今のlocal座標に加算
	/// </summary>
	public static void AddLocalPosition(this Transform trans, Vector3 pos)
	{
		// Adds all three axes at once; for example, (1,2,3) plus (0,5,0) gives (1,7,3).
		trans.localPosition += pos;
	}
	
	/// <summary>
	/// 今のlocal座標に、X座標を加算した座標を作成
	/// </summary>
	public static void AddLocalPositionX(this Transform trans, float posX)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localPosition;
		// Offsets rather than replaces: a local X of 2 with posX -0.5 ends at 1.5, with Y and Z
		// unchanged.
		v.x += posX;
		trans.localPosition = v;
	}
	
	/// <summary>
	/// 今のlocal座標に、Y座標を加算した座標を作成
	/// </summary>
	public static void AddLocalPositionY(this Transform trans, float posY)
	{
		Vector3 v = trans.localPosition;
		v.y += posY;
		trans.localPosition = v;
	}
	
	/// <summary>
	/// 今のlocal座標に、Z座標を加算した座標を作成
	/// </summary>
	public static void AddLocalPositionZ(this Transform trans, float posZ)
	{
		Vector3 v = trans.localPosition;
		v.z += posZ;
		trans.localPosition = v;
	}


	/// <summary>
	/// X座標のスケールを変更
	/// </summary>
	public static void SetLocalScaleX(this Transform trans, float scaleX)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localScale;
		v.x = scaleX;
		trans.localScale = v;
	}
	
	/// <summary>
	/// Y座標のスケールを変更
	/// </summary>
	public static void SetLocalScaleY(this Transform trans, float scaleY)
	{
		Vector3 v = trans.localScale;
		v.y = scaleY;
		trans.localScale = v;
	}
	
	/// <summary>
	/// Z座標のスケールを変更
	/// </summary>
	public static void SetLocalScaleZ(this Transform trans, float scaleZ)
	{
		Vector3 v = trans.localScale;
		v.z = scaleZ;
		trans.localScale = v;
	}
	
	/// <summary>
	/// X/Y座標のみ変更
	/// </summary>
	public static void SetLocalScaleXY(this Transform trans, float scaleX, float scaleY)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localScale;
		v.x = scaleX;
		v.y = scaleY;
		trans.localScale = v;
	}

	/// <summary>
	/// One-value overload that applies the same factor to X and Y. For example, 2 turns a scale of
	/// (1,1,1) into (2,2,1), and Z is left as it was.
	/// </summary>
	public static void SetLocalScaleXY(this Transform trans, float scaleXY)
	{
		// 変更があってもコードがシンプル
		Vector3 v = trans.localScale;
		v.x = scaleXY;
		v.y = scaleXY;
		trans.localScale = v;
	}
}

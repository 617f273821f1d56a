using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// 数学の汎用処理を集めたクラス
/// </summary>
public static class MathUtility {
	/// <summary>
	/// 同じ象限方向のベクトルか？を調べる
	/// </summary>
	/// <param name="v1">ベクトル１</param>
	/// <param name="v2">ベクトル２</param>
	/// <returns>同じ象限方向ならtrue、違うならfalse</returns>
	public static bool AreSameOrthant(Vector3 v1, Vector3 v2) {
		// x成分をチェック
		if (v1.x < 0) {
			// A zero component is compatible with any sign, in either vector.
			if (0 < v2.x) return false;
		} else if (0 < v1.x  &&  v2.x < 0) return false;

		// y成分をチェック
		if (v1.y < 0) {
			if (0 < v2.y) return false;
		} else if (0 < v1.y  &&  v2.y < 0) return  false;

		// z成分をチェック
		if (v1.z < 0) {
			if (0 < v2.z) return false;
		} else if (0 < v1.z  &&  v2.z < 0) return false;

		// Every axis had no strictly opposite signs, so the vectors share an octant or lie on its
		// boundary.
		return true;
	}
	
	/// <summary>
	/// 同じ象限方向のベクトルか？を調べる
	/// </summary>
	/// <param name="v1">ベクトル１</param>
	/// <param name="v2">ベクトル２</param>
	/// <returns>同じ象限方向ならtrue、違うならfalse</returns>
	public static bool AreSameOrthant(Vector2 v1, Vector2 v2) {
		// x成分をチェック
		if (v1.x < 0) {
			// A zero component matches either sign, so (0, 1) and (-3, 2) count as the same
			// quadrant.
			if (0 < v2.x) return false;
		} else if (0 < v1.x  &&  v2.x < 0) return false;

		// y成分をチェック
		if (v1.y < 0) {
			if (0 < v2.y) return false;
		} else if (0 < v1.y  &&  v2.y < 0) return  false;

		return true;
	}
}

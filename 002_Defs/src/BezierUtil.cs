/*
 * Evaluates a Bezier curve over any number of 2D control points in Bernstein form, weighting each
 * point by a binomial coefficient and powers of rate.
 */
using UnityEngine;

public static class BezierUtil
{
	/**
	 * @brief ベズィエ曲線取得
	*/
	public static Vector2 GetVec2(Vector2[] points, float rate)
	{
		int n = points.Length;
		float x = 0;
		float y = 0;
		for (int i = 0; i < n; i++)
		{
			float k = Mathf.Pow(rate, i);
			float k1 = Mathf.Pow(1 - rate, n - 1 - i);
			if (i == 0)
			{
				// 始点
				x += points[i].x * k1;
				y += points[i].y * k1;
			}
			else if (i == n - 1)
			{
				// 終点
				x += points[i].x * k;
				y += points[i].y * k;
			}
			else
			{
				// 中間の制御点
				x += points[i].x * Binomial(n - 1, i) * k * k1;
				y += points[i].y * Binomial(n - 1, i) * k * k1;
			}
		}
		return new Vector2(x, y);
	}

	/// <summary>
	/// Multiplicative form of n choose k; for n=3, k=1 it computes 1·3/1 = 3.
	/// </summary>
	private static float Binomial(int n, int k)
	{
		float r = 1;
		for (int j = 1; j <= k; j++)
		{
			r = r * (n - k + j) / j;
		}
		return r;
	}
}

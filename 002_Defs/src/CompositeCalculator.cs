/*
 * Static formulas for composition cost, badge cost and material experience.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class CompositeCalculator
{
	public static int CalcCost(int baseUnitLevel, int materialCount)
	{
		// Example: level 10 with 3 materials costs 3000.
		return baseUnitLevel * 100 * materialCount;
	}

	public static int CalcBadgeCost(int badgeLv)
	{
		return badgeLv * 1000;
	}

	public static int CalcMaterialExp(GameUtility.Attr baseAttr, GameUtility.Attr materialAttr, int exp)
	{
		// Example: exp 7 with the same attribute gives 8.
		if (baseAttr == materialAttr) {
			// 属性が同じだと1.2倍になる。小数点以下四捨五入
			return (int) (exp * 1.2f + 0.5f);
		}
		else {
			return exp;
		}
	}
}

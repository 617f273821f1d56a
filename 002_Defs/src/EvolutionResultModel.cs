/*
 * Serializable evolution response: vals carries the coin after evolution, an array of added units
 * and the jewel list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GET response from Evolution
/// </summary>
[System.Serializable]
public class WWWEvolutionResultModel : WWWModel
{
	public EvolutionResultModel vals;
}

[System.Serializable]
public class EvolutionResultModel
{
	public long coin;
	public AddUnitModel[] units;
	public List<JewelModel> jewels;
}

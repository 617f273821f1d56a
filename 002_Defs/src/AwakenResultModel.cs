/*
 * Serializable shapes of the awaken response, whose vals holds the resulting coin, added units and
 * jewel list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GET response from awaken
/// </summary>
[System.Serializable]
public class WWWAwakenResultModel : WWWModel
{
	public AwakenResultModel vals;
}

[System.Serializable]
public class AwakenResultModel
{
	public long coin;
	public AddUnitModel units;
	public List<JewelModel> jewels;
}

/*
 * Serialized reward entry pairing a point value with one bonus content.
 */
using System;

[Serializable]
public class MpEventMapMasterRewardModel
{
	public int point;

	public PurchaseBonusData content;
}

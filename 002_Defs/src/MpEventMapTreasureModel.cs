/*
 * Treasure entry; RequiredCp returns param1 only when cond_type is 1, and 0 otherwise.
 */
using System;

[Serializable]
public class MpEventMapTreasureModel
{
	public int id;

	public PurchaseBonusData[] content;

	public int cond_type;

	public int param1;

	public int RequiredCp
	{
		get
		{
			if (cond_type == 1)
			{
				return param1;
			}
			return 0;
		}
	}
}

/*
 * Purchase bonus record: bType 1 counts as monster, 2 as item; EndAt parses the endAt text through
 * GameUtility.ParseDate.
 */
using System;

/// <summary>
/// Purchase bonus model.
/// </summary>
public class PurchaseBonusModel {
	public int bType;
	public int bId;
	public int prm;
	public string endAt;
	public int limitCnt;

	public bool IsMonster {
		get { return bType == 1; }
	}
	
	public bool IsItem {
		get { return bType == 2; }
	}

	public DateTime EndAt {
		get { return GameUtility.ParseDate(endAt); }
	}
}

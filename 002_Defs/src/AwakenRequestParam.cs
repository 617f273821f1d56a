/*
 * Collects an awaken request: the base unit uid given at construction, plus material unit uids and
 * material jewel ids added one at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwakenRequestParam
{
	//-- Field --
	public int baseUid;
	public List<int> materialUids = new List<int>();
	public List<int> materialJewels = new List<int>();

	//-- Method --
	public AwakenRequestParam(int _baseUid)
	{
		baseUid = _baseUid;
	}
	public void AddMaterial(int matUid)
	{
		materialUids.Add(matUid);
	}
	public void AddMaterialJewel(int jid)
	{
		materialJewels.Add(jid);
	}
}

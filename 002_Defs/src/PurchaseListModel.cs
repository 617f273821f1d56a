/*
 * Serializable holder for three string arrays: shops, promos and packages.
 */
using System;

[Serializable]
public class PurchaseListModel
{

	public string[] shops;
	public string[] promos;
	public string[] packages;

}

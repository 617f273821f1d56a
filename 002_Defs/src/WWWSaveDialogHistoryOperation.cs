/*
 * Saves dialog history to saveDialogHistory. AddParam collects id and version pairs, and Routine
 * serialises them into a JSON array posted as "histories".
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WWWSaveDialogHistoryOperation : WWWOperation
{
	public WWWModel jsonData;

	private List<AssetBundleMasterModel> paramList = new List<AssetBundleMasterModel>();

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		string paramString = this.GetParamString();
		formWithCUS.AddField("histories", paramString);
		base.StartRequest("saveDialogHistory", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return (T)((object)null);
	}

	/// <summary>
	/// Each call adds another entry, so adding the same id twice sends it twice.
	/// </summary>
	public void AddParam(int id, int version)
	{
		AssetBundleMasterModel assetBundleMasterModel = new AssetBundleMasterModel();
		assetBundleMasterModel.aid = id;
		assetBundleMasterModel.ver = version;
		this.paramList.Add(assetBundleMasterModel);
	}

	/// <summary>
	/// Builds the JSON by hand. An empty list gives "[]", and the entries (3,7) and (5,2) give
	/// [{"id":3,"version":7},{"id":5,"version":2}].
	/// </summary>
	private string GetParamString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("[");
		for (int i = 0; i < this.paramList.Count; i++)
		{
			if (i != 0)
			{
				stringBuilder.Append(",");
			}
			AssetBundleMasterModel assetBundleMasterModel = this.paramList[i];
			// The braces are passed in as arguments because AppendFormat would read a literal "{"
			// in the format string as a placeholder.
			stringBuilder.AppendFormat("{0}\"id\":{1},\"version\":{2}{3}", new object[]
			{
				"{",
				assetBundleMasterModel.aid,
				assetBundleMasterModel.ver,
				"}"
			});
		}
		stringBuilder.Append("]");
		return stringBuilder.ToString();
	}
}

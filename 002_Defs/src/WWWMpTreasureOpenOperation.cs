/*
 * Opens a treasure on a map path. Build stores the path id and returns itself, and Routine sends
 * it; until Build runs, the id stays -1.
 */
using UnityEngine;
public class WWWMpTreasureOpenOperation : WWWOperationMp
{
	public WWWModel jsonData;

	private int mapPathId = -1;

	public WWWOperation Build(int map_path_id)
	{
		mapPathId = map_path_id;
		return this;
	}

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("map_path_id", mapPathId);

		StartRequest("mpTreasureOpen", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

}

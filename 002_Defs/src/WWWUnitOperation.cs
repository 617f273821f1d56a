/*
 * Fetches unit data from getUnitData using the CUS path. On a Normal reply, Decode also verifies
 * the checksum.
 */
using System.Text.RegularExpressions;

public class WWWUnitOperation : WWWOperation
{
	public WWWUnitModel jsonData;

	public override void Routine()
	{
		base.StartRequest("getUnitData", this.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWUnitModel>(json, false);
		// Only Normal replies are checked. The span from the first "[{" to the last "}]" must pass
		// ValidCsum against c, or the result becomes csumErr.
		if (this.jsonData.code == WWW_ERROR_CODE.Normal)
		{
			Match match = new Regex("\\[{.*}\\]", RegexOptions.IgnoreCase).Match(json);
			if (!WWWOperation.ValidCsum(match.Value, this.jsonData.c))
			{
				return WWW_ERROR_CODE.csumErr;
			}
		}
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}

/*
 * Builds a URL from GetCUS() and the requested time, sends it as "getUserRTData", and decodes the
 * JSON reply into WWWUserRTDataModel. SetParams must be called before Routine.
 */
using UnityEngine;
using System.Text;

public class WWWUserRTDataOperation : WWWOperation
{
    private StringBuilder url = new StringBuilder(512);
    private UserRTDataRequestParams parameters = null;
    public WWWUserRTDataModel jsonData = null;

    public WWWUserRTDataOperation()
    {
    }

    public override void Routine()
    {
        // Empties the reused builder so that repeated Routine calls do not append to the previous
        // URL.
        url.Length = 0;
        url.Append(GetCUS());
        url.Append("/");
        url.Append(GameUtility.ParseDate(parameters.time));

        StartRequest("getUserRTData", url.ToString());
    }

    protected override WWW_ERROR_CODE Decode(string json)
    {
        jsonData = JSONSerializer.Deserialize<WWWUserRTDataModel>(json, false);
        return jsonData.code;
    }

    public override T GetVals<T>()
    {
        return jsonData.vals as T;  
    }

    public void SetParams(UserRTDataRequestParams parameters_)
    {
        parameters = parameters_;
    }
}

/*
 * Base for Mp web operations. GetFormWithCUS builds a new form each call, filling client version,
 * uid, sid and event_id from singletons at that moment.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class WWWOperationMp : WWWOperation
{
	static readonly string TAG = "WWWOperationMp";

	protected WWWOperationMp(): base()
	{
    }

	protected WWWForm GetFormWithCUS()
	{
		WWWForm form = new WWWForm();
		form.AddField("cv", BuildManager.Instance.ClientVersion);
		form.AddField("uid", WWWManager.Instance.Uid);
		form.AddField("sid", WWWManager.Instance.Sid);
		form.AddField("event_id", MpManager.Instance.event_id);

		return form;
	}

}

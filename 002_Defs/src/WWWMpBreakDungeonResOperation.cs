/*
 * Sends an mpDungeonRestart request. Build copies ResumeHash from GamePlayManager, and Routine
 * pauses MpManager's time counts before posting that hash. The reply uses the same
 * WWWMpBreakDungeonResponse as the break request.
 */
using UnityEngine;

public class WWWMpBreakDungeonResOperation : WWWOperationMp
{
    public WWWMpBreakDungeonResponse jsonData;

    private string hash;   //再開処理の時専用

    public WWWMpBreakDungeonResOperation()
    {
    }

    // **********************************************
    // Public Method
    // **********************************************
    public WWWOperation Build()
    {
        // Build must run before Routine, or hash is still null when the form is filled.
        this.hash = GamePlayManager.Instance.ResumeHash;

        return this;
    }

    public override void Routine()
    {
        MpManager.Instance.PauseTimeCounts(true, true);
        WWWForm form = this.GetFormWithCUS();
        form.AddField("hash", hash);
        this.StartRequest("mpDungeonRestart", form);

        return;
    }

    // オーバーライド
    protected override WWW_ERROR_CODE Decode(string json)
    {
        this.jsonData = JSONSerializer.Deserialize<WWWMpBreakDungeonResponse>(json, false);

        return this.jsonData.code;
    }

    public override T GetVals<T>()
    {
        return this.jsonData.vals as T;
    }
}

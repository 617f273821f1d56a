/// <summary>
/// Sends the "receiveRouletteBonus" request with the form from GetFormWithCUS. On reply, it
/// deserializes the JSON into jsonData and returns that data's code as the result.
/// </summary>
public class WWWReceiveRouletteBonusOperation : WWWOperation {
  public WWWModel jsonData = null;

  /// <summary>
  /// JSONデータ送信準備
  /// </summary>
  public override void Routine() {
    var form = GetFormWithCUS();

    StartRequest("receiveRouletteBonus", form);
  }

  /// <summary>
  /// JSONデコード
  /// </summary>
  /// <param name="json">JSON</param>
  protected override WWW_ERROR_CODE Decode(string json) {
    jsonData = JSONSerializer.Deserialize<WWWModel>(json);

    return jsonData.code;
  }
}

/*
 * Shows the pre-battle attribute explanation one page at a time. Start shows the first page. Each
 * press goes through ReceiveMessage, which moves the shared counter to the next page. A press on
 * the last page hands control to ReceivedMessage instead. The button reads NEXT until the final
 * page, where it reads OK.
 */
using UnityEngine;

/// <summary>
/// バトル開始前の属性説明ダイアログです。
/// </summary>
public class ExplainAttrDialogController : UIDialogViewController {
  public GameObject btnObj;
  private tk2dTextMesh btnText;
  public GameObject explainObj;
  private tk2dTextMesh explainText;

  private int receiveCnt = 0;

  /// <summary>
  /// 一ページずつ出す説明（属性のチュートリアルの文）
  /// </summary>
  private static readonly string[] ExplainPages = { StringUtility.Tutorial.TUTORIAL_ATTR_EXPLAIN1 };

  [SerializeField]
  private TextLabel textLabel;

  private void Awake() {
    btnText = btnObj.GetComponent<tk2dTextMesh>();
    explainText = explainObj.GetComponent<tk2dTextMesh>();
  }

  protected override void Start() {
    explainText.text = ExplainPages[receiveCnt];
    explainText.Commit();
    // With the single page in ExplainPages, receiveCnt + 1 equals Length at once, so the button
    // starts as OK.
    btnText.text = (receiveCnt + 1 == ExplainPages.Length) ? StringUtility.OK : StringUtility.NEXT;
    btnText.Commit();
    base.Start();

    textLabel.Setup();
  }

  /// <summary>
  /// ボタンが押されたときのリアクション
  /// </summary>
  /// <param name="index">押されたインデックス番号</param>
  private void ReceiveMessage(int index) {
    receiveCnt++;
    // The counter is raised first, so reaching Length means the last page was already on screen
    // when the button was pressed.
    if (ExplainPages.Length == receiveCnt) {
      ReceivedMessage(index);
    } else {
      explainText.text = ExplainPages[receiveCnt];
      explainText.Commit();
      // The label switches to OK one page early, so the next press is the one that finishes the
      // dialog.
      if (receiveCnt + 1 == ExplainPages.Length) {
        btnText.text = StringUtility.OK;
        btnText.Commit();
      }
    }
  }

  [System.Serializable]
  class TextLabel {
    public tk2dTextMesh titleLabel;

    public void Setup() {
      UnityUtility.SetText(titleLabel, StringUtility.Dialogs.ExplainAttrDialog.TITLE_LABEL);
    }
  }
}

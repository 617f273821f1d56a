/*
 * A dialog that shows the player's id. Start fills the fixed labels through TextLabel.Setup, and
 * Setup(userId) writes the grouped, encoded id into the label. ReceivedMessage copies that label
 * to the clipboard for one button index before passing every message on to the base dialog. Awake
 * resolves the label component, so it has to run before Setup.
 */
using System;

using UnityEngine;
using Ext;

//############################################################################################
//
/// UserIdダイアログコントローラクラス
///
//
//############################################################################################

public class UserIdDialogController : UIDialogViewController 
{
  // ======================================
  // 定数定義
  // ======================================

  private const string TAG = "UserIdDialogController";

  public GameObject userIdLabelObj;// UserIdLabel
  private tk2dTextMesh userIdLabel;

  public GameObject[] buttonObjs;
  public GameObject buttonLabelObj;

  /// <summary>
  /// Serializable so the four text meshes can be assigned in the inspector.
  /// </summary>
  [Serializable]
  private class TextLabel
  {
    [SerializeField]
    public tk2dTextMesh title;
    [SerializeField]
    public tk2dTextMesh explain;
    [SerializeField]
    public tk2dTextMesh buttonYes;
    [SerializeField]
    public tk2dTextMesh buttonNo;

    public void Setup()
    {
      UnityUtility.SetText(title, StringUtility.Dialogs.UserIdDialog.TITLE); 
      UnityUtility.SetText(explain, StringUtility.Dialogs.UserIdDialog.EXPLAIN); 
      UnityUtility.SetText(buttonYes, StringUtility.Dialogs.UserIdDialog.BUTTON_COPY); 
      UnityUtility.SetText(buttonNo, StringUtility.BACK); 
    }
  }

  [SerializeField]
  private TextLabel textLabel;

  // ======================================
  // 変数定義
  // ======================================

  // ======================================
  // MonoBehaviour参照の関数定義
  // ======================================

  //------------------------------
  // 起動状態の遷移によってコールされる
  // （オブジェクトが非アクティブになったらコールされる）
  //------------------------------
  void OnDisable()
  {
  }

  //------------------------------
  // 起動状態の遷移によってコールされる
  // （オブジェクトがアクティブになったらコールされる）
  //------------------------------
  void OnEnable()
  {
  }

  //------------------------------
  // このクラスのインスタンスが破棄されたらコールされる
  //------------------------------
  void OnDestroy()
  {
  }

  // ======================================
  // protected member methods.
  // ======================================

  //------------------------------
  // Awake
  //------------------------------
  void Awake()
  {
    // GameObjectを取得する
    this.userIdLabel = this.userIdLabelObj.GetComponent<tk2dTextMesh>();
  }

  //------------------------------
  // Use this for initialization
  //------------------------------
  protected override void Start()
  {
    base.Start();

    this.textLabel.Setup();
  }

  //------------------------------
  // UserIdを設定する
  //------------------------------
  public void Setup(int userId)
  {
    // D9 zero-pads the encoded id to nine digits; an encoded value of 12345 becomes "000012345".
    var userIdString = string.Format("{0:D9}", GameUtility.UserIdEncode(userId));
    // The comma at 6 is inserted first so that position 3 still refers to the original digits:
    // "000012345" becomes "000012,345" and then "000,012,345".
    userIdString = userIdString.Insert(6, ",");
    userIdString = userIdString.Insert(3, ",");
    userIdLabel.text = userIdString;
    userIdLabel.Commit();
  }

  //------------------------------
  // オブジェクトが押された時にコールされます。（登録された側が送信）
  // @param index: ui_messageに登録された識別子 0:yes, 1:no
  //------------------------------
  public override void ReceivedMessage(int index)
  {
    // The copy happens on message index 1.
    if (index == 1)
    {
      // Nothing is copied while the label is empty, for example before Setup has run.
      if (!string.IsNullOrEmpty(this.userIdLabel.text))
      {
        GameUtility.CopyToClipBoard(this.userIdLabel.text);
      }
    }

    // Every index reaches the base handler, so the dialog responds whether or not anything was
    // copied.
    base.ReceivedMessage(index);
  }
}

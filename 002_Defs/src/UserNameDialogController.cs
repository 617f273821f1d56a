/*
 * A dialog for entering a user name. Awake resolves the label, button and input components from
 * the assigned objects. Setup and SetupRegist fill the texts, disable the yes button and subscribe
 * so that the input opens once the dialog has been shown; SetupRegist also shows a second
 * explanation and a single centred yes button. OnSubmit trims the entered text, stores it and
 * enables yes only for a non-empty name. On index 0, whenSubmit is deferred until the dialog is
 * fully hidden; on any other index the input is closed, and both go to the base dialog.
 */
using UnityEngine;
using Ext;



//############################################################################################
//
/// ユーザー名入力ダイアログコントローラクラス
///
//
//############################################################################################

public class UserNameDialogController : UIDialogViewController 
{
    // ======================================
    // 定数定義
    // ======================================

    private const string TAG = "UserNameDialogController";

    public GameObject titleLabelObj;
    private UIShadowTextController titleLabel;// TitleLabel

    public GameObject explainLabelObj;
    private tk2dTextMesh explainLabel;// ExplainLabel

    public GameObject explainLabel2Obj;
    private tk2dTextMesh explainLabel2;

    public GameObject yesLabelObj;
    private tk2dTextMesh yesLabel;// Button/Yes/Label
    public GameObject yesButtonObj;
    private tk2dUIButton yesButton;

    public GameObject noLabelObj;
    private tk2dTextMesh noLabel;// Button/No/Label
    public GameObject noButtonObj;

    public GameObject inputLabelObj;// InputLabel
    private UITextLabel inputLabel;

    /// <summary>
    /// Assigned by either setup method and called with the stored name after a yes.
    /// </summary>
    public System.Action<string> whenSubmit;

    // ======================================
    // 変数定義
    // ======================================

    private string userName = string.Empty; 

    //######################################
    // MonoBehaviour参照の関数定義
    //######################################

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
    // このクラスのインスタンスが破棄されたらコールされる    //------------------------------
    void OnDestroy()
    {
    }

    // ======================================
    // protected member methods.
    // ======================================

    void Awake()
    {
        // GameObjectを取得する
        titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
        // All of these are resolved here, so Awake must run before Setup or SetupRegist.
        explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
        explainLabel2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
        yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        yesButton = yesButtonObj.GetComponent<tk2dUIButton>();
        noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
        inputLabel = inputLabelObj.GetComponent<UITextLabel>();
    }

    //------------------------------
    // Use this for initialization
    //------------------------------
    protected override void Start()
    {
        base.Start();
    }

    //------------------------------
    // 設定
    //------------------------------
    public void Setup(
        string title, 
        string explain, 
        string yesLabel_, 
        string noLabel_, 
        Camera viewCamera,
        System.Action<string> _whenSubmit)
    {
        this.titleLabel.Text = title;
        this.explainLabel.text = explain;
        this.explainLabel.Commit();
        this.explainLabel2.text = string.Empty;
        this.explainLabel2.Commit();
        this.yesLabel.text = yesLabel_;
        this.yesLabel.Commit();
        this.noLabel.text = noLabel_;
        this.noLabel.Commit();
        this.inputLabel.viewCamera = viewCamera;
        this.whenSubmit = _whenSubmit;

        // Yes stays disabled until OnSubmit receives a non-empty name.
        this.yesButton.Disable = true;

        // Each call adds one more handler with +=, and each handler opens the input when the
        // dialog is shown.
        this.ShowedEvent += source =>
        {
            this.inputLabel.Open();
        };

        // Assigned rather than added; reopening the input disables yes again, so the name has to
        // be submitted again.
        this.inputLabel.onOpen = () =>
        {
            this.yesButton.Disable = true;
        };
    }

    //------------------------------
    // 設定
    //------------------------------
    public void SetupRegist(
        string title, 
        string explain,
        string explain2, 
        string yesLabel_, 
        Camera viewCamera,
        System.Action<string> _whenSubmit)
    {
        this.titleLabel.Text = title;
        this.explainLabel.text = explain;
        this.explainLabel.Commit();
        this.explainLabel2.text = explain2;
        this.explainLabel2.Commit();
        this.yesLabel.text = yesLabel_;
        this.yesLabel.Commit();

        {
            // Centres the yes button and hides no, leaving a single button; Setup does not make no
            // visible again.
            var pos = this.yesButtonObj.transform.localPosition;
            pos.x = 0;
            this.yesButtonObj.transform.localPosition = pos;
            this.noButtonObj.transform.gameObject.SetActive(false);
        }

        this.inputLabel.viewCamera = viewCamera;
        this.whenSubmit = _whenSubmit;

        this.yesButton.Disable = true;

        this.ShowedEvent += source =>
        {
            this.inputLabel.Open();
        };

        this.inputLabel.onOpen = () =>
        {
            this.yesButton.Disable = true;
        };
    }

    //------------------------------
    // オブジェクトが押された時にコールされます。（登録された側が送信）
    // @param index: ui_messageに登録された識別子 0:yes, 1:no
    //------------------------------
    public override void ReceivedMessage(int index)
    {
        // YESならダイアログ開いてる途中で処理する
        if (index == 0)
        {
            // ダイアログが完全に閉じた時に呼ばれる
            this.HidEvent += source =>
            {
                // userName is read when the dialog finishes hiding, not at the moment yes was
                // pressed.
                this.whenSubmit(userName);
            };
        }
        else
        {
            // Any index other than yes closes the text input.
            inputLabel.Close();
        }

        // The base dialog handles the message for both branches.
        base.ReceivedMessage(index);
    }

    //------------------------------
    // テキストボックスのメッセージ
    // @param index: 0:Submit, 1:ValueChange
    //-----------------------------
    private void TextBoxMessage(int index)
    {
        // 未使用
    }

    //------------------------------
    // 入力確定時
    //------------------------------
    private void OnSubmit(string text)
    {
        userName = GameUtility.TrimString(text);
        // The input shows the trimmed text, so the displayed name matches what will be submitted.
        inputLabel.Text = userName;
        // An empty result disables yes, so an empty name cannot be confirmed.
        if (string.IsNullOrEmpty(userName))
        {
            yesButton.Disable = true;
        }
        else
        {
            yesButton.Disable = false;
        }
    }
}

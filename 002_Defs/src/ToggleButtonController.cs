/*
 * Makes a tk2dUIButton act as an on/off toggle that swaps its label text and position. Awake
 * points the button's on and off messages at TriggerOn and TriggerOff on this object. Those
 * methods update the look through SetButton and then run the callbacks stored by Setup. SetButton
 * alone changes only the appearance, so Setup and outside callers can set a state without firing
 * whenOn or whenOff.
 */
using UnityEngine;

/// <summary>
/// テキストが切り替わるだけのトグルボタンコントローラ
/// </summary>
[RequireComponent(typeof(tk2dUIButton))]
public class ToggleButtonController : MonoBehaviour 
{
    /// <summary>
    /// ボタンコンポーネント
    /// </summary>
    private tk2dUIButton button;

    /// <summary>
    /// テキスト付けられているオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject buttonLabelObj;

    /// <summary>
    /// テキスト
    /// </summary>
    private UIShadowTextController buttonLabel;

    /// <summary>
    /// ONになった時のテキスト
    /// </summary>
    private string onText;

    /// <summary>
    /// OFFになった時のテキスト
    /// </summary>
    private string offText;

    /// <summary>
    /// ONになった時に実行するアクション
    /// </summary>
    private System.Action whenOn;

    /// <summary>
    /// OFFになった時に実行するアクション
    /// </summary>
    private System.Action whenOff;
	
    /// <summary>
    /// ボタンが押されている状態かどうか
    /// </summary>
    public bool Pressed
    {
        // This reads the cached tk2dUIButton, so it is only valid after Awake.
        get { return this.button.Pressed; }
    }

    /// <summary>
    /// ボタンの初期設定
    /// </summary>
    /// <param name="pressed">ONかOFFか</param>
    /// <param name="onText_">ONになった時のテキスト</param>
    /// <param name="offText_">OFFになった時のテキスト</param>
    /// <param name="whenOn_">ONになった時に実行するアクション</param>
    /// <param name="whenOff_">OFFになった時に実行するアクション</param>
    public void Setup(bool pressed, string onText_, string offText_, System.Action whenOn_, System.Action whenOff_)
    {
        this.onText = onText_;
        this.offText = offText_;
        this.whenOn = whenOn_;
        this.whenOff = whenOff_;

        // Setup runs SetButton directly rather than TriggerOn or TriggerOff, so applying the
        // initial state never fires the callbacks.
        this.SetButton(pressed);
    }

    /// <summary>
    /// ボタンの見た目を引数に基づき設定しなおす
    /// </summary>
    /// <param name="pressed">ONかOFFか</param>
    public void SetButton(bool pressed)
    {
        if (pressed)
        {
            // In the on state the label sits at x -24; in the off state it sits at x 16. Both use
            // z -1.
            this.button.On();
            this.buttonLabel.Text = this.onText;
            this.buttonLabelObj.transform.localPosition = new Vector3(-24.0f, 0.0f, -1.0f);
        }
        else
        {
            this.button.Off();
            this.buttonLabel.Text = this.offText;
            this.buttonLabelObj.transform.localPosition = new Vector3(16.0f, 0.0f, -1.0f);
        }
    }

    /// <summary>
    /// ボタンコンポーネントの取得
    /// </summary>
    private void Awake()
    {
        this.button = GetComponent<tk2dUIButton>();
        // The button delivers its messages by method name to this object, so renaming TriggerOn or
        // TriggerOff would stop the toggle callbacks from running.
        this.button.targetObject = this.gameObject;
        this.button.onMessage = "TriggerOn";
        this.button.offMessage = "TriggerOff";
        this.buttonLabel = this.buttonLabelObj.GetComponent<UIShadowTextController>();
    }

    /// <summary>
    /// ONになった時に呼ばれるメソッド
    /// </summary>
    private void TriggerOn()
    {
        // The appearance is updated before the callback runs, so whenOn sees the button already
        // showing the on text.
        this.SetButton(true);

        if (null != this.whenOn)
        {
            this.whenOn();
        }
    }

    /// <summary>
    /// OFFになった時に呼ばれるメソッド
    /// </summary>
    private void TriggerOff()
    {
        this.SetButton(false);

        // A null callback is allowed and skipped; Setup may be given null for either action.
        if (null != this.whenOff)
        {
            this.whenOff();
        }
    }
}

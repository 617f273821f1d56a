/*
 * Combines a Toggle, a Slider and a Text, and forwards user changes to a target object. It does
 * this by calling SendMessage with the configured method name and passing this controller. Setting
 * IsOn or Value from code raises isSkipSendMessage around the assignment, which suppresses
 * forwarding for those changes.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// スライダーの管理を行う
///  スライダー、トグルボタン、テキストが表示される
/// </summary>
public class UISliderController : MonoBehaviour
{
    #region <<inspector>>
    [SerializeField] private Toggle toggle;
    [SerializeField] private Slider slider;
    [SerializeField] private Text text;
    [SerializeField] private GameObject target;
    [SerializeField] private string onChangeMessage;
    #endregion <<inspector>>

    private bool isSkipSendMessage = false;

    // Use this for initialization
    void Start ()
    {
		
	}

    public bool IsOn
    {
        get
        {
            // Without a toggle, the control counts as always on.
            if(this.toggle == null)return true;
            return this.toggle.isOn;
        }
        set
        {
            if(this.toggle == null)return;
            // If the toggle's change event calls ReceiveToggleChangeMessage during this
            // assignment, the flag makes SendMessage return without notifying the target.
            isSkipSendMessage = true;
            this.toggle.isOn = value;
            isSkipSendMessage = false;
        }
    }
    public float Value
    {
        get
        {
            if(this.slider == null) return 0;
            return this.slider.value;
        }
        set
        {
            if(this.slider == null) return;
            isSkipSendMessage = true;
            // The value is clamped to the slider range. For example, with a range of 0–10, setting
            // 12 stores 10 and setting -1 stores 0.
            if(value > slider.maxValue)slider.value = slider.maxValue;
            else if(value < slider.minValue)slider.value = slider.minValue;
            else slider.value = value;
            SetText();
            isSkipSendMessage = false;
        }
    }
    // Update is called once per frame
    void Update ()
    {
        
    }
    /// <summary>
    /// Toggleから受け取るメッセージ
    /// </summary>
    public void ReceiveToggleChangeMessage()
    {
        
        this.SendMessage();
    }
    /// <summary>
    /// Sliderから受け取るメッセージ
    /// </summary>
    public void ReceiveSliderChangeMessage()
    {
        this.SendMessage();
        SetText();
    }
    /// <summary>
    /// テキスト設定
    /// </summary>
    private void SetText()
    {
        // With whole numbers, the value is cast to int, so 3 shows as "3".
        this.text.text = this.slider.wholeNumbers ? ((int)this.slider.value).ToString() : this.slider.value.ToString();
    }
    private void SendMessage()
    {
        if(isSkipSendMessage) return;
        if(this.target == null || string.IsNullOrEmpty(this.onChangeMessage)) return;
        this.target.SendMessage(this.onChangeMessage, this);
    }

}

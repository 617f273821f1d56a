/// <summary>
/// Holds a button's label, background colour and disabled flag, which starts false. backButton and
/// decisionButton build a fresh red back or green decision description on each access, so changing
/// one leaves later ones unaffected.
/// </summary>
public class UIButtonDescription
{
    public string label;
    public Defs.Button.BgColors bgColor;
    public bool disabled;

    public UIButtonDescription(string label_, Defs.Button.BgColors bgColor_)
    {
        label = label_;
        bgColor = bgColor_;
    }

    /// <summary> ゲーム共通戻るボタン定義 </summary>
    public static UIButtonDescription backButton { get { return new UIButtonDescription(StringUtility.BACK, Defs.Button.BgColors.Red); }}

    /// <summary> ゲーム共通決定ボタン定義 </summary>
    public static UIButtonDescription decisionButton { get { return new UIButtonDescription(StringUtility.DECISION, Defs.Button.BgColors.Green); } }
}

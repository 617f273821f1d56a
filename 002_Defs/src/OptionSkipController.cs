/// <summary>
/// Skip option toggle: Start sets the child button on or off from the saved skip flag and sets its
/// label, and Save writes the button's pressed state back.
/// </summary>
public class OptionSkipController : CommonOptionItemController, IOptionItem
{
    tk2dUIButton btn;

    void Start ()
    {
        var sm = SaveManager.Instance;
        btn = gameObject.GetComponentInChildren<tk2dUIButton>();

        if (sm.LoadSkip())
            btn.On();
        else
            btn.Off();

        SetLabel(StringUtility.Dialogs.SystemOptionDialog.SKIP);
    }

    private void OnSkip (int index)
    {
    }

    private void OffSkip(int index)
    {
    }

    public void Save()
    {
        SaveManager.Instance.SaveSkip(btn.Pressed);
    }
}

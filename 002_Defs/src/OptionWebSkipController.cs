/// <summary>
/// Web skip option toggle: Start sets the child button from the saved web skip flag and labels it,
/// and Save writes the pressed state back.
/// </summary>
public class OptionWebSkipController : CommonOptionItemController, IOptionItem
{
    tk2dUIButton btn;

    void Start ()
    {
        var sm = SaveManager.Instance;
        btn = gameObject.GetComponentInChildren<tk2dUIButton>();

        if (sm.LoadWebSkip())
            btn.On();
        else
            btn.Off();

        SetLabel(StringUtility.Dialogs.SystemOptionDialog.WEBSKIP);
    }

    private void OnSkip (int index)
    {
    }

    private void OffSkip(int index)
    {
    }

    public void Save()
    {
        SaveManager.Instance.SaveWebSkip(btn.Pressed);
    }
}

/// <summary>
/// Weather option toggle: Start sets the child button from the saved weather flag and labels it,
/// and Save writes the button's pressed state back.
/// </summary>
public class OptionWeatherController : CommonOptionItemController, IOptionItem
{
    tk2dUIButton btn;

    public void Save()
    {
        SaveManager.Instance.SaveWeather( btn.Pressed );
    }

    void Start()
    {
        btn = gameObject.GetComponentInChildren<tk2dUIButton>();

        var sm = SaveManager.Instance;

        if (sm.LoadWeather())
            btn.On();
        else
            btn.Off();

        SetLabel(StringUtility.Dialogs.CoopOptionDialog.WEATHER);
    }

    void TriggerOn(int index)
    {
    }

    void TriggerOff(int index)
    {
    }
}

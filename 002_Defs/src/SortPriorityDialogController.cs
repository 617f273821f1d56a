// ソート優先度設定
public class SortPriorityDialogController : UIDialogViewController
{
	private const string TAG = "SortPreferenceDialogController";
	
	/// <summary>
	/// ReceivedMessage treats 0 as cancel and every other index as apply; ButtonIndexApply is never
	/// compared.
	/// </summary>
	private const int ButtonIndexCancel = 0;
	private const int ButtonIndexApply  = 1;
	
	private CommonDialogButtonController cancelButton;
	private CommonDialogButtonController applyButton;

	private ToggleButtonController       lvMaxButton;
    private ToggleButtonController       awakenButton;

	private SortModel sort;

	public void Setup(SortUtility.SortPlace sortPlace)
	{
		// Must run after Awake, which finds the toggles. Both callbacks of each toggle go to
		// OnButtonChanged.
		sort = MenuManager.Instance.GetSort(sortPlace);
		
        lvMaxButton.Setup(sort.IsLvMax, StringUtility.NUMBER_MAX, "1", OnButtonChanged, OnButtonChanged);
		awakenButton.Setup(sort.IsAwaken, StringUtility.Dialogs.SortPriorityDialog.Awaken, StringUtility.Dialogs.SortPriorityDialog.AwakenDash, OnButtonChanged, OnButtonChanged);
		
		cancelButton.SetLabel(StringUtility.BACK);
		applyButton.SetLabel(StringUtility.DECISION);
        // Apply starts disabled because the toggles begin at the model's values.
        applyButton.Disable = true;
	}


	// メッセージを受け取る
	public override void ReceivedMessage(int index)
	{
		// Cancel writes nothing. Any other index copies the toggles into the model and persists
		// them before the base class handles the message.
		if (index == ButtonIndexCancel)
		{
		}
		else
		{
			// 適用ボタン
			Save();
		}
		
		base.ReceivedMessage(index);
	}

	private void Awake()
	{
		cancelButton = transform.Find("Anchor/BottomAnchor/ButtonCancel").GetComponent<CommonDialogButtonController>();
		applyButton  = transform.Find("Anchor/BottomAnchor/ButtonApply" ).GetComponent<CommonDialogButtonController>();
		lvMaxButton  = transform.Find("Anchor/TopAnchor/Priority/LvMax/Toggle" ).GetComponent<ToggleButtonController>();
		awakenButton = transform.Find("Anchor/TopAnchor/Priority/Awaken/Toggle").GetComponent<ToggleButtonController>();
	}

	private void Save()
	{
		sort.IsLvMax = lvMaxButton.Pressed;
		sort.IsAwaken = awakenButton.Pressed;
		sort.SavePreference();
	}

	private void OnButtonChanged()
	{
		// Enabled only when at least one toggle differs from the model's stored value.
		applyButton.Disable = (sort.IsLvMax == lvMaxButton.Pressed) && (sort.IsAwaken == awakenButton.Pressed);
	}

}

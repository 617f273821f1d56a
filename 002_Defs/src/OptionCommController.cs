/*
 * Toggle whose button is on when GameManager's MpRate is false. TriggerOn sets the rate false and
 * TriggerOff sets it true through MpUtility, both playing the OK sound. Save stores btn.Pressed,
 * and Start sets the label.
 */
using UnityEngine;

public class OptionCommController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;

	#region IOptionItem implementation
	public void Save ()
	{
		SaveManager.Instance.SaveComm(btn.Pressed);
	}

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		
		SaveManager saveMan = SaveManager.Instance;

        if (!GameManager.Instance.MpRate)
        {
			btn.On();
		}
		else
		{
			btn.Off();
		}

		SetLabel(StringUtility.Dialogs.CoopOptionDialog.COMM);
	}
	#endregion

	private void TriggerOn(int index){
		SoundManager.Instance.PlayOK();
        MpUtility.SetMpRate(false);
	}
	private void TriggerOff(int index){
		SoundManager.Instance.PlayOK();
        MpUtility.SetMpRate(true);
	}

}

/*
 * Push toggle that records the choice in enablePush and acts on it only in Save.
 */
using UnityEngine;

public class OptionPushController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;
	private bool enablePush;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(saveMan.LoadPush())
		{
			btn.On();
			enablePush = true;
		}else{
			btn.Off();
			enablePush = false;
		}
		
		SetLabel(StringUtility.Dialogs.SystemOptionDialog.PUSH);
	}

	private void OnPush(int index){
		enablePush = true;
	}
	private void OffPush(int index){
		enablePush = false;
	}
	public void Save(){
		SaveManager saveMan = SaveManager.Instance;
		// Acts only when the choice differs from the saved one. Turning on saves and reschedules
		// local notifications, turning off saves and cancels them, and an unchanged choice does
		// nothing.
		if(enablePush && !saveMan.LoadPush())
		{
			saveMan.SavePushNotification(true);
			PushNotificationManager.Instance.ReScheduleLocalNotification();
		}
		else if (!enablePush && saveMan.LoadPush())
		{
			saveMan.SavePushNotification(false);
			PushNotificationManager.Instance.CancelLocalNotification();
		}
	}
}

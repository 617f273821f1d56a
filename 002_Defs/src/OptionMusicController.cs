/*
 * Sound toggle. Start shows the saved setting, the handlers mute or unmute sound at once with on
 * meaning unmuted, and Save stores btn.Pressed.
 */
using UnityEngine;

public class OptionMusicController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(saveMan.LoadSound())
		{
			btn.On();
		}else{
			btn.Off();
		}
		
		SetLabel(StringUtility.Dialogs.SystemOptionDialog.SOUND);
	}

	private void OnSound(int index){
		SoundManager.Instance.MuteSound(false);
	}
	private void OffSound(int index){
		SoundManager.Instance.MuteSound(true);
	}
	public void Save(){
		SaveManager.Instance.SaveSound(btn.Pressed);
	}
}

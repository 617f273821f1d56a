/*
 * Sound-effect toggle. Start shows the saved setting and label, the handlers unmute when on and
 * mute when off straight away, and Save stores btn.Pressed.
 */
using UnityEngine;

public class OptionSeController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(saveMan.LoadSE())
		{
			btn.On();
		}else{
			btn.Off();
		}
		
		SetLabel(StringUtility.Dialogs.SystemOptionDialog.SE);
	}

	private void OnSE(int index){
		SoundManager.Instance.MuteSE(false);
	}
	private void OffSE(int index){
		SoundManager.Instance.MuteSE(true);
	}
	public void Save(){
		SaveManager.Instance.SaveSE(btn.Pressed);
	}

}

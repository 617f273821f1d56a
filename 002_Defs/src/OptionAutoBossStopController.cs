/*
 * Toggle whose button state is loaded at Start. Its on and off handlers change nothing, so only
 * Save records the choice, from btn.Pressed.
 */
using UnityEngine;

public class OptionAutoBossStopController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(saveMan.LoadAutoBossStop())
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
	}
	private void OffIcon(int index){
	}
	public void Save(){
		SaveManager.Instance.SaveAutoBossStop(btn.Pressed);
	}

}

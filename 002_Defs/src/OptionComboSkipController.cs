/*
 * Combo skip toggle. Start copies the flag to the button, each on or off handler updates the flag
 * right away, and Save persists btn.Pressed.
 */
using UnityEngine;

public class OptionComboSkipController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableComboSkip)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableComboSkip = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableComboSkip = false;
	}
	public void Save(){
		SaveManager.Instance.SaveComboSkip(btn.Pressed);
	}

}

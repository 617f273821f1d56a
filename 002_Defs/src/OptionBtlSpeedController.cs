/*
 * Battle speed toggle. Start shows the current flag on the button, the handlers set the flag
 * immediately, and Save stores whether the button is pressed.
 */
using UnityEngine;

public class OptionBtlSpeedController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableBtlSpeed)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableBtlSpeed = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableBtlSpeed = false;
	}
	public void Save(){
		SaveManager.Instance.SaveBtlSpeed(btn.Pressed);
	}

}

/*
 * Flash effect toggle. Start mirrors the flag on the button, each handler writes the flag at once,
 * and Save stores whether the button is pressed.
 */
using UnityEngine;

public class OptionFlashEffectController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableFlashEffect)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableFlashEffect = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableFlashEffect = false;
	}
	public void Save(){
		SaveManager.Instance.SaveFlashEffect(btn.Pressed);
	}

}

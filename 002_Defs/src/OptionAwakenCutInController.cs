/*
 * Awaken cut-in toggle. Start mirrors the flag on the child button, each handler writes the flag
 * at once, and Save persists the button's pressed state.
 */
using UnityEngine;

public class OptionAwakenCutInController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableAwakenCutIn)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableAwakenCutIn = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableAwakenCutIn = false;
	}
	public void Save(){
		SaveManager.Instance.SaveAwakenCutIn(btn.Pressed);
	}

}

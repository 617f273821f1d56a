/*
 * Cut-in toggle. Start reflects the flag on the child button, the handlers set or clear the flag
 * immediately, and Save persists the pressed state.
 */
using UnityEngine;

public class OptionCutInController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableCutIn)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableCutIn = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableCutIn = false;
	}
	public void Save(){
		SaveManager.Instance.SaveCutIn(btn.Pressed);
	}

}

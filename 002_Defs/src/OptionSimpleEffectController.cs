/*
 * Simple effect toggle. Start copies the flag to the child button, each handler updates the flag
 * immediately, and Save persists the button's pressed state.
 */
using UnityEngine;

public class OptionSimpleEffectController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(GamePlayManager.Instance.EnableSimpleEffect)
		{
			btn.On();
		}else{
			btn.Off();
		}
	}

	private void OnIcon(int index){
		GamePlayManager.Instance.EnableSimpleEffect = true;
	}
	private void OffIcon(int index){
		GamePlayManager.Instance.EnableSimpleEffect = false;
	}
	public void Save(){
		SaveManager.Instance.SaveSimpleEffect(btn.Pressed);
	}

}

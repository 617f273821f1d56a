/*
 * Left-hand toggle. Start loads the saved flag into the button and sets the label, each handler
 * sets GameManager.isLeftHand immediately, and Save stores the button's pressed state.
 */
using UnityEngine;

public class OptionHandController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		if(saveMan.LoadLeftHand())
		{
			btn.On();
		}else{
			btn.Off();
		}
		
		SetLabel(StringUtility.Dialogs.SystemOptionDialog.LEFT_HAND);
	}

	private void OnLeftHand(int index){
		GameManager.Instance.isLeftHand = true;
	}
	private void OffLeftHand(int index){
		GameManager.Instance.isLeftHand = false;
	}
	public void Save(){
		SaveManager.Instance.SaveLeftHand(btn.Pressed);
	}

}

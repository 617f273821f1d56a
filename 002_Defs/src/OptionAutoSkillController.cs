/*
 * Option item whose Start, handler and Save are empty; SetSprite maps mode 0 to 2 to a sprite name
 * when btn is set.
 */
using UnityEngine;

public class OptionAutoSkillController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
	}

	private void SetSprite(int mode){
		if(btn == null)
			return;
		string[] sprites = new string[]{"dialog_o06", "dialog_o05", "dialog_o07"};
		btn.UpdateEnableSprite(sprites[mode]);
	}
	private void ReceiveMessage(int index){
	}
	public void Save(){
	}

}

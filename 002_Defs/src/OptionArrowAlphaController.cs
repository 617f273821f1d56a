/*
 * Option button that cycles a locally held arrow alpha mode from 0 to 3. The mode is loaded at
 * Start, and only Save applies it to AttackArrowController and persists it.
 */
using UnityEngine;

public class OptionArrowAlphaController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;
	
	private int alphaMode;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		alphaMode = saveMan.LoadArrowAlpha();
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		SetSprite(alphaMode);
	}

	private void SetSprite(int index){
		if(btn == null)
			return;
		string[] sprites = new string[]{"dialog_o01", "dialog_o08", "dialog_o09", "dialog_o02"};
		btn.UpdateEnableSprite(sprites[index]);
	}
	private void ReceiveMessage(int index){
		// Mode 3 wraps to 0, and reaching 3 plays the cancel sound.
		alphaMode++;
		if(alphaMode > 3)
			alphaMode = 0;
		SetSprite(alphaMode);
		if(alphaMode == 3){
			SoundManager.Instance.PlayCancel();
		}else{
			SoundManager.Instance.PlayOK();
		}
	}
	public void Save(){
		AttackArrowController.SetAlphaIndex( alphaMode );
		SaveManager.Instance.SaveArrowAlpha(alphaMode);
	}

}

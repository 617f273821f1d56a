/*
 * Option button that cycles the ability-icon setting 0, 1, 2 and back, writing each step straight
 * into GamePlayManager; Save only persists the current value.
 */
using UnityEngine;

public class OptionAbilityController : MonoBehaviour, IOptionItem {

	private tk2dUIButton btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		SetSprite(GamePlayManager.Instance.ShowAbilityIcon);
	}

	private void SetSprite(int index){
		if(btn == null)
			return;
		string[] sprites = new string[]{"dialog_o01", "dialog_o09", "dialog_o02"};
		btn.UpdateEnableSprite(sprites[index]);
	}
	private void ReceiveMessage(int index){
		int icon = GamePlayManager.Instance.ShowAbilityIcon;
		// The index argument is ignored; 2 wraps to 0, and landing on 2 plays the cancel sound.
		icon++;
		if(icon > 2)
			icon = 0;
		GamePlayManager.Instance.ShowAbilityIcon = icon;
		SetSprite(icon);
		if(icon == 2){
			SoundManager.Instance.PlayCancel();
		}else{
			SoundManager.Instance.PlayOK();
		}
	}
	public void Save(){
		SaveManager.Instance.SaveAbilityIcon(GamePlayManager.Instance.ShowAbilityIcon);
	}

}

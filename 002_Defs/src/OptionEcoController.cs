/*
 * Option button that cycles a locally held eco mode 0, 1, 2, loaded at Start; Save both applies it
 * to GameManager and persists it. Example: 2 wraps to 0, which plays the cancel sound, while 1 and
 * 2 play OK.
 */
using UnityEngine;

public class OptionEcoController : CommonOptionItemController, IOptionItem {

	private tk2dUIButton btn;

	private int ecoMode;

	// Use this for initialization
	void Start () {
		SaveManager saveMan = SaveManager.Instance;
		ecoMode = saveMan.LoadEco();
		btn = gameObject.GetComponentInChildren<tk2dUIButton>();
		SetEcoSprite(ecoMode);
		
		SetLabel(StringUtility.Dialogs.SystemOptionDialog.ECO);
	}
	
	private void SetEcoSprite(int eco){
		if(btn == null)
			return;
		string[] sprites = new string[]{"dialog_o02", "dialog_o03", "dialog_o04"};
		btn.UpdateEnableSprite(sprites[eco]);
	}
	private void EcoMessage(int index){
		ecoMode++;
		if(ecoMode > 2)
			ecoMode = 0;
		SetEcoSprite(ecoMode);
		if(ecoMode == 0){
			SoundManager.Instance.PlayCancel();
		}else{
			SoundManager.Instance.PlayOK();
		}
	}
	
	public void Save ()
	{
		GameManager.Instance.EcoMode = ecoMode;
		SaveManager.Instance.SaveEco(ecoMode);
    }

}

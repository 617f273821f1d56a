/*
 * Option button that cycles the type-icon mode stored in GamePlayManager.ShowTypeIcon. Each press
 * advances the mode, swaps the button sprite and plays a sound, and Save persists the current
 * mode.
 */
using UnityEngine;

public class OptionTypeController : MonoBehaviour, IOptionItem
{
    tk2dUIButton btn;

    void Start ()
    {
        btn = gameObject.GetComponentInChildren<tk2dUIButton>();

        SetSprite(GamePlayManager.Instance.ShowTypeIcon);
    }

    void SetSprite (int index)
    {
        if(btn == null)
            return;
        string[] spriteNames = {
			"dialog_o01",		// alwaysOn
			"dialog_o09",		// OnlyBattle
			"dialog_o02"		// alwaysOff
		};
        // Index 0, 1 and 2 mean always on, battle only and always off; any other value is outside
        // the array.
        btn.UpdateEnableSprite(spriteNames[index]);
    }

    void ReceiveMessage (int index)
    {
        int index2 = GamePlayManager.Instance.ShowTypeIcon;

        // The mode steps 0, 1, 2, then wraps back to 0. Reaching 2, the off state, plays the
        // cancel sound instead of OK.
        index2 ++;
        if(index2 > 2){
            index2 = 0;
        }
        GamePlayManager.Instance.ShowTypeIcon = index2;
        SetSprite(index2);
        if (index2 == 2) {
            SoundManager.Instance.PlayCancel();
        } else {
            SoundManager.Instance.PlayOK();
        }
    }

    public void Save()
    {
        SaveManager.Instance.SaveTypeIcon(GamePlayManager.Instance.ShowTypeIcon);
    }
}

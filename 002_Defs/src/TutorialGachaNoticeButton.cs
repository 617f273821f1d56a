/*
 * Tutorial gacha notice button that plays its show animation on Start. When pressed, it opens the
 * tutorial notice dialog with its fixed title and body text.
 */
using Ext;
using UnityEngine;

[RequireComponent(typeof(UIAnimator))]
public class TutorialGachaNoticeButton : MonoBehaviour {
    private UIAnimator uiAnimator;
    private UIAnimation[] uiAnimations;
        
    void Awake() {
        uiAnimator = gameObject.GetComponent<UIAnimator>();
        uiAnimations = gameObject.GetComponentsInChildren<UIAnimation>();
    }

    void Start() {
        uiAnimator.StartShowAnimation(uiAnimations, null);
    }

    private void TriggerPress() {
        DialogManager.Instance.ShowTutorialGachaNoticeDialog(StringUtility.Dialogs.TutorialNoticeDialog.Title, StringUtility.Dialogs.TutorialNoticeDialog.Body);
    }
}

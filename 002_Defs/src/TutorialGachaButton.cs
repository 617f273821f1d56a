/*
 * Tutorial gacha buttons with a decide action and a retry action. Awake caches the animator, the
 * child animations and the child buttons. Setup stores both callbacks and plays the show
 * animation, so it must come after Awake.
 */
using System;
using UnityEngine;
using Ext;

[RequireComponent(typeof(UIAnimator))]
public class TutorialGachaButton : MonoBehaviour {
    private UIAnimator uiAnimator;
    private UIAnimation[] uiAnimations;

    private Action onDecide;
    private Action onRetry;

    private tk2dUIButton[] buttons;

    public void Setup(Action onDecide_, Action onRetry_) {
        onDecide = onDecide_;
        onRetry = onRetry_;

        uiAnimator.StartShowAnimation(uiAnimations, null);
    }

    public void Disable() {
        // Does nothing until Awake has filled the button list.
        if (buttons == null) return;

        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].Disable = true;
        }
    }

    void Awake() {
        uiAnimator = gameObject.GetComponent<UIAnimator>();
        uiAnimations = gameObject.GetComponentsInChildren<UIAnimation>();

        buttons = gameObject.GetComponentsInChildren<tk2dUIButton>();
    }

    private void TriggerDecide() {
        // Forwards to the decide action stored by Setup; TriggerRetry does the same for the retry
        // action.
        ActionUtility.SafeInvoke(onDecide);
    }

    private void TriggerRetry() {
        ActionUtility.SafeInvoke(onRetry);
    }
}

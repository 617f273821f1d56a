/*
 * Shows a question-mark marker that repeats a jump loop whenever it is enabled. On StartHide it
 * plays a one-shot hide animation and then deactivates itself. Both animations act on the same
 * body and shadow objects and are run by the required UIAnimator, which Awake must fetch before
 * OnEnable starts the loop.
 */
using UnityEngine;

[RequireComponent( typeof( UIAnimator ) )]
[RequireComponent( typeof( UIColorAnimation ) )]
public class FieldMapQmarkController : MonoBehaviour {
	private const float LoopAnimationDuration = 1.5f;
	private const float HideAnimationDuration = 0.6f;

	[SerializeField] private GameObject bodyObj;
	[SerializeField] private GameObject shadowObj;

	UIAnimator animator;
	FieldMapQmarkJumpAnimation jumpAnimation;

	public void StartHide() {
		// An inactive marker is already hidden, so no hide animation is started for it.
		if( gameObject.activeSelf == false ) {
			return;
		}
		var hideAnim = new FieldMapQmarkHideAnimation( bodyObj, shadowObj, GetComponent<UIColorAnimation>() );
		animator.StartHideAnimation( hideAnim, () => {
			gameObject.SetActive( false );
		}, HideAnimationDuration );
	}

	void Awake() {
		animator = GetComponent<UIAnimator>();
	}

	void OnEnable() {
		StartLoopJump();
	}

	void StartLoopJump() {
		// The jump animation is created once and reused each time the marker is re-enabled.
		if( jumpAnimation == null ) {
			jumpAnimation = new FieldMapQmarkJumpAnimation( bodyObj, shadowObj );			
		}
		animator.StartLoopAnimation( jumpAnimation, LoopAnimationDuration, 0 );
	}	
}

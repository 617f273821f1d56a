/*
 * Controls the paging buttons of a ranking list. NextButton and PrevButton store a flag and swap
 * each sprite between its "_a" variant for true and its "_b" variant for false. NextMessage and
 * PrevMessage run the onNext and onPrev callbacks when they are set, without consulting those
 * flags.
 */
using UnityEngine;
using System;

public class RankingListViewController : MonoBehaviour {
	private const string TAG = "RankingListViewController";

	public GameObject nextButtonObj;
	tk2dSprite nextButton;
	public GameObject prevButtonObj;
	tk2dSprite prevButton;

	public Action onNext;
	public Action onPrev;

	bool nextButtonEnable = false;
	bool prevButtonEnable = false;

	void Awake() {
		nextButton = nextButtonObj.GetComponent<tk2dSprite>();
		prevButton = prevButtonObj.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Setting this only changes the stored flag and the sprite. Callbacks are unaffected.
	/// </summary>
	public bool NextButton {
		get {
			return nextButtonEnable;
		}
		set {
			nextButtonEnable = value;
			if(value) {
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_a");
			}
			else {
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_b");
			}
		}
	}

	public bool PrevButton {
		get {
			return prevButtonEnable;
		}
		set {
			prevButtonEnable = value;
			if(value) {
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_a");
			}
			else {
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_b");
			}
		}
	}

	/// <summary>
	/// Not called inside this class. It is invoked by name from elsewhere.
	/// </summary>
	void NextMessage() {
		if(onNext != null) {
			onNext();
		}
	}

	void PrevMessage() {
		if(onPrev != null) {
			onPrev();
		}
	}
}

/*
 * Drives a paged list's next and previous buttons and its page label. The NextButton and
 * PrevButton setters store an enabled flag and switch between the "_a" and "_b" sprite names.
 * NextMessage and PrevMessage forward presses to the onNext and onPrev handlers when those are
 * set. Awake must run before any setter or SetPageText, because it fetches the sprites and the
 * label they write to.
 */
using UnityEngine;
using System;

public class MissionListViewController : MonoBehaviour
{
	// ビューでの名前
	private const string TAG = "MissionListViewController";

	public GameObject nextButtonObj;
	private tk2dSprite nextButton;
	public GameObject prevButtonObj;
	private tk2dSprite prevButton;

	public Action onNext;
	public Action onPrev;

	private bool nextButtonEnable;
	private bool prevButtonEnable;

	public GameObject pageLabelObj;
	private UIShadowTextController pageLabel;


	private void Awake()
	{
		nextButton = nextButtonObj.GetComponent<tk2dSprite>();
		prevButton = prevButtonObj.GetComponent<tk2dSprite>();
		pageLabel = pageLabelObj.GetComponent<UIShadowTextController>();
	}


	// 次ボタン
	public bool NextButton
	{
		get { return nextButtonEnable; }
		set 
		{
			nextButtonEnable = value;
			if (value) {
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_a");
			}
			else {
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_b");
			}
		}
	}


	// 前ボタン
	public bool PrevButton
	{
		get { return prevButtonEnable; }
		set 
		{
			prevButtonEnable = value;
			if (value) {
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_a");
			}
			else {
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_b");
			}
		}
	}


	/// <summary>
	/// 次ボタンを押したときのメッセージ
	/// </summary>
	private void NextMessage()
	{
		// The enabled flag is not checked here, so onNext runs even while NextButton is false.
		if (onNext != null) {
			onNext();
		}
	}


	/// <summary>
	/// 戻るボタンを押したときのメッセージ
	/// </summary>
	private void PrevMessage()
	{
		// With no handler assigned, the press does nothing.
		if (onPrev != null) {
			onPrev();
		}
	}


	/// <summary>
	/// ページ文字列の設定
	/// </summary>
	/// <param name="pageTxt"></param>
	public void SetPageText(string pageTxt)
	{
		pageLabel.Text = pageTxt;
	}
}

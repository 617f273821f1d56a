/*
 * Slides one or two gacha buttons in and out with their CutinController components and can bring
 * one button forward in depth. Awake caches each button's sprite, cutin and starting local
 * position, so Show, Hide, HideImmediately and GetSprite rely on Awake having run first. With two
 * or more buttons, the first two move in opposite directions by the rare offset. With one button,
 * only that button moves, by the larger offset.
 */
using UnityEngine;

public class GachaButtonController : MonoBehaviour
{
	static readonly float GP_GACHA_MOVE_AMOUNT = 500.0f;
	static readonly float RARE_GACHA_MOVE_AMOUNT = 300.0f;
	
	/// <summary>
	/// Each entry needs a CutinController, because Awake caches it and every show or hide path
	/// calls into it.
	/// </summary>
	[SerializeField] private GameObject[] buttonObjs;
	
	private tk2dSprite[] buttonSprites;
	private Vector3[] originalPositions;
	private CutinController[] cutins;
	
	public GameObject[] ButtonObjs { get { return buttonObjs; } }
	
	public tk2dSprite GetSprite()
	{
		return GetSprite (0);
	}
	
	public tk2dSprite GetSprite1()
	{
		return GetSprite (0);
	}
	
	public tk2dSprite GetSprite11()
	{
		return GetSprite (1);
	}
	
	public void Show(System.Action whenEnd)
	{
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		
		float time = 0.2f;
		
		// Show returns the buttons to their cached positions before each cutin, so repeated shows
		// start from the same layout. Only the first cutin receives whenEnd; the second gets null.
		if (2 <= cutins.Length) {
			buttonObjs[0].transform.localPosition = originalPositions[0];
			buttonObjs[1].transform.localPosition = originalPositions[1];
			cutins[0].StartCutin(new Vector3(-RARE_GACHA_MOVE_AMOUNT, 0, 0), time, whenEnd);
			cutins[1].StartCutin(new Vector3(RARE_GACHA_MOVE_AMOUNT, 0, 0), time, null);
		} else {
			buttonObjs[0].transform.localPosition = originalPositions[0];
			cutins[0].StartCutin(new Vector3(GP_GACHA_MOVE_AMOUNT, 0, 0), time, whenEnd);
		}
	}
	
	public void Hide(System.Action whenEnd)
	{
		float time = 0.2f;
		
		if (2 <= cutins.Length) {
			cutins[0].StartCutout(new Vector3(-RARE_GACHA_MOVE_AMOUNT, 0, 0), time, whenEnd);
			cutins[1].StartCutout(new Vector3(RARE_GACHA_MOVE_AMOUNT, 0, 0), time, null);
		} else {
			cutins[0].StartCutout(new Vector3(-GP_GACHA_MOVE_AMOUNT, 0, 0), time, whenEnd);
		}
	}
	
	public void HideImmediately()
	{
		if (2 <= cutins.Length) {
			cutins[0].Move(new Vector3(-RARE_GACHA_MOVE_AMOUNT, 0, 0));
			cutins[1].Move(new Vector3(RARE_GACHA_MOVE_AMOUNT, 0, 0));
		} else {
			cutins[0].Move(new Vector3(-GP_GACHA_MOVE_AMOUNT, 0, 0));
		}
	}
	
	/// <summary>
	/// Sets the button at index to z = -0.1 and every other button to z = 0, which pulls the chosen
	/// one in front. An index outside the array leaves every button at 0.
	/// </summary>
	public void SetActive(int index)
	{
		for (int i = 0; i < buttonObjs.Length; ++i) {
			Vector3 localPos = buttonObjs[i].transform.localPosition;
			localPos.z = i == index ? -0.1f : 0;
			buttonObjs[i].transform.localPosition = localPos;
		}
	}
	
	void Awake()
	{
		buttonSprites = new tk2dSprite[buttonObjs.Length];
		cutins = new CutinController[buttonObjs.Length];
		originalPositions = new Vector3[buttonObjs.Length];
		
		for (int i = 0; i < cutins.Length; ++i) {
			buttonSprites[i] = buttonObjs[i].GetComponent<tk2dSprite>();
			cutins[i] = buttonObjs[i].GetComponent<CutinController>();
			originalPositions[i] = buttonObjs[i].transform.localPosition;
		}
	}
	
	tk2dSprite GetSprite(int index)
	{
		// Returns null before Awake has run, or when index is past the cached sprites. For
		// example, GetSprite11 returns null when there is only one button.
		if (buttonSprites == null || buttonSprites.Length <= index) {
			return null;
		}
		return buttonSprites[index];
	}
}

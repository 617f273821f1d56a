/*
 * Slider that shows and edits the remaining turn count held by GamePlayManager, writing each
 * change straight back to it.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugTurnController : MonoBehaviour
{
	// Editorのように記述できる。
	[SerializeField] private Text		valueText;
	[SerializeField] private Slider		slider;

	/// <summary>
	/// Guards against writing back the value that Start is only loading, because setting
	/// slider.value raises the slider's change event.
	/// </summary>
	private bool		isStarting;

	//-----------------------------------------------------------
	private void Start()
	{
		isStarting	= true;
		var zan		= GamePlayManager.Instance.ZanTurn;
		slider.value	= zan;
		valueText.text	= zan.ToString();
		isStarting	= false;
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void OnChangeSlider()
	{
		if ( isStarting ){ return; }
		// The slider value is truncated to an int before it is stored in GamePlayManager and
		// shown.
		var zan		= (int)slider.value;
		GamePlayManager.Instance.SetZanTurn(zan);
		valueText.text	= zan.ToString();
	}
}

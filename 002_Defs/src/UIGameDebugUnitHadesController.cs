/*
 * Panel of five sliders for a unit's Hades counts. Setup copies the unit's counts into points and
 * into the controls, and each slider change copies every slider back into points. The status page
 * writes Points to the unit on Commit.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugUnitHadesController : MonoBehaviour
{
	[SerializeField] private Text[] ptTexts = new Text[5];
	[SerializeField] private Slider[] ptSliders = new Slider[5];

	private bool		isSetup;
	/// <summary>
	/// Fixed at five entries, matching the five texts and sliders.
	/// </summary>
	private int[]		points = new int[5] {0,0,0,0,0};
	private UnitController		unit;

	// public
	public int[]	Points { get { return points; } }

	//-----------------------------------------------------------
	private void Start()
	{
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void Setup( UnitController _unit )
	{
		// While true, change events raised by the slider assignments below return early, so they
		// do not read sliders that are only partly filled.
		isSetup		= true;

		// セット
		unit	    = _unit;

		// Only as many entries as the unit has are loaded; any remaining entries keep the values
		// from an earlier Setup.
		for ( int i = 0; i < unit.Model.HadesCounts.Length; i++ )
		{
			points[i]		= unit.Model.HadesCounts[i];
			ptTexts[i].text		= points[i].ToString();
			ptSliders[i].value	= points[i];
		}
		
		isSetup		= false;
	}

	//-----------------------------------------------------------
	public void ReceivePtSliderChangeMessage()
	{
		if ( isSetup ){ return; }

		// Re-reads all five sliders, not just the one that moved.
		for ( int i = 0; i < points.Length; i++ )
		{
			points[i] = (int)ptSliders[i].value;
			ptTexts[i].text = points[i].ToString();
		}
	}
}

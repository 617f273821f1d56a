/*
 * Panel that shows a unit's block HP as value/max with a 1–100 percent slider. Setup loads the
 * unit, and each slider change recomputes BlockHp; the status page reads BlockHp on Commit, and
 * this panel does not write to the unit itself.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugUnitBlockController : MonoBehaviour
{
	[SerializeField] private Text	hpText;
	[SerializeField] private Text	perText;
	[SerializeField] private Slider	perSlider;

	/// <summary>
	/// Edited copy of the unit's block HP, handed to the status page through BlockHp.
	/// </summary>
	private long		blockHp;
	private UnitController		unit;

	public long		BlockHp { get { return blockHp; } }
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
		unit			= _unit;
		blockHp			= unit.BlockHp;
		
		hpText.text		= blockHp.ToString() + "/" + unit.BlockMaxHp.ToString();
		var per			= SkillHelper.GetHpPercentWithFix( blockHp, unit.BlockMaxHp );
		perText.text	= per.ToString();

		// The range is set before the value so that the value is clamped into 1–100; the slider
		// cannot reach 0 percent.
		perSlider.minValue = 1.0f;
		perSlider.maxValue = 100f;
		perSlider.value	 = per;
	}

	//-----------------------------------------------------------
	public void ReceivePercentSliderChangeMessage()
	{
		// Converts the whole-number percent back to HP through SkillHelper against the unit's
		// block max and refreshes both labels.
		blockHp = SkillHelper.GetHpFromPercent((int)perSlider.value, unit.BlockMaxHp);
		hpText.text		= blockHp.ToString() + "/" + unit.BlockMaxHp.ToString();
		perText.text	= ((int)perSlider.value).ToString();
	}
}

/*
 * Panel that edits a unit's stun amount as a 1–100 percent of StunMax and its stun turns on a 2–10
 * slider. Setup loads both from the unit, each slider handler updates its own value and label, and
 * the status page reads Stun and StunTurn on Commit.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugUnitStunController : MonoBehaviour
{
	[SerializeField] private Text	stunText;
	[SerializeField] private Text	perText;
	[SerializeField] private Slider	perSlider;
	[SerializeField] private Text	turnNumText;
	[SerializeField] private Slider	turnNumSlider;

	/// <summary>
	/// Edited stun amount in the model's stun units, read by the status page through Stun.
	/// </summary>
	private int					stun;
	private int					stunTurn;
	private UnitController		unit;

	public int Stun { get { return stun; } }
	public int StunTurn { get { return stunTurn; } }

	/// <summary>
	/// Bounds for the stun-turn slider range.
	/// </summary>
	private static int TURN_MIN = 2;
	private static int TURN_MAX = 10;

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
		unit		= _unit;
		stun		= unit.Stun;
		
		stunText.text	= stun.ToString() + "/" + unit.Model.StunMax.ToString();
		var per			= SkillHelper.GetHpPercentWithFix( stun, unit.Model.StunMax );
		perText.text	= per.ToString();

		// The minimum of 1 means the slider cannot set stun to 0 percent.
		perSlider.minValue = 1.0f;
		perSlider.maxValue = 100f;
		perSlider.value	 = per;
		turnNumSlider.minValue = TURN_MIN;
		turnNumSlider.maxValue = TURN_MAX;
		// The turn slider starts at the unit's own stun turns; a unit not stunned (0 turns) starts at 2.
		turnNumSlider.value	= unit.Model.StunTurn;
		// Reading the value back from the slider gives the clamped figure; for example, a model
		// StunTurn of 12 becomes 10.
		stunTurn			= (int)turnNumSlider.value;
		turnNumText.text	= stunTurn.ToString();
	}

	//-----------------------------------------------------------
	public void ReceivePercentSliderChangeMessage()
	{
		// Converts the percent to a stun amount against StunMax and casts the helper's result to
		// int to match the stun field.
		stun = (int)SkillHelper.GetHpFromPercent((int)perSlider.value, unit.Model.StunMax);
		stunText.text	= stun.ToString() + "/" + unit.Model.StunMax.ToString();
		perText.text	= ((int)perSlider.value).ToString();
	}
	//-----------------------------------------------------------
	public void ReceiveStunTurnSliderChangeMessage()
	{
		// Keeps stunTurn and its label in step with the turn slider.
		stunTurn				= (int)turnNumSlider.value;
		turnNumText.text	= ((int)turnNumSlider.value).ToString();
	}
}

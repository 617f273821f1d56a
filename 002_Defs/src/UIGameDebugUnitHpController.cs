/*
 * Panel that edits a unit's HP through both a text field and a 1–100 percent slider, keeping the
 * two in step. Setup loads the unit, the slider handler turns a percent into HP and writes it to
 * the field, and the text handler parses HP and moves the slider. The isModifing flag stops each
 * update from re-entering through the other control's change event. The status page reads Hp on
 * Commit.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugUnitHpController : MonoBehaviour
{
	[SerializeField] private InputField	hpTextInput;
	[SerializeField] private Text	maxHpText;
	[SerializeField] private Text	perText;
	[SerializeField] private Slider	perSlider;

	/// <summary>
	/// Set while this panel is writing to its own controls, so the change events those writes raise
	/// return early.
	/// </summary>
	private bool		isModifing;
	private long		hp;
	private UnitController		unit;

	// public
	public long	Hp { get { return hp; } }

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
		isModifing	= true;

		unit			= _unit;
		hp			= unit.Hp;
		
		hpTextInput.text	= hp.ToString();
		maxHpText.text		= "/" + unit.MaxHp.ToString();

		perSlider.minValue	= 1.0f;
		perSlider.maxValue	= 100f;
		// The range is set before SetSliderByHp assigns the value, so the value is clamped into
		// 1–100.
		SetSliderByHp();
		
		isModifing	= false;
	}

	//-----------------------------------------------------------
	public void ReceivePercentSliderChangeMessage()
	{
		// Skips events caused by this panel's own writes, such as the field update in
		// OnHpInputChange moving the slider.
		if ( isModifing ){ return; }
		isModifing = true;

		hp = SkillHelper.GetHpFromPercent((int)perSlider.value, unit.MaxHp);

		hpTextInput.text = hp.ToString();
		perText.text	 = ((int)perSlider.value).ToString();

		isModifing	= false;
	}

	//-----------------------------------------------------------
	public void OnHpInputChange()
	{
		if ( isModifing ){ return; }
		isModifing = true;

		var str	= GameUtility.TrimString(hpTextInput.text);
		// A blank field, or text that is not a whole number such as a lone minus sign, gives 0 HP.
		long n;
		long.TryParse(str, out n);

		// Typed HP is kept as entered; only the slider position is clamped to its range.
		hp = n;

		SetSliderByHp();
		
		isModifing	= false;
	}

	//-----------------------------------------------------------
	private void SetSliderByHp()
	{
		// The label shows the computed percent, while the slider clamps it to 1–100.
		var per = SkillHelper.GetHpPercentWithFix(hp, unit.MaxHp);
		perText.text	= per.ToString();
		perSlider.value	 = per;
	}
}

/*
 * Panel that edits the unit's hyper-regist HP as a percent of max HP. Setup loads the model value
 * and the slider, the slider handler recomputes Hp, and the status page copies Hp into the model
 * on Commit when this panel is active.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugUnitHyperRegistController : MonoBehaviour
{
	[SerializeField] private Text	hpText;
	[SerializeField] private Text	perText;
	[SerializeField] private Slider	perSlider;

	private long		hp;
	/// <summary>
	/// Set during Setup so the change event raised by assigning perSlider.value does not overwrite
	/// hp.
	/// </summary>
	private bool		isSetup;
	private UnitController		unit;

	public long		Hp { get { return hp; } }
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
		isSetup		= true;

		unit			= _unit;
		hp				= unit.Model.HyperRegistAbilityHp;
		
		hpText.text		= hp.ToString() + "/" + unit.MaxHp.ToString();
		var per			= SkillHelper.GetHpPercentWithFix( hp, unit.MaxHp );
		perText.text	= per.ToString();

		// Unlike the HP and block panels this range starts at 0, so hyper-regist HP can be set to
		// zero percent.
		perSlider.minValue = 0f;
		perSlider.maxValue = 100f;
		perSlider.value	 = per;

		isSetup			= false;
	}

	//-----------------------------------------------------------
	public void ReceivePercentSliderChangeMessage()
	{
		if ( isSetup ){ return; }

		// HP changes in whole-percent steps of max HP.
		hp = SkillHelper.GetHpFromPercent((int)perSlider.value, unit.MaxHp);
		hpText.text		= hp.ToString() + "/" + unit.MaxHp.ToString();
		perText.text	= ((int)perSlider.value).ToString();
	}
}

/*
 * Debug slider for a unit's awaken-point bonus probability. Setup seeds the value from the unit
 * model, and the slider handler copies the slider's whole-number value into Prob and the label,
 * where other code reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameDebugAwakenBonusProbController : MonoBehaviour {
    [SerializeField]
    private Text perText;
    [SerializeField]
    private Slider perSlider;

    private int prob = 0;

    public int Prob { get { return prob; } }

    private UnitController unit;


    // Use this for initialization
    void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Setup(UnitController _unit)
    {
        unit = _unit;

        prob = unit.Model.AwakenPtBonusProb;
        perText.text = prob.ToString();

        // Slider.value clamps to 1..100, so a stored value outside that range cannot be shown on
        // the slider as is.
        perSlider.minValue = 1;
        perSlider.maxValue = 100;
        perSlider.value = prob;
    }

    public void ReceivePercentSliderChangeMessage()
    {
        // The cast truncates, so 42.7 becomes 42.
        prob = (int)perSlider.value;
        perText.text = ((int)perSlider.value).ToString();
    }
}

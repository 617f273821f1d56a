/*
 * Redraws the stamina panel every frame from UserManager. The panel has a gauge, an overflow gauge
 * for stamina above the maximum, a now/max label and a countdown for recovery. The gauge follows
 * staminaInView, which jumps straight up to a higher real value but drains toward a lower one over
 * several frames.
 */
using System.Text;
using UnityEngine;

public class MenuStaminaController : MonoBehaviour {
	float GaugeMaxLength;

	const float IncAnimationSpeed = 20.0f;
	const float DecAnimationSpeed = 10.0f;

	[SerializeField]
	GameObject GaugeObject;
	[SerializeField]
	GameObject OverGaugeObject;
	tk2dSlicedSprite mGaugeSprite;
	tk2dSlicedSprite mOverGaugeSprite;

	[SerializeField]
	GameObject LabelObj;
	UIShadowTextController label;

	[SerializeField]
	GameObject TimeLabelObj;
	UIShadowTextController timeLabel;

	float staminaInView;

	int old_nowStamina = -1; //更新チェック用
	int old_maxStamina = -1;

	StringBuilder sbMakeStaminaRecoverText = new StringBuilder( 16 );

	// Use this for initialization
	void Awake () 
	{
		mGaugeSprite = GaugeObject.GetComponent<tk2dSlicedSprite>();
		mOverGaugeSprite = OverGaugeObject.GetComponent<tk2dSlicedSprite>();
		label = LabelObj.GetComponent<UIShadowTextController>();
		timeLabel = TimeLabelObj.GetComponent<UIShadowTextController>();
	}
	
	void Start ()
	{
		GaugeMaxLength = mGaugeSprite.dimensions.x;

		old_nowStamina = -1;
		old_maxStamina = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateStamina();
		UpdateTime();
	}

	void UpdateStamina()
	{
		int maxVal = UserManager.Instance.GetStaminaMax();
		int nowVal = UserManager.Instance.GetStamina();
				
		// Skips work when nothing changed and the gauge has already reached the real value.
		if(nowVal == old_nowStamina && maxVal == old_maxStamina && staminaInView == nowVal)
			return;
		
		// A rise snaps to nowVal at once. A drop moves down DecAnimationSpeed (10) points per
		// second and never goes below nowVal, so a fall from 30 to 20 takes about one second.
		if(staminaInView < nowVal)
		{
			// 増加時ゲージ更新
			staminaInView = nowVal;
		}
		else if(nowVal < staminaInView)
		{
			// 減少時ゲージ更新
			staminaInView = Mathf.Max(
				staminaInView - (Time.deltaTime * DecAnimationSpeed),
				(float)nowVal
			);
		}

		// Above the maximum the main gauge is full and the excess is shown as a fraction of max:
		// with max 50 and a view value of 60 the ratios are 1 and 0.2.
		float normalGaugeRatio = staminaInView > maxVal ? 1 : staminaInView / maxVal;
		float overGaugeRatio = staminaInView > maxVal ? (staminaInView - maxVal) / maxVal : 0;

		mGaugeSprite.dimensions = new Vector2(normalGaugeRatio * GaugeMaxLength, mGaugeSprite.dimensions.y);

		if (overGaugeRatio > 0) {
			UnityUtility.Active(OverGaugeObject);
			mOverGaugeSprite.dimensions = new Vector2(overGaugeRatio * GaugeMaxLength, mOverGaugeSprite.dimensions.y);
		} else {
			UnityUtility.Deactive(OverGaugeObject);
		}

		// Cached only after drawing; the skip check also compares staminaInView, so the gauge
		// keeps redrawing while it drains.
		old_nowStamina = nowVal;
		old_maxStamina = maxVal;

		label.Text = string.Format("{0}/{1}", nowVal, maxVal);
	}

	private void UpdateTime()
	{
		timeLabel.Text = MakeStaminaRecoverText();
    }

    string MakeStaminaRecoverText()
	{
		System.TimeSpan left = UserManager.Instance.GetStaminaRecoverTimeLeft();

		// When no time is left, the label is blanked.
		if( left.Ticks <= 0 )
		{
			return string.Empty;
		}

		// One builder is cleared and reused by each call.
		sbMakeStaminaRecoverText.Length = 0;
		sbMakeStaminaRecoverText.Append( StringUtility.TIME_REMAIN );

		int seconds = Mathf.FloorToInt( ( float )left.TotalSeconds );
		
		// Wraps the total time left into one recovery period of staminaRecoverDuration minutes.
		// With a 5-minute period, 725 s left becomes 125 s, shown as 2 minutes and 05 seconds.
		seconds %= MasterManager.Instance.staminaRecoverDuration * 60; //回復時間1分につき60秒です
		
		sbMakeStaminaRecoverText.AppendFormat( "{0}:{1:D2}", UnityUtility.NumString( seconds / 60 ), seconds % 60 );

		return sbMakeStaminaRecoverText.ToString();
	}
}

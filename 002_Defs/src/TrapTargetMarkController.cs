/*
 * Target marker for a trap. Show activates it, tints the inner circle from a per-skill-kind colour
 * table and starts a small state machine held as a delegate. Update calls the current state each
 * frame: the inner circle scales from 0 to 1 over 0.3 s, holds at full size for about a second,
 * then keeps pulsing in size. Every state sets a cosine-varying alpha. Hide switches to the empty
 * state and deactivates the object.
 */
using UnityEngine;

/// <summary>
/// 罠（トラップ）ターゲットマーカーコントローラー
/// </summary>
public class TrapTargetMarkController : MonoBehaviour
{
    private static readonly float	AnimTime_InCircleScale	= 0.3f;
	
	[SerializeField]
	private GameObject		objInCircle;
	[SerializeField]
	private GameObject		objOutCircle;
	
    private tk2dCustomSprite spInCircle;
    private tk2dCustomSprite spOutCircle;
    /// <summary>
    /// The current state, called each frame with deltaTime. It is null until the first Show, and
    /// Update skips it then.
    /// </summary>
    private System.Action<float> action;
	private float	timer;
	
    private SkillKind skind = SkillKind.Num;    // スキル属性
	/// <summary>
	/// Scales the alpha computed by Alpha.
	/// </summary>
	private float	ALPHA_RATE = 0.85f;


	private void Reset()
	{
		// Keeps the current RGB but sets zero alpha and zero scale, so the circle stays invisible
		// until a state draws it.
		this.spInCircle.color		= GetColor32( 255 * spInCircle.color.r, 255 * spInCircle.color.g, 255 * spInCircle.color.b, 0 );
		this.spInCircle.gameObject.transform.localRotation= Quaternion.Euler( new Vector3( 0, 0, 0  ) );
		this.spInCircle.gameObject.transform.localScale	= Vector3.zero;
		this.timer = 0f;
		
		UnityUtility.Deactive( this.objOutCircle );
	}

    void Awake()
    {
        spInCircle = objInCircle.GetComponent<tk2dCustomSprite>();
        spOutCircle = objOutCircle.GetComponent<tk2dCustomSprite>();
    }

    void Start()
    {
        Reset();

    }
    void Update()
    {
        if ((spInCircle != null) && (spOutCircle != null) && (action != null))
        {
            action(Time.deltaTime);

        }
    }

    /// <summary>
    /// 表示中かどうか
    /// </summary>
    public bool IsShow
    {
        // True whenever the current state is anything other than the empty state that Hide sets.
        get { return (action != ACT_None); }
    }

    /// <summary>
    /// スキル発動位置を見せる
    /// </summary>
    /// <param name="sKind">スキル属性</param>
    public void Show(SkillKind sKind)
    {
        UnityUtility.Active(base.gameObject);
        this.skind = sKind;
        
        if ((spInCircle != null) && (spOutCircle != null))
        {
            // The table is indexed by the kind's integer value, so sKind must fall within its
            // range.
            spInCircle.color = SkillTargetMarkController.Config.VertexColor.FromSkind[(int)sKind];
        }
        
        // Runs after tinting, so the new RGB survives while alpha and scale are zeroed.
        Reset();

        SetAction(ACT_InCircleScale);
    }

    /// <summary>
    /// 非表示にする
    /// </summary>
    public void Hide()
    {
        SetAction(ACT_None);
        UnityUtility.Deactive(base.gameObject);
    }

    private void ACT_None(float deltaTime)
    {
    }

    private void ACT_InCircleScale(float deltaTime)
    {
        timer += deltaTime;
        // Example: after 0.15 s, rate is 0.5 and the circle is drawn at half scale.
        float rate = timer / AnimTime_InCircleScale;
        
        if (rate < 1f)
        {
        }
        else
        {
            // Clamps the final frame to full scale. SetAction also zeroes the timer, so the hold
            // state counts from 0.
            rate = 1f;
            SetAction(ACT_ScaleFinished);
        }
        
		// Both ends are 0, so the rotation stays at 0 throughout.
		float rotation	= Mathf.LerpAngle(   0f, 0f, rate );
        float scale     = Mathf.Lerp(   0f, 1f, rate );

		spInCircle.color = GetColor32( 255 * spInCircle.color.r, 255 * spInCircle.color.g, 255 * spInCircle.color.b, Alpha );
		
		spInCircle.gameObject.transform.localRotation	= Quaternion.Euler( new Vector3( 0, 0, rotation ) );
        spInCircle.gameObject.transform.localScale      = new Vector3( scale , scale , scale);
    }
	
	private void ACT_ScaleFinished( float deltaTime )
	{
		timer	+= deltaTime;
		
		spInCircle.color = GetColor32( 255 * spInCircle.color.r, 255 * spInCircle.color.g, 255 * spInCircle.color.b, Alpha );
		
		spInCircle.gameObject.transform.localRotation	= Quaternion.Euler( new Vector3( 0, 0, 0 ) );
		spInCircle.gameObject.transform.localScale		= Vector3.one;
		
		// After just over one second of holding, the pop state takes over and runs until Hide.
		if ( timer > 1f )
		{
			timer = 0f;
			
			SetAction( ACT_Pop );
		}
	}
	
	private void ACT_Pop( float deltaTime )
	{
		spInCircle.color = GetColor32( 255 * spInCircle.color.r, 255 * spInCircle.color.g, 255 * spInCircle.color.b, Alpha );
		
		spInCircle.gameObject.transform.localRotation	= Quaternion.Euler( new Vector3( 0, 0, 0  ) );
		// Keeps the circle at full size, swelling it slightly in time with PopRate.
		spInCircle.gameObject.transform.localScale		= Vector3.one * PopRate;
	}

    private void SetAction(System.Action<float> nextAction)
    {
        action = nextAction;
        timer = 0;
    }

	// cosの値を見て調整する最低Alpha
	const float ALPHA_CORRECT_MIN = 60f;

	float Alpha
	{
		get
		{
			// Equals (196 + 60·cos(2π·time)) × 0.85, which swings between 115.6 and 217.6 once per
			// second.
			return ( 256 - (0f + ALPHA_CORRECT_MIN) + ( Mathf.Cos( UnityEngine.Time.time * Mathf.PI * 2f ) * (0f + ALPHA_CORRECT_MIN) ) ) * ALPHA_RATE;
		}
	}

	float PopRate
	{
		get
		{
			float value = Mathf.Cos( UnityEngine.Time.time * Mathf.PI * 2f );
			
			// Rests at 1 while the cosine is negative and rises to at most 1.05 otherwise, so the
			// circle swells for half of each second.
			return ( value < 0 ? 1f : 1f + value * 0.05f );
		}
	}

	private Color32 GetColor32( float r255, float g255, float b255, float a255 )
	{
		// The byte casts drop fractions, for example 217.6 becomes 217.
		return new Color32( ( byte )r255, ( byte )g255, ( byte )b255, ( byte )a255 );
	}
}

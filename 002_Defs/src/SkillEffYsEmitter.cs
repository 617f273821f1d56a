using UnityEngine;
public class SkillEffYsEmitter : MonoBehaviour
{
	public const float TIME_PRE_EFF = 0.8f;
	public const float TIME_DELAY_SHOOT = 0.945f;
	public const float TIME_SHOOT_ANIM = 1.1800001f;
	public const float TIME_DESTROY_DELAY = 0.5f;
	public const float TIME_TOTAL_EFF = 2.125f;
	public const float TIME_DELAY_DESTROY_SELF = 2.625f;
    [SerializeField]
    GameObject obj;
	AnimationController actl;

    [SerializeField]
    GameObject objEff;
    [SerializeField]
	bool isFlip;
	int aid;

	AudioClip preSe;
	public AudioClip PreSe { get { return preSe;} }

	FieldRootController fieldRoot;

    public GameObject CreateEffect(int assetid, GameUtility.UnitStand userStand)
    {
		// Enemy-side users get isFlip true, which later turns the effect 180 degrees around the y
		// axis.
		this.isFlip = UnityUtility.isEnemy( userStand );

		// The asset is loaded only when no object is assigned yet; a serialized obj keeps aid at
		// 0, so Dispose will not hand it back to the factory.
		if( obj == null ) {
			obj = UnitFactory.Instance.GetUnitSkillObject<GameObject>( assetid );
			aid = assetid;
		}

        if (obj != null)
        {
			// preSe is only overwritten when a child named "pre" has an AudioSource with a clip;
			// otherwise any earlier clip stays.
			Transform trns = obj.transform.Find("pre");
			if( trns != null ) {
				GameObject goEffPre = trns.gameObject;
				AudioSource audio = goEffPre.GetComponent<AudioSource>();
				if( audio != null && audio.clip != null ) {
					this.preSe = audio.clip;
				}
			}

			GameUtility.ChangeLayersRecursively( obj, "Game" );
			actl = obj.GetComponentInChildren<AnimationController>();

			// 回転設定( y回転 )
			obj.transform.localRotation = Quaternion.Euler( 0f, this.isFlip ? 180 : 0f, 0f );

			// The effect is returned stopped and hidden, so nothing shows until Play runs.
			Prepare();
        }
		return obj;
    }

	/**
	 * 初期化
	 */
	void Prepare()
	{
        if (obj != null && actl != null)
        {
			actl.Stop();
			UnityUtility.Deactive( actl.gameObject );
			UnityUtility.Deactive( obj );
        }
    }

    public void PlayAfterDelay(FieldRootController fieldRoot, float delayTime)
    {
		this.fieldRoot = fieldRoot;

		// 再生前に必ず消す
		Prepare();

		// 再生
		Invoke( "Play", delayTime );
    }

	void Play()
	{
		PlayPreEffect();

		// Measured from Play, the shoot animation starts at 0.945 s and Dispose runs at 2.625 s;
		// these calls are found by method name, so renaming the methods silently stops them.
		Invoke( "PlayShootAnimation", TIME_DELAY_SHOOT  );

		// 自殺
		Invoke( "Dispose", TIME_DELAY_DESTROY_SELF );
	}

	void PlayPreEffect()
	{
		if ( obj != null && actl != null )
		{
			// 画面を揺らす
			if( fieldRoot != null && fieldRoot.IsShaking() == false ) {
				fieldRoot.StartShake( TIME_PRE_EFF , 2.0f );
			}
			UnityUtility.Active( obj );
		}
	}

	void PlayShootAnimation()
	{
		if ( obj != null && actl != null )
		{
			// 画面を揺らす
			if( fieldRoot != null && fieldRoot.IsShaking() == false ) {
				fieldRoot.StartShake( 0.88500005f, 1.25f );
			}
			if( actl.SE != null ) {
				SoundManager.Instance.PlayOneShot(actl.SE);
			}
			actl.Play( null, null);
		}
	}

    public void Dispose()
    {
    	// Stopping the shake here ends any shake started by either phase, even if it is still
    	// running.
    	if( fieldRoot != null ) {
			fieldRoot.StopShake();
			fieldRoot = null;
    	}
        if (obj != null && aid > 0)
        {
			if( actl != null ) {
            	actl.Stop();
			}
            UnitFactory.Instance.DestroySkillObject(aid, obj);
        	obj = null;
        }
    }
}

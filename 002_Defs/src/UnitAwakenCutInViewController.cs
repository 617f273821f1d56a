/*
 * Plays a unit awakening cut-in as a game overlay. Setup loads the cut-in materials of the units
 * before and after awakening and swaps them into the bone animation of a prefab instance that it
 * creates or reuses. Show plays the clip and schedules decoration effects, sound effects and the
 * effect callback on fixed delays, taking the short or long tables according to isShortVer. When
 * the animation sends the "stop" tag, FinishEvent follows two seconds later, stopping the
 * animation and calling Show's callback. Show uses the controller set by Setup, so Setup must
 * succeed first.
 */
using System.Collections;
using UnityEngine;

public class UnitAwakenCutInViewController : MonoBehaviour, IGameOverlayView
	, IAnimationReceiver
{
	//アニメーションのプレファブの指定
	[SerializeField]
	private GameObject	animPrefab;
	private GameObject	animObj;	

	//SEサウンドデータの格納変数
	[SerializeField]
	private AudioClip[]	m_se_ary;
    //SEタイミングの格納変数
    [SerializeField]
    private float[]	m_se_delay = { 0.05f, 0.875f, 2.83f, 2.91f, 2.99f, 3.07f, 3.15f, 3.91f, 4.55f, 6.3f};
    private float[] m_se_delay_short = { 0.05f,  0.875f, 2.35f, 4.0f };

    AnimationController anim;

    System.Action finishCallback;
    //演出リクエストとの際の変数
    System.Action effect_and_replace_callback;
    /// <summary>
    /// Seconds after Show at which effectCallback runs, for the short and the long version.
    /// </summary>
    float time_offset_effect_start_short = 3.7f;
    float time_offset_effect_start_long = 6.0f;

	//演出エフェクトのデータを格納
	private float[] time_offset_eff_long = { 0.45f, 2.87f, 6.3f };
	/// <summary>
	/// Effects, method names and delays are paired by index: Show invokes invoke_names_long[i]
	/// after time_offset_eff_long[i], and that method creates the matching effect, for example
	/// EffPlayDeco02 at 2.87 s.
	/// </summary>
	private GameEffect[] eff_deco_long = { GameEffect.AwakenCutInDeco01, GameEffect.AwakenCutInDeco02, GameEffect.AwakenCutInDeco03, };

	//演出メソッドのデータを格納
	private string[] invoke_names_long = { "EffPlayDeco01", "EffPlayDeco02", "EffPlayDeco03", };

	//演出エフェクトのデータを格納
	private float[] time_offset_eff_short = { 0.45f, 4.0f };
	/// <summary>
	/// The short version has no second decoration, so EffPlayDeco03 reads eff_deco_short[1], which
	/// holds the Deco03 effect.
	/// </summary>
	private GameEffect[] eff_deco_short = { GameEffect.AwakenCutInDeco01, GameEffect.AwakenCutInDeco03 };

	//演出メソッドのデータを格納
	private string[] invoke_names_short = { "EffPlayDeco01",  "EffPlayDeco03" };


    /// <summary>
    /// Local depth for the effects: Deco03 sits at -100, the others at -500.
    /// </summary>
    private const float EFF_Z = -500f;
	private const float EFF_Z_03 = -100f;


	// ショートカット判定
	[SerializeField]
	private bool isShortVer = false;

	//演出
	private IGameMain helper;
	private bool cached;

	void Awake()
	{

    }

    void Start()
    {

    }

    void Update()
    {
    }

    //覚醒デモを読み込むオブジェクトの構築
    public void Build(IGameMain _helper, bool _cached)
    {
        this.helper = _helper;
        this.cached = _cached;
    }

    //覚醒デモ再生中確認
    public bool AnimPlaying { get { return false; } }

    //覚醒デモキャッシュ確認
    public bool Cached { get { return cached; } }

    /// <summary>
    /// Returns true only when both units' materials were found and swapped into the animation.
    /// </summary>
    public bool Setup(int before_unit_id, int after_unit_id)
    {
		//切り替え前と切り替え後のユニットIDをセットして覚醒デモ用のマテリアルデータを生成
		Material[] mats_before_char = UnitFactory.Instance.GetUnitCutinMaterials(before_unit_id);
		Material[] mats_after_char = UnitFactory.Instance.GetUnitCutinMaterials(after_unit_id);
		return Setup(mats_before_char, mats_after_char);
    }

	/// <summary>
	/// 覚醒前、後のキャラクターのマテリアルの差し替え関数
	/// </summary>
    private bool Setup(Material[] mats_before_char, Material[] mats_after_char)
    {
	        //覚醒前のキャラクターのリード
            if (mats_before_char == null)
            {
		        return false;
            }
	        //覚醒後のキャラクターのリード
	        if (mats_after_char == null)
            {
		        return false;
            }
            // Show plays clip m_se_ary[i] after m_se_delay[i] for every index, so the two arrays
            // must match in length.
            if (m_se_ary == null || m_se_delay == null || m_se_ary.Length != m_se_delay.Length)
            {
		        return false;
            }
			//アニメーションの初期化
	        this.SetAnim();
			//ボーンアニメーション
	        SmoothMoves.BoneAnimation bone_anim = anim.BoneAnim;
	        // Puts the prefab's own materials back first, so a reused instance is matched against
	        // its original slots rather than the previous unit's materials.
	        bone_anim.RestoreOriginalMaterials();

            //覚醒前と覚醒後のマテリアルを差し替えたかどうかのチェック
	        bool cut_before = false;
	        bool cut_after = false;

            //ボーンアニメーションの全てのマテリアルを取得し、cutin内での情報書き換え
	        foreach (Material m in bone_anim.mMaterialSource)
	        {
                // Both slots are filled, so the remaining source materials need no check.
                if (cut_before && cut_after)
                {
		            break;
                }
		        // gameobject name is cutin01 ?
		        foreach (Material mat_before_char in mats_before_char)
                {
			        if (cut_before)
				        break;
			        // In each list only a material whose name contains "Cutin01" qualifies. The
			        // before unit's material replaces the slot named with "Awk_chara01", the after
			        // unit's the slot with "Awk_chara02", and each slot is swapped at most once.
			        if (mat_before_char.name.IndexOf("Cutin01") >= 0 &&
				        m.name.IndexOf("Awk_chara01") >= 0)
			        {
				        bone_anim.SwapMaterial(m, mat_before_char);
						m.name = "Awk_chara01";	
								
						cut_before = true;
			        }
		        }
		        // gameobject name is cutin02 ?
		        foreach (Material mat_after_char in mats_after_char)
                {
			        if (cut_after)
				        break;
			        if (mat_after_char.name.IndexOf("Cutin01") >= 0 &&
				        m.name.IndexOf("Awk_chara02") >= 0)
			        {
				        bone_anim.SwapMaterial(m, mat_after_char);
						m.name = "Awk_chara02";
				
				        cut_after = true;
			        }
		        }
	        }
	        if (cut_before == false || cut_after == false)
            {
		        return false;
            }
		    return true;
	}

	/// <summary>
	/// Moves the animation receiver from any previous controller to the active one, so
	/// ReceiveMessage gets its tags; with the default argument the body prefab is activated.
	/// </summary>
	private void SetAnim(bool withLogo = false)
	{
		if (anim)
		{
			anim.DetachReceiver();
		}

		// Logoプレファブはないため、本体プレファブをロゴありなしで振り分ける。
		this.ActiveAnim(!withLogo);
		anim.AttachReceiver(this);
	}

	// 普通のキャラクタープレファブを使うとき
	private void ActiveAnim(bool active)
	{
		if (active == false)
		{
			if (animObj)
			{
				UnityUtility.Deactive(animObj);
			}
			return;
		}

		// The first call creates the prefab under this object at its local origin, and later calls
		// toggle the existing instance off and on; the controller, if present, is then stopped so
		// playback begins only from Show.
		if (!animObj)
		{
			animObj = Instantiate(animPrefab) as GameObject;
			animObj.transform.parent = gameObject.transform;
			animObj.transform.localPosition = Vector3.zero;
			UnityUtility.Deactive(animObj);
		}
		else
		{
			UnityUtility.Deactive(animObj);
			UnityUtility.Active(animObj);
		}

		anim = animObj.GetComponent<AnimationController>();
		if (anim)
		{
			anim.Stop();
		}
	}

    
    //覚醒演出ロード完了時、再生開始時にここが呼ばれる。
    public void Show(System.Action callback, bool animated, System.Action effectCallback)
    {
        // "awk_b02" for the short version, "awk_b01" for the long one.
        string anim_name = "awk_b0" + (this.isShortVer ? 2 : 1);
        //再生時に演出リクエストとの際用
        effect_and_replace_callback = effectCallback;

        this.finishCallback = callback;

		int deco_length = isShortVer ? (eff_deco_short.Length) : (eff_deco_long.Length);
		// Invoke runs each decoration method by name after its delay, without regard to the
		// animation's progress.
		for (int index = 0; index < deco_length; ++index)
		{
			if (isShortVer == true)
			{
				Invoke(invoke_names_short[index], time_offset_eff_short[index]);
			}
			else
			{
				Invoke(invoke_names_long[index], time_offset_eff_long[index]);
			}
		}

        // anima
        anim.Play(anim_name);

        //再生時の演出リクエストとの際
        if (isShortVer)
        {
            Invoke("EffectWithReplaceStart", time_offset_effect_start_short);
        }
        else
        {
            Invoke("EffectWithReplaceStart", time_offset_effect_start_long);
        }


        //SE再生
        deco_length = m_se_delay.Length;
        // One coroutine per sound; the count comes from m_se_delay, which Setup checked against
        // m_se_ary's length.
        for (int q = 0; q < deco_length; ++q)
        {
		       StartCoroutine(CO_PlaySE(m_se_ary[q], m_se_delay[q]));
        }

        anim.Play(anim_name);
    }

    IEnumerator CO_PlaySE(AudioClip seClip, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (seClip != null)
        {
            SoundManager.Instance.PlayOneShot(seClip);
        }
    }

    //覚醒演出リクエスト開始時
    void EffectWithReplaceStart()
    {
        if (effect_and_replace_callback != null)
        {
            effect_and_replace_callback();
        }
    }

    //覚醒演出終了時　置き換え対象、演出対象から帰ってくるコールバックメソッド
    void FinishEvent()
    {
        // Runs two seconds after the "stop" tag; a missing controller or callback is skipped.
        if (anim != null)
        {
	        anim.StopToDisable();
        }
        if (finishCallback != null)
        {
            finishCallback();
        }
    }


	/// <summary>
	/// 演出用エフェクト生成関数
	/// </summary>
	private void EffPlayDeco01()
	{
		EffectController eff_object = GameFactory.Instance.CreateEffect(
			isShortVer ? eff_deco_short[0] : eff_deco_long[0]).GetComponent<EffectController>();
		eff_object.gameObject.transform.parent = this.gameObject.transform;
        eff_object.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, EFF_Z); 
		eff_object.Play();
	}

	private void EffPlayDeco02()
	{
		EffectController eff_object = GameFactory.Instance.CreateEffect(
			isShortVer ? eff_deco_short[1] : eff_deco_long[1]).GetComponent<EffectController>();
		// Parented to the animation instance instead of this object, so the effect follows that
		// instance.
		eff_object.gameObject.transform.parent = anim.gameObject.transform;
        eff_object.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, EFF_Z); 
		eff_object.Play();
	}

	private void EffPlayDeco03()
	{
		EffectController eff_object = GameFactory.Instance.CreateEffect(
			isShortVer ? eff_deco_short[1] : eff_deco_long[2]).GetComponent<EffectController>();
		eff_object.gameObject.transform.parent = anim.gameObject.transform;
        eff_object.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, EFF_Z_03); 
		eff_object.Play();
	}
    

    //覚醒デモ非表示呼び出し時
    public void Hide(System.Action callback)
    {
        // Nothing is hidden here; the callback runs at once.
        if (callback != null)
        {
            callback();
        }
    }
    
    //アニメーションから信号が返ってきて起こる処理
    public void ReceiveMessage(AnimationController subject, string tag)
    {
        if (tag == "stop")
        {
            Invoke("FinishEvent", 2.0f);
        }
    }
}

/*
 * Shows an awaken-point counter, an orb sprite with a "×N" label, for either the player side or
 * the enemy side. Setup hides the object when its side has no awaken unit, or when it is the enemy
 * counter outside battle. Otherwise Setup reads the starting count from
 * GamePlayManager.Instance.AwkPoint and picks the sprite, label offset and scales for battle or MP
 * mode. SetCount and AddCount cap the count at Awaken.Config.PtMax and can start a short pop of
 * the orb. SetAwakenChainReadyState turns on a pulsing label alpha. Update drives both animations
 * from Time.deltaTime.
 */
using UnityEngine;

public class AwakenPtController : MonoBehaviour
{
    /// <summary>
    /// The pop grows the orb from 1.0 to 1.3 times its base scale over 0.15 s, then snaps back to
    /// the base scale.
    /// </summary>
    private const float POP_TIME = 0.15f;
    private const float POP_SCALE_MIN = 1.0f;
    private const float POP_SCALE_MAX = 1.3f;

    public GameObject m_obj_orb;
    private tk2dCustomSprite m_sp_orb;
    public GameObject m_objNumberLabel;
    private tk2dTextMesh m_numberLabel;
    /// <summary>
    /// Selects the side. True reads AwkPoint[0] and uses the player sprites; false reads
    /// AwkPoint[1] and uses the enemy sprite.
    /// </summary>
    public bool m_isPlayer;
    public int m_count;
    /// <summary>
    /// Seconds since the chain-ready state turned on; it drives the cosine alpha pulse.
    /// </summary>
    private float m_alpha_time;
    private float m_timer;
    private bool m_isPop;

    private bool m_hasAwakenReady = false;

    /// <summary>
    /// Base orb scale chosen by Setup, 0.8 in MP mode and 1.0 otherwise; the pop animation
    /// multiplies it.
    /// </summary>
    private float m_orbScale = 1f;

    /// <summary>
    /// Captured once in Awake so repeated Setup calls offset from the authored x instead of
    /// stacking offsets.
    /// </summary>
    private float m_numberLabelBaseX;
    
    void Awake()
    {
        // Setup relies on these cached components, so Awake must have run first.
        m_numberLabel = m_objNumberLabel.GetComponent<tk2dTextMesh>();
        m_numberLabelBaseX = m_objNumberLabel.transform.localPosition.x;
        m_sp_orb = m_obj_orb.GetComponent<tk2dCustomSprite>();
        
    }

	// Use this for initialization
	void Start ()
    {
	
	}

    /// <summary>
    /// 敵か味方か再設定する
    /// </summary>
    /// <param name="hasAwakenUnitPlayers">プレイヤー陣営に覚醒キャラが居るかどうか</param>
    /// <param name="hasAwakenUnitEnemies">敵陣営に覚醒キャラが居るかどうか</param>
    /// <param name="isMpMode">MPモードか否か</param>
    public void Setup(bool hasAwakenUnitPlayers, bool hasAwakenUnitEnemies, bool isMpMode)
    {
        // Animation state is cleared before the early returns, so a counter hidden here carries no
        // leftover pop.
        m_timer = 0;
        m_isPop = false;
        m_count = 0;


        if(m_isPlayer && !hasAwakenUnitPlayers)
        {
            UnityUtility.Deactive(gameObject);
            return;
        }
        if(!m_isPlayer && !hasAwakenUnitEnemies)
        {
            UnityUtility.Deactive(gameObject);
            return;
        }

        // Only the enemy counter is hidden outside battle; the player counter stays visible there
        // with a different sprite.
        if(!GamePlayManager.IsBattle && !m_isPlayer)
        {
            UnityUtility.Deactive(gameObject);
            return;
        }
        UnityUtility.Active(gameObject);

        if (m_isPlayer)
        {
            m_count = GamePlayManager.Instance.AwkPoint[0];
            string spriteName = "ico_awkpoint_p";
            // Label y offset is -4 in battle; outside battle it is -2 in MP mode and 0 otherwise.
            float offsetPosY = -4f;
            
            if (!GamePlayManager.IsBattle)
            {
                spriteName = "ico_awkpoint";
                offsetPosY = isMpMode ? -2f : 0f;
                
                
            }

            // MPモードなら数字表示位置を調整
            var pos = m_objNumberLabel.transform.localPosition;
            // Moves the label 7 units left of its original x in MP mode.
            m_objNumberLabel.transform.localPosition = new Vector3(m_numberLabelBaseX - (isMpMode ? 7f : 0f), offsetPosY, pos.z);

            m_sp_orb.spriteId = m_sp_orb.GetSpriteIdByName(spriteName);
            
            m_numberLabel.useGradient = false;
            m_numberLabel.textureGradientX = 3;
            m_numberLabel.textureGradientY = 4;
            

        }
        else
        {
            m_count = GamePlayManager.Instance.AwkPoint[1];
            string orbName = "ico_awkpoint_e";
            m_sp_orb.spriteId = m_sp_orb.GetSpriteIdByName(orbName);

            m_numberLabel.useGradient = false;
            m_numberLabel.textureGradientX = 4;
            m_numberLabel.textureGradientY = 4;
        }

        m_orbScale = isMpMode ? 0.8f : 1.0f;
        m_obj_orb.transform.localScale = Vector3.one * m_orbScale;
        m_objNumberLabel.transform.localScale = Vector3.one;
        // The label transform is reset to one, so only the text mesh scale differs: 0.93 in MP
        // mode, 1.2 otherwise.
        m_numberLabel.scale = Vector3.one * (isMpMode ? 0.93f : 1.2f);

        UpdateNumberText();
    }

    /// <summary>
    /// 数字を更新する
    /// </summary>
    private void UpdateNumberText()
    {

        UpdateNumberTextCore();

    }

    /// <summary>
    /// 数字を更新
    /// </summary>
    private void UpdateNumberTextCore()
    {
        // For example, a count of 3 shows as "×3".
        UnityUtility.SetText(m_numberLabel, string.Format("×{0}", m_count));

    }

    /// <summary>
    /// カウントを設定する
    /// </summary>
    /// <param name="count">セットするカウント</param>
    /// <param name="isPopAnimation">変化時の拡縮アニメを行うか</param>
    public void SetCount(int count, bool isPopAnimation)
    {
        // Only an upper bound is applied. With a cap of 5, a count of 7 becomes 5, and negative
        // values pass through unchanged.
        m_count = count > (int)Awaken.Config.PtMax ? (int)Awaken.Config.PtMax : count;
        if (isPopAnimation)
        {
            m_isPop = true;
            m_timer = 0;
        }
        
        UpdateNumberText();
    }

    /// <summary>
    /// 覚醒スキル使用状態を設定する(チェイン中)
    /// </summary>
    /// <param name="hasAwakenChainReady">覚醒ユニットがチェイン中だったらtrue</param>
    public void SetAwakenChainReadyState(bool hasAwakenChainReady)
    {
        // Acts only on a change, so repeated true calls do not restart the pulse.
        if(m_hasAwakenReady != hasAwakenChainReady)
        {
            if(hasAwakenChainReady)
            {
                // アルファアニメタイマーを0にする
                m_alpha_time = 0;
            }
            m_hasAwakenReady = hasAwakenChainReady;
        }
    }
    
    /// <summary>
    /// カウントを増分する
    /// </summary>
    /// <param name="n">増分するカウント</param>
    /// <param name="isPopAnimation">変化時の拡縮アニメを行うか</param>
    public void AddCount(int n, bool isPopAnimation)
    {
        // Goes through SetCount, so the same cap applies: a count of 4 plus 3 with a cap of 5
        // gives 5.
        SetCount( m_count + n ,isPopAnimation );
    }
	
	// Update is called once per frame
	void Update ()
    {
        float deltaTime = Time.deltaTime;

        UpdateAlphaForAwakenSkillReady(deltaTime);

        PopAnimation(deltaTime);
	}

    /// <summary>
    /// 覚醒スキル発動可能時にアルファアニメ実行
    /// </summary>
    /// <param name="deltaTime"></param>
    private void UpdateAlphaForAwakenSkillReady(float deltaTime)
    {
        float alpha = 0f;
        if (m_hasAwakenReady)
        {
            m_alpha_time += deltaTime;
            // Equals |cos(pi·t)|, which has a one-second period: alpha is 1 at t = 0, 0 at t = 0.5
            // and 1 again at t = 1.
            alpha = Mathf.Abs(Mathf.Cos(m_alpha_time * 360 * Mathf.Deg2Rad / 2));
            
        }
        else
        {
            // A fixed alpha of 1 also restores full opacity once the pulsing stops.
            alpha = 1f;
        }

        if (m_numberLabel != null)
        {
            m_numberLabel.color = new Color(m_numberLabel.color.r, m_numberLabel.color.g, m_numberLabel.color.b, alpha);
        }

    }

    /// <summary>
    /// 増減時の拡縮アニメ
    /// </summary>
    /// <param name="deltaTime"></param>
    private void PopAnimation(float deltaTime)
    {
        if (!m_isPop)
        {
            return;
        }
        m_timer += deltaTime;
        // Example: at m_timer 0.075, t is 0.5 and scale is 1.15; in MP mode the result is 1.15 ×
        // 0.8 = 0.92.
        float t = Mathf.Clamp(m_timer / POP_TIME, 0.0f, 1.0f);
        if (t >= 1.0f)
        {
            m_isPop = false;
            m_obj_orb.transform.localScale = Vector3.one * m_orbScale;
        }
        else
        {
            float scale = POP_SCALE_MIN + (POP_SCALE_MAX - POP_SCALE_MIN) * t;
            // Multiplying by m_orbScale also sets z to the base scale.
            m_obj_orb.transform.localScale = new Vector3(scale, scale, 1.0f) * m_orbScale;
        }
    }
}

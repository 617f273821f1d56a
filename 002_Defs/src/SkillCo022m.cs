/*
 * Plays a railgun skill as a small state machine driven by Update. StartEffect clears any earlier
 * run and loads the skill object from UnitFactory. It places the object at the attacker's cell,
 * mirrored for enemy-side attackers, picks up three sound clips and a shockwave effect, then
 * requests Wait. After one second, Railgun starts the animation and schedules the sounds and
 * shockwave through Invoke, and after 1.82 s IsStartHit turns true. PlaySkillHitEffect queues a
 * cRock per breakable field object, which shakes and then removes it. When every rock is done and
 * 5 s have passed, End calls Dispose and IsEnd becomes true.
 */
using UnityEngine;
using System.Collections.Generic;
public class SkillCo022m : MonoBehaviour
{
    /// <summary>
    /// Converts elapsed seconds into frame indices. For example, 0.5 s is frame 15.
    /// </summary>
    const float FPS = 30.0f;
    int m_assetId = 0;
    GameObject m_skillObj;
    AnimationController m_animCtrl;
    bool m_isFlip = false;
    EffectController m_efcShockWave;
    Vector2 m_efcShockWavePos = Vector2.zero;
    Vector3 m_atkPos = Vector3.zero;

    UnitController m_atkUnit;
    int m_atkCol = 0;
    int m_atkRow = 0;
    bool m_isStartHit = false;
    FieldRootController m_fieldRoot;
    UnitRootController m_unitRoot;

    /// <summary>
    /// StartEffect gives this object this local Z.
    /// </summary>
    const float m_skillZOffSet = 61f;

    Vector3 m_scale = Vector3.zero;
    /// <summary>
    /// PlaySkillHitEffect fills this list, ExecRailgun updates it each frame, and Dispose clears
    /// it.
    /// </summary>
    List<cRock> m_rockList = new List<cRock>();

    AudioClip m_seCoinUp;
    AudioClip m_seSpark;
    AudioClip m_seShot;
    //ステート
    private eState m_ePreState = eState.None;
    private eState m_eNowState = eState.None;
    private eState m_eNxtState = eState.None;
    /// <summary>
    /// The array is indexed by eState value. None (-1) has no slot, so Update checks for None
    /// before indexing.
    /// </summary>
    private cState[] m_state = new cState[(int)eState.Num];
    public enum eState
    {
        None = -1,

        Wait,
        Railgun,

        End,

        Num,
    }

    private delegate void stateFunc(cState _st);

    /// <summary>
    /// Pairs an init run once on entry with an exec run every frame. m_animTimer holds the seconds
    /// spent in the state.
    /// </summary>
    private class cState
    {
        public stateFunc m_init;
        public stateFunc m_exec;
        public float m_animTimer;
        public cState(stateFunc _init, stateFunc _exe)
        {
            m_init = _init;
            m_exec = _exe;
            m_animTimer = 0.0f;
        }
        public float Frame
        {
            get { return this.m_animTimer * FPS; }
        }
    }

    /////////////////////////////////////////////////////////////
    // State変更.
    void changeState(eState _state)
    {
        // This only records the request; Update applies it on its next run. The last request in a
        // frame wins, and requesting the current state does nothing.
        m_eNxtState = _state;
    }

    /////////////////////////////////////////////////////////////
    // 初期化.
    void Start()
    {
        // Unity runs Start before the first Update, so the table is filled before any requested
        // state is applied. Wait needs no entry action.
        m_state[(int)eState.Wait] = new cState(null, stateFunc_ExecWait);
        m_state[(int)eState.Railgun] = new cState(stateFunc_InitRailgun, stateFunc_ExecRailgun);
        m_state[(int)eState.End] = new cState(stateFunc_InitEnd, stateFunc_ExecEnd);
    }


    /////////////////////////////////////////////////////////////
    // 解放.
    void Dispose()
    {
        // PlayEffectShockWave reparents the shockwave under this object. Dispose moves it back
        // under the skill object before that object is returned, so it travels with the object.
        if (m_efcShockWave != null)
        {
            m_efcShockWave.Stop();
            if (m_skillObj != null)
            {
                m_efcShockWave.transform.SetParent(m_skillObj.transform);
            }
            m_efcShockWave.transform.localPosition = Vector3.zero;
            m_efcShockWave.transform.localScale = Vector3.one;
            m_efcShockWave.gameObject.SetActive(false);
            m_efcShockWave = null;
        }
        if (m_animCtrl != null)
        {
            m_animCtrl.Stop();
        }
        if (m_skillObj != null)
        {
            // The skill object goes back to UnitFactory under the same asset id it was taken with.
            UnitFactory.Instance.DestroySkillObject(m_assetId, m_skillObj);
            m_skillObj = null;
        }

        // Clearing all three states stops Update from running any state and makes IsEnd return
        // true.
        m_ePreState = eState.None;
        m_eNowState = eState.None;
        m_eNxtState = eState.None;
        m_atkUnit = null;
        m_isStartHit = false;
        m_rockList.Clear();
    }

    /////////////////////////////////////////////////////////////
    // 更新.
    void Update()
    {
        //ステート更新.
        if (m_eNxtState != eState.None && m_eNxtState != m_eNowState)
        {
            m_ePreState = m_eNowState;
            m_eNowState = m_eNxtState;
            // The timer is reset before init, so each visit to a state counts time from zero.
            m_state[(int)m_eNowState].m_animTimer = 0.0f;

            if (m_state[(int)m_eNowState].m_init != null) { m_state[(int)m_eNowState].m_init(m_state[(int)m_eNowState]); }
        }
        //更新.
        if (m_eNowState != eState.None)
        {
            // The timer advances before exec, so the first exec in a state already sees one
            // frame's time.
            m_state[(int)m_eNowState].m_animTimer += Time.deltaTime;

            if (m_state[(int)m_eNowState].m_exec != null) { m_state[(int)m_eNowState].m_exec(m_state[(int)m_eNowState]); }
        }
    }

    public void StopEffect()
    {
        Dispose();
    }

    public void StartEffect(ISkillHandler _handler, UnitController _atkUnit, UnitRootController _unitRoot, FieldRootController _fieldRoot)
    {
        gameObject.SetActive(true);

        //z位置を設定.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, m_skillZOffSet);

        // The scale shrinks as F_COL grows. For example, an F_COL of 5 would give 0.8.
        m_scale = Vector3.one * (4.0f / GamePlayManager.F_COL);

        // This must run before the fields below are set, because Dispose clears them.
        StopEffect();
        m_atkUnit = _atkUnit;

        //UnitFactory利用準備.
        m_assetId = _handler.AssetId;

        m_unitRoot = _unitRoot;
        m_fieldRoot = _fieldRoot;

        //攻撃ポジション取得.
        Vector2 atk = _unitRoot.FiledDefaultPos[_handler.Col, _handler.Row];
        m_atkPos = new Vector3(atk.x, atk.y, UnitController.layer1);
        m_atkCol = _handler.Col;
        m_atkRow = _handler.Row;

        // An enemy-side attacker mirrors the object 180 degrees around Y. It also places the
        // shockwave on the positive-x side instead of the negative-x side.
        m_isFlip = UnityUtility.isEnemy(m_atkUnit.Stand);

        //オブジェクト生成.
        m_skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(m_assetId);
        if (m_skillObj != null)
        {
            SetMaterials(m_skillObj);
            //レイヤー.
            GameUtility.ChangeLayersRecursively(m_skillObj, "Game");

            // アニメ.
            m_animCtrl = m_skillObj.GetComponent<AnimationController>();
            // A newly added controller gets the asset id with autoplay and flip off. An existing
            // controller keeps its own settings.
            if (m_animCtrl == null)
            {
                m_animCtrl = m_skillObj.AddComponent<AnimationController>();
                m_animCtrl.Id = m_assetId;
                m_animCtrl.PlayAutomatically = false;
                m_animCtrl.Flip = false;
            }
            // Passing false keeps the local values, and the position, scale and rotation are then
            // set explicitly.
            m_skillObj.transform.SetParent(this.gameObject.transform, false);
            m_skillObj.transform.localPosition = m_atkPos;

            m_skillObj.transform.localScale = m_scale;
            m_skillObj.transform.localRotation = Quaternion.Euler(0f, m_isFlip ? 180f : 0f, 0f);

            //se取ってくる
            var auSources = m_skillObj.GetComponents<AudioSource>();
            if (auSources != null)
            {
                for (var i = 0; i < auSources.Length; ++i)
                {
                    var auSource = auSources[i];
                    if (auSource == null || auSource.clip == null)
                        continue;
                    var clipName = auSource.clip.name;
                    // Clips are matched by exact name; sources with other clips are ignored.
                    if (clipName == "se_index_railgun_01")
                        m_seCoinUp = auSource.clip;
                    else if (clipName == "se_index_railgun_02")
                        m_seSpark = auSource.clip;
                    else if (clipName == "se_index_railgun_03")
                        m_seShot = auSource.clip;
                }
            }

            //エフェクト.
            m_efcShockWave = GetEffectCtrl(m_skillObj, "co022_eff_rg", false);
        }

        //スキル準備.
        prepare();

        // ステート.
        changeState(eState.Wait);
    }

    private void prepare()
    {
        // Both the skill object and the animation object stay hidden until the Railgun state
        // activates them.
        if (m_skillObj != null && m_animCtrl != null)
        {
            m_animCtrl.Stop();
            UnityUtility.Deactive(m_animCtrl.gameObject);
            UnityUtility.Deactive(m_skillObj);
        }
    }

    //終了.
    public bool IsEnd()
    {
        // This is also true right after StartEffect, until the next Update applies the requested
        // Wait state.
        if (m_eNowState == eState.None) { return true; }
        return false;
    }

    public bool IsStartHit()
    {
        return m_isStartHit;
    }

    /////////////////////////////////////////////////////////////
    // Wait.
    void stateFunc_ExecWait(cState _st)
    {
        // Wait holds for one second before firing.
        if (_st.m_animTimer < 1.0f) { return; }

        changeState(eState.Railgun);
    }

    /////////////////////////////////////////////////////////////
    // レールガン.
    void stateFunc_InitRailgun(cState _st)
    {
        UnityUtility.Active(m_skillObj);
        m_animCtrl.Play(null, null);
        // Invoke looks these methods up by name, so renaming them silently stops the calls. The
        // shockwave at 1.82 s matches the hit threshold in stateFunc_ExecRailgun.
        Invoke("PlayEffectShockWave", 1.82f);
        if (m_seCoinUp != null)
            SoundManager.Instance.PlayOneShot(m_seCoinUp);
        Invoke("PlaySeSpark", 0.7f);
        Invoke("PlaySeShot", 1.8f);
    }

    void PlaySeSpark()
    {
        if (m_seSpark != null)
            SoundManager.Instance.PlayOneShot(m_seSpark);
    }

    void PlaySeShot()
    {
        if (m_seShot != null)
            SoundManager.Instance.PlayOneShot(m_seShot);
    }

    void PlayEffectShockWave()
    {
        if (m_efcShockWave != null)
        {
            var laserMargin = 0f;
            // This is the spacing between cells [0,0] and [1,0] of the field root, used as one
            // cell width.
            var distance = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[0, 0], m_fieldRoot.FiledDefaultPos[1, 0]));
            if (m_isFlip)
            {
                // The wave is centred between the cell in front of the attacker and the far row.
                // When there is no cell in front, it sits one spacing beyond the attacker. For
                // example, a non-flipped attacker in row 3 gets the midpoint of rows 0 and 2.
                if (m_atkRow == GamePlayManager.F_ROW - 1)
                {
                    m_efcShockWavePos = m_unitRoot.FiledDefaultPos[m_atkCol, m_atkRow];
                    m_efcShockWavePos.x += distance;
                }
                else
                {
                    var start = m_unitRoot.FiledDefaultPos[m_atkCol, m_atkRow + 1];
                    var end = m_unitRoot.FiledDefaultPos[m_atkCol, GamePlayManager.F_ROW - 1];
                    m_efcShockWavePos = Vector2.Lerp(start, end, 0.5f);
                }
            }
            else
            {
                if (m_atkRow == 0)
                {
                    m_efcShockWavePos = m_unitRoot.FiledDefaultPos[m_atkCol, m_atkRow];
                    m_efcShockWavePos.x -= distance;
                }
                else
                {
                    var start = m_unitRoot.FiledDefaultPos[m_atkCol, 0];
                    var end = m_unitRoot.FiledDefaultPos[m_atkCol, m_atkRow - 1];
                    m_efcShockWavePos = Vector2.Lerp(start, end, 0.5f);
                }
            }
            // The wave is reparented under this object so it stays put when the skill object
            // moves. Z -170 places it at a fixed depth in front.
            m_efcShockWave.transform.SetParent(this.gameObject.transform);
            m_efcShockWave.transform.localPosition = new Vector3(m_efcShockWavePos.x + laserMargin, m_efcShockWavePos.y, -170f);
            m_efcShockWave.transform.localScale = m_scale;
            m_efcShockWave.Play();
        }
    }

    void stateFunc_ExecRailgun(cState _st)
    {
        // Once set, the flag stays true until Dispose.
        if (_st.m_animTimer > 1.82f)
        {
            m_isStartHit = true;
        }
        // With no rocks, isEndRock is true, so End follows at 5 s. Rocks are updated after this
        // check, so one that finishes now is counted on the next frame.
        if (_st.m_animTimer > 5f && m_isStartHit && isEndRock())
        {
            changeState(eState.End);
        }
        for (int i = 0; i < m_rockList.Count; i++)
        {
            m_rockList[i].Update();
        }
    }


    /// <summary>
    /// An empty list counts as finished.
    /// </summary>
    private bool isEndRock()
    {
        for (int i = 0; i < m_rockList.Count; i++)
        {
            if (!m_rockList[i].IsEnd()) { return false; }
        }
        return true;
    }

    /////////////////////////////////////////////////////////////
    // 終了.
    void stateFunc_InitEnd(cState _st)
    {
        StopEffect();
    }
    void stateFunc_ExecEnd(cState _st)
    {
    }

    EffectController GetEffectCtrl(GameObject obj, string name, bool autoRemove)
    {
        var efcObject = obj.transform.Find(name);
        if (efcObject == null)
        {
            return null;
        }
        var efcObj = efcObject.gameObject;
        var efc = efcObj.GetComponent<EffectController>();
        if (efc == null)
        {
            efc = efcObj.AddComponent<EffectController>();
            efc.autoRemove = autoRemove;
            efc.playAutomatically = false;
            efc.useFactory = false;
        }
        return efc;
    }

    // スキルにあわせて地形破壊.
    public float PlaySkillHitEffect(ISkillHandler _handler, SkillController _skillCtrl, SkillController.StDefData _defData, int _layer, float _attackDelayTime)
    {
        // The delay grows 0.02 s per layer; for example, layer 3 gives 0.06 s. It is returned
        // whether or not a rock is added.
        var delay = _layer * 0.02f;

        // A rock is queued only when the defender's cell holds a breakable field object and the
        // handler is not SkillPillar.
        if (_skillCtrl.IsFieldObjBreak(_defData.col, _defData.row) && !_handler.IsHandlerType(SkillHandlerType.SkillPillar))
        {
            m_rockList.Add(new cRock(this.m_fieldRoot, m_atkCol, m_atkRow, _defData.col, _defData.row));

        }
        return delay;
    }

    private struct stAnimData
    {
        public stAnimData(float _xAddPos, float _xScl, float _yScl)
        {
            this.xAddPos = _xAddPos;
            this.xScl = _xScl;
            this.yScl = _yScl;
        }
        public float xAddPos;
        public float xScl;
        public float yScl;
    }

    private class cRock
    {
        /// <summary>
        /// Gives an x offset and scale for each 30 fps frame of the shake. The 19 entries last
        /// about 0.63 s.
        /// </summary>
        static stAnimData[] animData = new stAnimData[]
        {
            new stAnimData( 0.0f,1.2f,1.2f),
            new stAnimData(-5f,1.1f,1.1f),
            new stAnimData(5f,1.25f,1.25f),
            new stAnimData(-5f,1.1f,1.1f),

            new stAnimData( -1.66f,1.13f,1.13f),
            new stAnimData( 1.68f,1.16f,1.16f),
            new stAnimData( 5f,1.2f,1.2f),
            new stAnimData( 1.66f,1.16f,1.16f),
            new stAnimData( -1.68f,1.13f,1.13f),
            new stAnimData( -5.0f,1.1f,1.1f),

            new stAnimData( -3.33f,1.13f,1.13f),
            new stAnimData( -1.66f,1.16f,1.16f),
            new stAnimData( 0.0f,1.2f,1.2f),
            new stAnimData( -1.66f,1.16f,1.16f),
            new stAnimData( -3.33f,1.13f,1.13f),
            new stAnimData( -5.0f,1.1f,1.1f),
            new stAnimData( -3.33f,1.13f,1.13f),
            new stAnimData( -1.66f,1.16f,1.16f),
            new stAnimData( 0.0f,1.2f,1.2f),
        };


        private float m_delayTime = 0;
        private FieldRootController m_fieldRoot;


        private int m_atkCol;
        private int m_atkRow;
        private int m_fObjCol;
        private int m_fObjRow;

        private eFlow m_eFlow = eFlow.Delay;

        private FieldObjController m_fObj;
        private Vector3 m_initPos = Vector3.zero;
        private float m_animTimer;

        public cRock(FieldRootController _fieldRoot, int _atkCol, int _atkRow, int _fObjCol, int _fObjRow)
        {
            m_delayTime = 0f;
            m_fieldRoot = _fieldRoot;
            m_atkCol = _atkCol;
            m_atkRow = _atkRow;
            m_fObjCol = _fObjCol;
            m_fObjRow = _fObjRow;
            m_fObj = _fieldRoot.GetFieldObj(_fObjCol, _fObjRow);
            m_animTimer = 0f;
            m_eFlow = eFlow.Delay;

            // The starting world position is stored so the shake can restore it exactly.
            m_initPos = new Vector3(m_fObj.transform.position.x, m_fObj.transform.position.y, m_fObj.transform.position.z);

            float distance = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[0, 0], m_fieldRoot.FiledDefaultPos[1, 0]));
            float xDistance = Mathf.Abs(Vector3.Distance(m_fieldRoot.FiledDefaultPos[m_atkCol, m_atkRow], m_fieldRoot.FiledDefaultPos[m_fObjCol, m_fObjRow]));
            // The delay is 0.1 s per cell spacing of straight-line distance from attacker to
            // object. For example, three spacings gives 0.3 s, which staggers farther rocks.
            m_delayTime = (xDistance / distance) * 0.1f;

        }
        private float Frame
        {
            get { return this.m_animTimer * FPS; }
        }

        private enum eFlow
        {
            None,
            Delay,
            Exe,
            Wait,
            End,
        }

        public bool IsEnd()
        {
            if (m_eFlow == eFlow.End) { return true; }
            return false;
        }

        public void Update()
        {
            switch (m_eFlow)
            {
                case eFlow.Delay:
                    {
                        // The timer is compared before it is incremented, and reset on leaving, so
                        // Exe frames count from zero.
                        if (m_animTimer > m_delayTime)
                        {
                            m_animTimer = 0f;
                            m_eFlow = eFlow.Exe;
                        }
                        else
                        {
                            m_animTimer += Time.deltaTime;
                        }
                    }
                    break;
                case eFlow.Exe://アニメーション.
                    {
                        // The frame index is seconds times 30, truncated. Once it passes the last
                        // entry, position and scale are restored before waiting.
                        if ((int)Frame >= animData.Length)
                        {
                            m_fObj.transform.position = new Vector3(m_initPos.x, m_initPos.y, m_initPos.z);
                            m_fObj.transform.localScale = new Vector3(1f, 1f, 1f);
                            m_animTimer = 0f;
                            m_eFlow = eFlow.Wait;
                        }
                        else
                        {
                            Vector3 pos = m_fObj.transform.position;
                            float addXPos = animData[(int)Frame].xAddPos;
                            float xScl = animData[(int)Frame].xScl;
                            float yScl = animData[(int)Frame].yScl;

                            // Only x comes from the table; y and z keep their current values.
                            // Scale is reduced by 0.2, so the first entry's 1.2 becomes 1.0.
                            m_fObj.transform.position = new Vector3(m_initPos.x + addXPos, pos.y, pos.z);
                            m_fObj.transform.localScale = new Vector3(xScl - 0.2f, yScl - 0.2f, 1f);
                            m_animTimer += Time.deltaTime;
                        }
                    }
                    break;
                case eFlow.Wait:
                    {
                        // After one second of Wait, the field object is removed and the rock
                        // reports End, which isEndRock counts as done.
                        if (m_animTimer > 1.0f)
                        {
                            m_fieldRoot.RemoveFieldObj(m_fObjCol, m_fObjRow, true, 1f, true);
                            m_eFlow = eFlow.End;
                        }
                        else
                        {
                            m_animTimer += Time.deltaTime;
                        }
                    }
                    break;
                case eFlow.End:
                    {

                    }
                    break;
            }
        }
    }

    protected void SetMaterials(GameObject skillObj)
    {
        // Passing true includes inactive children, which matters because the skill object may
        // still be hidden. Only particles named shockwave_1 and shockwave_2 get a shared material;
        // all others are left unchanged.
        var particles = skillObj.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var particle in particles)
        {
            switch (particle.name)
            {
                case "shockwave_1":
                    var renderer = particle.GetComponent<ParticleSystemRenderer>();
                    renderer.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillReady02);
                    break;
                case "shockwave_2":
                    var renderer2 = particle.GetComponent<ParticleSystemRenderer>();
                    renderer2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.Co013hEff02);
                    break;
            }
        }
    }
}

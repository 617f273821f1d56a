/*
 * Sets up a thunder map effect. Create copies tuning values from an optional Param preset into
 * this component's fields, then passes them in one call to the EfcThunder component. The map
 * filter and flash filter GameObjects go along in that call, each with its colour. Destroy tears
 * down the thunder component and hides both filter objects. Start and Update are empty overrides,
 * so after Create the class holds no running logic of its own.
 */
using UnityEngine;




public class MapThunder : MapEfcBase
{
    //=========================================================
    //=========================================================
    public EfcThunder m_thun;

    //=========================================================
    //=========================================================
    public GameObject m_mapFilter;
    /// <summary>
    /// Both filter objects are handed to EfcThunder in Create and deactivated in Destroy. They are
    /// not destroyed.
    /// </summary>
    public GameObject m_flashFilter;

    private MeshRenderer m_renderer;

    //=========================================================
    //=========================================================
    public float m_thun_delayTimeMin = 0f;
    /// <summary>
    /// Serializable so a preset can be edited in the inspector and passed to Create. Its defaults
    /// equal the component field defaults, so a default Param gives the same result as passing null
    /// while the inspector values are unchanged.
    /// </summary>
    [System.Serializable]
    public class Param : MapEfcParam
    {
        /// <summary>
        /// Assigns one field per argument, in the same order as the argument list. Positional
        /// callers must keep that order, since most arguments share the float type and a swap still
        /// compiles.
        /// </summary>
        public Param(int _thun_num, float _thun_tickness, float _thun_fallSclYTime, float _thun_fallPosYTime, float _thun_delayTimeMin, float _thun_delayTimeMax, Color _thun_col, Color _mapFilter_col, Color _flashFilter_col, float _flashWaitRndMinTime, float _flashWaitRndMaxTime, float _flashFadeInTime, float _flashFadeOutTime, float _flashAlpha)
        {
            m_thun_num = _thun_num;
            m_thun_thickness = _thun_tickness;
            m_thun_fallSclYTime = _thun_fallSclYTime;
            m_thun_fallPosYTime = _thun_fallPosYTime;
            m_thun_delayTimeMin = _thun_delayTimeMin;
            m_thun_delayTimeMax = _thun_delayTimeMax;
            m_thun_col = _thun_col;
            m_mapFilterCol = _mapFilter_col;
            m_flashFilterCol = _flashFilter_col;
            m_flashWaitRndMinTime = _flashWaitRndMinTime;
            m_flashWaitRndMaxTime = _flashWaitRndMaxTime;
            m_flashFadeInTime = _flashFadeInTime;
            m_flashFadeOutTime = _flashFadeOutTime;
            m_flashAlpha = _flashAlpha;
        }
        public int         m_thun_num = 1;
        public float       m_thun_thickness = 80.0f;
        public float       m_thun_fallSclYTime = 0.2f;
        public float       m_thun_fallPosYTime = 0.2f;
        public float       m_thun_delayTimeMin = 0.0f;
        public float       m_thun_delayTimeMax = 1.0f;
        public Color       m_thun_col = new Color(1, 1, 1, 1);
        public Color       m_mapFilterCol = new Color(0, 0, 1, 0.2f);
        public Color       m_flashFilterCol = new Color(1, 1, 1, 0.0f);
        public float       m_flashWaitRndMinTime = 1.0f;
        public float       m_flashWaitRndMaxTime = 5.0f;
        public float       m_flashFadeInTime = 0.2f;
        public float       m_flashFadeOutTime = 2.0f;
        public float       m_flashAlpha = 0.65f;
    }
    //=========================================================
    //=========================================================
    float m_range = 1600f;
    public float m_width = 4000;
    public float m_height = 4000;
    public int   m_thun_num = 1;
    public float m_thickness = 80.0f;
    public float m_thun_fallSclYTime = 0.2f;
    public float m_thun_fallPosYTime = 0.2f;
    public float m_thun_delayTimeMax = 1.0f;
    public Color m_thunCol = new Color(1, 1, 1, 1);
    public Color m_mapFilterCol = new Color(0, 0, 1, 0.2f);
    public Color m_flashFilterCol = new Color(1, 1, 1, 0.0f);
    public float m_flashWaitRndMinTime = 1.0f;
    public float m_flashWaitRndMaxTime = 5.0f;
    public float m_flashFadeInTime = 0.2f;
    public float m_flashFadeOutTime = 2.0f;
    public float m_flashAlpha = 0.65f;

    //=========================================================
    //=========================================================
    public override void Start()
    {
    }

    /// <summary>
    /// Fields must be filled before the single call to m_thun.Create, because that call reads them
    /// all at once.
    /// </summary>
    public override void Create(float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null)
    {
        // A null param keeps the current field values. These are the declared defaults or whatever
        // the inspector set.
        if (_param != null)
        {
            // This is a direct cast, so a MapEfcParam of another subclass throws
            // InvalidCastException rather than falling back to the defaults.
            Param param = ((Param)_param);
            m_thun_num = param.m_thun_num;
            m_thickness = param.m_thun_thickness;
            m_thun_fallSclYTime = param.m_thun_fallSclYTime;
            m_thun_fallPosYTime = param.m_thun_fallPosYTime;
            m_thun_delayTimeMin = param.m_thun_delayTimeMin;
            m_thun_delayTimeMax = param.m_thun_delayTimeMax;
            m_thunCol = param.m_thun_col;
            m_mapFilterCol = param.m_mapFilterCol;
            m_flashFilterCol = param.m_flashFilterCol;
            m_flashWaitRndMinTime = param.m_flashWaitRndMinTime;
            m_flashWaitRndMaxTime = param.m_flashWaitRndMaxTime;
            m_flashFadeInTime = param.m_flashFadeInTime;
            m_flashFadeOutTime = param.m_flashFadeOutTime;
            m_flashAlpha = param.m_flashAlpha;
        }

        // Width and height always come from the arguments, never from the param, and are applied
        // after the param copy.
        m_width = _width;
        m_height = _height;
        // The range simply mirrors the height, e.g. a 4000 by 2000 map gives a range of 2000.
        m_range = m_height;
        // m_thun must already be assigned, e.g. in the inspector. It is dereferenced here without
        // the null check that Destroy uses.
        m_thun.Create(m_width, m_height, m_thun_num, m_thickness, m_thun_fallSclYTime, m_thun_fallPosYTime, m_thun_delayTimeMin, m_thun_delayTimeMax, m_thunCol, m_mapFilterCol, m_mapFilter, m_flashFilterCol, m_flashFilter, m_flashWaitRndMinTime, m_flashWaitRndMaxTime, m_flashFadeInTime, m_flashFadeOutTime, m_flashAlpha);
    }


    /// <summary>
    /// A second call does nothing more. m_thun is nulled after its Destroy, and the filters are
    /// already inactive.
    /// </summary>
    public override void Destroy()
    {
        if (m_thun != null)
        {
            m_thun.Destroy();
            m_thun = null;
        }
        // Filters are only hidden and their references kept, unlike m_thun, which is released.
        if (m_mapFilter != null)
        {
            m_mapFilter.SetActive(false);
        }
        if (m_flashFilter != null)
        {
            m_flashFilter.SetActive(false);
        }
    }

    public override void Update()
    {
    }
}

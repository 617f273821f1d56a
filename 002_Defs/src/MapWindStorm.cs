/*
 * Sets up a wind storm map effect from three optional parts: wind streaks driven by EfcWind, and
 * two EfcDust layers for leaves and dust. Create optionally copies a Param preset into this
 * component's fields and sets the range to the map height. It then creates each assigned part with
 * its own slice of the settings. Destroy tears down each part and clears its reference. Start and
 * Update are empty overrides.
 */
using UnityEngine;


public class MapWindStorm : MapEfcBase
{
    //=========================================================
    //=========================================================
    public EfcWind m_wind;
    /// <summary>
    /// Leaves and dust share the EfcDust type and differ only in the values each receives in
    /// Create.
    /// </summary>
    public EfcDust m_leaf;
    public EfcDust m_dust;

    //=========================================================
    //=========================================================
    [System.Serializable]
    public class Param : MapEfcParam
    {
        /// <summary>
        /// Assigns one field per argument, in the same order as the argument list. The leaf and
        /// dust groups have the same types in the same order, so swapping them positionally still
        /// compiles.
        /// </summary>
        public Param(int _wind_num, float _waveTime, float _wave_mov, float _wave_h, float _wind_shaking_w, Vector3 _wind_size, Vector3 _wind_scale, int _leaf_num, float _leaf_size, float _leaf_shaking_w, float _leaf_drop_mov, Vector3 _leaf_scale, int _dust_num, float _dust_size, float _dust_shaking_w, float _dust_drop_mov, Vector3 _dust_scale)
        {
            m_wind_num = _wind_num;
            m_waveTime = _waveTime;
            m_wave_mov = _wave_mov;
            m_wave_h = _wave_h;
            m_wind_shaking_w = _wind_shaking_w;
            m_wind_size = _wind_size;
            m_wind_scale = _wind_scale;
            m_leaf_num = _leaf_num;
            m_leaf_size = _leaf_size;
            m_leaf_shaking_w = _leaf_shaking_w;
            m_leaf_drop_mov = _leaf_drop_mov;
            m_leaf_scale = _leaf_scale;
            m_dust_num = _dust_num;
            m_dust_size = _dust_size;
            m_dust_shaking_w = _dust_shaking_w;
            m_dust_drop_mov = _dust_drop_mov;
            m_dust_scale = _dust_scale;
        }

        public int     m_wind_num = 30;
        public float   m_waveTime = 1.0f;
        /// <summary>
        /// The sign is kept as given and is passed straight through to EfcWind.
        /// </summary>
        public float   m_wave_mov = -1600.0f;
        public float   m_wave_h = 8.0f;
        public float   m_wind_shaking_w = 600.0f;
        public Vector3 m_wind_size = new Vector3(300, 10, 1);
        public Vector3 m_wind_scale = new Vector3(1, 1, 1);
        public int     m_leaf_num = 20;
        public float   m_leaf_size = 100.0f;
        public float   m_leaf_shaking_w = 800.0f;
        public float   m_leaf_drop_mov = 1800.0f;
        public Vector3 m_leaf_scale = new Vector3(1, 1, 1);
        public int     m_dust_num = 40;
        public float   m_dust_size = 800.0f;
        public float   m_dust_shaking_w = 800.0f;
        public float   m_dust_drop_mov = 1000.0f;
        public Vector3 m_dust_scale = new Vector3(1, 1, 1);
    }
    //=========================================================
    //=========================================================
    float m_range = 1600f;
    
    public float m_width = 4000;
    public float m_height = 4000;
    public int   m_wind_num = 30;
    public float m_waveTime = 1.0f;
    public float m_wave_mov = -1600.0f;
    public float m_wave_h = 8.0f;
    public float m_wind_shaking_w = 600.0f;
    public Vector3 m_wind_size = new Vector3(300, 10, 1);
    public Vector3 m_wind_scale = new Vector3(1, 1, 1);
    public int     m_leaf_num = 20;
    public float   m_leaf_size = 100.0f;
    public float   m_leaf_shaking_w = 800.0f;
    public float   m_leaf_drop_mov = 1800.0f;
    public Vector3 m_leaf_scale = new Vector3(1, 1, 1);
    public int     m_dust_num = 40;
    public float   m_dust_size = 800.0f;
    public float   m_dust_shaking_w = 800.0f;
    public float   m_dust_drop_mov = 1000.0f;
    public Vector3 m_dust_scale = new Vector3(1, 1, 1);

    //=========================================================
    //=========================================================
    public override void Start()
    {
    }


    /// <summary>
    /// All fields are settled before any part is created, so every part sees the same final values.
    /// </summary>
    public override void Create(float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null)
    {
        // A null param keeps the current field values, which are the declared defaults or the
        // inspector settings.
        if (_param != null)
        {
            // This is a direct cast, so a MapEfcParam of another subclass throws
            // InvalidCastException instead of using the defaults.
            Param param = ((Param)_param);
            m_wind_num = param.m_wind_num;
            m_waveTime = param.m_waveTime;
            m_wave_mov = param.m_wave_mov;
            m_wave_h = param.m_wave_h;
            m_wind_shaking_w = param.m_wind_shaking_w;
            m_wind_size = param.m_wind_size;
            m_wind_scale = param.m_wind_scale;
            m_leaf_num = param.m_leaf_num;
            m_leaf_size = param.m_leaf_size;
            m_leaf_shaking_w = param.m_leaf_shaking_w;
            m_leaf_drop_mov = param.m_leaf_drop_mov;
            m_leaf_scale = param.m_leaf_scale;
            m_dust_num = param.m_dust_num;
            m_dust_size = param.m_dust_size;
            m_dust_shaking_w = param.m_dust_shaking_w;
            m_dust_drop_mov = param.m_dust_drop_mov;
            m_dust_scale = param.m_dust_scale;
        }

        m_width = _width;
        m_height = _height;
        // The range mirrors the height, e.g. a 4000 by 2000 map gives 2000 to all three parts.
        m_range = m_height;
        // Each part is optional and skipped when unassigned, so a storm of only dust or only wind
        // still works.
        if (m_wind != null)
        {
            m_wind.Create(m_range, m_wind_num, m_waveTime, m_wave_mov, m_wave_h, m_wind_shaking_w, m_wind_size, m_wind_scale);
        }
        if (m_leaf != null)
        {
            // The leaf and dust calls have the same shape. Only the values taken from their own
            // field group differ.
            m_leaf.Create(m_range, m_leaf_num, m_leaf_size, m_leaf_shaking_w, m_leaf_drop_mov, m_leaf_scale, false);
        }
        if (m_dust != null)
        {
            m_dust.Create(m_range, m_dust_num, m_dust_size, m_dust_shaking_w, m_dust_drop_mov, m_dust_scale, false);
        }
    }


    /// <summary>
    /// A second call does nothing, because each reference is nulled after its Destroy. A Create
    /// after Destroy also skips every part for the same reason.
    /// </summary>
    public override void Destroy()
    {
        if (m_wind != null)
        {
            m_wind.Destroy();
            m_wind = null;
        }
        if (m_leaf != null)
        {
            m_leaf.Destroy();
            m_leaf = null;
        }
        if (m_dust != null)
        {
            m_dust.Destroy();
            m_dust = null;
        }
    }

    public override void Update()
    {
    }
}

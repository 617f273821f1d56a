using UnityEngine;

public class FieldMapWeather : MonoBehaviour
{
	/// <summary>
	/// マップ上で出すエフェクトの列挙型.
	/// </summary>
	public enum eMapEfc
	{
		None = -1,
		Rain,                           // 雨.
		Snow,                           // 雪.
		Wind,                           // 風.
		Dust,                           // ほこり.
		Leaf,                           // 木の葉.
		Sparks,                         // 火の粉.
		GodRay,                         // 光線.
		Num
	}

	/// <summary>
	/// マップの天候の列挙型.
	/// </summary>
	public enum eWeather
	{
		None = -1,
		Sunny,							// 晴れ.
		HeatHaze,                       // 陽炎.
		BurningHeat,					// 炎天.
		Rain,                           // 雨.
		HeavyRain,                      // 大雨.
		StrongWind,                     // 強風.
		WindStorm,                      // 暴風.
		Sunshine,                       // 日差し.
		LightFog,						// 薄い霧 or 雲 or 靄.
		DarkCloud,						// 暗雲.
		Brazen,							// 黄砂.
		Snow,                           // スノー.
		SnowStorm,                      // 猛吹雪.
		Sakura,							// 桜舞.
		Momizi,							// 紅葉.
		Num
	};

	[SerializeField]
	private Camera m_cam;										// カメラの参照.
	/// <summary>
	/// Indexed by (int)eWeather, so both arrays need eWeather.Num slots; None (-1) must never be
	/// used as an index.
	/// </summary>
	public GameObject[]				       m_efcObj = new GameObject[(int)eWeather.Num];	// 天気の親オブジェクト.
	private GameObject[]			       m_efcInst = new GameObject[(int)eWeather.Num];	// 天気のインスタンス.

	private eWeather				       m_weather = eWeather.None;	// 現在の天気.

	// パラメータ.
	private float m_width = 3200f;						// マップの長さ.
	private float m_height = 3200f;					// マップの高さ.

	// マップの論理スクリーンサイズ
	private Vector2 m_screen = Vector2.zero;

	public FieldMapWeather()
	{

	}

	void Start()
	{

	}

	void Update()
	{
	}

	/// <summary>
	/// 天気の開始.
	/// </summary>
	/// <param name="_weather">新しい天気.</param>
	/// <param name="_mapWidth">マップの横幅.</param>
	/// <param name="_mapHeight">マップの縦幅.</param>
	/// <param name="_mapCam">マップカメラ.</param>
	/// <param name="_screen">マップの論理スクリーンサイズ.</param>
	/// <param name="_mapTex">マップのテクスチャ.</param>
	public void StartWeather(eWeather _weather,
						     float _mapWidth, float _mapHeight,
						     Camera _mapCam, Vector2 _screen, Texture2D[] _mapTex)
	{
		// パラメータ取得.
		m_width = _mapWidth;
		m_height = _mapHeight;
		m_cam = _mapCam;
		m_screen = _screen;

		// すでに同じ天気なら変更しない.
		if (m_weather == _weather) return;

		// 一旦終わる.
		EndWeather();

		// NULLが登録されていたら何もしない.
		if (m_efcObj[(int)_weather] == null) return;

		// 更にインスタンス化が行われていないならインスタンス化.
		if (m_efcInst[(int)_weather] == null)
		{
			// インスタンス化.
			GameObject instance = GameObject.Instantiate(m_efcObj[(int)_weather]);

			// インスタンスがNullなら不満げなまま終わるが強制終了させない.
			if (instance == null) return;

			// 親を設定.
			instance.transform.parent = gameObject.transform;
			instance.transform.position = gameObject.transform.position;

			// インスタンスを登録.
			m_efcInst[(int)_weather] = instance;
		}

		// エフェクトの処理が生成時に決まる場合があるため、ここで設定を行う．
		m_efcInst[(int)_weather].GetComponent<MapEfcBase>().Create(m_width, m_height, m_cam, m_screen, Vector2.one, _mapTex, null);

		// 天気を登録.
		m_weather = _weather;
	}

	/// <summary>
	/// 天気終了.
	/// </summary>
	public void EndWeather()
	{
		// 消す.
		for (int i = 0; i < m_efcInst.Length; i++)
		{
			if (m_efcInst[i] != null)
			{
				// エフェクト側の削除.
				m_efcInst[i].GetComponent<MapEfcBase>().Destroy();

				// 破棄.
				GameObject.Destroy(m_efcInst[i]);
				m_efcInst[i] = null;
			}
		}

		// 天気なし.
		m_weather = eWeather.None;
	}
}

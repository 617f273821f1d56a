/*
 * Describes one map node by type, data id and terrain, and maps each terrain to an element and a
 * level through a fixed static table. GetAttr, GetAttrLv and GetAttrData each scan that table in
 * order for the terrain. None, or any terrain not in the table, gives eAttr.None, -1 or null
 * respectively.
 */
using UnityEngine;
using System;

/// <summary>
/// ノードの情報クラスです
/// </summary>
[Serializable]
public class FmNodeInfo
{
	// ノードの属性値
	public enum eAttr
	{
		None = 0,
		Fire,
		Water,
		Wood,
		Holy,
		Dark,
		Nothing,
		Num,
	}

	// ノードタイプ
	public enum eNodeType
	{
		None = 0,
		Boss,
		Empty,
		TreasureBox,
		Key,
		Portal,
		Num,
	}

	// 地形
	public enum eTerrain
	{
		None = 0,
		FireField,
		Volcanic,
		Lava,
		WaterField,
		Ocean,
		Frozen,
		Bush,
		Forest,
		Jungle,
		LightField,
		LightFlower,
		HolyField,
		DarkField,
		Poison,
		Abyss,
		Plain,
		Desert,
		Wilderness,
		Num,
	}

	public class AttrData
	{
		public eTerrain m_terrain;	// 地形
		public eAttr m_attr;		// 属性
		public int m_attrLv = -1;		// 属性Lv

		public AttrData(eTerrain _eTerrain, eAttr _eAttr, int _attrLv)
		{
			m_terrain = _eTerrain;
			m_attr = _eAttr;
			m_attrLv = _attrLv;
		}
	}

	/// <summary>
	/// The size is eTerrain.Num - 1 = 18: one entry per terrain except None. Adding a terrain needs
	/// a new entry here, otherwise the initializer no longer matches the size and the code fails to
	/// compile. For example, Lava maps to Fire, level 3, while Plain, Desert and Wilderness all map
	/// to Nothing, level 1.
	/// </summary>
	public static AttrData[] m_attrData = new AttrData[(int)eTerrain.Num-1]
	{
		// ↓の行が後になる場合は、MapEditorのFmMapWindowのspritetypeの並びも見直すように！
		new AttrData(eTerrain.FireField,	eAttr.Fire,		1),
		new AttrData(eTerrain.Volcanic,		eAttr.Fire,		2),
		new AttrData(eTerrain.Lava,			eAttr.Fire,		3),
		
		new AttrData(eTerrain.WaterField,	eAttr.Water,	1),
		new AttrData(eTerrain.Ocean,		eAttr.Water,	2),
		new AttrData(eTerrain.Frozen,		eAttr.Water,	3),
		
		new AttrData(eTerrain.Bush,			eAttr.Wood,		1),
		new AttrData(eTerrain.Forest,		eAttr.Wood,		2),
		new AttrData(eTerrain.Jungle,		eAttr.Wood,		3),
		
		new AttrData(eTerrain.LightField,	eAttr.Holy,		1),
		new AttrData(eTerrain.LightFlower,	eAttr.Holy,		2),
		new AttrData(eTerrain.HolyField,	eAttr.Holy,		3),
		
		new AttrData(eTerrain.DarkField,	eAttr.Dark,		1),
		new AttrData(eTerrain.Poison,		eAttr.Dark,		2),
		new AttrData(eTerrain.Abyss,		eAttr.Dark,		3),
		
		new AttrData(eTerrain.Plain,		eAttr.Nothing,	1),
		new AttrData(eTerrain.Desert,		eAttr.Nothing,	1),
		new AttrData(eTerrain.Wilderness,	eAttr.Nothing,	1),
	};

	public FmNodeInfo(eNodeType _type, int _dataId, eTerrain _terrain = eTerrain.None)
	{
		m_eType = _type;
		m_dataId = _dataId;
		m_eTerrain = _terrain;
	}

	public eNodeType m_eType = eNodeType.None;	// ノードタイプ
	public eTerrain m_eTerrain = eTerrain.None;	// 地形
	public int m_dataId = -1;					// データID
	

	/// <summary>
	/// ノードの属性を取得します
	/// </summary>
	public eAttr GetAttr()
	{
		for(int i = 0; i < m_attrData.Length; ++i)
		{
			if(m_attrData[i].m_terrain == m_eTerrain)
			{
				return m_attrData[i].m_attr;
			}
		}
		return eAttr.None;
	}

	/// <summary>
	/// ノードの属性値（Lv）を取得します
	/// </summary>
	public int GetAttrLv()
	{
		for(int i = 0; i < m_attrData.Length; ++i)
		{
			if(m_attrData[i].m_terrain == m_eTerrain)
			{
				return m_attrData[i].m_attrLv;
			}
		}

		return -1;
	}
	
	// 地形を取得
	public static AttrData GetAttrData(eTerrain _terrain)
	{
		for(int i = 0; i < m_attrData.Length; ++i)
		{
			if(m_attrData[i].m_terrain == _terrain)
			{
				return m_attrData[i];
			}
		}

		return null;
	}
}

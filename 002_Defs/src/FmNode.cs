/*
 * Places a map node in world space by turning its grid indices (block, then dot within the block)
 * into coordinates from the geometry held by the shared m_core; GetPos returns the dot's centre.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class FmNode
{
	public int m_ctrlId = -1;
	public int m_parent = -1;
	public int m_index = -1;
	public List<int> m_next = new List<int>();
	public int m_warp = -1;

	public int m_blk_x;
	public int m_blk_y;
	public int m_dot_x;
	public int m_dot_y;

	/** 表示レベル */
	[NonSerialized]
	public int m_lv;
	public FmMapCore m_core;

	public FmNodeInfo m_info = new FmNodeInfo(FmNodeInfo.eNodeType.None, -1, FmNodeInfo.eTerrain.None);
	public int m_blkIdx = -1;

	public FmNode(FmMapCore _core, int _ctrlId, int _index, int _parent)
	{
		m_core = _core;
		m_ctrlId = _ctrlId;
		m_index = _index;
		m_parent = _parent;
	}

	public float BLK_LT_X
	{
		get
		{
			return m_core.MAP_LT_X + m_core.BLK_W * m_blk_x;
		}
	}

	/// <summary>
	/// Block rows count upward from the map's bottom edge: with MAP_LT_Y 0, Map_H 100 and BLK_H 10,
	/// block row 0 has its top edge at -90.
	/// </summary>
	public float BLK_LT_Y
	{
		get
		{
			return m_core.MAP_LT_Y - m_core.Map_H + m_core.BLK_H * (m_blk_y + 1);
		}
	}

	public float DOT_LT_X
	{
		get
		{
			return BLK_LT_X + m_core.DOT_W * m_dot_x;
		}
	}

	public float DOT_LT_Y
	{
		get
		{
			return BLK_LT_Y - m_core.BLK_H + m_core.DOT_H * (m_dot_y + 1);
		}
	}

	public float DOT_C_X
	{
		get
		{
			return DOT_LT_X + m_core.DOT_W * 0.5f;
		}
	}

	public float DOT_C_Y
	{
		get
		{
			// The centre lies half a dot below the dot's top edge.
			return DOT_LT_Y - m_core.DOT_H * 0.5f;
		}
	}

	public UnityEngine.Vector3 GetPos()
	{
		return new UnityEngine.Vector3(DOT_C_X, DOT_C_Y, m_core.MapPos.z);
	}
}

/*
 * Holds FmNode objects keyed by int id, along with a starting node, and reports how many are
 * stored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ノードを管理するクラス
/// 主に処理がここで行われることになる
/// </summary>
public class FmNodeCtrl
{
	public FmNode m_rootNode;							// 開始ノード
	public Dictionary<int, FmNode> m_nodeDic 
		= new Dictionary<int, FmNode>();				// ノードの辞書

	public int m_id = -1;

	public FmNodeCtrl()
	{
	}
	
	// ノード数を表示
	public int GetNodeNum()
	{
		return m_nodeDic.Count;
	}
}

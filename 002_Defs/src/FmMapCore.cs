/*
 * Holds one map's grid geometry, node graph and tile tables, and derives layout coordinates from
 * chip size and chip counts. LoadNodeDataFromJson and LoadNodeData parse saved editor data and
 * hand it to loadNodeData, which overwrites the grid sizes, rebuilds the node controllers and the
 * index-to-label map, copies node data and tile tables, builds map chips and links each chip to
 * its eight neighbours. Chips are kept row by row in m_mapChipList, which GetMapChip indexes by x
 * and y. Each chip receives m_mapLayer when it is built, so the layer has to be set before
 * loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class FmMapCore {
	
	public int MapChip_W = 64;
	public int MapChip_H = 64;
	public int MapChipNum_X = 50;
	public int MapChipNum_Y = 50;
	/// <summary>
	/// Number of blocks per axis; with the defaults each block spans 50 / 10 = 5 chips
	/// (BlkSplit_W).
	/// </summary>
	public int MapSplit_X = 10;
	public int MapSplit_Y = 10;
	public int m_startNodeIdx;	//!< スタートノード番号
	public int m_endNodeIdx = -1;	//!< エンドノード番号
	public int m_dung_evt;	//!< ダンジョン解放イベント No.
	public List<FmNodeCtrl> m_nodeCtrlList = new List<FmNodeCtrl>();
	public FmMapData.NodeData m_nodeData = new FmMapData.NodeData();
	public float LAYER_Z_SPACE = -0.5f;
	public Vector3 MapPos = new Vector3 (0f,0f,0f);
	public GameObject m_mapChipObj;	//!< マップチップ用プレハブ
	public List<FmMapChip> m_mapChipList = new List<FmMapChip>();
	public FmMapLayer m_mapLayer;
	public List<FmMapData.AutoTileData> m_mapAtList = new List<FmMapData.AutoTileData>();
	public List<FmMapData.ChipAnimData> m_chipAnimList = new List<FmMapData.ChipAnimData>();
	public List<FmMapData.BigObjData> m_bigObjList = new List<FmMapData.BigObjData>();
	public FmMapData.MapEfcPrmPack m_efcPrmPack = new FmMapData.MapEfcPrmPack();
	/// <summary>
	/// Maps each node index to the block label built by getPosStr, filled during loading.
	/// </summary>
	public Dictionary<int, string> m_posStrDic = new Dictionary<int, string>(UnityUtility.IntComparer);

	//! コンストラクタ
	public FmMapCore(Vector3 _pos, GameObject _mapChipObj = null) {
		// Unity's bool conversion is false for null and for destroyed objects, so a destroyed
		// prefab is stored as null.
		if(_mapChipObj) {
			m_mapChipObj = _mapChipObj;
		} else {
			m_mapChipObj = null;
		}
		MapPos = _pos;
	}

	public float Map_W {
		// The integer product is converted to float, e.g. 64 * 50 = 3200.
		get { return MapChip_W*MapChipNum_X; }
	}
	public float Map_H {
		get { return MapChip_H*MapChipNum_Y; }
	}
	public int MapSplit_W {
		get { return MapSplit_X; }
	}
	public int MapSplit_H {
		get { return MapSplit_Y; }
	}
	public int BlkSplit_W { //5
		// Integer division, so any remainder is dropped: 50 / 10 = 5 chips per block.
		get { return MapChipNum_X / MapSplit_X; }
	}
	public int BlkSplit_H { //5
		get { return MapChipNum_Y / MapSplit_Y; }
	}
	public float MAP_LT_X { // レイアウト上左X座標
		// MapPos is the map centre; with MapPos.x 0 and Map_W 3200 the left edge is -1600. Y grows
		// upward, so the top edge adds half the height.
		get { return MapPos.x - Map_W/2f; }
	}
	public float MAP_LT_Y { // レイアウト上左Y座標
		get { return MapPos.y + Map_H/2f; }
	}
	public float MAP_RB_X { // レイアウト右下X座標
		get { return MapPos.x + Map_W/2f; }
	}
	public float MAP_RB_Y { // レイアウト右下Y座標
		get { return MapPos.y - Map_H/2f; }
	}
	public float BLK_W { //320
		// Block size in layout units: 3200 / 10 = 320.
		get { return Map_W/MapSplit_W; }
	}
	public float BLK_H { //320
		get { return Map_H/MapSplit_H; }
	}
	public float DOT_W {
		// One block divided by its chip count, 320 / 5 = 64, which is the chip width again.
		get { return BLK_W/BlkSplit_W; }
	}
	public float DOT_H {
		get { return BLK_H/BlkSplit_H; }
	}
	public int BlkNumW {
		// 50 / 5 = 10, matching MapSplit_X when the counts divide evenly.
		get { return MapChipNum_X / BlkSplit_W; }
	}
	public int BlkNumH {
		get { return MapChipNum_Y / BlkSplit_H; }
	}

	public void Update() {
		// Chips and layer are only driven once both a layer and a chip prefab are present.
		if(m_mapLayer != null&&m_mapChipObj != null) {
			for(int i=0; i<m_mapChipList.Count; ++i) {
				m_mapChipList[i].Update();
			}
			m_mapLayer.UpdateUV();
		}
	}

	//! ノード番号を指定してノードデータの取得
	public FmNode GetNode(int _index) {
		// Controllers are searched in list order and the first one holding the index wins; null
		// when none does.
		for(int i=0; i<m_nodeCtrlList.Count; ++i) {
			if(m_nodeCtrlList[i].m_nodeDic.ContainsKey(_index)) {
				return m_nodeCtrlList[i].m_nodeDic[_index];
			}
		}
		return null;
	}
	public FmMapData.NodeBase GetNodeBase(FmNodeInfo.eNodeType _type, int _dataId) {
		return m_nodeData.GetBase(_type, _dataId);
	}
	
	public void SetPos(Vector3 _pos) {
		// Only the stored position and the layer move here. CreateMapChipObj reads MapPos at the
		// time it runs.
		MapPos = new Vector3(_pos.x, _pos.y, _pos.z);
		if(m_mapLayer != null) { m_mapLayer.SetPos(_pos); }
	}
	
	//! マップチップオブジェクトの生成
	public void CreateMapChipObj() {
		for(int i=0; i<m_mapChipList.Count; ++i) {
			m_mapChipList[i].CreateChipObj(MapPos, m_mapChipObj, true);
		}
	}
	//! マップチップオブジェクトの破棄
	public void DestroyMapChipObj() {
		for(int i=0; i<m_mapChipList.Count; ++i) {
			m_mapChipList[i].DestroyChipObj();
		}
	}

	//! 全削除
	public void DestroyAll() {
		// Chip objects are destroyed before the list is cleared, since after clearing nothing
		// refers to them any more. The layer is destroyed only when one is set.
		DestroyMapChipObj();
		m_mapChipList.Clear();
		m_nodeData.Clear();
		m_nodeCtrlList.Clear();
		if(m_mapLayer != null) { m_mapLayer.DestroyLayer(); }
		m_mapAtList.Clear();
		m_posStrDic.Clear();
	}


	//! JSONから読み込み
	public bool LoadNodeDataFromJson(string _jsontxt) {
		FmMapData.saveEditorData data = JsonUtility.FromJson<FmMapData.saveEditorData>(_jsontxt);

		if(data == null) {
			return false;
		}
		// Returns false when parsing yields null, otherwise the result of loadNodeData.
		return loadNodeData(data);
	}



	public bool LoadNodeData(string _path) {
		FmMapData.saveEditorData data = FmMapData.LoadNodeData(_path);

		if(data == null) {
			return false;
		}
		return loadNodeData(data);
	}
	bool loadNodeData(FmMapData.saveEditorData _data) {
		// Reading m_header first means the data must carry a header array.
		int headerLength = _data.m_header.Length;

		// The sizes are assigned before anything else because getPosStr and the neighbour linking
		// below both read the split values.
		MapChip_W = _data.m_MapChip_W;
		MapChip_H = _data.m_MapChip_H;
		MapChipNum_X = _data.m_MapChipNum_X;
		MapChipNum_Y = _data.m_MapChipNum_Y;
		MapSplit_X = _data.m_MapSplit_X;
		MapSplit_Y = _data.m_MapSplit_Y;
		m_dung_evt = _data.m_dung_evt;

		m_startNodeIdx = _data.m_stNodeIdx;
		m_endNodeIdx = _data.m_edNodeIdx;
		{
			m_nodeCtrlList.Clear();
			m_posStrDic.Clear();
			for(int i=0; i<headerLength; ++i) {
				FmNodeCtrl nodeCtrl = new FmNodeCtrl();
				nodeCtrl.m_id = _data.m_header[i].m_ctrlId;
				FmNode[] tmpNode = new FmNode[_data.m_header[i].m_node.Length];
				for(int j=0; j<_data.m_header[i].m_node.Length; ++j) {
					tmpNode[j] = _data.m_header[i].m_node[j];
					// The back-reference lets each node reach this core.
					tmpNode[j].m_core = this;
					// Add throws on a repeated index, both within one controller and across all
					// controllers in m_posStrDic.
					nodeCtrl.m_nodeDic.Add(tmpNode[j].m_index, tmpNode[j]);
					m_posStrDic.Add(tmpNode[j].m_index, getPosStr(tmpNode[j].m_blk_x, tmpNode[j].m_blk_y));
				}
				// The root index has to name a node of this same controller, or the lookup throws.
				nodeCtrl.m_rootNode = nodeCtrl.m_nodeDic[_data.m_header[i].m_rootIdx];
				m_nodeCtrlList.Add(nodeCtrl);
			}
		}
		{
			// Arrays missing from the data are skipped, so their lists stay empty after the clear.
			m_nodeData.Clear();
			if(_data.m_boss != null) {
				for(int i=0; i<_data.m_boss.Length; ++i) {
					m_nodeData.m_boss.Add(_data.m_boss[i]);
				}
			}
			if(_data.m_empty != null) {
				for(int i=0; i<_data.m_empty.Length; ++i) {
					m_nodeData.m_empty.Add(_data.m_empty[i]);
				}
			}
			if(_data.m_treasure != null) {
				for(int i=0; i<_data.m_treasure.Length; ++i) {
					m_nodeData.m_treasure.Add(_data.m_treasure[i]);
				}
			}
			if(_data.m_key != null) {
				for(int i=0; i<_data.m_key.Length; ++i) {
					m_nodeData.m_key.Add(_data.m_key[i]);
				}
			}
			if(_data.m_portal != null) {
				for(int i=0; i<_data.m_portal.Length; ++i) {
					m_nodeData.m_portal.Add(_data.m_portal[i]);
				}
			}
		}
		{
			m_mapAtList.Clear();
			if(_data.m_autoTile != null) {
				for(int i=0; i<_data.m_autoTile.Length; ++i) {
					FmMapData.AutoTileData tmpData = new FmMapData.AutoTileData();
					for(int j=0; j<_data.m_autoTile[i].m_chipNo.Length; ++j) {
						// This writes into the array that the AutoTileData constructor provides,
						// so saved entries must not be longer than it.
						tmpData.m_chipNo[j] = _data.m_autoTile[i].m_chipNo[j];
					}
					// Contains uses the data type's equality, and entries that compare equal are
					// added only once.
					if(!m_mapAtList.Contains(tmpData)) {
						m_mapAtList.Add(tmpData);
					}
				}
			}
		}
		{
			if(_data.m_chipAnim != null) {
				for(int i=0; i<_data.m_chipAnim.Length; ++i) {
					FmMapData.ChipAnimData tmpData = new FmMapData.ChipAnimData();
					tmpData.m_chipNo = new int[_data.m_chipAnim[i].m_chipNo.Length];
					for(int j=0; j<_data.m_chipAnim[i].m_chipNo.Length; ++j) {
						tmpData.m_chipNo[j] = _data.m_chipAnim[i].m_chipNo[j];
						tmpData.m_animInterval = _data.m_chipAnim[i].m_animInterval;
					}
					if(!m_chipAnimList.Contains(tmpData)) {
						m_chipAnimList.Add(tmpData);
					}
				}
			}
		}
		{
			m_bigObjList.Clear();
			if(_data.m_bigObj != null) {
				for(int i=0; i<_data.m_bigObj.Length; ++i) {
					FmMapData.BigObjData tmpData = new FmMapData.BigObjData();
					tmpData.m_chipNo = new int[_data.m_bigObj[i].m_chipNo.Length];
					tmpData.m_rot = new int[_data.m_bigObj[i].m_chipNo.Length];
					for(int j=0; j<_data.m_bigObj[i].m_chipNo.Length; ++j) {
						tmpData.m_chipNo[j] = _data.m_bigObj[i].m_chipNo[j];
						tmpData.m_width = _data.m_bigObj[i].m_width;
						tmpData.m_height = _data.m_bigObj[i].m_height;
						// Rotation is not read from the data, so every entry starts at 0.
						tmpData.m_rot[j] = 0;
					}
					if(!m_bigObjList.Contains(tmpData)) {
						m_bigObjList.Add(tmpData);
					}
				}
			}
		}
		m_efcPrmPack = _data.m_efcPrmPack;
		{
			m_mapChipList.Clear();
			if(_data.m_mapChip != null) {
				for(int i=0; i<_data.m_mapChip.Length; ++i) {
					// Each chip keeps the current layer and the tile tables, which is why those
					// tables are filled before this step.
					FmMapChip tmpMapChip = new FmMapChip(this, m_mapLayer, m_mapAtList, m_chipAnimList, m_bigObjList);
					// Format 0 stores four parents. Slot 1 gets -1 and the saved entries fill
					// slots 0, 2, 3 and 4 in order.
					if(_data.m_formatVer == 0) {
						// 初期フォーマットでの読み込み
						tmpMapChip.m_Info[0].m_parentChip = _data.m_mapChip[i].m_parentChip[0];
						tmpMapChip.m_Info[1].m_parentChip = -1;
						tmpMapChip.m_Info[2].m_parentChip = _data.m_mapChip[i].m_parentChip[1];
						tmpMapChip.m_Info[3].m_parentChip = _data.m_mapChip[i].m_parentChip[2];
						tmpMapChip.m_Info[4].m_parentChip = _data.m_mapChip[i].m_parentChip[3];
						tmpMapChip.CheckChipAnim(FmMapLayer.eLayer.Base);
						tmpMapChip.CheckChipAnim(FmMapLayer.eLayer.Blend);
						tmpMapChip.CheckChipAnim(FmMapLayer.eLayer.Ground);
						tmpMapChip.CheckChipAnim(FmMapLayer.eLayer.Surface);
						tmpMapChip.CheckChipAnim(FmMapLayer.eLayer.Obj);
					} else {
						// バージョンバッチで回転情報を追加
						for(int j=0; j<tmpMapChip.m_Info.Length; ++j) {
							// In later formats slot j holds the parent and rotation for layer
							// (eLayer)j, so the saved arrays must be at least as long as m_Info.
							tmpMapChip.m_Info[j].m_parentChip = _data.m_mapChip[i].m_parentChip[j];
							tmpMapChip.m_Info[j].m_rot = (FmMapChip.eRot)_data.m_mapChip[i].m_rot[j];
							tmpMapChip.CheckChipAnim((FmMapLayer.eLayer)j);
						}
					}
					tmpMapChip.m_flag = _data.m_mapChip[i].m_flag;
					tmpMapChip.m_x = _data.m_mapChip[i].m_x;
					tmpMapChip.m_y = _data.m_mapChip[i].m_y;
					m_mapChipList.Add(tmpMapChip);
				}
				// 周辺ブロック保持
				if(m_mapChipList.Count > 0) {
					// The list must hold a full grid of width × height chips. The width is
					// MapSplit_W*BlkSplit_W, e.g. 10*5 = 50, and a shorter list throws. Linking
					// runs only after every chip has been added, because GetMapChip reads the
					// list.
					for(int y=0; y<MapSplit_H*BlkSplit_H; ++y) {
						for(int x=0; x<MapSplit_W*BlkSplit_W; ++x) {
							FmMapChip tmpMapChip = m_mapChipList[y*(MapSplit_W*BlkSplit_W)+x];
							// Slots 0–2 take the row at y+1, slots 3–4 take left and right, and
							// slots 5–7 take the row at y-1. Off-grid positions come back null, so
							// chip (0,0) gets null in slots 0, 3, 5, 6 and 7.
							tmpMapChip.m_nextChip[0] = GetMapChip(x-1,y+1);
							tmpMapChip.m_nextChip[1] = GetMapChip(x+0,y+1);
							tmpMapChip.m_nextChip[2] = GetMapChip(x+1,y+1);
							tmpMapChip.m_nextChip[3] = GetMapChip(x-1,y+0);
							tmpMapChip.m_nextChip[4] = GetMapChip(x+1,y+0);
							tmpMapChip.m_nextChip[5] = GetMapChip(x-1,y-1);
							tmpMapChip.m_nextChip[6] = GetMapChip(x+0,y-1);
							tmpMapChip.m_nextChip[7] = GetMapChip(x+1,y-1);
						}
					}
				}
			}
		}
		return true;
	}

	public FmMapChip GetMapChip(int _x, int _y) {
		if(m_mapChipList.Count==0) { 
			return null; 
		}
		// The grid width comes from the splits, not from MapChipNum_X; the two match only when the
		// counts divide evenly.
		int MapX = MapSplit_W*BlkSplit_W;
		int MapY = MapSplit_H*BlkSplit_H;
		if(_x < 0) { return null; }
		else if(_x >= MapX) { return null; }

		if(_y < 0) { return null; }
		else if(_y >= MapY) { return null; }

		// Row-major index: with a width of 50, chip (3,2) is entry 50*2+3 = 103.
		return m_mapChipList[MapX*_y+_x];
	}

	public Vector2 GetMapSize() {
		return new Vector2(
			Map_W,
			Map_H);
	}
	public string GetMapPosStr(int _index) {
		if(m_posStrDic.ContainsKey(_index)) {
			return m_posStrDic[_index];
		}
		// Unknown indices give an empty string rather than null.
		return string.Empty;
	}
	public int GetNodeIdxFromPosStr(string _posStr) {
		if(m_posStrDic.ContainsValue(_posStr)) {
			// Both ContainsValue and this loop scan linearly. If several nodes share a label,
			// which index comes back depends on dictionary enumeration order; -1 means the label
			// was not found.
			foreach(KeyValuePair<int, string> pair in m_posStrDic) {
				if(pair.Value == _posStr) {
					return pair.Key;
				}
			}
		}
		return -1;
	}

	FmNode searchNodeParent(int _index) {
		// Returns the first node, across all controllers, whose m_next list contains the index, or
		// null if no node does.
		for(int i=0; i<m_nodeCtrlList.Count; ++i) {
			foreach(KeyValuePair<int, FmNode> pair in m_nodeCtrlList[i].m_nodeDic) {
				for(int j=0; j<pair.Value.m_next.Count; ++j) {
					if(pair.Value.m_next[j] == _index) {
						return pair.Value;
					}
				}
			}
		}
		return null;
	}

	public string getPosStr(int _blkX, int _blkY) {
		char tmpC = 'A';
		int tmpCnt = 0;

		// Steps the letter once per block column, so column 2 gives 'C'. Negative inputs leave it
		// at 'A'.
		for(int i=0; i<_blkX; ++i) {
			tmpC++;
		}
		for(int i=0; i<_blkY; ++i) {
			tmpCnt++;
		}
		// Rows are numbered from the top: with MapSplit_Y 10, block row 3 becomes 10-3 = 7, so
		// block (2,3) gives "C-07" and block (0,0) gives "A-10".
		tmpCnt = (MapSplit_Y-tmpCnt);
		return tmpC+"-"+tmpCnt.ToString("D2");
	}
};

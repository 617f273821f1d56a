/*
 * Defines the data shapes for field map nodes, along with a few file helpers. LoadNodeData reads a
 * whole JSON file into saveEditorData through Unity's JsonUtility, and TextSave writes text out as
 * UTF-8. saveNodeData carries the same identification, layout and per-type node arrays as
 * saveEditorData, but without the editor-side chip, tile and range data. Node records derive from
 * NodeBase, and NodeData keeps them in one list per FmNodeInfo.eNodeType, where each lookup,
 * removal and id change is a linear search on m_id. CopyNodeBase copies the flag and the
 * type-specific fields of one node onto another, leaving the id alone, and MapEfcPrmPack holds a
 * default parameter object per weather effect behind a fixed integer key table.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

//=============================================================================
/**
 *	@file	MapData.cs
 *	@brief	マップデータ
 */
//=============================================================================

//=============================================================================
/**
 *	フィールドマップ用データ定義
 */
//=============================================================================
public class FmMapData
{
    // シリアライズ形式不整合検証用
    public static int   SAVE_NODE_DATA_FORMAT_VER   = 1;                    // マップデータ保存形式バージョン  // 形式を追加したら加算（要アセットインポート）

	//-------------------------------------------------------------------------
	/**
	 *	@brief	ノード情報のコピー
	 */
	//-------------------------------------------------------------------------
	public static void CopyNodeBase( FmNodeInfo.eNodeType _type, NodeBase _src, NodeBase _dst )
	{
		// If either side is null the whole call does nothing, so not even the flag is copied.
		if( _src == null || _dst == null )
		{
			return;
		}
		// m_flag is the only field shared by every node type and is copied first. m_id is never
		// copied, so the destination keeps its own id. Types not listed in the switch below get
		// only this flag copy.
		_dst.m_flag = _src.m_flag;
		// _type alone picks the cast, so both nodes must really be of the class that matches it.
		// On a mismatch the cast throws InvalidCastException after m_flag has already been written
		// to _dst.
		switch( _type )
		{
			case FmNodeInfo.eNodeType.Boss:		((NodeBoss)_src).Copy( (NodeBoss)_dst );break;
			case FmNodeInfo.eNodeType.Empty:	((NodeEmpty)_src).Copy( (NodeEmpty)_dst );break;
			case FmNodeInfo.eNodeType.TreasureBox:
												((NodeTreasure)_src).Copy( (NodeTreasure)_dst );break;
			case FmNodeInfo.eNodeType.Key:		((NodeKey)_src).Copy( (NodeKey)_dst );break;
			case FmNodeInfo.eNodeType.Portal:	((NodePortal)_src).Copy( (NodePortal)_dst );break;
		}
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	ノードデータの読み込み
	 */
	//-------------------------------------------------------------------------
	public static saveEditorData LoadNodeData( string _path )
	{
		// A missing or unreadable path throws from the StreamReader constructor, and nothing here
		// catches it. The whole file is read into one string before any parsing starts.
		StreamReader sr = new StreamReader( _path );
		string json = sr.ReadToEnd();
		sr.Close();
		// JsonUtility matches JSON keys to field names, and keys without a matching field are
		// ignored. m_formatVer is returned as read, with no comparison against
		// SAVE_NODE_DATA_FORMAT_VER in this method.
		saveEditorData data = JsonUtility.FromJson<saveEditorData>( json );
		return data;
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	テキストの保存
	 */
	//-------------------------------------------------------------------------
	public static void TextSave( string _txt, string _path, bool _addWrite = false )
	{
		// The parameterless UTF8Encoding constructor does not emit a byte order mark, so the file
		// starts directly with the text.
		UTF8Encoding enc = new UTF8Encoding();
		// With _addWrite true the text is appended to an existing file; with false (the default)
		// the file's contents are replaced. In both cases the file is created if it does not
		// exist.
		StreamWriter sw = new StreamWriter( _path, _addWrite, enc );
		// WriteLine adds a line terminator after _txt, so successive appending calls leave each
		// text on its own line.
		sw.WriteLine( _txt );
		sw.Flush();
		sw.Close();
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	マップチップ情報
	 */
	//-------------------------------------------------------------------------

	[Serializable]
	public class saveMapChip
	{
		public int				m_flag				= 0;					// フラグ
		public int				m_x					= 0;					// 候補チップＸ位置		
		public int				m_y					= 0;					// 候補チップＹ位置		
		/// <summary>
		/// Both arrays have a literal length of 5, the same as the current AUTO_TILE_BUILD_NUM
		/// value but not tied to it.
		/// </summary>
		public int[]			m_parentChip		= new int[ 5 ];			// 親チップ番号
        public int[]			m_rot	            = new int[ 5 ];			// 回転
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	オートタイルチップの作り方
	 */
	//-------------------------------------------------------------------------
	public static int AUTO_TILE_BUILD_NUM = 5;

	//-------------------------------------------------------------------------
	/**
	 *	@brief	保存ノードヘッダー情報
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class saveNodeHeader
	{
		public int			m_ctrlId			= 0;				// コントロールID
		public FmNode[]		m_node				= null;				// ノードデータ
		public int			m_rootIdx			= 0;				// ルートノード番号
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	ノードデータセーブ用データ
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class saveNodeData
	{
		// 識別データ
		public int							m_fileId;		// 構造体識別固定ID
		/// <summary>
		/// Kept with the data so a reader can compare it against SAVE_NODE_DATA_FORMAT_VER. Nothing
		/// in this class sets it.
		/// </summary>
		public int							m_formatVer;	// フォーマットバージョン

		public int                          m_aid           = 0;  // 図鑑ID
        public int                          m_aver          = 0;  // 図鑑バージョン

        // 基本情報
		public int							m_MapChip_W;			// マップチップサイズ[pixel]
		public int							m_MapChip_H;			// マップチップサイズ[pixel]
		public int							m_MapChipNum_X;			// ビュー領域内のマップチップ数

		public int							m_MapChipNum_Y;			// ビュー領域内のマップチップ数
		public int							m_MapSplit_X;			// 領域分割用マス                   
		public int							m_MapSplit_Y;			// 領域分割用マス                   
        
        public int                          m_stNodeIdx;            // 開始ノード番号
		public int							m_edNodeIdx;			// 終了ノード番号
        public int                          m_dung_evt;             // ダンジョンイベント管理ID

        /// <summary>
        /// Node records follow in one array per type, the same split NodeData uses with lists.
        /// saveEditorData repeats these fields and adds its own.
        /// </summary>
        public saveNodeHeader[]             m_header;	// ノードヘッダー

		// ノード情報
		public NodeBoss[]					m_boss;
		public NodeEmpty[]					m_empty;
		public NodeTreasure[]				m_treasure;
		public NodeKey[]					m_key;
		public NodePortal[]					m_portal;

        /// <summary>
        /// This is the weather parameter set stored with the map. Its key table is private and a
        /// Dictionary, so JsonUtility does not write it.
        /// </summary>
        public MapEfcPrmPack                m_efcPrmPack;
    }

	//-------------------------------------------------------------------------
	/**
	 *	@brief	ノードデータエディタ用
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class saveEditorData
	{
		// 識別データ
		public int							m_fileId;		// 構造体識別固定ID
		public int							m_formatVer;	// フォーマットバージョン

        public int                          m_aid           = 0;  // 図鑑ID
        public int                          m_aver          = 0;  // 図鑑バージョン
                           
		// 基本情報          
		public int							m_MapChip_W;			// マップチップサイズ[pixel]
		public int							m_MapChip_H;			// マップチップサイズ[pixel]
		public int							m_MapChipNum_X;			// ビュー領域内のマップチップ数
		public int							m_MapChipNum_Y;			// ビュー領域内のマップチップ数
        public int							m_MapSplit_X;			// 領域分割用マス
		public int							m_MapSplit_Y;			// 領域分割用マス

        public int                          m_stNodeIdx;            // 開始ノード番号
		public int							m_edNodeIdx;			// 終了ノード番号
        public int                          m_dung_evt;             // ダンジョンイベント管理ID

        public saveNodeHeader[]             m_header;	// ノードヘッダー

		// ノード情報
		public NodeBoss[]					m_boss;
		public NodeEmpty[]					m_empty;
		public NodeTreasure[]				m_treasure;
		public NodeKey[]					m_key;
		public NodePortal[]					m_portal;

		/// <summary>
		/// From here down come the fields only the editor form carries: map chips, tile building
		/// data, animated chips, multi-tile objects and the m_sprColName string.
		/// </summary>
		public saveMapChip[]			    m_mapChip;
        public AutoTileData[]               m_autoTile;
        public ChipAnimData[]               m_chipAnim;
        public BigObjData[]                 m_bigObj;

        public MapEfcPrmPack                m_efcPrmPack;

        public string m_sprColName;

		// エディタ内利用データ
		public Vector2[]					m_nodeIdxTypeRange;				// ノード番号の[3]ノードタイプ範囲
	}
    //-------------------------------------------------------------------------
    /**
	 *	@brief	オートタイル情報
	 */
    //-------------------------------------------------------------------------
    [Serializable]
    public class saveAutoTileData
    {
        /// <summary>
        /// This is a wrapper class, because JsonUtility cannot take a bare array as the top-level
        /// object.
        /// </summary>
        public AutoTileData[]               m_autoTileData;
    }

    //-------------------------------------------------------------------------
    /**
	 *	@brief	アニメチップ情報
	 */
    //-------------------------------------------------------------------------
    [Serializable]
    public class saveChipAnimData
    {
        /// <summary>
        /// Same array wrapper as saveAutoTileData, here for ChipAnimData.
        /// </summary>
        public ChipAnimData[]               m_chipAnimData;
    }

    //-------------------------------------------------------------------------
    /**
	 *	@brief	複数タイル情報
	 */
    //-------------------------------------------------------------------------
    [Serializable]
    public class saveBigObjData
    {
        /// <summary>
        /// Same array wrapper, here for BigObjData.
        /// </summary>
        public BigObjData[]                 m_bigObjData;
    }

	//---------------------------------------------------------
	/*
	 *	@brief	ノード情報基底クラス
	 */
	//---------------------------------------------------------
	public class NodeBase
	{
		/// <summary>
		/// A bit set built from eFlag values. CopyNodeBase copies it separately from the per-type
		/// Copy methods.
		/// </summary>
		public int m_flag = 0;
		/// <summary>
		/// NodeData finds, removes and renames nodes by this value.
		/// </summary>
		public int m_id = -1;
		/// <summary>
		/// m_flag is always reset to 0, so a new node starts with no flags set.
		/// </summary>
		public NodeBase( int _id )
		{
			m_id	= _id;
			m_flag	= 0;
		}

        // フラグ
		public enum eFlag
        {
			Reserve = (1 << 0),
		}
		public bool IsFlag( eFlag _flg )
		{
			// Returns true only when every bit of _flg is set. With m_flag 0, IsFlag(Reserve) is
			// false; after SetFlag(Reserve), m_flag is 1 and it returns true.
			if( (m_flag & (int)_flg) == (int)_flg)
				return true;
			return false;
		}
		public void SetFlag( eFlag _flg )
		{
			// OR keeps any other bits that are already set.
			m_flag |= (int)_flg;
		}
		public void DelFlag( eFlag _flg )
		{
			// AND with the complement clears only the bits of _flg. Clearing a flag that is not
			// set leaves m_flag unchanged.
			m_flag &= ~(int)_flg;
		}
	}

	//---------------------------------------------------------
	/*
	 *	@brief	ボス情報
	 */
	//---------------------------------------------------------
	[Serializable]
	public class NodeBoss : NodeBase
	{
		public int m_dung_id	= 0;
		public int m_rank		= 0;
		public int m_attr		= -1; // -1だと属性なし
		public int m_attr_lv	= 0;
        public int m_stgId      = 0;
        public int m_disp_aid   = 0;
        public string m_dname   = string.Empty;
        public bool m_secret    = false;       // シークレット
        public int  m_vtype     = 0;           // 条件判定種別
        public int  m_vprm0     = 0;
        public int  m_vprm1     = 0;
        public int  m_vprm2     = 0;
        public int  m_vprm3     = 0;
        public int  m_vprm4     = 0;
        public int  m_vprm5     = 0;

        /// <summary>
        /// Every field is passed in, so none of the initializer defaults survive this constructor.
        /// </summary>
        public NodeBoss( int _id, int _dung_id, int _rank, int _attr, int _attr_lv, int _stgId, int _disp_aid, string _dname, bool _secret, int _vtype, int _vprm0, int _vprm1, int _vprm2, int _vprm3, int _vprm4, int _vprm5 ) : base( _id )
		{
			m_dung_id	= _dung_id;
			m_rank		= _rank;
			m_attr		= _attr;
			m_attr_lv	= _attr_lv;
            m_stgId     = _stgId;
            m_disp_aid  = _disp_aid;
            m_dname     = _dname;
            m_secret    = _secret;
            m_vtype     = _vtype;
            m_vprm0     = _vprm0;
            m_vprm1     = _vprm1;
            m_vprm2     = _vprm2;
            m_vprm3     = _vprm3;
            m_vprm4     = _vprm4;
            m_vprm5     = _vprm5;
        }

		/// <summary>
		/// Writes this node's values onto _data, not the other way round. m_id and m_flag are left
		/// alone; CopyNodeBase handles the flag.
		/// </summary>
		public void Copy( NodeBoss _data )
		{
			_data.m_dung_id = m_dung_id;
			_data.m_rank	= m_rank;
			_data.m_attr	= m_attr;
			_data.m_attr_lv	= m_attr_lv;
            _data.m_stgId   = m_stgId;
            _data.m_disp_aid= m_disp_aid;
            _data.m_dname   = m_dname;
            _data.m_secret  = m_secret;
            _data.m_vtype   = m_vtype;
            _data.m_vprm0   = m_vprm0;
            _data.m_vprm1   = m_vprm1;
            _data.m_vprm2   = m_vprm2;
            _data.m_vprm3   = m_vprm3;
            _data.m_vprm4   = m_vprm4;
            _data.m_vprm5   = m_vprm5;
        }
        public int GetVPrm( int index )
        {
            // The six numbered fields are packed into a new array on every call, so index 0 maps
            // to m_vprm0 and index 5 to m_vprm5.
            int[] prm = new int[] { m_vprm0, m_vprm1, m_vprm2, m_vprm3, m_vprm4, m_vprm5 };
            // Out-of-range indexes return 0 instead of throwing. For example, GetVPrm(6) and
            // GetVPrm(-1) both return 0, which cannot be told apart from a stored zero.
            if( index < 0 || prm.Length <= index )
            {
                return 0;
            }

            return prm[index];
        }
	}

	//---------------------------------------------------------
	/*
	 *	@brief	空白ノード情報
	 */
	//---------------------------------------------------------
	[Serializable]
	public class NodeEmpty : NodeBase
	{
		public int  m_dung_id       = 0;
		public int  m_rank          = 0;
		public int  m_attr          = -1; // -1だと属性なし
		public int  m_attr_lv       = 0;
        public int  m_stgId         = 0;
        public string m_dname       = string.Empty;
        public bool m_secret        = false;       // シークレット
        public int  m_vtype         = 0;           // 条件判定種別
        public int  m_vprm0         = 0;
        public int  m_vprm1         = 0;
        public int  m_vprm2         = 0;
        public int  m_vprm3         = 0;
        public int  m_vprm4         = 0;
        public int  m_vprm5         = 0;

        /// <summary>
        /// Takes the same fields as NodeBoss except m_disp_aid.
        /// </summary>
        public NodeEmpty( int _id, int _dung_id, int _rank, int _attr, int _attr_lv, int _stgId, string _dname, bool _secret, int _vtype, int _vprm0, int _vprm1, int _vprm2, int _vprm3, int _vprm4, int _vprm5 ) : base( _id )
		{
			m_dung_id	= _dung_id;
			m_rank		= _rank;
			m_attr		= _attr;
			m_attr_lv	= _attr_lv;
            m_stgId     = _stgId;
            m_dname     = _dname;
            m_secret    = _secret;
            m_vtype     = _vtype;
            m_vprm0     = _vprm0;
            m_vprm1     = _vprm1;
            m_vprm2     = _vprm2;
            m_vprm3     = _vprm3;
            m_vprm4     = _vprm4;
            m_vprm5     = _vprm5;
        }

        /// <summary>
        /// Works in the same direction and with the same exclusions as NodeBoss.Copy: this node's
        /// values go to _data, and m_id and m_flag are not touched.
        /// </summary>
        public void Copy( NodeEmpty _data )
		{
			_data.m_dung_id = m_dung_id;
			_data.m_rank	= m_rank;
			_data.m_attr	= m_attr;
			_data.m_attr_lv	= m_attr_lv;
            _data.m_stgId   = m_stgId;
            _data.m_dname   = m_dname;
            _data.m_secret  = m_secret;
            _data.m_vtype   = m_vtype;
            _data.m_vprm0   = m_vprm0;
            _data.m_vprm1   = m_vprm1;
            _data.m_vprm2   = m_vprm2;
            _data.m_vprm3   = m_vprm3;
            _data.m_vprm4   = m_vprm4;
            _data.m_vprm5   = m_vprm5;
        }

        public int GetVPrm( int index )
        {
            int[] prm = new int[] { m_vprm0, m_vprm1, m_vprm2, m_vprm3, m_vprm4, m_vprm5 };
            // Uses the same mapping as NodeBoss.GetVPrm: 0 to 5 select m_vprm0 to m_vprm5, and any
            // other index returns 0.
            if( index < 0 || prm.Length <= index )
            {
                return 0;
            }

            return prm[index];
        }
    }

	//---------------------------------------------------------
	/*
	 *	@brief	宝箱ノード情報
	 */
	//---------------------------------------------------------
	[Serializable]
	public class NodeTreasure : NodeBase
	{
		public int m_treasureBoxId = -1;
		public NodeTreasure( int _id, int _treasurBoxId ) : base( _id )
		{
			m_treasureBoxId = _treasurBoxId;
		}
		/// <summary>
		/// Copies only the box id; m_id and m_flag on _data stay as they are.
		/// </summary>
		public void Copy( NodeTreasure _data )
		{
			_data.m_treasureBoxId = m_treasureBoxId;
		}
	}

	//---------------------------------------------------------
	/*
	 *	@brief	鍵ノード情報
	 */
	//---------------------------------------------------------
	[Serializable]
	public class NodeKey : NodeBase
	{
		public int m_lockId = -1;
		/// <summary>
		/// Has no initializer, so it is 0 unless set. Copy carries it over together with m_lockId.
		/// </summary>
		public int m_unlockNodeIdx;

		public NodeKey( int _id, int _lockId, int _unlockNodeIdx ) : base( _id )
		{
			m_lockId = _lockId;
			m_unlockNodeIdx = _unlockNodeIdx;
		}
		public void Copy( NodeKey _data )
		{
			_data.m_lockId = m_lockId;
			_data.m_unlockNodeIdx = m_unlockNodeIdx;
		}
	}

	//---------------------------------------------------------
	/*
	 *	@brief	ポータルノード情報
	 */
	//---------------------------------------------------------
	[Serializable]
	public class NodePortal : NodeBase
	{
		public int m_attr		= -1; // -1だと属性なし
		public int m_attr_lv	= 0;
		public NodePortal( int _id, int _attr, int _attr_lv ) : base( _id )
		{
			m_attr		= _attr;
			m_attr_lv	= _attr_lv;
		}
		/// <summary>
		/// Copies only the attribute pair, so the -1 no-attribute value is carried over as is.
		/// </summary>
		public void Copy( NodePortal _data )
		{
			_data.m_attr = m_attr;
			_data.m_attr_lv = m_attr_lv;
		}
	}

	//=========================================================
	/*
	 *	@brief	ノードごとに分けられたデータ
	 */
	//=========================================================
	public class NodeData
	{
		/// <summary>
		/// One list per node type. Every lookup below stops at the first matching m_id, so a
		/// duplicate id hides any later entry with the same id.
		/// </summary>
		public List<NodeBoss>		m_boss = new List<NodeBoss>();
		public List<NodeEmpty>		m_empty = new List<NodeEmpty>();
		public List<NodeTreasure>	m_treasure = new List<NodeTreasure>();
		public List<NodeKey>		m_key = new List<NodeKey>();
		public List<NodePortal>		m_portal = new List<NodePortal>();

		/// <summary>
		/// Empties all five lists but keeps the list objects, so references to these lists held
		/// elsewhere stay valid.
		/// </summary>
		public void Clear()
		{
			m_boss.Clear();
			m_empty.Clear();
			m_treasure.Clear();
			m_key.Clear();
			m_portal.Clear();
		}

		// 指定されたものを取得
		public NodeBase GetBase( FmNodeInfo.eNodeType _type, int _id )
		{
			// Only the list chosen by _type is searched, so the same id can exist in lists for
			// other types without clashing.
			switch( _type )
			{
				// Each case scans its list from index 0 and returns the first node whose m_id
				// equals _id. The result is the reference stored in the list, so changes made to
				// it are seen through NodeData.
				case FmNodeInfo.eNodeType.Boss:		for( int i = 0; i < m_boss.Count; i++ ){ 
														if( _id == m_boss[ i ].m_id ){
															return m_boss[ i ];
														}
													}break;
				case FmNodeInfo.eNodeType.Empty:	for( int i = 0; i < m_empty.Count; i++ ){ 
														if( _id == m_empty[ i ].m_id ){
															return m_empty[ i ];
														}
													}break;
				case FmNodeInfo.eNodeType.TreasureBox:
													for( int i = 0; i < m_treasure.Count; i++ ){ 
														if( _id == m_treasure[ i ].m_id ){
															return m_treasure[ i ];
														}
													}break;
				case FmNodeInfo.eNodeType.Key:		for( int i = 0; i < m_key.Count; i++ ){ 
														if( _id == m_key[ i ].m_id ){
															return m_key[ i ];
														}
													}break;
				case FmNodeInfo.eNodeType.Portal:	for( int i = 0; i < m_portal.Count; i++ ){ 
														if( _id == m_portal[ i ].m_id ){
															return m_portal[ i ];
														}
													}break;
			}
			// Reached when no entry has _id, or when _type is not one of the five handled types.
			return null;
		}
		// 追加
		public void AddData( FmNodeInfo.eNodeType _type, NodeBase _nodeBase )
		{
			// There is no duplicate check: a node whose m_id is already present is unreachable
			// through GetBase, DelData and ChangeId until the earlier one is removed. _nodeBase
			// must match _type or the cast throws InvalidCastException, and unhandled types are
			// ignored.
			switch( _type )
			{
				case FmNodeInfo.eNodeType.Boss:		m_boss.Add( (NodeBoss)( _nodeBase ));break;
				case FmNodeInfo.eNodeType.Empty:	m_empty.Add( (NodeEmpty)( _nodeBase ));break;
				case FmNodeInfo.eNodeType.TreasureBox:
													m_treasure.Add( (NodeTreasure)( _nodeBase ));break;
				case FmNodeInfo.eNodeType.Key:		m_key.Add( (NodeKey)( _nodeBase ));break;
				case FmNodeInfo.eNodeType.Portal:	m_portal.Add( (NodePortal)( _nodeBase ));break;
			}
		}
		
		// 削除
		public void DelData( FmNodeInfo.eNodeType _type, int _id )
		{
			// Removes only the first entry with _id and then returns; an id that is not present
			// leaves the lists unchanged.
			switch( _type )
			{
				case FmNodeInfo.eNodeType.Boss:		for( int i = 0; i < m_boss.Count; i++ ){ 
														if( _id == m_boss[ i ].m_id ){
															m_boss.RemoveAt( i );return;
														}
													}break;
				case FmNodeInfo.eNodeType.Empty:	for( int i = 0; i < m_empty.Count; i++ ){ 
														if( _id == m_empty[ i ].m_id ){
															m_empty.RemoveAt( i );return;
														}
													}break;
				case FmNodeInfo.eNodeType.TreasureBox:
													for( int i = 0; i < m_treasure.Count; i++ ){ 
														if( _id == m_treasure[ i ].m_id ){
															m_treasure.RemoveAt( i );return;
														}
													}break;
				case FmNodeInfo.eNodeType.Key:		for( int i = 0; i < m_key.Count; i++ ){ 
														if( _id == m_key[ i ].m_id ){
															m_key.RemoveAt( i );return;
														}
													}break;
				case FmNodeInfo.eNodeType.Portal:	for( int i = 0; i < m_portal.Count; i++ ){ 
														if( _id == m_portal[ i ].m_id ){
															m_portal.RemoveAt( i );return;
														}
													}break;
			}
		}
		
		// ＩＤの変更
		public void ChangeId( FmNodeInfo.eNodeType _type, int _orgId, int _changeId )
		{
			// Renames only the first entry with _orgId. Nothing checks whether _changeId is
			// already in use in that list, and a missing _orgId is ignored.
			switch( _type )
			{
				case FmNodeInfo.eNodeType.Boss:		for( int i = 0; i < m_boss.Count; i++ ){ 
														if( _orgId == m_boss[ i ].m_id ){
															m_boss[ i ].m_id = _changeId;return;
														}
													}break;
				case FmNodeInfo.eNodeType.Empty:	for( int i = 0; i < m_empty.Count; i++ ){ 
														if( _orgId == m_empty[ i ].m_id ){
															m_empty[ i ].m_id = _changeId;return;
														}
													}break;
				case FmNodeInfo.eNodeType.TreasureBox:
													for( int i = 0; i < m_treasure.Count; i++ ){ 
														if( _orgId == m_treasure[ i ].m_id ){
															m_treasure[ i ].m_id = _changeId;return;
														}
													}break;
				case FmNodeInfo.eNodeType.Key:		for( int i = 0; i < m_key.Count; i++ ){ 
														if( _orgId == m_key[ i ].m_id ){
															m_key[ i ].m_id = _changeId;return;
														}
													}break;
				case FmNodeInfo.eNodeType.Portal:	for( int i = 0; i < m_portal.Count; i++ ){ 
														if( _orgId == m_portal[ i ].m_id ){
															m_portal[ i ].m_id = _changeId;return;
														}
													}break;
			}
		}

	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	自動タイル情報
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class AutoTileData
	{
		/// <summary>
		/// Sized from AUTO_TILE_BUILD_NUM when the object is created, so changing that static later
		/// affects only objects created afterwards.
		/// </summary>
		public int[]	m_chipNo = new int[ AUTO_TILE_BUILD_NUM ];	// 作成に使うタイルのチップ番号

        public AutoTileData()
        {
            // Starts every slot at -1, the same value Clear writes.
            Clear();
        }
		public void Clear()
		{
			for( int i = 0; i < m_chipNo.Length; i++ )
			{
				m_chipNo[ i ] = -1;
			}
		}
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	アニメチップ情報
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class ChipAnimData
	{
		/// <summary>
		/// Has no initializer, so it is null until assigned or deserialized; Clear allows for that.
		/// </summary>
		public int[]	m_chipNo;				// 作成に使うタイルのチップ番号
        public float    m_animInterval = 1.0f;  // アニメ間隔

		public ChipAnimData()
        {
        }

		public void Clear()
		{
            // With a null array Clear does nothing. Otherwise it sets each slot to -1 but keeps
            // the length, and m_animInterval is not reset.
            if( m_chipNo != null )
            {
                for( int i = 0; i < m_chipNo.Length; i++ )
                {
                    m_chipNo[ i ] = -1;
                }
            }
		}
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief	複数タイル情報
	 */
	//-------------------------------------------------------------------------
	[Serializable]
	public class BigObjData
	{
		public int[]	m_chipNo;				// 作成に使うタイルのチップ番号
        /// <summary>
        /// Clear reads this array at the same indexes as m_chipNo, so when both are set, m_rot must
        /// be at least as long as m_chipNo or Clear throws IndexOutOfRangeException.
        /// </summary>
        public int[]    m_rot;                  // 回転情報
        /// <summary>
        /// Width and height start at 1, and Clear returns them to 1.
        /// </summary>
        public int      m_width      = 1;
        public int      m_height     = 1;

        public BigObjData()
        {
        }

        public void Clear()
		{
            if( m_chipNo != null )
            {
                for( int i = 0; i < m_chipNo.Length; i ++ )
                {
                    m_chipNo[ i ] = -1;

                    // A null m_rot is skipped, while m_chipNo is still cleared.
                    if( m_rot != null )
                    {
                        m_rot[ i ] = 0;
                    }
                }
            }

            // Size is reset even when m_chipNo is null.
            m_width  = 1;
			m_height = 1;
		}
    }

    //=============================================================
	/*
	 *	@brief	フィールドジオメトリーエフェクトパラメータセット
	 */
    //=============================================================
    [Serializable]
    public class MapEfcPrmPack
    {
        // 熱風
        public MapHeatHaze.Param m_heatHaze = new MapHeatHaze.Param(
                65  // 密集度
            ,   40f // 歪み強度
            ,   800f // 発生域X[pixel]
            ,   300f // 発生域Y[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   new Color( 131 / 255f, 0f, 0f, 45 / 255f )  // 基本のティクル色
            );

        // 灼熱
        public MapBurningHeat.Param m_burningHeat = new MapBurningHeat.Param(
                65  // 密集度
            ,   40f // 歪み強度
            ,   1000f // 発生域X[pixel]
            ,   800f // 発生域Y[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   35 // パーティクル発生/秒（疎密用）
            ,   600f // 発生域X[pixel]（疎密用）
            ,   100f // 発生域Y[pixel]（疎密用）
            ,   1400f // サークル上方オフセット距離[pixel]（疎密用）
            ,   new Vector3( 1.2f, 1.2f, 1f )  // パーティクルスケール（疎密用）
            ,   new Color( 131 / 255f, 0f, 0f, 58 / 255f )  // 基本のティクル色
            );

        // 微雨
        public MapRain.Param m_rain = new MapRain.Param(
                // 最初の雨
                    50    // 一度に発生するパーティクル数
                ,   1400f   // サークル半径[pixel]
                ,   50f     // サークル上方オフセット距離[pixel]
                ,   200f    // パーティクル全長[pixel]
                ,   1000f   // 発生域X[pixel]
                ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール
                ,   new Color( 167 / 255f, 167 / 255f, 186 / 255f, 255 / 255f )  // パーティクル基本色
                ,   2.0f    // 落下間隔[sec]
                ,   0.6f    // sinCoの波を描いて動く振れ幅
                ,   0f      // sinCoの波の振動数
                ,   0.2f    // 波の中心の原点から伸びていくスピードの項
                // 最初の雨
                ,   50    // 一度に発生するパーティクル数
                ,   1600f   // サークル半径[pixel]
                ,   70f     // サークル上方オフセット距離[pixel]
                ,   300f    // パーティクル全長[pixel]
                ,   1000f   // 発生域X[pixel]
                ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール
                ,   new Color( 167 / 255f, 167 / 255f, 186 / 255f, 255 / 255f )  // パーティクル基本色
                ,   2.0f    // 落下間隔[sec]
                ,   0.7f    // sinCoの波を描いて動く振れ幅
                ,   0f      // sinCoの波の振動数
                ,   0.2f    // 波の中心の原点から伸びていくスピードの項
                ,   new Color( 0f, 0f, 0.2f, 50 / 255f )  // 曇り
                );

        // 豪雨
        public MapRain.Param m_heavyRain = new MapRain.Param(
                // 細い雨
                    200    // 一度に発生するパーティクル数
                ,   2000f   // サークル半径[pixel]
                ,   20f     // サークル上方オフセット距離[pixel]
                ,   100f    // パーティクル全長[pixel]
                ,   1000f   // 発生域X[pixel]
                ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール
                ,   new Color( 167 / 255f, 167 / 255f, 186 / 255f, 255 / 255f )  // パーティクル基本色
                ,   2.0f    // 落下間隔[sec]
                ,   0.4f    // sinCoの波を描いて動く振れ幅
                ,   0f      // sinCoの波の振動数
                ,   0.1f    // 波の中心の原点から伸びていくスピードの項
                // 太い雨
                ,   200    // 一度に発生するパーティクル数
                ,   2400f   // サークル半径[pixel]
                ,   30f     // サークル上方オフセット距離[pixel]
                ,   100f    // パーティクル全長[pixel]
                ,   1000f   // 発生域X[pixel]
                ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール
                ,   new Color( 167 / 255f, 167 / 255f, 186 / 255f, 255 / 255f )  // パーティクル基本色
                ,   2.0f    // 落下間隔[sec]
                ,   0.5f    // sinCoの波を描いて動く振れ幅
                ,   0f      // sinCoの波の振動数
                ,   0.1f    // 波の中心の原点から伸びていくスピードの項
                ,   new Color( 0f, 0f, 0.2f, 70 / 255f )  // 雨雲
                );

        // 強風
        public MapStrongWind.Param m_strongWind = new MapStrongWind.Param(
                    30    // 1発生地点の同時発生数
                ,   1f    // 粗密スケール
                ,   -500f    // 粗密オフセット
                ,   3f    // アニメーション速度[sec]
                ,   100f    // パーティクル粗密した距離のぶれ幅
                ,   new Vector3( 160f, 8f, 1f )  // パーティクル基本スケール
                ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル粗密スケール
                ,    20 // パーティクル粗密発生数
                ,    30f // パーティクル半径
                ,    800f // 発生域X[pixel]（疎密用）
                ,   800f // 発生域Y[pixel]（疎密用）
                ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール（疎密用）
            );

        // 暴風
        public MapWindStorm.Param m_windStorm = new MapWindStorm.Param(
                    30    // 1発生地点の同時発生数
                ,   1f    // 粗密スケール
                ,   -1600f    // 粗密オフセット
                ,   8f    // アニメーション速度[sec]
                ,   600f    // パーティクル粗密した距離のぶれ幅
                ,   new Vector3( 300f, 8f, 1f )  // パーティクル基本スケール
                ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル粗密スケール
                ,    20 // パーティクル粗密発生数
                ,    30f // パーティクル半径
                ,    800f // 発生域X[pixel]（疎密用）
                ,   1800f // 発生域Y[pixel]（疎密用）
                ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール（疎密用）
                ,    40 // パーティクル粗密発生数
                ,   800f // サークル上方オフセット距離[pixel]（疎密用）
                ,   800f // 発生域X[pixel]（疎密用）
                ,   1000f // 発生域Y[pixel]（疎密用）
                ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール（疎密用）
            );

        // 日中
        public MapGodRay.Param m_sunShine = new MapGodRay.Param(
                30  // 密集度
            ,   1f  // 横のパーティクル配置
            ,   -10f   // 横の位置
            ,   new Vector3( 70f, 2000f, 1f )  // パーティクル基本スケール
            ,   new Color( 1.0f, 1.0f, 200 / 255f, 1f )  // 色
            ,   1f  // テクスチャの色の判定に使用される一定値
                // 疎密機能
            ,   30       // 個数
            ,   60f      // サークル半径[pixel]（疎密用）
            ,   100f     // 出現位置移動[pixel]（疎密用）
            ,   50f      // 出現位置移動[pixel]（疎密用）
            ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール（疎密用）
            );

        // 霧中
        public MapGodRay.Param m_lightFog = new MapGodRay.Param(
                30  // 密集度
            ,   1f  // 横のパーティクル配置
            ,   -10f   // 横の位置
            ,   new Vector3( 70f, 2000f, 1f )  // パーティクル基本スケール
            ,   new Color( 1.0f, 1.0f, 200 / 255f, 1f )  // 色
            ,   1f  // テクスチャの色の判定に使用される一定値
                // 疎密機能
            ,   65       // 個数
            ,   30f      // サークル半径[pixel]（疎密用）
            ,   100f     // 出現位置移動[pixel]（疎密用）
            ,   50f      // 出現位置移動[pixel]（疎密用）
            ,   new Vector3( 1.0f, 1.0f, 1.0f )  // パーティクルスケール（疎密用）
            );

        // 暗雲
        public MapDarkCloud.Param m_darkCloud = new MapDarkCloud.Param(
                30  // 密集度
            ,   1000f // サークル半径[pixel]
            ,   100f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   100f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   new Color( 66 / 255f, 22 / 255f, 0.645f, 63 / 255f )  // 基本のティクル色
            );

        // 落雷
        public MapBrazen.Param m_brazen = new MapBrazen.Param(
                50  // 密集度
            ,   30f // サークル半径[pixel]
            ,   100f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   100f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   30 // パーティクル発生/秒（疎密用）
            ,   1000f // サークル半径[pixel]（疎密用）
            ,   100f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   100f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.1f, 1.1f, 1f )  // パーティクルスケール（疎密用）
            ,   new Color( 66 / 255f, 22 / 255f, 0.645f, 78 / 255f )  // 基本のティクル色
            );

        // 吹雪
        public MapSnowStorm.Param m_snow = new MapSnowStorm.Param(
                400  // 密集度
            ,   25f // サークル半径[pixel]
            ,   100f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   -100f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   new Color( 1f, 1f, 1f, 25 / 255f )  // 基本のティクル色
            );

        // 豪雪
        public MapSnowStorm.Param m_snowStorm = new MapSnowStorm.Param(
                800  // 密集度
            ,   25f // サークル半径[pixel]
            ,   1000f   // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   -1600f   // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f )  // パーティクル基本スケール
            ,   new Color( 1f, 1f, 1f, 38 / 255f )  // 基本のティクル色
            );

        // 桜
        public MapSakura.Param m_sakura = new MapSakura.Param(
                40  // 密集度
            ,   30f // サークル半径[pixel]
            ,   800f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   -160f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f ) //  基本スケール
            ,   true        // 花びら化するか否か。
        );

        // もみじ
        public MapSakura.Param m_momizi = new MapSakura.Param(
                40  // 密集度
            ,   30f // サークル半径[pixel]
            ,   300f    // 地面との衝突判定などを考慮したオフセット[pixel]
            ,   -60f    // 発生域パーティクルX[pixel]
            ,   new Vector3( 1.0f, 1.0f, 1f ) //  基本スケール
            ,   true        // 花びら化するか否か。
        );

        // サンダー
        public MapThunder.Param m_thunderS = new MapThunder.Param(
                // 疎密
                    1   // 同時に発動できる数。
                ,   80f     // 発生エリア半径Ｘ[pixel]
                ,   0.2f    // 最短発生間隔[sec]
                ,   0.2f    // 最長発生間隔[sec]
                ,   0f      // 主発生状態での最短発生地点Ｘオフセット[pixel] マイナス値は左方向にオフセットする。
                ,   0f      // 主発生状態での最長発生地点Ｘオフセット[pixel] マイナス値は左方向にオフセットする。
                ,   new Color( 1f, 1f, 1f, 1f )     // 色
                ,   new Color( 0f, 0f, 128 / 255f, 50 / 255f )  // 基本のティクル色
                ,   new Color( 1f, 1f, 1f, 0f )     // 基本のティクル色
                ,   1f      // 画面全体を白にペイントする際の最長影響時間[sec]
                ,   5f      // 最長サンダー表示時間
                ,   0.2f    // 最短サンダー表示時間
                ,   2f      // サンダーの点滅時の振動時間[sec]
                ,   0.65f   // 側に生成するサンダーの確率値
            );

        // サンダー
        public MapThunder.Param m_thunderL = new MapThunder.Param(
                // 大きめ
                    6   // 同時に発動できる数。
                ,   80f     // 発生エリア半径Ｘ[pixel]
                ,   0.2f    // 最短発生間隔[sec]
                ,   0.2f    // 最長発生間隔[sec]
                ,   0f      // 主発生状態での最短発生地点Ｘオフセット[pixel] マイナス値は左方向にオフセットする。
                ,   0.5f    // 主発生状態での最長発生地点Ｘオフセット[pixel] マイナス値は左方向にオフセットする。
                ,   new Color( 1f, 1f, 1f, 1f )     // 色
                ,   new Color( 0f, 0f, 128 / 255f, 50 / 255f )  // 基本のティクル色
                ,   new Color( 1f, 1f, 1f, 0f )     // 基本のティクル色
                ,   1f      // 画面全体を白にペイントする際の最長影響時間[sec]
                ,   5f      // 最長サンダー表示時間
                ,   0.2f    // 最短サンダー表示時間
                ,   2f      // サンダーの点滅時の振動時間[sec]
                ,   0.65f   // 側に生成するサンダーの確率値
            );

        /// <summary>
        /// Private and built in the constructor, so it is not written with the serialized data. It
        /// holds references to the same objects as the public fields above.
        /// </summary>
        private Dictionary<int,MapEfcParam> m_prmDic = new Dictionary<int,MapEfcParam>();

        /// <summary>
        /// Field initializers run before this body, so each Add stores the object already in the
        /// matching field. Add throws on a repeated key, so any new entry needs a key not yet in
        /// this list.
        /// </summary>
        public MapEfcPrmPack()
        {
            m_prmDic.Add( 1011, m_heatHaze );
            m_prmDic.Add( 1012, m_burningHeat );
            m_prmDic.Add( 1021, m_rain );
            m_prmDic.Add( 1022, m_heavyRain );
            m_prmDic.Add( 1031, m_strongWind );
            m_prmDic.Add( 1032, m_windStorm );
            m_prmDic.Add( 1041, m_sunShine );
            m_prmDic.Add( 1042, m_lightFog );
            m_prmDic.Add( 1051, m_darkCloud );
            m_prmDic.Add( 1052, m_brazen );
            m_prmDic.Add( 1061, m_snow );
            m_prmDic.Add( 1062, m_snowStorm );
            m_prmDic.Add( 1070, m_sakura );
            m_prmDic.Add( 1080, m_momizi );
            m_prmDic.Add( 1091, m_thunderS );
            m_prmDic.Add( 1092, m_thunderL );
        }
        /// <summary>
        /// Unknown ids return null instead of throwing. A found result is the shared object, so
        /// changing it also changes the matching public field.
        /// </summary>
        public MapEfcParam GetParam( int id )
        {
            if( !m_prmDic.ContainsKey( id ) )
            {
                return null;
            }
            return m_prmDic[ id ];
        }
        
        
        /// <summary>
        /// Only keys that already exist are replaced, and an unknown id is ignored, so SetParam
        /// cannot add entries. The public field keeps its old object, so after a call GetParam and
        /// that field can return different objects.
        /// </summary>
        public void SetParam( int id, MapEfcParam prm )
        {
            if( !m_prmDic.ContainsKey( id ) )
            {
                return;
            }
            
            m_prmDic[ id ] = prm;
        }
    }

    //-------------------------------------------------------------------------
	/**
	 *	@brief  シークレット条件種別
	 */
	//-------------------------------------------------------------------------
    public enum eSecretType
	{
		None			= 0,	// なし
	    Weather			= 1,	// 天候
        Time			= 2,	// 時間

		/// <summary>
		/// Num equals 3, the count of the values before it, and is not itself a condition type.
		/// </summary>
		Num,
	}

	//-------------------------------------------------------------------------
	/**
	 *	@brief  ステージID変更種類
	 */
	//-------------------------------------------------------------------------
    public enum eStageIdType
	{
	    /// <summary>
	    /// Manual sits at -1, so None stays 0 and Fire through Snow run from 1 to 7.
	    /// </summary>
	    Manual	= -1,	// マニュアル
	    None	= 0,	// なし
        Fire,           // 火
	    Water,          // 水
	    Wood,           // 木
	    Holy,           // 光
	    Dark,           // 闇
        All,            // 全属性
        Snow,           // 雪

		/// <summary>
		/// Num is 8, one past Snow. It counts None through Snow but not Manual.
		/// </summary>
		Num
	}

    //-------------------------------------------------------------------------
	/**
	 *	@brief  天気の種類
	 */
	//-------------------------------------------------------------------------
    public enum eWeather
    {
        /// <summary>
        /// None is -1, so Sunny is the first weather value at 0 and the values run from 0 to 16.
        /// </summary>
        None            = -1,
        Sunny           = 0,    // 晴れ
        HeatHaze		= 1,    // 熱風
        BurningHeat		= 2,    // 熱波
        Rain			= 3,    // 雨
        HeavyRain		= 4,    // 大雨
        StrongWind		= 5,    // 強風
        WindStorm		= 6,    // 烈風
        Sunshine		= 7,    // 日中
        LightFog		= 8,    // 霧中
        DarkCloud		= 9,    // 暗雲
        Brazen			= 10,    // 落雷
        Snow			= 11,    // 吹雪
        SnowStorm		= 12,    // 豪雪
        Sakura			= 13,    // 桜
        Momizi			= 14,    // もみじ
        ThunderS		= 15,    // サンダー(緩やか)
        ThunderL		= 16,    // サンダー(激しい)

        /// <summary>
        /// Num is defined from ThunderL, giving 17, the count of values from Sunny to ThunderL. A
        /// value added after ThunderL needs this line changed too.
        /// </summary>
        Num = ThunderL + 1,
    }
}

/*
 * Represents one map cell on a grid of cells, with one entry per layer giving the placed parent
 * chip number, its rotation, its animation state and which quarter tiles the autotile pass has
 * fixed. SetMapChip is the main entry: it records the chip, turns the parent number into four
 * quarter-tile numbers for FmMapLayer, and reruns the autotile pass on this cell and each linked
 * neighbour. It then attaches animation state and spreads a multi-cell big object through
 * FmMapCore. The autotile pass reads the eight neighbour links to pick a colour variant per
 * quarter; flag AtFix and the per-quarter check marks are pass-local state, reset once the pass
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class FmMapChip
{
    /// <summary>
    /// Supplies map and dot sizes for GetPos and looks up other cells for big objects; the
    /// big-object loops skip all lookups while it is null. Copy leaves it unchanged, so only the
    /// two constructors set it.
    /// </summary>
    FmMapCore m_core = null;
    public FmMapLayer m_layer = null;
    /// <summary>
    /// One entry per layer, indexed by (int)FmMapLayer.eLayer; CreateChipObj and CheckAutoTile also
    /// assume five layers.
    /// </summary>
    public Info[] m_Info = new Info[5];
    /// <summary>
    /// Bitmask of eFlag values, read and written through IsFlag, SetFlag and DelFlag.
    /// </summary>
    public int m_flag = 0;
    public int m_x;
    public int m_y;
    /// <summary>
    /// Neighbour links indexed by (int)eDir; a null entry means no cell in that direction, and
    /// every neighbour test checks for null first.
    /// </summary>
    public FmMapChip[] m_nextChip = new FmMapChip[(int)eDir.Max];
    public FmNode m_node = null;

    /// <summary>
    /// These three lists are shared references; Copy passes the same list objects on rather than
    /// duplicating them.
    /// </summary>
    public List<FmMapData.AutoTileData> m_atList = null;
    public List<FmMapData.ChipAnimData> m_caList = null;
    public List<FmMapData.BigObjData> m_boList = null;

    public class Info
    {
        /// <summary>
        /// -1 means nothing is placed on this layer; IsPlaceBigObj and CreateChipObj rely on that
        /// value.
        /// </summary>
        public int m_parentChip = -1;
        /// <summary>
        /// One mark per ePos quarter, set when changeAutoTileChild writes a quarter so that
        /// holdAutoTile leaves that quarter alone.
        /// </summary>
        public bool[] m_autoTileCheck = new bool[(int)ePos.Max];
        public ChipAnim m_chipAnim = null;
        public eRot m_rot = eRot.Def;

        public Info()
        {
        }

        public void Init()
        {
            m_parentChip = -1;
            ClearAutoTileCheck();
            m_chipAnim = null;
            m_rot = eRot.Def;
        }

        /// <summary>
        /// The loop runs over the source length, so both check arrays must be ePos.Max long;
        /// m_chipAnim is copied as a reference, so both Info objects end up holding the same
        /// ChipAnim.
        /// </summary>
        public void Copy( Info _info )
        {

            m_parentChip = _info.m_parentChip;

            for( int i = 0; i < _info.m_autoTileCheck.Length; i++ )
            {
                m_autoTileCheck[i] = _info.m_autoTileCheck[i];
            }

            m_chipAnim = _info.m_chipAnim;
            m_rot = _info.m_rot;
        }

        public void ClearAutoTileCheck()
        {
            for( int i = 0; i < m_autoTileCheck.Length; i++ )
            {
                m_autoTileCheck[i] = false;
            }
        }
    }

    /// <summary>
    /// m_dataIdx is the position of the matching entry in m_caList, as set by CheckChipAnim; frame
    /// index and timer start at zero.
    /// </summary>
    public class ChipAnim
    {
        public int m_chipIdx = 0;
        public float m_time = 0.0f;
        public int m_dataIdx = -1;

        public ChipAnim( int _dataIdx )
        {
            m_dataIdx = _dataIdx;
            m_chipIdx = 0;
            m_time = 0.0f;
        }
    }

    /// <summary>
    /// Shared static table returned as is by GetAutoTileParentChipNoArray, so a caller that writes
    /// into it changes it for every later caller.
    /// </summary>
    static int[] autoTileData_Tree = {

        74,
         82,
         90,
         98,
        106,

    };

    /// <summary>
    /// Each value indexes FmMapData.AutoTileData.m_chipNo; Red is index 0, the key the autotile
    /// entries are matched on, so asking for Red gives back the autotile chip itself.
    /// </summary>
    public enum eAtType
    {
        Red,
        Yellow,
        Green,
        Blue,
        Purple,

        Max,
    }

    /// <summary>
    /// Quarter order matches the four numbers from GetChildChipNoArray: index 0 is n+b, 1 is n+1+b,
    /// 2 is n+16+b and 3 is n+17+b.
    /// </summary>
    public enum ePos
    {
         LT,
         RT,
         LB,
         RB,

        Max,
    }

    /// <summary>
    /// LT to BR run 0 to 7, and Max sizes m_nextChip; None is -1 and must not be used as an index.
    /// </summary>
    public enum eDir
    {
         None = -1,

         LT,
          T,
         RT,
          L,
          R,
         BL,
          B,
         BR,

        Max,
    }

    /// <summary>
    /// Single-bit values, so several can be combined in m_flag.
    /// </summary>
    public enum eFlag
    {
         Land    = 0x0001,
         Way     = 0x0002,
         Node    = 0x0004,
         NodeSide= 0x0008,
         Freeze  = 0x0010,
         AtFix   = 0x0020,
         Sea2Land= 0x0040,

         RiverGen= 0x0080,
         River   = 0x0100,

         Fill    = 0x0200,

         FixLand = 0x0400,
    }

    public enum eRot
    {
        Def = 0,
        R90,
        R180,
        R270,

        DefF,
        R90F,
        R180F,
        R270F,

        Max,
    }

    /// <summary>
    /// Each layer Info starts empty with parent chip -1; neighbour links and coordinates are left
    /// for the caller to fill.
    /// </summary>
    public FmMapChip( FmMapCore _core, FmMapLayer _layer, List<FmMapData.AutoTileData> _atList, List<FmMapData.ChipAnimData> _caList, List<FmMapData.BigObjData> _boList )
    {
        m_core = _core;
        m_layer = _layer;
        m_atList = _atList;
        m_caList = _caList;
        m_boList = _boList;

        for ( int i = 0; i < m_Info.Length; i++ )
        {
            m_Info[i] = new Info();
            m_Info[i].Init();
        }
    }

    /// <summary>
    /// The field initializer leaves five null Info slots, and Copy replaces each one with a new
    /// object, so no slot stays null.
    /// </summary>
    public FmMapChip( FmMapChip _chip )
    {
        m_core = _chip.m_core;
        Copy( _chip );
    }

    public bool IsFlag( eFlag _flg )
    {
        // For a value with several bits this is true when any one of them is set; the test works
        // because all eFlag values are positive.
        if( ( m_flag & (int)_flg ) > 0 )
        {
            return true;
        }
        return false;
    }

    public void SetFlag( eFlag _flg )
    {
        m_flag |= (int)_flg;
    }

    public void DelFlag( eFlag _flg )
    {
        m_flag = m_flag & ~(int)_flg;
    }

    /// <summary>
    /// Deep-copies the per-layer Info but shares neighbour links, node and data lists with the
    /// source; m_core is not copied here.
    /// </summary>
    public void Copy( FmMapChip _chip )
    {
        m_layer = _chip.m_layer;

        for ( int i = 0; i < m_Info.Length; i++ )
        {
            m_Info[i] = new Info();
            m_Info[i].Init();
            m_Info[i].Copy(_chip.m_Info[i]);
        }
        m_flag = _chip.m_flag;
        m_x = _chip.m_x;
        m_y = _chip.m_y;
        for ( int i = 0; i < m_nextChip.Length; i++ )
        {
            m_nextChip[i] = _chip.m_nextChip[i];
        }
        m_node = _chip.m_node;
        m_atList = _chip.m_atList;
        m_caList = _chip.m_caList;
        m_boList = _chip.m_boList;
    }

    /// <summary>
    /// Copies only the per-layer chip state; flags, coordinates, links and lists stay as they are.
    /// </summary>
    public void CopyChip( FmMapChip _chip )
    {
        for ( int i = 0; i < m_Info.Length; i++ )
        {
            m_Info[i] = new Info();
            m_Info[i].Init();
            m_Info[i].Copy(_chip.m_Info[i]);
        }
    }

    public void Update()
    {

    }

    public void ClearAutoTileCheck()
    {
        for( int i = 0; i < m_Info.Length; i++ )
        {
            m_Info[i].ClearAutoTileCheck();
        }
    }

    /// <summary>
    /// 座標を求める
    /// </summary>
    public Vector3 GetPos( Vector3 _mapPos )
    {
        // The map is centred on _mapPos. With Map_W 160, DOT_W 16, m_x 0 and _mapPos.x 0, left is
        // -80 and x is the cell centre -72. The +1 on m_y makes top the upper edge of the row, so
        // y again lands mid-cell.
        float left = _mapPos.x - ( m_core.Map_W / 2f ) + (float)m_x * m_core.DOT_W;
        float top = _mapPos.y - ( m_core.Map_H / 2f ) + ( (float)m_y + 1 ) * m_core.DOT_H;

        float x = left + ( m_core.DOT_W / 2f );
        float y = top - ( m_core.DOT_H / 2f );
        return new Vector3( x, y, _mapPos.z );
    }

    /// <summary>
    /// マップチップの設定
    /// </summary>
    public void SetMapChip( FmMapLayer.eLayer _layer, int _chipNo, eRot _rot = eRot.Def, bool _clear = false, bool _forced = false )
    {
        // Parent chips sit eight to a row, each as a 2x2 block on a sheet 16 quarter tiles wide.
        // Chip 9 gives n 18 and b 16, so the quarters are 34, 35, 50 and 51.
        int n = _chipNo * 2;
        int b = ( _chipNo / 8 ) * 16;

        // The old chip has to be read before it is overwritten, because clearing a big object
        // looks it up by that old number.
        int preChip = m_Info[(int)_layer].m_parentChip;

        m_Info[(int)_layer].m_parentChip = _chipNo;
        m_Info[(int)_layer].m_rot = _rot;

        int[] addr = new[] { n + b, n + 1 + b, n + 16 + b, n + 17 + b };

        // The layer gets the plain quarter numbers first; the autotile passes below then replace
        // single quarters through SetMapChipChild.
        m_layer.SetMapChip(_layer, m_x, m_y, addr, _rot, _clear);

        //周辺のチェックも再度行う
        CheckAutoTile( _layer );

        // Neighbours are rechecked because their autotile shape depends on whether this cell now
        // matches them.
        for( int i = 0; i < m_nextChip.Length; i++ )
        {
            if( m_nextChip[i] != null )
            {
                m_nextChip[i].CheckAutoTile( _layer );
            }
        }

        //アニメーションチェック
        CheckChipAnim( _layer );

        //大オブジェクトチェック
        CheckBigObj( _layer, preChip, _clear );
    }

    /// <summary>
    /// 子チップのマップチップ設定
    /// </summary>
    public void SetMapChipChild( FmMapLayer.eLayer _layer, ePos _pos, int _chipNo )
    {
        m_layer.SetMapChipChild( _layer, m_x, m_y, _pos, _chipNo, eRot.Def, false );
    }

    /// <summary>
    /// マップチップの消去
    /// </summary>
    public void ClearMapChip( FmMapLayer.eLayer _layer )
    {
        // All quarters are written as zero with the clear flag set, and the layer Info is reset so
        // m_parentChip goes back to -1.
        int[] addr = { 0, 0, 0, 0 };

        m_layer.SetMapChip( _layer, m_x, m_y, addr, eRot.Def, true );

        m_Info[(int)_layer].Init();
    }

    /// <summary>
    /// マップチップの設定
    /// </summary>
    public void CreateChipObj( Vector3 _mapPos, GameObject _chipObj, bool _forced = false )
    {
        if( _chipObj == null )
        {
            return;
        }

        // Replays SetMapChip for each layer that holds a chip, which rebuilds quarters, autotiles,
        // animation and big objects from the stored Info.
        for ( int i = 0; i < 5; i++ )
        {
            if( m_Info[i].m_parentChip == -1 )
            {
                continue;
            }
            SetMapChip( (FmMapLayer.eLayer)i, m_Info[i].m_parentChip, m_Info[i].m_rot, false, _forced );
        }
    }

    /// <summary>
    /// 親チップ番号から子チップ番号（要素4）を返す
    /// </summary>
    public static int[] GetChildChipNoArray( int _parentChipNo )
    {
        // Same arithmetic as in SetMapChip; chip 0 gives 0, 1, 16 and 17, and chip 8 starts the
        // next row at 32, 33, 48 and 49.
        int n = _parentChipNo * 2;
        int b = ( _parentChipNo / 8 ) * 16;

        int[] addr = new[] { n + b, n + 1 + b, n + 16 + b, n + 17 + b };

        return addr;
    }

    /// <summary>
    /// Only one key has a table; every other chip number returns null, so callers must handle null.
    /// </summary>
    public static int[] GetAutoTileParentChipNoArray( int _parentChipNo )
    {
        switch( _parentChipNo )
        {
            case 74:
                return autoTileData_Tree;
        }

        return null;
    }

    public void CheckAutoTile( FmMapLayer.eLayer _layer )
    {
        //オートタイルのチェック
        int atIdx = -1;
        // atIdx ends up holding the matching chip number, not a list position; with no autotile
        // entry keyed on this layer's chip, nothing is done.
        for( int i = 0; i < m_atList.Count; i++ )
        {
            if( m_atList[i].m_chipNo[0] == m_Info[(int)_layer].m_parentChip )
            {
                atIdx = m_atList[i].m_chipNo[0];
                break;
            }
        }
        if( atIdx == -1 )
        {
            return;
        }

        List<FmMapChip> useChipList = new List<FmMapChip>();

        // Only this cell is reshaped here; SetMapChip reaches neighbouring cells by calling this
        // method on each of them.
        autoTileExeSub( this, atIdx, _layer, useChipList );

        //設定に使用したチップのフラグを元に戻す
        for( int j = 0; j < useChipList.Count; j++ )
        {
            // Resets the pass-local marks so that the next pass on these cells starts from a clean
            // state.
            useChipList[j].DelFlag( eFlag.AtFix );
            for( int k = 0; k < 5; k++ )
            {
                useChipList[j].ClearAutoTileCheck();
            }
        }
    }

    /// <summary>
    /// Matches the chip anywhere in an animation entry but returns that entry's first chip, or -1
    /// when no entry contains it.
    /// </summary>
    public int GetChipAnimRootChip( FmMapLayer.eLayer _layer )
    {
        for( int i = 0; i < m_caList.Count; i++ )
        {
            for( int j = 0; j < m_caList[i].m_chipNo.Length; j++ )
            {
                if( m_caList[i].m_chipNo[j] == m_Info[(int)_layer].m_parentChip )
                {
                    return m_caList[i].m_chipNo[0];
                }
            }
        }
        return -1;
    }

    public void CheckChipAnim( FmMapLayer.eLayer _layer )
    {
        for( int i = 0; i < m_caList.Count; i++ )
        {
            // Only an entry's first chip starts an animation; if several entries match, the last
            // one wins, and an existing m_chipAnim is left alone when none match.
            if ( m_caList[i].m_chipNo[0] == m_Info[(int)_layer].m_parentChip )
            {
                m_Info[(int)_layer].m_chipAnim = new ChipAnim( i );
            }
        }
    }

    /// <summary>
    /// Unlike CheckChipAnim, any frame of an entry counts, not only the first.
    /// </summary>
    public bool IsChipAnim( FmMapLayer.eLayer _layer )
    {
        for (int i = 0; i < m_caList.Count; i++)
        {
            for (int j = 0; j < m_caList[i].m_chipNo.Length; j++)
            {
                if (m_caList[i].m_chipNo[j] == m_Info[(int)_layer].m_parentChip)
                {
                    return true;
                }
            }

        }

        return false;
    }

    /// <summary>
    /// 大きなオブジェクトを配置できるか
    /// </summary>
    public bool IsPlaceBigObj( FmMapLayer.eLayer _layer )
    {
        FmMapData.BigObjData bigObjData = GetBigObjData( _layer );
        if ( bigObjData == null )
        {
            return false;
        }

        // o is the origin index, the one slot that maps back to this cell. For width 3 and height
        // 2, o is 4, i.e. j 1 and i 1, giving x m_x and y m_y; for width 4 and height 1, o is 1,
        // and objLeft m_x-1 plus i 1 gives m_x again.
        int o = bigObjData.m_width * bigObjData.m_height - ( bigObjData.m_width / 2 + 1 );

        //左下チップの位置検出
        int objLeft = m_x - ( bigObjData.m_width / 2 );
        if ( bigObjData.m_width % 2 != 1 )
        {
            objLeft++;
        }
        // Row j 0 is at m_y+height-1 and y falls by one per row, so the last row is this cell's
        // own row.
        int objBottom = m_y + ( bigObjData.m_height - 1 );

        for ( int j = 0; j < bigObjData.m_height; j++ )
        {
            for ( int i = 0; i < bigObjData.m_width; i++ )
            {
                int x = objLeft + i;
                int y = objBottom - j;

                //オブジェクトの基点位置は空きチェックのスルー
                int idx = j * bigObjData.m_width + i;
                if ( idx == o )
                {
                    continue;
                }

                if ( m_core != null )
                {
                    // Cells where GetMapChip returns null are not checked and do not block
                    // placement.
                    FmMapChip mapChip = m_core.GetMapChip( x, y );

                    if ( mapChip != null )
                    {
                        // Slots marked -1 in the object data are holes and need no free cell.
                        if ( bigObjData.m_chipNo[idx] != -1 )
                        {
                            if ( mapChip.m_Info[(int)_layer].m_parentChip != -1 )
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }

        return true;
    }

    //大きなオブジェクトのチェック
    public void CheckBigObj( FmMapLayer.eLayer _layer, int _preChip, bool _clear )
    {
       FmMapData.BigObjData bigObjData = null;

        // On clear, the layer's own chip has already been overwritten by SetMapChip, so the object
        // is found by the chip that was there before.
        if( _clear )
        {
            bigObjData = GetBigObjData( _layer, _preChip );
        }
        else
        {
            bigObjData = GetBigObjData( _layer );
        }

        if ( bigObjData == null )
        {
            return;
        }

        // Same footprint arithmetic as IsPlaceBigObj, so the origin slot is this cell and is
        // skipped to avoid setting it again.
        int o = bigObjData.m_width * bigObjData.m_height - ( bigObjData.m_width / 2 + 1 );

        //左下チップの位置検出
        int objLeft = m_x - ( bigObjData.m_width / 2 );
        if ( bigObjData.m_width % 2 != 1 )
        {
            objLeft++;
        }
        int objBottom = m_y + ( bigObjData.m_height - 1 );

            for ( int j = 0; j < bigObjData.m_height; j++ )
            {
                for ( int i = 0; i < bigObjData.m_width; i++ )
                {
                int x = objLeft + i;
                int y = objBottom - j;

                //オブジェクトの基点位置からチップを拡げていく
                int idx = j * bigObjData.m_width + i;

                //オブジェクトの基点位置はスルー
                if( idx == o )
                {
                    continue;
                }

                if( m_core != null )
                {
                    FmMapChip mapChip = m_core.GetMapChip( x, y );

                    if( mapChip != null )
                    {
                        if( bigObjData.m_chipNo[idx] != -1 )
                        {
                            // Each filled slot is placed with its own rotation from m_rot and the
                            // same clear flag, and goes through the full SetMapChip path on that
                            // cell.
                            mapChip.SetMapChip( _layer, bigObjData.m_chipNo[idx], (eRot)bigObjData.m_rot[idx], _clear );
                        }
                    }
                }
            }
        }
    }

    public FmMapData.BigObjData GetBigObjData( FmMapLayer.eLayer _layer, int _preChip = -1 )
    {
        for ( int k = 0; k < m_boList.Count; k++ )
        {
            int w = m_boList[k].m_width;
            int h = m_boList[k].m_height;

            //オブジェクトの基点位置
            int o = w * h - ( w / 2 + 1 );

            int chipNo = -1;
            // -1 is the default meaning "use the current chip", so -1 cannot itself be passed as a
            // previous chip to look up.
            if( _preChip != -1 )
            {
                chipNo = _preChip;
            }
            else
            {
                chipNo = m_Info[(int)_layer].m_parentChip;
            }

            // Objects are recognised by the chip at their origin slot only, so a cell holding any
            // other slot of an object returns null.
            if ( m_boList[k].m_chipNo[o] == chipNo )
            {
                return m_boList[k];
            }
        }

        return null;
    }

    /// <summary>
    /// 指定のチップか
    /// </summary>
    public bool IsChip( int _chipNo, FmMapLayer.eLayer _layer )
    {
        int chipNo = m_Info[(int)_layer].m_parentChip;

        if( chipNo != _chipNo )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Finds the autotile entry keyed on _atChipNo and returns its variant for _atType, or -1 when
    /// there is no entry.
    /// </summary>
    int getAutoTileParentChipNo( int _atChipNo, eAtType _atType )
    {
        for( int i = 0; i < m_atList.Count; i++ )
        {
            if( m_atList[i].m_chipNo[0] == _atChipNo )
            {
                return m_atList[i].m_chipNo[(int)_atType];
            }
        }

        return -1;
    }

    /// <summary>
    /// Turns the chosen variant into its four quarter numbers and picks the one for _pos.
    /// </summary>
    int getAutoTileChildChipNo( int _atChipNo, int _pos, eAtType _atType )
    {
        int uchi = getAutoTileParentChipNo( _atChipNo, _atType );

        int[] tops = GetChildChipNoArray( uchi );

        return tops[_pos];
    }

    /// <summary>
    /// Writes all four quarters from one variant, marking each one as checked.
    /// </summary>
    void changeAutoTileSet( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer, eAtType _atType )
    {
        for( int i = 0; i < (int)ePos.Max; i++ )
        {
            changeAutoTileChild( _chip, _atChipNo,_layer, _atType, (ePos)i );
        }
    }
    
    void changeAutoTileChild( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer, eAtType _atType, ePos _pos )
    {
        int pos = (int)_pos;

        int topParentChipNo = getAutoTileChildChipNo(_atChipNo, pos, _atType);

        if( topParentChipNo == -1 )
        {
            return;
        }

        _chip.SetMapChipChild( _layer, _pos, topParentChipNo );

        // Marking the quarter keeps holdAutoTile from overwriting what was set here.
        _chip.m_Info[(int)_layer].m_autoTileCheck[pos] = true;
    }
    
    /// <summary>
    /// A quarter gets the Purple variant when all four sides count as the same autotile. It is
    /// written without a check mark, so the later Blue step can replace it; holdAutoTile leaves it
    /// because its vertical and horizontal counts are equal.
    /// </summary>
    void insideAutoTile( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer )
    {
        int cntT_ = 1;
        int cnt_L = 2;
        int cnt_R = 4;
        int cntB_ = 8;

        //全てがブロック化しているか
        for ( int i = 0; i < (int)ePos.Max; i++ )
        {
            int flg = 0;
            if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.T ) ){ flg |= cntT_; }
            if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.L ) ){ flg |= cnt_L; }
            if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.R ) ){ flg |= cnt_R; }
            if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.B ) ){ flg |= cntB_; }

            if ( ( flg & cntT_ ) > 0 && ( flg & cnt_L ) > 0 && ( flg & cnt_R ) > 0 && ( flg & cntB_ ) > 0 )
            {
                int childChipNo = getAutoTileChildChipNo(_atChipNo, i, eAtType.Purple);
                _chip.SetMapChipChild( _layer, (ePos)i, childChipNo );
            }
        }
    }
    
    /// <summary>
    /// Fills quarters not yet checked by comparing how many vertical (T, B) and horizontal (L, R)
    /// sides match: Yellow when vertical wins, Green when horizontal wins. With equal nonzero
    /// counts on both axes nothing is written.
    /// </summary>
    void holdAutoTile( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer )
    {
        int cntT_ = 1;
        int cnt_L = 2;
        int cnt_R = 4;
        int cntB_ = 8;

        for ( int i = 0; i < (int)ePos.Max; i++ )
        {
            if( !_chip.m_Info[(int)_layer].m_autoTileCheck[i] )
            {
                int flg = 0;
                int cntT = 0;
                int cntL = 0;

                if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.T ) )
                {
                    flg |= cntT_;
                    cntT++;
                }
                if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.L ) )
                {
                    flg |= cnt_L;
                    cntL++;
                }
                if( isChildChip( _chip, _atChipNo, _layer,  (ePos)i, eDir.R ) )
                {
                    flg |= cnt_R;
                    cntL++;
                }
                if( isChildChip( _chip, _atChipNo, _layer, (ePos)i, eDir.B ) )
                {
                    flg |= cntB_;
                    cntT++;
                }


                if (  ( flg & ( cntT_ | cntB_ ) ) > 0  && ( flg & ( cnt_L | cnt_R ) ) > 0 )
                {
                    // Example: cell with neighbours T and L only, quarter RT has T, L and B true
                    // but R false, so cntT 2 beats cntL 1 and it gets Yellow; quarter LB has T, L
                    // and R true, so cntL wins and it gets Green.
                    if( cntT > cntL )
                    {
                        int topChildChipNo = getAutoTileChildChipNo(_atChipNo, i, eAtType.Yellow);
                        _chip.SetMapChipChild( _layer, (ePos)i, topChildChipNo );
                    }
                    else if( cntT < cntL )
                    {
                        int leftChildChipNo = getAutoTileChildChipNo(_atChipNo, i, eAtType.Green);
                        _chip.SetMapChipChild( _layer, (ePos)i, leftChildChipNo );
                    }
                }
                else if ( ( flg & ( cntT_ | cntB_ ) ) > 0 )
                {
                    int topChildChipNo = getAutoTileChildChipNo(_atChipNo, i, eAtType.Yellow);
                    _chip.SetMapChipChild( _layer, (ePos)i, topChildChipNo );
                }
                else if ( ( flg & ( cnt_L | cnt_R ) ) > 0 )
                {
                    int leftChildChipNo = getAutoTileChildChipNo(_atChipNo, i, eAtType.Green);
                    _chip.SetMapChipChild( _layer, (ePos)i, leftChildChipNo );
                }
            }
        }
    }
    
    /// <summary>
    /// Tells whether the side of quarter _pos facing _dir is the same autotile. A side facing the
    /// other half of this cell is always true, for example the top side of LB or RB; an outer side
    /// checks the neighbour cell in that direction.
    /// </summary>
    bool isChildChip( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer, ePos _pos, eDir _dir )
    {
        switch ( _dir )
        {
            case eDir.T:
                if ( _pos == ePos.LB || _pos == ePos.RB ) { return true; }
                if ( _pos == ePos.LT || _pos == ePos.RT )
                {
                    if ( _chip.m_nextChip[(int)eDir.T] != null && _chip.m_nextChip[(int)eDir.T].IsChip( _atChipNo, _layer ) )
                    {
                        return true;
                    }
                }
                break;
            case eDir.B:
                if ( _pos == ePos.LT || _pos == ePos.RT ) { return true; }
                if ( _pos == ePos.LB || _pos == ePos.RB )
                {
                    if ( _chip.m_nextChip[(int)eDir.B] != null && _chip.m_nextChip[(int)eDir.B].IsChip( _atChipNo, _layer ) )
                    {
                        return true;
                    }
                }
                break;
            case eDir.L:
                if ( _pos == ePos.RT || _pos == ePos.RB ) { return true; }
                if ( _pos == ePos.LT || _pos == ePos.LB )
                {
                    if ( _chip.m_nextChip[(int)eDir.L] != null && _chip.m_nextChip[(int)eDir.L].IsChip( _atChipNo, _layer ) )
                    {
                        return true;
                    }
                }
                break;
            case eDir.R:
                if ( _pos == ePos.LT || _pos == ePos.LB ) { return true; }
                if ( _pos == ePos.RT || _pos == ePos.RB )
                {
                    if ( _chip.m_nextChip[(int)eDir.R] != null && _chip.m_nextChip[(int)eDir.R].IsChip( _atChipNo, _layer ) )
                    {
                        return true;
                    }
                }
                break;
            default:
                return false;
        }

        return false;
    }

    void autoTileExeSub( FmMapChip _chip, int _atChipNo, FmMapLayer.eLayer _layer, List<FmMapChip> _useChipList )
    {
        // Clears this cell's marks first, so the checks below see only what this pass writes.
        _chip.DelFlag( eFlag.AtFix );
        _chip.ClearAutoTileCheck();

        int cntT_ = 1;
        int cnt_L = 2;
        int cnt_R = 4;
        int cntB_ = 8;

        int cntLT = 16;
        int cntRT = 32;
        int cntLB = 64;
        int cntRB = 128;

        //周りチェック
        int flg = 0;
        // Builds a mask of matching neighbours: 1, 2, 4 and 8 for T, L, R and B, and 16, 32, 64
        // and 128 for the diagonals LT, RT, BL and BR.
        if( _chip.m_nextChip[(int)eDir.T] != null && _chip.m_nextChip[(int)eDir.T].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntT_;
        }
        if( _chip.m_nextChip[(int)eDir.L] != null && _chip.m_nextChip[(int)eDir.L].IsChip( _atChipNo, _layer ) )
        {
            flg |= cnt_L;
        }
        if( _chip.m_nextChip[(int)eDir.R] != null && _chip.m_nextChip[(int)eDir.R].IsChip( _atChipNo, _layer ) )
        {
            flg |= cnt_R;
        }
        if( _chip.m_nextChip[(int)eDir.B] != null && _chip.m_nextChip[(int)eDir.B].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntB_;
        }

        if( _chip.m_nextChip[(int)eDir.LT] != null && _chip.m_nextChip[(int)eDir.LT].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntLT;
        }

        if( _chip.m_nextChip[(int)eDir.RT] != null && _chip.m_nextChip[(int)eDir.RT].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntRT;
        }

        if( _chip.m_nextChip[(int)eDir.BL] != null && _chip.m_nextChip[(int)eDir.BL].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntLB;
        }

        if( _chip.m_nextChip[(int)eDir.BR] != null && _chip.m_nextChip[(int)eDir.BR].IsChip( _atChipNo, _layer ) )
        {
            flg |= cntRB;
        }

        // An isolated cell takes Red for all four quarters and returns at once, so it is never
        // flagged AtFix or added to the used list.
        if( flg == 0)
        {
            changeAutoTileSet( _chip, _atChipNo, _layer, eAtType.Red );
            return;
        }
        else
        {
            //縦チェック横チェック
            if ( ( flg & ( cntT_ | cntB_ ) ) > 0 && ( flg & ( cnt_L | cnt_R ) ) > 0 )
            {
            }
            else if ( ( flg & ( cntT_ | cntB_ ) ) > 0 )
            {
                // Neighbours on one axis only pick one variant for the whole cell. With neighbours
                // on both axes no whole-cell set is made here, and the per-quarter steps below
                // decide each quarter.
                changeAutoTileSet( _chip, _atChipNo, _layer, eAtType.Yellow );
            }
            else if ( ( flg & ( cnt_L | cnt_R ) ) > 0 )
            {
                changeAutoTileSet( _chip, _atChipNo, _layer, eAtType.Green );
            }

            //外部のフラグによって赤にするか
            //LT
            if( ( flg & ( cntT_ | cnt_L ) ) == 0 )
            {
                // Quarter steps run after the whole-cell set so they override it. A quarter with
                // neither of its two outer sides matched gets Red; with only T and L present (mask
                // 3), only RB turns Red.
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Red, ePos.LT );
            }

            //RT
            if( ( flg & ( cntT_ | cnt_R ) ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Red, ePos.RT );
            }

            //LB
            if( ( flg & ( cntB_ | cnt_L ) ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Red, ePos.LB );
            }

            //RB
            if( ( flg & ( cntB_ | cnt_R ) ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Red, ePos.RB );
            }

            //内部のフラグによって紫にするか
            insideAutoTile( _chip, _atChipNo, _layer );

            //LT
            if( ( flg & cntT_ ) > 0 && ( flg & cnt_L ) > 0 && ( flg & cntLT ) == 0 )
            {
                // An inner corner is where both outer sides match but the diagonal cell does not;
                // Blue replaces the Purple chosen just before, and this step must stay after
                // insideAutoTile.
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Blue, ePos.LT );
            }

            //RT
            if( ( flg & cntT_ ) > 0 && ( flg & cnt_R ) > 0 && ( flg & cntRT ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Blue, ePos.RT );
            }

            //LB
            if( ( flg & cntB_ ) > 0 && ( flg & cnt_L ) > 0 && ( flg & cntLB ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Blue, ePos.LB );
            }

            //RB
            if( ( flg & cntB_ ) > 0 && ( flg & cnt_R ) > 0 && ( flg & cntRB ) == 0 )
            {
                changeAutoTileChild( _chip, _atChipNo, _layer, eAtType.Blue, ePos.RB );
            }

            // Runs last so it only fills the quarters that none of the earlier steps marked.
            holdAutoTile( _chip, _atChipNo, _layer );
        }

        _chip.SetFlag( eFlag.AtFix );

        // Listed cells are reset by CheckAutoTile once the pass ends.
        _useChipList.Add( _chip );
    }

    /// <summary>
    /// Empties every layer and clears all flags; neighbour links, coordinates and data lists stay
    /// in place.
    /// </summary>
    public void DestroyChipObj()
    {
        for( int i = 0; i < m_Info.Length; i++ )
        {
            m_Info[i].Init();
        }

        m_flag = 0;
    }
}

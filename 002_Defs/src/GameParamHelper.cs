/*
 * Holds three independent helpers. BitFlagHelper packs numbered flags into 32-bit ints and keeps a
 * second array as a snapshot. Save and Load copy between the working flags and the snapshot, while
 * SaveDisk and LoadDisk move only the snapshot to or from a string-keyed dictionary, so writing
 * out needs Save then SaveDisk and reading needs LoadDisk then Load. FriendBuffHelper attaches
 * buff models from MasterManager to units keyed by uid. LinerMoveController gives an eased
 * position between two points from accumulated time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ビットフラグヘルパー
/// </summary>
public class BitFlagHelper
{
    // いまのとこは、intでよいかな
    protected static readonly int nBit = 32;
    /// <summary>
    /// Capacity used by the parameterless constructor: 64 / 32 + 1 gives three ints, i.e. 96 bits.
    /// </summary>
    protected static readonly int nBitDefault = 64;
    protected int[] flags;

    /// <summary>
    /// Snapshot array, the same length as flags; it is the only array SaveDisk and LoadDisk touch.
    /// </summary>
    protected int[] resumeFlags;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BitFlagHelper()
    {
        flags = new int[nBitDefault / BitFlagHelper.nBit + 1];
        resumeFlags = new int[nBitDefault / BitFlagHelper.nBit + 1];
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="needBits">ビット数</param>
    public BitFlagHelper( int needBits )
    {
        // One extra int is always added: needBits 32 gives 32 / 32 + 1 = 2 ints, and needBits 31
        // gives 1.
        flags = new int[needBits / BitFlagHelper.nBit + 1];
        resumeFlags = new int[needBits / BitFlagHelper.nBit + 1];
    }

    /// <summary>
    /// 現在有効になっているビットいくつあるか数えてくれる
    /// </summary>
    public int BitsCount
    {
        get
        {
            if ( flags == null )
                return 0;
            int cnt = 0;
            for ( int i = 0; i < flags.Length; i++ )
            {
                cnt += BitFlagHelper.NumberOfSetBits( flags[i] );
            }
            return cnt;
        }
    }

    /// <summary>
    /// 現在の状態を保存する
    /// </summary>
    public void Save()
    {
        if ( flags == null || resumeFlags == null )
            return;

        for ( int i = 0; i < flags.Length; i++ )
        {
            resumeFlags[i] = flags[i];
        }
    }

    /// <summary>
    /// 保存した状態を、書き出し・ディスクに保存する
    /// </summary>
    public void SaveDisk( System.Collections.Generic.Dictionary<string, int> d, string prefix )
    {
        if ( flags == null || resumeFlags == null )
            return;

        for ( int i = 0; i < resumeFlags.Length; i++ )
        {
            // Writes one entry per snapshot int, keyed by prefix followed by the index as
            // formatted by UnityUtility.NumString.
            d[string.Format( "{0}{1}", prefix, UnityUtility.NumString( i ) )] = resumeFlags[i];
        }
    }

    /// <summary>
    /// 読み込み
    /// </summary>
    public void Load()
    {
        if ( flags == null || resumeFlags == null )
            return;

        for ( int i = 0; i < flags.Length; i++ )
        {
            flags[i] = resumeFlags[i];
        }
    }

    /// <summary>
    /// 読み込み
    /// </summary>
    public void LoadDisk( System.Collections.Generic.Dictionary<string, int> d, string prefix, int oldFormatBits )
    {
        if ( flags == null || resumeFlags == null )
            return;

        // Fills the snapshot, not the working flags, so Load must follow for the values to take
        // effect. Keys here are prefix plus the plain index. A missing key for index 0 falls back
        // to oldFormatBits as the first 32 flags, and later missing keys become 0.
        for ( int i = 0; i < flags.Length; i++ )
        {
            string k = prefix + i;
            if ( i == 0 )
            {
                if ( !d.ContainsKey( k ) )
                    resumeFlags[i] = oldFormatBits;
                else
                    resumeFlags[i] = d[k];
            }
            else
            {
                if ( d.ContainsKey( k ) )
                    resumeFlags[i] = d[k];
                else
                    resumeFlags[i] = 0;
            }
        }
    }

    /// <summary>
    /// 指定ビットを1に設定する
    /// </summary>
    public void On( int shiftBit )
    {
        if ( flags == null )
            return;
        // The bit number splits into an array index and a bit within that int; for example,
        // shiftBit 37 gives idx 1 and bit 5. Numbers past the array are ignored.
        int idx = shiftBit / BitFlagHelper.nBit;
        int bit = shiftBit % BitFlagHelper.nBit;
        if ( flags.Length <= idx )
            return;
        flags[idx] |= 1 << bit;
    }

    /// <summary>
    /// 指定ビットを1に設定する
    /// </summary>
    public void On( int[] bitsShiftArray )
    {
        for ( int i = 0; i < bitsShiftArray.Length; i++ )
        {
            this.On( bitsShiftArray[i] );
        }
    }

    /// <summary>
    /// 指定ビットを0に設定する
    /// </summary>
    public void Off( int shiftBit )
    {
        if ( flags == null )
            return;
        int idx = shiftBit / BitFlagHelper.nBit;
        int bit = shiftBit % BitFlagHelper.nBit;
        if ( flags.Length <= idx )
            return;

        // 0に設定しようとして既に0なのでチェックにはじく
        if ( IsEnable( shiftBit ) == false )
            return;

        // XOR clears the bit only because the check above proved it set; without that check, an
        // already clear bit would be turned on.
        flags[idx] ^= 1 << bit;
    }

    /// <summary>
    /// 指定ビットを0に設定する
    /// </summary>
    public void Off( int[] bitsShiftArray )
    {
        for ( int i = 0; i < bitsShiftArray.Length; i++ )
        {
            this.Off( bitsShiftArray[i] );
        }
    }
    /// <summary>
    /// 指定ビットを0に設定する
    /// </summary>
    public void Off( List<int> bitsShiftArray )
    {
        for ( int i = 0; i < bitsShiftArray.Count; i++ )
        {
            this.Off( bitsShiftArray[i] );
        }
    }

    /// <summary>
    /// 指定ビットが0か
    /// </summary>
    public bool IsDisable( int shiftBit )
    {
        return !IsEnable( shiftBit );
    }
    /// <summary>
    /// 指定ビットが1か
    /// </summary>
    public bool IsEnable( int shiftBit )
    {
        if ( flags == null )
            return false;
        int idx = shiftBit / BitFlagHelper.nBit;
        int bit = shiftBit % BitFlagHelper.nBit;
        if ( flags.Length <= idx )
            return false;
        // Bit numbers past the array read as not set.
        return ((flags[idx] & (1 << bit)) != 0);
    }

    /// <summary>
    /// 指定ビットをORしたうち、いずれかが1か
    /// </summary>
    public bool IsEnableOr( ICollection<int> checkShiftCounts )
    {
        // A null or empty collection gives false; otherwise the result is true at the first set
        // bit found.
        if ( checkShiftCounts == null || checkShiftCounts.Count == 0 )
            return false;
        foreach ( var c in checkShiftCounts )
        {
            if ( IsEnable( c ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// 全てを0に設定する
    /// </summary>
    public void Clear()
    {
        // Clears only the working flags; the snapshot keeps its contents.
        for ( int i = 0; i < flags.Length; i++ )
        {
            flags[i] = 0;
        }
    }

    /// <summary>
    /// src配列と同じフラグを設定する
    /// </summary>
    /// <param name="src"></param>
    public void CopyFrom( BitFlagHelper src )
    {
        // Copies as many ints as this instance holds, reading src at the same indices, so src
        // needs at least that many. The snapshot is not copied.
        for ( int i = 0; i < flags.Length; i++ )
        {
            flags[i] = src.flags[i];
        }
    }

    /// <summary>
    /// 全部ビットが0か
    /// </summary>
    public bool IsAllZero()
    {
        // A null array counts as not all zero.
        if ( flags == null )
            return false;
        for ( int i = 0; i < flags.Length; i++ )
        {
            if ( flags[i] != 0 )
                return false;
        }
        return true;
    }

    /// <summary>
    /// 32bit整数中の1ビットの数を数える
    /// </summary>
    /// <param name='i'>
    /// </param>
    public static int NumberOfSetBits( int i )
    {
        // Parallel bit count: each 2-bit pair first holds its own count, then each 4-bit group,
        // then each byte. Multiplying by 0x1010101 sums the four byte counts into the top byte,
        // which the shift by 24 extracts; for example, 0xF0 gives 4.
        i = i - ( ( i >> 1 ) & 0x55555555 );
        i = ( i & 0x33333333 ) + ( ( i >> 2 ) & 0x33333333 );
        return ( ( i + ( i >> 4 ) & 0xF0F0F0F ) * 0x1010101 ) >> 24;
    }
}


/// <summary>
/// フレンドキャラクターのバフ一括管理
/// </summary>
public class FriendBuffHelper
{
    /// <summary>
    /// Buff models for the type passed to Build; the same list is handed to every attached unit.
    /// </summary>
    private List<FriendBuffModel> models;

    /// <summary>
    /// Units currently carrying the buff, keyed by uid; Detach removes entries.
    /// </summary>
    public Dictionary<int, IFriendBuff> targets = new Dictionary<int, IFriendBuff>( UnityUtility.IntComparer );

    /// <summary>
    /// プレイヤかエネミーか、モデルをロードしておくこちらは管理クラスのメソッドに変更
    /// </summary>
    private FriendBuffHelper()
    {

    }
    /// <summary>
    /// The constructor is private, so this is the only way to get an instance, and models is always
    /// loaded from MasterManager for mType.
    /// </summary>
    public static FriendBuffHelper Build( int mType )
    {
        FriendBuffHelper instance = new FriendBuffHelper();
        instance.models = MasterManager.Instance.GetFriendBuff( mType );

        return instance;
    }

    /// <summary>
    /// ユニットにアタッチする
    /// </summary>
    public void Attach( int uid, IFriendBuff unit, bool resume = false )
    {
        // uid 0 and null units are ignored. The buff is attached even when the uid is already
        // registered, but the dictionary keeps the first unit stored under that uid.
        if ( uid == 0 || unit == null )
            return;
        // Detach is passed to the unit as a callback; when it is invoked with a uid, that unit's
        // buff is removed and the uid dropped.
        unit.AttachFriendBuff( models, Detach, resume );
        if ( !targets.ContainsKey( uid ) )
            targets.Add( uid, unit );

    }

    /// <summary>
    /// ユニットからデタッチする
    /// </summary>
    private void Detach( int uid )
    {
        // Unknown uids are ignored, so a second call for the same uid does nothing.
        if ( !targets.ContainsKey( uid ) )
            return;
        IFriendBuff fb = targets[uid];

        fb.DetachFriendBuff();
        targets.Remove( uid );
    }
}

/// <summary>
/// ゲーム内演出の簡易移動コントローラ
/// </summary>
public class LinerMoveController
{
    /// <summary>開始位置</summary>
    private Vector3 startPos = new Vector3( 0, 0, 0 );
    /// <summary>終了位置</summary>
    private Vector3 endPos = new Vector3( 0, 0, 0 );

    /// <summary>総計測時間[sec]</summary>
    private float totalDeltaTime = 0;
    /// <summary>実行率[0-1]</summary>
    private float rate = 0;

    /// <summary>総実行時間[sec]</summary>
    private float totalRunTime = 1;

    /// <summary>
    /// Fraction of the remaining distance still left after each frame; at 0.824, about 17.6% of
    /// what remains is covered per frame.
    /// </summary>
    private float powRate = 0.824f;

    /// <summary>
    /// コンストラクタ
    /// 処理時間を設定するだけ
    /// </summary>
    public LinerMoveController( float runningTime )
    {
        this.totalRunTime = runningTime;
        this.rate = 0;
    }

    /// <summary>
    /// 開始位置
    /// </summary>
    public Vector3 StartPos
    {
        get { return startPos; }
        set { startPos = value; }
    }

    /// <summary>
    /// 終了位置
    /// </summary>
    public Vector3 EndPos
    {
        get { return endPos; }
        set { endPos = value; }
    }

    /// <summary>
    /// 総実行時間[sec]
    /// </summary>
    public float TotalRunTime
    {
        get { return totalRunTime; }
        set { totalRunTime = value; }
    }

    /// <summary>
    /// 実行率[0-1]
    /// </summary>
    public float RunRate
    {
        get { return rate; }
    }

    /// <summary>
    /// 影響乗数
    /// </summary>
    public float PowRate
    {
        get { return powRate; }
        set { powRate = value; }
    }

    /// <summary>
    /// 計測結果[true=規定時間が経過、false=規定時間は未経過]
    /// </summary>
    public bool isEnd
    {
        // The move ends by elapsed time, not by rate, because rate only approaches 1.
        get { return totalDeltaTime >= totalRunTime; }
    }

    /// <summary>
    /// 位置移動開始
    /// </summary>
    public void StartMove( Vector3 startPos, Vector3 endPos )
    {
        this.startPos = startPos;
        this.endPos = endPos;
        this.totalDeltaTime = 0;
        this.rate = 0;
    }

    /// <summary>
    /// 位置移動
    /// </summary>
    /// <param name="deltaTime">デルタタイム[sec]</param>
    public Vector3 UpdateMove( float deltaTime )
    {
        if ( isEnd )
        {
            // Once the run time has elapsed, the exact end position is returned, closing the small
            // gap the exponential curve leaves.
            return endPos;
        }

        // 経過時間更新
        totalDeltaTime += deltaTime;

        // フレームレート
        float frameTime = 1000.0f / Application.targetFrameRate / 1000.0f;
        int frameNum = (int)( totalDeltaTime / frameTime );

        rate = 1f - Mathf.Pow( powRate, frameNum );

        Vector3 p = Vector3.Lerp( startPos, endPos, rate );

        return p;
    }
}

/*
 * Holds the shared parts of a unit master record: stat check values, asset file names and icon
 * setup. The check-value helpers sum six stat bounds and XOR the sum with the static key K; the
 * three-value variant does the same with key T. The matching verifiers recompute that value and
 * return 1 on a match or 0 on a mismatch. Every file and animation name is built from AssetId
 * modulo 3000000, written with at least five digits. Icon helpers look up the sprite collection by
 * Id through UnitFactory and pick the face sprite from it, and each call stores the resolved
 * sprite index in faceFileSpriteId.
 */
using System;

/// <summary>
/// ユニットモデル
/// </summary>
[System.Serializable]
public abstract class CoreUnitModel : MasterModel
{
    /// <summary>詐称対策キー</summary>
    static readonly CodeStage.AntiCheat.ObscuredTypes.ObscuredInt K = 765;
    /// <summary>詐称対策キー</summary>
    static readonly CodeStage.AntiCheat.ObscuredTypes.ObscuredInt T = 889;

    /// <summary>C言語拡張実行</summary>
    [System.Runtime.InteropServices.DllImport("bm", EntryPoint = "_m_enc_mu")]
    protected static extern int _m_enc_mu(int mxa, int mna, int mxh, int mnh, int mxd, int mnd);
    /// <summary>C言語拡張実行</summary>
    [System.Runtime.InteropServices.DllImport("bm", EntryPoint = "_m_dec_mu")]
    protected static extern int _m_dec_mu(int mxa, int mna, int mxh, int mnh, int mxd, int mnd, int b);
    /// <summary>C言語拡張実行</summary>
    [System.Runtime.InteropServices.DllImport("bm", EntryPoint = "_m_enc_gu")]
    protected static extern int _m_enc_gu(int a, int h, int d);
    /// <summary>C言語拡張実行</summary>
    [System.Runtime.InteropServices.DllImport("bm", EntryPoint = "_m_dec_gu")]
    protected static extern int _m_dec_gu(int a, int h, int d, int b);

    /// <summary>ID</summary>
    public int id;

    /// <summary>表情ファイルID</summary>
    private int faceFileSpriteId = -1;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <remarks>継承こ専用のため、こちらから生成しない</remarks>
    protected CoreUnitModel()
    {
    }

    /// <summary>
    /// HPや攻撃力を暗号化する
    /// </summary>
    /// <param name="mxa">攻撃力最大値</param>
    /// <param name="mna">攻撃力最小値</param>
    /// <param name="mxh">HP最大値</param>
    /// <param name="mnh">HP最小値</param>
    /// <param name="mxd">DP最大値</param>
    /// <param name="mnd">DP最小値</param>
    /// <returns>暗号化した値</returns>
    /// <remarks>暗号化用ビット(Mu)</remarks>
    protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _m_enc_mu(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxa, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mna
                                                                    , CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxh, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnh
                                                                    , CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxd, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnd)
    {
        // The six bounds are summed and the sum is XORed with K. Callers pass ObscuredInt
        // arguments, so C# overload resolution binds their calls to this managed method and not to
        // the extern int overload of the same name.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _reta = K ^ (mxa + mna + mxh + mnh + mxd + mnd);
        return _reta;
    }

    /// <summary>
    /// HPや攻撃力を復号化する
    /// </summary>
    /// <param name="mxa">攻撃力最大値</param>
    /// <param name="mna">攻撃力最小値</param>
    /// <param name="mxh">HP最大値</param>
    /// <param name="mnh">HP最小値</param>
    /// <param name="mxd">DP最大値</param>
    /// <param name="mnd">DP最小値</param>
    /// <param name="b">暗号化した値</param>
    /// <returns>0の時はデータ改ざんあり、それ以外はそうでない</returns>
    /// <remarks>復号化用 暗号化用ビット(Mu)</remarks>
    protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _m_dec_mu(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxa, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mna
                                            , CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxh, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnh
                                            , CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mxd, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mnd, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt b)
    {
        // Recomputes exactly what _m_enc_mu produced, so any change to the sum of the six bounds
        // after b was stored gives a different value here.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _reta = K ^ (mxa + mna + mxh + mnh + mxd + mnd);
        // A mismatch returns 0 and a match returns 1. UnitMasterModel.vc treats any result below 1
        // as tampering.
        if (_reta != b) return 0;
        return 1;
    }

    /// <summary>
    /// コストやゲイージを暗号化する
    /// </summary>
    /// <param name="a">攻撃回数</param>
    /// <param name="h">ゲージ</param>
    /// <param name="d">コスト</param>
    /// <returns>暗号化した値</returns>
    /// <remarks>暗号化用ビット(Gu)</remarks>
    protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _m_enc_gu(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt a, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt h, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt d)
    {
        // Uses the same sum-then-XOR scheme as the Mu pair, but over three values and with the
        // separate key T.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt retb = T ^ (a + h + d);
        return retb;
    }

    /// <summary>
    /// コストやゲイージを復号化する
    /// </summary>
    /// <param name="a">攻撃回数</param>
    /// <param name="h">ゲージ</param>
    /// <param name="d">コスト</param>
    /// <param name="b">暗号化した値</param>
    /// <returns>0の時はデータ改ざんあり、それ以外はそうでない</returns>
    /// <remarks>暗号化用ビット(Gu)</remarks>
    protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _m_dec_gu(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt a, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt h, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt d, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt b)
    {
        // Recomputes the Gu value from the current a, h and d and compares it with the stored b.
        // It returns 0 on a mismatch and 1 otherwise.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rete = T ^ (a + h + d);
        if (rete != b) return 0;
        return 1;
    }

    /// <summary>
    /// ID
    /// </summary>
    public int Id
    {
        get { return id; }
    }

    /// <summary>
    /// アセットID
    /// </summary>
    public virtual int AssetId
    {
        // By default the asset id is the unit id. UnitMasterModel overrides this to prefer aid
        // when aid is positive.
        get { return this.id; }
    }

    /// <summary>
    /// 詳細品質ファイル
    /// </summary>
    public string DetailFileName
    {
        // For example, AssetId 3001234 gives 3001234 % 3000000 = 1234, which is formatted as
        // "ut01234_d". D5 only pads, so a remainder of 123456 prints six digits.
        get { return string.Format("ut{0:D5}_d", AssetId % 3000000); }
    }

    /// <summary>
    /// スキルで踊るモーションファイル名
    /// </summary>
    public string SkillAnimName
    {
        // The skill, attack and idle animation names share the "ua" prefix and differ only by the
        // suffix _s, _a or _i.
        get { return string.Format( "ua{0:D5}_s", AssetId % 3000000 ); }
    }

    /// <summary>
    /// 攻撃モーションファイル名
    /// </summary>
    public string AttackAnimName
    {
        get { return string.Format( "ua{0:D5}_a", AssetId % 3000000 ); }
    }

    /// <summary>
    /// 待機モーションファイル名
    /// </summary>
    public string IdleAnimName
    {
        get { return string.Format( "ua{0:D5}_i", AssetId % 3000000 ); }
    }

    /// <summary>
    /// カットイン画像名（キー）
    /// </summary>
    public string CutinName
    {
        // The cut-in key has no suffix, so it is "uc" followed by the padded remainder.
        get { return string.Format( "uc{0:D5}", AssetId % 3000000 ); }
    }

    /// <summary>
    /// 表情換装時の顔ファイル名
    /// </summary>
    public int FaceFileSpriteId(bool isAwkDashUnit)
    {
        // When isAwkDashUnit is true, the face file name comes from Id instead of AssetId. The
        // sprite collection is always looked up by Id.
        var fileName = GetFaceFileName(isAwkDashUnit ? this.Id : this.AssetId);
        var spriteCollection = UnitFactory.Instance.GetUnitIconSprite(this.Id);
        // If no collection exists, sprite index 0 is used. The result is also written to
        // faceFileSpriteId, and each call overwrites it.
        faceFileSpriteId = spriteCollection == null ? 0 : spriteCollection.GetSpriteIdByName(fileName);
        return faceFileSpriteId;
    }

    /// <summary>
    /// 表情ファイル名を返却
    /// </summary>
    public static string GetFaceFileName(int id)
    {
        // Static so that callers holding only a raw id can build the name. It applies the same
        // modulo and padding as the instance names.
        return string.Format("ut{0:D5}_f", id % 3000000);
    }

    /// <summary>
    /// ユニットのアイコンに変更する
    /// </summary>
    /// <param name="sprite">sprite</param>
    /// <param name="isAwkDash">isAwkDash</param>
    public void SetUnitIcon(tk2dBaseSprite sprite, bool isAwkDash)
    {
        var spriteCollection = UnitFactory.Instance.GetUnitIconSprite(Id);
        // FaceFileSpriteId repeats the collection lookup by Id, so the collection and the sprite
        // index both come from the same Id.
        sprite.SetSprite(spriteCollection, FaceFileSpriteId(isAwkDash));
    }

    /// <summary>
    /// ユニットのアイコンに変更する
    /// </summary>
    /// <param name="id">unit id</param>
    /// <param name="sprite">sprite</param>
    /// <param name="isAwkDash">isAwkDash</param>
    public static void SetUnitIcon(int id, tk2dBaseSprite sprite, bool isAwkDash)
    {
        var unitModel = MasterManager.Instance.GetUnit(id);
        // If the unit is missing from master data, the fallback below selects the sprite by name
        // instead of by index. It uses the raw id without any AssetId mapping.
        if (unitModel != null)
        {
            var spriteCollection = UnitFactory.Instance.GetUnitIconSprite(unitModel.Id);
            sprite.SetSprite(spriteCollection, unitModel.FaceFileSpriteId(isAwkDash));
        }
        else
        {
            // マスタデータにない場合はIdで直接取得する
            var spriteCollection = UnitFactory.Instance.GetUnitIconSprite(id);
            sprite.SetSprite(spriteCollection, GetFaceFileName(id));
        }
    }

    /// <summary>
    /// 詳細表示があるか
    /// </summary>
    /// <returns>hasDetail</returns>
    public bool HasDetail()
    {
        // Ids from 3099900 upward report no detail view.
        return Id < 3099900;
    }

    /// <summary>
    /// Static form of HasDetail for callers that only have an id. It uses the same threshold.
    /// </summary>
    public static bool HasDetail(int id)
    {
        return id < 3099900;
    }

    /// <summary>
    /// 属性アイコンを変更する
    /// </summary>
    /// <param name="sprite">sprite</param>
    /// <param name="_attr">_attr</param>
    public static void SetAttr(tk2dBaseSprite sprite, GameUtility.Attr _attr)
    {
        // Only delegates, so attribute sprite selection lives in MasterManager.
        MasterManager.Instance.SetAttrSprite(sprite, _attr);
    }
}

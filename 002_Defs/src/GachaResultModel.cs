using System;

/// <summary> ガチャ実行リクエストパラメータ </summary>
public class GachaRunRequestParams
{
    /// <summary> 端末種別 </summary>
    public int osType;
    /// <summary> 引くガチャタイプ </summary>
    public int gachaType;
    /// <summary> ボーナス種別 </summary>
    public int bonusType;
    /// <summary> 引く回数 </summary>
    public int gCnt;
    /// <summary> まごころMS </summary>
    public int mstone;
    /// <summary> 進化ポイント </summary>
    public int point;
    /// <summary> スペシャルガチャ回復チケット </summary>
    public int spCnt;
    /// <summary> コイン </summary>
    public long coin;
    /// <summary> 伝説の秘石 </summary>
    public long scoin;
    /// <summary> バトルチケット </summary>
    public int bTicket;
    /// <summary> 進化ガチャ時のMID（ガチャ挙動指示用） </summary>
    public int mid;
}

/// <summary> ガチャ実行リクエスト(返値)用のモデルクラス </summary>
[Serializable]
public class WWWGachaRunResultModel : WWWModel
{
    /// <summary>
    /// gachaMission inside vals may be null when no mission was reached by this draw.
    /// </summary>
    public GachaRunResultModel vals;
} // class WWWGachaRunResultModel

/// <summary>
/// ガチャミッションの結果情報
/// </summary>
[Serializable]
public class GachaMissionResult
{
    /// <summary> 達成したミッションID </summary>
    public long id;

    /// <summary> ガチャ後のミッション回数 </summary>
    public int timesAfter;

    /// <summary> ミッション報酬フラグ </summary>
    public int mail;

    /// <summary>
    /// ミッション報酬メールを送ったかどうかフラグ false=まだメール送られてない / true=メール送って配布済みです
    /// </summary>
    public bool HasMail
    {
        // Only the exact value 1 counts as mailed. Any other number, including 2, reads as not
        // mailed.
        get { return this.mail == 1; }
    }
}

/// <summary> ガチャ実行リクエスト(返値)用のモデルクラス </summary>
[Serializable]
public class GachaRunResultModel
{
    /// <summary> 実行後の進化ポイント </summary>
    public int point;

    /// <summary> 実行後のまごころポイント </summary>
    public int mstone;

    /// <summary> 実行後のバトルチケット所持数 </summary>
    public int bTicket;

    /// <summary> 実行後の所持コイン </summary>
    public long coin;

    /// <summary> 実行後の所持秘石 </summary>
    public long scoin;

    /// <summary> 挑んだ回数（デイリーミッション用） </summary>
    public int doneCnt;

    /// <summary> ガチャで引いた結果のユニット </summary>
    public AddUnitModel[] units;

    /// <summary> みんな星4 </summary>
    public int noSilver;

    /// <summary> みんな星5以下... </summary>
    public int noRare5;

    /// <summary> ガチャによって達成したガチャミッション（nullable） </summary>
    public GachaMissionResult gachaMission;


    /// <summary>
    /// The lowest rarity guaranteed by this draw. noRare5 is checked first, so noRare5=1 with
    /// noSilver=1 gives 6. noSilver=1 alone gives 5. Neither flag set gives the base of 4.
    /// </summary>
    public int MinimumRarity
    {
        get
        {
            // Only the exact value 1 sets a flag. A value of 2 falls through to the next check.
            if (this.noRare5 == 1) return 6;
            if (this.noSilver == 1) return 5;
            return 4;
        }
    }
}

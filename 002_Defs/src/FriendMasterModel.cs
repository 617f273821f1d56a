using System;

/// <summary> (WWW)友情取得モデルマスター </summary>
[Serializable]
public class FriendReplyMasterModel
{
    /// <summary>
    /// The field name must match the key in the reply, so renaming it breaks decoding. The value is
    /// 0 on success and negative on failure, and -2 is its own failure case.
    /// </summary>
    public int errorCode;               // エラーコード(0=成功、-1=失敗、-2=現在協力プレイ中のため失敗)
} // class FriendReplyMasterModel

/// <summary> (WWW)友情取得モデル </summary>
[Serializable]
public class WWWFriendModel : WWWModel
{
    /// <summary>
    /// The payload sits under vals. A missing or empty payload leaves this null, so check it before
    /// use.
    /// </summary>
    public FriendMasterModel vals;
} // class WWWFriendModel

/// <summary> 友情取得モデルマスター </summary>
[Serializable]
public class FriendMasterModel : MasterModel
{
    public string lmsg;         // 在籍フレンズのメッセージ（最新5件)
    public string nlmsgd;       // 在籍フレ以外のメッセージ(オール来場者の最新下3件の報酬の配布日時)
    public string nlmsg;        // 在籍フレ以外のメッセージ（オール来場者の最新下3件のメッセージ）
    public int cmail;           // メールの未開封件数
    public int lmail;           // メールの未配布件数
    /// <summary>
    /// dver, mver, sver and ssver are plain ints, so an absent value decodes to 0 rather than
    /// empty. Treat 0 as "no version given".
    /// </summary>
    public int dver;            // 空でない場合、メンテ前クライアントバージョン
    public int mver;            // 空でない場合、メンテクライアントバージョン
    public int sver;            // 空でない場合、一括ストアバージョン
    public int ssver;           // 空でない場合、パック分割ストアバージョン
    public int mmon;            // メールで支給されるモンスターID
    /// <summary>
    /// umons entries are matched to deck slots by sid, the same numbers held in FriendDecks.seq_00.
    /// </summary>
    public FriendCharacters[] umons;   // 自分のデッキのキャラ情報
    public FriendDecks[] decks;    // デッキ情報
    public string name;
    public int lv;              // プレイヤーレベル
    public int camp;
    public int mcost;           // コイン上限
    public int sta;
    public int msta;
    public string tsta;
    public int mstone;
    public long coin;
    public int fpoint;
    /// <summary>
    /// Only the values 0, 1 and 2 are defined. Compare against them directly and do not treat the
    /// field as a bit mask.
    /// </summary>
    public int giftflg;         // 0-未、1-支配人を受取済、2-フレンドAllを受取済
    public int mfriend;
    /// <summary>
    /// This may be null or empty when the player has no friends, so guard loops over it.
    /// </summary>
    public FriendModel[] friends;   // フレンドリスト
    /// <summary> 次のレベルまでに必要な経験値 </summary>
    public int lvexp;
    /// <summary> 現在の経験値 </summary>
    public int nlvexp;
} // class FriendMasterModel

/// <summary> 主にフレンドリスト用のユーザーのステータスを表すクラス </summary>
[Serializable]
public class FriendModel
{
    public int uid;
    public string name;
    public int lv;
    public int mon;
    /// <summary>
    /// Kept so replies that still send these keys decode. Removing the fields only drops those
    /// values.
    /// </summary>
    public int mlv;         // DEPRECATED!?
    public int mslv;        // DEPRECATED!?
    public int msslv;       // DEPRECATED!?
    public int camp;
    public string acctime;  // 最終アクセス日時
    public int friCnt;      // フレンド人数
    public int friMax;      // フレンド上限人数
} // class FriendModel

/// <summary> フレンドのデッキ情報を持ったモデル </summary>
[Serializable]
public class FriendCharacters
{
    public int sid;
    public int mid;         // モンスターID
    public int exp;         // 経験値
    public int lv;          // レベル
    public int slv;         // スキルレベル
    public int sslv;
    public int attr;        // 進化回数／覚醒回数
    // ※以下は追加が必要な場合に随時追加
} // class FriendCharacters

/// <summary>
/// Each entry holds one deck as an array of sids. The field name seq_00 is the serialized key and
/// must stay as is.
/// </summary>
[Serializable]
public class FriendDecks
{
    public int[] seq_00; // 編成時にデッキに所持ユニットセットしたsidを1つの配列にして持っておく
}

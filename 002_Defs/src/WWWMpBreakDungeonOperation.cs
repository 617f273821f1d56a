/*
 * Sends an mpDungeonBreak request in two steps. Build snapshots the dungeon, floor, timestamp,
 * active deck, formation and auto-play setting into fields and records the map path id on
 * GameManager, and it must run first. Routine then pauses MpManager's time counts and posts the
 * stored values. The reply is parsed into WWWMpBreakDungeonResponse, which
 * WWWMpBreakDungeonResOperation also uses.
 */
using UnityEngine;

public class WWWMpBreakDungeonOperation : WWWOperationMp
{
    public WWWMpBreakDungeonResponse jsonData;

    private int dung;           //現在地のダンジョンID
    private int floor;          //現在地のフロア番号
    private string time;        //開始時刻
    private string deck;        //使用するデッキ
    private string pos;         //使用するフォーメーション
    private int auto;           //オートプレイするか

    public WWWMpBreakDungeonOperation()
    {
    }

    // **********************************************
    // Public Method
    // **********************************************
    public WWWOperation Build(int map_path_id)
    {
        this.dung = GamePlayManager.Instance.DungeonId;
        this.floor = GamePlayManager.Instance.FloorId;
        // Stored on GameManager rather than in a field, and Routine reads it back from there. If
        // it changes between Build and Routine, the newer value is what gets sent.
        GameManager.Instance.MapPathId = map_path_id;
        System.DateTime now_date_time = WWWManager.Instance.Now;
        // Fifteen digits: two-digit year, month, day, 24-hour hour, minute, second and
        // milliseconds.
        this.time = now_date_time.ToString("yyMMddHHmmssfff");

        DeckModel model = UserManager.Instance.User.Deck;
        int[] activeDeck = model.ActiveDeck;
        this.deck = UnityUtility.MkString(activeDeck, "[", ",", "]");
        int[] formationArray = GameUtility.FormationToArray(model.ActiveDeckFormation);
        // Uses the same MkString bracket and comma arguments as the deck, so both fields share one
        // list format.
        this.pos = UnityUtility.MkString(formationArray, "[", ",", "]");
        this.auto = SaveManager.Instance.LoadAutoPlay() ? 1 : 0;

        // Returning this lets the call be passed straight on as a WWWOperation.
        return this;
    }

    public override void Routine()
    {
        MpManager.Instance.PauseTimeCounts(true, true);
        WWWForm form = this.GetFormWithCUS();
        form.AddField("map_path_id", GameManager.Instance.MapPathId);
        form.AddField("dung", this.dung);
        form.AddField("floor", this.floor);
        form.AddField("time", this.time);
        form.AddField("deck", this.deck);
        form.AddField("pos", this.pos);
        form.AddField("auto", this.auto);
        this.StartRequest("mpDungeonBreak", form);

        return;
    }

    // オーバーライド
    protected override WWW_ERROR_CODE Decode(string json)
    {
        this.jsonData = JSONSerializer.Deserialize<WWWMpBreakDungeonResponse>(json, false);

        return this.jsonData.code;
    }

    public override T GetVals<T>()
    {
        return this.jsonData.vals as T;
    }
}


/// <summary>
/// Response model shared by both break-dungeon operations. Its vals holds the BreakDungeonModel
/// that their GetVals returns.
/// </summary>
[System.Serializable]
public class WWWMpBreakDungeonResponse : WWWModel
{
    public BreakDungeonModel vals;
}

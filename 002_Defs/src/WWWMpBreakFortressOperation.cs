/*
 * Sends the fortress-break request. Build records the map path, a timestamp, the active deck, its
 * formation and the auto-play flag, then returns itself so the caller can run it. Routine posts
 * these values, and Decode keeps the reply for GetVals.
 */
using UnityEngine;

public class WWWMpBreakFortressOperation : WWWOperationMp
{
	public WWWMpBreakFortressResponse jsonData;

	private string time;
	private string deck;
	private string pos;
	private int auto;

	public WWWOperation Build(int map_path_id)
	{
		// Routine reads map_path_id back from GameManager rather than from a field, so the value
		// sent is whatever GameManager holds when Routine runs.
		GameManager.Instance.MapPathId = map_path_id;

		var now = WWWManager.Instance.Now;
		// The pattern gives digits only: two each for year through second, then three for
		// milliseconds.
		time = now.ToString("yyMMddHHmmssfff");

		var userDeck = UserManager.Instance.User.Deck;
		var empDecks = userDeck.ActiveDeck;
		{
			deck = UnityUtility.MkString(empDecks, "[", ",", "]");
		}
		var dipArry = GameUtility.FormationToArray(userDeck.ActiveDeckFormation);
		{
			pos = UnityUtility.MkString(dipArry, "[", ",", "]");
		}

		// 1 when auto-play is saved as on, otherwise 0.
		auto = (SaveManager.Instance.LoadAutoPlay() ? 1 : 0);

		return this;
	}

	public override void Routine()
	{
		MpManager.Instance.PauseTimeCounts(true, true);

		WWWForm w = GetFormWithCUS();

		w.AddField("map_path_id", GameManager.Instance.MapPathId);
		w.AddField("time", time);
		w.AddField("deck", deck);
		w.AddField("pos", pos);
		w.AddField("auto", auto);

		StartRequest("mpFortressBreak", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpBreakFortressResponse>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		// Because of the as cast, this is null when T is not the type of vals.
		return jsonData.vals as T;
	}
}

/*
 * Starts a battle on the server. Build snapshots the battle id, a millisecond timestamp, the
 * active deck, its formation, the ticket count and the saved auto-play flag into fields, and
 * returns this so it can be chained. Routine then posts those fields as battleFight, so Build must
 * run first. Decode reads the reply into WWWBattleFightModel, and GetVals returns its vals.
 */
using System;
using UnityEngine;

public class WWWBattleFightOperation : WWWOperation
{
	public WWWBattleFightOperation()
	{
	}

	public WWWOperation Build(int _bTicket)
	{
		this.buid = GamePlayManager.Instance.Buid;

		DateTime now = WWWManager.Instance.Now;
		// The timestamp is 15 digits: two each for year, month, day, hour, minute and second, then
		// three for milliseconds.
		this.time = now.ToString("yyMMddHHmmssfff");

		DeckModel deck = UserManager.Instance.User.Deck;
		int[] activeDeck = deck.ActiveDeck;
		this.deck = UnityUtility.MkString<int>(activeDeck, "[", ",", "]");
		int[] formation = GameUtility.FormationToArray(deck.ActiveDeckFormation);
		this.pos = UnityUtility.MkString<int>(formation, "[", ",", "]");

		this.bTicket = _bTicket;
		// The saved auto-play setting is sent as 1 when on and 0 when off.
		this.auto = ((!SaveManager.Instance.LoadAutoPlay()) ? 0 : 1);
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("buid", this.buid);
		formWithCUS.AddField("time", this.time);
		formWithCUS.AddField("deck", this.deck);
		formWithCUS.AddField("pos", this.pos);
		// A ticket count equal to GameUtility.BetStoneTicketNum means paying with stones. That
		// case sends bTicket 0 with useStone 1; any other count is sent as-is with useStone 0.
		if (this.bTicket != GameUtility.BetStoneTicketNum)
		{
			formWithCUS.AddField("bTicket", this.bTicket);
			formWithCUS.AddField("useStone", 0);
		}
		else
		{
			formWithCUS.AddField("bTicket", 0);
			formWithCUS.AddField("useStone", 1);
		}
		formWithCUS.AddField("auto", this.auto);
		this.StartRequest("battleFight", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleFightModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleFightModel jsonData;

	private int buid;

	private string time;

	private string deck;

	private string pos;

	private int bTicket;

	private int auto;
}

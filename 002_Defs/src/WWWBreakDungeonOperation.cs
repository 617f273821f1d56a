/*
 * Enters a dungeon floor. Build copies the dungeon and floor ids, a millisecond timestamp, the
 * active deck, its formation and an auto-play flag, then returns this for chaining. Routine posts
 * them as breakDungeon, adding a tutorial field while the tutorial is playing, so Build must run
 * first. The reply is read into WWWBreakDungeonModel.
 */
using System;
using UnityEngine;

public class WWWBreakDungeonOperation : WWWOperation
{
	public WWWBreakDungeonOperation()
	{
	}

	public WWWOperation Build()
	{
		this.dung = GamePlayManager.Instance.DungeonId;
		this.floor = GamePlayManager.Instance.FloorId;

		DateTime now = WWWManager.Instance.Now;
		this.time = now.ToString("yyMMddHHmmssfff");

		DeckModel deck = UserManager.Instance.User.Deck;
		int[] activeDeck = deck.ActiveDeck;
		this.deck = UnityUtility.MkString<int>(activeDeck, "[", ",", "]");
		int[] formation = GameUtility.FormationToArray(deck.ActiveDeckFormation);
		this.pos = UnityUtility.MkString<int>(formation, "[", ",", "]");
		// Challenge dungeons always send auto 0, whatever the saved auto-play setting is.
		if (GameUtility.IsChallengeDungeon(this.dung))
		{
			this.auto = 0;
		}
		else
		{
			this.auto = ((!SaveManager.Instance.LoadAutoPlay()) ? 0 : 1);
		}
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dung", this.dung);
		formWithCUS.AddField("floor", this.floor);
		formWithCUS.AddField("time", this.time);
		formWithCUS.AddField("deck", this.deck);
		formWithCUS.AddField("pos", this.pos);
		formWithCUS.AddField("auto", this.auto);
		if (GameManager.Instance.IsPlayTutorial)
		{
			formWithCUS.AddField("tutorial", 1200);
		}
		this.StartRequest("breakDungeon", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBreakDungeonModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBreakDungeonModel jsonData;

	private int dung;

	private int floor;

	private string time;

	private string deck;

	private string pos;

	private int auto;
}

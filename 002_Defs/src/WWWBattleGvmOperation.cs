/*
 * Starts a guild battle. Build gathers the player's guild-battle deck and formation, the guild id,
 * the friend id, the friend's deck data, a timestamp, the AP cost, the boss data, the gun level
 * and the auto-play flag from the managers, and returns this for chaining. Routine posts them as
 * battleGvm, so Build must run first. The reply is read into WWWBattleGvmModel.
 */
using System;
using UnityEngine;

public class WWWBattleGvmOperation : WWWOperation
{
	public WWWBattleGvmOperation()
	{
	}

	public WWWOperation Build()
	{
		DeckModel deck = UserManager.Instance.User.Deck;
		int[] gvmDeck = deck.GvmDeck;
		// The list closes with ",0]", so one extra 0 entry follows the deck ids in the string sent
		// as deck.
		this.deck = UnityUtility.MkString<int>(gvmDeck, "[", ",", ",0]");

		this.gid = GuildManager.Instance.GuildId;

		this.fid = GamePlayManager.Instance.GvmFriendId;

		this.fDeck = GamePlayManager.Instance.GetGvmFriendData();

		DateTime now = WWWManager.Instance.Now;
		// The timestamp is 15 digits: two each for year through second, then three for
		// milliseconds.
		this.battleAt = now.ToString("yyMMddHHmmssfff");

		this.ap = GamePlayManager.Instance.GvmConsumeAp;

		this.mData = GamePlayManager.Instance.GetGvmBossData();

		int[] formation = GameUtility.FormationToArray(deck.GvmDeckFormation);
		this.pos = UnityUtility.MkString<int>(formation, "[", ",", "]");

		this.gunLv = GamePlayManager.Instance.GvmGunLv;

		this.auto = ((!SaveManager.Instance.LoadAutoPlay()) ? 0 : 1);
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// The guild id is a long and is sent as its decimal string.
		formWithCUS.AddField("gid", this.gid.ToString());
		formWithCUS.AddField("fid", this.fid);
		formWithCUS.AddField("fDeck", this.fDeck);
		formWithCUS.AddField("battleAt", this.battleAt);
		formWithCUS.AddField("ap", this.ap);
		formWithCUS.AddField("mData", this.mData);
		formWithCUS.AddField("deck", this.deck);
		formWithCUS.AddField("pos", this.pos);
		formWithCUS.AddField("gunLv", this.gunLv);
		formWithCUS.AddField("auto", this.auto);
		this.StartRequest("battleGvm", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string _json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleGvmModel>(_json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleGvmModel jsonData;


	private string deck;

	private long gid;

	private int fid;

	private string fDeck;

	private string battleAt;

	private int ap;

	private string mData;

	private string pos;

	private int gunLv;

	private int auto;
}

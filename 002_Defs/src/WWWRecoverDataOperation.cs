/*
 * Sends a resume-state snapshot to recoverData. Build stores five hashes, and Routine adds turn
 * counts, battle speed, awakening data, yell ids and battler ids read from the resume save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WWWRecoverDataOperation : WWWOperation
{
	public WWWModel jsonData;

	private string dHash = string.Empty;

	private string bHash = string.Empty;

	private string gHash = string.Empty;

	private string mpdHash = string.Empty;

	private string mpfHash = string.Empty;

	/// <summary>
	/// Only non-empty arguments replace a hash, so a null or empty argument keeps the earlier
	/// value, which starts as an empty string. Build returns this for chaining.
	/// </summary>
	public WWWOperation Build(string dHash, string bHash, string gHash, string mpdHash, string mpfHash)
	{
		if (!string.IsNullOrEmpty(dHash))
		{
			this.dHash = dHash;
		}
		if (!string.IsNullOrEmpty(bHash))
		{
			this.bHash = bHash;
		}
		if (!string.IsNullOrEmpty(gHash))
		{
			this.gHash = gHash;
		}
		if (!string.IsNullOrEmpty(mpdHash))
		{
			this.mpdHash = mpdHash;
		}
		if (!string.IsNullOrEmpty(mpfHash))
		{
			this.mpfHash = mpfHash;
		}
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dHash", this.dHash);
		formWithCUS.AddField("bHash", this.bHash);
		formWithCUS.AddField("gHash", this.gHash);
		formWithCUS.AddField("mpDHash", this.mpdHash);
		formWithCUS.AddField("mpFHash", this.mpfHash);
		// Turn counts and the speed flag come from GamePlayManager's resume data. The speed flag
		// is sent as 1 or 0.
		formWithCUS.AddField("turn", GamePlayManager.Instance.GetTurnsFromResumeDisk());
		formWithCUS.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurnsFromResumeDisk());
		formWithCUS.AddField("x2", GamePlayManager.Instance.GetIsOptBtlSpeedFromResumeDisk() ? 1 : 0);
		// If building the awakening string throws, the awakening field is left out and the request
		// still goes ahead.
		try
		{
			string awakening = GamePlayManager.Instance.SEND_ToStringFromResumeDisk();
			formWithCUS.AddField("awakening", awakening);
		}
		catch (Exception)
		{
		}
		SaveManager saveManager = SaveManager.Instance;
		// These three lists are read from the resume save under fixed keys, and the yell and
		// battler fields are added to the form through MpUtility.
		List<int> yellSentIds = saveManager.LoadListResume<int>("yellSentIds");
		List<int> yellRecvIds = saveManager.LoadListResume<int>("yellRecvIds");
		List<int> battlerMids = saveManager.LoadListResume<int>("battlerMids");
		MpUtility.SetSentAndReceivedYell(formWithCUS, yellSentIds, yellRecvIds);
		MpUtility.SetBattlersId(formWithCUS, battlerMids);
		base.StartRequest("recoverData", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}

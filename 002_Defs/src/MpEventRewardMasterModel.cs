/*
 * JSON-cached reward master holding the reward lists of events, at file format version 1.
 */
using System;
using UnityEngine;

[Serializable]
public class MpEventRewardMasterModel : JsonCacheModel
{
	public static string FileName => "mpRewardMaster";

	public override int FileFormatVer => 1;

	public MpEventRewardListModel[] rewards;
}

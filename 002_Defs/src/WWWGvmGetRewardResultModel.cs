/*
 * Response wrapper for GVM rewards: a list of reward sets, each tied to a subdue count and holding
 * typed reward entries.
 */
using System;

[Serializable]
public class WWWGvmGetRewardResultModel : WWWModel
{
    public GvmRewardListModel vals;
}

[Serializable]
public class GvmRewardDetailModel
{
	public int reType;
	public int reId;
	public int reCnt;
	public int reOpt;
}

[Serializable]
public class GvmRewardModel
{
    public int           subdueCnt;
    public GvmRewardDetailModel[] reAry;
}

[Serializable]
public class GvmRewardListModel
{
    public GvmRewardModel[] rewards;
}

/*
 * Serialized list of point rewards belonging to one event id.
 */
using System;

[Serializable]
public class MpEventRewardListModel
{
	public int event_id;

	public MpEventMapMasterRewardModel[] reward;
}

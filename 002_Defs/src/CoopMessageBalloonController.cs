/*
 * Shows one real-time message balloon. The text comes from the message master data, and the frame
 * sprite and label style depend on a tier derived from the message count. Setup skips all work
 * when both the message id and the tier are unchanged. Dispose clears that cache so the next Setup
 * redraws.
 */
using UnityEngine;
using System;

public class CoopMessageBalloonController : MonoBehaviour, IDisposable
{
	[SerializeField] tk2dBaseSprite sprite;
	[SerializeField] UIShadowTextController label;

	private enum MessageCountId
	{
		None = -1,
		Few,
		Normal,
		Many
	}

	private int messageId = -1;
	private MessageCountId messageCountId = MessageCountId.None;

	public void Dispose()
	{
		messageId = -1;
		messageCountId = MessageCountId.None;
    }

	public void Setup(MpRtMsgModel model)
	{
		if (model == null)
			return;

		// Because the tier is compared rather than the raw count, a count moving from 3 to 4
		// causes no redraw.
		MessageCountId nextMessageCountId = GetMessageCountId(model.count);
		if (model.message_id == messageId && nextMessageCountId == messageCountId)
			return;

		MpMsgMasterModel masterModel = MasterManager.Instance.GetMpMsgModel(model.message_id);
		// An unknown id reports a fatal error and leaves the cached id, tier and display
		// unchanged.
		if(masterModel == null)
		{
			GameUtility.FatalError("CoopMessageBalloonController", "Invalid msg id:" + model.message_id);
			return;
		}

		// The cache is updated only after the lookup succeeds.
		messageId = model.message_id;
		messageCountId = nextMessageCountId;

		UnityUtility.SetText(label, masterModel.content);

		switch (messageCountId)
		{
			case MessageCountId.Few:
				sprite.SetSprite("map_frame01");
				label.SetGradient(44);
				label.OffShadow();
				break;

			case MessageCountId.Normal:
				sprite.SetSprite("map_frame02");
				label.SetGradient(44);
				label.OffShadow();
				break;

			case MessageCountId.Many:
				sprite.SetSprite("map_frame03");
				label.SetGradient(1);
				label.OnShadow();
				break;
		}
	}

	/// <summary>
	/// Counts of 5 or more give Many, 3 or 4 give Normal, and anything lower, including 0 or
	/// negatives, gives Few. For example, 4 gives Normal.
	/// </summary>
	private MessageCountId GetMessageCountId(int count)
	{
		if (5 <= count)
			return MessageCountId.Many;

		if (3 <= count)
			return MessageCountId.Normal;
		
		return MessageCountId.Few;
	}
}

/*
 * Lays out a vertical stack of message balloons. The serialized balloon is reused as the first
 * slot, and clones are added as more messages arrive. Balloons are never destroyed, only shown or
 * hidden. Setup fills them newest first and reports whether the array differs from the previous
 * one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoopMessageListController : MonoBehaviour
{
	[SerializeField] GameObject balloonObj;

	private List<CoopMessageBalloonController> balloons;
	private MpRtMsgModel[] msgs;

	public bool Setup(MpRtMsgModel[] msgs_)
	{
		// The comparison is made before msgs is overwritten, so it checks against the previous
		// call's array.
		bool changed = !ArrayUtility.ArrayClassEquals(msgs_, msgs);
		msgs = msgs_;

		// A null array hides everything and returns before msgs.Length is read. An empty array
		// also hides everything but continues, and the loop below deactivates every balloon again.
		if(msgs == null || msgs.Length == 0)
		{
			Clear();
			if (msgs == null)
				return changed;
		}

		//start : to create balloons list
		if (balloons == null)
		{
			balloons = new List<CoopMessageBalloonController>();
			CoopMessageBalloonController cmbc = balloonObj.GetComponent<CoopMessageBalloonController>();
			balloons.Add(cmbc);
		}

		// The list only grows. For example, after 4 messages then 2, four balloons exist and the
		// last two are hidden.
		if(balloons.Count < msgs.Length)
		{
			for (int i = balloons.Count; i < msgs.Length; i++)
			{
				balloons.Add(CreateBalloon(i));
			}
		}
		//end

		for (int i = 0; i < balloons.Count; i++)
		{
			CoopMessageBalloonController balloon = balloons[i];
			if (i < msgs.Length)
			{
				balloon.gameObject.SetActive(true);
				// Index order is reversed: with 3 messages, balloon 0 shows msgs[2], balloon 1
				// shows msgs[1] and balloon 2 shows msgs[0].
				balloon.Setup(msgs[msgs.Length - i - 1]);
			}
			else
			{
				balloon.gameObject.SetActive(false);
			}
		}

		return changed;
	}

	private void Clear()
	{
		if (balloons == null)
			return;

		for (int i = 0; i < balloons.Count; i++)
			balloons[i].gameObject.SetActive(false);
	}

	private CoopMessageBalloonController CreateBalloon(int idx)
	{
		GameObject obj = Instantiate<GameObject>(balloonObj);
		// The clone shares the template's parent so that local position and scale are relative to
		// the same space.
		obj.transform.parent = balloonObj.transform.parent;
		
		Vector3 pos = balloonObj.transform.localPosition;
		// Each clone sits 46 local units above the template per index; for example, idx 2 is 92
		// units higher.
		pos.y += (46 * idx);
		obj.transform.localPosition = pos;
		obj.transform.localScale = Vector3.one;

		CoopMessageBalloonController balloon  = obj.GetComponent<CoopMessageBalloonController>();
		return balloon;
	}
}

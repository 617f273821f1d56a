/*
 * Shows the remaining BP fever time in the info bar, with the message rebuilt from GameManager's
 * fever state on every GetMsg call. The entry is valid only while fever is active. It marks itself
 * ended as soon as fever stops or a ticker is waiting in the info bar queue.
 */
using System;
using System.Text;
using UnityEngine;

public class UIBpFeverScrollInfoController : IScrollInfo
{
	private bool isEnd;
	private StringBuilder sbGetMsg = new StringBuilder(2048);

	public UIBpFeverScrollInfoController()
	{
	}

	public void OnInitialize()
	{
		isEnd = false;
	}

	public void OnAppear(bool isScroll) {}

	public void OnUpdate()
	{
		// Either condition ends the entry, so a queued ticker takes the bar; isEnd is cleared
		// again only by OnInitialize.
		if (!GameManager.Instance.IsBpFever || GameManager.Instance.InfoBar.IsTickerInQueue())
		{
			isEnd = true;
		}
	}

	public void OnDisappear() { }

	public bool IsValid()
	{
		return GameManager.Instance.IsBpFever;
	}

	public bool IsEnd()
	{
		return isEnd;
	}

	public string GetMsg()
	{
		if (GameManager.Instance.IsBpFever == false)
		{
			return StringUtility.BP_FEVER_END_MESSAGE;
		}

		sbGetMsg.Length = 0;
		TimeSpan feverTime = GameManager.Instance.GetBpFeverTimeLeft();
		// Minutes is shown only when non-zero, so 2m05s builds "2" + minute text + "5" + second
		// text, while 45s builds only "45" + second text.
		if (0 < feverTime.Minutes)
		{
			sbGetMsg.Append(feverTime.Minutes);
			sbGetMsg.Append(StringUtility.TIME_MINUTE);
		}
		sbGetMsg.Append(feverTime.Seconds);
		sbGetMsg.Append(StringUtility.TIME_SEC);
		return string.Format(StringUtility.BP_FEVER_MESSAGE, sbGetMsg.ToString());
	}

	public string GetUrl()
	{
		return null;
	}

	public bool IsTicker()
	{
		return false;
	}
}

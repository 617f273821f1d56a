/*
 * Shows the latest guild-vs log in the info bar. It is valid only while the user has joined a
 * guild, the guild-vs period is on and a log exists. It stays up for the shared wait time. Its
 * message is rebuilt on each GetMsg call from the elapsed time since the log was created, an "ago"
 * suffix and the log's detail text.
 */
using System.Text;

using UnityEngine;

public class UIGvmLogScrollInfoController : IScrollInfo
{
	private bool isEnd;
	private float counter;

	public UIGvmLogScrollInfoController()
	{
	}

	public void OnInitialize()
	{
		isEnd = false;
		counter = 0.0f;
	}

	public void OnAppear( bool isScroll ) {}

	public void OnUpdate()
	{
		if (GameUtility.INFOMATION_BAR_WAIT_TIME <= counter)
		{
			isEnd = true;
		}
		else
		{
			counter += Time.deltaTime;
		}
	}

	public void OnDisappear()
	{
		// ギルドメニューを開いているなら、GVMログをクリア
		UITabController tabController = MenuUtility.FindMenuTab();
		// A null tab controller or any other active tab leaves the info bar as it is.
		if (tabController != null && tabController.IsActive(GameUtility.TabType.Guild))
		{
			GameManager.Instance.UpdateInfoBar();
		}
	}

	public bool IsValid()
	{
		return
			GuildManager.Instance.HasJoined &&
			UserManager.Instance.IsGvmPeriod() &&
			MenuManager.Instance.HasGvmLog;
	}

	public bool IsEnd()
	{
		return isEnd;
	}

	public string GetMsg()
	{
		GvmLogDetailModel log = MenuManager.Instance.GetGvmLog();
		if (log == null)
		{
			// The log may be gone between IsValid and GetMsg, so an empty message is returned
			// instead of dereferencing null.
			return string.Empty;
		}

		StringBuilder sbGetMsg = new StringBuilder();

		string remainTime = GameUtility.GetTimeDiffSec(WWWManager.Instance.Now, log.CreatedAt);
		// This has the ^ plus two-digit form that UIShadowTextController treats as an inline style
		// code.
		sbGetMsg.Append("^14");
		sbGetMsg.Append(remainTime);
		sbGetMsg.Append(StringUtility.TIME_AGO);
		sbGetMsg.Append(" ");
		sbGetMsg.Append(GameUtility.ToGvmLogDetailStringForInfoBar(log));

		return sbGetMsg.ToString();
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

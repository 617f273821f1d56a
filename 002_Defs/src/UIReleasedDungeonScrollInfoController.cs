/*
 * Announces released dungeons in the info bar and is valid while TradeManager reports any. The
 * message is built once in OnInitialize. TradeManager fills the reused list, which is then sorted
 * by end time, and the names of up to a configured maximum are formatted and followed by a
 * released suffix. GetMsg returns that cached string, and the entry ends after the shared wait
 * time.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIReleasedDungeonScrollInfoController : IScrollInfo
{
	private bool isEnd;
	private float counter;
	private string msg = string.Empty;
	private List<ReleasedDungeonModel> dungeonlist = new List<ReleasedDungeonModel>( 256 );
	private StringBuilder sbMsg = new StringBuilder(1024);


	public UIReleasedDungeonScrollInfoController()
	{
	}

	public void OnInitialize()
	{
		isEnd = false;
		counter = 0.0f;

		// Built here rather than in GetMsg, so dungeon changes during display show only after the
		// next OnInitialize.
		msg = GenerateMessage();
	}

	public void OnAppear( bool isScroll ) { }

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

	}

	public bool IsValid()
	{
		return TradeManager.Instance.HasReleasedDungeon();
	}

	public bool IsEnd()
	{
		return isEnd;
	}

	private int SortAscentByRemainTime(ReleasedDungeonModel model1, ReleasedDungeonModel model2)
	{
		// The long Ticks difference is reduced to its sign rather than cast to int; ends 5 ticks
		// and 3 ticks give 1, so the earliest ending sorts first.
		var res = model1.EndAt.Ticks - model2.EndAt.Ticks;
		if (res < 0)
		{
			return -1;
		}
		else if (res > 0)
		{
			return 1;
		}
		return 0;
	}

	public string GetMsg()
	{
		return msg;
	}

	public string GetUrl()
	{
		return null;
	}

	private string GenerateMessage()
	{
		TradeManager.Instance.GetReleasedDungeons( dungeonlist );

		if(dungeonlist.Count == 0)
		{
			// An empty list gives an empty message without the released suffix.
			return string.Empty;
		}

		dungeonlist.Sort(SortAscentByRemainTime);

		sbMsg.Length = 0;

		// With 7 released and a maximum of 5, only the 5 ending soonest are named.
		int dispCount = Mathf.Min( dungeonlist.Count, GameUtility.UI_INFO_BAR_RELEASED_DUNGEON_NUM_MAX );
		for(int i = 0; i < dispCount; ++i)
		{
			var master = MasterManager.Instance.GetDungeon( dungeonlist[i].id , false);
			sbMsg.Append( string.Format( StringUtility.Menu.Tops.DungeonTrade.DUNGEON_NAME_FORMAT , master.name ) );
		}

		sbMsg.Append( StringUtility.Menu.Tops.DungeonTrade.DUNGEON_IS_RELEASED );

		return sbMsg.ToString();
	}

	public bool IsTicker()
	{
		return false;
	}
}

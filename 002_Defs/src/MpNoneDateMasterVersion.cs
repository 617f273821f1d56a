/*
 * Tracks the cached version numbers of eight multiplayer master tables and formats them as a JSON
 * object string for the server. Instances can be zeroed or copied field by field. The static
 * formatter takes a plain int array instead, so callers must fill it in the fixed order stamps,
 * tickers, messages, pcolors, dmy, yells, locks, weather.
 */
using System;
using System.Text;

[Serializable]
public sealed class MpNoneDateMasterVersion
{
	public int stamps;

	public int tickers;

	public int messages;

	public int pcolors;

	public int dmy;

	public int yells;

	public int locks;

	public int weather;

	/// <summary>
	/// Field count; it sizes the array that GetLocalVersionString reads.
	/// </summary>
	public const int Num = 8;

	private static StringBuilder sbGetLocalVersionString = new StringBuilder(2048);

	public void SetZero()
	{
		stamps = 0;
		tickers = 0;
		messages = 0;
		pcolors = 0;
		dmy = 0;
		yells = 0;
		locks = 0;
		weather = 0;
	}

	public MpNoneDateMasterVersion Copy()
	{
		return new MpNoneDateMasterVersion
		{
			stamps = stamps,
			tickers = tickers,
			messages = messages,
			pcolors = pcolors,
			dmy = dmy,
			yells = yells,
			locks = locks,
			weather = weather
		};
	}

	/// <summary>
	/// Reads vers[0] to vers[7] by position, so an array shorter than Num throws
	/// IndexOutOfRangeException. For example, 1 and 2 in the first two slots give stamps 1 and
	/// tickers 2. The shared builder is cleared before each use.
	/// </summary>
	public static string GetLocalVersionString(int[] vers)
	{
		int index = 0;
		int stampsVersion = vers[index++];
		int tickersVersion = vers[index++];
		int messagesVersion = vers[index++];
		int pcolorsVersion = vers[index++];
		int dmyVersion = vers[index++];
		int yellsVersion = vers[index++];
		int locksVersion = vers[index++];
		int weatherVersion = vers[index++];
		sbGetLocalVersionString.Length = 0;
		sbGetLocalVersionString.Append("{");
		sbGetLocalVersionString.AppendFormat("\"stamps\":{0}", stampsVersion);
		sbGetLocalVersionString.AppendFormat(",\"tickers\":{0}", tickersVersion);
		sbGetLocalVersionString.AppendFormat(",\"messages\":{0}", messagesVersion);
		sbGetLocalVersionString.AppendFormat(",\"pcolors\":{0}", pcolorsVersion);
		sbGetLocalVersionString.AppendFormat(",\"dmy\":{0}", dmyVersion);
		sbGetLocalVersionString.AppendFormat(",\"yells\":{0}", yellsVersion);
		sbGetLocalVersionString.AppendFormat(",\"locks\":{0}", locksVersion);
		sbGetLocalVersionString.AppendFormat(",\"weather\":{0}", weatherVersion);
		sbGetLocalVersionString.Append("}");
		return sbGetLocalVersionString.ToString();
	}

	public static string AllZeroString()
	{
		return GetLocalVersionString(new int[Num]);
	}
}

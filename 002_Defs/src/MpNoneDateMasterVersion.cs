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

	public const int Num = 8;

	/// <summary>
	/// One builder is shared across calls and cleared at each start, so calls must not overlap.
	/// </summary>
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
	/// Needs at least eight values, read in field order; extra entries are ignored and fewer throw
	/// IndexOutOfRangeException.
	/// </summary>
	public static string GetLocalVersionString(int[] vers)
	{
		int num = 0;
		int num2 = vers[num++];
		int num3 = vers[num++];
		int num4 = vers[num++];
		int num5 = vers[num++];
		int num6 = vers[num++];
		int num7 = vers[num++];
		int num8 = vers[num++];
		int num9 = vers[num++];
		// Clears the shared builder so text from an earlier call never carries over.
		sbGetLocalVersionString.Length = 0;
		sbGetLocalVersionString.Append("{");
		sbGetLocalVersionString.AppendFormat("\"stamps\":{0}", num2);
		sbGetLocalVersionString.AppendFormat(",\"tickers\":{0}", num3);
		sbGetLocalVersionString.AppendFormat(",\"messages\":{0}", num4);
		sbGetLocalVersionString.AppendFormat(",\"pcolors\":{0}", num5);
		sbGetLocalVersionString.AppendFormat(",\"dmy\":{0}", num6);
		sbGetLocalVersionString.AppendFormat(",\"yells\":{0}", num7);
		sbGetLocalVersionString.AppendFormat(",\"locks\":{0}", num8);
		sbGetLocalVersionString.AppendFormat(",\"weather\":{0}", num9);
		sbGetLocalVersionString.Append("}");
		return sbGetLocalVersionString.ToString();
	}

	public static string AllZeroString()
	{
		return GetLocalVersionString(new int[8]);
	}
}

/*
 * Requests dungeon data. Build maps a DungeonType to its numeric code string and stores an
 * optional list of dungeon ids, returning this for chaining. Routine appends both to the CUS path
 * and starts getDungeonData, so Build must run first. The reply is read into WWWDungeonModel.
 */
using System.Collections.Generic;
using System.Text;

public class WWWDungeonOperation : WWWOperation
{
	public WWWDungeonOperation()
	{
	}

	public WWWDungeonOperation Build(GameUtility.DungeonType dType, IList<int> _dungs)
	{
		// Any type not listed, and an instance on which Build never ran, sends 999.
		switch (dType)
		{
		case GameUtility.DungeonType.Normal:
			this.type = "0";
			break;
		case GameUtility.DungeonType.Special:
			this.type = "1";
			break;
		case GameUtility.DungeonType.Guerrilla:
			this.type = "2";
			break;
		case GameUtility.DungeonType.Technical:
			this.type = "3";
			break;
		case GameUtility.DungeonType.Challenge:
			this.type = "4";
			break;
		case GameUtility.DungeonType.Extra:
			this.type = "5";
			break;
		case GameUtility.DungeonType.Promo:
			this.type = "6";
			break;
		case GameUtility.DungeonType.Tutorial:
			this.type = "9";
			break;
		default:
			this.type = "999";
			break;
		}
		this.dungs = _dungs;
		return this;
	}

	public override void Routine()
	{
		this.Routine_sb.Length = 0;
		this.Routine_sb.Append(base.GetCUS());
		this.Routine_sb.Append("/");
		this.Routine_sb.Append(this.type);
		// A null or empty list leaves out the last segment. For example, Special with ids {3, 7}
		// gives CUS + "/1/" followed by the id list.
		if (this.dungs != null && this.dungs.Count > 0)
		{
			this.Routine_sb.Append("/");
			this.Routine_sb.Append(UnityUtility.MkString<int>(this.dungs, "[", ",", "]"));
		}
		this.StartRequest("getDungeonData", this.Routine_sb.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWDungeonModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWDungeonModel jsonData;

	private IList<int> dungs;

	private string type = "999";

	/// <summary>
	/// Capacity of 40960 characters, reused on every Routine call.
	/// </summary>
	private StringBuilder Routine_sb = new StringBuilder(40960);
}

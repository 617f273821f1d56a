using System;

/// <summary>
/// One member of the player's guild, with the leader unit and its three sub units.
/// </summary>
[Serializable]
public class GuildMemberModel : CommonPlayerModel
{
    public int rgeBPoint;
    public int dailyBPoint;
    public string accessedAt;

    /// <summary>
    /// True for the master of the player's guild.
    /// </summary>
    public bool IsMaster
    {
        get
        {
            GuildModel guild = GuildManager.Instance.Guild;
            return guild != null && guild.mUid == uid;
        }
    }

    public DateTime LastLoginTime
    {
        get { return GameUtility.ParseDate(accessedAt); }
    }
}

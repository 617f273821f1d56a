using System;

/// <summary>
/// One member of the player's guild, with the leader unit and its three sub units.
/// </summary>
[Serializable]
public class GuildMemberModel : UserInfoModel
{
    public int uid;
    public int lMid;
    public int lMonLv;
    public int lMonSlv;
    public int sub1Mid;
    public int sub1Lv;
    public int sub1Slv;
    public int sub2Mid;
    public int sub2Lv;
    public int sub2Slv;
    public int sub3Mid;
    public int sub3Lv;
    public int sub3Slv;
    public int rgeBPoint;
    public int dailyBPoint;
    public string accessedAt;
    public int[] vCogs;
    public int[] vEmbs;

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

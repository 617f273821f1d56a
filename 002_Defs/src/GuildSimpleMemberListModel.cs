using System;

/// <summary>
/// A user found by the member search, one the guild may invite.
/// </summary>
[Serializable]
public class GuildSimpleMemberListModel : UserInfoModel
{
    public int id;
    public int lMid;
    public int rgeBPoint;
    public int dailyBPoint;
    public long accessedAt;
    public int[] vCogs;
    public int[] vEmbs;
}

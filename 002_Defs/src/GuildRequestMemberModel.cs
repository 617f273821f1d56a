using System;

/// <summary>
/// A user who asked to join the guild or was invited to it, with the mail that carried it.
/// </summary>
[Serializable]
public class GuildRequestMemberModel : UserInfoModel
{
    public int uid;
    public long mailId;
    public int lMid;
    public int rgeBPoint;
    public int dailyBPoint;
    public long accessedAt;
    public int[] vCogs;
    public int[] vEmbs;
}

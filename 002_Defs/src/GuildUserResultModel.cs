/*
 * Pairs a user's guild state with the guild it refers to.
 */
using System;

[Serializable]
public class GuildUserResultModel
{
    public GuildUserModel user;
    public GuildModel guild;

    /// <summary>
    /// Needs both user and guild to be set. If the GuildStatusJoining bit is set in guildSt, the
    /// result is false before the guild is consulted.
    /// </summary>
    public bool HasJoined {
        get {
            if((user.guildSt & GameUtility.GuildStatusJoining) != 0) {
                return false;
            }
            return guild.HasJoined;
        }
    }
}

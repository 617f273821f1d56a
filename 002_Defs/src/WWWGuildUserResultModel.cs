/*
 * Response wrapper whose vals pair the user's guild state with the guild.
 */
using System;

[Serializable]
public class WWWGuildUserResultModel : WWWModel
{
    public GuildUserResultModel vals;
}

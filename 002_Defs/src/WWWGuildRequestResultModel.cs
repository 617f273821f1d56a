/*
 * Response wrapper whose vals list the members returned for a guild request.
 */
using System;

[Serializable]
public class WWWGuildRequestResultModel : WWWModel
{
    public GuildRequestResultModel vals;
};

[Serializable]
public class GuildRequestResultModel
{
    public GuildSimpleMemberListModel[] members;
}

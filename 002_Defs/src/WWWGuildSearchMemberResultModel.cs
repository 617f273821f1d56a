/*
 * Response wrapper whose vals list the users found by a member search.
 */
using System;

[Serializable]
public class WWWGuildSearchMemberResultModel : WWWModel
{
    public GuildSearchMemberResultModel vals;
};

[Serializable]
public class GuildSearchMemberResultModel
{
    public GuildSimpleMemberListModel[] users;
}

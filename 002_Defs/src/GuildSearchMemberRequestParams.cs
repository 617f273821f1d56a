/*
 * Serializable request parameters for searching members of guild gid by type and prm.
 */
using System;

[Serializable]
public class GuildSearchMemberRequestParams
{
    public long gid;
    public int type;
    public long prm;
}

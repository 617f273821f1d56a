/*
 * Serializable request parameters that hold only the target guild id.
 */
using System;

[Serializable]
public class GuildRequestRequestParams
{
    public long gid;
}

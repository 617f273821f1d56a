using System;

/// <summary>
/// Request for a new guild: its name, stance and policy message ids.
/// </summary>
[Serializable]
public class GuildCreateRequestParams
{
    public string name;
    public int dismissSt;
    public int[] policy;
}

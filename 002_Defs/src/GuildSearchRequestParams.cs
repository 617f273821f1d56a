/*
 * Serializable guild search request parameters: a search type and a string parameter.
 */
using System;

[Serializable]
public class GuildSearchRequestParams
{
    public int type;
    public string prm;
}

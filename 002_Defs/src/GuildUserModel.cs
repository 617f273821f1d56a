/*
 * Serializable per-user guild state: battle points, class, rank, status flags and AP counters.
 */
using System;

[Serializable]
public class GuildUserModel
{
    public int avblBPoint = 0;
    public int rgeBPoint = 0;
    public int bClass = 0;
    public int bRank = 0;
    public int guildSt = 0;

    public int apPur = 0;
    public int apMax = 0;
    public string apRecTime;

    /// <summary>
    /// Overwrites only the three battle fields. Rank, status and the AP fields keep their values.
    /// </summary>
    public void SetBattleResult(int bClass, int avblBPoint, int rgeBPoint)
    {
        this.bClass = bClass;
        this.avblBPoint = avblBPoint;
        this.rgeBPoint = rgeBPoint;
    }
}

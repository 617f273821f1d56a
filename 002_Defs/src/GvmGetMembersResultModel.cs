/*
 * Serializable list of GVM members, each with identity, lead monster setup, badges and timestamps.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class GvmGetMembersResultModel
{
    public GvmMemberModel[] users;
}

[Serializable]
public class GvmMemberModel
{
    public long    gid;
    public int     uid;
    public int     mflg;   // 0: 一般
    						// 1: gvm設営者
    public string  name;
    public int     lv;
    public GameUtility.Attr   attr;
    public int     lMid;
    public int     lMonLv;
    public int     lMonSlv;
    public int[]   lMonAttr;
    public BadgeModel[] lMonBadges;
    public int[]   lMonEquipBadges;
    public int[]   vCogs;
    public int[]   vEmbs;
    public string  displayAt;
    public string  gvmAt;
    public long    accessedAt;

    /// <summary>
    /// Any nonzero mflg counts here, not only 1.
    /// </summary>
    public bool IsMaster {
        get {
            return (mflg != 0);
        }
    }
}

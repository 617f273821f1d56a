/*
 * Abstract GVM user record built on UserInfoModel. It holds the shared uid, lead monster, access
 * time, points and the vCogs and vEmbs arrays. Each subclass adds one ranking metric: max damage,
 * total damage, challenge count or usage count.
 */
using System;

[Serializable]
public abstract class GvmUserModel : UserInfoModel
{
    public int     uid;
    public int     lMid;
    public string  accessedAt;
    public int     rgeBPoint;
    public int     dailyBPoint;
    public int[]   vCogs;
    public int[]   vEmbs;
};

[Serializable]
public class GvmMaxDamageUserModel : GvmUserModel
{
    public long    maxDamage;

}

[Serializable]
public class GvmTotalDamageUserModel : GvmUserModel
{
    // 合計ダメージ
    public long    totDamage;
}

[Serializable]
public class GvmChallengeUserModel : GvmUserModel
{
    public int     mChallenge;
}

[Serializable]
public class GvmHelpfulUserModel : GvmUserModel
{
    public int     mUsed;
}

/*
 * Serializable summary of a GVM event: its begin and end times as strings, plus four users who
 * stood out in it.
 */
using System;

[Serializable]
public class GvmContModel
{
    // 開催日時
    public string	beginAt;

    // 終了日時
    public string	endAt;

    public GvmMaxDamageUserModel mDamageUser;
    public GvmTotalDamageUserModel tDamageUser;
    public GvmChallengeUserModel mChallengeUser;
    public GvmHelpfulUserModel mUsedUser;

    /// <summary>
    /// GameUtility.ParseDate parses the string on every read; the result is not cached.
    /// </summary>
    public DateTime BeginAt {
        get {
            return GameUtility.ParseDate(beginAt);
        }
    }

    public DateTime EndAt {
        get {
            return GameUtility.ParseDate(endAt);
        }
    }
}

/*
 * Wraps Google Play Games services behind Unity's Social API as a lazily found singleton
 * component. Start activates the Play Games platform so that later Social calls go to it. SignIn
 * either starts authentication or signs out, and a pending-auth flag blocks overlapping attempts.
 * Achievements and scores are reported by ID, the achievement and leaderboard screens open only
 * for an authenticated user, and GetAchievementID maps numeric keys to achievement ID strings.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;


public class GooglePlayGamesManager : SingletonMonoBehaviour
{
    private const string TAG = "GooglePlayGamesManager";

    /// <summary>
    /// Cached on first access to Instance and cleared in OnDestroy, so a destroyed manager is
    /// looked up again on the next access.
    /// </summary>
    private static GooglePlayGamesManager instance = null;

    /// <summary>
    /// True from the Authenticate call until its callback runs, whether or not it succeeded.
    /// </summary>
    private bool mWaitingForAuth;

    public static GooglePlayGamesManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GetManager<GooglePlayGamesManager>(false);
            }

            return instance;
        }
    }

    /// <summary>
    /// Drops the cached reference so that Instance does not return a destroyed object.
    /// </summary>
    protected override void OnDestroy()
	{
		instance = null;
	}

    /// <summary>
    /// Must run before any Social call below, or those calls will not reach Play Games.
    /// </summary>
    void Start()
    {
        PlayGamesPlatform.Activate();
    }

    public bool Authenticated
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    /// <summary>
    /// Acts as a toggle: an unauthenticated user is asked to sign in, while an authenticated user
    /// is signed out.
    /// </summary>
    public void SignIn()
    {
        try
        {
            // Ignores repeated taps while an authentication request is still pending.
            if(mWaitingForAuth)
            {
                return;
            }
            if (!Social.localUser.authenticated)
            {
               mWaitingForAuth = true;
                // The success value is not used, because the Authenticated property reads the
                // state straight from Social.localUser.
                Social.localUser.Authenticate ((bool success) => {

                    mWaitingForAuth = false;
                });
            }
            else 
            {
                ((PlayGamesPlatform) Social.Active).SignOut ();

            }
        }
        catch(System.Exception)
        {

        }
    }

    /// <summary>
    /// Reports progress of 100, which Unity's Social API treats as fully completing the
    /// achievement.
    /// </summary>
    public void UnlockAchievement(string aID)
    {
        Social.ReportProgress(aID, 100, (bool success) =>
        {

        });
    }

    public void PostLeaderboard(string lID, int score)
    {
        Social.ReportScore(score, lID, (bool success) =>
        {

        });
    }

    /// <summary>
    /// Both UI methods return without doing anything when no user is signed in.
    /// </summary>
    public void ShowAchievements()
    {
        if(!Authenticated)
        {
            return;
        }

		Social.ShowAchievementsUI();
	}

    public void ShowLeaderboard()
	{
        if(!Authenticated)
        {
            return;
        }

        Social.ShowLeaderboardUI();
    }

	/// <summary>
	/// Each handled id from 1000002 to 1000027 maps to the ID string that carries the same number,
	/// for example 1000005 gives "ACHIEVEMENT_ID_1000005".
	/// </summary>
	public string GetAchievementID(int _id)
	{
        var aID = string.Empty;

        switch(_id)
        {
            case 1000002:
            aID = "ACHIEVEMENT_ID_1000002";
            break;
            case 1000003:
            aID = "ACHIEVEMENT_ID_1000003";
            break;
            case 1000004:
            aID = "ACHIEVEMENT_ID_1000004";
            break;
            case 1000005:
            aID = "ACHIEVEMENT_ID_1000005";
            break;
            case 1000006:
            aID = "ACHIEVEMENT_ID_1000006";
            break;
            case 1000007:
            aID = "ACHIEVEMENT_ID_1000007";
            break;
            case 1000008:
            aID = "ACHIEVEMENT_ID_1000008";
            break;
            case 1000009:
            aID = "ACHIEVEMENT_ID_1000009";
            break;
            case 1000010:
            aID = "ACHIEVEMENT_ID_1000010";
            break;
            case 1000011:
            aID = "ACHIEVEMENT_ID_1000011";
            break;
            case 1000012:
            aID = "ACHIEVEMENT_ID_1000012";
            break;
            case 1000013:
            aID = "ACHIEVEMENT_ID_1000013";
            break;
            case 1000014:
            aID = "ACHIEVEMENT_ID_1000014";
            break;
            case 1000015:
            aID = "ACHIEVEMENT_ID_1000015";
            break;
            case 1000016:
            aID = "ACHIEVEMENT_ID_1000016";
            break;
            case 1000017:
            aID = "ACHIEVEMENT_ID_1000017";
            break;
            case 1000018:
            aID = "ACHIEVEMENT_ID_1000018";
            break;
            case 1000019:
            aID = "ACHIEVEMENT_ID_1000019";
            break;
            case 1000020:
            aID = "ACHIEVEMENT_ID_1000020";
            break;
            case 1000021:
            aID = "ACHIEVEMENT_ID_1000021";
            break;
            case 1000022:
            aID = "ACHIEVEMENT_ID_1000022";
            break;
            case 1000023:
            aID = "ACHIEVEMENT_ID_1000023";
            break;
            case 1000024:
            aID = "ACHIEVEMENT_ID_1000024";
            break;
            case 1000025:
            aID = "ACHIEVEMENT_ID_1000025";
            break;
            case 1000026:
            aID = "ACHIEVEMENT_ID_1000026";
            break;
            case 1000027:
            aID = "ACHIEVEMENT_ID_1000027";
            break;
        }

        // Any id without a case, including 1000001, returns aID still at its initial string.Empty
        // value.
        return aID;
    }
}

/*
 * Wraps the Unity Social API, backed by Google Play Games, in a singleton component that is found
 * or created on demand through Instance. Start activates the platform, which makes Social.Active a
 * PlayGamesPlatform; SignIn's sign-out path casts to that type, so Start must have run first.
 * SignIn toggles between signing in and signing out. The manager reports achievement unlocks and
 * leaderboard scores, discarding their results, and opens the achievement and leaderboard screens
 * only once the local user is authenticated. GetAchievementID turns an integer achievement code
 * into the ID string that UnlockAchievement expects.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayGamesManager : MonoBehaviour
{
    private const string TAG = "GooglePlayGamesManager";

    /// <summary>
    /// Set from the start of Authenticate until its callback runs; SignIn ignores calls while it is
    /// set, so only one authentication is in flight at a time.
    /// </summary>
    private bool mWaitingForAuth = false;

    public static GooglePlayGamesManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Lookup order: a root-level object named ManagerCollection, then a
                // ManagerCollection prefab loaded from Resources, then a new empty object. The
                // existing component is reused if present, otherwise one is added.
                GameObject TempObject = GameObject.Find("/ManagerCollection");

                if (TempObject == null)
                {
                    UnityEngine.Object TempGameObject = Resources.Load("ManagerCollection");

                    if (TempGameObject)
                    {
                        TempObject = Instantiate(TempGameObject) as GameObject;
                    }

                    if (TempObject == null)
                    {
                        TempObject = new GameObject("ManagerCollection");
                    }
                }

                if (TempObject)
                {
                    if (TempObject.GetComponent<GooglePlayGamesManager>())
                        instance = TempObject.GetComponent<GooglePlayGamesManager>();
                    else
                        instance = TempObject.AddComponent<GooglePlayGamesManager>();
                }
            }

            return instance;
        }
    }

    private static GooglePlayGamesManager instance = null;

    /// <summary>
    /// Clears the cached singleton, so a later Instance access searches the scene again instead of
    /// returning a destroyed component.
    /// </summary>
    public void OnApplicationQuit()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // activate the Google Play Games platform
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
    /// 로그인 시도
    /// </summary>
    public void SignIn()
    {
        if (mWaitingForAuth)
            return;

        // Works as a toggle: an unauthenticated user starts sign-in, while an already
        // authenticated user is signed out through the Play Games platform.
        if (!Social.localUser.authenticated)
        {
            mWaitingForAuth = true;

            Social.localUser.Authenticate((bool success) =>
            {
                // Cleared whether or not authentication succeeded, so after a failed attempt a new
                // call to SignIn can retry.
                mWaitingForAuth = false;
            });
        }
        else 
        {
            (Social.Active as GooglePlayGames.PlayGamesPlatform).SignOut();
        }
    }

    /// <summary>
    /// 해당 업적을 달성한다.
    /// </summary>
    public void UnlockAchievement(string aID)
    {
        // A progress of 100.0 marks the achievement as fully unlocked. The success flag is
        // ignored, so a failed report goes unnoticed.
        Social.ReportProgress(aID, 100.0, (bool success) =>
        {

        });
    }

    /// <summary>
    /// 리더보드에 점수를 갱신한다.
    /// </summary>
    public void PostLeaderboard(string lID, int score)
    {
        // The int score widens to the long that ReportScore takes, and lID selects the board. The
        // outcome is ignored here too.
        Social.ReportScore(score, lID, (bool success) =>
        {

        });
    }

    /// <summary>
    /// 도전과제를 화면에 보여준다.
    /// </summary>
    public void ShowAchievements()
    {
        // Returns silently while signed out rather than prompting a sign-in.
        if (!Authenticated) return;

        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// 리더보드를 화면에 보여준다.
    /// </summary>
    public void ShowLeaderboard()
    {
        // Same guard as ShowAchievements: nothing opens until the user is authenticated.
        if (!Authenticated) return;

        Social.ShowLeaderboardUI();
    }

    public string GetAchievementID(int _id)
    {
        // Stays empty when _id matches no case, so unknown codes yield string.Empty. For example,
        // the int value of EAchievement.Skip yields the fourth ID string.
        string TempFileName = string.Empty;

        switch (_id)
        {
            case (int)EAchievement.First:
                TempFileName = "YOUR_ACHIEVEMENT_ID_01";
                break;
            case (int)EAchievement.Three:
                TempFileName = "YOUR_ACHIEVEMENT_ID_02";
                break;
            case (int)EAchievement.CoinInsert:
                TempFileName = "YOUR_ACHIEVEMENT_ID_03";
                break;
            case (int)EAchievement.Skip:
                TempFileName = "YOUR_ACHIEVEMENT_ID_04";
                break;
            case (int)EAchievement.Week:
                TempFileName = "YOUR_ACHIEVEMENT_ID_05";
                break;
            case (int)EAchievement.MaxLevel:
                TempFileName = "YOUR_ACHIEVEMENT_ID_06";
                break;
            case (int)EAchievement.Walkinglegend:
                TempFileName = "YOUR_ACHIEVEMENT_ID_07";
                break;
            case (int)EAchievement.ThousandSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_08";
                break;
            case (int)EAchievement.TenThousandSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_09";
                break;
            case (int)EAchievement.ThirtySteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_10";
                break;
            case (int)EAchievement.SixtyThousandSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_11";
                break;
            case (int)EAchievement.HundThousandSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_12";
                break;
            case (int)EAchievement.EightyThousandSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_13";
                break;
            case (int)EAchievement.MillionSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_14";
                break;
            case (int)EAchievement.ThreeMillionSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_15";
                break;
            case (int)EAchievement.TenMillionSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_16";
                break;
            case (int)EAchievement.TweentyMillionSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_17";
                break;
            case (int)EAchievement.FiffMillionSteps:
                TempFileName = "YOUR_ACHIEVEMENT_ID_18";
                break;
            case (int)EAchievement.FiffMillionStepsBig:
                TempFileName = "YOUR_ACHIEVEMENT_ID_19";
                break;
        }

        return TempFileName;
    }
}

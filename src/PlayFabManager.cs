/*
 * Logs in to PlayFab with the Android device ID and picks the tuning values for the player's test
 * group. Login asks for title data in the same call. On success the player ID goes to GameManager,
 * GenerateTitleData loads the JSON for the user's segment into buyMoreTitleData, and
 * IntroManager.Continue then uses it; on failure LoginManager's retry view is shown.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;


/// <summary>
/// Serializable so Unity can show and save it as fields of PlayFabManager; GenerateTitleData fills
/// it from JSON with JsonUtility.
/// </summary>
[System.Serializable]
public class BuyMoreTitleData
{
    public int adProvider = 2;
    public float idleMoneyFraction = 0.002f;
    public int idleCashMultiplier = 2;

    public int timeWarpDuration = 10;
    public int timeWarpSpeed = 2;
}

[ExecuteInEditMode]
public class PlayFabManager : SingletonPermanent<PlayFabManager>
{
    public bool logEventToPlayFab;

    public BuyMoreTitleData buyMoreTitleData;

    [Header("A/B Testing")]
    public BuyMoreTitleData buyMoreTitleData0;
    public bool printJSON0;
    public BuyMoreTitleData buyMoreTitleData1;
    public bool printJSON1;

    public Dictionary<string, string> titleData;

    /// <summary>
    /// Segment 0 reads BuyMoreTitleData_0 and any other segment reads BuyMoreTitleData_1; if that
    /// key is missing, buyMoreTitleData keeps its previous value. titleData must already be
    /// assigned, which OnLoginSuccess does first.
    /// </summary>
    public void GenerateTitleData()
    {
        if (SingletonPermanent<GameManager>.Instance.userSegment == 0)
        {
            if (titleData.ContainsKey("BuyMoreTitleData_0"))
            {
                buyMoreTitleData = JsonUtility.FromJson<BuyMoreTitleData>(titleData["BuyMoreTitleData_0"]);
            }
        }
        else
        {
            if (titleData.ContainsKey("BuyMoreTitleData_1"))
            {
                buyMoreTitleData = JsonUtility.FromJson<BuyMoreTitleData>(titleData["BuyMoreTitleData_1"]);
            }
        }
    }

    public void Login()
    {
        var request = new LoginWithAndroidDeviceIDRequest
        {
            TitleId = PlayFabSettings.TitleId,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            AndroidDevice = SystemInfo.deviceModel,
            OS = SystemInfo.operatingSystem,
            CreateAccount = true,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams{ GetTitleData = true}

        };

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFailure);
    }

    void OnLoginSuccess(LoginResult result)
    {
        SingletonPermanent<GameManager>.Instance.userID = result.PlayFabId;

        titleData = result.InfoResultPayload.TitleData;

        GenerateTitleData();
        
        IntroManager.Instance.Continue();
    }

    void OnLoginFailure(PlayFabError error)
    {
        LoginManager.Instance.Unable();
    }

    private void Update()
    {
    }
}

/*
 * Turns application pause, focus and quit events into game-wide state changes: it freezes or
 * restores Time.timeScale, saves, and on return runs the resume path that initializes ads, logs
 * analytics, restarts session timing and credits idle time. MainAppStart and Resume build the same
 * game-state snapshot from GameManager, FloorManager and SaveGameManager. They send it as a named
 * event to Unity Analytics every time, and to PlayFab only when logEventToPlayFab is set.
 * GameManager.revisited is the shared flag that CheckResume clears on pause and sets on return, so
 * the resume path runs once per return even though both callbacks fire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Analytics;
using PlayFab.ClientModels;
using PlayFab;

public class GameStateManager : Singleton<GameStateManager>
{
    Coroutine resetAd;

    public void MainAppStart()
    {
        string sessionLength = PlayerPrefs.GetString("sessionLength", "0");

        // The install date is stored in PlayerPrefs as the decimal string of DateTime.ToBinary.
        // With no stored key the default is the current UTC time, so installDate becomes now. A
        // stored string that is not a whole number makes Convert.ToInt64 throw.
        long temp = Convert.ToInt64(PlayerPrefs.GetString("installDate", DateTime.UtcNow.ToBinary().ToString()));
        FloorManager.Instance.installDate = DateTime.FromBinary(temp);

        // The PlayFab write is asynchronous and its callbacks only log success or the error
        // report, so a failed write does not stop the Analytics call below.
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
            request.Body = new Dictionary<string, object>()
            {
                { "userSegment", GameManager.Instance.userSegment },
                { "floorNumber", FloorManager.Instance.allFloors.Count },
                { "sessionCount", GameManager.Instance.sessionNumber },
                { "shelfCount", FloorManager.Instance.GetShelfCount() },
                { "cashierCount", FloorManager.Instance.GetCashierCount() },
                { "productCount", FloorManager.Instance.GetProductCount() },
                { "elevatorCount", FloorManager.Instance.elevatorLevel },
                { "megaCoins", SaveGameManager.Instance.generalSettings.megaCash },
                { "mallNumber", GameManager.Instance.currentMall },
                { "currentMoney", FloorManager.Instance.currentMoney.GetNumberString(false) },
            };
            request.EventName = "main_appStart";
            PlayFabClientAPI.WritePlayerEvent(request, result => { Debug.Log("Success");  }, error => { Debug.LogError(error.GenerateErrorReport()); }, null, null);
        }

        // This is sent to Unity Analytics whatever the PlayFab flag, with the same keys and values
        // as the PlayFab body.
        Analytics.CustomEvent("main_appStart", new Dictionary<string, object>
        {
            { "userSegment", GameManager.Instance.userSegment },
            { "floorNumber", FloorManager.Instance.allFloors.Count },
            { "sessionCount", GameManager.Instance.sessionNumber },
            { "shelfCount", FloorManager.Instance.GetShelfCount() },
            { "cashierCount", FloorManager.Instance.GetCashierCount() },
            { "productCount", FloorManager.Instance.GetProductCount() },
            { "elevatorCount", FloorManager.Instance.elevatorLevel },
            { "megaCoins", SaveGameManager.Instance.generalSettings.megaCash },
            { "mallNumber", GameManager.Instance.currentMall },
            { "currentMoney", FloorManager.Instance.currentMoney.GetNumberString(false) },
        }
        );

        // The second event carries build and account identity rather than progress, and is sent to
        // PlayFab only when flagged and to Analytics always.
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
            request.Body = new Dictionary<string, object>()
            {
                { "buildID", GameManager.Instance.buildID },
                { "buildNumber", GameManager.Instance.buildNumber },
                { "playFabID", GameManager.Instance.userID },
                { "installDate", FloorManager.Instance.installDate.ToString() },
            };
            request.EventName = "accInfo_appStart";
            PlayFabClientAPI.WritePlayerEvent(request, result => { Debug.Log("Success"); }, error => { Debug.LogError(error.GenerateErrorReport()); }, null, null);
        }

        Analytics.CustomEvent("accInfo_appStart", new Dictionary<string, object>
        {
            { "buildID", GameManager.Instance.buildID },
            { "buildNumber", GameManager.Instance.buildNumber },
            { "playFabID", GameManager.Instance.userID },
            { "installDate", FloorManager.Instance.installDate.ToString() },
        }
        );
    }

    public void Resume()
    {
        // Ads are initialized on each counted return, before the resume event is logged.
        SingletonPermanent<AdsManager>.Instance.Init();



        string sessionLength = PlayerPrefs.GetString("sessionLength", "0");



        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
            {
                Body = new Dictionary<string, object>()
                 {
                    { "userSegment", GameManager.Instance.userSegment },
                    { "floorNumber", FloorManager.Instance.allFloors.Count },
                    { "sessionCount", GameManager.Instance.sessionNumber },
                    { "shelfCount", FloorManager.Instance.GetShelfCount() },
                    { "cashierCount", FloorManager.Instance.GetCashierCount() },
                    { "productCount", FloorManager.Instance.GetProductCount() },
                    { "elevatorCount", FloorManager.Instance.elevatorLevel },
                    { "megaCoins", SaveGameManager.Instance.generalSettings.megaCash },
                    { "mallNumber", GameManager.Instance.currentMall },
                    { "currentMoney", FloorManager.Instance.currentMoney.GetNumberString(false) },
                 },
                EventName = "main_appResume",
            };
            PlayFabClientAPI.WritePlayerEvent(request, result => { Debug.Log("Success"); }, error => { Debug.LogError(error.GenerateErrorReport()); }, null, null);
        }

        Analytics.CustomEvent("main_appResume", new Dictionary<string, object>
        {
            { "userSegment", GameManager.Instance.userSegment },
            { "floorNumber", FloorManager.Instance.allFloors.Count },
            { "sessionCount", GameManager.Instance.sessionNumber },
            { "shelfCount", FloorManager.Instance.GetShelfCount() },
            { "cashierCount", FloorManager.Instance.GetCashierCount() },
            { "productCount", FloorManager.Instance.GetProductCount() },
            { "elevatorCount", FloorManager.Instance.elevatorLevel },
            { "megaCoins", SaveGameManager.Instance.generalSettings.megaCash },
            { "mallNumber", GameManager.Instance.currentMall },
            { "currentMoney", FloorManager.Instance.currentMoney.GetNumberString(false) },
        }
        );
    }

    /// <summary>
    /// pResume false handles leaving the app and true handles coming back; OnApplicationPause and
    /// OnApplicationFocus both route here.
    /// </summary>
    void CheckResume(bool pResume)
    {
        if (!pResume)
        {
            // revisited stays true while an ad, purchase or mall switch is in progress, so
            // returning from those skips Resume, idle time and the idle popup.
            if (!SingletonPermanent<AdsManager>.Instance.isShowingAds && !SingletonPermanent<PurchaseManager>.Instance.isPurchasing && !GameManager.Instance.switchMalls)
            {
                GameManager.Instance.revisited = false;
            }

            // Stops time-scaled updates and waits such as WaitForSeconds until the return branch
            // sets it back to 1.
            Time.timeScale = 0f;

            // Saves on every pause except during a mall switch.
            if (!GameManager.Instance.switchMalls)
            {
                SaveGameManager.Instance.SaveGame();
            }
        }

        else
        {
            Time.timeScale = 1f;

            // Both flags are cleared on every return, so the next pause counts as a normal exit
            // unless they are set again.
            SingletonPermanent<AdsManager>.Instance.isShowingAds = false;
            SingletonPermanent<PurchaseManager>.Instance.isPurchasing = false;

            // Example: a pause sends OnApplicationPause(true), which clears revisited. On return,
            // OnApplicationPause(false) and OnApplicationFocus(true) both arrive; the first sets
            // revisited and runs this block, and the second only restores timeScale and the flags.
            if (!GameManager.Instance.revisited)
            {
                GameManager.Instance.revisited = true;

                Resume();

                SaveGameManager.Instance.gameStarted = DateTime.Now;

                // Idle time is calculated only when a last-time key exists for the current mall.
                if (PlayerPrefs.HasKey("lastTime" + GameManager.Instance.GetMallString()))
                {
                    SaveGameManager.Instance.CalculateIdleTime();
                }

                // The idle popup needs at least one floor.
                if (FloorManager.Instance.allFloors.Count > 0)
                {
                    FloorManager.Instance.CreateIdlePop();
                }
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        CheckResume(!pauseStatus);
    }

    public void OnApplicationFocus(bool pFocus)
    {
        CheckResume(pFocus);
    }

    /// <summary>
    /// Clears isShowingAds half a second of scaled time after it is started.
    /// </summary>
    IEnumerator ResetAfterAd()
    {
        yield return new WaitForSeconds(0.5f);

        SingletonPermanent<AdsManager>.Instance.isShowingAds = false;
    }

    /// <summary>
    /// Quit always saves, even during a mall switch, unlike the pause branch.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveGameManager.Instance.SaveGame();
    }
}

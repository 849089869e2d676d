/*
 * Drives the shop popup: it mirrors premium ownership and store prices, runs two free mega-coin
 * rewards with cooldowns, and forwards purchase buttons to the purchase manager. Init syncs the
 * buttons and loads megaCount from PlayerPrefs. Update then polls the two PlayerPrefs timer keys
 * every frame, shows the remaining time, and re-enables a reward when its timer reaches zero. The
 * free reward grants a growing amount up to a configured maximum. The video reward loads and shows
 * a rewarded ad through a polling coroutine and grants one coin in the ad's callback. Purchases
 * pass Init, or a refresh lambda, as their completion callback.
 */
using DarkTonic.MasterAudio;
using PathologicalGames;
using System;
using System.Collections.Generic;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TMPro;

public class PopUpShop : Singleton<PopUpShop>
{
    /// <summary>
    /// Handle of the running ad-polling coroutine, kept so a new tap can stop the previous poll
    /// before starting another.
    /// </summary>
    Coroutine adloadingCoroutine;
    public GameObject liveButton;
    public GameObject liveCheck;
    public GameObject idleButton;
    public GameObject idleCheck;
    public TextMeshProUGUI livePrice;
    public TextMeshProUGUI idlePrice;
    public TextMeshProUGUI mega1Price;
    public TextMeshProUGUI mega2Price;
    public TextMeshProUGUI mega3Price;
    public TextMeshProUGUI mega4Price;
    public TextMeshProUGUI mega5Price;
    public TextMeshProUGUI mega6Price;
    [Header("FREE")]
    public TextMeshProUGUI megaCoinsFreeCountText;
    public TextMeshProUGUI megaCoinsFreeCountWaitText;
    public TextMeshProUGUI megaCoinsFreeTime;
    public GameObject getFreeButton;
    public GameObject waitFreeButton;
    [Header("VIDEO")]
    public GameObject getVideoButton;
    public GameObject waitVideoButton;
    public GameObject loadVideoButton;
    public TextMeshProUGUI megaCoinsVideoTime;
    public GameObject coinsShop;
    public GameObject cashShop;

    /// <summary>
    /// Amount the next free claim will grant; Init replaces it from PlayerPrefs and each claim
    /// advances it, so this initializer only matters before Init runs.
    /// </summary>
    int megaCount = 2;

    /// <summary>
    /// Switches to the coins panel only when super cash is enabled; otherwise both panels stay as
    /// they are. SetCashShop has no such guard.
    /// </summary>
    public void SetCoinsShop()
    {
        if (SingletonPermanent<GameManager>.Instance.superCashEnabled)
        {
            coinsShop.SetActive(true);
            cashShop.SetActive(false);
        }
    }

    public void SetCashShop()
    {
        coinsShop.SetActive(false);
        cashShop.SetActive(true);
    }


    /// <summary>
    /// Re-syncs the whole popup from persisted state; it is also the completion callback for the
    /// live and idle purchases, so it is called again after a purchase.
    /// </summary>
    public void Init()
    {
        // Set Live
        if (SingletonPermanent<GameManager>.Instance.premiumLive)
        {
            liveButton.SetActive(false);
            liveCheck.SetActive(true);
        }
        else
        {
            liveButton.SetActive(true);
            liveCheck.SetActive(false);
        }

        // SEt Idle
        if (SingletonPermanent<GameManager>.Instance.premiumIdle)
        {
            idleButton.SetActive(false);
            idleCheck.SetActive(true);
        }
        else
        {
            idleButton.SetActive(true);
            idleCheck.SetActive(false);
        }

        // Set Reales Price
        livePrice.text = SingletonPermanent<PurchaseManager>.Instance.GetLivePrice();
        idlePrice.text = SingletonPermanent<PurchaseManager>.Instance.GetIdlePrice();
        mega1Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega1Price();
        mega2Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega2Price();
        mega3Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega3Price();
        mega4Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega4Price();
        mega5Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega5Price();
        mega6Price.text = SingletonPermanent<PurchaseManager>.Instance.GetMega6Price();

        // Set Free
        megaCount = PlayerPrefs.GetInt("MegaCount", ValueLibrary.Instance.mallLibrary.freeMegaCoinsStart);

        // A saved count above the configured maximum is clamped, e.g. a saved 12 with a max of 10
        // shows and grants 10.
        if (megaCount > ValueLibrary.Instance.mallLibrary.freeMegaCoinsMax)
            megaCount = ValueLibrary.Instance.mallLibrary.freeMegaCoinsMax;

        // The <sprite=1> tag is a TextMeshPro inline sprite placed before the number; the ready
        // and waiting buttons both show the same count.
        megaCoinsFreeCountText.text = "<sprite=1>" + megaCount;
        megaCoinsFreeCountWaitText.text = megaCoinsFreeCountText.text;

        // The mere existence of the key marks the free reward as cooling down; Update deletes the
        // key once the remaining time runs out.
        if (PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            getFreeButton.SetActive(false);
            waitFreeButton.SetActive(true);
        }
        else
        {
            getFreeButton.SetActive(true);
            waitFreeButton.SetActive(false);
        }

        // While the video cooldown key exists the wait button is shown; otherwise CheckVideo puts
        // the buttons in the ready state.
        if (PlayerPrefs.HasKey("megaCoinsTime"))
        {
            getVideoButton.SetActive(false);
            loadVideoButton.SetActive(false);
            waitVideoButton.SetActive(true);
        }
        else
        {
            CheckVideo();
        }
    }

    void CheckVideo()
    {
        getVideoButton.SetActive(true);
        loadVideoButton.SetActive(false);
        waitVideoButton.SetActive(false);
    }

    /// <summary>
    /// Shows a rewarded ad and waits for it to load if needed. It polls every 0.25 s for up to 10
    /// s, which is at most 40 checks. On timeout it hides the loading overlay and posts the
    /// NoInternet notification. The coins are granted only through SetFreeMegaCoinsVideo, which is
    /// handed to ShowAd.
    /// </summary>
    IEnumerator LoadingButton()
    {
        float timewaited = 0.0f;
        float timestep = 0.25f;
        float maxTime = 10.0f;

        // Both the loaded ad and the manager's ready flag are required; when both already hold,
        // the ad is shown at once with no waiting.
        if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
        {
            GuiManager.Instance.loadingContainer.SetActive(false);
            SingletonPermanent<AdsManager>.Instance.ShowAd(SetFreeMegaCoinsVideo);
        }
        else
        {
            // A fresh load is requested once; after that the loop only checks for it and does not
            // request again.
            SingletonPermanent<AdsManager>.Instance.RequestRewardedVideo();
            bool breakFlag = false;
            while (!breakFlag)
            {
                if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
                {
                    SingletonPermanent<AdsManager>.Instance.ShowAd(SetFreeMegaCoinsVideo);
                    GuiManager.Instance.loadingContainer.SetActive(false);
                    breakFlag = true;
                }
                // The wait comes after the check, so a success still yields once more before the
                // loop exits; breakFlag keeps the timeout branch from also firing in that pass.
                yield return new WaitForSeconds(timestep);
                timewaited += timestep;
                // Example: after 40 waits of 0.25 s, timewaited reaches 10.0 and the loop ends
                // with the notification.
                if (!breakFlag && timewaited >= maxTime)
                {
                    GuiManager.Instance.loadingContainer.SetActive(false);
                    NotificationManager.Instance.MakeNotification("NoInternet");
                    breakFlag = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame, so the timers only refresh while this object is active; each branch is
    /// skipped entirely when its key is absent.
    /// </summary>
    void Update()
    {
        if (PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            // The remaining time is recomputed before megaCoinsLeftFree is read as minutes, e.g.
            // 90 becomes a span of 1 h 30 m.
            SaveGameManager.Instance.CalculateMegaCoinTimeFree();
            TimeSpan span = TimeSpan.FromMinutes(SaveGameManager.Instance.megaCoinsLeftFree);

            string timeWaitMinute = string.Format("{0:D1}h {1:D2}m {2:D2}s", span.Hours, span.Minutes, span.Seconds);
            megaCoinsFreeTime.text = "FREE IN\n" + span.ToReadableString(true);

            // At zero or below the key is deleted, which also makes GetFreeMegaCoins and Init
            // treat the free reward as available again.
            if (SaveGameManager.Instance.megaCoinsLeftFree <= 0)
            {
                PlayerPrefs.DeleteKey("megaCoinsTimeFree");
                getFreeButton.SetActive(true);
                waitFreeButton.SetActive(false);
            }
        }
        if (PlayerPrefs.HasKey("megaCoinsTime"))
        {
            SaveGameManager.Instance.CalculateMegaCoinTime();
            TimeSpan span = TimeSpan.FromMinutes(SaveGameManager.Instance.megaCoinsLeft);

            string timeWaitMinute = string.Format("{0:D1}h {1:D2}m {2:D2}s", span.Hours, span.Minutes, span.Seconds);
            megaCoinsVideoTime.text = "WAIT\n" + span.ToReadableString(true);

            // Same pattern for the video timer; deleting megaCoinsTime lets GetFreeMegaCoinsVideo
            // start an ad again.
            if (SaveGameManager.Instance.megaCoinsLeft <= 0)
            {
                PlayerPrefs.DeleteKey("megaCoinsTime");
                CheckVideo();
            }
        }
    }

    /// <summary>
    /// Ignored while the video cooldown key exists. It shows the loading overlay, which
    /// LoadingButton hides on success or timeout.
    /// </summary>
    public void GetFreeMegaCoinsVideo()
    {
        if (!PlayerPrefs.HasKey("megaCoinsTime"))
        {
            // Stopping any earlier poll means repeated taps never leave two coroutines that could
            // each show an ad.
            if (adloadingCoroutine != null)
                StopCoroutine(adloadingCoroutine);

            GuiManager.Instance.loadingContainer.SetActive(true);
            adloadingCoroutine = StartCoroutine(LoadingButton());
        }
    }

    /// <summary>
    /// Button entry for the free reward; the cooldown key blocks a second claim until Update clears
    /// it.
    /// </summary>
    public void GetFreeMegaCoins()
    {
        if (!PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            SetFreeMegaCoinsFree();
        }
    }

    /// <summary>
    /// Grants the current megaCount, starts the cooldown, then raises megaCount for the next claim.
    /// Analytics are sent first, so their megacoins field holds the balance before this grant.
    /// </summary>
    public void SetFreeMegaCoinsFree()
    {
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            var request = new WriteClientPlayerEventRequest()
            {
                Body = new Dictionary<string, object>() {
                    { "floorNumber", FloorManager.Instance.allFloors.Count },
                    { "sessionCount", GameManager.Instance.sessionNumber},
                    { "userSegment", GameManager.Instance.userSegment },
                    { "megacoins", SaveGameManager.Instance.generalSettings.megaCash},
                    { "buildID",  GameManager.Instance.buildID},
                    { "buildNumber",  GameManager.Instance.buildNumber}

                },

                EventName = "adWatched_megacoins"
            };
            // The callbacks only log; the grant below goes ahead whether the PlayFab write
            // succeeds or fails.
            PlayFabClientAPI.WritePlayerEvent(request,
                result => { Debug.Log("Success"); },
                error => { Debug.LogError(error.GenerateErrorReport()); }
            );
        }

        Analytics.CustomEvent("adWatched_megacoins", new Dictionary<string, object>
        {
            { "floorNumber", FloorManager.Instance.allFloors.Count },
            { "sessionCount", GameManager.Instance.sessionNumber},
            { "userSegment", GameManager.Instance.userSegment },
            { "megacoins", SaveGameManager.Instance.generalSettings.megaCash},
            { "buildID",  GameManager.Instance.buildID},
            { "buildNumber",  GameManager.Instance.buildNumber}
        });

        SaveGameManager.Instance.SetMegaCoinsTimeFree();
        NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { megaCount.ToString(), "coin1" });

        SaveGameManager.Instance.generalSettings.megaCash += megaCount;
        // The tutorial arrow appears when the amount just granted equals the configured start
        // amount, as on a first claim.
        if (megaCount == ValueLibrary.Instance.mallLibrary.freeMegaCoinsStart)
            GuiManager.Instance.speedTutorialArrow.SetActive(true);

        // Example with a start of 2, an increment of 1 and a max of 4: successive claims grant 2,
        // 3, 4, 4 and so on.
        megaCount += ValueLibrary.Instance.mallLibrary.freeMegaCoinsAdd;

        if (megaCount > ValueLibrary.Instance.mallLibrary.freeMegaCoinsMax)
            megaCount = ValueLibrary.Instance.mallLibrary.freeMegaCoinsMax;

        // Persisted right away so the raised amount survives a restart; Init reads the same key.
        PlayerPrefs.SetInt("MegaCount", megaCount);

        SaveGameManager.Instance.SaveGeneralSettings();

        GuiManager.Instance.UpdateCash();
        FloorManager.Instance.UpdateMegaCoins();

        megaCoinsFreeCountText.text = "<sprite=1>" + megaCount;
        megaCoinsFreeCountWaitText.text = megaCoinsFreeCountText.text;

        getFreeButton.SetActive(false);
        waitFreeButton.SetActive(true);
    }

    /// <summary>
    /// Reward callback passed to AdsManager.ShowAd by LoadingButton. It grants exactly one coin,
    /// unlike the growing free reward, and starts the video cooldown.
    /// </summary>
    public void SetFreeMegaCoinsVideo()
    {
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            var request = new WriteClientPlayerEventRequest()
            {
                Body = new Dictionary<string, object>() {
                    { "floorNumber", FloorManager.Instance.allFloors.Count },
                    { "sessionCount", GameManager.Instance.sessionNumber},
                    { "userSegment", GameManager.Instance.userSegment },
                    { "megacoins", SaveGameManager.Instance.generalSettings.megaCash},
                    { "buildID",  GameManager.Instance.buildID},
                    { "buildNumber",  GameManager.Instance.buildNumber}

                },

                EventName = "adWatched_megacoinsvideo"
            };
            PlayFabClientAPI.WritePlayerEvent(request,
                result => { Debug.Log("Success"); },
                error => { Debug.LogError(error.GenerateErrorReport()); }
            );
        }

        Analytics.CustomEvent("adWatched_megacoinsvideo", new Dictionary<string, object>
        {
            { "floorNumber", FloorManager.Instance.allFloors.Count },
            { "sessionCount", GameManager.Instance.sessionNumber},
            { "userSegment", GameManager.Instance.userSegment },
            { "megacoins", SaveGameManager.Instance.generalSettings.megaCash},
            { "buildID",  GameManager.Instance.buildID},
            { "buildNumber",  GameManager.Instance.buildNumber}
        });

        SaveGameManager.Instance.SetMegaCoinsTime();
        NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { "1", "coin1" });

        SaveGameManager.Instance.generalSettings.megaCash += 1;
        // The balance is saved before the cash and mega-coin displays are refreshed.
        SaveGameManager.Instance.SaveGeneralSettings();

        GuiManager.Instance.UpdateCash();
        FloorManager.Instance.UpdateMegaCoins();

        getVideoButton.SetActive(false);
        loadVideoButton.SetActive(false);
        waitVideoButton.SetActive(true);
    }

    /// <summary>
    /// Buys the live premium; it is skipped when purchasing is unavailable or the premium is
    /// already owned. Init is the completion callback, so the buy button turns into the check mark.
    /// </summary>
    public void BuySell()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable
            && SingletonPermanent<GameManager>.Instance.premiumLive == false)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyLive(Init);
        }
    }

    public void BuyIdle()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable
            && SingletonPermanent<GameManager>.Instance.premiumIdle == false)
        {
            // Idle money is recalculated before Init redraws the popup.
            SingletonPermanent<PurchaseManager>.Instance.BuyIdle(() =>
            {
                FloorManager.Instance.CalculateIdleMoney();
                Init();
            });
        }
    }

    /// <summary>
    /// Each BuyMega method follows this pattern: the callback refreshes cash, posts a notification
    /// with that pack's amount and icon name, and updates the mega-coin display. There is no
    /// ownership check, so packs can be bought repeatedly.
    /// </summary>
    public void BuyMega1()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega1(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins1Amount.ToString(), "coin1" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }

    public void BuyMega2()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega2(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins2Amount.ToString(), "coin2" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }

    public void BuyMega3()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega3(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins3Amount.ToString(), "coin3" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }

    public void BuyMega4()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega4(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins4Amount.ToString(), "coin4" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }

    public void BuyMega5()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega5(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins5Amount.ToString(), "coin5" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }

    public void BuyMega6()
    {
        if (SingletonPermanent<PurchaseManager>.Instance.purchaseAvailable)
        {
            SingletonPermanent<PurchaseManager>.Instance.BuyMega6(() =>
            {
                GuiManager.instance.UpdateCash();
                NotificationManager.Instance.MakeNotification("NewMegaCoins", new string[] { SingletonPermanent<PurchaseManager>.Instance.megacoins6Amount.ToString(), "coin5" });
                FloorManager.Instance.UpdateMegaCoins();
            });
        }
    }
}

/*
 * Runs the boost popup that lets the player speed up time or trigger the sign spinner, either by
 * watching a rewarded ad or by spending megaCash. SetDoubleWarpButton and ActivateSignSpinner each
 * start one polling coroutine, kept in adloadingCoroutine, that waits for an ad and then shows it
 * with SetTimeWarp or SetSignSpinner as the reward callback. The megaCash paths deduct and save
 * the balance first, then grant the boost and close the popups. While a boost is running, Update
 * greys out the options that differ from it and shows the shared countdown text on them.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;


public class PopUpDoubleSpeed : MonoBehaviour
{
  public TextMeshProUGUI incomeText;
  public GameObject doubleButton;
  public GameObject doubleButtonLoad;

  /// <summary>
  /// Holds the single ad-wait coroutine shared by both ad buttons, so starting one stops any loop
  /// still running from the other.
  /// </summary>
  Coroutine adloadingCoroutine;

  public GameObject disabledDouble;
  public GameObject disabledTriple;
  public GameObject disabledMega;

  public TextMeshProUGUI availableDouble;
  public TextMeshProUGUI availableTriple;
  public TextMeshProUGUI availableMega;

  public GameObject[] superCashContainer;
  public GameObject megaSpeed;
  public ScrollRect scrollRect;

  /// <summary>
  /// Normalized position (0,1) puts the scroll view at its left and top edge, so the list always
  /// opens at the first entry.
  /// </summary>
  public void ResetScrollPosition()
  {
    scrollRect.normalizedPosition = new Vector2(0f,1f);
  }
  
  /// <summary>
  /// The super-cash containers follow GameManager.superCashEnabled each time the popup opens, the
  /// mega speed object is always hidden, and the list scrolls back to the top.
  /// </summary>
  public void Init()
  {
    
    if(SingletonPermanent<GameManager>.Instance.superCashEnabled)
    {
      foreach(GameObject cont in superCashContainer)
      {
        cont.SetActive(true);
      }
    }
    else
    {
      foreach(GameObject cont in superCashContainer)
      {
        cont.SetActive(false);
      }
    }
    
    megaSpeed.SetActive(false);
    
    ResetScrollPosition();
  }

  /// <summary>
  /// Stops any earlier wait loop before starting a new one, so repeated taps never leave two
  /// coroutines that could each show an ad. The loading overlay turned on here is turned off by the
  /// coroutine both when the ad appears and when the wait times out.
  /// </summary>
  public void ActivateSignSpinner()
  {
    if (adloadingCoroutine != null)
    {
      StopCoroutine(adloadingCoroutine);
    }
    
    Singleton<GuiManager>.Instance.loadingContainer.SetActive(true);
    
    adloadingCoroutine = 
    StartCoroutine(LoadingButtonSpinner());
  }

  /// <summary>
  /// Reward callback for the spinner ad. The event goes to PlayFab only when logEventToPlayFab is
  /// set, but it always goes to Unity Analytics with the same payload. After logging, it records
  /// the spinner time, refreshes the floor sign and closes the popups.
  /// </summary>
  void SetSignSpinner()
  {
    if(SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
    {
      WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
      request.Body = new Dictionary<string, object>() { { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                                      {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                                      {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                                      {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                                      {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } };
      request.EventName = "adWatched_spinner";
      // The PlayFab write is asynchronous, so the spinner reward below does not wait for it or
      // depend on whether it succeeds.
      PlayFabClientAPI.WritePlayerEvent(request,(result) =>
          {
            Debug.Log("Success");
          },(error) => 
          {
            Debug.LogError(error.GenerateErrorReport());
          });
    }

    Analytics.CustomEvent("adWatched_spinner",new Dictionary<string, object> { { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                                                                 {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                                                                 {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                                                                 {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                                                                 {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } });
    Singleton<SaveGameManager>.Instance.SetSignSpinnerTime();
    Singleton<FloorManager>.Instance.CheckSignSpinner();
    Singleton<GuiManager>.Instance.RemovePopUps();
  }

  /// <summary>
  /// Refreshes the option locks every frame from the saved booster. The PlayerPrefs key is built
  /// from the current mall string, so each mall has its own booster state. Only factors 3, 2 and 5
  /// change the UI. Any other factor leaves the previous frame's state as it was.
  /// </summary>
  void Update()
  {
    if(PlayerPrefs.HasKey("BOOSTERTIME"+SingletonPermanent<GameManager>.Instance.GetMallString()))
    {
      // With factor 3, the triple card stays usable, and the double and mega cards are locked and
      // show the remaining time.
      if(Singleton<SaveGameManager>.Instance.boosterTime.factor == 3)
      {
        availableDouble.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        availableMega.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        disabledDouble.SetActive(true);
        disabledTriple.SetActive(false);
        disabledMega.SetActive(true);
      }

      if(Singleton<SaveGameManager>.Instance.boosterTime.factor == 2)
      {
        availableTriple.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        availableMega.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        disabledDouble.SetActive(false);
        disabledTriple.SetActive(true);
        disabledMega.SetActive(true);
      }

      // With factor 5, only the mega card stays usable.
      if(Singleton<SaveGameManager>.Instance.boosterTime.factor == 5)
      {
        availableDouble.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        availableTriple.text = "AVAILABLE IN\n"+Singleton<GuiManager>.Instance.timeWarpLeftText.text;
        disabledDouble.SetActive(true);
        disabledTriple.SetActive(true);
        disabledMega.SetActive(false);
      }
    }
    else
    {
      disabledDouble.SetActive(false);
      disabledTriple.SetActive(false);
      disabledMega.SetActive(false);
    }
  }

  /// <summary>
  /// Shows the ad at once if one is loaded and ready. Otherwise it requests an ad and polls every
  /// 0.25 s. After 40 polls, which is 10 s, it hides the overlay and shows the "NoInternet" notice.
  /// Once the ad is shown, the loop still yields one more step before it exits.
  /// </summary>
  private IEnumerator LoadingButtonSpinner ()
  {
    float timewaited = 0f;
    float timestep = 0.25f;
    float maxTime = 10f;

    if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
    {
      Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
      SingletonPermanent<AdsManager>.Instance.ShowAd(SetSignSpinner,null);
    }
    else
    {
      SingletonPermanent<AdsManager>.Instance.RequestRewardedVideo();

      bool breakFlag = false;

      while (!breakFlag)
      {
        if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
        {
          SingletonPermanent<AdsManager>.Instance.ShowAd(SetSignSpinner,null);
          Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
          breakFlag = true;
        }
        yield return new WaitForSeconds(timestep);
        timewaited += timestep;
        if (!breakFlag && timewaited >= maxTime)
        {
          Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
          Singleton<NotificationManager>.Instance.MakeNotification("NoInternet");
          breakFlag = true;
        }
      }
    }
  }

  /// <summary>
  /// Same wait-and-show loop as LoadingButtonSpinner, except that the reward callback is
  /// SetTimeWarp.
  /// </summary>
  private IEnumerator LoadingButton ()
  {
    float timewaited = 0f;
    float timestep = 0.25f;
    float maxTime = 10f;

    if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
    {
      Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
      SingletonPermanent<AdsManager>.Instance.ShowAd(SetTimeWarp,null);
    }
    else
    {
      SingletonPermanent<AdsManager>.Instance.RequestRewardedVideo();

      bool breakFlag = false;

      while (!breakFlag)
      {
        if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
        {
          SingletonPermanent<AdsManager>.Instance.ShowAd(SetTimeWarp,null);
          Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
          breakFlag = true;
        }
        yield return new WaitForSeconds(timestep);
        timewaited += timestep;
        if (!breakFlag && timewaited >= maxTime)
        {
          Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
          Singleton<NotificationManager>.Instance.MakeNotification("NoInternet");
          breakFlag = true;
        }
      }
    }
  }

  public void SetDoubleWarpButton()
  {
    if (adloadingCoroutine != null)
    {
      StopCoroutine(adloadingCoroutine);
    }

    Singleton<GuiManager>.Instance.loadingContainer.SetActive(true);
    
    adloadingCoroutine = 
    StartCoroutine(LoadingButton());
  }

  public void SetTrippleWarpButton()
  {
    
  }

  /// <summary>
  /// Costs 1 megaCash. The balance is deducted and saved, and the coin and cash displays are
  /// refreshed, before the spinner time is set. If the player has less than 1, the popups close and
  /// the shop opens instead.
  /// </summary>
  public void SetSpinnerCoins()
  {
    if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= 1)
    {
      Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= 1;
      Singleton<SaveGameManager>.Instance.SaveGeneralSettings();
      Singleton<FloorManager>.Instance.UpdateMegaCoins();
      Singleton<GuiManager>.Instance.UpdateCash();

      Singleton<SaveGameManager>.Instance.SetSignSpinnerTime();
      Singleton<FloorManager>.Instance.CheckSignSpinner();
      Singleton<GuiManager>.Instance.RemovePopUps();

      Singleton<FloorManager>.Instance.LogSpendMegaCoins(1,"SPINNER");
    }
    else
    {
      Singleton<GuiManager>.Instance.RemovePopUps();
      Singleton<GuiManager>.Instance.ShopPopUp();
    }
  }

  /// <summary>
  /// Costs 2 megaCash. It passes 3 as the second argument to SetTimeWarpTime, the same value Update
  /// tests for the triple card.
  /// </summary>
  public void SetTimeWarpTripple()
  {
    if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= 2)
    {
      Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= 2;
      Singleton<SaveGameManager>.Instance.SaveGeneralSettings();
      Singleton<FloorManager>.Instance.UpdateMegaCoins();
      Singleton<GuiManager>.Instance.UpdateCash();

      Singleton<SaveGameManager>.Instance.SetTimeWarpTime(2,3);
      Singleton<FloorManager>.Instance.CheckTimeWarp();
      Singleton<GuiManager>.Instance.RemovePopUps();

      Singleton<FloorManager>.Instance.LogSpendMegaCoins(2,"TRIPLESPEED");
    }
    else
    {
      Singleton<GuiManager>.Instance.RemovePopUps();
      Singleton<GuiManager>.Instance.ShopPopUp();
    }
  }

  /// <summary>
  /// Costs 3 megaCash and passes 5 as the second argument, the value Update tests for the mega
  /// card. When the balance is too low, only the shop popup is opened.
  /// </summary>
  public void SetTimeWarpMega()
  {
    if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= 3)
    {
      Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= 3;
      Singleton<SaveGameManager>.Instance.SaveGeneralSettings();
      Singleton<FloorManager>.Instance.UpdateMegaCoins();
      Singleton<GuiManager>.Instance.UpdateCash();

      Singleton<SaveGameManager>.Instance.SetTimeWarpTime(2,5);
      Singleton<FloorManager>.Instance.CheckTimeWarp();
      Singleton<GuiManager>.Instance.RemovePopUps();

      Singleton<FloorManager>.Instance.LogSpendMegaCoins(3,"5XSPEED");
    }
    else
    {
      Singleton<GuiManager>.Instance.ShopPopUp();
    }
  }

  /// <summary>
  /// Reward callback for the speed ad. It logs the same payload as the spinner reward under
  /// "adWatched_speed", then calls SetTimeWarpTime(5,2). The 2 matches the factor Update tests for
  /// the double card.
  /// </summary>
  public void SetTimeWarp()
  {
    if(SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
    {
      WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
      request.Body = new Dictionary<string, object>() { { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                              {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                              {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                              {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                              {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } };
      request.EventName = "adWatched_speed";
      PlayFabClientAPI.WritePlayerEvent(request,(result) =>
          {
            Debug.Log("Success");
          },(error) => 
          {
            Debug.LogError(error.GenerateErrorReport());
          });
    }

    Analytics.CustomEvent("adWatched_speed",new Dictionary<string, object> {{ "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                                                            {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                                                            {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                                                            {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                                                            {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } });
    Singleton<SaveGameManager>.Instance.SetTimeWarpTime(5,2);
    Singleton<FloorManager>.Instance.CheckTimeWarp();
    Singleton<GuiManager>.Instance.RemovePopUps();
  }
}

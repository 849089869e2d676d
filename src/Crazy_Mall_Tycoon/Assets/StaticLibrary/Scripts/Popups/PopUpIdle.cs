/*
 * Shows the offline-earnings popup and pays out the base, doubled or tripled idle cash. InitPopUp
 * stores the amounts and resets the panels. The player then collects the base amount, watches an
 * ad to reach the doubled panel, or spends megaCash to reach the same panel in triple mode. The
 * doubled panel's ReturnDouble pays the chosen multiple, and the triple flag is shared between
 * CollectTriple and ReturnDouble. A failed ad still pays the base amount.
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


public class PopUpIdle : MonoBehaviour
{
  public TextMeshProUGUI idleCashText;
  public TextMeshProUGUI timeText;
  public TextMeshProUGUI bonusText;
  public TextMeshProUGUI totalText;

  public TextMeshProUGUI totalTextDouble;
  public TextMeshProUGUI doubleButtonText;
  public TextMeshProUGUI tripleButtonText;
  public TextMeshProUGUI collectText;

  public BigMoney _idleBigMoney;
  public BigMoney _doubleBigMoney;
  public BigMoney _tripleBigMoney;

  public GameObject normalPopUp;
  public GameObject doublePopUp;

  public GameObject doubleButton;
  public GameObject doubleButtonLoad;

  Coroutine adloadingCoroutine;
  
  /// <summary>
  /// Set by CollectTriple and read once by ReturnDouble, which clears it after paying.
  /// </summary>
  bool triple;

  public GameObject megaTripleButton;

  /// <summary>
  /// The triple amount is rebuilt from the doubled amount's string in a new BigMoney and then
  /// multiplied by 2, so _doubleBigMoney itself keeps its value. The triple button label shows
  /// idleCashMultiplier*2. The popup always reopens on the normal panel, with the ad button visible
  /// and the mega triple button hidden.
  /// </summary>
  public void InitPopUp(string pTime, string pIdle, string pBonus, string pTotal, string pDouble, BigMoney pIdleBigMoney, BigMoney pDoubleBigMoney)
  {
      idleCashText.text = "Idle Cash Earned: <b>"+pIdle;
      timeText.text = "Time Offline: <b>"+pTime;
      bonusText.text = "Speed Bonus: <b>"+pBonus;
      totalText.text = "<size=35>Total<size=55><br>" + pTotal;
      totalTextDouble.text = "<size=35>Total<size=55><br>" + pDouble;
      doubleButtonText.text = "<size=35>Multiply\n<size=55>x"+Singleton<ValueLibrary>.Instance.mallLibrary.idleCashMultiplier;
      tripleButtonText.text = "<size=35>Multiply\n<size=55>x"+(Singleton<ValueLibrary>.Instance.mallLibrary.idleCashMultiplier*2);
      
      _idleBigMoney = pIdleBigMoney;
      _doubleBigMoney = pDoubleBigMoney;
      _tripleBigMoney = new BigMoney();
      _tripleBigMoney.CreateFromString(_doubleBigMoney.GetString());
      _tripleBigMoney.Multiply(2);

      collectText.text = "Awesome,<br> you multiplied your\nIdle Cash x"+Singleton<ValueLibrary>.Instance.mallLibrary.idleCashMultiplier+"!";
      
      normalPopUp.SetActive(true);
      doublePopUp.SetActive(false);
      doubleButtonLoad.SetActive(false);
      doubleButton.SetActive(true);

      megaTripleButton.SetActive(false);
  }

  /// <summary>
  /// Waits up to 10 s, polling every 0.25 s, for a loaded rewarded ad, then shows it with
  /// VideoSuccess and VideoError as callbacks. On timeout it hides the overlay and shows
  /// "NoInternet". In that case nothing is paid and the popup stays open.
  /// </summary>
  private IEnumerator LoadingButton ()
  {
    float timewaited = 0f;
    float timestep = 0.25f;
    float maxTime = 10f;

    if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
    {
      Singleton<GuiManager>.Instance.loadingContainer.SetActive(false);
      SingletonPermanent<AdsManager>.Instance.ShowAd(VideoSuccess,VideoError);
    }
    else
    {
      SingletonPermanent<AdsManager>.Instance.RequestRewardedVideo();

      bool breakFlag = false;

      while (!breakFlag)
      {
        if (SingletonPermanent<AdsManager>.Instance.rewardBasedVideo.IsLoaded() && SingletonPermanent<AdsManager>.Instance.adsReady)
        {
          SingletonPermanent<AdsManager>.Instance.ShowAd(VideoSuccess,VideoError);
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

  public void Collect()
  {
    Singleton<FloorManager>.Instance.EarnMoney(_idleBigMoney);
    Singleton<GuiManager>.Instance.UpdateCash();
    Singleton<GuiManager>.Instance.RemovePopUps();

    MasterAudio.PlaySound("BonusCoins");
  }
  
  /// <summary>
  /// Costs 5 megaCash, which is deducted and saved before the panel switch. With a lower balance
  /// the method does nothing. No money is paid here: it sets triple and shows the tripled total,
  /// and ReturnDouble pays it later.
  /// </summary>
  public void CollectTriple()
  {
    if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= 5)
    {
      Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= 5;
      Singleton<SaveGameManager>.Instance.SaveGeneralSettings();
      Singleton<FloorManager>.Instance.UpdateMegaCoins();
      Singleton<GuiManager>.Instance.UpdateCash();

      totalTextDouble.text = "<size=35>Total<size=55><br>" + "<sprite=0>"+_tripleBigMoney.GetNumberString(false);
      triple = true;
      collectText.text = "Awesome,<br> you multiplied your\nIdle Cash x"+(Singleton<ValueLibrary>.Instance.mallLibrary.idleCashMultiplier*2)+"!";
      normalPopUp.SetActive(false);
      doublePopUp.SetActive(true);
    }
  }
  
  /// <summary>
  /// Stops any earlier ad wait before starting a new one, so a second tap cannot show two ads.
  /// </summary>
  public void CollectDouble()
  {
    if (adloadingCoroutine != null)
    {
      StopCoroutine(adloadingCoroutine);
    }

    Singleton<GuiManager>.Instance.loadingContainer.SetActive(true);

    adloadingCoroutine = 
    StartCoroutine(LoadingButton());
  }

  /// <summary>
  /// Logs the ad view to PlayFab when enabled, and always to Unity Analytics. It then only switches
  /// to the doubled panel, because the payout happens when the player presses that panel's button.
  /// </summary>
  void VideoSuccess()
  {
    if(SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
    {
      WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
      request.Body = new Dictionary<string, object>() { { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                              {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                              {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                              {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                              {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } };
      request.EventName = "adWatched_idle";
      PlayFabClientAPI.WritePlayerEvent(request,(result) =>
          {
            Debug.Log("Success");
          },(error) => 
          {
            Debug.LogError(error.GenerateErrorReport());
          });
    }

    Analytics.CustomEvent("adWatched_idle",new Dictionary<string, object> { { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count},
                                                                            {"sessionCount",SingletonPermanent<GameManager>.Instance.sessionNumber },
                                                                            {"userSegment",SingletonPermanent<GameManager>.Instance.userSegment },
                                                                            {"buildID",SingletonPermanent<GameManager>.Instance.buildID },
                                                                            {"buildNumber",SingletonPermanent<GameManager>.Instance.buildNumber } });
    normalPopUp.SetActive(false);
    doublePopUp.SetActive(true);
  }
  
  /// <summary>
  /// Pays the doubled amount once, and a second time in triple mode. That gives 2 × double, the
  /// same value shown from _tripleBigMoney. The flag is reset so a later opening starts in normal
  /// mode.
  /// </summary>
  public void ReturnDouble()
  {
    Singleton<FloorManager>.Instance.EarnMoney(_doubleBigMoney);
    if (triple)
    {
       Singleton<FloorManager>.Instance.EarnMoney(_doubleBigMoney);
       triple = false;
    }
    Singleton<GuiManager>.Instance.UpdateCash();
    Singleton<GuiManager>.Instance.RemovePopUps();

    MasterAudio.PlaySound("BonusCoins");
  }

  /// <summary>
  /// A failed ad falls back to the base idle payout and closes the popup, so the player is not left
  /// without their offline earnings.
  /// </summary>
  void VideoError()
  {
    Singleton<FloorManager>.Instance.EarnMoney(_idleBigMoney);
    Singleton<GuiManager>.Instance.UpdateCash();
    Singleton<GuiManager>.Instance.RemovePopUps();
    MasterAudio.PlaySound("BonusCoins");
  }
}

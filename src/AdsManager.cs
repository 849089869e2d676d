/*
 * Loads and shows rewarded video ads through the Google Mobile Ads rewarded video singleton and
 * reports the outcome to the caller. Start runs InitAdmob, which sets up the SDK once, hooks the
 * ad events and requests the first ad. Each finished load sets adsReady and raises the static
 * AdsAvailable event, and both a reward and a close request the next ad. ShowAd stores one success
 * callback and one optional error callback; the reward handler runs the success callback and
 * clears both, while an ad that hasn't loaded yet triggers the error callback at once.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsManager : SingletonPermanent<AdsManager>
{
    public bool isShowingAds;

    public delegate void UpdateActionBool(bool pActive);
    /// <summary>
    /// Static, so listeners can subscribe without holding the instance; CallAdsAvailable checks for
    /// null because raising an event with no subscribers would throw.
    /// </summary>
    public static event UpdateActionBool AdsAvailable;

    public void CallAdsAvailable(bool pAvailable)
    {
        if(AdsAvailable != null)
        {
            AdsAvailable(pAvailable);
        }
    }

    public ADPROVIDER adProvider = ADPROVIDER.UNITYADS;
    public System.Action _callBackSuccess;
    public System.Action _callBackError;

    public bool unityTestMode;
	[Header("UNITYADS")]
    public string placementId = "rewardedVideo";
	
    public RewardBasedVideoAd rewardBasedVideo;
    [HideInInspector]
    public bool adsReady;
	[Header("Admob")]
    public bool testMode = true;
    public string testID = "ca-app-pub-3940256099942544/5224354917";
    public string appId = "ca-app-pub-0000000000000000~0000000000";
    public string rewardedID = "ca-app-pub-0000000000000000/0000000000";

    public int maxProviderCount = 2;

    /// <summary>
    /// Maps an integer, such as the adProvider title data value, to a provider. The value is
    /// clamped to 0..maxProviderCount, and if it then equals NONE a random provider from 1 to
    /// maxProviderCount is picked, because the int overload of Random.Range excludes its upper
    /// bound; with maxProviderCount 2, an input of 5 becomes 2 and a NONE result becomes 1 or 2.
    /// </summary>
    public void SetProvider(int pProvider)
    {
        pProvider = Mathf.Clamp(pProvider, 0, maxProviderCount);

        adProvider = (ADPROVIDER)pProvider;

        if(adProvider == ADPROVIDER.NONE)
        {
            adProvider = (ADPROVIDER)UnityEngine.Random.Range(1, maxProviderCount + 1);
        }
    }

    private void Start()
    {
        InitAdmob();
    }

    void InitAdmob()
    {
        // The null check makes this body run once: Init calls back into InitAdmob, and that nested
        // call finds rewardBasedVideo already set and skips straight through, so the handlers are
        // not added twice.
        if (rewardBasedVideo == null)
        {
            MobileAds.Initialize(appId);

            // Get singleton reward based video ad reference.
            this.rewardBasedVideo = RewardBasedVideoAd.Instance;

            // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
            this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

            Init();
        }
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        adsReady = true;

        CallAdsAvailable(true);
        
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: "
                            + args.Message);

        adsReady = false;
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        RequestRewardedVideo();
        print("HandleRewardBasedVideoClosed event received");
    }

    /// <summary>
    /// The next ad is requested before the callbacks run, and both callbacks are cleared after
    /// success so a later reward cannot repeat an earlier request's payout.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        RequestRewardedVideo();

        string type = args.Type;
        double amount = args.Amount;

        print("HandleRewardBasedVideoRewarded event received for "
                    + amount.ToString() + " " + type);


        if(_callBackSuccess != null)
        {
            _callBackSuccess();
            _callBackSuccess = null;
            _callBackError = null;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void RequestRewardedVideo()
    {
        // Stays not ready until HandleRewardBasedVideoLoaded reports the new ad. If the SDK has
        // not been set up, InitAdmob runs instead; it sets the SDK up and comes back to this
        // method through Init.
        adsReady = false;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        
        if(rewardBasedVideo != null)
        {
            rewardBasedVideo.LoadAd(request, testMode ? testID : rewardedID);
        }

        else
        {
            InitAdmob();
        }
        
        Debug.Log("ALEX RequestRewardedVid: " + (rewardBasedVideo == null));
    }
    
    public void Init()
    {
        InitAdmob();

        adsReady = false;
        RequestRewardedVideo();
    }

    public void ShowAd(System.Action pCallBackSuccess, System.Action pCallBackError = null)
    {
        _callBackSuccess = pCallBackSuccess;
        _callBackError = pCallBackError;

        // If no ad has loaded yet, the error callback runs immediately and the success callback
        // stays stored.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            isShowingAds = true;
        }
        else if (_callBackError != null)
        {
            _callBackError();
        }
    }
}

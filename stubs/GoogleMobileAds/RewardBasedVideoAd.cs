// Stand-in for Google Mobile Ads' rewarded video (GoogleMobileAds.Api; ad service not available here): LoadAd loads on a later frame, Show plays the ad on the next frame (opening, started, rewarded, closed) with the app in the background.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing here, whereas the Mobile Ads SDK initializes itself for the given app ID.
        /// </summary>
        public static void Initialize(string pAppId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private bool loaded;
        private bool loading;

        public void LoadAd(AdRequest pRequest, string pAdUnitId)
        {
            if (loading)
            {
                return;
            }
            loading = true;
            // Always succeeds a frame later, so OnAdFailedToLoad is never raised, unlike the real
            // SDK, where a load can fail with a network or no-fill error.
            NextFrame.Run(() =>
            {
                loading = false;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            NextFrame.Run(() =>
            {
                Console.WriteLine("Ad: rewarded video plays");
                NextFrame.InBackground(() =>
                {
                    OnAdOpening?.Invoke(this, EventArgs.Empty);
                    OnAdStarted?.Invoke(this, EventArgs.Empty);
                    OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }
    }
}

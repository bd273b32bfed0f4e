// Stand-in for the Google Mobile Ads SDK, written for this project. No network: LoadAd marks the
// ad loaded, IsLoaded says so, and Show raises OnAdOpening and then OnAdClosed.
using System;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static string appId { get; private set; }
        public static void Initialize(string appId) => MobileAds.appId = appId;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class InterstitialAd
    {
        /// <summary>How many interstitials have been shown, for the host to report.</summary>
        public static int shown;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            shown++;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        private bool loaded;
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

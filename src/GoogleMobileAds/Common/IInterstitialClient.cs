using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Platform interstitial client; it uses the same five events as the banner client.
    /// </summary>
    public interface IInterstitialClient
    {
        // Callback to be called when an ad is loaded.
        event EventHandler<EventArgs> OnAdLoaded;

        // Callback to be called when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Callback to be called when the ad is clicked and a click overlay is
        // opened.
        event EventHandler<EventArgs> OnAdOpening;

        // Callback to be called when the ad click overlay is closed.
        event EventHandler<EventArgs> OnAdClosed;

        // Callback to be called when the ad click caused the user to leave the
        // application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateInterstitialAd(string adUnitId);

        void LoadAd(AdRequest request);

        /// <summary>
        /// Lets callers check that an ad is ready before calling ShowInterstitial.
        /// </summary>
        bool IsLoaded();

        void ShowInterstitial();

        void DestroyInterstitial();
    }
}

using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Platform banner client; its events cover load, failure, opening, closing and leaving the
    /// app.
    /// </summary>
    public interface IBannerClient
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

        /// <summary>
        /// Places the banner at a preset screen position.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize,
                AdPosition position);
        /// <summary>
        /// Places the banner at explicit x, y coordinates instead of a preset.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }
}

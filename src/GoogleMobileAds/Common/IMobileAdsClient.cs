namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Platform entry point that starts the ads library with an app ID.
    /// </summary>
    public interface IMobileAdsClient
    {
        // Start the mobile ads client and initialize the library.
        void Initialize(string appId);
    }
}

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The position for the ad.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Underlying values run from Top = 0 to Center = 6.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    };

    /// <summary>
    ///  Gender for targeting ads.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is zero, the default value.
        /// </summary>
        Unknown,
        Male,
        Female
    }

    /// <summary>
    /// Native ad format types.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate,
    };
}

using GoogleMobileAds.Api;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Reads one custom native template ad's assets by name.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        // Gets the template ID of this ad.
        string GetTemplateId();

        // Gets the image asset for the given asset name.
        byte[] GetImageByteArray(string key);

        // Gets the list of available assets.
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets the text asset for the given asset name.
        /// </summary>
        string GetText(string key);

        // Performs a click of the given asset.
        void PerformClick(string assetName);

        // Records an impression.
        void RecordImpression();
    }
}

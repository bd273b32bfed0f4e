/*
 * Shows interstitial and rewarded video ads through Google Mobile Ads. Awake registers this object
 * as Library.plug and keeps it across scene loads, which is why MainMenu creates it only when none
 * exists. Each show call does nothing when offline; otherwise it loads an ad and lets a coroutine
 * on this persistent object show it once loaded. The open and close handlers pause and resume all
 * audio while an ad is up.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System.Collections;

public class Plug : MonoBehaviour
{
    private string adUnitId, rewardId;

    private void Awake()
    {
        Library.plug = this;
        DontDestroyOnLoad(gameObject);
        string appId =
         "YOUR_ADMOB_APP_ID"; // ID reclam důležité
        adUnitId =
        "YOUR_INTERSTITIAL_AD_UNIT_ID"; //ID videa
        rewardId =
        "YOUR_REWARDED_AD_UNIT_ID"; // RewardVideo
        MobileAds.Initialize(appId);
    }

    public void Interstital()
    {
        // bez internetu jděte pryč
        if (Application.internetReachability == NetworkReachability.NotReachable) return;
        // Every call builds a new InterstitialAd with its own handlers.
        var interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdOpening += HandleOnAdOpened;
        interstitial.OnAdClosed += HandleOnAdClosed;
        var request = new AdRequest.Builder()
            .Build();
        interstitial.LoadAd(request);
        StartCoroutine(CheckingInterstital(interstitial));
    }

    public void RewardVideo()
    {
        // analogie s interstitialem
        if (Application.internetReachability == NetworkReachability.NotReachable) return;
        // RewardBasedVideoAd is a single shared instance, so the handlers are taken off before
        // they are added, and each is added once.
        var reward = RewardBasedVideoAd.Instance;
        reward.OnAdOpening -= HandleOnAdOpened;
        reward.OnAdOpening += HandleOnAdOpened;
        reward.OnAdClosed -= HandleOnAdClosed;
        reward.OnAdClosed += HandleOnAdClosed;
        var request = new AdRequest.Builder()
            .Build();
        reward.LoadAd(request, rewardId);
        StartCoroutine(CheckingReward(reward));
    }

    private IEnumerator CheckingInterstital(InterstitialAd interstitial)
    {
        // Polled every frame: the ad shows as soon as IsLoaded turns true, and the coroutine keeps
        // waiting while it does not.
        yield return new WaitWhile(() => !interstitial.IsLoaded());
        interstitial.Show();
    }

    private IEnumerator CheckingReward(RewardBasedVideoAd rewardVideo)
    {
        yield return new WaitWhile(() => !rewardVideo.IsLoaded());
        rewardVideo.Show();
    }

    public void HandleOnAdOpened(object sender, System.EventArgs args)
    {
        // AudioListener.pause silences all game audio until HandleOnAdClosed lifts it.
        AudioListener.pause = true;
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        AudioListener.pause = false;
    }
}

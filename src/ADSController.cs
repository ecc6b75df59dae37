using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Interstitial ads at the start of a match and on the way back to the lobby: one interstitial is
/// kept requested; ShowInterstitial shows it once loaded and requests the next.
/// </summary>
public class ADSController : MonoBehaviour
{
    public static ADSController Instance;
    public string interstitialId = "ca-app-pub-interstitial";
    private InterstitialAd interstitial;
    private AdsState state;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        RequestInterstitial();
    }

    public void ShowInterstitial()
    {
        if (state == AdsState.Loaded)
        {
            interstitial.Show();
            state = AdsState.None;
        }
        if (state != AdsState.Loading)
            RequestInterstitial();
    }

    void RequestInterstitial()
    {
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdLoaded += (sender, args) => state = AdsState.Loaded;
        interstitial.OnAdFailedToLoad += (sender, args) => state = AdsState.Error;
        state = AdsState.Loading;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }
}

// Stand-in for the Google Mobile Ads SDK for Unity (the GoogleMobileAds.Api types src/GoogleMobileAds
// lacks): every request loads at once and an interstitial shows nothing.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
    }

    public class AdSize { }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs { }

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

    public class InterstitialAd
    {
        // Interstitials shown so far, by all instances.
        public static int ShowCount;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        // A shown ad is used up, as on a device: load again before the next show.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            ShowCount++;
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}

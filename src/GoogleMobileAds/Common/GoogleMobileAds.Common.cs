using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Ad loader client interface.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// This event is triggered when the ad failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// The this event is triggered when a custom native template ad is received.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Initiates a request to load an ad.
        /// </summary>
        /// <param name="request">The request to load an ad.</param>
        void LoadAd(AdRequest request);
    }

    /// <summary>
    /// Custom native template client interface.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the identifier for the specific custom native ad loaded.
        /// </summary>
        /// <returns>The template identifier.</returns>
        string GetTemplateId();

        /// <summary>
        /// Gets the PNG image data for one of the image assets registered in the custom native
        /// ad, with result as a byte array.
        /// </summary>
        /// <returns>The PNG image bytes as a byte array.</returns>
        /// <param name="key">Key corresponding to the image resource data requested.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets the list of loaded asset keys.
        /// </summary>
        /// <returns>The list of loaded asset keys. The keys maps to each type of
        /// asset.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets the text value of the requested key of the loaded ad asset.
        /// </summary>
        /// <returns>The text value of the requested key.</returns>
        /// <param name="key">Key corresponding to the text value requested.</param>
        string GetText(string key);

        /// <summary>
        /// Performs a click on a specific asset object within the native ad.
        /// </summary>
        /// <param name="assetName">Name of the asset to be clicked.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression on the loaded native ad object.
        /// </summary>
        void RecordImpression();
    }

    /// <summary>
    /// Interstitial client interface.
    /// </summary>
    public interface IInterstitialClient
    {
        /// <summary>
        /// This event is triggered when the ad is received.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// This event is triggered when the ad failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// This event is triggered when an ad is shown.
        /// </summary>
        event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// This event is triggered when the ad is closed.
        /// </summary>
        event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// This event is triggered when the ad event leaves application.
        /// </summary>
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates the interstitial.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        void CreateInterstitialAd(string adUnitId);

        /// <summary>
        /// Initiates a request to load an ad.
        /// </summary>
        /// <param name="request">The  request to load an ad.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Returns whether the interstitial ad has loaded.
        /// </summary>
        /// <returns><c>true</c>, if loaded was ised, <c>false</c> otherwise.</returns>
        bool IsLoaded();

        /// <summary>
        /// Shows an interstitial ad.
        /// </summary>
        void ShowInterstitial();

        /// <summary>
        /// Destroys the interstitial ad.
        /// </summary>
        void DestroyInterstitial();
    }

    /// <summary>
    /// Mobile ads client interface.
    /// </summary>
    /// <remarks>After initialization you can make requests for native express and interstitial
    /// ads.</remarks>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initializes the Google Mobile Ads SDK with the provided app ID.
        /// See: https://developers.google.com/admob/android/app-id
        ///    or https://developers.google.com/admob/ios/app-id for more information.
        /// </summary>
        /// <param name="appId">The app ID.</param>
        void Initialize(string appId);
    }

    /// <summary>
    /// Native Express ad client interface.
    /// </summary>
    public interface INativeExpressAdClient
    {
        /// <summary>
        /// This event is triggered when the ad is received.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// This event is triggered when the ad failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// This event is triggered when an ad is shown.
        /// </summary>
        event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// This event is triggered when the ad is closed.
        /// </summary>
        event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// This event is triggered when the ad event leaves application.
        /// </summary>
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates the native express ad view.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        /// <param name="adSize">Ad size.</param>
        /// <param name="position">Ad view position.</param>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Creates the native express ad view.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        /// <param name="adSize">Ad size.</param>
        /// <param name="x">Horizontal position of the ad view.</param>
        /// <param name="y">Vertical position of the ad view.</param>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

        /// <summary>
        /// Initiates a request to load an ad.
        /// </summary>
        /// <param name="request">Request.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows a native express ad.
        /// </summary>
        void ShowNativeExpressAdView();

        /// <summary>
        /// Hides a native express ad.
        /// </summary>
        void HideNativeExpressAdView();

        /// <summary>
        /// Destroys the native express ad.
        /// </summary>
        void DestroyNativeExpressAdView();
    }
}

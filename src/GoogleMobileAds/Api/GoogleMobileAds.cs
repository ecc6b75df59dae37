using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type of native ad format to load with a request for a native ad.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// CustomTemplate is the only format, with value 0.
        /// </summary>
        CustomTemplate
    }

    /// <summary>
    /// Contains enumeration to be used with the user's gender. Used to set additional request
    /// information in the <see cref="GoogleMobileAds.Api.AdRequest"/> class.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, the default when no gender is set.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}

/*
 * Two enums: the lifecycle state of an ad and which ad network serves it.
 */
using GoogleMobileAds.Api;
using UnityEngine;

internal enum AdsState
{
    None,
    Created,
    Loading,
    Loaded,
    Error
}

public enum ADSType
{
    Admob,
    Chartboost
}

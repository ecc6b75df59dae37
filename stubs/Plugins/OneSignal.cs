// Stand-in for the OneSignal push SDK for Unity: no push service; ids are local, observers answer once,
// tags and posted notifications are kept in memory (OneSignal.Tags, OneSignal.Posted).
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
        VERBOSE
    }

    public enum OSInFocusDisplayOption
    {
        None,
        Notification
    }

    // src/OSNotificationPermission.cs holds the same enum for the game; this assembly cannot see it.
    public enum OSNotificationPermission
    {
        NotDetermined,
        Authorized,
        Denied
    }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);
    public delegate void PermissionObservable(OSPermissionStateChanges stateChanges);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

    public static OSInFocusDisplayOption inFocusDisplayType;
    // What PostNotification was given, oldest first, and the tags sent.
    public static readonly List<Dictionary<string, object>> Posted = new List<Dictionary<string, object>>();
    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

    private static string UserId { get { return "os-" + SystemInfo.deviceUniqueIdentifier; } }

    public class UnityBuilder
    {
        /// <summary>
        /// The handler is dropped, so no received or opened callback ever runs here; the SDK keeps
        /// it and calls it for incoming notifications.
        /// </summary>
        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { return this; }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocusDisplayType = display;
            return this;
        }

        public void EndInit() { }
    }

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) { }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder();
    }

    // Each observer is told once, when added: notifications allowed, device subscribed.
    public static event PermissionObservable permissionObserver
    {
        add { value(new OSPermissionStateChanges { to = new OSPermissionState { status = OSNotificationPermission.Authorized } }); }
        remove { }
    }

    public static event SubscriptionObservable subscriptionObserver
    {
        add { value(new OSSubscriptionStateChanges { to = new OSSubscriptionState { userId = UserId, subscribed = true } }); }
        remove { }
    }

    /// <summary>
    /// Carries no permission or subscription status here, unlike the SDK's state object.
    /// </summary>
    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState();
    }

    public static void SendTags(Dictionary<string, string> tags)
    {
        foreach (var tag in tags)
            Tags[tag.Key] = tag.Value;
    }

    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        callback(UserId, "push-" + UserId);
    }

    /// <summary>
    /// Nothing is sent: every post succeeds at once and onFailure is never called, where the SDK
    /// posts to the OneSignal service and can fail.
    /// </summary>
    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        Posted.Add(data);
        onSuccess?.Invoke(new Dictionary<string, object> { { "id", "notification-" + Posted.Count }, { "recipients", 1 } });
    }
}

public class OSNotification { public OSNotificationPayload payload; }
public class OSNotificationPayload { public string body; public Dictionary<string, object> additionalData; }
public class OSNotificationAction { public string actionID; }
public class OSNotificationOpenedResult { public OSNotification notification; public OSNotificationAction action; }
public class OSPermissionState { public OneSignal.OSNotificationPermission status; }
public class OSPermissionStateChanges { public OSPermissionState to; }
public class OSSubscriptionState { public string userId; public bool subscribed; }
public class OSSubscriptionStateChanges { public OSSubscriptionState to; }
public class OSPermissionSubscriptionState { }

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Facebook.MiniJSON.Json.Serialize(obj);
        }
    }
}

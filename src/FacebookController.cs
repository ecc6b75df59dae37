/*
 * Wraps the Facebook Unity SDK in one scene component that other code reaches through a static
 * instance set in Awake. Start initializes the SDK, or only activates the app if it is already
 * initialized. While the SDK hides the game, Unity's time scale is set to zero. Login keeps the
 * caller's delegate so the SDK's asynchronous auth callback can pass the result back. The share,
 * request, invite, event and payment methods each start one SDK call, and their callbacks mostly
 * just log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Facebook.MiniJSON;
using System;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one stored, and reading it before any
    /// Awake returns null.
    /// </summary>
    public static FacebookController Instance;
    /// <summary>
    /// Holds only the delegate from the latest Login call, and AuthCallback forwards the SDK result
    /// to it.
    /// </summary>
    private Action<ILoginResult> resultLogin;

    private void Awake()
    {
        Instance = this;
    }
    #region
    private void Start()
    {
        Init();
    }
    public void Init()
    {
        if (!FB.IsInitialized)
        {
            // FB.Init finishes asynchronously, so InitCallback checks IsInitialized again to tell
            // whether initialization succeeded.
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
    /// <summary>
    /// Called by the SDK when its UI covers or uncovers the game. When isGameShown is false the
    /// scale goes to 0, and when it is true the scale is set to 1 whatever it was before.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    #endregion

    #region Authentication
    public void Login(Action<ILoginResult> result)
    {
        var permission = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(permission, AuthCallback);
        // If Login is called again before the first result arrives, both results go to the newer
        // delegate because only one is stored.
        resultLogin = result;
    }
    private void AuthCallback(ILoginResult result)
    {
        resultLogin(result);
    }
    public void Logout()
    {
        FB.LogOut();
    }
    #endregion Authentication

    #region share

    public void ShareLink(string uri)
    {
        // Only the exact empty string switches to the default link, and a null uri reaches the Uri
        // constructor unchanged.
        if (uri == string.Empty)
            uri = "https://fb.me/APP_LINK_ID";
        FB.ShareLink(
        new System.Uri(uri),
        "Warfare Chess",
        "This game is great. You can win me! But it will not be easy.",
        new System.Uri("https://game-site.example/php/Icon.png"),
        callback: ShareLinkCallback);
    }

    private void ShareLinkCallback(IShareResult result)
    {
        // Cancellation and error share this branch, so for a cancel the logged Error text may be
        // empty.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debug.Log(result.PostId);
        }
        else
        {
            // Share succeeded without postID
            Debug.Log("ShareLink success!");
        }
    }
    public void ShareFeed()
    {
        FB.FeedShare(
        callback: ShareFeedCallBack);
    }
    private void ShareFeedCallBack(IShareResult result)
    {
        // trigger when complete
        print("Share feed call back");
    }
    #endregion share

    #region App Request
    public void AppRequest(TypeRequest type)
    {
        switch (type)
        {
            case TypeRequest.user:
                // The user and nonUser cases differ only in this filter list, passed as the third
                // argument, and in their callback.
                var users = new List<object>() { "app_users" };
                FB.AppRequest("Test Message",
                    null,
                    users,
                    null,
                    0,
                    string.Empty,
                    string.Empty,
                    callback: RequestUserCallBack);
                break;
            case TypeRequest.nonUser:
                users = new List<object>() { "app_non_users" };
                FB.AppRequest("Test Message",
                    null,
                    users,
                    null,
                    0,
                    string.Empty,
                    string.Empty,
                    callback: RequestNonUserCallBack);
                break;
            default:
                // Passes only an empty message and a callback, so every other request option keeps
                // the SDK default.
                FB.AppRequest(string.Empty,
                    callback: AppRequestCallBack
                );
                break;
        }
    }
    private void RequestNonUserCallBack(IAppRequestResult result)
    {
        //trigger when complete
        print("App none user request Call back");
    }
    private void RequestUserCallBack(IAppRequestResult result)
    {
        //trigger when complete
        print("App user request Call back");
    }
    private void AppRequestCallBack(IAppRequestResult result)
    {
        //trigger when complete
        print("App request Call back");
    }
    #endregion
    #region Mobile Invite
    public void MobileInvite()
    {
        // Uses a fixed app link and preview image, and only logs the result.
        FB.Mobile.AppInvite(new Uri("https://www.fb.com/"),
            new Uri("https://www.facebook.com/images/fb_icon_325x325.png"),
            callback: MobileInviteCallBack);
    }
    private void MobileInviteCallBack(IAppInviteResult result)
    {
        //trigger when complete
        print("Mobile Invite call back");
    }

    #endregion Mobile Invite
    #region App Events
    public void AppEvent()
    {
        // Logs one fixed CompletedTutorial event, and Success is sent as the string "1".
        FB.LogAppEvent(
        AppEventName.CompletedTutorial,
        parameters: new Dictionary<string, object>()
        {
            { AppEventParameterName.ContentID, "tutorial_step_1" },
            { AppEventParameterName.Description, "First step in the tutorial, clicking the first button!" },
            { AppEventParameterName.Success, "1" }
        }
        );
    }
    #endregion App Events
    #region Payment
    public void Buy(String ID)
    {
        // Buy and FastBuy both request a quantity of one and report to the same BuyCallBack.
        FB.Canvas.Pay(
            product: ID,
            action: "purchaseitem",
            quantity: 1, // quantity of the item to be purchased
            quantityMin: null, // optional
            quantityMax: null, // optional
            requestId: null, // optional
            pricepointId: null, // optional
            testCurrency: null, // optional
            callback: this.BuyCallBack
        );
    }
    public void FastBuy(String ID)
    {
        FB.Canvas.PayWithProductId(
            productId: ID,
            action: "purchaseiap",
            quantity: 1, // quantity of the item to be purchased
            quantityMin: null, // optional
            quantityMax: null, // optional
            requestId: null, // optional
            pricepointId: null, // optional
            testCurrency: null, // optional
            callback: this.BuyCallBack
        );
    }
    private void BuyCallBack(IPayResult result)
    {
        // The as-cast gives null when RawResult is not a JSON object, and the indexer below
        // requires a "status" key.
        var json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

        print(json["status"]);
    }
    #endregion Payment
}

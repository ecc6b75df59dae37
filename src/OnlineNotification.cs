using UnityEngine;
using System;
using System.Collections.Generic;
using OneSignalPush.MiniJSON;

/// <summary>
/// One weekday entry; only the time of day parsed from time is used.
/// </summary>
[Serializable]
public class DayOfWeek{
	public string dayName;
	public bool alowRemind;
	public string time;
}

public class OnlineNotification : MonoBehaviour {
	public static OnlineNotification Instance;

	public string AppID;
	public string RestKey;
	[Header("Day of Week")]
	public List<DayOfWeek> dayOfWeek;
	public int minDate = 4;
	public int timeDelay = 10;
	
	void Awake()
	{
		Instance = this;
	}

	// Hàm xác định khoảng thời gian từ lúc set đến lúc gửi thông báo
	int Timer(){
		// Result is whole days in seconds plus the alarm's time of day minus now's; 5 days, alarm
		// 09:00, now 10:00 give 432000 - 3600 = 428400.
		DateTime today = DateTime.Today;
		// Sunday counts as 0, so day + minDate runs from minDate to minDate + 6.
		int day = (int) today.DayOfWeek;
		int remDay = 0;
		// minDate = số ngày tối thiểu trước khi đưa ra thông báo
		remDay = day + minDate;
		// ND = Số ngày chọn cho gửi thông báo tùy thuộc vào dayofweek
		remDay = minDate + CountToDate (remDay);
		// Tìm khoảng thời gian chênh lệch giữa ngày gửi và hiện tại
		return remDay * 24 * 60 * 60 + SecondOnDate ((day + remDay - 1) % 7);
	}

	// Hàm xác địch số ngày cách từ lúc set
	int CountToDate(int minDateRemind){
		// Folds a target above 7 back one week, then counts entries without alowRemind from index
		// startDay - 1 up to the first allowed one; from start 4 with entries 3 and 4 off and 5
		// on, the result is 2.
		int startDay = -1;

		int ND = -1;
		if (minDateRemind > 7) {
			startDay = minDateRemind - 7;
		} else {
			startDay = minDateRemind;
		}

		//Vòng lặp để xác định kết quả
		for (int i = startDay - 1; i < dayOfWeek.Count; i++) {
			if(dayOfWeek[i].alowRemind){
				break;
			}
			ND ++;
		}

		// Nothing allowed from startDay to the week's end: go on from the week's start.
		if(ND == dayOfWeek.Count - startDay){
			for (int i = 0; i < startDay-1; i++) {
				if(dayOfWeek[i].alowRemind){
					break;
				}
				ND++;
			}
		}
		return ND + 1;
	}

	//Hàm xác định số secon chênh lệch giữa giữa giờ hiện tại và giờ đặt
	int SecondOnDate(int index){
		// Seconds from now's time of day to the entry's, negative when the alarm is earlier; an
		// unparsable string leaves alarm at DateTime.MinValue, i.e. midnight.
		int second = 0;
		DateTime now = DateTime.Now;
		DateTime alarm;
		DateTime.TryParse (dayOfWeek [index].time, out alarm);
		// Quy đổi khoảng thời gian chênh lệch giữa giờ set và giờ hiện tại
		second = alarm.Hour * 3600 + alarm.Minute * 60 + alarm.Second - (now.Hour * 3600 + now.Minute * 60 + now.Second);
		return second;
	}

	// Use this for initialization
	void Start () {
		OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);
		
		// Pushes are shown as system notifications even while the app is in focus.
		OneSignal.StartInit(AppID)
			.HandleNotificationReceived(HandleNotificationReceived)
				.HandleNotificationOpened(HandleNotificationOpened)
				.InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
				.EndInit();
		
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
		
		OneSignal.permissionObserver += OneSignal_permissionObserver;
		OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
		
		OSPermissionSubscriptionState status = OneSignal.GetPermissionSubscriptionState();
	}
	
	private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges) {
		Debug.Log("stateChanges: " + stateChanges);
		Debug.Log("stateChanges.to.userId: " + stateChanges.to.userId);
		Debug.Log("stateChanges.to.subscribed: " + stateChanges.to.subscribed);
	}
	
	private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges) {
		Debug.Log("stateChanges.to.status: " + stateChanges.to.status);
	}
	
	// Gets called when a notification is received.
	private void HandleNotificationReceived(OSNotification notification) {
		OSNotificationPayload payload = notification.payload;
		string message = payload.body;
		
		Dictionary<string, object> additionalData = payload.additionalData;
		if (additionalData == null)
			Debug.Log("[HandleNotificationReceived] Additional Data == null");
		else
			Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + Json.Serialize(additionalData));
	}
	
	
	// Gets called when the player opens the notification.
	public void HandleNotificationOpened(OSNotificationOpenedResult result) {
		OSNotificationPayload payload = result.notification.payload;
		string message = payload.body;
		string actionID = result.action.actionID;
		
		Dictionary<string, object> additionalData = payload.additionalData;
		if (additionalData == null)
			Debug.Log("[HandleNotificationOpened] Additional Data == null");
		else
			Debug.Log("[HandleNotificationOpened] message " + message + ", additionalData: " + Json.Serialize(additionalData));
		
		if(actionID != null){
			// Call when we click button on notification bar
		}
	}
	
	public void SendTag(Dictionary<string, string> tag){
		OneSignal.SendTags(tag);
	}

	/// <summary>
	/// Schedules content as a push to this device only, timeDelay seconds from now; without a push
	/// token nothing is sent.
	/// </summary>
	public void SendNotification(Dictionary<string, object> content){
		// get user status at app
		OneSignal.IdsAvailable((userId, pushToken) =>
		{               
			// if device got push notification 
			if (pushToken != null){
				// send message
				var notification = new Dictionary<string, object>();
				notification["contents"] = content;
				notification["include_player_ids"] = new List<string>() { userId };
				// "U" writes the full date and time in universal time.
				notification["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(timeDelay).ToString("U");
				OneSignal.PostNotification(notification, 
				                           (responseSuccess) => {
					print ("Success");
				                           },
				                           (responseFailure) => {
					print ("Failed");
				                           });
			}else{
				print ("Device not reg");
			}
		});
	}
}

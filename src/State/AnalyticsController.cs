/*
 * Forwards game events to DevToDev, Unity Analytics, Facebook app events and Firebase, and keeps
 * the push-notification switch in saved state. Init starts the Firebase dependency check,
 * configures PushManager, initializes DevToDev and subscribes to window events. Facebook calls are
 * sent only when FB.IsInitialized is true. Firebase calls are sent only after the asynchronous
 * check has set FirebaseReadyToUse, so events fired earlier skip Firebase. The typed event methods
 * each finish by calling CustomEvent, which sends a second, generic event to every service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DevToDev.Data;
using DevToDev;
using Facebook.Unity;
using EvbeRo.Events;
using EvbeRo.State.Analytics;
using EvbeRo.State.Common;
using UnityEngine;
using UnityEngine.Analytics;


namespace EvbeRo.State
{

    public class AnalyticsController : StateController<AnalyticsController>
    {
        private Analytics.State _state = new Analytics.State();
        /// <summary>
        /// Starts false and is set only by the continuation in Init, once Firebase reports its
        /// dependencies Available; any other status logs an error and leaves every Firebase branch
        /// off for the session.
        /// </summary>
        private bool FirebaseReadyToUse = false;
        public AnalyticsController(GameState owner) : base(owner)
        {
        }
        
        public bool PushEnabled 
        {
            get { return _state.EnablePush; }
            // Applies the flag to PushManager at once, announces it with Notification_Switch and
            // saves the whole game state through the owner, so each toggle is persisted.
            set
            {
                _state.EnablePush = value;
                PushManager.PushNotificationsEnabled = _state.EnablePush;
                EventManager.Fire(new Notification_Switch(value));
                Owner.Save();
            }
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public override void Init()
        {
			Firebase.FirebaseApp.CheckAndFixDependenciesAsync ().ContinueWith (task => {
				// task.Result is read inside the continuation, after the check has finished, so
				// Init itself does not wait for Firebase.
				var dependencyStatus = task.Result;
				if (dependencyStatus == Firebase.DependencyStatus.Available) {
					FirebaseReadyToUse = true;
				} else {
					Debug.LogError(
						string.Format ("Could not resolve all Firebase dependencies: {0}",
							dependencyStatus));
				}
			});
			
			PushManager.PushReceived = PushReceived;
			PushManager.PushOpened = PushOpened;
			PushManager.PushTokenFailed = PushTokenFailed;
			PushManager.PushTokenReceived = PushTokenReceived;
			PushManager.PushNotificationsOptions = 
				DTDNotificationOptions.Badge |
				DTDNotificationOptions.Sound |
				DTDNotificationOptions.Alert |
				DTDNotificationOptions.Provisional;
			
			PushManager.FirebaseSenderId = "YOUR_FIREBASE_SENDER_ID";
			// PushManager starts from whatever _state holds at this point, so a saved choice takes
			// effect only if Load ran before Init.
			PushManager.PushNotificationsEnabled = _state.EnablePush;
			PushManager.CustomSmallIcon = "icon_small";
			PushManager.CustomLargeIcon = "icon_large";
            DevToDev.Analytics.ApplicationVersion = (Application.version);
            
            // An exception from Initialize is logged as a plain message instead of being rethrown,
            // so Init still goes on to the game-start events and the subscriptions.
            try
			{
				DevToDev.Analytics.Initialize("YOUR_DEVTODEV_APP_ID", "YOUR_DEVTODEV_SECRET");
			}
			catch (Exception e)
			{
				Debug.LogFormat ("DevToDev already initialized. {0}", e.Message);
			}

			UnityEngine.Analytics.AnalyticsEvent.GameStart();

            CustomEvent("GameStarted");
			
			EventManager.Subscribe<Window_Show>(this, OnWindowShow);
			EventManager.Subscribe<Window_Hide>(this, OnWindowHide);
			
        }

        /// <summary>
        /// The same price, name and currency code go to DevToDev as a real payment, to Unity as an
        /// IAP transaction with product type "Game", to Facebook as a purchase and to Firebase as
        /// an ecommerce purchase.
        /// </summary>
        public void PaymentEvent(string transactionId, float inAppPrice,  string inAppName, string InAppISOCode)
        {
            DevToDev.Analytics.RealPayment(transactionId, inAppPrice, inAppName, InAppISOCode);
            UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("Game", inAppPrice, inAppName);
            var eventParams = new Dictionary<string, object>
            {
                { "transaction_id", transactionId },
                { "inapp_name", inAppName }
            };
			FB.LogPurchase(inAppPrice, InAppISOCode, eventParams );
			if(FirebaseReadyToUse){
				Firebase.Analytics.FirebaseAnalytics.LogEvent(
					Firebase.Analytics.FirebaseAnalytics.EventEcommercePurchase,
					new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterValue, inAppPrice),
					new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterCurrency, InAppISOCode),
					new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterTransactionId, transactionId));
			}
            // eventParams holds only strings, so CustomEventParams keeps both entries for
            // DevToDev.
            CustomEvent("PaymentEvent", eventParams);
        }

        public void PurchaseEvent(string name)
        {
        }

        /// <summary>
        /// Each service identifies the level by levelId.String(); DevToDev gets an empty
        /// LocationEventParams here, and the result and resource data are attached in
        /// EndProgressionEvent.
        /// </summary>
        public void StartProgressionEvent(LevelId levelId)
        {
            var levelName = levelId.String();
            var progressionEventParams = new LocationEventParams();
            DevToDev.Analytics.StartProgressionEvent(levelName, progressionEventParams);
            UnityEngine.Analytics.AnalyticsEvent.LevelStart(levelName);
            var progressionEventData = new Dictionary<string, object>();
            progressionEventData["level"] = levelName;
			if (FB.IsInitialized) {
				FB.LogAppEvent (
					"level_started",
					0,
					progressionEventData
				);
			}
			if(FirebaseReadyToUse){
				Firebase.Analytics.FirebaseAnalytics.LogEvent(
					Firebase.Analytics.FirebaseAnalytics.EventLevelStart,
					new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterLevelName, levelName)
				);
			}
			
			CustomEvent ("LevelStarted", new Dictionary<string, object> {
				{ "level", levelName }
			});
        }

        public void EndProgressionEvent(LevelId levelId, bool isPassed, int duration, Dictionary<string, int> spent, Dictionary<string, int> earned)
        {
            var levelName = levelId.String();
            var progressionEventParams = new LocationEventParams();
            progressionEventParams.SetSuccessfulCompletion(isPassed);
            progressionEventParams.SetDuration(duration);
            progressionEventParams.SetSpent(spent);
            progressionEventParams.SetEarned(earned);
            DevToDev.Analytics.EndProgressionEvent(levelName, progressionEventParams);
            var progressionEventData = new Dictionary<string, object>();
            // Earned values are copied first and spent values second, so a key present in both
            // keeps the spent amount. For example, earned {"coins": 10} with spent {"coins": 3}
            // yields "coins" = 3 here, while Firebase below keeps both as earned_coins and
            // spent_coins.
            foreach (var key in earned.Keys)
            {
                progressionEventData[key] = earned[key];
            }
            foreach (var key in spent.Keys)
            {
                progressionEventData[key] = spent[key];
            }
            if (isPassed)
            {
                UnityEngine.Analytics.AnalyticsEvent.LevelComplete(levelName, progressionEventData);
            }
            else
            {
                UnityEngine.Analytics.AnalyticsEvent.LevelFail(levelName, progressionEventData);
            }

            // These two keys are added after the Unity call, so Unity receives only the resource
            // counts, while Facebook and the custom event also get the result and the level name.
            progressionEventData["isPassed"] = isPassed;
            progressionEventData["level"] = levelName;

			if (FB.IsInitialized) {
				FB.LogAppEvent( 
					"level_completed",
					valueToSum:0,
					parameters:progressionEventData);
			}
			if (FirebaseReadyToUse) {
				var analyticsParams = new List<Firebase.Analytics.Parameter> ();
				analyticsParams.Add (new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterLevelName, levelName));
				// Firebase receives success as 1 or 0 rather than as a bool.
				analyticsParams.Add (new Firebase.Analytics.Parameter(
						Firebase.Analytics.FirebaseAnalytics.ParameterSuccess, isPassed?1:0));
				
				foreach (var key in earned.Keys)
				{
					analyticsParams.Add (new Firebase.Analytics.Parameter("earned_"+key, earned [key]));
				}
				foreach (var key in spent.Keys)
				{
					analyticsParams.Add (new Firebase.Analytics.Parameter("spent_"+key, spent [key]));
				}
				
				Firebase.Analytics.FirebaseAnalytics.LogEvent (
					Firebase.Analytics.FirebaseAnalytics.EventLevelEnd,
					analyticsParams.ToArray()
				);
			}
			CustomEvent ("LevelCompleted", progressionEventData);
        }

        public void CurencyEvent(int amount, string currencyName, bool isEarned)
        {
           
            // Spending is reported to DevToDev as AccrualType.Purchased, while Unity records it as
            // ItemSpent; both Unity calls use the soft acquisition type and product type "Game".
            DevToDev.Analytics.CurrencyAccrual(amount, currencyName, isEarned ? AccrualType.Earned : AccrualType.Purchased);
            if (isEarned)
            {
                UnityEngine.Analytics.AnalyticsEvent.ItemAcquired(
                    UnityEngine.Analytics.AcquisitionType.Soft,
                    "Game",
                    (float)amount,
                    currencyName);
            }
            else
            {
                UnityEngine.Analytics.AnalyticsEvent.ItemSpent(UnityEngine.Analytics.AcquisitionType.Soft,
                    "Game",
                    (float) amount,
                    currencyName);
            }
            var eventData = new Dictionary<string, object>();
            eventData["purchased_item"] = currencyName;
            if (isEarned)
            {
                // Facebook sums amount through valueToSum; at this point eventData holds only the
                // item name.
                if (FB.IsInitialized) {
                    FB.LogAppEvent( 
                        "fb_mobile_earn_credits",
                        valueToSum:amount,
                        parameters:eventData);
                }
            }
            else
            {
                if (FB.IsInitialized) {
                    FB.LogAppEvent( 
                        "fb_mobile_spent_credits",
                        valueToSum:amount,
                        parameters:eventData);
                }
            }
			if(FirebaseReadyToUse){
                string eventType;
				if (isEarned) {
					eventType = Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency;
				} else {
					eventType = Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency;
				}
                var analyticsParams = new List<Firebase.Analytics.Parameter>();
                analyticsParams.Add(new Firebase.Analytics.Parameter(
                    Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, currencyName));
                analyticsParams.Add(new Firebase.Analytics.Parameter(
                    Firebase.Analytics.FirebaseAnalytics.ParameterValue, amount));
				
                Firebase.Analytics.FirebaseAnalytics.LogEvent (eventType, analyticsParams.ToArray ());
			}
            
            // amount is added after the Facebook calls, so only the custom event carries it as a
            // parameter.
            eventData["amount"] = amount;
            if(isEarned)
                CustomEvent("CurrencyEarned", eventData);
            else    
                CustomEvent("CurrencySpent", eventData);
        }

        /// <summary>
        /// DevToDev gets only the entries CustomEventParams can convert, and Unity gets the
        /// dictionary as it is. Facebook gets the event name with no parameters. Firebase gets
        /// every entry converted with ToString, so a bool such as isPassed arrives as "True" or
        /// "False".
        /// </summary>
        public void CustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            var customEventParams = CustomEventParams(eventData);
            DevToDev.Analytics.CustomEvent(eventName, customEventParams);
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, eventData);
            if (FB.IsInitialized) {
                FB.LogAppEvent (eventName);
            }
			if(FirebaseReadyToUse)
			{
				var analyticsParams = new List<Firebase.Analytics.Parameter> ();
				foreach (var key in eventData.Keys)
				{
					analyticsParams.Add (new Firebase.Analytics.Parameter(key, eventData[key].ToString()));
				}

				Firebase.Analytics.FirebaseAnalytics.LogEvent (
					eventName,
					analyticsParams.ToArray ()
				);
			}
            Debug.LogFormat("Custom event sent {0}", eventName);
        }

        /// <summary>
        /// Same fan-out with no parameters; unlike the other overload, it writes no debug log.
        /// </summary>
        public void CustomEvent(string eventName)
        {
            DevToDev.Analytics.CustomEvent(eventName);
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName);
            if (FB.IsInitialized) {
                FB.LogAppEvent (eventName);
            }
			if(FirebaseReadyToUse)
			{
				Firebase.Analytics.FirebaseAnalytics.LogEvent (eventName);
			}

        }

        public void TutorEvent(int step)
        {
            DevToDev.Analytics.Tutorial(step);
            UnityEngine.Analytics.AnalyticsEvent.TutorialStep(step);
            if (FB.IsInitialized) {
                // Facebook receives the step number as the value to sum of its tutorial-completion
                // event.
                FB.LogAppEvent (
                    "fb_mobile_tutorial_completion",
                    step
                );
            }
			if(FirebaseReadyToUse)
			{
				Firebase.Analytics.FirebaseAnalytics.LogEvent("Tutorial", new Firebase.Analytics.Parameter("step", step));
			}
            CustomEvent("TutorialStepComplete", new Dictionary<string, object>
            {
                {"step", step}
            });
        }

        private CustomEventParams CustomEventParams(Dictionary<string, object> eventData)
        {
            var result = new CustomEventParams();
            foreach (var key in eventData.Keys)
            {
                var val = eventData[key];
                // Matching is on the exact runtime type. Any other type, such as the bool isPassed
                // from EndProgressionEvent, is left out of the DevToDev parameters without an
                // error.
                var type = val.GetType();
                if (type == typeof(string))
                {
                    result.AddParam(key, (string) val);
                }
                else if (type == typeof(int))
                {
                    result.AddParam(key, (int) val);
                }
                else if (type == typeof(float))
                {
                    result.AddParam(key, (float) val);
                }
                else if (type == typeof(long))
                {
                    result.AddParam(key, (long) val);
                }
            }
            
            return result;
        }
		/// <summary>
		/// Subscribed in Init; this handler and OnWindowHide report the window type's name to every
		/// service through CustomEvent.
		/// </summary>
		public void OnWindowShow(Window_Show e){
			CustomEvent ("WindowShow", new Dictionary<string, object> {
				{ "window", e.Window.Type.ToString () }
			});
		}
		public void OnWindowHide(Window_Hide e){
			CustomEvent ("WindowHide", new Dictionary<string, object> {
				{ "window", e.Window.Type.ToString () }
			});
		}
        
        //Push handlers
        
        
        public void PushReceived(IDictionary<string, string> pushAdditionalData)
        {
        }

        public void PushOpened(PushMessage pushMessage, ActionButton actionButton)
        {
        }

        public void PushTokenFailed(string error)
        {
        }

        public void PushTokenReceived(string pushToken)
        {
        }

    }
}

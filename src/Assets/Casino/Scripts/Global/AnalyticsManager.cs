/*
 * Static helpers that send game events to up to three sinks: Firebase Analytics, Facebook app
 * events and Unity Analytics custom events. Firebase calls are made directly and Facebook calls
 * only when FB.IsInitialized is true, so events logged before Facebook setup reach Firebase alone.
 * Each method picks its own sinks. Purchases and bonuses go only to Unity Analytics, logins and ad
 * events go to all three, and the rest go to Firebase and Facebook. AdsManager feeds LogAds with
 * its event and network names.
 */
using Firebase.Analytics;
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Assets.Casino.Scripts.Global
{ 
    public class AnalyticsManager
    {
        /// <summary>
        /// Parameter key naming the ad network. LogAds uses it for both the Firebase and the
        /// Facebook events.
        /// </summary>
        private const string Adnetwork_name = "adnetwork_name";

        //IAP analytics
        public static void LogCompletedPurchase(long chips, string bundleName, string storeType)
        {
            // Sent to Unity Analytics only, with the PPU flag set to true on every purchase.
            Analytics.CustomEvent("CompletedPurchase", new Dictionary<string, object>()
            {
                { "chips", chips },
                { "storeType", storeType },
                { "bundleName", bundleName },
                { "PPU", true },
            });
        }

        //New Level achieved
        public static void LogLevelUp(int level)
        {

            // Every level-up is logged with its level. Reaching exactly level 5 also logs
            // Level5_achieved, to Firebase here and to Facebook below, so level 5 gives two events
            // per sink.
            FirebaseAnalytics.LogEvent(
              FirebaseAnalytics.EventLevelUp,
              new Parameter(
                FirebaseAnalytics.ParameterLevel,
                (long)level));

            //Achieve Game FirstLevel up to 5
            if (level == 5)
            {
                FirebaseAnalytics.LogEvent(
                         "Level5_achieved");
            }
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    AppEventName.AchievedLevel,
                    null,
                    new Dictionary<string, object>() {
                  { AppEventParameterName.Level, level},
                    });

                if (level == 5)
                {
                    FB.LogAppEvent("Level5_achieved");
                }
            }
        }

        /// <summary>
        /// Logs a bare event by name, with no parameters. Facebook receives it only once
        /// initialized.
        /// </summary>
        public static void LogEvent(string name)
        {
            FirebaseAnalytics.LogEvent(name);
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(name);
            }
        }

        //Show offer
        public static void LogPresentOffer(string goodId, string offerType, double goodPrice)
        {

            // goodId fills both the item id and the item name, the quantity is fixed at 1, and the
            // price is sent as a double. The Facebook copy uses its own keys: goodId, offerType
            // and price.
            FirebaseAnalytics.LogEvent(
              FirebaseAnalytics.EventPresentOffer,
              new Parameter(
                FirebaseAnalytics.ParameterQuantity,
                1L),
              new Parameter(
               FirebaseAnalytics.ParameterItemId,
                goodId),
              new Parameter(
               FirebaseAnalytics.ParameterItemName,
                goodId),
              new Parameter(
                FirebaseAnalytics.ParameterItemCategory,
                offerType),
              new Parameter(
                FirebaseAnalytics.ParameterPrice,
                goodPrice)
            );

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                          "present_offer",
                          null,
                          new Dictionary<string, object>() { {"quantity",1},
                        { "goodId",goodId},
                        { "offerType", offerType},
                        { "price", goodPrice} });
            }
        }

        //Select Game serverSide
        public static void LogSelectContent(string gameName)
        {
            // The content type is always "slot", and the game name is sent as the item id.
            FirebaseAnalytics.LogEvent(
              FirebaseAnalytics.EventSelectContent,
              new Parameter(
                FirebaseAnalytics.ParameterContentType,
                "slot"),
              new Parameter(
                FirebaseAnalytics.ParameterItemId,
                gameName)
            );
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    AppEventName.ViewedContent,
                    null,
                    new Dictionary<string, object>() { { "slot", gameName } });
            }
        }
        //Check for login
        public static void LogUnpauseApp()
        {
            // Logged to Firebase as its app_open event, while Facebook receives the custom name
            // unpause_app.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("unpause_app");
            }
        }

        public static void LogLogin(bool isFacebook)
        {
            // The sign-up method is Facebook or Guest in the Unity and Facebook events, and
            // lowercase facebook or guest in the Firebase event.
            Analytics.CustomEvent("Login", new Dictionary<string, object>
            {
                { "loginType", isFacebook ? "Facebook" : "Guest" },
            });
            FirebaseAnalytics.LogEvent(
              FirebaseAnalytics.EventLogin,
              FirebaseAnalytics.UserPropertySignUpMethod,
              isFacebook ? "facebook" : "guest");
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("login", null,
                    new Dictionary<string, object>() { { "sign_up_method", isFacebook?"Facebook":"Guest"} });
            }

        }

        /// <summary>
        /// Sent to Unity Analytics only, with count always 1, so each call counts one bonus of the
        /// given chips.
        /// </summary>
        public static void LogBonus(string bonusType, long chips)
        {
            Analytics.CustomEvent("Bonus", new Dictionary<string, object>()
            {
                { "bonusType", bonusType },
                { "chips", chips },
                { "count", 1 }
            });
        }

        /// <summary>
        /// Logs one ad event under the given type name to Firebase and Facebook, with the network
        /// as adnetwork_name. The Unity Analytics copy goes under a single ADS event that carries
        /// the type but not the network. Example: a shown AppLovin interstitial produces
        /// ad_view_interstitial with adnetwork_name set to applovin.
        /// </summary>
        public static void LogAds(string type,string network_name)
        {
            FirebaseAnalytics.LogEvent(
                type,
                Adnetwork_name,
                network_name
                );

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                type,
                null,
                new Dictionary<string, object>() {
                    { Adnetwork_name,network_name},
                }
                );
            }
            Analytics.CustomEvent("ADS", new Dictionary<string, object>()
            {
                    { "type", type },
                    { "count", 1 }
            });
        }

        //Must spin in a specific game
        public static void LogSlotSpin(string SlotID, long totalBet)
        {
            // Each spin logs two spend_virtual_currency events. Example: a 500-chip bet gives one
            // event with value 500 under the currency chips, and one with value 1 under spin, so
            // summing the spin values counts spins.
            FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventSpendVirtualCurrency,
                new Parameter(
                    FirebaseAnalytics.ParameterItemName,
                    SlotID),
                new Parameter(
                    FirebaseAnalytics.ParameterVirtualCurrencyName,
                    "chips"),
                new Parameter(
                    FirebaseAnalytics.ParameterValue,
                    totalBet)
            );
            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventSpendVirtualCurrency,
                    new Parameter(
                        FirebaseAnalytics.ParameterItemName,
                        SlotID),
                    new Parameter(
                        FirebaseAnalytics.ParameterVirtualCurrencyName,
                        "spin"),
                    new Parameter(
                        FirebaseAnalytics.ParameterValue,
                        1L)
                );
            if (FB.IsInitialized)
            {
                // SpentCredits carries totalBet as the value to sum, and a separate spin event
                // records the spin itself, tagged with the slot ID.
                FB.LogAppEvent(
                    AppEventName.SpentCredits,
                    totalBet,
                    new Dictionary<string, object>() { { "slotID", SlotID } });

                FB.LogAppEvent(
                    "spin",
                    null,
                    new Dictionary<string, object>() { { "slotID", SlotID } });
            }
        }


    }
}

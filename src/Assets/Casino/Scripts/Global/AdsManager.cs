/*
 * Rotates interstitial and rewarded video ads across Chartboost, AppLovin and a third network
 * (AdMob, or Vungle on the Amazon store) from one persistent Unity object, and turns completed
 * rewarded views into chips granted by the server. Start builds two index-keyed tables of show
 * functions and initializes each SDK. ShowInterstitials and ShowRewardedVideo then walk those
 * tables from a saved index and stop at the first network whose show function returns true, so the
 * next call starts on the following network. Each show function either plays a ready ad and logs
 * it through AnalyticsManager.LogAds, or requests a load and returns false. Rewarded completions
 * arrive through SDK callbacks, which call GrantAdsReward and preload another video.
 */
using ChartboostSDK;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Common;
using Firebase.Analytics;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using SimpleJson;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Model;

namespace Assets.Casino.Scripts.Global
{
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Screen keys shared by all three placement maps. The name passed to ShowInterstitials
        /// must equal one of them, or the Chartboost, AppLovin and Vungle show functions fail their
        /// lookup and report no ad.
        /// </summary>
        public static string LaunchScreen = "Home Screen";
        public static string LobbyScreen = "Game Screen";
        public static string LevelUp3 = "LevelUp3";

        /// <summary>
        /// Maps each screen key to a Chartboost location name, which ShowChartboostInterstitials
        /// turns into a CBLocation with locationFromName.
        /// </summary>
        Dictionary<string, string> chartboostPlacementMap = new Dictionary<string, string> {
            { AdsManager.LaunchScreen, "Home Screen" },
            { AdsManager.LobbyScreen, "Game Screen" },
            { AdsManager.LevelUp3, "Level Complete" },
        };

        /// <summary>
        /// Vungle placement IDs per screen. InitializeVungle registers all three values, and
        /// PreloadVungleInterstitials loads each of them.
        /// </summary>
        Dictionary<string, string> vunglePlacementMap = new Dictionary<string, string> {
            { AdsManager.LaunchScreen, "VUNGLE_PLACEMENT_ID_LAUNCH" },
            { AdsManager.LobbyScreen, "VUNGLE_PLACEMENT_ID_LOBBY" },
            { AdsManager.LevelUp3, "VUNGLE_PLACEMENT_ID_LEVELUP" },
        };


        /// <summary>
        /// AppLovin zone IDs per screen. PreloadApplovinInterstitials iterates every entry, so a
        /// screen added here is also preloaded.
        /// </summary>
        Dictionary<string, string> applovinPlacementMap = new Dictionary<string, string> {
            { AdsManager.LaunchScreen, "APPLOVIN_ZONE_ID_LAUNCH" },
            { AdsManager.LobbyScreen, "APPLOVIN_ZONE_ID_LOBBY" },
            { AdsManager.LevelUp3, "APPLOVIN_ZONE_ID_LEVELUP" },
        };
        /// <summary>
        /// Number of networks the rotation cycles through. It also bounds the index modulo, so it
        /// must never exceed the entries in interstitialsDict or rewardsDict, or a lookup throws
        /// KeyNotFoundException.
        /// </summary>
        int initializedAdsCount = 2;

        /// <summary>
        /// Event names passed as the type argument of AnalyticsManager.LogAds. A view event is
        /// logged when an ad is shown, and the completed event when a rewarded callback grants
        /// chips.
        /// </summary>
        public const string InterstitialAdViewEvent = "ad_view_interstitial";
        public const string RewardedAdViewEvent = "ad_view_rewarded";
        public const string RewardedAdViewCompletedEvent = "ad_view_rewarded_completed";
        /// <summary>
        /// Network names logged with each ad event as the adnetwork_name value.
        /// </summary>
        public const string chartboostName="chartboost";
        public const string applovinName = "applovin";
        public const string admobName = "admob";
        public const string vungleName="vungle";

        /// <summary>
        /// Set by Awake, so it holds the most recently awakened AdsManager and is null until some
        /// Awake has run.
        /// </summary>
        public static AdsManager instance;

        public static AdsManager Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Created only by InitializeAdmob, which Start calls only off the Amazon store. On Amazon
        /// both AdMob fields stay null, and any AdMob call on them throws.
        /// </summary>
        public InterstitialAd adMobInterstitialAd;
        public RewardBasedVideoAd adMobRewardBasedVideoAd;
        bool InitializeAds = false;
        /// <summary>
        /// Both tables are keyed 0 to 2 in Start: 0 is Chartboost, 1 is AppLovin, 2 is AdMob or
        /// Vungle. Interstitial functions take the screen key and rewarded functions take nothing.
        /// Both kinds return true only when an ad was shown.
        /// </summary>
        Dictionary<int, Func<string, bool>> interstitialsDict;
        Dictionary<int, Func<bool>> rewardsDict;
        /// <summary>
        /// Index of the network to try first on the next show call. It is kept between calls, so
        /// the network that just showed an ad moves to the back of the rotation.
        /// </summary>
        int interstitialIndex;
        int rewardIndex;

        private void Awake()
        {
            instance = this;
            // Keeps this object, and the SDK event subscriptions made on it, alive across scene
            // loads.
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            // The store type decides slot 2 here and in rewardsDict below, and also which SDK is
            // initialized. The three checks must agree, or a slot calls an SDK that was never
            // initialized.
            interstitialsDict = new Dictionary<int, Func<string, bool>>()
            {
                { 0, ShowChartboostInterstitials },
                { 1, ShowApplovinInterstitials }
            };
            if (AppClient.StoreType != AppClient.amazon)
            {
                interstitialsDict[2] = ShowAdmobInterstitials;
            } else
            {
                interstitialsDict[2] = ShowVungleInterstitials;
            }

            rewardsDict = new Dictionary<int, Func<bool>>()
            {
                { 0, ShowChartboostRewardedAds },
                { 1, ShowApplovinRewardedAds }
            };
            if (AppClient.StoreType != AppClient.amazon)
            {
                rewardsDict[2] = ShowAdmobRewardedAds;
            }
            else
            {
                rewardsDict[2] = ShowVungleRewardedAds;
            }

            InitializeChartboost();
            InitializeApplovin();
            if (AppClient.StoreType != AppClient.amazon)
            {
                InitializeAdmob();
            } else
            {
                InitializeVungle();
            }
            // Raised only after both tables hold a key 2, so the modulo in the show loops never
            // reaches a missing key.
            initializedAdsCount = 3;
        }



        /// <summary>
        /// Registers the three Vungle placements and the event handlers, then starts the SDK. Each
        /// call adds another set of handlers with +=, so a second call duplicates every log and
        /// callback.
        /// </summary>
        public void InitializeVungle()
        {
         
                var appID = "VUNGLE_APP_ID";

                // Only the keys are used. They are copied into placementIDs for Vungle.init, and
                // the false values are not read.
                var placements = new Dictionary<string, bool>()
                {
                    { vunglePlacementMap[AdsManager.LaunchScreen], false },
                    { vunglePlacementMap[AdsManager.LobbyScreen], false },
                    { vunglePlacementMap[AdsManager.LevelUp3], false },
                };

                string[] placementIDs = new string[placements.Keys.Count];
            placements.Keys.CopyTo(placementIDs, 0);

                //Event
                initializeEventHandlers();

             Debug.Log("Android ID:" + appID + " start!");

            // The handlers are attached before init is called, so they are already in place when
            // the SDK raises its events.
            Vungle.init(appID, placementIDs);

        }

         /// <summary>
         /// Subscribes log-only handlers to the Vungle SDK events. Only onInitializeEvent changes
         /// state, by setting vungleAdInited.
         /// </summary>
         void  initializeEventHandlers()
        {
            // Occurs when the SDK starts playing an ad
            Vungle.onAdStartedEvent += (placementID) => {
                Debug.Log("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
            };

            // Occurs when the SDK finishes playing an ad
            Vungle.onAdFinishedEvent += (placementID, args) => {
                Debug.Log("Ad finished - placementID " + placementID + ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView + "");
            };

            // Occurs when an ad's playable state has changed
            Vungle.adPlayableEvent += (placementID, adPlayable) => {
                Debug.Log("Ad's playable state has been changed! placementID " + placementID + ". Now: " + adPlayable);
            };

            // Occurs when there is a log to be printed
            Vungle.onLogEvent += (log) => {
                Debug.Log("Log: " + log + "");
            };

            Vungle.onInitializeEvent += () => {
                vungleAdInited = true;
                Debug.Log("SDK initialized" + "");
            };


        }

        /// <summary>
        /// Becomes true once Vungle raises onInitializeEvent.
        /// </summary>
        bool vungleAdInited = false;


        /// <summary>
        /// Turns on Chartboost auto-caching and routes completed rewarded videos to
        /// didCompleteChartboostRewardedVideo, which grants the chip reward.
        /// </summary>
        public void InitializeChartboost()
        {
            Chartboost.setAutoCacheAds(true);
            Chartboost.setMediation(CBMediation.AdMob, "1.0");
            Chartboost.didCompleteRewardedVideo += didCompleteChartboostRewardedVideo; //updates the hud with the rewards reward!
        }

        /// <summary>
        /// Sets the SDK key and initializes AppLovin. It registers this GameObject's name as the
        /// listener that receives the event strings handled by onAppLovinEventReceived.
        /// </summary>
        public void InitializeApplovin()
        {
            Debug.Log("Applovin is initialized with proper key");
            AppLovin.SetSdkKey("APPLOVIN_SDK_KEY");
            AppLovin.InitializeSdk();
            AppLovin.SetUnityAdListener(this.gameObject.name);
        }


        /// <summary>
        /// The interstitial unit ID is fixed once, when InitializeAdmob constructs the ad. The
        /// rewarded ID below is passed on every LoadAd call instead.
        /// </summary>
        public string GetAdmobAdUnitId()
        {
            return "ADMOB_INTERSTITIAL_AD_UNIT_ID";
        }

        public string GetAdmobRewardedAdUnitId()
        {
            return "ADMOB_REWARDED_AD_UNIT_ID";
        }

        /// <summary>
        /// RewardBasedVideoAd.Instance is a shared singleton, so these handlers attach to the one
        /// rewarded ad object. A repeat call would add another subscription and grant the reward
        /// more than once per view.
        /// </summary>
        public void InitializeAdmob()
        {
            adMobInterstitialAd = new InterstitialAd(GetAdmobAdUnitId());

            adMobRewardBasedVideoAd = RewardBasedVideoAd.Instance;
            adMobRewardBasedVideoAd.OnAdRewarded += HandleAdMobRewardBasedVideoRewarded;
            adMobRewardBasedVideoAd.OnAdStarted += HandleAdMobRewardBasedVideoStarted;
            adMobRewardBasedVideoAd.OnAdOpening += HandleAdMobRewardBasedVideoOpened;
            adMobRewardBasedVideoAd.OnAdLoaded += HandleAdMobRewardBasedVideoLoaded;
            adMobRewardBasedVideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        }

        /// <summary>
        /// Requests loads for each interstitial network in the store's set. All calls share one
        /// try, so an exception from an early network such as Chartboost skips every preload after
        /// it, and the error is only logged.
        /// </summary>
        public void PreloadAds()
        {
            try
            {
                PreloadChartboostInterstitials(); Debug.Log("Start PreloadChartboostInterstitials");
                PreloadApplovinInterstitials(); Debug.Log("Start PreloadApplovinInterstitials");

                if (AppClient.StoreType != AppClient.amazon)
                {
                    PreloadAdmobInterstitials(); Debug.Log("Start PreloadAdmobInterstitials");
                } else
                {
                    PreloadVungleInterstitials();
                }
          
            }
            catch (Exception e)
            {
                Debug.Log("Unable to preload interstitial ads:" + e.Message);
            }
        }

        /// <summary>
        /// Preloads rewarded video for Chartboost and AppLovin, plus AdMob off Amazon. On Amazon no
        /// Vungle rewarded load is requested. As in PreloadAds, one failing call skips the calls
        /// after it.
        /// </summary>
        public void PreloadRewardedAds()
        {
            try
            {
                PreloadChartboostRewardedAds(); PreloadApplovinRewardedAds();
                if (AppClient.StoreType!=AppClient.amazon)
                {
                    PreloadAdmobRewardedAds();
                }
                 
            }
            catch(Exception)
            {
                Debug.Log("Unable to preload reward ads");
            }
           
        }


        public void ShowNonRewardedAds()
        {
        }

        /// <summary>
        /// Tries at most initializedAdsCount networks, starting at interstitialIndex, and advances
        /// the index after every attempt whether it succeeded or not. Example with three networks
        /// and index 0: Chartboost has nothing and returns false, so the index becomes 1. AppLovin
        /// shows, the index becomes 2 and the result is true, so the next call starts with AdMob or
        /// Vungle. If all three fail, the index wraps back to where it began and the result is
        /// false.
        /// </summary>
        public bool ShowInterstitials(string name = null)
        {
            try
            {
                // Players whose spent value is above zero never see interstitials. A missing user
                // throws, and the outer catch returns false.
                if (UserController.Instance.User.player.spent > 0)
                {
                    //By pass due to payment make
                    return false;
                }

                Debug.Log("Show interstitials is clicked");

                // Preloading on every call means a network that declines now has a load in flight
                // for the next call. The show functions below also request a load when they return
                // false.
                try
                {
                    //Preload all the ads  
                    PreloadAds();
                }
                catch
                {
                    Debug.Log("Unable to preload ads");
                }

                //The total number of mediation SDK
                for (int tryRotation = 0; tryRotation < initializedAdsCount; tryRotation++)
                {
                    //Get reference function from dictionary
                    if (interstitialsDict[interstitialIndex](name))
                    {
                        Debug.Log("I am displaying ads from " + interstitialIndex);
                        //Incriment by 1.0
                        interstitialIndex = (interstitialIndex + 1) % initializedAdsCount;
                        return true;// Loop is exit out
                    }
                    else
                    {
                        //Incriment by 1.0
                        interstitialIndex = (interstitialIndex + 1) % initializedAdsCount;
                    }

                }
            }
            catch (Exception)
            {
                Debug.Log("Unable to show interstials");
            }
            // Reached when the player has spent, when every network declined, or when an exception
            // was caught.
            return false;
        }


        /// <summary>
        /// True when at least one rewarded network reports a ready video: AdMob, AppLovin or
        /// Chartboost off Amazon, and only AppLovin or Chartboost on Amazon. The spent check sits
        /// outside the try, so a missing user throws to the caller. SDK errors, such as a null
        /// AdMob field, return false.
        /// </summary>
        public bool CanShowRewardedVideo()
        {
            if (UserController.Instance.User.player.spent > 0)
            {
                //By pass due to payment make
                return false;
            }

            try
            {

                if (AppClient.StoreType != AppClient.amazon)
                {
                    //If One has a rewarded video then it will return true
                    return adMobRewardBasedVideoAd.IsLoaded() || AppLovin.IsIncentInterstitialReady(null) || Chartboost.hasRewardedVideo(CBLocation.Default);
                    
                } else
                {
                    //If One has a rewarded video then it will return true
                    return AppLovin.IsIncentInterstitialReady(null) || Chartboost.hasRewardedVideo(CBLocation.Default);
                }
            }
            catch
            {
                Debug.Log("I have error when verifying if I can show ads");
                return false;
            }
        }

        /// <summary>
        /// Uses the same rotation as ShowInterstitials over rewardsDict, with no spend check of its
        /// own and no return value. It makes at most initializedAdsCount attempts from rewardIndex
        /// and advances the index after each one. On Amazon slot 2 always returns false, so the
        /// rotation passes over it.
        /// </summary>
        public void ShowRewardedVideo()
        {
            CanShowRewardedVideo();

            //The total number of mediation SDK
            for (int tryRotation = 0; tryRotation < initializedAdsCount; tryRotation++)
            {
                //Get reference function from dictionary
                if (rewardsDict[rewardIndex]())
                {
                    Debug.Log("I am displaying ads from " + rewardIndex);
                    //Incriment by 1.0
                    rewardIndex = (rewardIndex + 1) % initializedAdsCount;
                    break; // Loop is exit out
                }
                else
                {
                    //Incriment by 1.0
                    rewardIndex = (rewardIndex + 1) % initializedAdsCount;
                }

            }
        }


        #region Interstitials

        #region AdMob
        /// <summary>
        /// Loads a new interstitial only when none is waiting. The request carries no targeting
        /// options, and an ad that is already loaded is left as is.
        /// </summary>
        public void PreloadAdmobInterstitials()
        {
                if (adMobInterstitialAd.IsLoaded())
                {
               
                }
                else
                {
                    // Create an empty ad request.
                    AdRequest request = new AdRequest.Builder()
                        .Build();
                    // Load the InterstitialAd with the request.
                    adMobInterstitialAd.LoadAd(request);


                }
        }

  


        /// <summary>
        /// Ignores the name argument, because AdMob uses its single interstitial unit for every
        /// screen. When no ad is loaded it starts a load and returns false, so ShowInterstitials
        /// moves on to the next network.
        /// </summary>
        public bool ShowAdmobInterstitials(string name = null)
        {
            Debug.Log("adMobInterstitialAd is initialized:");
            //Will load we do nto have ads waiting
            try
            {
                // A null adMobInterstitialAd, as on the Amazon store, throws here, and the catch
                // returns false.
                if (adMobInterstitialAd.IsLoaded())
                {
                    AnalyticsManager.LogAds(AdsManager.InterstitialAdViewEvent, admobName);
                    adMobInterstitialAd.Show();
                    Debug.Log("admob is played");
                    return true;
                }
                else
                {
                    AdRequest request = new AdRequest.Builder()
                        .Build();
                    // Load the InterstitialAd with the request.
                    adMobInterstitialAd.LoadAd(request);
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Admob Rewarded ads
        /// <summary>
        /// Loads a rewarded video only when none is loaded. The unit ID is passed with each LoadAd,
        /// because the shared RewardBasedVideoAd is not built with a unit.
        /// </summary>
        public void PreloadAdmobRewardedAds()
        {
            Debug.Log("adMobRewardBasedVideoAd is initialized:");
            if (adMobRewardBasedVideoAd.IsLoaded())
            {

               
            }
            else
            {
                Debug.Log("adMobRewardBasedVideoAd is preloading:");
                AdRequest request =
                new AdRequest.Builder()
                    .Build();
                adMobRewardBasedVideoAd.LoadAd(request, GetAdmobRewardedAdUnitId());
            }
           
        }

        /// <summary>
        /// Always returns false, so on the Amazon store ShowRewardedVideo passes over slot 2.
        /// </summary>
        public bool ShowVungleRewardedAds()
        {
            return false;
        }

        /// <summary>
        /// Shows the loaded AdMob rewarded video and returns true; the chips arrive later through
        /// HandleAdMobRewardBasedVideoRewarded. Otherwise it starts a load and returns false.
        /// </summary>
        public bool ShowAdmobRewardedAds()
        {
            try
            {
                Debug.Log("adMobRewardBasedVideoAd is initialized:");
                if (adMobRewardBasedVideoAd.IsLoaded())
                {
                    AnalyticsManager.LogAds(AdsManager.RewardedAdViewEvent, admobName);
                    adMobRewardBasedVideoAd.Show();
                    return true;
                }
                else
                {
                    AdRequest request =
                    new AdRequest.Builder()
                        .Build();
                    adMobRewardBasedVideoAd.LoadAd(request, GetAdmobRewardedAdUnitId());
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Applovin
        /// <summary>
        /// Checks every zone in applovinPlacementMap and preloads each one that has nothing cached,
        /// so all three screens are requested together.
        /// </summary>
        public void PreloadApplovinInterstitials()
        {
            foreach(var applovinPlacement in applovinPlacementMap)
            {
                if (AppLovin.HasPreloadedInterstitial(applovinPlacement.Value))
                {

                }
                else
                {
                    AppLovin.PreloadInterstitial(applovinPlacement.Value);
                }
            }
        }

        /// <summary>
        /// Looks up the AppLovin zone for the screen key, and a null or unknown name throws so the
        /// catch returns false. With an ad ready for that zone it logs and shows the ad. Otherwise
        /// it preloads that zone and declines.
        /// </summary>
        public bool ShowApplovinInterstitials(string name = null)
        {
            try
            {
                var PlacementID = applovinPlacementMap[name];

                 Debug.Log("Applovin is initialized:");
                //Will load we do nto have ads waiting
                if (AppLovin.HasPreloadedInterstitial(PlacementID))
                {
                    Debug.Log("Interstitial is ready");
                    AnalyticsManager.LogAds(AdsManager.InterstitialAdViewEvent, applovinName);
                    AppLovin.ShowInterstitialForZoneId(PlacementID);
                    Debug.Log("applovin is played");
                    return true;
                }
                else
                {
                    Debug.Log("Interstitial is preloading...");
                    AppLovin.PreloadInterstitial(PlacementID);
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewarded AppLovin ads pass null as the zone, both for the readiness check and for the
        /// load. ShowApplovinRewardedAds and CanShowRewardedVideo pass null in the same way.
        /// </summary>
        public void PreloadApplovinRewardedAds()
        {
            if (AppLovin.IsIncentInterstitialReady(null))
            {
                Debug.Log("Reward ads is ready");
            }
            else
            {
                Debug.Log("Reward ads is not ready");
                AppLovin.LoadRewardedInterstitial(null);
            }
        }

        /// <summary>
        /// Shows a ready AppLovin rewarded video and returns true. Chips are granted later, when
        /// onAppLovinEventReceived sees REWARDAPPROVEDINFO. If nothing is ready it starts a load
        /// and returns false.
        /// </summary>
        public bool ShowApplovinRewardedAds()
        {
            try
            {
                if (AppLovin.IsIncentInterstitialReady(null))
                {
                    Debug.Log("Applovin Reward ads is ready");
                    AnalyticsManager.LogAds(AdsManager.RewardedAdViewEvent, applovinName);
                    AppLovin.ShowRewardedInterstitial();
                    return true;
                }
                else
                {
                    Debug.Log("Applovin Reward ads is not ready");
                    AppLovin.LoadRewardedInterstitial(null);
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Chartboost
        /// <summary>
        /// Caches each of the three fixed Chartboost interstitial locations that has nothing
        /// cached.
        /// </summary>
        public void PreloadChartboostInterstitials()
        {
            if (Chartboost.hasInterstitial(CBLocation.HomeScreen) == false)
            {
                Chartboost.cacheInterstitial(CBLocation.HomeScreen);
            }
            if (Chartboost.hasInterstitial(CBLocation.GameScreen) == false)
            {
                Chartboost.cacheInterstitial(CBLocation.GameScreen);
            }
            if (Chartboost.hasInterstitial(CBLocation.LevelComplete) == false)
            {
                Chartboost.cacheInterstitial(CBLocation.LevelComplete);
            }
        }

        /// <summary>
        /// Returns true only after showInterstitial has been called for a location with a cached
        /// ad. Otherwise it caches that location and declines.
        /// </summary>
        public bool ShowChartboostInterstitials(string name = null)
        {
            try
            {
                Debug.Log("Name location is:" + name);
                // Chartboost resolves the location by the screen's name in chartboostPlacementMap
                // (LevelUp3 is "Level Complete"). An unknown or null name throws, and the catch
                // returns false.
                CBLocation location = CBLocation.locationFromName(chartboostPlacementMap[name]);
                
                //Will load we do nto have ads waiting
                if (Chartboost.hasInterstitial(location) ==false )
                {
                    Chartboost.cacheInterstitial(location);
                    return false;
                }
                else
                {
                    Chartboost.showInterstitial(location);
                    AnalyticsManager.LogAds(AdsManager.InterstitialAdViewEvent, chartboostName);
                    Debug.Log("chartboost is played");
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewarded Chartboost videos use only CBLocation.Default, the same location that
        /// ShowChartboostRewardedAds and CanShowRewardedVideo check.
        /// </summary>
        public void PreloadChartboostRewardedAds()
        {

            //If it has a video preloaded 

            if (Chartboost.hasRewardedVideo(CBLocation.Default)==false)
            {
                Chartboost.cacheRewardedVideo(CBLocation.Default);
            }
        }

        /// <summary>
        /// Shows the cached Chartboost rewarded video and returns true; chips come later through
        /// didCompleteChartboostRewardedVideo. With nothing cached it starts caching and returns
        /// false.
        /// </summary>
        public bool ShowChartboostRewardedAds()
        {

            try
            {
                Debug.Log("ShowChartboostRewardedAds:" + Chartboost.hasRewardedVideo(CBLocation.Default));

                //If it has a video preloaded 
                if (Chartboost.hasRewardedVideo(CBLocation.Default) == false)
                {
                    Chartboost.cacheRewardedVideo(CBLocation.Default);

                    return false;
                }
                else
                {
                    AnalyticsManager.LogAds(AdsManager.RewardedAdViewEvent, chartboostName);
                    Chartboost.showRewardedVideo(CBLocation.Default);
                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        #endregion


        /// <summary>
        /// Chartboost completion callback. It logs the completed view, asks the server to grant
        /// chips, then preloads rewarded video on every network, not only Chartboost. The location
        /// and reward arguments are not used, because the chip amount comes from the server reply
        /// in GrantAdsReward.
        /// </summary>
        void didCompleteChartboostRewardedVideo(CBLocation location, int reward)
        {

            Debug.Log("didCompleteChartboostRewardedVideo");

            AnalyticsManager.LogAds(AdsManager.RewardedAdViewCompletedEvent, chartboostName);

            GrantAdsReward();
            PreloadRewardedAds();
        }
        #endregion



        /// <summary>
        /// Handles AppLovin event strings in two independent chains, so one string can match one
        /// interstitial branch and one rewarded branch. Matching is by substring, except
        /// LOADINTERFAILED, which must match exactly. REWARDAPPROVEDINFO grants chips, logs the
        /// completion and preloads another rewarded video. HIDDENINTER and HIDDENREWARDED request
        /// the next ad as soon as the current one closes.
        /// </summary>
        void onAppLovinEventReceived(string ev)
        {
            if (ev.Contains("DISPLAYEDINTER"))
            {
                AddLog("AppLovin Shown");
            }
            else if (ev.Contains("HIDDENINTER"))
            {
                // Requests a load with a null zone rather than any zone from applovinPlacementMap.
                // Those zones are reloaded through PreloadAds and ShowApplovinInterstitials.
                AppLovin.PreloadInterstitial(null);
            }
            else if (ev.Contains("LOADEDINTER"))
            {
                AddLog("AppLovin interstitial ad was successfully loaded");
            }
            else if (string.Equals(ev, "LOADINTERFAILED"))
            {
                AddLog("AppLovin interstitial ad failed to load.");
            }

            if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                AddLog("didCompleteRewardedVideo");

                //Add Rewards

                GrantAdsReward();
                AnalyticsManager.LogAds(AdsManager.RewardedAdViewCompletedEvent, applovinName);
                PreloadApplovinRewardedAds();
            }
            else if (ev.Contains("LOADEDREWARDED"))
            {
                AddLog("AppLovin didCacheRewardedVideo: ");
            }
            else if (ev.Contains("LOADREWARDEDFAILED"))
            {
                AddLog("AppLovin didFailToLoadRewardedVideo");
            }
            else if (ev.Contains("HIDDENREWARDED"))
            {
                AppLovin.LoadRewardedInterstitial(null);
            }
        }

        /// <summary>
        /// AdMob rewarded events other than OnAdRewarded only write to the log.
        /// </summary>
        void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args)
        {
            Debug.Log("Admob ads HandleRewardBasedVideoFailedToLoad");
        }

        void HandleAdMobRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            Debug.Log("Admob ads HandleAdMobRewardBasedVideoLoaded");
        }

        /// <summary>
        /// Grants chips through the server, logs the completion, then preloads the next video on
        /// the shared RewardBasedVideoAd. The amount in the Reward argument is not used.
        /// </summary>
        void HandleAdMobRewardBasedVideoRewarded(object sender, Reward args)
        {
            Debug.Log("Admob ads reward was triggered");
            GrantAdsReward();

            AnalyticsManager.LogAds(AdsManager.RewardedAdViewCompletedEvent, admobName);


            PreloadAdmobRewardedAds();
        }

        void HandleAdMobRewardBasedVideoStarted(object sender, EventArgs args)
        {
            Debug.Log("Admob ads reward was started");
        }

        void HandleAdMobRewardBasedVideoOpened(object sender, EventArgs args)
        {
            Debug.Log("Admob ads reward was opened");
        }

        void AddLog(string text)
        {
            Debug.Log(text);
        }
        

        /// <summary>
        /// Sends an empty request to the ads-award route, and the server decides the chips. The
        /// reply is read as an HourlyAward: its awardChips are shown in a popup, and its user
        /// replaces the local user. The chip counter is then set from that refreshed user, which is
        /// why UpdateUser must run first.
        /// </summary>
        public void GrantAdsReward()
        {
            PomeloConnector.Instance.Execute(AppClient.GetUserAdsAwardRoute, new JsonObject(), (data) =>
            {
                var reward = JsonHelper.DeserializeObject<HourlyAward>(data);

                PlayerDataManager.Instance.DisplayPurchasePopup(reward.awardChips, 2f);

                UserController.Instance.UpdateUser(reward.user);

                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 2f, true);

            });
        }

        #region Vungle adds
        /// <summary>
        /// Requests a load for all three Vungle placements on every call, without first checking
        /// whether an ad is already available.
        /// </summary>
        public void PreloadVungleInterstitials()
        {
            Vungle.loadAd(vunglePlacementMap[AdsManager.LaunchScreen]);
            Vungle.loadAd(vunglePlacementMap[AdsManager.LobbyScreen]);
            Vungle.loadAd(vunglePlacementMap[AdsManager.LevelUp3]);
        }

        /// <summary>
        /// Follows the AppLovin pattern. A null or unknown name throws and returns false, and an
        /// unavailable placement triggers loadAd and declines. An available placement plays, and
        /// then the view is logged.
        /// </summary>
        public bool ShowVungleInterstitials(string name = null)
        {
            try
            {
                Debug.Log("Showing vungle ads:"+name);

                var placement = vunglePlacementMap[name];

                if (Vungle.isAdvertAvailable(placement) == false)
                {
                    Debug.Log("Showing vungle ads:Not ready. Tring to download");
                    Vungle.loadAd(placement);
                    return false;
                }
                else
                {
                    Vungle.playAd(placement);
                    AnalyticsManager.LogAds(AdsManager.InterstitialAdViewEvent, vungleName);
                    Debug.Log("Vungle is played");
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}

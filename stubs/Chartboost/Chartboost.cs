// Stand-in for the Chartboost SDK (ChartboostSDK): no network; an ad is cached at once per location, a shown one is used up (and cached again when auto-caching is on), and a rewarded video completes after its length in engine time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    /// <summary>A named place in the game where an ad may show.</summary>
    public class CBLocation
    {
        private static readonly Dictionary<string, CBLocation> named = new Dictionary<string, CBLocation>();
        private readonly string name;

        private CBLocation(string name) { this.name = name; named[name] = this; }
        public override string ToString() { return name; }

        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
        public static readonly CBLocation GameScreen = new CBLocation("Game Screen");
        public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");

        /// <summary>The location of that name; a name not known yet makes a new location, no name is Default.</summary>
        public static CBLocation locationFromName(string name)
        {
            if (name == null) return Default;
            return named.TryGetValue(name, out CBLocation location) ? location : new CBLocation(name);
        }
    }

    public class CBMediation
    {
        private readonly string name;
        private CBMediation(string name) { this.name = name; }
        public override string ToString() { return name; }
        public static readonly CBMediation AdMob = new CBMediation("AdMob");
    }

    public static class Chartboost
    {
        /// <summary>How long a video plays, in engine seconds, before it completes.</summary>
        public const float VideoSeconds = 10f;

        private static readonly HashSet<string> interstitials = new HashSet<string>();
        private static readonly HashSet<string> videos = new HashSet<string>();
        private static bool autoCache;

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        static Chartboost()
        {
            Engine.Resetting += () => { interstitials.Clear(); videos.Clear(); autoCache = false; didCompleteRewardedVideo = null; };
        }

        public static void setAutoCacheAds(bool autoCacheAds) { autoCache = autoCacheAds; }
        public static void setMediation(CBMediation mediator, string version) { }

        public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location.ToString()); }
        public static void cacheInterstitial(CBLocation location) { interstitials.Add(location.ToString()); }

        public static void showInterstitial(CBLocation location)
        {
            if (interstitials.Remove(location.ToString()) && autoCache) interstitials.Add(location.ToString());
        }

        public static bool hasRewardedVideo(CBLocation location) { return videos.Contains(location.ToString()); }
        public static void cacheRewardedVideo(CBLocation location) { videos.Add(location.ToString()); }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!videos.Remove(location.ToString())) return;
            Engine.After(VideoSeconds, () =>
            {
                didCompleteRewardedVideo?.Invoke(location, 1);
                if (autoCache) videos.Add(location.ToString());
            });
        }
    }
}

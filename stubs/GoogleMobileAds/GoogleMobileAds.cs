// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no network; an ad loads at once, a shown one is used up, and a rewarded video rewards when it has played for its length in engine time.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>What a watched video gives, as the ad unit is set up.</summary>
    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId) { }

        public bool IsLoaded() { return loaded; }
        public void LoadAd(AdRequest request) { loaded = true; }
        /// <summary>Shows the loaded ad; once shown it is gone until the next load.</summary>
        public void Show() { loaded = false; }
    }

    /// <summary>The one rewarded video of the app; a new start of the game gets a new one.</summary>
    public class RewardBasedVideoAd
    {
        /// <summary>How long a video plays, in engine seconds, before it rewards and closes.</summary>
        public const float VideoSeconds = 10f;

        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        static RewardBasedVideoAd() { Engine.Resetting += () => Instance = new RewardBasedVideoAd(); }

        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public bool IsLoaded() { return loaded; }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Engine.After(VideoSeconds, () => OnAdRewarded?.Invoke(this, new Reward()));
        }
    }
}

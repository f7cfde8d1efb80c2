// Stand-in for the AppLovin SDK (AppLovin): no network; an ad loads at once, and what happens to it is sent as an event string to the listener object's onAppLovinEventReceived, as the SDK does by message.
using UnityEngine;
using System.Collections.Generic;

public static class AppLovin
{
    /// <summary>How long an ad stays on screen, in engine seconds, before it is hidden.</summary>
    public const float ShowSeconds = 5f;
    /// <summary>How long a rewarded video plays, in engine seconds, before its reward is approved.</summary>
    public const float VideoSeconds = 10f;

    private static readonly HashSet<string> zones = new HashSet<string>();
    private static bool rewardedReady;
    private static string listener;

    static AppLovin()
    {
        Engine.Resetting += () => { zones.Clear(); rewardedReady = false; listener = null; };
    }

    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { }
    /// <summary>Names the object whose onAppLovinEventReceived gets the events.</summary>
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

    public static bool HasPreloadedInterstitial(string zoneId) { return zones.Contains(zoneId ?? string.Empty); }

    public static void PreloadInterstitial(string zoneId)
    {
        zones.Add(zoneId ?? string.Empty);
        Send("LOADEDINTER");
    }

    public static void ShowInterstitialForZoneId(string zoneId)
    {
        if (!zones.Remove(zoneId ?? string.Empty)) return;
        Send("DISPLAYEDINTER");
        Engine.After(ShowSeconds, () => Send("HIDDENINTER"));
    }

    public static bool IsIncentInterstitialReady(string zoneId) { return rewardedReady; }

    public static void LoadRewardedInterstitial(string zoneId)
    {
        rewardedReady = true;
        Send("LOADEDREWARDED");
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady) return;
        rewardedReady = false;
        Engine.After(VideoSeconds, () =>
        {
            Send("REWARDAPPROVEDINFO");
            Send("HIDDENREWARDED");
        });
    }

    private static void Send(string ev)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
    }
}

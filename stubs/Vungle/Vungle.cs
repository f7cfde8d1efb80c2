// Stand-in for the Vungle SDK (Vungle): no network; init reports on the next frame, an ad loads at once per placement, and a played one finishes, completely viewed, after its length in engine time.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    /// <summary>How long an ad plays, in engine seconds, before it finishes.</summary>
    public const float ShowSeconds = 5f;

    private static readonly HashSet<string> available = new HashSet<string>();

    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onLogEvent;
    public static event Action onInitializeEvent;

    static Vungle()
    {
        Engine.Resetting += () =>
        {
            available.Clear();
            onAdStartedEvent = null; onAdFinishedEvent = null; adPlayableEvent = null; onLogEvent = null; onInitializeEvent = null;
        };
    }

    public static void init(string appId, string[] placements)
    {
        Engine.After(0f, () => onInitializeEvent?.Invoke());
    }

    public static bool isAdvertAvailable(string placementId) { return available.Contains(placementId); }

    public static void loadAd(string placementId)
    {
        if (available.Add(placementId)) adPlayableEvent?.Invoke(placementId, true);
    }

    public static void playAd(string placementId)
    {
        if (!available.Remove(placementId)) return;
        adPlayableEvent?.Invoke(placementId, false);
        onAdStartedEvent?.Invoke(placementId);
        Engine.After(ShowSeconds, () => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true }));
    }
}

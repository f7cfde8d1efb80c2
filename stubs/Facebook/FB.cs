// Stand-in for the Facebook SDK (Facebook.Unity): no network; app events are kept in a list once the SDK is initialized.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>A new start of the game has the SDK uninitialized until FB.Init is called again.</summary>
        static FB() { UnityEngine.Engine.Resetting += () => IsInitialized = false; }
        /// <summary>The events logged, newest last: name and parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void Init(Action onInitComplete = null) { IsInitialized = true; onInitComplete?.Invoke(); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized) throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, parameters ?? new Dictionary<string, object>()));
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            callback?.Invoke(new ShareResult());
        }
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public interface IResult { }
    public interface IShareResult : IResult { }
    internal class ShareResult : IShareResult { }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string SpentCredits = "fb_mobile_spent_credits";
        public const string ViewedContent = "fb_mobile_content_view";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
    }
}

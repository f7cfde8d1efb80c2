// Stand-in for the OneSignal push SDK and the local-notification plug-in: no notifications arrive here.
public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public static OSInFocusDisplayOption inFocusDisplayType;

    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }
        /// <summary>
        /// Only stores the builder; the OneSignal SDK starts and registers here, so no notification
        /// ever opens.
        /// </summary>
        public void EndInit() { builder = this; }
    }

    internal static UnityBuilder builder;
    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) { return new UnityBuilder { appID = appID }; }
}

public class OSNotificationOpenedResult { }

public static class LocalNotification
{
    public static void ClearNotifications() { }
}

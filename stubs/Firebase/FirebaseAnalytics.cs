// Stand-in for Firebase Analytics (Firebase.Analytics): no network; logged events are kept in a list.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public object Value { get; }
        /// <summary>
        /// The name argument is dropped, so a logged Parameter keeps only its value and events
        /// cannot be checked by parameter name; Firebase's Parameter carries the name along with
        /// the value.
        /// </summary>
        public Parameter(string name, string value) { Value = value; }
        public Parameter(string name, long value) { Value = value; }
        public Parameter(string name, double value) { Value = value; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>The events logged, newest last.</summary>
        public static readonly List<KeyValuePair<string, Parameter[]>> LoggedEvents = new List<KeyValuePair<string, Parameter[]>>();

        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, double parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, params Parameter[] parameters) { LoggedEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters)); }

        public const string EventAppOpen = "app_open";
        public const string EventLevelUp = "level_up";
        public const string EventLogin = "login";
        public const string EventPresentOffer = "present_offer";
        public const string EventSelectContent = "select_content";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string ParameterPrice = "price";
        public const string ParameterQuantity = "quantity";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";
        public const string UserPropertySignUpMethod = "sign_up_method";
    }
}

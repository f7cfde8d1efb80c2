/*
 * Reads typed values out of SimpleJson object trees by dotted route, and wraps Newtonsoft
 * serialization so that failures return empty or default results instead of throwing.
 * GetPrefixAndKey splits a route such as "data.user.coins" into a parent path and a final key.
 * JsonValue walks the parent path object by object, GetObj fetches the key from the object
 * reached, and GetValue converts that raw value to the requested type. Logger is a thin
 * pass-through to Unity's Debug.Log.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    public class Logger
    {
        public static void LogInfo(String info)
        {
            Debug.Log(info);
        } 
    }

    public class JsonHelper {
        #region Internal

        /// <summary>
        /// Splits on dots and rejoins all but the last segment as the prefix: "a.b.c" gives prefix
        /// "a.b" and key "c", while "code" gives an empty prefix and key "code". An empty route
        /// would yield an empty key, so callers check for that first.
        /// </summary>
        private static void GetPrefixAndKey(string route, out string prefix, out string key)
        {
            prefix = string.Empty;
            key = string.Empty;

            var segments = route.Split('.');
            var count = segments.Count();
            for (var i = 0; i < count - 1; i++ )
            {
                if (i == 0)
                {
                    prefix += segments[i];
                }
                else
                {
                    prefix = prefix + "." + segments[i];
                }
            }

            key = segments[count - 1];
        }

        private static object GetObj(JsonObject jsonObj, string route)
        {
            if (jsonObj == null || string.IsNullOrEmpty(route))
            {
                return null;
            }

            var prefix = string.Empty;
            var key = string.Empty;

            GetPrefixAndKey(route, out prefix, out key);

            JsonObject resultObj = null;

            if (string.IsNullOrEmpty(prefix))
            {
                resultObj = jsonObj;
            }
            else
            {
                JsonValue(jsonObj, prefix, out resultObj);
            }

            // Covers a missing parent path as well as a parent that holds JSON null.
            if (resultObj == null)
            {
                return null;
            }

            object value;
            // A missing key and a key holding JSON null both give null here, so callers cannot
            // tell them apart.
            resultObj.TryGetValue(key, out value);


            return value;
        }

        private static bool JsonValue(JsonObject jsonObj, string route, out JsonObject value)
        {
            value = null;

            if (jsonObj == null || string.IsNullOrEmpty(route)) {
                return false;
            }
                
            var segments = route.Split('.');
            var count = segments.Count();
            try
            {
                var currentObj = jsonObj;
                for (var i = 0; i < count; i++ )
                {
                    object child;
                    var isExist = currentObj.TryGetValue(segments[i], out child);
                    if (!isExist)
                    {
                        return false;
                    }

                    // A child that is an array or a scalar makes this cast throw. A null child
                    // makes the next TryGetValue throw. Both cases land in the catch and return
                    // false.
                    currentObj = (JsonObject) child;
                }

                value = currentObj;
                return true;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
        }
        #endregion

        #region Public
        public static DateTime ConvertJsonStringToDateTime(string dateTimeString)
        {
            DateTime dateValue = DateTime.UtcNow;
            // Expects yyyy-MM-ddTHH:mm:ss with up to three fraction digits and a trailing Z, read
            // as UTC whatever the device's time zone. A string that does not parse gives the
            // current time.
            bool isValid = DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd\\THH:mm:ss.FFF\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dateValue);
            return isValid ? dateValue.ToUniversalTime() : DateTime.UtcNow;
        }

        public static bool GetValue<T>(JsonObject jsonObj, string route, out T value, T defaultValue)
        {
            // value is set to the default first, so every early false return leaves it there. The
            // DateTime, int and long branches below overwrite it even when parsing fails.
            value = defaultValue;

            try
            {
                var success = false;

                var valueObj = GetObj(jsonObj, route);
                if (valueObj == null)
                {
                    return success;
                }

                if (typeof (T) == typeof (DateTime))
                {
                    DateTime dateValue = DateTime.UtcNow;
                    // On a failed parse, the converted failure result is stored in value, not
                    // defaultValue.
                    success = DateTime.TryParseExact(valueObj.ToString(), "yyyy-MM-dd\\THH:mm:ss.FFF\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dateValue);
                    dateValue = dateValue.ToUniversalTime();
                    value = (T) (object) dateValue;

                    return success;
                }

                if (typeof (T) == typeof (int))
                {
                    var intValue = -1;
                    // Parses the value's text, so both the string "42" and the number 42 succeed.
                    // Text like "4.5" fails, and value becomes 0.
                    success = int.TryParse(valueObj.ToString(), out intValue);
                    value = (T) (object) intValue;

                    return success;
                }

                if (typeof(T) == typeof(long))
                {
                    var longValue = -1L;
                    success = long.TryParse(valueObj.ToString(), out longValue);
                    value = (T)(object)longValue;

                    return success;
                }

                if (typeof (T) == typeof (bool))
                {
                    // Only a real JSON boolean counts. The string "true" fails, and value keeps
                    // the default.
                    if (valueObj is bool)
                    {
                        success = true;
                        value = (T)valueObj;

                        return success;
                    }

                    return success;
                }

                if (typeof (T) == typeof (string))
                {
                    // Any non-null value succeeds, including numbers and nested objects, through
                    // its ToString.
                    success = true;
                    value = (T) (object) valueObj.ToString();

                    return success;
                }

                if (typeof (T) == typeof (JsonObject))
                {
                    if (valueObj is JsonObject)
                    {
                        success = true;
                        value = (T) valueObj;

                        return success;
                    }

                    return success;
                }

                if (typeof (T) == typeof (JsonArray))
                {
                    if (valueObj is JsonArray)
                    {
                        success = true;
                        value = (T) valueObj;

                        return success;
                    }

                    return success;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Failed to parse json value:" + e);

                return false;
            }

            // Any other T, such as double, returns false with value still at the default.
            return false;
        }

        public static string SerializeObject(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to serialize object:" + e);

                // Failure is logged and signalled only by the empty string.
                return string.Empty;
            }
        }

        public static T DeserializeObject<T>(string serialized)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(serialized);
            }
            catch (Exception)
            {
                // Nothing is logged here. For a reference-type T, bad input yields null.
                return default(T);
            }
        }

        /// <summary>
        /// SimpleJson Deserialize
        /// </summary>
        public static T DeserializeObject<T>(object obj)
        {
            try
            {
                // Anything that is not a JsonObject fails this cast and falls to the catch.
                // Otherwise the object is re-serialized to text with SimpleJson and parsed again
                // by Newtonsoft, and the text is logged on every call.
                var jsonObj = (JsonObject)obj;
                var jsonString = SimpleJson.SimpleJson.SerializeObject(jsonObj);
                Debug.Log(jsonString);

                return DeserializeObject<T>(jsonString);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to deserialize object:" + e);

                return default(T);
            }
        }
        #endregion
    }
}

/*
 * Classifies server replies by the integer code field of a SimpleJson object: 200 means success,
 * 500 is the fatal fallback, and the LogicErrorCode values mark expected business errors. Reading
 * always goes through JsonHelper.GetValue. GetCode turns an unreadable code into 500, so
 * IsLogicalError never counts a malformed reply as a logic error.
 */
using System;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    public class Code
    {
        // For those errors that StackTrace gets empty and reply code as 500

        public enum FatalErrorCode
        {
            FAIL = 500
        }

        public enum SuccessCode
        {
            OK = 200
        }

        public enum LogicErrorCode
        {
            FA_TOKEN_INVALID = 1001,

            T_ALREADY_ATTEND = 10000,
            T_NONE_ATTENDED = 10001,
            T_NOT_ALLOWED = 10002,
            T_RESULT_NOT_READY = 10003,
            T_CURRENT_RANK_NOT_FOUND = 10004,
            T_CROSS_SERVER = 10009,

            // purchase error
            INITIAL_PURCHASE_NOT_EXIST = 6001,
            UNABLE_TO_VALIDATE_PURCHASE = 6002,
            TRANSACTION_EXIST = 6003,
            UNABLE_TO_MAP_ECONOMY_FROM_PURCHASE = 6004,
            PURCHASE_ERROR = 6005
        }

        public static bool IsEqual(JsonObject obj, string key, int serverCode)
        {
            int code = -1;
            // If the key is missing, code stays -1. If the key exists but does not parse as an
            // int, GetValue leaves 0 instead, so IsEqual(obj, 0) is true for {"code":"x"}.
            JsonHelper.GetValue(obj, key, out code, code);

            return code == serverCode;
        }

        public static bool IsEqual(JsonObject obj, int serverCode)
        {
            return IsEqual(obj, "code", serverCode);
        }

        public static int GetCode(JsonObject jsonObj)
        {
            var code = (int) Code.FatalErrorCode.FAIL;
            // A missing, null or non-numeric code stays the fatal one.
            if (!JsonHelper.GetValue(jsonObj, "code", out code, code))
            {
                // Required because a failed int parse writes 0 into code rather than keeping the
                // default that was passed in.
                code = (int) Code.FatalErrorCode.FAIL;
            }

            return code;
        }

        public static bool IsOK(JsonObject jsonObj)
        {
            return IsEqual(jsonObj, "code", (int)SuccessCode.OK);
        }

        public static bool IsLogicalError(JsonObject jsonObj)
        {
            // Linear scan over every enum value. For example, code 6003 returns true, while 200 or
            // the fallback 500 returns false.
            Code.LogicErrorCode[] values = (Code.LogicErrorCode[])System.Enum.GetValues(typeof(Code.LogicErrorCode));
            var errorCode = GetCode(jsonObj);
            for (var i = 0; i < values.Length; ++i)
            {
                if (errorCode == (int)(values[i]))
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}

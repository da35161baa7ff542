using System.Collections.Generic;
using UnityEngine;

namespace Hope.Common.Code
{
    public static class GameUtils
    {
        /// <summary>
        /// True only when the key is there and its value is a T; otherwise value is default(T).
        /// </summary>
        public static bool TryReadDic<T>(Dictionary<byte, object> dic, byte key, out T value)
        {
            if (dic != null && dic.TryGetValue(key, out object o) && o is T t)
            {
                value = t;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>Seconds as "mm:ss", or "hh:mm:ss" from one hour up.</summary>
        public static string SecondFormat(int seconds)
        {
            int hours = seconds / 3600;
            int minutes = seconds % 3600 / 60;
            return hours > 0 ? string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds % 60)
                : string.Format("{0:00}:{1:00}", minutes, seconds % 60);
        }
    }

    public static class GameLog
    {
        public static void Info(string format, params object[] args)
        {
            Debug.LogFormat(format, args);
        }
    }
}

/*
 * Turns millisecond Unix timestamps into local DateTime values and formats them as date-time, date
 * or Chinese-style date strings.
 */
using System;

namespace HisAgent.Utility
{
    public class DateUtils
    {
        public static string convertTimestampToString(long timestamp)
        {
            DateTime dt = GetDateTime(timestamp);
            return dt.ToString("yyyy-MM-dd HH:mm");
        }
        public static string convertTimestampToDateString(long timestamp)
        {
            DateTime dt = GetDateTime(timestamp);
            return dt.ToString("yyyy-MM-dd");
        }
        public static  string convertTimestampToDateStringChs(long timestamp)
        {
            DateTime dt = GetDateTime(timestamp);
            return dt.ToString("yyyy年MM月dd号");
        }

        public static DateTime GetDateTime(long timestamp)
        {

            // The epoch is moved into the machine's local zone, so every formatted string shows
            // local time.
            DateTime origin = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // The timestamp is in milliseconds and one millisecond is 10000 ticks; 86400000
            // becomes 864000000000 ticks, exactly one day after the epoch.
            TimeSpan toNow = new TimeSpan(timestamp * 10000);
            return origin.Add(toNow);

        }

        public static string GetNowStr()
        {
            DateTime now = DateTime.Now;
            return now.ToString("yyyy-MM-dd HH:mm");
        }
    }
}

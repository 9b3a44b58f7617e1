/*
 * Formats a DateTime as the culture's long date, adding the short time unless the time is exactly
 * midnight (milliseconds are ignored).
 */
using System;

namespace PeldaRen.Utilities.Shared
{
    public static class DateTimeUtility
    {
        #region Methods

        public static string ToLongString(this DateTime dateTime)
        {
            if (dateTime.Hour == 0 && dateTime.Minute == 0 && dateTime.Second == 0)
                return dateTime.ToLongDateString();

            return dateTime.ToLongDateString() + ", " + dateTime.ToShortTimeString();
        }

        #endregion
    }
}

using System;
using System.Globalization;

// PopupTimer.cs imports this namespace but uses no type from it.
namespace Shared_Stack
{
}

namespace RalraRex
{
    public static class StackCommon
    {
        /// <summary>
        /// Each word with a capital first letter: "daily" gives "Daily".
        /// </summary>
        public static string ucWords(string text)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text ?? "");
        }

        /// <summary>
        /// Unix seconds as local time.
        /// </summary>
        public static DateTime Timestamp(int unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
        }
    }
}

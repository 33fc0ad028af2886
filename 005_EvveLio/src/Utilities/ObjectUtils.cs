using System;

namespace EvveLio.Utilities
{
    public static class ObjectUtils
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unix seconds with their fraction, the scale of the server's microtime. A time of
        /// unspecified kind counts as UTC, as the server's times are.
        /// </summary>
        public static double Timestamp(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
            {
                time = time.ToUniversalTime();
            }
            return (DateTime.SpecifyKind(time, DateTimeKind.Utc) - EPOCH).TotalSeconds;
        }
    }
}

/*
 * Builds the client version string from the partner id in Brand, and derives a shorter display
 * form once, caching it for later reads.
 */
using System;
using RalraRex.Utilities;
using RalraRex.Brands;

namespace RalraRex
{
    static class AppInfo
    {
        /// <summary>
        /// Client version number
        /// </summary>
        public static string Version
        {
            get { return "1.4."+string.Format("{0:000}",Brand.partnerId)+".006"; }
        }

        private static string cachedDisplayString = "";

        public static string displayVersion
        {
            get
            {
                // Computed only on the first read; a later change to Brand.partnerId does not show
                // here.
                if (String.IsNullOrEmpty(cachedDisplayString))
                {
                    string[] parts = Version.Split('.');
                    for (int x = 0; x < parts.Length; x++)
                    {
                        int part_n = 0;
                        // A part that fails to parse becomes 0, and parsing drops leading zeros,
                        // so "007" becomes "7".
                        int.TryParse(parts[x], out part_n);
                        parts[x] = part_n.ToString();
                    }
                    if (parts.Length == 4) parts[2] = "0";
                    cachedDisplayString = String.Join(".", parts);
                }

                return cachedDisplayString;
            }
        }
    }
}

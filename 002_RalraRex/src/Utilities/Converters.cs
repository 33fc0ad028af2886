namespace RalraRex.Utilities
{
    public static class Converters
    {
        /// <summary>
        /// A byte count in the largest unit that keeps it at 1 or more: "0 Bytes", "15 MB",
        /// "1.5 GB".
        /// </summary>
        public static string autoConvertBytes(long bytes)
        {
            string[] units = { "Bytes", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString(unit == 0 ? "0" : "0.##") + " " + units[unit];
        }
    }
}

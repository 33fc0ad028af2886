using System.Linq;

namespace MPCBClient.Utilities
{
    /// <summary>
    /// Replaces characters Windows does not allow in names with '_', so a name from the server
    /// always makes a usable local path.
    /// </summary>
    public static class StringUtil
    {
        private const string ILLEGAL_FILE_CHARS = "\\/:*?\"<>|";
        private const string ILLEGAL_PATH_CHARS = "\"<>|";

        /// <summary>
        /// Keeps separators and a drive colon; '*' and '?' are replaced too unless
        /// allowWildcards.
        /// </summary>
        public static string cleanIllegalPathChars(string path, bool allowWildcards)
        {
            string illegal = allowWildcards ? ILLEGAL_PATH_CHARS : ILLEGAL_PATH_CHARS + "*?";
            return new string((path ?? "").Select((c, i) => c < 32 || illegal.IndexOf(c) >= 0 || (c == ':' && i != 1) ? '_' : c).ToArray());
        }

        public static string cleanIllegalFileChars(string name)
        {
            return new string((name ?? "").Select(c => c < 32 || ILLEGAL_FILE_CHARS.IndexOf(c) >= 0 ? '_' : c).ToArray());
        }
    }
}

namespace Lornevex.Library.SharpRSync.Strings
{
    /// <summary>
    /// Messages of the Utility class.
    /// </summary>
    internal static class Utility
    {
        public static string UnexpectedEndOfStreamError
        {
            get { return "Unexpected end of stream"; }
        }
    }
}

namespace Lornevex.Library.SharpRSync.Protocol
{
}

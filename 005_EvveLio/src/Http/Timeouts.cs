namespace EvveLio.Http
{
    /// <summary>
    /// How long a transfer may wait on one read or write before it counts as broken.
    /// </summary>
    internal static class Timeouts
    {
        internal const int TRANSFER_READ_WRITE_MS = 5 * 60 * 1000;
    }
}

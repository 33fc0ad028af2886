using System;

namespace SharedStack.Sync
{
    /// <summary>
    /// One pull of the server's changes into the sync folder's queues.
    /// </summary>
    public interface IInSyncer : IDisposable
    {
        void sync(bool forceWalkThrough);
    }
}

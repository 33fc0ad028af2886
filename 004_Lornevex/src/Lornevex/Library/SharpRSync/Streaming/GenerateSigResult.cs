/*
 * Mutable value type holding a signature generation's file and signature hashes and lengths,
 * success flag and timing.
 */
using System;
using Lornevex.Library.SharpRSync.Protocol;

namespace Lornevex.Library.SharpRSync.Streaming
{
    public struct GenerateSigResult
    {
        public string fileHash;
        public long fileLength;
        public string sigHash;
        public long sigLength;
        public bool success;
        public TimeSpan executionTime;
    }
}

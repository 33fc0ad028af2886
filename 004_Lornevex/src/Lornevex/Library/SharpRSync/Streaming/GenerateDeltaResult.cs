/*
 * Mutable value type carrying a delta generation's hashes, length, success flag and execution
 * time.
 */
using System;
using Lornevex.Library.SharpRSync.Protocol;

namespace Lornevex.Library.SharpRSync.Streaming
{
    public struct GenerateDeltaResult
    {
        public string deltaHash;
        public string deltaSighash;
        public long deltaLength;
        public bool success;
        public TimeSpan executionTime;
    }
}

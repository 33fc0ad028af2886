/*
 * Mutable value type holding a patch run's resulting file hash and length, signature hash and
 * length, success flag, timing.
 */
using System;
using Lornevex.Library.SharpRSync.Protocol;

namespace Lornevex.Library.SharpRSync.Streaming
{
    public struct PatchFileResult
    {
        public string fileHash;
        public long fileLength;
        public string fileSighash;
        public long fileSigLength;
        public bool success;
        public TimeSpan executionTime;
    }

}

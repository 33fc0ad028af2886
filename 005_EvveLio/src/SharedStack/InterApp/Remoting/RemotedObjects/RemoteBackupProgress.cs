using System;

namespace SharedStack.InterApp.Remoting.RemotedObjects
{
    /// <summary>
    /// The live progress of the running backup, written by the service and read by the windows.
    /// </summary>
    public class RemoteBackupProgress : MarshalByRefObject
    {
        public int totalFiles { get; set; }
        public int filesComplete { get; set; }
        public long totalBytes { get; set; }
        public long bytesComplete { get; set; }
        public string currentFileName { get; set; }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

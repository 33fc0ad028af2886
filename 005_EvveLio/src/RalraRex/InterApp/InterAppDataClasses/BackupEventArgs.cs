using System;

namespace RalraRex.InterApp.InterAppDataClasses
{
    [Serializable]
    public class BackupCompleteArgs : EventArgs { }

    [Serializable]
    public class FileTooLargeEventArgs : EventArgs
    {
        public string filePath;
    }
}

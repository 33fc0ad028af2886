using System;

namespace RalraRex.InterApp.Remoting.RemotedObjects
{
    [Serializable]
    public class SpaceIncreasedEventArgs : EventArgs
    {
    }
}

using System.Threading;

namespace EvveLio.Utilities
{
    public static class Sleeper
    {
        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}

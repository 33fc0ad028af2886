// Stand-in for RegisterExtensionDotNet20_x86.exe, RegisterExtensionDotNet20_x64.exe and
// RestartExplorer.exe: prints which of them ran and what it was asked to do.
using System;
using System.IO;
using System.Reflection;

namespace WindowsToolStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            if (name == "RestartExplorer")
                Console.WriteLine("RestartExplorer: explorer restarted");
            else if (args.Length > 0 && args[0] == "-u")
                Console.WriteLine(name + ": unregistered " + string.Join(" ", args, 1, args.Length - 1));
            else
                Console.WriteLine(name + ": registered " + string.Join(" ", args, Math.Min(1, args.Length), Math.Max(0, args.Length - 1)));
        }
    }
}

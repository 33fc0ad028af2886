// Stand-in for the repair tool the storage server offers: it repairs nothing; it writes which
// repair it was asked for to repair.txt beside itself, so a run can be seen.
using System;
using System.IO;
using System.Reflection;

namespace RepairTool
{
    static class Program
    {
        static void Main(string[] args)
        {
            string line = DateTime.Now + " repair " + string.Join(" ", args) + " done";
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "repair.txt"), line + Environment.NewLine);
            Console.WriteLine(line);
        }
    }
}

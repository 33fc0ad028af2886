// Stand-in for Windows' cmd.exe: reads the one command line given on standard input, runs it
// in the working directory (the program is looked up there, then on PATH) and prints its output.
using System;
using System.Diagnostics;
using System.IO;

namespace Cmd
{
    static class Program
    {
        static int Main()
        {
            string line = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(line))
                return 0;
            line = line.Trim();
            int space = line.IndexOf(' ');
            string file = space < 0 ? line : line.Substring(0, space);
            string args = space < 0 ? "" : line.Substring(space + 1);
            string local = Path.Combine(Environment.CurrentDirectory, file);
            ProcessStartInfo info = new ProcessStartInfo(File.Exists(local) ? local : file, args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = Environment.CurrentDirectory;
            try
            {
                using (Process p = Process.Start(info))
                {
                    Console.Write(p.StandardOutput.ReadToEnd());
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("'" + file + "' is not recognized as an internal or external command: " + e.Message);
                return 1;
            }
        }
    }
}

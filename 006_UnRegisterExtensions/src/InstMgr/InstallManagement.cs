/*
 * Performs the uninstall-time steps for the shell extension product. These steps end matching
 * processes, register or unregister the extension DLLs for x86 and, in a 64-bit process, x64, open
 * a feedback or partner web page, and delete the updates folder or the whole install folder. Each
 * registration step is one command line handed to runCmdWithArgs, which runs it through a hidden
 * cmd.exe in the assembly's folder and logs what it prints. Logging goes through TxtDebugWriter,
 * which appends to debug.txt beside the assembly while its debugMode flag is true. Most steps
 * swallow their own exceptions, so a failed step does not stop the caller's later steps.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading;
using UnRegisterExtensions.Properties;

namespace InstMgr
{
    /// <summary>
    /// Be careful to not redirect standard input and output while the shell extensions
    /// are loaded.  This will cause a shutdown process which hard locks the 
    /// external program and the shell explorer - this does not happen on x64 systems
    /// for some reason in my tests, but definitely on x86 Vista.
    /// </summary>
    public class InstallManagement
    {
        public static void RegisterShellExtensions()
        {
            TxtDebugWriter.outputMessage("Uninstaller is attempting to register extensions...");

            // Registration passes the library DLL before the extension DLL, while unregistration
            // below passes them in the opposite order.
            runCmdWithArgs("RegisterExtensionDotNet20_x86.exe -i LogicNP.EZShellExtensions.dll MPCBContextMenu.dll");
            runCmdWithArgs("RegisterExtensionDotNet20_x86.exe -i LogicNP.EZShellExtensions.dll MPCBIconOverlays.dll");

            if (Is64Bit)
            {
                runCmdWithArgs("RegisterExtensionDotNet20_x64.exe -i LogicNP.EZShellExtensions.dll MPCBContextMenu.dll");
                runCmdWithArgs("RegisterExtensionDotNet20_x64.exe -i LogicNP.EZShellExtensions.dll MPCBIconOverlays.dll");
            }

            // The half-second pause comes after all registrations have run and before Explorer is
            // restarted.
            Thread.Sleep(500);
            runCmdWithArgs("RestartExplorer.exe");
        }

        public static void UnRegisterExtensions()
        {
            TxtDebugWriter.outputMessage("Uninstaller is attempting to unregister extensions...");

            runCmdWithArgs("RegisterExtensionDotNet20_x86.exe -u MPCBContextMenu.dll LogicNP.EZShellExtensions.dll");
            runCmdWithArgs("RegisterExtensionDotNet20_x86.exe -u MPCBIconOverlays.dll LogicNP.EZShellExtensions.dll");

            if (Is64Bit)
            {
                runCmdWithArgs("RegisterExtensionDotNet20_x64.exe -u MPCBContextMenu.dll LogicNP.EZShellExtensions.dll");
                runCmdWithArgs("RegisterExtensionDotNet20_x64.exe -u MPCBIconOverlays.dll LogicNP.EZShellExtensions.dll");
            }

            // Unlike registration, Explorer is restarted here with no pause after the last
            // unregister command.
            runCmdWithArgs("RestartExplorer.exe");
        }

        public static void KillServiceForUninstall(string appName)
        {   
            TxtDebugWriter.outputMessage("Attempting to kill service process...");

            // ProcessName has no ".exe" suffix, so appName must be passed without it to match.
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                string processName;
                try
                {
                    processName = process.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // It has ended since the list was taken.
                    continue;
                }
                // When appName is empty, only the fixed "RalraRex" name can match.
                if ((processName == "RalraRex") || (processName == appName))
                {
                    string sMessagePart = " Stopped Successfully";

                    try
                    {
                        // A failed Kill, for example from lack of access, is only recorded in the
                        // log message, and the loop moves on to the remaining processes.
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        sMessagePart = " Failed to stop";
                    }

                    TxtDebugWriter.outputMessage(processName + " " + sMessagePart);
                }
            }
        }

        /// <summary>
        /// Launches questionnaire website for user feedback as to why they uninstalled the app
        /// </summary>
        public static void LaunchUninstallQuestionnaire(string website, string urlEndpoint)
        {
            try
            {
                // Nothing opens unless both parts are given; for example, "site" and "app" open
                // "site/app".
                if (!string.IsNullOrEmpty(website) && !string.IsNullOrEmpty(urlEndpoint))
                {
                    // Help.ShowHelp with a URL hands it to the system's default handler, normally
                    // the browser.
                    Help.ShowHelp(null, website + "/" + urlEndpoint);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Launches partner website for user after uninstall
        /// </summary>
        public static void launchPartnerUninstall(string partnerId)
        {
            try
            {
                // Any failure in building or opening the URL is swallowed here.
                loginToUrl(partnerId, "uninstall");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Partner should already exist, because if the partner doesn't exist,
        /// then the software license is not valid.
        /// </summary>
        /// <param name="endpoint"></param>
        private static void loginToUrl(string partnerId, string endpoint)
        {
            // Slashes are trimmed from both ends, so "/uninstall/" becomes "uninstall" before it
            // is placed in the p parameter.
            endpoint = endpoint.Trim(new char[] { '/' });
            string url = "http://ep.partnerportal.example/";
            // The i parameter is three fixed numbers followed by the partner id, for example
            // "0;0;1;42" for id "42". The id is inserted without URL escaping.
            url += "?i=" + String.Format("{0};{1};{2};{3}", 0, 0, 1, partnerId);
            url += "&v=0";
            url += "&t=dotnet;0";
            url += "&p=" + endpoint;

            Help.ShowHelp(null, url);
        }

        public static void ClearUpdatesFolder()
        {
            string sStartupPath = Application.StartupPath;

            // Trailing backslashes are trimmed first so exactly one separator precedes the folder
            // name; for example, "C:\App\" gives "C:\App\~updates".
            string sUpdatesPath = sStartupPath.TrimEnd(new char[] { '\\' }) + "\\~updates";

            try
            {
                Directory.Delete(sUpdatesPath, true);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Attempt to remove all files during uninstall - this will not remove
        /// anything locked. When the next uninstall occurs, files will be removed if
        /// unlocked.
        /// </summary>
        public static void DeleteEverything()
        {
            string sStartupPath = Application.StartupPath;
            string sInstallPath = sStartupPath.TrimEnd(new char[] { '\\' });

            try
            {
                // This recursive delete targets the running program's own folder, so files in use
                // make it throw partway through. The throw is swallowed.
                Directory.Delete(sInstallPath, true);
            }
            catch (Exception ex)
            {
            }
            
            // Sometimes the directory is not deleted
            if (Directory.Exists(sInstallPath))
            {
                // Only top-level files are renamed; subfolders left behind are not touched. For
                // example, "C:\App\foo.dll" becomes "C:\App\DEL_foo.dll", and a file that cannot
                // be moved is skipped.
                foreach (string sFilePathName in Directory.GetFiles(sInstallPath))
                {
                    try
                    {
                        string sFileName = Path.GetFileName(sFilePathName);
                        System.IO.File.Move(sFilePathName, sInstallPath + "\\DEL_" + sFileName);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private static bool Is64Bit
        {
            get
            {
                // This reflects the pointer size of the current process, so a 32-bit process on
                // 64-bit Windows reports false and skips the x64 commands.
                return (Marshal.SizeOf(typeof(IntPtr)) == 8);
            }
        }

        private static void runCmdWithArgs(string argString)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            // Relative executable and DLL names in the commands resolve against this folder, the
            // folder of the running assembly.
            startInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            TxtDebugWriter.outputMessage("cmd run startInfo.WorkingDirectory set to: " + startInfo.WorkingDirectory);

            startInfo.FileName = "cmd.exe";

            try
            {
                Process p = new Process();
                p.OutputDataReceived += new DataReceivedEventHandler(p_OutputDataReceived);

                p.StartInfo = startInfo;
                // cmd.exe is started without arguments and reads the command from standard input
                // instead.
                p.Start();

                p.StandardInput.WriteLine(argString);
                p.StandardInput.Flush();
                // Closing standard input ends cmd.exe after it runs the command; otherwise
                // ReadToEnd below would keep waiting for more output.
                p.StandardInput.Close();

                // Reading all output before WaitForExit keeps a full output buffer from stalling
                // the child while this thread waits.
                TxtDebugWriter.outputMessage(p.StandardOutput.ReadToEnd());
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                TxtDebugWriter.OutputException(ex);
            }
        }

        static void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            TxtDebugWriter.outputMessage(e.Data);
        }

    }

    #region TxtDebugWriter
    internal static class TxtDebugWriter
    {
        /// <summary>
        /// This flag starts as true, so logging is on unless code sets it to false.
        /// </summary>
        public static bool debugMode = true;

        public static void OutputException(Exception ex)
        {
            if (!TxtDebugWriter.debugMode)
                return;

            try
            {
                TextWriter tw;
                // The log file is opened in append mode on each call and closed again, so entries
                // from separate runs accumulate.
                tw = new StreamWriter(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\debug.txt", true);

                tw.WriteLine("--------------begin debug--------------");

                tw.WriteLine(ex.Message);

                tw.WriteLine(ex.StackTrace);

                // The inner exception chain is followed to its end, writing each message and stack
                // trace between the begin and end markers.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    tw.WriteLine(ex.Message);

                    tw.WriteLine(ex.StackTrace);
                }

                tw.WriteLine("--------------end debug--------------");

                tw.Flush();
                tw.Close();
            }
            catch (Exception)
            {
            }
        }

        public static void outputMessage(string message)
        {
            if (!TxtDebugWriter.debugMode)
                return;

            try
            {
                TextWriter tw;
                tw = new StreamWriter(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\debug.txt", true);
                // Each line is prefixed with the local time in the current culture's default
                // format.
                tw.WriteLine(String.Format("{0} - {1}", DateTime.Now, message));
                tw.Flush();
                tw.Close();
            }
            catch (Exception)
            {
            }
        }
    }
    #endregion

}

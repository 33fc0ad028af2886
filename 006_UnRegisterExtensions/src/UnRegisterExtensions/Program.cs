using InstMgr;
using System;
using System.Windows.Forms;

namespace UnRegisterExtensions
{
    /// <summary>
    /// This exe file is used to unload both C++ and .NET shell context menu extensions.
    /// 
    /// After the shell explorer is restarted, then the uninstaller can show other dialogs
    /// and continue in the background if need be.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // NOTE: args[3] is reserved for launching another cleanup program 
            //         when a partner uninstalls, so got to check if it exists first
            string partnerUninstallLaunchExeName = "";
            string appname = "";
            string website = "";
            bool debugMode = false;

            // With fewer than two arguments appname and website stay empty, so the kill step
            // matches only "RalraRex" and no questionnaire page opens.
            if (args.Length >= 2)
            {
                appname = args[0];
                website = args[1];
            }

            // The debug flag and the partner name are exclusive: a debug flag is read only when
            // exactly three arguments arrive, so passing a partner name in args[3] leaves
            // debugMode false.
            if (args.Length == 3)
            {
                bool.TryParse(args[2], out debugMode);
            }
            else if (args.Length == 4)
            {
                partnerUninstallLaunchExeName = args[3];
            }

            // Processes must be stopped before unregistering, so the extension DLLs and install
            // files are released when Explorer restarts.
            Console.WriteLine("Killing Service");
            InstallManagement.KillServiceForUninstall(appname);

            Console.WriteLine("Un-Registering Shell Extensions");
            InstallManagement.UnRegisterExtensions();

            if (!string.IsNullOrEmpty(partnerUninstallLaunchExeName))
            {
                InstallManagement.launchPartnerUninstall(partnerUninstallLaunchExeName);
            }
            else
            {
                // The page opened is website + "/" + appname.
                InstallManagement.LaunchUninstallQuestionnaire(website, appname);
            }

            Console.WriteLine("Clearing cache");
            InstallManagement.ClearUpdatesFolder();

            // Deleting the install folder runs last, after every step that launches helper
            // programs from it.
            if (debugMode)
            {
                Console.WriteLine("Deleting locked files");
                InstallManagement.DeleteEverything();
            }
        }
    }
}

/*
 * Sets up the shared static Brand object with names, images, colors, button styles and ad and
 * trial popup settings, and installs handlers for assembly resolution and unhandled exceptions. It
 * then reads launch flags from the command-line arguments and hands control to
 * SingleApplication.Run. Brand.appName has to be assigned before that call, because it is passed
 * in as the instance name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using RalraRex;
using RalraRex.Brands;
using RalraRex.Controls.SkinV2;
using SingleInstance;


namespace SoldaTro {
    static class Program {
        [STAThread]
        static void Main(string[] args) {
            // This is registered before any other setup step, so assembly loads triggered later in
            // startup reach the shared resolver.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve.GlobalAssemblyResolve;

            Brand.appName = "SoldaTro";
            Brand.appIcon = Properties.Resources.SoldaTro;
            Brand.websiteUrl = "soldatro.example";
            Brand.partnerId = 4;
            Brand.appLogo = Properties.Resources.appLogo;
            Brand.congratsPopupSideImage = Properties.Resources.soldaTroCongratsImage;
            Brand.LogoWithName = Properties.Resources.logoWithName;
            Brand.appBackgroundColorConfig = new StandardBackgroundColorConfig(Color.FromArgb(233, 233, 233), Color.FromArgb(243, 243, 243), Color.FromArgb(206, 209, 211));
            Brand.navigationBackgrounfColorConfig = new StandardBackgroundColorConfig(Color.FromArgb(244, 244, 244), Color.FromArgb(213, 213, 213), Color.FromArgb(186, 186, 186));
            Brand.appButtonStyle = new ButtonStyle(Color.White, Color.FromArgb(208, 208, 208), Color.FromArgb(171, 171, 171), Color.FromArgb(171, 171, 171), Color.White, Color.FromArgb(55, 55, 55), Color.FromArgb(235, 235, 235));

            // The properties set on the following lines change this same instance, so it has to be
            // created before them.
            Brand.adConfig = new AdConfig(true, true, true, false, true, false, false, false);
            Brand.adConfig.trialBannerButtonStyle = ButtonStyleFactory.getButtonStyle(ButtonStyleFactory.ButtonStyles.StandardGreen);
            Brand.adConfig.upgradePopupButtonStyle = ButtonStyleFactory.getButtonStyle(ButtonStyleFactory.ButtonStyles.StandardGreen);
            Brand.adConfig.PopupBackgroundColorConfig = new StandardBackgroundColorConfig(Color.FromArgb(232, 245, 226), Color.White, Color.FromArgb(111, 166, 113));
            // The "00%" format multiplies by 100 and pads to two digits. For example, 0.3 gives
            // "30%" and 0.05 gives "05%".
            Brand.adConfig.currentTrialTrayPopupFormatString = "Backup them up now with a {0:00%} discount";
            // N0 adds group separators and drops decimals, so 12345 becomes "12,345" under an
            // English culture.
            Brand.homePanelCaptionFormatString = "You have {0:N0} {1} backed up using {2}";
            Brand.adConfig.trialLimitReachedPopupConfig = new TrialLimitReachedDialogPopupConfig();
            Brand.adConfig.congratsPopupConfig.h3label = "To backup your remaining files, click below.";
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This has to run before any form exists. It sends UI-thread exceptions to the
            // ThreadException handler below.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UnhandledExceptions.handleThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptions.handleException);

            // The checks are exact, case-sensitive matches, so "FirstStart" is not recognised.
            // Unknown arguments are ignored, repeats have no extra effect, and both "firststart"
            // and "windowlaunch" set the same flag.
            bool firstStartFlagFound = false;
            bool frompopupStartFlagFound = false;
            foreach (string flag in args) {
                if (flag.Equals("firststart")) {
                    firstStartFlagFound = true;
                }
                if (flag.Equals("windowlaunch")) {
                    firstStartFlagFound = true;
                }
                if (flag.Equals("frompopup")) {
                    frompopupStartFlagFound = true;
                }
            }

            // Brand.appName is passed twice, and the popup flag comes before the first-start flag.
            SingleApplication.Run(Brand.appName, Brand.appName, frompopupStartFlagFound, firstStartFlagFound);
        }
    }
}

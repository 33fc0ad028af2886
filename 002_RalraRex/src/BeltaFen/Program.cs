/*
 * Sets the static brand settings (name, images, ad texts and button styles) before any window
 * exists, installs process-wide handlers for assembly resolution and unhandled exceptions, then
 * reads the command-line flags and hands control to the single-instance runner. The order matters:
 * the brand fields are filled in before SingleApplication.Run, so anything that reads them once
 * the app is running sees these values.
 */
using System;
using System.Windows.Forms;
using SingleInstance;
using RalraRex;
using RalraRex.Brands;

namespace BeltaFen
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			//for load out side win build directory packages
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve.GlobalAssemblyResolve);
			/**
			 * The BeltaFen settings must go here!!!
			 */
			#region Brand Settings
			Brand.appName = "BeltaFen";
			Brand.websiteUrl = "beltafen.com";
			Brand.partnerId = 3;
			#endregion
			#region Branded Images
			Brand.appIcon = BeltaFen.Properties.Resources.beltafen;
			Brand.appLogo = BeltaFen.Properties.Resources.appLogo;
			Brand.LogoWithName = BeltaFen.Properties.Resources.beltafenLogoName;
			Brand.congratsPopupSideImage = BeltaFen.Properties.Resources.congratsSideImage;
			#endregion
			#region Ad Configurations
			// The AdConfig object must exist before the lines below set its members; assigning a
			// new AdConfig afterwards would throw those settings away.
			Brand.adConfig = new AdConfig(true, true, true, true, true, true, true, true);
			Brand.adConfig.trialBannerButtonStyle = new RalraRex.Controls.SkinV2.ButtonStyle(System.Drawing.Color.FromArgb(67, 160, 208), System.Drawing.Color.FromArgb(0, 83, 140), System.Drawing.Color.FromArgb(0, 65, 101), System.Drawing.Color.FromArgb(0, 0, 0, 0), System.Drawing.Color.FromArgb(120, 255, 255, 255), System.Drawing.Color.FromArgb(255, 255, 255, 255), System.Drawing.Color.FromArgb(0, 64, 91));
			Brand.adConfig.upgradePopupButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.getButtonStyle(RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.DarkOrange);
			// The format "{0:00%}" multiplies by 100 and pads to two digits, so 0.25 becomes "25%"
			// and 0.05 becomes "05%".
			Brand.adConfig.currentTrialTrayPopupFormatString = "Store them in the cloud with a {0:00%} discount";
			// "{0:N0}" adds group separators with no decimals, so 12345 becomes "12,345" under
			// en-US culture; placeholder {1} is unused, so the caller's second argument is
			// ignored.
			Brand.homePanelCaptionFormatString = "{0:N0} files are now stored in your cloud using {2} space";
			Brand.adConfig.trialLimitReachedPopupConfig = new TrialLimitReachedDialogPopupConfig();
			Brand.adConfig.trialLimitReachedPopupConfig.subtitle = "You must upgrade and get more space";
			Brand.adConfig.trialLimitReachedPopupConfig.title = "To store more files...";
			Brand.adConfig.congratsPopupConfig.h3label = "To store your remaining files in the cloud, click below.";
			#endregion
			#region Nav Icons
			Brand.myFilesNavIcon = BeltaFen.Properties.Resources.jcFilesIcon;
			#endregion
			Application.EnableVisualStyles();
			// Windows Forms requires this call, like the one below, before the first window is
			// created.
			Application.SetCompatibleTextRenderingDefault(false);
			// CatchException sends UI-thread exceptions to the ThreadException handler, and
			// exceptions on other threads reach the AppDomain handler.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UnhandledExceptions.handleThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptions.handleException);

			//Set parameters to default values.
			bool firstStart = false;
			bool fromPopup = false;

			//Set parameter values from console arguments.
			foreach (string argument in args)
			{
				// Matching is exact and case-sensitive, unknown arguments are ignored, and
				// "windowlaunch" has the same effect as "firststart".
				if (argument == "firststart") { firstStart = true; }
				if (argument == "windowlaunch") { firstStart = true; }
				if (argument == "frompopup") { fromPopup = true; }
			}

			//Run.
			SingleApplication.Run(RalraRex.Brands.Brand.appName, RalraRex.Brands.Brand.appName, fromPopup, firstStart);
		}
	}
}

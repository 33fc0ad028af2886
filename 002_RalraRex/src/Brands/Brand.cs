/*
 * Holds the application's branding as static settings that the UI reads, along with the ad
 * configuration types. Three style properties create a default on first read when nothing has been
 * assigned, and their setters replace it. Assigning null makes the next read build a fresh
 * default. adConfig has no default and stays null until it is set. Its constructor takes only the
 * show flags and fills every other member with default text, button styles and colours.
 */
using System.Drawing;
using RalraRex.Controls.SkinV2;

namespace RalraRex.Brands
{
    public static class Brand
    {
        public static string appName { get; set; }
        public static string websiteUrl { get; set; }
        public static Image appLogo { get; set; }
        public static Icon appIcon { get; set; }
        /// <summary>
        /// Formatted as three digits into the third part of AppInfo.Version.
        /// </summary>
        public static int partnerId { get; set; }
        public static Image congratsPopupSideImage { get; set; }

        /// <summary>
        /// No default is created. Code that reads it, such as the GenericUpgradePopup constructor
        /// and its background painting, needs it assigned first.
        /// </summary>
        public static AdConfig adConfig { get; set; }

        public static Image LogoWithName { get; set; }

        public static string homePanelCaptionFormatString { get; set; }

        public static Image myFilesNavIcon { get; set; }

        private static StandardBackgroundColorConfig _appBackgroundColorConfig;
        /// <summary>
        /// Falls back to the defaults of the parameterless StandardBackgroundColorConfig
        /// constructor.
        /// </summary>
        public static StandardBackgroundColorConfig appBackgroundColorConfig
        {
            get
            {
                if (_appBackgroundColorConfig == null)
                {
                    _appBackgroundColorConfig = new StandardBackgroundColorConfig();
                }
                return _appBackgroundColorConfig;
            }
            set
            {
                _appBackgroundColorConfig = value;
            }
        }

        private static StandardBackgroundColorConfig _navigationBackgroundColorConfig;
        public static StandardBackgroundColorConfig navigationBackgrounfColorConfig
        {
            get
            {
                if (_navigationBackgroundColorConfig == null)
                {
                    // The default navigation colours, given as three RGB values to
                    // StandardBackgroundColorConfig.
                    _navigationBackgroundColorConfig = new StandardBackgroundColorConfig(Color.FromArgb(231, 239, 242), Color.FromArgb(188, 220, 237), Color.FromArgb(162, 197, 219));
                }
                return _navigationBackgroundColorConfig;
            }
            set
            {
                _navigationBackgroundColorConfig = value;
            }
        }

        private static ButtonStyle _appButtonStyle;
        public static ButtonStyle appButtonStyle
        {
            get
            {
                if (_appButtonStyle == null)
                {
                    // The default application button style is predefined style nine, while the
                    // AdConfig popup buttons default to style ten.
                    _appButtonStyle = ButtonStyleFactory.getButtonStyle(ButtonStyleFactory.ButtonStyles.nine);
                }
                return _appButtonStyle;
            }
            set
            {
                _appButtonStyle = value;
            }
        }
    }

    /// <summary>
    /// Groups the show flags with the text, button styles and background colours that the popups
    /// use.
    /// </summary>
    public class AdConfig
    {
        public bool showAdditionalLicencePopup { get; set; }
        public bool showFirstBackupCompletePopup { get; set; }
        public bool showBackupStartPopup { get; set; }
        public bool showAppWarningBanner { get; set; }
        public bool showTrialProgressPopup { get; set; }
        public bool showTrayWarningPopups { get; set; }
        public bool showTopBannerWarningText { get; set; }
        public bool showPPIPopups { get; set; }
        public string currentTrialTrayPopupFormatString { get; set; }
        public ButtonStyle trialBannerButtonStyle { get; set; }
        public ButtonStyle upgradePopupButtonStyle { get; set; }

        public TrialLimitReachedDialogPopupConfig trialLimitReachedPopupConfig { get; set; }
        public CongratsPopupConfig congratsPopupConfig { get; set; }

        public StandardBackgroundColorConfig PopupBackgroundColorConfig { get; set; }

        /// <summary>
        /// Only the eight flags are arguments. Every other member gets a default below and can be
        /// reassigned through its setter afterwards.
        /// </summary>
        public AdConfig(bool showAdditionalLicencePopup, bool showFirstBackupCompletePopup, bool showBackupStartPopup,
            bool showAppWarningBanner, bool showTrialProgressPopup, bool showTrayWarningPopups, bool showTopBannerWarningText, 
            bool showPPIPopups)
        {
            this.showAdditionalLicencePopup = showAdditionalLicencePopup;
            this.showFirstBackupCompletePopup = showFirstBackupCompletePopup;
            this.showBackupStartPopup = showBackupStartPopup;
            this.showAppWarningBanner = showAppWarningBanner;
            this.showTrialProgressPopup = showTrialProgressPopup;
            this.showTrayWarningPopups = showTrayWarningPopups;
            this.showTopBannerWarningText = showTopBannerWarningText;
            this.showPPIPopups = showPPIPopups;

            // The {0:00%} format multiplies by 100 and pads to two digits, so 0.25 shows "25%" and
            // 0.05 shows "05%".
            this.currentTrialTrayPopupFormatString = "Backup them up with a {0:00%} discount";
            this.trialBannerButtonStyle = ButtonStyleFactory.getButtonStyle(ButtonStyleFactory.ButtonStyles.ten);
            this.upgradePopupButtonStyle = ButtonStyleFactory.getButtonStyle(ButtonStyleFactory.ButtonStyles.ten);
            // Each AdConfig gets its own new popup config objects, so editing one AdConfig's texts
            // leaves another's unchanged.
            this.trialLimitReachedPopupConfig = new TrialLimitReachedDialogPopupConfig();
            this.congratsPopupConfig = new CongratsPopupConfig();
            this.PopupBackgroundColorConfig = new StandardBackgroundColorConfig();
        }
    }

    public class TrialLimitReachedDialogPopupConfig
    {
        public string title { get; set; }
        public string subtitle { get; set; }

        /// <summary>
        /// These are default texts only; callers can overwrite them through the setters.
        /// </summary>
        public TrialLimitReachedDialogPopupConfig()
        {
            title = "To backup more files...";
            subtitle = "You need to upgrade your account!";
        }
    }

    public class CongratsPopupConfig
    {
        public string title { get; set; }
        public string h2label { get; set; }
        public string h3label { get; set; }

        /// <summary>
        /// These are default texts; the properties stay writable for branding.
        /// </summary>
        public CongratsPopupConfig()
        {
            title = "Congratulations!";
            h2label = "Your first backup is complete.";
            h3label = "To backup your remaining files, click below.";

        }
    }
}

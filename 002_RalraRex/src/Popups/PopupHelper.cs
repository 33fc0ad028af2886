using RalraRex.Brands;
using RalraRex.Popups.Dialogs;

namespace RalraRex.Popups
{
    public static class PopupHelper
    {
        /// <summary>
        /// Before a backup the user starts (button or drop): false, with the upgrade dialog, when
        /// the licence does not allow one, by the service's own rules; otherwise true, after the
        /// trial's days-remaining dialog where the brand shows it.
        /// </summary>
        public static bool runManualBackupStartedPopups()
        {
            bool allowed = !Settings.isNotTrialAndLicenseIsExpired
                && Settings.cachedSettings.BackupSpaceUsed < Settings.cachedSettings.ResourceLimitAsBytes;
            if (Settings.isTrial)
            {
                ResourceLimits.ResourceLimits.getBackupStats();
                allowed &= Settings.cachedSettings.TrialDaysLeft >= 0 && !ResourceLimits.ResourceLimits.trialLimitationReached();
            }
            if (!allowed)
            {
                TrialLimitReachedDialogPopupConfig config = Brand.adConfig.trialLimitReachedPopupConfig;
                using (GenericUpgradePopup popup = new GenericUpgradePopup(null, config.title, config.subtitle, "", "Upgrade Now", Website.LoginToUrl(Brand.partnerId, "upgrade&reason=limit")))
                {
                    popup.ShowDialog();
                }
                return false;
            }
            if (Settings.isTrial && Brand.adConfig.showBackupStartPopup && Brand.adConfig.showTrialProgressPopup)
            {
                using (DaysRemainingPopup popup = new DaysRemainingPopup())
                {
                    popup.ShowDialog();
                }
            }
            return true;
        }
    }
}

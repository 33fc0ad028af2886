/*
 * Shows tray popups that urge the user to upgrade or renew, choosing each one from cached
 * settings. StartTimers creates two System.Timers timers whose Elapsed handlers run off the UI
 * thread, so every popup is built inside parentForm.Invoke on the form's thread. The check timer
 * first fires after the given delay and then every 240 minutes, choosing among trial-expired,
 * trial-discount, licence-expired and low-space popups. The low-space timer checks every five
 * minutes for non-trial users. The trial and low-space popups share the trialTrayPopup field, so a
 * new one appears only while no earlier one is still open.
 */
using System;
using Shared_Stack;
using System.Windows.Forms;
using System.Timers;
using RalraRex.Popups.Dialogs;
using RalraRex.Brands;

namespace RalraRex.Popups
{
    public class PopupTimer
    {
        private Form parentForm;
        private System.Timers.Timer checkTimer;
        private System.Timers.Timer lowSpaceTimer;
        private TrayPopup trialTrayPopup;
        private TrayPopup licenseExpiredPopup;

        /// <summary>
        /// The form needs a window handle before any timer fires, since every popup is created
        /// through its Invoke.
        /// </summary>
        public PopupTimer(Form parentForm)
        {
            this.parentForm = parentForm;
        }

        #region Start/Stop
        /// <summary>
        /// The default first delay is 30 minutes (1000*60*30 ms). Each timer is set up in its own
        /// try, so a failure creating the first still lets the second start.
        /// </summary>
        public void StartTimers(int initialInterval = 1000 * 60 * 30)
        {
            try
            {
                checkTimer = new System.Timers.Timer();
                checkTimer.Interval = initialInterval; // 30 minutes
                checkTimer.Elapsed += new ElapsedEventHandler(checkTimer_Elapsed);
                checkTimer.Start();
            }
            catch (Exception)
            {

            }
            try
            {
                lowSpaceTimer = new System.Timers.Timer();
                lowSpaceTimer.Interval = 5 * 60 * 1000;//5 minutes
                lowSpaceTimer.Elapsed += new ElapsedEventHandler(lowSpaceTimer_Elapsed);
                lowSpaceTimer.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only non-trial users get the low-space check from this timer; trial users reach their
        /// popups through the check timer instead.
        /// </summary>
        void lowSpaceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!Settings.isTrial)
            {
                runLowSpaceBackupPop();
            }
        }

        /// <summary>
        /// Trial users get the expired popup once TrialDaysLeft is zero or below, and the discount
        /// popup otherwise. Licensed users (LicenceID above zero) get the low-space popup only when
        /// no licence-expired popup was shown on this tick.
        /// </summary>
        void checkTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Settings.isTrial)
            {
                if (Settings.cachedSettings.TrialDaysLeft <= 0)
                    runTrialExpiredPop();
                else
                    runCurrentTrialDiscountPop();
            }
            else if ( Settings.cachedSettings.LicenceID > 0 && !runLicenceExpiredPop())
            {
                runLowSpaceBackupPop();
            }
            // Restarting with the new interval turns the shorter first delay into a 240-minute
            // cycle (14,400,000 ms) for every later tick.
            checkTimer.Stop();
            checkTimer.Interval = 1000 * 60 * 240; //240 minutes;
            checkTimer.Start();
        }

        #endregion

        #region PopChecks
        /// <summary>
        /// Chooses one of three offers by how many days ago the trial ended, and does nothing while
        /// an earlier trial or low-space popup is still open.
        /// </summary>
        private void runTrialExpiredPop()
        {
            if (trialTrayPopup == null || trialTrayPopup.IsDisposed)
            {
                // Days -30 to -35 with a pound, dollar or euro currency get the one-per-month
                // offer; for example, TrialDaysLeft -32 with "£" shows the pound image and the
                // pound title.
                if (Settings.cachedSettings.TrialDaysLeft <= -30 && Settings.cachedSettings.TrialDaysLeft > -36 && "£$€".Contains(Settings.cachedSettings.Currency))
                {
                    try
                    {
                        string title = "";
                        // The logo stays as the image when the currency matches none of the three
                        // cases.
                        System.Drawing.Image currencyImage = Brand.appLogo;
                        switch (Settings.cachedSettings.Currency)
                        {
                            case "€": title = "Backup for a Euro!"; currencyImage = Properties.Resources.smallEuro; break;
                            case "£": title = "Protection for a Pound!"; currencyImage = Properties.Resources.smallPound; break;
                            case "$": title = "Backup for a Buck!"; currencyImage = Properties.Resources.smallDollar; break;
                        }
                        parentForm.Invoke(new MethodInvoker(() =>
                        {
                            trialTrayPopup = new TrayPopup(title, "Get 10GB storage for just " + Settings.cachedSettings.Currency + "1 / month", "Upgrade Today", Website.LoginToUrl(Brand.partnerId, "/dollar"), currencyImage, true);
                            trialTrayPopup.slideFromTray();
                        }
                        ));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (Settings.cachedSettings.TrialDaysLeft <= -36)
                {
                    // From day -36 onward, the free-storage offer replaces the paid ones.
                    parentForm.Invoke(new MethodInvoker(() =>
                    {
                        trialTrayPopup = new TrayPopup("Claim You 1GB FREE...", "Get 1GB Storage Space for FREE!", "Claim my 1GB!", Website.LoginToUrl(Brand.partnerId, "/free"), Properties.Resources.gigfreetray, true);
                        trialTrayPopup.slideFromTray();
                    }
                    ));
                }
                else
                {
                    // DiscountEligibility is a percentage, so 25 becomes 0.25. A value of zero or
                    // less shows the app logo instead of a discount rosette.
                    float discount = Settings.cachedSettings.DiscountEligibility / 100f;
                    try
                    {
                        parentForm.Invoke(new MethodInvoker(() =>
                        {
                            trialTrayPopup = new TrayPopup("Your " + Brand.appName + " Trial Has Expired", "Upgrade today to backup more files", "Upgrade Today", Website.LoginToUrl(Brand.partnerId, "upgrade&reason=expired"), (discount <= 0 ? Brand.appLogo : SharedStack.Controls.SkinV2.Utils.RosetteGenerator.generateDiscountRosette(discount)), false);
                            trialTrayPopup.slideFromTray();
                        }
                        ));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a licence-expired popup was actually shown, so the caller skips
        /// the low-space popup on that tick. An unparsable, zero or future expiry, an open popup,
        /// or a failed Invoke all return false.
        /// </summary>
        private bool runLicenceExpiredPop()
        {
            int licenceExpiry = 0;
            if (Int32.TryParse(Settings.cachedSettings.LicenceExpiry, out licenceExpiry) && licenceExpiry > 0)
            {
                // The stored expiry is an integer timestamp, converted by StackCommon.Timestamp
                // before it is compared with local time.
                DateTime licExpiresTime = StackCommon.Timestamp(licenceExpiry);
                if (licExpiresTime < DateTime.Now)
                {
                    if (licenseExpiredPopup == null || licenseExpiredPopup.IsDisposed)
                    {
                        float discount = Settings.cachedSettings.RenewalDiscountEligibilty / 100f;
                        try
                        {
                            parentForm.Invoke(new MethodInvoker(() =>
                            {
                                // The renewal URL carries the raw percentage, while the rosette
                                // uses it divided by 100.
                                licenseExpiredPopup = new TrayPopup("Your " + Brand.appName + " Account Has Expired", "Renew today to keep your files safe", "Renew Today", Website.LoginToUrl(Brand.partnerId, "/renew&de=" + Settings.cachedSettings.RenewalDiscountEligibilty), discount <= 0 ? Brand.appLogo : SharedStack.Controls.SkinV2.Utils.RosetteGenerator.generateDiscountRosette(discount), false);
                                licenseExpiredPopup.slideFromTray();
                            }
                            ));
                            return true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shown only while no earlier trial or low-space popup is open, since both kinds use the
        /// same field.
        /// </summary>
        private void runCurrentTrialDiscountPop()
        {
            if (trialTrayPopup == null || trialTrayPopup.IsDisposed)
            {
                string title = "Some of your Files are Not Protected";
                string subtitle = "Upgrade today to backup more files";
                float discount = Settings.cachedSettings.DiscountEligibility / 100f;
                // Nine or fewer days left gives a countdown title such as "5 Days Left of Your ...
                // Trial". Otherwise, a positive discount replaces the subtitle through the brand's
                // format string, which receives the fraction (for example 0.2).
                if (Settings.cachedSettings.TrialDaysLeft <= 9)
                    title = string.Format("{0} Days Left of Your {1} Trial", Settings.cachedSettings.TrialDaysLeft, Brand.appName);
                else if (discount > 0)
                    subtitle = string.Format(Brand.adConfig.currentTrialTrayPopupFormatString, discount);
                try
                {
                    parentForm.Invoke(new MethodInvoker(() =>
                    {
                        trialTrayPopup = new TrayPopup(title, subtitle, "Upgrade Today", Website.LoginToUrl(Brand.partnerId, "upgrade"), discount > 0 ? SharedStack.Controls.SkinV2.Utils.RosetteGenerator.generateDiscountRosette(discount) : Brand.appLogo, false);
                        trialTrayPopup.slideFromTray();
                    }
                    ));
                }
                catch (Exception)
                {
                }
            }
        }

        // Both timers may call this at once; one at a time, so only one popup is shown.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void runLowSpaceBackupPop()
        {
            // Shows the popup only when the cached settings report low space, no trial or
            // low-space popup is open, and more than 24 hours have passed since the last one was
            // shown.
            if (Settings.cachedSettings.IsLowOnBackupSpace())
            {
                if (trialTrayPopup == null || trialTrayPopup.IsDisposed)
                {
                    if ((DateTime.Now - Settings.cachedSettings.LastLowSpaceTrayPopupShown).TotalHours > 24)
                    {
                        // The time is saved before the popup is built, so even if Invoke fails,
                        // the next attempt waits another 24 hours.
                        Settings.SetValue(Settings.SettingKey.lastLowSpaceTrayPopupShown, DateTime.Now.ToString());
                        try
                        {
                            parentForm.Invoke(new MethodInvoker(() =>
                            {
                                // The threshold is formatted as a percentage, so 0.1 reads "10%".
                                // Free subscriptions link to the bonus page, and all others to the
                                // plan upgrade page.
                                trialTrayPopup = new TrayPopup("Low on Backup Space", string.Format("You have less than {0:#0%} backup space remaining", Settings.cachedSettings.LowBackupSpacePercentageThreshold), "Upgrade Now", Website.LoginToUrl(Brand.partnerId, (Settings.cachedSettings.SubscriptionType.ToLower().Contains("free") ? "/bonus" : "/planupgrade")), Brand.appLogo, false);
                                trialTrayPopup.slideFromTray();
                            }
                                ));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Disposing stops both timers; StartTimers must have run first, because both fields are
        /// only assigned there.
        /// </summary>
        public void StopTimers()
        {
            checkTimer.Dispose();
            lowSpaceTimer.Dispose();
        }
    }
}

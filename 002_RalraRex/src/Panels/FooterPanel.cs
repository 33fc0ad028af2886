using System;
using System.Drawing;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.Licence;
using System.Threading;

namespace RalraRex.Panels
{
    public partial class FooterPanel : Controls.FastDrawPictureBox
    {
        MainForm.VIEWS parentView = MainForm.VIEWS.BACKUP_HOME;
        public FooterPanel()
        {
            InitializeComponent();
            //
            // load custom styles for the free banner button
            //
            try
            {
                // Falls back to the designer's button style when the brand config cannot supply
                // one.
                buyLicenceButton.buttonStyle = Brand.adConfig.trialBannerButtonStyle;
            }
            catch (Exception)
            {
            }

            // The subscription is never removed in Dispose, so the settings event keeps a
            // reference to this panel.
            Settings.SettingsChaged += new EventHandler(Settings_SettingsChaged);
        }

        void Settings_SettingsChaged(object sender, EventArgs e)
        {
            updateFooterAsync();
        }

        Thread updateThread;
        public void updateFooterAsync()
        {
            // At most one worker runs; a settings change arriving while one is alive is dropped,
            // not queued.
            if (updateThread != null && updateThread.IsAlive) return;
            try
            {
                updateThread = new Thread(new ThreadStart(updateTrialCaption));
                updateThread.Start();
            }
            catch (Exception)
            {
            }
        }

        void updateTrialCaption()
        {
            updateVisibility();
        }

        // updates unprotected warning visiblitity
        void updateVisibility()
        {
            //
            // ensure this code runs on the UI thread
            //
            MethodInvoker updateFooter = null;
            try
            {
                if (this.InvokeRequired)
                {
                    try
                    {
                        if (updateFooter == null)
                        {
                            updateFooter = delegate
                            {
                                this.updateVisibility();
                            };
                        }
                        // Invoke blocks this worker until the UI thread has run the update, so the
                        // thread stays alive until the banner state is applied.
                        this.Invoke(updateFooter);
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
            }
            catch (Exception)
            {
            }

			try
			{
				// Re-applies the last stored view, so a settings change re-evaluates visibility
				// without knowing the current window.
				this.updateViewRestriction(parentView);
			}
			catch (Exception) { }
        }


        override protected void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Centres the banner image vertically; with the 56 pixel panel and a 40 pixel image
            // the offset is 8, then drawn 4 pixels higher at 4.
            float heightOffset = this.Height - Properties.Resources.trialBottomBanner.Height;
            heightOffset /= 2;
            e.Graphics.DrawImage(Properties.Resources.trialBottomBanner, 0, heightOffset - 4);
        }

        public void updateViewRestriction(MainForm.VIEWS view)
        {
            //
            // ensure this code runs on the UI thread
            //

            MethodInvoker updateViewRestrictionMethod = null;
            if (this.InvokeRequired)
            {
                try
                {
                    if (updateViewRestrictionMethod == null)
                    {
                        updateViewRestrictionMethod = delegate
                        {
                            this.updateViewRestriction(view);
                        };
                    }
                    this.Invoke(updateViewRestrictionMethod);
                }
                catch (Exception)
                {
                }
                return;
            }

            //
            // store last view so show/hide footer logic works
            //
            parentView = view;

            //
            // hide if pro user
            //
            if (!Settings.isTrial)
            {
                this.Visible = false;
                return;
            }

            //
            // hide if the last backup was not made this year
            //
            DateTime lastBackupDate = Settings.cachedSettings.LastBackupTime;
            // Only the year is compared, so a backup made last December hides the banner in
            // January, and a default DateTime (year 1) also hides it.
            if (lastBackupDate.Year != DateTime.Now.Year)
            {
                this.Visible = false;
                return;
            }


            //
            // show/hide banner based on current window type
            //
            switch (view)
            {
                case MainForm.VIEWS.BACKUP_HOME:
                    this.Visible = true;
                    break;
                case MainForm.VIEWS.BACKUP_PROGRESS:
                    this.Visible = true;
                    break;
                case MainForm.VIEWS.RESTORE:
                    this.Visible = false;
                    break;
				case MainForm.VIEWS.SETTING:
					this.Visible = true;
					break;
				case MainForm.VIEWS.DRAGDROG:
					this.Visible = true;
					break;
				case MainForm.VIEWS.NONE:
					this.Visible = true;
					break;
				// Any view not listed leaves Visible unchanged.
				default:
					break;
            }
        }

        private void buyLicenceButton_MouseClick(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    // Only a left click opens the upgrade page; the label and panel share this
                    // handler, so clicking anywhere on the banner does the same.
                    Website.LaunchWebsite(Brand.partnerId, "upgrade&reason=protect");
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

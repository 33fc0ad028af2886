/*
 * Paints the navigation strip's gradient background with a bottom border, keeps the row of nav
 * buttons horizontally centered, and turns button clicks into actions. Backup, drag-and-drop and
 * restore clicks go through OnNavButtonClicked, which raises NavButtonClicked only for the left
 * mouse button. Files and help call Website.LaunchWebsite, sync opens the sync folder only when it
 * exists, and settings goes through SingleInstanceSettings. A font change resizes each NavButton
 * first and recenters once at the end, with isFontChanging holding off recentering in between.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.Controls.SkinV2;


namespace RalraRex
{

    /// <summary>
    /// Keeps at most one settings dialog per call chain: while one is being shown the field is
    /// non-null, so a nested call does nothing.
    /// </summary>
    public static class SingleInstanceSettings
    {
        static FrmSettings _singleSettings;
        public static void showSettingsDialog(int tabIndex = 0)
        {
            
            if (_singleSettings == null)
            {
                _singleSettings = new FrmSettings();

                _singleSettings.ShowDialog(tabIndex);
                // Dispose errors are swallowed so the field is still cleared and the next call
                // builds a fresh dialog.
                try
                {
                    _singleSettings.Dispose();
                }
                catch (Exception)
                {
                }
                _singleSettings = null;
            }
        }
    }
 
    public partial class Navigation
    {
        /// <summary>
        /// True only inside the Font setter, so resizes caused by button size updates do not each
        /// recenter the panel.
        /// </summary>
        bool isFontChanging;
        public event EventHandler<NavButtonClickedEventArgs> NavButtonClicked;
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                if (flowLayoutPanel1 != null)
                {
                    isFontChanging = true;
                    foreach (Control a in flowLayoutPanel1.Controls)
                    {
                        try
                        {
                            if (a is NavButton)
                            {
                                ((NavButton)a).updateSize();
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                    isFontChanging = false;
                    adjustNavPadding();
                }
            }
        }
        public Navigation()
        {
            InitializeComponent();
            // Double buffering with user painting lets the gradient in OnPaintBackground draw
            // without flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            flowLayoutPanel1.Resize += flowLayoutPanel1_Resize;                 
            // A brand icon replaces the designer image only when the brand supplies one.
            if (Brand.myFilesNavIcon != null)
            {
                filesButton.buttonImage = Brand.myFilesNavIcon;
            }
        }

        void flowLayoutPanel1_Resize(object sender, EventArgs e)
        {
            adjustNavPadding();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            adjustNavPadding();
        }

        void adjustNavPadding()
        {
            if (isFontChanging)
            {
                return;
            }
            if (flowLayoutPanel1 != null)
            {
                try
                {
                    // Centers the panel by halving the spare width, e.g. (642 - 490) >> 1 = 76
                    // with the designer sizes; if the panel is wider, the result is negative and
                    // the panel is shifted left past the edge.
                    flowLayoutPanel1.Left = (this.Width - flowLayoutPanel1.Width) >> 1;
                }
                catch (Exception)
                {
                }
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The gradient runs from top (GradientStart) to bottom (GradientFinish) over the whole
            // control.
            using (LinearGradientBrush backgroundBrush = new LinearGradientBrush(new Point(0,0),new Point(0,this.Height),Brand.navigationBackgrounfColorConfig.GradientStart,Brand.navigationBackgrounfColorConfig.GradientFinish))
            {
                e.Graphics.FillRectangle(backgroundBrush, 0, 0, this.Width, this.Height);
                // The pen is built from the brush, then its color is set to the border color, so
                // the line at Height - 1 (the last visible row) is a solid color.
                using (Pen borderPen = new Pen(backgroundBrush))
                {
                    borderPen.Color = Brand.navigationBackgrounfColorConfig.Border;
                    e.Graphics.DrawLine(borderPen, 0, this.Height - 1, this.Width, this.Height - 1);
                }                         
            }
        }

        void backupButton_MouseClick(object sender, MouseEventArgs e)
        {
            OnNavButtonClicked(NavButtons.BACKUP, e);
        }

        void dragDropButton_MouseClick(object sender, MouseEventArgs e)
        {
            OnNavButtonClicked(NavButtons.DRAGDROP, e);
        }
        void filesButton_MouseClick(object sender, MouseEventArgs e)
        {
            Website.LaunchWebsite(Brand.partnerId, "device");
        }

        void restoreButton_MouseClick(object sender, MouseEventArgs e)
        {
            OnNavButtonClicked(NavButtons.RESTORE, e);
        }

        void syncButton_MouseClick(object sender, MouseEventArgs e)
        {
            try 
            {
                // Directory.Exists returns false for a null or empty path; the catch also covers
                // failures reading settings or launching.
                if (System.IO.Directory.Exists(Settings.cachedSettings.SyncFolderPath))
                {
                    Website.LaunchWebsite(Settings.cachedSettings.SyncFolderPath);
                }
            }
            catch(Exception){}
        }

        void settingsButton_MouseClick(object sender, MouseEventArgs e)
        {
            SingleInstanceSettings.showSettingsDialog();
        }

        void helpButton_MouseClick(object sender, MouseEventArgs e)
        {
            Website.LaunchWebsite(Brand.partnerId, "help");
        }

        /// <summary>
        /// Clicks other than the left button are dropped, and the null check avoids raising the
        /// event with no subscribers.
        /// </summary>
        void OnNavButtonClicked(NavButtons button,  MouseEventArgs me)
        {
            if (me.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (NavButtonClicked != null)
                {
                    NavButtonClicked(this, new NavButtonClickedEventArgs(button));
                }
            }
        }
    }
    public class NavButtonClickedEventArgs : EventArgs
    {
        public NavButtons button { get; set; }
        public NavButtonClickedEventArgs(NavButtons button)
        {
            this.button = button;
        }
    }
}

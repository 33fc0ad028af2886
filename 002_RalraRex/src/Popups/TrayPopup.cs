/*
 * A borderless popup shows two headings, an action button and a side image, slides up from the
 * bottom of the primary screen's working area, and fades away when clicked. The full constructor
 * fills in the content and records the size and start position. slideFromTray then shows the form
 * one pixel tall and starts a worker thread. That thread queues Top and Height changes to the UI
 * thread until the whole recorded height is visible. A left click on the content opens buttonLink,
 * and the close button skips the link; either way fadeOutAsync lowers Opacity on another thread
 * and then disposes the form.
 */
using RalraRex.Brands;
using RalraRex.Controls.SkinV2;
using RalraRex.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace RalraRex.Popups
{
    public partial class TrayPopup : Form
    {
        /// <summary>
        /// Kept so fadeOutAsync can tell whether a fade is still running.
        /// </summary>
        private Thread fadeOutThread;
        /// <summary>
        /// Recorded before slideFromTray shrinks Height to 1; slideUp stops once this full height
        /// is visible.
        /// </summary>
        private Size targetSize;
        private string buttonLink;

        /// <summary>
        /// Lets Show display the popup without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation { get { return true; } }

        public TrayPopup(string h1, string h2, string buttonText, string link, Image sideImage, bool noImageBorder = false)
            : this()
        {
            this.Icon = Brand.appIcon;
            this.buttonLink = link;
            h1Label.text = h1;
            h2Label.text = h2;
            button.text = buttonText;
            fastDrawPictureBox1.BackgroundImage = sideImage;
            // Draws the image at its natural size, 2 pixels in from the right and bottom edges; a
            // 60x60 image on a 370x111 form lands at Left 308, Top 49. Needs a non-null sideImage.
            if (noImageBorder)
            {
                fastDrawPictureBox1.BackgroundImageLayout = ImageLayout.None;
                fastDrawPictureBox1.Size = fastDrawPictureBox1.BackgroundImage.Size;
                fastDrawPictureBox1.Left = this.Width - fastDrawPictureBox1.Width - 2;
                fastDrawPictureBox1.Top = this.Height - fastDrawPictureBox1.Height - 2;
            }
            this.setPosition();
        }

        public TrayPopup()
        {
            InitializeComponent();

        }

        private void setPosition()
        {
            // Top at the working-area height puts the form just below the visible area; Left keeps
            // its right edge 20 pixels inside the working-area width.
            this.targetSize = this.Size;
            Top = Screen.PrimaryScreen.WorkingArea.Height;
            Left = Screen.PrimaryScreen.WorkingArea.Width - this.Width - 20;
        }

        public void slideFromTray()
        {
            try
            {
                Top = Screen.PrimaryScreen.WorkingArea.Height;

                this.Height = 1;
                this.Show();
                this.TopMost = true;
                // slideUp sleeps between steps, so it runs off the UI thread.
                Thread th = new Thread(slideUp);
                th.Start();
            }
            catch (Exception) { }
        }

        private void slideUp()
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // A working-area height of 1040 and a target height of 111 give a stop position of
            // 929.
            int bottomBorderPosition = workingArea.Height - this.targetSize.Height;
            while (Top > bottomBorderPosition)
            {
                // Steps are 8 pixels, and the last one is trimmed: from Top 933 it moves 4.
                int move = 8;
                int currentTop = Top;
                if (currentTop - move < bottomBorderPosition)
                {
                    move = currentTop - bottomBorderPosition;
                }


                this.BeginInvoke((System.Windows.Forms.MethodInvoker)delegate
                {
                    // Clamped again on the UI thread, as moves queued from a stale Top may
                    // land together.
                    Top = Math.Max(Top - move, bottomBorderPosition);

                    // Keeps the bottom edge pinned to the working-area bottom while the top rises.
                    this.Height = Screen.PrimaryScreen.WorkingArea.Height - Top;

                    this.Invalidate();
                });
                Thread.Sleep(8);


            }
        }

        public void fadeOutAsync()
        {
            try
            {
                // A second click during a fade returns here instead of starting a parallel fade.
                if (fadeOutThread != null && fadeOutThread.IsAlive)
                {
                    return;
                }
                fadeOutThread = new Thread(new ThreadStart(fadeOut));
                fadeOutThread.Start();
            }
            catch (Exception)
            {
                this.Dispose();
            }
        }

        private void fadeOut()
        {
            System.Windows.Forms.MethodInvoker method = null;
            // Opacity drops by 0.02 every 8 ms, so the fade takes about 50 steps, roughly 400 ms.
            var i = 1f;
            while (i > 0f)
            {
                try
                {
                    if (method == null)
                    {
                        // The delegate captures i itself, so it reads i's value when the UI thread
                        // runs it, not when it was queued.
                        method = delegate { this.Opacity = i; this.Invalidate(true); };
                    }

                    this.BeginInvoke(method);
                    Thread.Sleep(8);
                }
                catch (Exception)
                {
                    // If queuing fails, the thread ends without reaching Dispose.
                    return;
                }

                i -= 0.02f;
            }

            this.Invoke((MethodInvoker)delegate { this.Dispose(); });
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            StandardDrawingUtils.DrawStandardFormBackground(e.Graphics, ClientRectangle, Brand.adConfig.PopupBackgroundColorConfig);

            using (var borderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(98, 131, 160)))
            {
                // Width - 1 and Height - 1 keep the lighter outer line inside the client area; the
                // darker line sits one pixel further in.
                e.Graphics.DrawRectangle(borderPen, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);

                borderPen.Color = System.Drawing.Color.FromArgb(4, 46, 81);

                e.Graphics.DrawRectangle(borderPen, 1, 1, ClientRectangle.Width - 3, ClientRectangle.Height - 3);
            }

        }

        /// <summary>
        /// Shared by the labels, picture box, action button and form body.
        /// </summary>
        private void button_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Website.LaunchWebsite(buttonLink);
                this.fadeOutAsync();
            }

        }

        private void closeButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.fadeOutAsync();
            }
        }
    }
}

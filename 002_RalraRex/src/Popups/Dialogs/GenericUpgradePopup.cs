/*
 * Shows an upgrade popup whose heading, captions, button text and link come from the constructor,
 * on a layout built by InitializeComponent. The background is the brand's popup colour fill, with
 * an optional stamp image placed according to an alignment. A left click anywhere on the form
 * opens the link and closes the popup.
 */
using System.Drawing;
using System.Windows.Forms;
using RalraRex.Controls.SkinV2;
using RalraRex.Controls;
using EvveLio.Request;
using RalraRex.Properties;
using RalraRex.Brands;

namespace RalraRex.Popups.Dialogs
{
    public partial class GenericUpgradePopup : AbstractDialogPopup
    {
        /// <summary>
        /// Optional image drawn over the background in OnPaintBackground; when it is null, nothing
        /// extra is drawn.
        /// </summary>
        private Image backgroundStamp;
        private ContentAlignment backgroundStampAlignment = ContentAlignment.BottomCenter;
        private string buttonLink;
        /// <summary>
        /// When sideImage is null, rosetteBox keeps its designer size and position.
        /// </summary>
        public GenericUpgradePopup(Image sideImage, string h1, string h2, string h3, string buttonText, string buttonLink, int imageRightPad = 0, Image backStamp = null, ContentAlignment backStampAlign = ContentAlignment.BottomCenter)
        {
            InitializeComponent();
            this.h1Label.text = h1;
            this.h2Label.text = h2;
            this.h3Label.text = h3;
            this.button.text = buttonText;
            this.buttonLink = buttonLink;
            if (sideImage != null)
            {
                this.rosetteBox.BackgroundImage = sideImage;
                this.rosetteBox.Width = sideImage.Width;
                // Aligns the right edge of the image box with the right edge of the client area.
                this.rosetteBox.Left = this.ClientRectangle.Width - sideImage.Width;
            }
            // Replaces the designer margin of (0,0,10,20): the right padding comes from
            // imageRightPad and the bottom becomes 10.
            this.rosetteBox.Margin = new Padding(0, 0, imageRightPad, 10);

            this.backgroundStamp = backStamp;
            this.backgroundStampAlignment = backStampAlign;

            // Reads Brand.adConfig, so it must be assigned before this runs. It overrides the
            // style set by InitializeComponent.
            button.buttonStyle = Brands.Brand.adConfig.upgradePopupButtonStyle;
        }

        public ButtonStyle buttonStyle
        {
            get
            {
                return button.buttonStyle;
            }
            set
            {
                button.buttonStyle = value;
            }
        }

        /// <summary>
        /// Keeps the designer's placeholder texts and leaves buttonLink null.
        /// </summary>
        public GenericUpgradePopup()
        {
            InitializeComponent();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {

            // Draws the background first, so the stamp lands on top of it.
            StandardDrawingUtils.DrawStandardFormBackground(e.Graphics, this.ClientRectangle, Brand.adConfig.PopupBackgroundColorConfig);

            if (this.backgroundStamp != null)
            {
                int y = 0;
                int x = 0;
                // With a 534x256 client area and a 100x50 stamp, BottomCenter gives x=217 and
                // y=206. A stamp larger than the client area gets negative coordinates and is
                // drawn clipped. Any alignment outside these cases keeps x=0 and y=0.
                switch (this.backgroundStampAlignment)
                {
                    case ContentAlignment.BottomCenter:
                        y = ClientRectangle.Height - this.backgroundStamp.Height;
                        x = (ClientRectangle.Width - this.backgroundStamp.Width) / 2;
                        break;
                    case ContentAlignment.BottomLeft:
                        y = ClientRectangle.Height - this.backgroundStamp.Height;
                        break;
                    case ContentAlignment.BottomRight:
                        y = ClientRectangle.Height - this.backgroundStamp.Height;
                        x = ClientRectangle.Width - this.backgroundStamp.Width;
                        break;
                    case ContentAlignment.MiddleCenter:
                        y = (ClientRectangle.Height - this.backgroundStamp.Height) / 2;
                        x = (ClientRectangle.Width - this.backgroundStamp.Width) / 2;
                        break;
                    case ContentAlignment.MiddleLeft:
                        y = (ClientRectangle.Height - this.backgroundStamp.Height) / 2;
                        break;
                    case ContentAlignment.MiddleRight:
                        y = (ClientRectangle.Height - this.backgroundStamp.Height) / 2;
                        x = ClientRectangle.Width - this.backgroundStamp.Width;
                        break;
                    case ContentAlignment.TopCenter:
                        x = (ClientRectangle.Width - this.backgroundStamp.Width) / 2;
                        break;
                    case ContentAlignment.TopLeft:
                        break;
                    case ContentAlignment.TopRight:
                        x = ClientRectangle.Width - this.backgroundStamp.Width;
                        break;
                    default:
                        break;
                }
                e.Graphics.DrawImage(this.backgroundStamp, x, y);
            }
        }

        /// <summary>
        /// InitializeComponent wires this handler to the form, the table panel, all three labels,
        /// the button and the image box. A left click on any of them therefore acts as the button,
        /// and other mouse buttons do nothing.
        /// </summary>
        private void button_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Website.LaunchWebsite(buttonLink);
                this.Close();
            }
        }
    }
}

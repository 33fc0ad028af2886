/*
 * Shows a branded dialog whose side image, title, three texts and icon all come from Brand. The
 * designer wires every control, and the form itself, to one handler, so a left click anywhere
 * opens the upgrade page and then disposes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using RalraRex.Controls.SkinV2;
using RalraRex.Properties;
using RalraRex.Brands;

namespace RalraRex.Popups.Dialogs
{
	public partial class CongratsPopup : AbstractDialogPopup
	{
		public CongratsPopup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			imageBox.BackgroundImage = Brand.congratsPopupSideImage;
			imageBox.Width = imageBox.BackgroundImage.Width;
			// Pins the image to the bottom-right corner of the client area; with the designer's
			// 584-pixel-wide client area, a 150-pixel-wide image would sit at Left 434.
			imageBox.Left=ClientRectangle.Width-imageBox.Width;
			imageBox.Height = imageBox.BackgroundImage.Height;
			imageBox.Top = ClientRectangle.Height-imageBox.Height;
			this.Text = Brand.appName;
			h1Label.text = Brand.adConfig.congratsPopupConfig.title;
			h2Label.text = Brand.adConfig.congratsPopupConfig.h2label;
			h3Label.text = Brand.adConfig.congratsPopupConfig.h3label;
			this.Icon = Brand.appIcon;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			StandardDrawingUtils.DrawStandardFormBackground(e.Graphics, ClientRectangle, Brand.adConfig.PopupBackgroundColorConfig);
		}

		private void button_MouseClick(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				Website.LaunchWebsite(Brand.partnerId, "upgrade&reason=firstbackup");
				Dispose();
			}
		}
	}
}

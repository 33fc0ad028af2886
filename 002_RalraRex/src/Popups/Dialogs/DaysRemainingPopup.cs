/*
 * Shows a trial-expiry dialog whose title and 14-block progress strip come from the cached trial
 * days left. The constructor builds the controls, subscribes to settings changes, applies the
 * brand logo and icon, then calls init. Each settings change reruns init, so the text and blocks
 * follow the current cached value. The upgrade button opens the website and closes the dialog, and
 * the checkbox simply closes it.
 */
using RalraRex.Brands;
using RalraRex.Controls;
using RalraRex.Controls.Bubbles.Settings;
using RalraRex.Controls.SkinV2;
using RalraRex.Properties;
using ConvertXralDLL;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalraRex.Popups.Dialogs
{
	public class DaysRemainingPopup : AbstractDialogPopup
	{
		private System.ComponentModel.IContainer components;

		private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel1;

		private RalraRex.Controls.FastDrawPictureBox logoBox;

		private RalraRex.Controls.SkinV2.ShadowLabel titleLabel;

		private RalraRex.Controls.SkinV2.Button upgradeButton;

		private RalraRex.Popups.Dialogs.DaysRemaining.DaysRemainingInnerPanel daysRemainingInnerPanel1;

		private System.Windows.Forms.CheckBox continueCheckBox;

		private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel2;

		private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel3;

		private RalraRex.Controls.FastDrawPictureBox progress1;

		private RalraRex.Controls.FastDrawPictureBox progress2;

		private RalraRex.Controls.FastDrawPictureBox progress3;

		private RalraRex.Controls.FastDrawPictureBox progress4;

		private RalraRex.Controls.FastDrawPictureBox progress5;

		private RalraRex.Controls.FastDrawPictureBox progress6;

		private RalraRex.Controls.FastDrawPictureBox progress7;

		private RalraRex.Controls.FastDrawPictureBox progress8;

		private RalraRex.Controls.FastDrawPictureBox progress9;

		private RalraRex.Controls.FastDrawPictureBox progress10;

		private RalraRex.Controls.FastDrawPictureBox progress11;

		private RalraRex.Controls.FastDrawPictureBox progress12;

		private RalraRex.Controls.FastDrawPictureBox progress13;

		private RalraRex.Controls.FastDrawPictureBox progress14;

		public DaysRemainingPopup()
		{
			// Must run before init, because setProgress looks up the blocks by control name.
			this.InitializeComponent();
			Settings.SettingsChaged += new EventHandler(this.Settings_SettingsChaged);
			this.logoBox.BackgroundImage = Brand.LogoWithName;
			this.Icon = Brand.appIcon;
			this.init();
		}

		private void init()
		{
			if (Settings.cachedSettings.TrialDaysLeft > 0)
			{
				// The shown count is capped at 14; for example, 20 days left reads as 14, while
				// zero or fewer days gives the expired text.
				this.titleLabel.text = string.Format("Your {0} Trial will expire in {1} Days", Brand.appName, (Settings.cachedSettings.TrialDaysLeft > 14) ? 14 : Settings.cachedSettings.TrialDaysLeft);
			}
			else
			{
				this.titleLabel.text = string.Format("Your {0} Trial has expired", Brand.appName);
			}
			// Filled blocks equal 14 minus the days left: 9 left fills 5, 0 or fewer days fills
			// all 14 after the cap, and 20 left gives -6, which leaves every block empty.
			this.setProgress(14 - Settings.cachedSettings.TrialDaysLeft);
			base.Invalidate(true);
		}

		private void Settings_SettingsChaged(object sender, EventArgs e)
		{
			this.init();
		}

		private void setProgress(int progress)
		{
			// Resets all blocks first so that a rerun with fewer elapsed days clears earlier
			// fills. A name that is not found yields null, and the swallowed exception skips that
			// block.
			for (int i = 1; i <= 14; i++)
			{
				try
				{
					FastDrawPictureBox block = (FastDrawPictureBox)this.Controls["progress" + i];
					block.BackgroundImage = Resources.trialProgressBlock;
				}
				catch (Exception)
				{
				}
			}
			if (progress > 14)
			{
				progress = 14;
			}
			if (progress < 0)
			{
				return;
			}
			// Fills blocks 1 through progress, left to right.
			for (int j = 1; j <= progress; j++)
			{
				try
				{
					FastDrawPictureBox block = (FastDrawPictureBox)this.Controls["progress" + j];
					block.BackgroundImage = Resources.trialProgressBlockFill;
				}
				catch (Exception)
				{
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			StandardDrawingUtils.DrawStandardFormBackground(e.Graphics, base.ClientRectangle);
			// The gradient covers the top 56 pixels behind the logo, with a divider line drawn at
			// y 56.
			using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, 56), Color.FromArgb(228, 237, 241), Color.FromArgb(189, 220, 237)))
			{
				e.Graphics.FillRectangle(linearGradientBrush, 0, 0, base.ClientRectangle.Width - 1, 56);
			}
			using (Pen pen = new Pen(Color.FromArgb(162, 197, 219)))
			{
				e.Graphics.DrawLine(pen, new Point(0, 56), new Point(base.ClientRectangle.Width, 56));
			}
		}

		private void upgradeButton_MouseClick(object sender, MouseEventArgs e)
		{
			// Only a left click acts.
			if (e.Button == MouseButtons.Left)
			{
				Website.LaunchWebsite(Brand.partnerId, "upgrade&reason=daysremaining");
				base.Close();
			}
		}

		private void continueCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			// Any click closes the dialog; the checked state is never read.
			base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never assigns components, so the null check matters.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The progress blocks sit 32 pixels apart at y 108, and each name must stay "progress"
		/// plus its index for setProgress to find it.
		/// </summary>
		private void InitializeComponent()
		{
			RalraRex.Controls.SkinV2.ButtonStyle buttonStyle = new RalraRex.Controls.SkinV2.ButtonStyle();
			this.shadowLabel1 = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.logoBox = new RalraRex.Controls.FastDrawPictureBox();
			this.titleLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.upgradeButton = new RalraRex.Controls.SkinV2.Button();
			this.daysRemainingInnerPanel1 = new RalraRex.Popups.Dialogs.DaysRemaining.DaysRemainingInnerPanel();
			this.continueCheckBox = new System.Windows.Forms.CheckBox();
			this.shadowLabel2 = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.shadowLabel3 = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.progress1 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress2 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress3 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress4 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress5 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress6 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress7 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress8 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress9 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress10 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress11 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress12 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress13 = new RalraRex.Controls.FastDrawPictureBox();
			this.progress14 = new RalraRex.Controls.FastDrawPictureBox();
			base.SuspendLayout();
			this.shadowLabel1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.shadowLabel1.antiAlias = true;
			this.shadowLabel1.autoSize = false;
			this.shadowLabel1.BackColor = Color.Transparent;
			this.shadowLabel1.drawShadow = true;
			this.shadowLabel1.Font = new Font("Microsoft Sans Serif", 16f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			this.shadowLabel1.ForeColor = Color.FromArgb(65, 83, 102);
			this.shadowLabel1.gradientColor = Color.FromArgb(156, 177, 195);
			this.shadowLabel1.Location = new Point(349, 14);
			this.shadowLabel1.Margin = new Padding(4, 5, 4, 5);
			this.shadowLabel1.Name = "shadowLabel1";
			this.shadowLabel1.Size = new Size(222, 27);
			this.shadowLabel1.TabIndex = 0;
			this.shadowLabel1.text = "Trial Expiry Notice";
			this.shadowLabel1.textAlignment = ContentAlignment.MiddleRight;
			this.shadowLabel1.useGradient = true;
			this.logoBox.BackColor = Color.Transparent;
			this.logoBox.BackgroundImageLayout = ImageLayout.Center;
			this.logoBox.Location = new Point(1, 1);
			this.logoBox.Name = "logoBox";
			this.logoBox.Size = new Size(224, 55);
			this.logoBox.TabIndex = 1;
			this.titleLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.titleLabel.antiAlias = true;
			this.titleLabel.autoSize = false;
			this.titleLabel.BackColor = Color.Transparent;
			this.titleLabel.drawShadow = true;
			this.titleLabel.Font = new Font("Microsoft Sans Serif", 15.25f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			this.titleLabel.ForeColor = Color.FromArgb(55, 55, 55);
			this.titleLabel.gradientColor = Color.FromArgb(55, 55, 55);
			this.titleLabel.Location = new Point(18, 73);
			this.titleLabel.Margin = new Padding(2);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new Size(550, 22);
			this.titleLabel.TabIndex = 2;
			this.titleLabel.text = "Your [BRAND] Trial will expire in 7 Days";
			this.titleLabel.textAlignment = ContentAlignment.MiddleLeft;
			this.titleLabel.useGradient = false;
			this.upgradeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.upgradeButton.BackColor = Color.Transparent;
			this.upgradeButton.buttonStyle = buttonStyle;
			this.upgradeButton.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			this.upgradeButton.ForeColor = Color.White;
			this.upgradeButton.hoverIcon = null;
			this.upgradeButton.icon = null;
			this.upgradeButton.iconLeftPadding = 8;
			this.upgradeButton.leftAlignIcon = true;
			this.upgradeButton.Location = new Point(406, 271);
			this.upgradeButton.Name = "upgradeButton";
			this.upgradeButton.predifinedButtonStyle = ButtonStyleFactory.ButtonStyles.BLUE_BG_WHITE_TXT_NO_ICON;
			this.upgradeButton.radius = 3f;
			this.upgradeButton.showBackground = true;
			this.upgradeButton.showIconSeperator = false;
			this.upgradeButton.Size = new Size(171, 39);
			this.upgradeButton.TabIndex = 3;
			this.upgradeButton.text = "Upgrade Now";
			this.upgradeButton.textAlignment = StringAlignment.Center;
			this.upgradeButton.MouseClick += new MouseEventHandler(this.upgradeButton_MouseClick);
			this.daysRemainingInnerPanel1.BackColor = Color.Transparent;
			this.daysRemainingInnerPanel1.Location = new Point(15, 153);
			this.daysRemainingInnerPanel1.Margin = new Padding(10, 3, 3, 3);
			this.daysRemainingInnerPanel1.Name = "daysRemainingInnerPanel1";
			this.daysRemainingInnerPanel1.panelColor = Color.FromArgb(230, 244, 251);
			this.daysRemainingInnerPanel1.Size = new Size(563, 101);
			this.daysRemainingInnerPanel1.TabIndex = 4;
			this.continueCheckBox.AutoSize = true;
			this.continueCheckBox.BackColor = Color.Transparent;
			this.continueCheckBox.Font = new Font("Microsoft Sans Serif", 12.75f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			this.continueCheckBox.ForeColor = Color.FromArgb(116, 116, 116);
			this.continueCheckBox.Location = new Point(18, 284);
			this.continueCheckBox.Name = "continueCheckBox";
			this.continueCheckBox.Size = new Size(165, 20);
			this.continueCheckBox.TabIndex = 5;
			this.continueCheckBox.Text = "Continue with Free Trial";
			this.continueCheckBox.UseVisualStyleBackColor = false;
			this.continueCheckBox.MouseClick += new MouseEventHandler(this.continueCheckBox_MouseClick);
			this.shadowLabel2.antiAlias = false;
			this.shadowLabel2.autoSize = true;
			this.shadowLabel2.BackColor = Color.Transparent;
			this.shadowLabel2.drawShadow = true;
			this.shadowLabel2.Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			this.shadowLabel2.ForeColor = Color.FromArgb(82, 82, 82);
			this.shadowLabel2.gradientColor = SystemColors.ControlText;
			this.shadowLabel2.Location = new Point(20, 112);
			this.shadowLabel2.Margin = new Padding(2);
			this.shadowLabel2.Name = "shadowLabel2";
			this.shadowLabel2.Size = new Size(45, 18);
			this.shadowLabel2.TabIndex = 6;
			this.shadowLabel2.text = "Day 1";
			this.shadowLabel2.textAlignment = ContentAlignment.MiddleLeft;
			this.shadowLabel2.useGradient = false;
			this.shadowLabel3.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.shadowLabel3.antiAlias = false;
			this.shadowLabel3.autoSize = true;
			this.shadowLabel3.BackColor = Color.Transparent;
			this.shadowLabel3.drawShadow = true;
			this.shadowLabel3.Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			this.shadowLabel3.ForeColor = Color.FromArgb(82, 82, 82);
			this.shadowLabel3.gradientColor = SystemColors.ControlText;
			this.shadowLabel3.Location = new Point(532, 112);
			this.shadowLabel3.Margin = new Padding(2);
			this.shadowLabel3.Name = "shadowLabel3";
			this.shadowLabel3.Size = new Size(52, 18);
			this.shadowLabel3.TabIndex = 7;
			this.shadowLabel3.text = "Day 14";
			this.shadowLabel3.textAlignment = ContentAlignment.MiddleLeft;
			this.shadowLabel3.useGradient = false;
			this.progress1.BackColor = Color.Transparent;
			this.progress1.BackgroundImage = Resources.trialProgressBlock;
			this.progress1.Location = new Point(74, 108);
			this.progress1.Name = "progress1";
			this.progress1.Size = new Size(26, 26);
			this.progress1.TabIndex = 8;
			this.progress2.BackColor = Color.Transparent;
			this.progress2.BackgroundImage = Resources.trialProgressBlock;
			this.progress2.Location = new Point(106, 108);
			this.progress2.Name = "progress2";
			this.progress2.Size = new Size(26, 26);
			this.progress2.TabIndex = 9;
			this.progress3.BackColor = Color.Transparent;
			this.progress3.BackgroundImage = Resources.trialProgressBlock;
			this.progress3.Location = new Point(138, 108);
			this.progress3.Name = "progress3";
			this.progress3.Size = new Size(26, 26);
			this.progress3.TabIndex = 10;
			this.progress4.BackColor = Color.Transparent;
			this.progress4.BackgroundImage = Resources.trialProgressBlock;
			this.progress4.Location = new Point(170, 108);
			this.progress4.Name = "progress4";
			this.progress4.Size = new Size(26, 26);
			this.progress4.TabIndex = 11;
			this.progress5.BackColor = Color.Transparent;
			this.progress5.BackgroundImage = Resources.trialProgressBlock;
			this.progress5.Location = new Point(202, 108);
			this.progress5.Name = "progress5";
			this.progress5.Size = new Size(26, 26);
			this.progress5.TabIndex = 12;
			this.progress6.BackColor = Color.Transparent;
			this.progress6.BackgroundImage = Resources.trialProgressBlock;
			this.progress6.Location = new Point(234, 108);
			this.progress6.Name = "progress6";
			this.progress6.Size = new Size(26, 26);
			this.progress6.TabIndex = 13;
			this.progress7.BackColor = Color.Transparent;
			this.progress7.BackgroundImage = Resources.trialProgressBlock;
			this.progress7.Location = new Point(266, 108);
			this.progress7.Name = "progress7";
			this.progress7.Size = new Size(26, 26);
			this.progress7.TabIndex = 14;
			this.progress8.BackColor = Color.Transparent;
			this.progress8.BackgroundImage = Resources.trialProgressBlock;
			this.progress8.Location = new Point(298, 108);
			this.progress8.Name = "progress8";
			this.progress8.Size = new Size(26, 26);
			this.progress8.TabIndex = 15;
			this.progress9.BackColor = Color.Transparent;
			this.progress9.BackgroundImage = Resources.trialProgressBlock;
			this.progress9.Location = new Point(330, 108);
			this.progress9.Name = "progress9";
			this.progress9.Size = new Size(26, 26);
			this.progress9.TabIndex = 16;
			this.progress10.BackColor = Color.Transparent;
			this.progress10.BackgroundImage = Resources.trialProgressBlock;
			this.progress10.Location = new Point(362, 108);
			this.progress10.Name = "progress10";
			this.progress10.Size = new Size(26, 26);
			this.progress10.TabIndex = 17;
			this.progress11.BackColor = Color.Transparent;
			this.progress11.BackgroundImage = Resources.trialProgressBlock;
			this.progress11.Location = new Point(394, 108);
			this.progress11.Name = "progress11";
			this.progress11.Size = new Size(26, 26);
			this.progress11.TabIndex = 18;
			this.progress12.BackColor = Color.Transparent;
			this.progress12.BackgroundImage = Resources.trialProgressBlock;
			this.progress12.Location = new Point(426, 108);
			this.progress12.Name = "progress12";
			this.progress12.Size = new Size(26, 26);
			this.progress12.TabIndex = 19;
			this.progress13.BackColor = Color.Transparent;
			this.progress13.BackgroundImage = Resources.trialProgressBlock;
			this.progress13.Location = new Point(458, 108);
			this.progress13.Name = "progress13";
			this.progress13.Size = new Size(26, 26);
			this.progress13.TabIndex = 20;
			this.progress14.BackColor = Color.Transparent;
			this.progress14.BackgroundImage = Resources.trialProgressBlock;
			this.progress14.Location = new Point(490, 108);
			this.progress14.Name = "progress14";
			this.progress14.Size = new Size(26, 26);
			this.progress14.TabIndex = 21;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(595, 327);
			base.Controls.Add(this.progress14);
			base.Controls.Add(this.progress13);
			base.Controls.Add(this.progress12);
			base.Controls.Add(this.progress11);
			base.Controls.Add(this.progress10);
			base.Controls.Add(this.progress9);
			base.Controls.Add(this.progress8);
			base.Controls.Add(this.progress7);
			base.Controls.Add(this.progress6);
			base.Controls.Add(this.progress5);
			base.Controls.Add(this.progress4);
			base.Controls.Add(this.progress3);
			base.Controls.Add(this.progress2);
			base.Controls.Add(this.progress1);
			base.Controls.Add(this.shadowLabel3);
			base.Controls.Add(this.shadowLabel2);
			base.Controls.Add(this.continueCheckBox);
			base.Controls.Add(this.daysRemainingInnerPanel1);
			base.Controls.Add(this.upgradeButton);
			base.Controls.Add(this.titleLabel);
			base.Controls.Add(this.logoBox);
			base.Controls.Add(this.shadowLabel1);
			base.Name = "DaysRemainingPopup";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}

namespace RalraRex.Panels
{
    partial class FooterPanel
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle1 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.shadowLabel1 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.buyLicenceButton = new RalraRex.Controls.SkinV2.Button();
            this.SuspendLayout();
            // 
            // shadowLabel1
            // 
            this.shadowLabel1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.shadowLabel1.antiAlias = true;
            this.shadowLabel1.autoSize = false;
            this.shadowLabel1.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel1.drawShadow = false;
            this.shadowLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel1.ForeColor = System.Drawing.Color.FromArgb(31, 31, 31);
            this.shadowLabel1.gradientColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.shadowLabel1.Location = new System.Drawing.Point(8, 7);
            this.shadowLabel1.Margin = new System.Windows.Forms.Padding(2);
            this.shadowLabel1.Name = "shadowLabel1";
            this.shadowLabel1.Size = new System.Drawing.Size(384, 37);
            this.shadowLabel1.TabIndex = 8;
            this.shadowLabel1.text = "WARNING: Your Files Are Not Protected";
            this.shadowLabel1.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel1.useGradient = false;
            this.shadowLabel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.buyLicenceButton_MouseClick);
            // 
            // buyLicenceButton
            // 
            this.buyLicenceButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buyLicenceButton.BackColor = System.Drawing.Color.Transparent;
            this.buyLicenceButton.buttonStyle = buttonStyle1;
            this.buyLicenceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buyLicenceButton.ForeColor = System.Drawing.Color.White;
            this.buyLicenceButton.hoverIcon = null;
            this.buyLicenceButton.icon = RalraRex.Properties.Resources.whiteRightArrow;
            this.buyLicenceButton.iconLeftPadding = 8;
            this.buyLicenceButton.leftAlignIcon = false;
            this.buyLicenceButton.Location = new System.Drawing.Point(390, 7);
            this.buyLicenceButton.Name = "buyLicenceButton";
            this.buyLicenceButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.GREEN;
            this.buyLicenceButton.radius = 3F;
            this.buyLicenceButton.showBackground = true;
            this.buyLicenceButton.showIconSeperator = true;
            this.buyLicenceButton.Size = new System.Drawing.Size(165, 35);
            this.buyLicenceButton.TabIndex = 7;
            this.buyLicenceButton.text = "Protect Now";
            this.buyLicenceButton.textAlignment = System.Drawing.StringAlignment.Center;
            this.buyLicenceButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.buyLicenceButton_MouseClick);
            // 
            // FooterPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.buyLicenceButton);
            this.Controls.Add(this.shadowLabel1);
            this.Name = "FooterPanel";
            this.Size = new System.Drawing.Size(567, 56);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.buyLicenceButton_MouseClick);
            this.ResumeLayout(false);
        }

        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel1;
        private RalraRex.Controls.SkinV2.Button buyLicenceButton;
    }
}

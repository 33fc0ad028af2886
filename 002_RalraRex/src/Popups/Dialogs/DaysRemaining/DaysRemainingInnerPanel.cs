/*
 * Shows a fixed panel with a bold gradient heading above four upgrade benefits, each beside a tick
 * image, laid out in two columns of two. The constructor's InitializeComponent call sets all
 * content and layout, and the panel holds no other state or event handlers.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using RalraRex.Controls;
using RalraRex.Controls.SkinV2;
using RalraRex.Messages;

using RalraRex.Popups.Panels;
using RalraRex.Popups;


namespace RalraRex.Popups.Dialogs.DaysRemaining
{
    public class DaysRemainingInnerPanel : RalraRex.Controls.SkinV2.Panel
    {
        #region private data

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// shadowLabel1 is the heading and is anchored top-right, while the other labels keep
        /// default anchoring.
        /// </summary>
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel1;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel2;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel3;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel4;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel5;
        /// <summary>
        /// Each tick sits 30 pixels left of its label, at x 55 beside x 85 and at x 297 beside x
        /// 327.
        /// </summary>
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox1;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox2;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox3;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox4;

        #endregion

        public DaysRemainingInnerPanel()
        {
            InitializeComponent();
        }
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // InitializeComponent never assigns components, so only the base disposal runs.
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.shadowLabel1 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel2 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel3 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel4 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel5 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fastDrawPictureBox1 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox2 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox3 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox4 = new RalraRex.Controls.FastDrawPictureBox();
            this.SuspendLayout();
            // 
            // shadowLabel1
            // 
            this.shadowLabel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.shadowLabel1.autoSize = false;
            this.shadowLabel1.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(83)))), ((int)(((byte)(102)))));
            this.shadowLabel1.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(177)))), ((int)(((byte)(195)))));
            this.shadowLabel1.Location = new System.Drawing.Point(16, 8);
            this.shadowLabel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.shadowLabel1.Name = "shadowLabel1";
            this.shadowLabel1.Size = new System.Drawing.Size(222, 23);
            this.shadowLabel1.TabIndex = 1;
            this.shadowLabel1.text = "Upgrade today to receive...";
            this.shadowLabel1.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel1.useGradient = true;
            // 
            // shadowLabel2
            // 
            this.shadowLabel2.autoSize = false;
            this.shadowLabel2.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel2.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel2.Location = new System.Drawing.Point(85, 38);
            this.shadowLabel2.Margin = new System.Windows.Forms.Padding(2);
            this.shadowLabel2.Name = "shadowLabel2";
            this.shadowLabel2.Size = new System.Drawing.Size(205, 22);
            this.shadowLabel2.TabIndex = 3;
            this.shadowLabel2.text = "Unlimited Online Backup";
            this.shadowLabel2.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel2.useGradient = false;
            // 
            // shadowLabel3
            // 
            this.shadowLabel3.autoSize = false;
            this.shadowLabel3.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel3.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel3.Location = new System.Drawing.Point(85, 64);
            this.shadowLabel3.Margin = new System.Windows.Forms.Padding(2);
            this.shadowLabel3.Name = "shadowLabel3";
            this.shadowLabel3.Size = new System.Drawing.Size(205, 22);
            this.shadowLabel3.TabIndex = 4;
            this.shadowLabel3.text = "Access Files Anywhere";
            this.shadowLabel3.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel3.useGradient = false;
            // 
            // shadowLabel4
            // 
            this.shadowLabel4.autoSize = false;
            this.shadowLabel4.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel4.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel4.Location = new System.Drawing.Point(327, 64);
            this.shadowLabel4.Margin = new System.Windows.Forms.Padding(2);
            this.shadowLabel4.Name = "shadowLabel4";
            this.shadowLabel4.Size = new System.Drawing.Size(198, 22);
            this.shadowLabel4.TabIndex = 6;
            this.shadowLabel4.text = "Sync Multiple Computers";
            this.shadowLabel4.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel4.useGradient = false;
            // 
            // shadowLabel5
            // 
            this.shadowLabel5.autoSize = false;
            this.shadowLabel5.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel5.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.shadowLabel5.Location = new System.Drawing.Point(327, 38);
            this.shadowLabel5.Margin = new System.Windows.Forms.Padding(2);
            this.shadowLabel5.Name = "shadowLabel5";
            this.shadowLabel5.Size = new System.Drawing.Size(198, 22);
            this.shadowLabel5.TabIndex = 5;
            this.shadowLabel5.text = "100% Automated Backup";
            this.shadowLabel5.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.shadowLabel5.useGradient = false;
            // 
            // fastDrawPictureBox1
            // 
            this.fastDrawPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox1.BackgroundImage = global::RalraRex.Properties.Resources.blackTick;
            this.fastDrawPictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox1.Location = new System.Drawing.Point(55, 39);
            this.fastDrawPictureBox1.Name = "fastDrawPictureBox1";
            this.fastDrawPictureBox1.Size = new System.Drawing.Size(25, 21);
            this.fastDrawPictureBox1.TabIndex = 7;
            // 
            // fastDrawPictureBox2
            // 
            this.fastDrawPictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox2.BackgroundImage = global::RalraRex.Properties.Resources.blackTick;
            this.fastDrawPictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox2.Location = new System.Drawing.Point(55, 64);
            this.fastDrawPictureBox2.Name = "fastDrawPictureBox2";
            this.fastDrawPictureBox2.Size = new System.Drawing.Size(25, 21);
            this.fastDrawPictureBox2.TabIndex = 8;
            // 
            // fastDrawPictureBox3
            // 
            this.fastDrawPictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox3.BackgroundImage = global::RalraRex.Properties.Resources.blackTick;
            this.fastDrawPictureBox3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox3.Location = new System.Drawing.Point(297, 39);
            this.fastDrawPictureBox3.Name = "fastDrawPictureBox3";
            this.fastDrawPictureBox3.Size = new System.Drawing.Size(25, 21);
            this.fastDrawPictureBox3.TabIndex = 9;
            // 
            // fastDrawPictureBox4
            // 
            this.fastDrawPictureBox4.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox4.BackgroundImage = global::RalraRex.Properties.Resources.blackTick;
            this.fastDrawPictureBox4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox4.Location = new System.Drawing.Point(297, 64);
            this.fastDrawPictureBox4.Name = "fastDrawPictureBox4";
            this.fastDrawPictureBox4.Size = new System.Drawing.Size(25, 21);
            this.fastDrawPictureBox4.TabIndex = 10;
            // 
            // DaysRemainingInnerPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fastDrawPictureBox4);
            this.Controls.Add(this.fastDrawPictureBox3);
            this.Controls.Add(this.fastDrawPictureBox2);
            this.Controls.Add(this.fastDrawPictureBox1);
            this.Controls.Add(this.shadowLabel4);
            this.Controls.Add(this.shadowLabel5);
            this.Controls.Add(this.shadowLabel3);
            this.Controls.Add(this.shadowLabel2);
            this.Controls.Add(this.shadowLabel1);
            this.Name = "DaysRemainingInnerPanel";
            this.Size = new System.Drawing.Size(563, 101);
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}

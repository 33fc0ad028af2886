using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// A transparent label that draws its text in ForeColor, or in a top-to-bottom gradient from
    /// ForeColor to gradientColor, with an optional one-pixel white shadow below it.
    /// </summary>
    public class ShadowLabel : Control
    {
        private string _text = "";
        private bool _autoSize;
        private bool _antiAlias;
        private bool _drawShadow;
        private bool _useGradient;
        private Color _gradientColor;
        private ContentAlignment _textAlignment = ContentAlignment.TopLeft;

        public ShadowLabel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; fitText(); Invalidate(); }
        }

        /// <summary>
        /// When true, the label resizes itself to its text.
        /// </summary>
        public bool autoSize
        {
            get { return _autoSize; }
            set { _autoSize = value; fitText(); }
        }

        public bool antiAlias
        {
            get { return _antiAlias; }
            set { _antiAlias = value; Invalidate(); }
        }

        public bool drawShadow
        {
            get { return _drawShadow; }
            set { _drawShadow = value; Invalidate(); }
        }

        public bool useGradient
        {
            get { return _useGradient; }
            set { _useGradient = value; Invalidate(); }
        }

        public Color gradientColor
        {
            get { return _gradientColor; }
            set { _gradientColor = value; Invalidate(); }
        }

        public ContentAlignment textAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; Invalidate(); }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            fitText();
        }

        void fitText()
        {
            if (!_autoSize)
            {
                return;
            }
            Size = Size.Ceiling(StandardDrawingUtils.measureString(_text, Font)) + new Size(1, 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.TextRenderingHint = _antiAlias ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            int a = (int)_textAlignment;
            using (StringFormat format = new StringFormat())
            {
                // ContentAlignment is one bit per cell: 0x111 is the left column, 0x222 the middle
                // one; values below 0x10 are the top row, below 0x100 the middle row.
                format.Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                format.LineAlignment = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far;
                RectangleF r = ClientRectangle;
                if (_drawShadow)
                {
                    using (SolidBrush shadow = new SolidBrush(Color.FromArgb(160, Color.White)))
                    {
                        g.DrawString(_text, Font, shadow, new RectangleF(r.X, r.Y + 1, r.Width, r.Height), format);
                    }
                }
                using (Brush brush = _useGradient && Width > 0 && Height > 0 ? (Brush)new LinearGradientBrush(ClientRectangle, ForeColor, _gradientColor, LinearGradientMode.Vertical) : new SolidBrush(ForeColor))
                {
                    g.DrawString(_text, Font, brush, r, format);
                }
            }
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// A navigation bar button: buttonImage above the caption, lit while the mouse is over it
    /// and darker while pressed.
    /// </summary>
    public class NavButton : Control
    {
        private Image _buttonImage;
        private string _text = "";
        private bool hover;
        private bool pressed;

        public NavButton()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        public Image buttonImage
        {
            get { return _buttonImage; }
            set { _buttonImage = value; Invalidate(); }
        }

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; Invalidate(); }
        }

        /// <summary>
        /// Sets the width to the wider of the image and the caption in the current Font, plus a
        /// margin on each side.
        /// </summary>
        public void updateSize()
        {
            int textWidth = (int)Math.Ceiling(StandardDrawingUtils.measureString(_text, Font).Width);
            Width = Math.Max(textWidth, _buttonImage == null ? 0 : _buttonImage.Width) + 8;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (hover && Width > 1 && Height > 1)
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = StandardDrawingUtils.roundedRectangle(new RectangleF(0, 0, Width - 1, Height - 1), 4))
                using (SolidBrush brush = new SolidBrush(pressed ? Color.FromArgb(40, Color.Black) : Color.FromArgb(90, Color.White)))
                {
                    g.FillPath(brush, path);
                }
            }
            float textHeight = g.MeasureString(_text, Font).Height;
            int imageHeight = _buttonImage == null ? 0 : _buttonImage.Height;
            float top = (Height - imageHeight - textHeight) / 2;
            if (_buttonImage != null)
            {
                g.DrawImage(_buttonImage, (Width - _buttonImage.Width) / 2, top, _buttonImage.Width, imageHeight);
            }
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush brush = new SolidBrush(ForeColor))
            {
                format.Alignment = StringAlignment.Center;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                g.DrawString(_text, Font, brush, new RectangleF(0, top + imageHeight, Width, textHeight), format);
            }
        }
    }

    /// <summary>
    /// A two-pixel vertical separator: a dark line with a light line to its right.
    /// </summary>
    public class NavDivider : Control
    {
        public NavDivider()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Pen dark = new Pen(Color.FromArgb(60, Color.Black)))
            using (Pen light = new Pen(Color.FromArgb(160, Color.White)))
            {
                e.Graphics.DrawLine(dark, 0, 0, 0, Height);
                e.Graphics.DrawLine(light, 1, 0, 1, Height);
            }
        }
    }
}

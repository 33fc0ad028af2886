using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// A rounded gradient button in its ButtonStyle's colours, with an optional icon set off by a
    /// separator line. It raises Click and MouseClick like any control.
    /// </summary>
    public class Button : Control
    {
        private ButtonStyle _buttonStyle;
        private ButtonStyleFactory.ButtonStyles _predifinedButtonStyle;
        private Image _icon;
        private string _text = "";
        private StringAlignment _textAlignment = StringAlignment.Center;
        private bool hover;
        private bool pressed;

        public Button()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// May be null; the button then paints the plain default style.
        /// </summary>
        public ButtonStyle buttonStyle
        {
            get { return _buttonStyle; }
            set { _buttonStyle = value; Invalidate(); }
        }

        /// <summary>
        /// Setting any value but Unknown replaces buttonStyle with that predefined style.
        /// </summary>
        public ButtonStyleFactory.ButtonStyles predifinedButtonStyle
        {
            get { return _predifinedButtonStyle; }
            set
            {
                _predifinedButtonStyle = value;
                if (value != ButtonStyleFactory.ButtonStyles.Unknown)
                {
                    buttonStyle = ButtonStyleFactory.getButtonStyle(value);
                }
            }
        }

        public Image icon
        {
            get { return _icon; }
            set { _icon = value; Invalidate(); }
        }

        /// <summary>
        /// Shown instead of icon while the mouse is over the button.
        /// </summary>
        public Image hoverIcon { get; set; }

        /// <summary>
        /// The gap between the icon and the button edge on its side.
        /// </summary>
        public int iconLeftPadding { get; set; }

        /// <summary>
        /// The icon sits on the left when true, otherwise on the right.
        /// </summary>
        public bool leftAlignIcon { get; set; }

        public float radius { get; set; }
        public bool showBackground { get; set; }
        public bool showIconSeperator { get; set; }

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; Invalidate(); }
        }

        public StringAlignment textAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; Invalidate(); }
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
            pressed = e.Button == MouseButtons.Left;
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
            ButtonStyle style = _buttonStyle ?? new ButtonStyle();
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF r = new RectangleF(0, 0, Width - 1, Height - 1);
            if (showBackground && r.Width > 0 && r.Height > 0)
            {
                using (GraphicsPath path = StandardDrawingUtils.roundedRectangle(r, radius))
                using (LinearGradientBrush brush = new LinearGradientBrush(r, pressed ? style.bottom : style.top, pressed ? style.top : style.bottom, LinearGradientMode.Vertical))
                using (Pen border = new Pen(style.border))
                using (Pen shine = new Pen(style.highlight))
                {
                    g.FillPath(brush, path);
                    if (hover)
                    {
                        using (SolidBrush glow = new SolidBrush(Color.FromArgb(40, style.highlight)))
                        {
                            g.FillPath(glow, path);
                        }
                    }
                    g.DrawLine(shine, radius, 1, Width - 1 - radius, 1);
                    g.DrawPath(border, path);
                }
            }
            RectangleF textArea = new RectangleF(4, 0, Width - 8, Height);
            Image img = hover && hoverIcon != null ? hoverIcon : _icon;
            if (img != null)
            {
                float x = leftAlignIcon ? iconLeftPadding : Width - iconLeftPadding - img.Width;
                g.DrawImage(img, x, (Height - img.Height) / 2f, img.Width, img.Height);
                float lineX = leftAlignIcon ? x + img.Width + iconLeftPadding : x - iconLeftPadding;
                if (showIconSeperator)
                {
                    using (Pen line = new Pen(style.separator))
                    using (Pen shine = new Pen(style.highlight))
                    {
                        g.DrawLine(line, lineX, 3, lineX, Height - 4);
                        g.DrawLine(shine, lineX + 1, 3, lineX + 1, Height - 4);
                    }
                }
                textArea = leftAlignIcon ? RectangleF.FromLTRB(lineX + 2, 0, Width - 4, Height) : RectangleF.FromLTRB(4, 0, lineX - 2, Height);
            }
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush shadow = new SolidBrush(style.textShadow))
            using (SolidBrush brush = new SolidBrush(style.text.IsEmpty ? ForeColor : style.text))
            {
                format.Alignment = _textAlignment;
                format.LineAlignment = StringAlignment.Center;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                if (showBackground)
                {
                    g.DrawString(_text, Font, shadow, new RectangleF(textArea.X, textArea.Y + 1, textArea.Width, textArea.Height), format);
                }
                g.DrawString(_text, Font, brush, textArea, format);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// A rounded progress bar for a fraction 0..1. With AnimateProgress the bar moves towards
    /// value by ProgressAnimationSpeed percent per tick; with AnimatePattern its stripes move by
    /// PatternAnimationSpeed pixels per tick (25 ticks a second).
    /// </summary>
    public class ProgressBar : Control
    {
        public enum ColorThemeType
        {
            Light_Blue,
            Light_Green,
            Green
        }

        // Top and bottom fill colours per theme, in ColorThemeType order.
        private static readonly Color[] themeColors = { Color.FromArgb(150, 210, 245), Color.FromArgb(70, 160, 220), Color.FromArgb(170, 230, 140), Color.FromArgb(100, 190, 70), Color.FromArgb(90, 180, 60), Color.FromArgb(40, 130, 20) };

        private readonly Timer timer = new Timer();
        private float _value;
        private float shown;
        private float patternOffset;
        private ColorThemeType _colorThemeType;

        public ProgressBar()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            timer.Interval = 40;
            timer.Tick += timer_Tick;
            timer.Start();
        }

        public bool AnimatePattern { get; set; }
        public bool AnimateProgress { get; set; }
        public float PatternAnimationSpeed { get; set; }
        public float ProgressAnimationSpeed { get; set; }

        public float value
        {
            get { return _value; }
            set
            {
                _value = Math.Max(0, Math.Min(1, value));
                if (!AnimateProgress)
                {
                    shown = _value;
                }
                Invalidate();
            }
        }

        public ColorThemeType colorThemeType
        {
            get { return _colorThemeType; }
            set { _colorThemeType = value; Invalidate(); }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (!Visible || (shown == _value && !AnimatePattern))
            {
                return;
            }
            float step = ProgressAnimationSpeed / 100;
            shown = Math.Abs(_value - shown) <= step ? _value : shown + Math.Sign(_value - shown) * step;
            if (AnimatePattern)
            {
                patternOffset = (patternOffset + PatternAnimationSpeed) % 16;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (Width < 3 || Height < 3)
            {
                return;
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF track = new RectangleF(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = StandardDrawingUtils.roundedRectangle(track, Height / 2f))
            using (SolidBrush back = new SolidBrush(Color.FromArgb(228, 228, 228)))
            using (Pen border = new Pen(Color.FromArgb(180, 180, 180)))
            {
                g.FillPath(back, path);
                float fillWidth = track.Width * shown;
                if (fillWidth >= 1)
                {
                    RectangleF fill = new RectangleF(0, 0, fillWidth, track.Height);
                    int i = (int)_colorThemeType * 2;
                    g.SetClip(path);
                    using (LinearGradientBrush brush = new LinearGradientBrush(track, themeColors[i], themeColors[i + 1], LinearGradientMode.Vertical))
                    using (HatchBrush stripes = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.FromArgb(50, Color.White), Color.Transparent))
                    {
                        g.FillRectangle(brush, fill);
                        g.RenderingOrigin = new Point((int)patternOffset, 0);
                        g.FillRectangle(stripes, fill);
                    }
                    g.ResetClip();
                }
                g.DrawPath(border, path);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

using System.Drawing;
using System.Drawing.Drawing2D;

namespace RalraRex.Controls.SkinV2
{
    public class StandardBackgroundColorConfig
    {
        public Color GradientStart { get; }
        public Color GradientFinish { get; }
        public Color Border { get; }

        public StandardBackgroundColorConfig()
            : this(Color.White, Color.FromArgb(228, 239, 246), Color.FromArgb(162, 197, 219))
        {
        }

        public StandardBackgroundColorConfig(Color gradientStart, Color gradientFinish, Color border)
        {
            GradientStart = gradientStart;
            GradientFinish = gradientFinish;
            Border = border;
        }
    }

    public static class StandardDrawingUtils
    {
        /// <summary>
        /// Fills r with a top-to-bottom gradient and draws a one-pixel border inside it. A null
        /// config draws the default colours.
        /// </summary>
        public static void DrawStandardFormBackground(Graphics g, Rectangle r, StandardBackgroundColorConfig cfg = null)
        {
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            if (cfg == null)
            {
                cfg = new StandardBackgroundColorConfig();
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(r, cfg.GradientStart, cfg.GradientFinish, LinearGradientMode.Vertical))
            using (Pen pen = new Pen(cfg.Border))
            {
                g.FillRectangle(brush, r);
                g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        /// <summary>
        /// The size DrawString gives text, measured without a control's Graphics.
        /// </summary>
        internal static SizeF measureString(string text, Font font)
        {
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                return g.MeasureString(text, font);
            }
        }

        internal static GraphicsPath roundedRectangle(RectangleF r, float radius)
        {
            GraphicsPath path = new GraphicsPath();
            float d = System.Math.Min(radius * 2, System.Math.Min(r.Width, r.Height));
            if (d <= 0)
            {
                path.AddRectangle(r);
                return path;
            }
            path.AddArc(r.X, r.Y, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Y, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}

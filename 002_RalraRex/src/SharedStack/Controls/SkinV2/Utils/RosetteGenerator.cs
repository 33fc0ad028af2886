using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SharedStack.Controls.SkinV2.Utils
{
    public static class RosetteGenerator
    {
        /// <summary>
        /// A 72×72 badge: an orange rosette reading e.g. "25%" over "OFF" for 0.25.
        /// </summary>
        public static Image generateDiscountRosette(float discount)
        {
            Bitmap image = new Bitmap(72, 72);
            PointF[] points = new PointF[48];
            for (int i = 0; i < points.Length; i++)
            {
                double angle = i * Math.PI / 24;
                float radius = i % 2 == 0 ? 35 : 31;
                points[i] = new PointF(36 + radius * (float)Math.Cos(angle), 36 + radius * (float)Math.Sin(angle));
            }
            using (Graphics g = Graphics.FromImage(image))
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(235, 120, 20)))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat())
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPolygon(fill, points);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(string.Format("{0:0%}\nOFF", discount), font, Brushes.White, new RectangleF(0, 0, 72, 72), format);
            }
            return image;
        }
    }
}

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// A transparent UserControl that paints itself as a rounded box in panelColor.
    /// </summary>
    public class Panel : UserControl
    {
        private Color _panelColor = Color.White;

        public Panel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        public Color panelColor
        {
            get { return _panelColor; }
            set { _panelColor = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (Width < 2 || Height < 2)
            {
                return;
            }
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath path = StandardDrawingUtils.roundedRectangle(new RectangleF(0, 0, Width - 1, Height - 1), 6))
            using (SolidBrush brush = new SolidBrush(_panelColor))
            {
                e.Graphics.FillPath(brush, path);
            }
        }
    }
}

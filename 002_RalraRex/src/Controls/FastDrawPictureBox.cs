using System.Drawing;
using System.Windows.Forms;

namespace RalraRex.Controls
{
    /// <summary>
    /// A double-buffered UserControl, transparent unless told otherwise, so the panels built on it
    /// show the window's gradient. The base class paints BackgroundImage according to
    /// BackgroundImageLayout.
    /// </summary>
    public class FastDrawPictureBox : UserControl
    {
        public FastDrawPictureBox()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }
    }
}

using System.ComponentModel;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// Double-buffered layout containers. Each joins the designer's components container, which
    /// disposes it.
    /// </summary>
    public class FastPanel : System.Windows.Forms.Panel
    {
        public FastPanel(IContainer container)
        {
            container.Add(this);
            DoubleBuffered = true;
        }
    }

    public class FastSplitContainer : SplitContainer
    {
        public FastSplitContainer(IContainer container)
        {
            container.Add(this);
            DoubleBuffered = true;
        }
    }

    public class FastTableLayoutPanel : TableLayoutPanel
    {
        public FastTableLayoutPanel(IContainer container)
        {
            container.Add(this);
            DoubleBuffered = true;
        }
    }
}

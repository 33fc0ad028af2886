using System.ComponentModel;
using System.Windows.Forms;

namespace RalraRex.Controls.SkinV2.Extended
{
    public class FastFlowLayoutPanel : FlowLayoutPanel
    {
        public FastFlowLayoutPanel(IContainer container)
        {
            container.Add(this);
            DoubleBuffered = true;
        }
    }
}

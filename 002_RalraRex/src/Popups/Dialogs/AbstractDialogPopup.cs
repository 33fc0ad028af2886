using System.Windows.Forms;
using RalraRex.Brands;

namespace RalraRex.Popups.Dialogs
{
    /// <summary>
    /// The chrome the app's dialogs share: a fixed, centred, topmost window with the brand icon.
    /// The dialogs close themselves with Dispose.
    /// </summary>
    public class AbstractDialogPopup : Form
    {
        public AbstractDialogPopup()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            DoubleBuffered = true;
            Icon = Brand.appIcon;
        }
    }
}

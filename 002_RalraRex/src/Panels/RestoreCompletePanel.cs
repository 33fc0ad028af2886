using System;
using System.Windows.Forms;
using RalraRex.Utilities;
using RalraRex.Brands;

namespace RalraRex.Panels
{
    public partial class RestoreCompletePanel : Controls.SkinV2.Panel
    {
        public RestoreCompletePanel()
        {
            InitializeComponent();
            // Replaces the designer's style with the brand's.
            okButton.buttonStyle = Brand.appButtonStyle;
        }

        /// <summary>
        /// Displays RestoreProgress information in a friendly UI format
        /// </summary>
        /// <param name="progress"></param>
        public void setStats(RestoreProgress progress)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    // Invoke blocks the calling thread until the interface thread has run the
                    // update; any exception, including one from a disposed panel, is swallowed.
                    this.Invoke((MethodInvoker)delegate()
                    {
                        setStats(progress);
                    });
                }
                catch(Exception) {}
                return;
            }
            // Only a count of one reads singular, so 0 gives "Restored 0 files"; N0 adds group
            // separators, e.g. 1234 shows as "1,234".
            statsLabel.text = String.Format("Restored {0:N0} {1} ({2})",
                progress.filesComplete,
                progress.filesComplete != 1 ? "files" : "file",
                Converters.autoConvertBytes(progress.bytesComplete)
                );
        }
    }
}

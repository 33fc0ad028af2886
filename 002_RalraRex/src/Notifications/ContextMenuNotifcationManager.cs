using System.Drawing;
using RalraRex.Popups;

namespace RalraRex.Notifications
{
    public static class ContextMenuNotifcationManager
    {
        /// <summary>
        /// Slides a popup up beside the tray; its button opens link, or just closes it when there
        /// is none.
        /// </summary>
        public static void showNotification(Image image, string title, string message, string link, bool noImageBorder)
        {
            new TrayPopup(title, message, string.IsNullOrEmpty(link) ? "OK" : "Open", link, image, noImageBorder).slideFromTray();
        }
    }
}

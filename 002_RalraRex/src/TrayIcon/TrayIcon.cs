using System;
using System.ComponentModel;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.InterApp.InterAppDataClasses;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Notifications;

namespace RalraRex.TrayIcon
{
    /// <summary>
    /// The brand's icon in the notification area: Open and a double-click ask for the window, Exit
    /// asks to quit; the service's notifications pop up beside it.
    /// </summary>
    public class TrayIcon
    {
        private NotifyIcon notifyIcon;
        public event EventHandler ExitRequest;
        public event EventHandler ShowAppRequest;

        public TrayIcon(IContainer container)
        {
            notifyIcon = new NotifyIcon(container);
            notifyIcon.Icon = Brand.appIcon;
            notifyIcon.Text = Brand.appName;
            notifyIcon.ContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("Open", delegate { raise(ShowAppRequest); }),
                new MenuItem("Exit", delegate { raise(ExitRequest); }) });
            notifyIcon.DoubleClick += delegate { raise(ShowAppRequest); };
            notifyIcon.Visible = true;
        }

        private void raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void cleanUp()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }

        public void doBackupCompletePopup(BackupCompleteArgs e)
        {
            ContextMenuNotifcationManager.showNotification(Brand.appLogo, "Backup Complete", "Your files are now backed up to the cloud", Website.LoginToUrl(Brand.partnerId, "device"), false);
        }

        public void doSpaceIncreasedNotification(SpaceIncreasedEventArgs e)
        {
            ContextMenuNotifcationManager.showNotification(Brand.appLogo, "Backup Space Increased", "Your account now has more space for your files", Website.LoginToUrl(Brand.partnerId, "device"), false);
        }

        public void doAppUpdatedNotification()
        {
            ContextMenuNotifcationManager.showNotification(Brand.appLogo, Brand.appName + " Updated", Brand.appName + " has been updated to its latest version", "", false);
        }
    }
}

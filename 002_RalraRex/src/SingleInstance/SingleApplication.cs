using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RalraRex;
using RalraRex.Utilities;

namespace SingleInstance
{
    /// <summary>
    /// Runs one window per user and app name. The first start locks "&lt;name&gt;.lock" in the data
    /// folder and listens on a loopback port written in it; a later start finds the lock taken,
    /// knocks on that port when it would show the window, and returns. A knock restores the running
    /// window through its WndProc with WM_SYSCOMMAND/SC_RESTORE, as a message posted on Windows
    /// would. (Named mutexes and window messages do not cross processes under Mono.)
    /// </summary>
    public static class SingleApplication
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_RESTORE = 0xF120;

        public static void Run(string mutexName, string windowTitle, bool fromPopup, bool firstStart)
        {
            bool show = firstStart || fromPopup;
            string path = Path.Combine(SystemInfo.getResourceDir(), mutexName + ".lock");
            FileStream lockFile = null;
            try
            {
                // The share mode stops a second open in this process, the lock one in another.
                lockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                lockFile.Lock(1024, 1);
            }
            catch (IOException)
            {
                if (lockFile != null)
                {
                    lockFile.Dispose();
                }
                if (show)
                {
                    knock(path);
                }
                return;
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            byte[] port = Encoding.ASCII.GetBytes(((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            lockFile.SetLength(0);
            lockFile.Write(port, 0, port.Length);
            lockFile.Flush();

            MainForm form = new Window(show);
            if (!show)
            {
                // Mono maps the window normal whatever state it was given before it was shown.
                form.Shown += delegate { form.BeginInvoke((MethodInvoker)delegate { form.WindowState = FormWindowState.Minimized; }); };
            }
            Thread knocks = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        listener.AcceptTcpClient().Close();
                        try
                        {
                            form.BeginInvoke((MethodInvoker)delegate { restore(form); });
                        }
                        catch (Exception ex)
                        {
                            Logger.logException(ex, Logger.LogFile.APP);
                        }
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            });
            knocks.IsBackground = true;
            knocks.Start();

            Application.Run(form);
            listener.Stop();
            lockFile.Dispose();
        }

        /// <summary>
        /// Mono raises Load again whenever the handle is recreated (each ShowInTaskbar change);
        /// the window loads once, as on Windows.
        /// </summary>
        private class Window : MainForm
        {
            private bool loaded;

            public Window(bool showMainWindow)
                : base(showMainWindow)
            {
            }

            protected override void OnLoad(EventArgs e)
            {
                if (!loaded)
                {
                    loaded = true;
                    base.OnLoad(e);
                }
            }
        }

        private static void knock(string path)
        {
            try
            {
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(file))
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, int.Parse(reader.ReadToEnd()));
                }
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
        }

        private static void restore(Form form)
        {
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { Message.Create(form.Handle, WM_SYSCOMMAND, (IntPtr)SC_RESTORE, IntPtr.Zero) });
            form.Activate();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalraRex.Controls.SkinV2;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
using Xunit;

namespace RalraRex.Tests.Windows
{
    /// <summary>
    /// The window started through the BeltaFen launcher's own Main, on a thread of its own, as the
    /// program does (needs a display: run under Xvfb). Each test has its own data folder.
    /// </summary>
    public class WindowTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "windows-" + Guid.NewGuid().ToString("N"));
        private MainForm form;

        public WindowTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public void Dispose()
        {
            if (form != null)
                ui(() => form.Dispose());
            forgetWindows();
            SingleInstanceServers.stopAllServers();
            Directory.Delete(home, true);
        }

        private static Thread launch(params string[] args)
        {
            Thread thread = new Thread(() => Assembly.Load("BeltaFen").EntryPoint.Invoke(null, new object[] { args }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        private MainForm started(params string[] args)
        {
            launch(args);
            for (int i = 0; i < 300 && form == null; i++)
            {
                Thread.Sleep(100);
                form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.IsHandleCreated);
            }
            Assert.NotNull(form);
            return form;
        }

        /// <summary>
        /// A disposed window's panels stay on Settings' static events, where the next test's
        /// settings would start their updates in its data folder; they go with the window.
        /// </summary>
        internal static void forgetWindows()
        {
            foreach (FieldInfo field in typeof(SharedStack.GlobalSettings.Settings).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                Delegate handlers = (Delegate)field.GetValue(null);
                if (handlers != null)
                    field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(h => !(h.Target is Control)).ToArray()));
            }
        }

        private T ui<T>(Func<T> f)
        {
            // Mono recreates the window's handle when the taskbar flag changes; a call in between
            // waits for the new one.
            for (int i = 0; ; i++)
            {
                try
                {
                    return (T)form.Invoke(f);
                }
                catch (InvalidOperationException) when (i < 50 && !form.IsHandleCreated && !form.IsDisposed)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void ui(Action a)
        {
            ui(() => { a(); return true; });
        }

        private bool waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (ui(condition))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void FirstStartShowsTheBrandedHomeView()
        {
            started("firststart");
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME));
            Assert.Equal("BeltaFen", ui(() => form.Text));
            Assert.True(ui(() => form.Visible && form.WindowState == FormWindowState.Normal && form.ShowInTaskbar));
            Assert.True(ui(() => form.Controls.OfType<Navigation>().Single().Visible));
        }

        [Fact]
        public void PlainStartHidesInTheTrayAndASecondStartBringsItForward()
        {
            // Without a window manager X keeps the window mapped, so only the taskbar flag tells.
            started();
            Assert.True(waitFor(() => form.IsHandleCreated && !form.ShowInTaskbar));

            Thread second = launch("windowlaunch");
            Assert.True(second.Join(20000));
            Assert.True(waitFor(() => form.WindowState == FormWindowState.Normal && form.ShowInTaskbar));
        }

        [Fact]
        public void NavigationAndTheServiceBackupStateSwitchViews()
        {
            Backup.BackupTests.startServers();
            started("frompopup");
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME));

            Action<string> click = text => ui(() =>
            {
                NavButton button = form.Controls.OfType<Navigation>().Single().Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<NavButton>().Single(b => b.text == text);
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            });
            click("Restore");
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.RESTORE));
            click("Drag & Drop");
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.DRAGDROG));
            click("Backup");
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME));

            // The window hooks the service's events once it has connected.
            Thread.Sleep(3000);
            SingleInstanceServers.commands.backupState = RemoteCommands.BackupState.RUNNING;
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.BACKUP_PROGRESS));
            SingleInstanceServers.commands.backupState = RemoteCommands.BackupState.IDLE;
            Assert.True(waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME));
        }

        [Fact]
        public void TheLaunchersResolverTakesTheSqliteLinqAssemblyFromItsOwnFile()
        {
            // The file is not in the build folder; the path tried tells which entry was taken.
            FileNotFoundException missing = Assert.ThrowsAny<FileNotFoundException>(() => AssemblyResolve.GlobalAssemblyResolve(null,
                new ResolveEventArgs("System.Data.SQLite.Linq, Version=1.0.82.0, Culture=neutral, PublicKeyToken=db937bc2d44ff139")));
            Assert.EndsWith("System.Data.SQLite.Linq.dll", missing.FileName);
        }
    }
}

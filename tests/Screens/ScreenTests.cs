using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RalraRex.Components;
using RalraRex.DatabaseV2;
using RalraRex.Panels;
using RalraRex.Popups;
using RalraRex.Popups.Dialogs;
using RalraRex.Utilities;
using Xunit;
using BackupAsync = global::RalraRex.RemoteData.Backup.BackupAsync;
using RemoteCommands = global::RalraRex.InterApp.Remoting.RemotedObjects.RemoteCommands;
using SafeClientCommands = global::RalraRex.InterApp.Remoting.ClientServer.SafeClientCommands;
using DataSet = global::EvveLio.Request.RequestObjects.DataSet;
using FolderDetail = global::EvveLio.Request.RequestObjects.FolderDetail;
using NavButton = global::RalraRex.Controls.SkinV2.NavButton;
using RemoteBackupProgress = global::SharedStack.InterApp.Remoting.RemotedObjects.RemoteBackupProgress;
using RemotingBackupProgressReporter = global::SharedStack.RemoteData.Backup.RemotingBackupProgressReporter;
using SettingKey = global::RalraRex.Settings.SettingKey;
using ShadowLabel = global::RalraRex.Controls.SkinV2.ShadowLabel;
using SkinButton = global::RalraRex.Controls.SkinV2.Button;

namespace RalraRex.Tests.Screens
{
    /// <summary>
    /// The window's screens, started through the BeltaFen launcher on a thread of its own (under
    /// Xvfb), against the storage stand-in and, where a backup is started, the service under
    /// mono-service. Clicks, drags and drops go to the controls' own handlers on the UI thread;
    /// what the window opens in the browser lands in a file through an xdg-open stand-in on PATH.
    /// Each test has its own data folder. The rules on a restore's failed files and on a drop at
    /// the trial's limit are checked on the way through the restore and drop tests.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "screens-" + Guid.NewGuid().ToString("N"));
        private readonly string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
        private readonly string path = Environment.GetEnvironmentVariable("PATH"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string opened;
        private StorageStandIn server;
        private bool held;
        private string serviceLock;
        private MainForm form;

        public ScreenTests()
        {
            opened = Path.Combine(home, "opened");
            string browser = Path.Combine(home, "bin", "xdg-open");
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" >> '" + opened + "'\n");
            Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(browser) + ":" + path);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            File.Delete(credentials);
            Settings.populateCacheFromDB();
        }

        public void Dispose()
        {
            try
            {
                try
                {
                    // The stand-in goes first, so a poll of the window's push listener ends now.
                    if (held)
                        server.hold(false);
                    if (server != null)
                        server.Dispose();
                }
                finally
                {
                    // A tray popup sliding up must not be closed under its slide (TrayPopup.slideUp).
                    if (form != null && ui(() => Application.OpenForms.OfType<TrayPopup>().Any()))
                        Thread.Sleep(1000);
                    if (form != null)
                        ui(() =>
                        {
                            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                                f.Dispose();
                            form.Dispose();
                        });
                    Windows.WindowTests.forgetWindows();
                }
            }
            finally
            {
                stopService();
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                File.Delete(credentials);
                // The window's last threads may still be logging.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        Directory.Delete(home, true);
                        break;
                    }
                    catch (IOException) when (i < 20)
                    {
                        Thread.Sleep(250);
                    }
                }
            }
        }

        private void launch()
        {
            Thread thread = new Thread(() => Assembly.Load("BeltaFen").EntryPoint.Invoke(null, new object[] { new[] { "frompopup" } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            until(() => (form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.IsHandleCreated)) != null, 30);
            // AllowDrop is the last step of Load.
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME && form.AllowDrop);
        }

        private T ui<T>(Func<T> f)
        {
            return (T)form.Invoke(f);
        }

        private void ui(Action a)
        {
            form.Invoke(a);
        }

        private static void until(Func<bool> condition, int seconds, [CallerLineNumber] int line = 0)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting at line " + line);
                Thread.Sleep(100);
            }
        }

        /// <summary>Waits for a condition read on the UI thread.</summary>
        private void waitFor(Func<bool> condition, int seconds = 20, [CallerLineNumber] int line = 0)
        {
            until(() => ui(condition), seconds, line);
        }

        /// <summary>Raises a control's On... handler, queued on the UI thread, as input would.</summary>
        private void raise(Control c, string handler, EventArgs e)
        {
            MethodInfo on = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null);
            form.BeginInvoke((MethodInvoker)(() => on.Invoke(c, new object[] { e })));
        }

        private void click(Control c)
        {
            raise(c, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        private static IEnumerable<Control> all(Control root)
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
        }

        private static string text(Control c)
        {
            ShadowLabel label = c as ShadowLabel;
            SkinButton button = c as SkinButton;
            return label != null ? label.text : button != null ? button.text : c.Text;
        }

        /// <summary>The texts of the visible controls.</summary>
        private static string[] shown(Control root)
        {
            return all(root).Where(c => c.Visible).Select(text).ToArray();
        }

        private static Control named(Control root, string name)
        {
            return root.Controls.Find(name, true).Single();
        }

        private static SkinButton button(Control root, string text)
        {
            return all(root).OfType<SkinButton>().Single(b => b.text == text);
        }

        private T hosted<T>() where T : Control
        {
            return ui(() => form.Controls.OfType<T>().Single());
        }

        private T popup<T>() where T : Form
        {
            T found = null;
            waitFor(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !f.IsDisposed)) != null);
            return found;
        }

        /// <summary>What the window opened in the browser, in order.</summary>
        private string[] browsed(int count)
        {
            until(() => File.Exists(opened) && File.ReadAllLines(opened).Length >= count, 10);
            return File.ReadAllLines(opened);
        }

        private string files(string relative)
        {
            return Path.Combine(home, "files", relative);
        }

        private string write(string relative, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(files(relative)));
            File.WriteAllText(files(relative), content);
            return files(relative);
        }

        private static void select(params string[] folders)
        {
            FileBrowserStatePersistence selection = new FileBrowserStatePersistence();
            foreach (string folder in folders)
                selection.setDirCheckState(folder, true);
            StatePersistence.setStatePersistence(selection);
        }

        /// <summary>A trial account on the stand-in, this machine logged in, its window started before.</summary>
        private void signUp(params string[] options)
        {
            server = new StorageStandIn(options);
            new ALTANIXClient(DataSet.backup).signup("Dee", "dee@example.com", "pw", "Dee's PC", "ident-dee", 3, "", "");
            Settings.Import(Settings.ImportFlags.All);
            Settings.SetValue(SettingKey.STARTED_FIRST_BACKUP, bool.TrueString);
        }

        private void hold(bool on)
        {
            server.hold(on);
            held = on;
        }

        /// <summary>The backed-up files the stand-in holds.</summary>
        private string[] stored()
        {
            return server.state()["resources"].Children<JProperty>().Select(p => p.Value)
                .Where(r => (string)r["dataset"] == "backup" && !(bool)r["folder"] && (string)r["state"] == "active")
                .Select(r => (string)r["name"]).OrderBy(n => n).ToArray();
        }

        private static string log(string name)
        {
            string file = Path.Combine(SystemInfo.getResourceDir(), "logs", name + ".log");
            if (!File.Exists(file))
                return "";
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        /// <summary>RalraRex.exe under mono-service from a copy of the build, logged in as this machine.</summary>
        private void startService()
        {
            string install = Path.Combine(home, "app");
            string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Directory.CreateDirectory(Path.Combine(install, "Config"));
            foreach (string file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
            File.Copy(credentials, Path.Combine(install, "Config", "api.cred"));
            serviceLock = Path.Combine(home, "service.lock");
            ProcessStartInfo info = new ProcessStartInfo("mono-service", "-l:\"" + serviceLock + "\" -d:\"" + install + "\" \"" + Path.Combine(install, "RalraRex.exe") + "\"");
            info.UseShellExecute = false;
            Process.Start(info).WaitForExit();
            until(() => log("service").Contains("computer backup service started"), 60);
        }

        private void stopService()
        {
            if (serviceLock == null || !File.Exists(serviceLock))
                return;
            string pid = File.ReadAllText(serviceLock).Trim();
            Process.Start("kill", pid).WaitForExit();
            for (int i = 0; i < 300 && Directory.Exists("/proc/" + pid); i++)
                Thread.Sleep(100);
            if (Directory.Exists("/proc/" + pid))
                Process.Start("kill", "-9 " + pid).WaitForExit();
        }

        [Fact]
        public void StartBackupReachesTheServiceAndTheProgressScreenPausesResumesAndStopsIt()
        {
            signUp();
            write("docs/a.txt", "alpha");
            write("docs/b.txt", "bravo");
            select(files("docs"));
            Settings.SetValue(SettingKey.backupFrequency, "hourly");
            startService();
            launch();
            until(() => log("APP_REMOTING").Contains("hooking command events successful") && log("APP_REMOTING").Contains("hooking backup progress event successful"), 30);
            BackupHomePanel homePanel = hosted<BackupHomePanel>();
            FooterPanel footer = hosted<FooterPanel>();
            waitFor(() => text(named(homePanel, "captionLabel")) == "0 files are now stored in your cloud using 0 Bytes space");
            Assert.False(ui(() => footer.Visible));
            // OK in the settings dialog tells the service.
            click(ui(() => named(homePanel, "nextBackupLabel")));
            FrmSettings dialog = popup<FrmSettings>();
            ui(() => all(dialog).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick());
            until(() => log("service").Contains("performance preferences refreshed"), 20);

            // The server stalls, so the service's pass waits on it until the window has paused it.
            hold(true);
            Control start = ui(() => named(homePanel, "startBackupButton"));
            click(start);
            DaysRemainingPopup days = popup<DaysRemainingPopup>();
            Assert.Equal("Your BeltaFen Trial will expire in 13 Days", ui(() => text(named(days, "titleLabel"))));
            click(ui(() => named(days, "continueCheckBox")));
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_PROGRESS);
            Assert.True(ui(() => form.Enabled));
            BackupPanel progress = hosted<BackupPanel>();
            click(ui(() => button(progress, "Pause")));
            waitFor(() => shown(progress).Contains("Your Backup is Paused") && shown(progress).Contains("Resume") && !shown(progress).Contains("Pause"));
            // Past a tick of the service's scheduler, which keeps a pause made in the window.
            hold(false);
            Thread.Sleep(3500);
            Assert.Empty(stored());
            Assert.Equal(RemoteCommands.BackupState.PAUSED, SafeClientCommands.getBackupState());
            click(ui(() => button(progress, "Resume")));
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME, 60);
            Assert.Equal(new[] { "a.txt", "b.txt" }, stored());

            // Home: the brand's caption, the stats, the next backup an hour after the last one.
            waitFor(() => text(named(homePanel, "captionLabel")) == "2 files are now stored in your cloud using 10 Bytes space");
            DateTime next = DateTime.Parse(Settings.GetSetting(SettingKey.lastBackupDate).value).AddHours(1);
            waitFor(() => text(named(homePanel, "fileCountLabel")) == "2" && text(named(homePanel, "scheduleTypeLabel")) == "Hourly"
                && text(named(homePanel, "nextBackupLabel")) == next.ToShortDateString() + " " + next.ToShortTimeString());
            Assert.Contains("Backup Complete", ui(() => shown(popup<TrayPopup>())));
            CongratsPopup congrats = popup<CongratsPopup>();
            Assert.Contains("Your first backup is complete.", ui(() => shown(congrats)));
            click(ui(() => named(congrats, "button")));
            Assert.EndsWith("&p=upgrade&reason=firstbackup", browsed(1)[0]);
            waitFor(() => congrats.IsDisposed && footer.Visible);
            click(ui(() => named(footer, "buyLicenceButton")));
            Assert.EndsWith("&p=upgrade&reason=protect", browsed(2)[1]);

            // Stop ends the next pass before its new file is stored.
            write("docs/c.txt", "charlie");
            hold(true);
            click(start);
            click(ui(() => named(popup<DaysRemainingPopup>(), "continueCheckBox")));
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_PROGRESS);
            click(ui(() => button(progress, "Stop")));
            until(() => log("service").Contains("stopping backup..."), 20);
            hold(false);
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME, 60);
            Assert.Equal(new[] { "a.txt", "b.txt" }, stored());
        }

        [Fact]
        public void TheSettingsDialogFromTheScheduleSavesWhatTheServiceReads()
        {
            string docs = files("docs"), skip = files("docs/skip");
            write("docs/skip/x.txt", "x-ray");
            select(docs);
            FileBrowserStatePersistence selection = StatePersistence.getStatePersistence();
            selection.setDirCheckState(skip, false);
            StatePersistence.setStatePersistence(selection);
            Settings.SetValue(SettingKey.lastBackupDate, DateTime.Today.AddHours(-12).ToString());
            launch();
            BackupHomePanel homePanel = hosted<BackupHomePanel>();
            click(ui(() => named(homePanel, "nextBackupLabel")));
            FrmSettings dialog = popup<FrmSettings>();
            Assert.Equal("Schedule", ui(() => all(dialog).OfType<TabControl>().Single().SelectedTab.Text));
            Assert.Equal(new[] { "+ " + docs, "- " + skip }, ui(() => all(dialog).OfType<ListBox>().Single().Items.Cast<string>().ToArray()));
            ui(() =>
            {
                all(dialog).OfType<ComboBox>().Single().SelectedItem = "Daily";
                all(dialog).OfType<DateTimePicker>().Single().Value = DateTime.Today.AddHours(2.5);
                foreach (CheckBox box in all(dialog).OfType<CheckBox>())
                    box.Checked = true;
                all(dialog).OfType<TextBox>().Single().Text = files("sync");
                all(dialog).OfType<TabControl>().Single().SelectedIndex = 0;
                all(dialog).OfType<ListBox>().Single().SelectedItem = "- " + skip;
                all(dialog).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Remove").PerformClick();
                all(dialog).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
            });
            waitFor(() => dialog.IsDisposed);

            Assert.Equal("daily", Settings.GetSetting(SettingKey.backupFrequency).value);
            Assert.Equal(TimeSpan.FromHours(2.5), Scheduling.AdvancedBackupScheduling.getUserStartTime());
            Assert.Equal(bool.TrueString, Settings.GetSetting(SettingKey.batteryDelay).value);
            Assert.Equal(bool.TrueString, Settings.GetSetting(SettingKey.backupsUntilUserActivity).value);
            Assert.Equal(files("sync"), Settings.GetSetting(SettingKey.SyncFolderPath).value);
            Assert.True(StatePersistence.getStatePersistence().getFileCheckState(files("docs/skip/x.txt")));
            DateTime next = DateTime.Today.AddHours(2.5);
            waitFor(() => text(named(homePanel, "scheduleTypeLabel")) == "Daily"
                && text(named(homePanel, "nextBackupLabel")) == next.ToShortDateString() + " " + next.ToShortTimeString());

            Directory.CreateDirectory(files("sync"));
            click(ui(() => all(form).OfType<NavButton>().Single(b => b.text == "Sync Folder")));
            Assert.Equal(files("sync"), browsed(1)[0]);
        }

        [Fact]
        public void DroppedFilesAreBackedUpAndAtTheTrialLimitADropIsStoppedWithTheUpgradePopup()
        {
            signUp("--trial-files", "2");
            write("drop/a.txt", "alpha");
            write("drop/b.txt", "bravo");
            launch();
            // A new install backs up daily, from midnight.
            BackupHomePanel homePanel = hosted<BackupHomePanel>();
            DateTime midnight = DateTime.Today.AddDays(1);
            waitFor(() => text(named(homePanel, "scheduleTypeLabel")) == "Daily"
                && text(named(homePanel, "nextBackupLabel")) == midnight.ToShortDateString() + " " + midnight.ToShortTimeString());
            DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { files("drop") }), 0, 5, 5, DragDropEffects.Copy, DragDropEffects.None);
            raise(form, "OnDragEnter", drag);
            waitFor(() => drag.Effect == DragDropEffects.Copy);
            raise(form, "OnDragDrop", drag);
            click(ui(() => named(popup<DaysRemainingPopup>(), "continueCheckBox")));
            waitFor(() => form.view == MainForm.VIEWS.DRAGDROG);
            DragDropPanel panel = hosted<DragDropPanelContainer>().dragDropPanel;
            waitFor(() => shown(panel).Contains("2 of 2 new or changed files backed up. Drop files or folders here to back them up now"), 30);
            Assert.Equal(new[] { "a.txt", "b.txt" }, stored());
            Assert.Contains("Drag Drop Complete", ui(() => shown(popup<TrayPopup>())));

            // Two files are the trial's limit: the next drop backs up nothing and offers the upgrade.
            raise(form, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { write("later/c.txt", "charlie") }), 0, 5, 5, DragDropEffects.Copy, DragDropEffects.Copy));
            GenericUpgradePopup upgrade = popup<GenericUpgradePopup>();
            Assert.Equal(new[] { "To store more files...", "Upgrade Now", "You must upgrade and get more space" }, ui(() => shown(upgrade).Where(t => t.Length > 0).ToArray()));
            click(ui(() => named(upgrade, "button")));
            Assert.EndsWith("&p=upgrade&reason=limit", browsed(1)[0]);
            waitFor(() => upgrade.IsDisposed && shown(panel).Contains("Drop files or folders here to back them up now"));
            Assert.True(ui(() => form.Enabled));
            Thread.Sleep(1000);
            Assert.Equal(new[] { "a.txt", "b.txt" }, stored());
        }

        /// <summary>
        /// Opens the restore tree down a path of folders, each loaded from the server as it is
        /// expanded, and returns the last.
        /// </summary>
        private TreeNode open(TreeNode node, params string[] names)
        {
            foreach (string name in names)
            {
                TreeNode parent = node;
                waitFor(() =>
                {
                    node = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
                    if (node == null && parent.Tag is FolderDetail && !parent.IsExpanded)
                        parent.Expand();
                    return node != null;
                });
            }
            return node;
        }

        [Fact]
        public void RestoreBringsBackTheTickedFilesSkipsOnesThatFailAndSendsTheStats()
        {
            signUp();
            write("docs/a.txt", "alpha");
            write("docs/b.txt", "bravo");
            write("docs/sub/c.txt", "charlie");
            write("docs/sub/e.txt", "echo");
            write("other/d.txt", "delta");
            write("f.txt", "foxtrot");
            select(files(""));
            BackupAsync backup = new BackupAsync(new RemotingBackupProgressReporter(), new RemoteBackupProgress());
            backup.runBackup(false);
            until(() => !backup.isRunning(), 30);
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "d.txt", "e.txt", "f.txt" }, stored());
            // The server has lost e.txt's data.
            using (MD5 md5 = MD5.Create())
                File.Delete(Path.Combine(server.dataFolder, "bodies", "blob", BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes("echo"))).Replace("-", "").ToLower()));
            // The folder dialog starts at the desktop, which holds the target.
            string target = Path.Combine(home, "desktop", "target");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(home, "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + Path.Combine(home, "desktop") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            launch();

            click(ui(() => form.Controls.OfType<Navigation>().Single().Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<NavButton>().Single(b => b.text == "Restore")));
            waitFor(() => form.view == MainForm.VIEWS.RESTORE);
            RestorePanel restore = hosted<RestorePanel>();
            TreeView tree = ui(() => (TreeView)named(restore, "restoreFolderTreeView"));
            ListView list = ui(() => (ListView)named(restore, "fileListView"));
            waitFor(() => named(restore, "deviceList").Text == "Dee's PC");
            // The device's folders, as the server has them; ticked: files, less files/other and files/docs/b.txt.
            TreeNode computer = null;
            waitFor(() => tree.Nodes.Count == 1 && (computer = tree.Nodes[0]) != null);
            TreeNode top = open(computer, "tmp", Path.GetFileName(home), "files");
            // A folder whose listing fails, the server gone, is not shown as empty: it opens again.
            server.stop();
            waitFor(() => { top.Expand(); return top.IsExpanded; });
            Control loader = ui(() => named(restore, "treeLoaderPicturebox"));
            waitFor(() => loader.Visible);
            waitFor(() => !loader.Visible);
            server.start();
            TreeNode docs = open(top, "docs"), other = open(top, "other");
            ui(() => top.Checked = !top.Checked);
            ui(() => other.Checked = !other.Checked);
            ui(() => tree.SelectedNode = docs);
            waitFor(() => list.Items.Count == 2 && list.Items.Cast<ListViewItem>().All(i => i.Checked));
            ui(() => list.Items.Cast<ListViewItem>().Single(i => i.Text == "b.txt").Checked = false);
            raise(named(restore, "restoreButton"), "OnClick", EventArgs.Empty);
            Form browse = null;
            waitFor(() => (browse = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Browse For Folder" && f.Visible)) != null);
            ui(() =>
            {
                TreeView folders = all(browse).OfType<TreeView>().Single();
                folders.SelectedNode = folders.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "target");
                all(browse).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
            });

            RestoreProgressPanelContainer done = ui(() => (RestoreProgressPanelContainer)named(restore, "restoreProgressPanelContainer1"));
            waitFor(() => shown(done).Contains("Restored 3 files (19 Bytes)"), 30);
            // Where a download failed, Mono's WebClient leaves an empty file.
            Dictionary<string, string> restored = Directory.GetFiles(target, "*", SearchOption.AllDirectories).Where(f => new FileInfo(f).Length > 0)
                .ToDictionary(f => f.Substring(f.IndexOf("/files/") + 1), File.ReadAllText);
            Assert.Equal(new Dictionary<string, string> { { "files/f.txt", "foxtrot" }, { "files/docs/a.txt", "alpha" }, { "files/docs/sub/c.txt", "charlie" } }, restored);
            until(() => server.state()["devices"].Children<JProperty>().Single().Value["restores"].Any(), 10);
            JObject stats = JObject.Parse((string)server.state()["devices"].Children<JProperty>().Single().Value["restores"].Single());
            Assert.Equal(3, (long)stats["files"]);
            Assert.Equal(19, (long)stats["bytes"]);
            Assert.False((bool)stats["full_restore"]);
            raise(done.restoreCompletePanel1.okButton, "OnClick", EventArgs.Empty);
            waitFor(() => form.view == MainForm.VIEWS.BACKUP_HOME);
            Assert.StartsWith(Path.Combine(target, "BeltaFen_Restore_"), browsed(1)[0]);
        }

        [Fact]
        public void TheTrayPopupTimerPicksThePopupForTheTrialDaysLeftAndTheLicence()
        {
            launch();
            // Plan, days to the licence's end, currency, space used of 100 bytes: title, page opened.
            var cases = new[]
            {
                new { plan = "trial", days = 20, currency = "", used = 0, title = "Some of your Files are Not Protected", page = "&p=upgrade" },
                new { plan = "trial", days = 5, currency = "", used = 0, title = "5 Days Left of Your BeltaFen Trial", page = "&p=upgrade" },
                new { plan = "trial", days = -1, currency = "$", used = 0, title = "Your BeltaFen Trial Has Expired", page = "&p=upgrade&reason=expired" },
                new { plan = "trial", days = -32, currency = "$", used = 0, title = "Backup for a Buck!", page = "&p=dollar" },
                new { plan = "trial", days = -40, currency = "$", used = 0, title = "Claim You 1GB FREE...", page = "&p=free" },
                new { plan = "standard", days = -2, currency = "$", used = 0, title = "Your BeltaFen Account Has Expired", page = "&p=renew&de=10" },
                new { plan = "standard", days = 100, currency = "$", used = 95, title = "Low on Backup Space", page = "&p=planupgrade" },
            };
            Settings.SetValue(SettingKey.LicenceID, "7");
            Settings.SetValue(SettingKey.ResourceLimit, "100");
            Settings.SetValue(SettingKey.DiscountEligibility, "25");
            Settings.SetValue(SettingKey.RenewalDiscountEligibilty, "10");
            for (int i = 0; i < cases.Length; i++)
            {
                Settings.SetValue(SettingKey.SubscriptionPlan, cases[i].plan);
                Settings.SetValue(SettingKey.LicenceExpiry, DateTimeOffset.UtcNow.AddDays(cases[i].days + 0.5).ToUnixTimeSeconds().ToString());
                Settings.SetValue(SettingKey.Currency, cases[i].currency);
                Settings.SetValue(SettingKey.BackupSpaceUsed, cases[i].used.ToString());
                // The first check a second on (MainForm's comes after 30 minutes), the next hours later.
                PopupTimer timer = new PopupTimer(form);
                timer.StartTimers(1000);
                TrayPopup tray = popup<TrayPopup>();
                timer.StopTimers();
                Assert.Single(ui(() => Application.OpenForms.OfType<TrayPopup>().ToArray()));
                Assert.Contains(cases[i].title, ui(() => shown(tray)));
                if (i == 0)
                    Assert.Contains("Store them in the cloud with a 25% discount", ui(() => shown(tray)));
                click(ui(() => named(tray, "button")));
                Assert.EndsWith(cases[i].page, browsed(i + 1)[i]);
                waitFor(() => tray.IsDisposed);
            }
        }
    }
}

/*
 * Runs the main window of the backup client. The window keeps a navigation bar at the top and a
 * footer at the bottom, and shows one reusable content panel at a time between them: backup home,
 * backup progress, restore or drag-drop. On Load it builds those panels and the tray icon,
 * connects the remoting clients, hooks the backup service's command and progress events once each
 * client reports Connected, and starts the push listener and the popup timer. Events that arrive
 * from other threads are marshalled onto the UI thread with Invoke before they touch controls, and
 * the shared `view` field decides which panel swaps they make. Closing the window hides it to the
 * tray. Only a Windows session end or the tray's Exit command ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using RalraRex.TrayIcon;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.InterApp.InterAppDataClasses;
using RalraRex.Popups;
using RalraRex.Restore;
using SharedStack.InterApp.Remoting.RemotedObjects;
using RalraRex.Restore.CloudResources;
using RalraRex.Brands;
using RalraRex.Notifications;
using RalraRex.Utilities;
using RalraRex.Push;
using RalraRex.Panels;
using RalraRex.Ghost;
using Timer = System.Timers.Timer;

namespace RalraRex
{
    /// <summary>
    /// Top-level form. Handlers here are wired to the navigation bar, the content panels, the tray
    /// icon, Settings, the remoted service objects and the push listener.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Names the content panel currently shown. NONE is only the start value, so the first
        /// setView(BACKUP_HOME) call is not skipped by its equality check. SETTING has no panel:
        /// selecting it leaves the content area empty.
        /// </summary>
        public enum VIEWS
        {
            BACKUP_HOME,
            BACKUP_PROGRESS,
            RESTORE,
            SETTING,
            DRAGDROG,
            NONE
        }

        /// <summary>
        /// Message ids checked in WndProc. WM_QUERYENDSESSION marks a session shutdown, and a
        /// WM_SYSCOMMAND whose WParam is SC_RESTORE puts the window back in the taskbar.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x11;
        private const int WM_SYSCOMMAND = 0x112;
        private const int WM_ACTIVATE = 0x6;
        private const int SC_RESTORE = 0xF120;

        /// <summary>
        /// initTrayIcon creates this if the designer did not, and registers the tray icon in it.
        /// Dispose then disposes it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Navigation navigation1;
        private FooterPanel footerPanel1;

        /// <summary>
        /// Proxies taken from SingleInstanceClients after the matching Connected event. They stay
        /// null until the hook methods below assign them.
        /// </summary>
        private RemoteBackupProgress _backupProgress;
        private RemoteCommands _remoteCommands;

        /// <summary>
        /// Created once in MainForm_Load and reused. setView adds and removes the same instances,
        /// so each panel keeps its state across view switches.
        /// </summary>
        private BackupPanel backupProgressPanel;
        private RestorePanel restorePanel;
        private BackupHomePanel backupHomePanel;
        private DragDropPanelContainer dragDropPanel;
        private RalraRex.TrayIcon.TrayIcon _trayIcon;
        private PushListener _pushListener;
        private PopupTimer _popupTimer;

        /// <summary>
        /// Written only by setView and read by remoting and drag-drop handlers. Marking it volatile
        /// makes every read see the latest written value, whichever thread does the reading.
        /// </summary>
        public volatile VIEWS view = VIEWS.NONE;
        /// <summary>
        /// Sets up Settings identity, designer controls, the Disposed hook, double-buffered
        /// painting and brand title/icon. Any exception is logged and the form is still
        /// constructed.
        /// </summary>
        public MainForm()
        {
            try
            {
                Settings.settingsConsumer = SettingsConsumer.MAIN_APP;
                Settings.appVersion = RalraRex.AppInfo.Version;
                InitializeComponent();


                // dispose tray icon on appclose
                this.Disposed += FrmMain_Disposed;

                // supress flicker
                this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer, true);

                // Set after InitializeComponent, so these overwrite the designer's Text value.
                this.Text = Brand.appName;
                this.Icon = Brand.appIcon;
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }

            try
            {
                // Raises the process-wide limit on concurrent ServicePoint HTTP connections per
                // host. The .NET Framework default for client apps is 2. A failure here is
                // ignored.
                ServicePointManager.DefaultConnectionLimit = 100;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With showMainWindow, setting TopMost to true and then back to false pulls the window to
        /// the front without leaving it always-on-top. Otherwise the form starts minimized with no
        /// taskbar button, so only the tray icon is visible.
        /// </summary>
        public MainForm(bool showMainWindow)
            : this()
        {
            if (showMainWindow)
            {
                this.Visible = true;
                this.ShowInTaskbar = true;
                this.TopMost = true;
                this.WindowState = FormWindowState.Normal;
                this.TopMost = false;
            }
            else
            {
                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Disposing components also disposes the tray icon that initTrayIcon registered in it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.navigation1 = new Navigation();
            this.footerPanel1 = new FooterPanel();
            this.SuspendLayout();
            // 
            // navigation1
            // 
            this.navigation1.AutoSize = true;
            this.navigation1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.navigation1.BackColor = System.Drawing.Color.Transparent;
            this.navigation1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("navigation1.BackgroundImage")));
            this.navigation1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.navigation1.Dock = System.Windows.Forms.DockStyle.Top;
            this.navigation1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.navigation1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.navigation1.Location = new System.Drawing.Point(0, 0);
            this.navigation1.Margin = new System.Windows.Forms.Padding(0);
            this.navigation1.MinimumSize = new System.Drawing.Size(574, 74);
            this.navigation1.Name = "navigation1";
            this.navigation1.Size = new System.Drawing.Size(591, 74);
            this.navigation1.TabIndex = 1;
            this.navigation1.NavButtonClicked += new System.EventHandler<NavButtonClickedEventArgs>(this.navigation1_NavButtonClicked);
            // 
            // footerPanel1
            // 
            this.footerPanel1.AutoSize = true;
            this.footerPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.footerPanel1.BackColor = System.Drawing.Color.Transparent;
            this.footerPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.footerPanel1.Location = new System.Drawing.Point(0, 279);
            this.footerPanel1.MinimumSize = new System.Drawing.Size(574, 43);
            this.footerPanel1.Name = "footerPanel1";
            this.footerPanel1.Size = new System.Drawing.Size(591, 43);
            this.footerPanel1.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(591, 322);
            this.Controls.Add(this.navigation1);
            this.Controls.Add(this.footerPanel1);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(103)))), ((int)(((byte)(121)))));
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(607, 360);
            this.Name = "MainForm";
            this.Text = "[BRAND]";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Runs on a thread-pool thread, and the state argument is unused. It applies only to trial
        /// installs, and only until the settings flag contains "true" in any letter case. The flag
        /// is written only after sendDeviceDebug returns without throwing, so a failed send is
        /// tried again on the next launch. All exceptions are swallowed.
        /// </summary>
        void sendTrialAppLaunched(object o)
        {
            try
            {
                if (Settings.isTrial)
                {
                    if (!Settings.GetSetting(Settings.SettingKey.TRIAL_APP_LAUNCH_SENT_FLAG).value.ToLower().Contains("true"))
                    {
                        ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), EvveLio.Request.RequestObjects.DataSet.ACCOUNT, true);
                        List<EvveLio.Request.RequestObjects.DeviceDebugListItem> ddlDBItems = new List<EvveLio.Request.RequestObjects.DeviceDebugListItem>();
                        ddlDBItems.Add(new EvveLio.Request.RequestObjects.DeviceDebugListItem("app_launched", DateTime.Now, ""));
                        client.sendDeviceDebug(ddlDBItems);
                        Settings.SetValue(Settings.SettingKey.TRIAL_APP_LAUNCH_SENT_FLAG, "true");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each step runs in its own try, so one failure does not stop the rest. The order matters:
        /// the panels exist before setView shows one, and the view is BACKUP_HOME before the
        /// remoting clients connect. That lets hookBackupProgressEvents switch straight to progress
        /// if a backup is already running.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Load runs on the UI thread, so this raises the UI thread's scheduling priority.
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            }
            catch (Exception)
            {
            }
            try 
            {
                // Queued to the thread pool so the network send does not delay the window's first
                // display.
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendTrialAppLaunched));
            } 
            catch(Exception ex)
            {
            }
            try
            {
                initTrayIcon();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }

            try
            {
                backupHomePanel = new BackupHomePanel();
                backupHomePanel.Dock = DockStyle.Fill;

                backupProgressPanel = new BackupPanel();
                backupProgressPanel.Dock = DockStyle.Fill;


                restorePanel = new RestorePanel();
                restorePanel.Dock = DockStyle.Fill;
                // Restore completion hands control back here. The handler picks the backup view to
                // return to.
                restorePanel.RestoreCompleteOKClicked += new EventHandler(restorePanel_RestoreCompleteOKClicked);

                dragDropPanel = new DragDropPanelContainer(Brand.appButtonStyle);
                dragDropPanel.Dock = DockStyle.Fill;
                // The drag-drop panel's events can be raised from a worker thread. Both handlers
                // check InvokeRequired before touching the form.
                dragDropPanel.dragDropPanel.DragDropOperationComplete += new EventHandler(dragDropPanel_DragDropOperationComplete);
                dragDropPanel.dragDropPanel.DragDropReachedTrialLimit += new EventHandler(dragDropPanel_DragDropReachedTrialLimit);
        
                footerPanel1.updateFooterAsync();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }


            try
            {
                // view is still NONE here, so this call always builds the home view.
                setView(VIEWS.BACKUP_HOME);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }


            try
            {
                // init the client
                initRemotingClient();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }

            try
            {
                initDragDropEvents();
                initPush();
                Settings.SettingsChaged += new EventHandler(Settings_SettingsChaged);
                // The local Settings events reuse the remote-command handlers, so an upgrade or
                // space increase has the same effect whether it is reported locally or by the
                // service.
                Settings.UpgradedFromTrial += new EventHandler(_remoteCommands_UpgradedFromTrial);
                Settings.SpaceIncreased += new EventHandler<SpaceIncreasedEventArgs>(_remoteCommands_SpaceIncreased);

                _popupTimer = new PopupTimer(this);
                // The interval argument is 30 * 60 * 1000 = 1,800,000. The timer gets this form as
                // its owner.
                _popupTimer.StartTimers(30 * 60 * 1000);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }

        }

        /// <summary>
        /// When raised off the UI thread, it re-enters itself through Invoke, which blocks the
        /// raising thread until that call returns.
        /// </summary>
        void Settings_SettingsChaged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate { Settings_SettingsChaged(sender, e); });
                    return;
                }
            }
            catch(Exception ex)
            {
            }

        }


        /// <summary>
        /// Runs when the form is disposed. Any exception from cleanUp is ignored so disposal can
        /// finish.
        /// </summary>
        private void FrmMain_Disposed(object sender, EventArgs e)
        {
            try
            {
                cleanUp();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same rule as the Backup nav button: IDLE shows the home panel, and any other
        /// service state shows the progress panel.
        /// </summary>
        void restorePanel_RestoreCompleteOKClicked(object sender, EventArgs e)
        {
            if (RalraRex.InterApp.Remoting.ClientServer.SafeClientCommands.getBackupState() == RemoteCommands.BackupState.IDLE)
            {
                setView(VIEWS.BACKUP_HOME);
            }
            else
            {
                setView(VIEWS.BACKUP_PROGRESS);
            }

        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style = cp.Style | 0x2;
                return cp;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// Replaces the default background clear with the brand's drawing, and base is not called.
        /// A drawing exception is swallowed, so the paint pass continues without a background.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                RalraRex.Controls.SkinV2.StandardDrawingUtils.DrawStandardFormBackground(e.Graphics, this.ClientRectangle, RalraRex.Brands.Brand.appBackgroundColorConfig);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the remoting clients first. Each remaining step has its own try, so a component
        /// that was never created, such as the push listener when initPush returned early, does not
        /// stop the later steps. Called from the Disposed handler and from the tray Exit request.
        /// </summary>
        public void cleanUp()
        {
            // shut down the client:
            SingleInstanceClients.stopAllClients();
            try { _pushListener.stop(); }
            catch { }
            try { restorePanel.cancelAsync(true); }
            catch { }
            try { dragDropPanel.cancelAsync(); }
            catch { }
            try
            { _trayIcon.cleanUp(); }
            catch { }
        }

        /// <summary>
        /// Static, and set only by WndProc on WM_QUERYENDSESSION. Once true it stays true for the
        /// life of the process.
        /// </summary>
        private static Boolean shuttingDown;
        /// <summary>
        /// A normal close (title-bar X, Alt+F4) is cancelled, and the window is minimized and
        /// removed from the taskbar so the app keeps running in the tray. During a session end the
        /// form disposes itself and exits the process with code 0.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                if (!shuttingDown)
                {
                    this.WindowState = FormWindowState.Minimized;
                    this.ShowInTaskbar = false;
                    e.Cancel = true;
                }
                else
                {
                    base.Dispose();
                    Environment.Exit(0); ;
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// shuttingDown is set before base.WndProc handles the query, so the close that Windows
        /// sends next reaches the exit branch of OnClosing instead of being cancelled. Every
        /// message, including SC_RESTORE, is still passed to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_QUERYENDSESSION)
            {
                shuttingDown = true;
            }

            switch (m.Msg)
            {
                case WM_SYSCOMMAND:
                    int SC = m.WParam.ToInt32();



                    if (SC == SC_RESTORE)
                    {
                        this.ShowInTaskbar = true;
                        this.WindowState = FormWindowState.Normal;
                    }

                    break;

                default:
                    break;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Must run on the UI thread; callers on remoting threads marshal first. It clears all
        /// panels, adds the requested one, records it in view, tells the footer the new view and
        /// repaints everything. An exception is logged and view keeps whatever value it had
        /// reached.
        /// </summary>
        void setView(VIEWS newView)
        {
            try
            {
                // Clicking Restore twice returns here on the second click, so the panel is not
                // removed and its async refresh is not started again.
                if (view == newView)
                    return;

                clearContent();
                this.SuspendLayout();

                switch (newView)
                {
                    case VIEWS.BACKUP_HOME:
                        this.Controls.Add(backupHomePanel);
                        backupHomePanel.updateStatsAsync();
                        // Index 0 puts the panel at the front of the z-order. WinForms docks
                        // controls in reverse z-order, so this Fill panel is laid out after the
                        // Top navigation and Bottom footer and takes the space left between them.
                        this.Controls.SetChildIndex(backupHomePanel, 0);
                        view = VIEWS.BACKUP_HOME;
                        break;
                    case VIEWS.BACKUP_PROGRESS:
                        this.Controls.Add(backupProgressPanel);
                        this.Controls.SetChildIndex(backupProgressPanel, 0);
                        view = VIEWS.BACKUP_PROGRESS;
                        break;
                    case VIEWS.RESTORE:
                        // The async refresh starts before the panel is added, so loading begins
                        // while the layout is still suspended.
                        restorePanel.updatePanelAsync();
                        this.Controls.Add(restorePanel);
                        this.Controls.SetChildIndex(restorePanel, 0);
                        view = VIEWS.RESTORE;
                        break;
                    case VIEWS.SETTING:
                        view = VIEWS.SETTING;
                        break;
                    case VIEWS.DRAGDROG:
                        this.Controls.Add(dragDropPanel);
                        this.Controls.SetChildIndex(dragDropPanel, 0);
                        view = VIEWS.DRAGDROG;
                        break;
                }

                this.ResumeLayout();

                footerPanel1.updateViewRestriction(view);
                this.Invalidate(true);
            }
            catch (Exception ex)
            {
                Logger.logMessage(ex.ToString(), Logger.LogFile.APP);
            }
        }

        /// <summary>
        /// Remove ignores a control that is not in the collection, so all four panels can be
        /// removed whichever one is shown. The panels are only detached, not disposed, so setView
        /// can add them back.
        /// </summary>
        private void clearContent()
        {
            this.Controls.Remove(backupProgressPanel);
            this.Controls.Remove(restorePanel);
            this.Controls.Remove(backupHomePanel);
            this.Controls.Remove(dragDropPanel);
        }


        #region Normal Functions
        /// <summary>
        /// The Backup button asks the service for its state each time: IDLE gives the home view,
        /// and any other state gives progress. MY_FILES, SYNC_FOLDER, SETTINGS and HELP have no
        /// action here.
        /// </summary>
        void navigation1_NavButtonClicked(object sender, NavButtonClickedEventArgs e)
        {
            switch (e.button)
            {
                case NavButtons.BACKUP:
                    if (RalraRex.InterApp.Remoting.ClientServer.SafeClientCommands.getBackupState() == RemoteCommands.BackupState.IDLE)
                    {
                        setView(VIEWS.BACKUP_HOME);
                    }
                    else
                    {
                        setView(VIEWS.BACKUP_PROGRESS);
                    }
                    break;
                case NavButtons.RESTORE:
                    setView(VIEWS.RESTORE);
                    break;
                case NavButtons.MY_FILES:
                    break;
                case NavButtons.SYNC_FOLDER:
                    break;
                case NavButtons.SETTINGS:
                    break;
                case NavButtons.HELP:
                    break;
                case NavButtons.DRAGDROP:
                    setView(VIEWS.DRAGDROG);
                    break;
            }
        }
        #endregion
        #region Drag Drop events
        /// <summary>
        /// Makes the whole form a drop target. Drops are forwarded to the inner drag-drop panel
        /// even while another view is showing.
        /// </summary>
        private void initDragDropEvents()
        {
            this.DragEnter   += new System.Windows.Forms.DragEventHandler(FrmMain_DragEnter);
            this.DragLeave   += new EventHandler(FrmMain_DragLeave);
            this.DragDrop    += new System.Windows.Forms.DragEventHandler(FrmMain_DragDrop);
            this.AllowDrop = true;
        }

        /// <summary>
        /// A drop goes ahead only when runManualBackupStartedPopups returns true. Then the
        /// drag-drop view is shown first, so the panel that receives the drop is the one on screen.
        /// Otherwise the drop is passed to the panel as a DragLeave.
        /// </summary>
        void FrmMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            #region private
            if (PopupHelper.runManualBackupStartedPopups())
            {
                if (view != VIEWS.DRAGDROG)
                    setView(VIEWS.DRAGDROG);
                dragDropPanel.dragDropPanel.DragDropPanel_DragDrop(this, e);
            }
            else
            {
                dragDropPanel.dragDropPanel.DragDropPanel_DragLeave(this, e);
            }
            #endregion
        }

        void FrmMain_DragLeave(object sender, EventArgs e)
        {
            dragDropPanel.dragDropPanel.DragDropPanel_DragLeave(this, e);
        }

        /// <summary>
        /// Accepts only file-list data. Copy gives the copy cursor and notifies the panel, while
        /// None rejects other formats without telling the panel.
        /// </summary>
        void FrmMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            #region private
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effect = DragDropEffects.Copy;
                    dragDropPanel.dragDropPanel.DragDropPanel_DragEnter(this, e);
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }                
            }
            #endregion

        }

        /// <summary>
        /// May be raised by the panel off the UI thread. It marshals first, then shows the
        /// completion notification. Failures are swallowed.
        /// </summary>
        void dragDropPanel_DragDropOperationComplete(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate { dragDropPanel_DragDropOperationComplete(sender, e); });
                    return;
                }
                ContextMenuNotifcationManager.showNotification(Brand.appLogo, "Drag Drop Complete", Brand.appName + " drag drop operation complete", "", false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Marshals to the UI thread and runs the same popup helper used by drops. Its return value
        /// is ignored here.
        /// </summary>
        void dragDropPanel_DragDropReachedTrialLimit(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate { dragDropPanel_DragDropReachedTrialLimit(sender, e); });
                    return;
                }
                PopupHelper.runManualBackupStartedPopups();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion  Drag Drop events
        #region Tray Icon Operations
        /// <summary>
        /// Passing components to the tray icon ties its lifetime to the form's Dispose. The
        /// container is created here if the designer did not create one.
        /// </summary>
        private void initTrayIcon()
        {
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            _trayIcon = new RalraRex.TrayIcon.TrayIcon(components);
            _trayIcon.ExitRequest += new EventHandler(_trayIcon_ExitRequest);
            _trayIcon.ShowAppRequest += new EventHandler(_trayIcon_ShowAppRequest);
        }

     

        /// <summary>
        /// Restores the window and its taskbar button. Setting TopMost to true and then false
        /// brings the window forward without leaving it pinned on top.
        /// </summary>
        void _trayIcon_ShowAppRequest(object sender, EventArgs e)
        {
            try
            {
                this.ShowInTaskbar = true;
                this.Invalidate(true);
                this.WindowState = FormWindowState.Normal;
                this.TopMost = true;
                this.TopMost = false;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Environment.Exit ends the process without going through OnClosing, so this exit is not
        /// turned into a hide-to-tray.
        /// </summary>
        void _trayIcon_ExitRequest(object sender, EventArgs e)
        {
            cleanUp();
            Environment.Exit(0);
        }


        #endregion Tray Icon Operations

        #region backup operations
        #region remote object operations
        /// <summary>
        /// The Connected handlers are attached before connectClients, so a connection made during
        /// that call still reaches them.
        /// </summary>
        private void initRemotingClient()
        {
            SingleInstanceClients.initAllClients();

            SingleInstanceClients.backupProgress.Connected += new EventHandler(backupProgress_Connected);
            SingleInstanceClients.commands.Connected += new EventHandler(commands_Connected);
            SingleInstanceClients.connectClients();
        }

        /// <summary>
        /// Runs on whatever thread raises Connected. hookCommandEvents touches no controls, so it
        /// is not marshalled.
        /// </summary>
        void commands_Connected(object sender, EventArgs e)
        {
            try
            {
                Logger.logMessage("APP: remote command signalled connected... hooking commnad events", Logger.LogFile.APP_REMOTING);
                hookCommandEvents();
            }
            catch (Exception ex)
            {
                Logger.logMessage("APP: remote command hooking failed", Logger.LogFile.APP_REMOTING);
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }
        }
        void backupProgress_Connected(object sender, EventArgs e)
        {
            try
            {
                hookBackupProgressEvents();
            }
            catch (Exception ex)
            {
                Logger.logMessage("APP: progress event hooking failed", Logger.LogFile.APP_REMOTING);
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }
        }
        /// <summary>
        /// Tries up to 10 times and sleeps 100 ms after each failed attempt, so ten failures spend
        /// 1,000 ms sleeping and end with only log entries. The first successful binding also
        /// starts the first backup for a trial install that has not run one yet.
        /// </summary>
        private void hookCommandEvents()
        {
            Boolean hooked = false;
            int attempts = 0;
            while (!hooked && attempts<10)
            {
                attempts++;
                try
                {
                    // Throws while the client's proxy is unavailable or of another type. The catch
                    // below turns that into another attempt.
                    _remoteCommands = (RemoteCommands)SingleInstanceClients.commands.remoteObject.remotedObject;
                    _remoteCommands.BackupStateChanged.addHandler(_remoteCommands_BackupStateChanged);
                    _remoteCommands.BackupComplete.addHandler(_remoteCommands_BackupComplete);
                    _remoteCommands.FileTooLarge.addHandler(_remoteCommands_FileTooLarge);
                    _remoteCommands.UpgradedFromTrial.addHandler(_remoteCommands_UpgradedFromTrial);
                    _remoteCommands.SpaceIncreased.addHandler(_remoteCommands_SpaceIncreased);
                    _remoteCommands.ApplicationUpdated.addHandler(_remoteCommands_ApplicationUpdated);
                    // The handlers are in: a failure below must not add them all again.
                    hooked = true;

                    // Ghost-file generation errors are ignored, and the backup is still requested.
                    // STARTED_FIRST_BACKUP is written as soon as the async command is issued, not
                    // when the backup finishes. An exception in this block is logged, sleeps once,
                    // then leaves the loop because hooked is already true.
                    if (Settings.isTrial)
                    {
                        if(!Settings.cachedSettings.FirstBackupRun) 
                        {
                            try
                            {
                                GhostGenerator.generateUserGhostFiles();
                            }
                            catch (Exception gEx) 
                            {                            
                            }
                            SingleCommanderClient commander = new SingleCommanderClient();

                            commander.runCommandAsync(RalraRex.InterApp.Remoting.ClientServer.SafeClientCommands.COMMAND.START_BACKUP);

                            Settings.SetValue( Settings.SettingKey.STARTED_FIRST_BACKUP, bool.TrueString);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: hooking command events failed on attempt: " + attempts, Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                    System.Threading.Thread.Sleep(100);
                    continue;
                }

                hooked = true;
                Logger.logMessage("APP: hooking command events successful on attempt: " + attempts, Logger.LogFile.APP_REMOTING);
            }

        }

        /// <summary>
        /// Marshals itself onto the UI thread because it drives panels and setView. Invoke blocks
        /// the Connected thread until the retry loop ends. It uses the same 10-attempt, 100 ms
        /// retry as the command hook.
        /// </summary>
        private void hookBackupProgressEvents()
        {
            if (InvokeRequired)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate
                       {                        
                            hookBackupProgressEvents();
                        });
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: hooking backup progress events failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                return;
            }

            int attempts = 0;
            Boolean hooked = false;
            while (!hooked && attempts < 10)
            {
                attempts++;

                try
                {

                    _backupProgress = (RemoteBackupProgress)SingleInstanceClients.backupProgress.remoteObject.remotedObject;
                    backupProgressPanel.progressPanel.setProgressObject(_backupProgress);
                    backupProgressPanel.setBackupState();
                    backupProgressPanel.progressPanel.updateDisplay();
                    // Covers a window that opens while a backup is already running: home is
                    // replaced by the progress view as soon as the progress proxy is bound.
                    if (SafeClientCommands.getBackupState() != RemoteCommands.BackupState.IDLE
                        && view == VIEWS.BACKUP_HOME)
                    {
                        this.setView(VIEWS.BACKUP_PROGRESS);
                    }
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: hooking backup progress event failed on attempt: " + attempts, Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                    System.Threading.Thread.Sleep(100);
                    continue;
                }

                hooked = true;
                Logger.logMessage("APP: hooking backup progress event successful on attempt: " + attempts, Logger.LogFile.APP_REMOTING);
            }
        }

        /// <summary>
        /// The inner try inside the delegate logs a failure on the UI thread instead of letting
        /// Invoke throw it back to the remoting thread. On the UI thread it updates the progress
        /// panel and then swaps views. Home with a non-IDLE state shows progress. Progress with
        /// IDLE returns home. Any other view only gets the panel update.
        /// </summary>
        public void _remoteCommands_BackupStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    try
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            try
                            {
                                this._remoteCommands_BackupStateChanged(sender, e);
                            }
                            catch (Exception ex2)
                            {
                                Logger.logException(ex2, Logger.LogFile.APP_REMOTING);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.logMessage("APP: backupstate changed delegate failed to invoke handler", Logger.LogFile.APP_REMOTING);
                        Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                    }
                    return;
                }
                try
                {
                    backupProgressPanel.setBackupState();
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: progress panel state update failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                try
                {
                    RemoteCommands.BackupState bs = SafeClientCommands.getBackupState();
                    if (view == VIEWS.BACKUP_HOME &&
                        bs != RemoteCommands.BackupState.IDLE)
                    {
                        setView(VIEWS.BACKUP_PROGRESS);    
                    }
                    else if (view == VIEWS.BACKUP_PROGRESS && bs == RemoteCommands.BackupState.IDLE)
                    {
                        // Settings are imported before the switch, so the home stats and footer
                        // refreshed below read the imported values.
                        Settings.Import(Settings.ImportFlags.All_SETTINGS);
                        setView(VIEWS.BACKUP_HOME);
                        backupHomePanel.updateStatsAsync();
                        if(Settings.isTrial)
                        {
                            // Trial installs record the finish time locally and show the
                            // congratulation dialog after each backup that returns to IDLE.
                            Settings.cachedSettings.LastBackupTime = DateTime.Now;
                            RalraRex.Popups.Dialogs.SingletonDialogs.showCongratsPopup();
                        }
                        footerPanel1.updateFooterAsync();
                    }
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: backup state changed view swap failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marshals onto the UI thread, then passes the completion arguments to the tray icon's
        /// popup. A popup failure is only logged.
        /// </summary>
        public void _remoteCommands_BackupComplete(object sender, BackupCompleteArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        _remoteCommands_BackupComplete(sender, e);
                    });
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: backup complete event view change failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                return;
            }
            try
            {
                _trayIcon.doBackupCompletePopup(e);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }




        }
        /// <summary>
        /// Subscribed to in hookCommandEvents but takes no action.
        /// </summary>
        public void _remoteCommands_FileTooLarge(object sender, FileTooLargeEventArgs e)
        {
        }

        /// <summary>
        /// Also subscribed to Settings.UpgradedFromTrial in Load. It reloads the settings cache
        /// from the database, then raises SettingsChanged so subscribers see the upgraded account.
        /// </summary>
        public void _remoteCommands_UpgradedFromTrial(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        _remoteCommands_UpgradedFromTrial(sender, e);
                    });
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: remote upgrade failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                return;
            }
            try
            {
                Settings.populateCacheFromDB();
                Settings.TriggerSettingsChangedEvent();
            }
            catch (Exception ex)
            {
                Logger.logMessage("APP: remote upgrade settings change error", Logger.LogFile.APP_REMOTING);
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }
        }

        /// <summary>
        /// The settings cache is reloaded before the tray notification is shown. The event
        /// arguments are passed through unchanged.
        /// </summary>
        public void _remoteCommands_SpaceIncreased(object sender, SpaceIncreasedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        _remoteCommands_SpaceIncreased(sender, e);
                    });
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: space increased event error", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                return;
            }
            try
            {
                Settings.populateCacheFromDB();
                _trayIcon.doSpaceIncreasedNotification(e);
            }
            catch (Exception ex)
            {
                Logger.logMessage("APP: space increase alert failed", Logger.LogFile.APP_REMOTING);
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }
        }

        /// <summary>
        /// Marshals onto the UI thread and asks the tray icon to announce the update. A failure is
        /// only logged.
        /// </summary>
        public void _remoteCommands_ApplicationUpdated(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        _remoteCommands_ApplicationUpdated(sender, e);
                    });
                }
                catch (Exception ex)
                {
                    Logger.logMessage("APP: app update alert failed", Logger.LogFile.APP_REMOTING);
                    Logger.logException(ex, Logger.LogFile.APP_REMOTING);
                }
                return;
            }
            try
            {
                _trayIcon.doAppUpdatedNotification();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP_REMOTING);
            }




        }
        #endregion remote object operations

        #endregion backup operations

        #region Push Operations
        /// <summary>
        /// A trial with TrialDaysLeft below -1 gets no listener: -1 continues, -2 returns, and
        /// _pushListener stays null. Without a UserID the listener is created and its handler
        /// attached, but it is never started. All exceptions are swallowed.
        /// </summary>
        private void initPush()
        {
            try
            {
                if (Settings.isTrial && Settings.cachedSettings.TrialDaysLeft < -1)
                {
                    return;
                }
                _pushListener = new PushListener("YOUR_PUSH_SUBSCRIBE_KEY");
                _pushListener.OpenFolderMessageReceived += _pushListener_OpenFolderMessageReceived;
                if (!string.IsNullOrEmpty(Settings.cachedSettings.UserID))
                {
                    _pushListener.start(Settings.cachedSettings.UserID, PushType.PERSONAL);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Acts only on messages whose device_id equals this computer's ComputerSourceID. Messages
        /// for other devices are ignored.
        /// </summary>
        void _pushListener_OpenFolderMessageReceived(object sender, OpenFolderMessage e)
        {
            if (e.device_id == Settings.cachedSettings.ComputerSourceID)
            {
                Utils.shellOpenFolderByResourceId(e.resource_id);
            }
        }
        #endregion Push Operations
    }
}

/*
 * A WinForms panel for restoring backed-up files. The user picks one of their devices, browses its
 * folders in a tree that loads on demand, ticks folders and files, and restores them into a new
 * folder on disk. The device list, folder listings and file lists are fetched on worker threads
 * and handed to the controls through Invoke or BeginInvoke. A restore runs on two threads: one
 * walks a copy of the tree and queues every checked file, while the other pops queued files and
 * downloads them one at a time. Check state lives in a FileBrowserStatePersistence shared by the
 * tree and the list, progress lives in one RestoreProgress, and a volatile abort flag stops both
 * restore loops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using RalraRex;
using RalraRex.Brands;
using RalraRex.Components;
using RalraRex.Controls;
using RalraRex.Controls.SkinV2;
using RalraRex.Controls.V2Tabs;
using RalraRex.DatabaseV2;
using RalraRex.Models;
using RalraRex.Properties;
using RalraRex.Queues;
using RalraRex.Utilities;
using EvveLio;
using EvveLio.Request.RequestObjects;

namespace RalraRex.Panels
{
	public class RestorePanel : FastDrawPictureBox
	{
		/// <summary>
		/// Selection shows the device list and browser, Progress hides them behind the progress
		/// container, and Complete passes the final progress to that container, which stays
		/// visible.
		/// </summary>
		private enum Views
		{
			SELECTION,
			PROGRESS,
			COMPLETE
		}

		private IContainer components;

		private FastPanel centerPanel;

		private FastSplitContainer splitContainer;

		private PictureBox treeLoaderPicturebox;

		private RestoreFolderTreeView restoreFolderTreeView;

		private PictureBox fileLoaderPictureBox;

		private RestoreFileListView fileListView;

		private RalraRex.Controls.SkinV2.Button restoreButton;

		private PictureBox deviceLoaderPictureBox;

		private ComboBox deviceList;

		private ShadowLabel deviceListLabel;

		private ShadowLabel genDeviceLabel;

		private RestoreProgressPanelContainer restoreProgressPanelContainer1;

		/// <summary>
		/// Used for device, folder and file listings from several threads, for the whole life of
		/// the panel.
		/// </summary>
		private ALTANIXClient client;

		/// <summary>
		/// Created by the queue processor for each restore, with its progress and completion events
		/// attached there. It stays null until the first restore starts, and abortRestore locks on
		/// it.
		/// </summary>
		private ALTANIXClient downloadClient;

		private List<Device> devices;

		private FileBrowserStatePersistence _statePersistence;

		/// <summary>
		/// Maps a folder resource id to the list items built for it. The file list fills it, and
		/// the restore queue builder reads it so it does not fetch a folder twice. Adds and lookups
		/// lock on the list itself.
		/// </summary>
		private List<KeyValuePair<string, List<RestoreFileListViewItem>>> fileListCacheItems = new List<KeyValuePair<string, List<RestoreFileListViewItem>>>();

		/// <summary>
		/// Its Tag is the selected Device. Its Text plus a backslash is stripped from FullPath to
		/// build check-state keys, so "Computer\C:\Docs" becomes "C:\Docs".
		/// </summary>
		private TreeNode rootNode;

		/// <summary>
		/// The timestamped target of the current restore. tryGetRestorePath also uses it as the
		/// root that every destination must stay under.
		/// </summary>
		private string restoreToFolder;

		private long bytesMismatch;

		private Thread restoreThread = null;

		/// <summary>
		/// Becomes true only after the whole queue has been written. Until then the processor keeps
		/// polling even when it has caught up with totalFiles.
		/// </summary>
		private volatile bool restoreQueueGenerated = false;

		private Thread generateInitialViewThread = null;

		private Thread expandThread = null;

		private Thread fileListThread = null;

		/// <summary>
		/// Reset before each download and set by client_downloadComplete. This keeps the processor
		/// to one transfer at a time.
		/// </summary>
		private ManualResetEvent downloadingDone = null;

		/// <summary>
		/// Replaced at the start of each restore, then updated by the queue builder, the processor
		/// and the download event handlers.
		/// </summary>
		private volatile RestoreProgress _progress;

		/// <summary>
		/// Tick of the last progress repaint that was posted, used to throttle updateProgressPanel.
		/// </summary>
		private long lastUpdateTick = 0L;

		// One refresh period back, so the first showing fetches the device list also on a
		// machine up for less than five minutes.
		private long lastDeviceListUpdate = Environment.TickCount - 300001L;

		/// <summary>
		/// Built in startRestore before any file is counted. The processor pops only while
		/// totalFiles is ahead of the files handled, so it never reads this before it exists.
		/// </summary>
		private GenericQueueZipper<RestoreQueueItem> queueZipper = null;

		/// <summary>
		/// A copy of rootNode made on the UI thread. The queue builder expands and walks this copy
		/// instead of the visible tree.
		/// </summary>
		private TreeNode _restoreNode = null;

		/// <summary>
		/// Set by abortRestore or by a failed queue build. generateRestoreQueue then throws
		/// AbortException, and the processor loop exits.
		/// </summary>
		private volatile bool _abortRestore = false;

		private Thread restoreProcessThread = null;

		/// <summary>
		/// Raised when OK is clicked on the completion panel, before the restore folder is opened
		/// and the view resets.
		/// </summary>
		public event EventHandler RestoreCompleteOKClicked;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and places the child controls and wires up the device combo, tree, list and
		/// restore button events. The combo shows device_name and uses device_id as its value.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			RalraRex.Controls.SkinV2.ButtonStyle buttonStyle = new RalraRex.Controls.SkinV2.ButtonStyle();
			this.deviceLoaderPictureBox = new System.Windows.Forms.PictureBox();
			this.deviceList = new System.Windows.Forms.ComboBox();
			this.genDeviceLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.deviceListLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
			this.restoreButton = new RalraRex.Controls.SkinV2.Button();
			this.centerPanel = new RalraRex.Controls.SkinV2.FastPanel(this.components);
			this.splitContainer = new RalraRex.Controls.SkinV2.FastSplitContainer(this.components);
			this.treeLoaderPicturebox = new System.Windows.Forms.PictureBox();
			this.restoreFolderTreeView = new RalraRex.Controls.RestoreFolderTreeView();
			this.fileLoaderPictureBox = new System.Windows.Forms.PictureBox();
			this.fileListView = new RalraRex.Controls.RestoreFileListView();
			this.restoreProgressPanelContainer1 = new RalraRex.Panels.RestoreProgressPanelContainer();
			((System.ComponentModel.ISupportInitialize)(this.deviceLoaderPictureBox)).BeginInit();
			this.centerPanel.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeLoaderPicturebox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fileLoaderPictureBox)).BeginInit();
			base.SuspendLayout();
			this.deviceLoaderPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.deviceLoaderPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.deviceLoaderPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.deviceLoaderPictureBox.Image = global::RalraRex.Properties.Resources.loader32x32;
			this.deviceLoaderPictureBox.Location = new System.Drawing.Point(276, 19);
			this.deviceLoaderPictureBox.Name = "deviceLoaderPictureBox";
			this.deviceLoaderPictureBox.Size = new System.Drawing.Size(12, 12);
			this.deviceLoaderPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.deviceLoaderPictureBox.TabIndex = 25;
			this.deviceLoaderPictureBox.TabStop = false;
			this.deviceList.DisplayMember = "device_name";
			this.deviceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.deviceList.FormattingEnabled = true;
			this.deviceList.Location = new System.Drawing.Point(105, 14);
			this.deviceList.Name = "deviceList";
			this.deviceList.Size = new System.Drawing.Size(161, 21);
			this.deviceList.TabIndex = 23;
			this.deviceList.ValueMember = "device_id";
			this.deviceList.SelectedIndexChanged += new System.EventHandler(this.deviceList_SelectedIndexChanged);
			this.genDeviceLabel.antiAlias = false;
			this.genDeviceLabel.autoSize = true;
			this.genDeviceLabel.BackColor = System.Drawing.Color.Transparent;
			this.genDeviceLabel.drawShadow = true;
			this.genDeviceLabel.gradientColor = System.Drawing.SystemColors.ControlText;
			this.genDeviceLabel.Location = new System.Drawing.Point(298, 17);
			this.genDeviceLabel.Name = "genDeviceLabel";
			this.genDeviceLabel.Size = new System.Drawing.Size(123, 15);
			this.genDeviceLabel.TabIndex = 27;
			this.genDeviceLabel.text = "Retrieving device list...";
			this.genDeviceLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			this.genDeviceLabel.useGradient = false;
			this.deviceListLabel.antiAlias = false;
			this.deviceListLabel.autoSize = true;
			this.deviceListLabel.BackColor = System.Drawing.Color.Transparent;
			this.deviceListLabel.drawShadow = true;
			this.deviceListLabel.gradientColor = System.Drawing.SystemColors.ControlText;
			this.deviceListLabel.Location = new System.Drawing.Point(13, 16);
			this.deviceListLabel.Name = "deviceListLabel";
			this.deviceListLabel.Size = new System.Drawing.Size(89, 15);
			this.deviceListLabel.TabIndex = 26;
			this.deviceListLabel.text = "Select a device:";
			this.deviceListLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			this.deviceListLabel.useGradient = false;
			this.restoreButton.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.restoreButton.BackColor = System.Drawing.Color.Transparent;
			this.restoreButton.buttonStyle = buttonStyle;
			this.restoreButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 13f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			this.restoreButton.ForeColor = System.Drawing.Color.FromArgb(79, 103, 121);
			this.restoreButton.hoverIcon = null;
			this.restoreButton.icon = null;
			this.restoreButton.iconLeftPadding = 8;
			this.restoreButton.leftAlignIcon = true;
			this.restoreButton.Location = new System.Drawing.Point(606, 489);
			this.restoreButton.Name = "restoreButton";
			this.restoreButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.startBackuSkin;
			this.restoreButton.radius = 3f;
			this.restoreButton.showBackground = true;
			this.restoreButton.showIconSeperator = false;
			this.restoreButton.Size = new System.Drawing.Size(174, 33);
			this.restoreButton.TabIndex = 8;
			this.restoreButton.text = "Restore Selected Files";
			this.restoreButton.textAlignment = System.Drawing.StringAlignment.Center;
			this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
			this.centerPanel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.centerPanel.AutoSize = true;
			this.centerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.centerPanel.Controls.Add(this.splitContainer);
			this.centerPanel.Location = new System.Drawing.Point(10, 43);
			this.centerPanel.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.centerPanel.Name = "centerPanel";
			this.centerPanel.Size = new System.Drawing.Size(770, 437);
			this.centerPanel.TabIndex = 7;
			this.splitContainer.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.splitContainer.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer.Location = new System.Drawing.Point(3, 3);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer.Panel1.Controls.Add(this.treeLoaderPicturebox);
			this.splitContainer.Panel1.Controls.Add(this.restoreFolderTreeView);
			this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer.Panel2.Controls.Add(this.fileLoaderPictureBox);
			this.splitContainer.Panel2.Controls.Add(this.fileListView);
			this.splitContainer.Size = new System.Drawing.Size(762, 429);
			this.splitContainer.SplitterDistance = 214;
			this.splitContainer.TabIndex = 2;
			this.treeLoaderPicturebox.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.treeLoaderPicturebox.BackColor = System.Drawing.Color.White;
			this.treeLoaderPicturebox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.treeLoaderPicturebox.Image = global::RalraRex.Properties.Resources.loader32x32;
			this.treeLoaderPicturebox.Location = new System.Drawing.Point(98, 216);
			this.treeLoaderPicturebox.Name = "treeLoaderPicturebox";
			this.treeLoaderPicturebox.Size = new System.Drawing.Size(12, 12);
			this.treeLoaderPicturebox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.treeLoaderPicturebox.TabIndex = 1;
			this.treeLoaderPicturebox.TabStop = false;
			this.treeLoaderPicturebox.Visible = false;
			this.restoreFolderTreeView.BackColor = System.Drawing.Color.White;
			this.restoreFolderTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.restoreFolderTreeView.CausesValidation = false;
			this.restoreFolderTreeView.CheckBoxes = true;
			this.restoreFolderTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.restoreFolderTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
			this.restoreFolderTreeView.FullRowSelect = true;
			this.restoreFolderTreeView.HideSelection = false;
			this.restoreFolderTreeView.ImageKey = "folder";
			this.restoreFolderTreeView.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.restoreFolderTreeView.Indent = 19;
			this.restoreFolderTreeView.ItemHeight = 16;
			this.restoreFolderTreeView.Location = new System.Drawing.Point(0, 0);
			this.restoreFolderTreeView.Margin = new System.Windows.Forms.Padding(0);
			this.restoreFolderTreeView.Name = "restoreFolderTreeView";
			this.restoreFolderTreeView.SelectedImageIndex = 0;
			this.restoreFolderTreeView.Size = new System.Drawing.Size(214, 429);
			this.restoreFolderTreeView.statePersistance = null;
			this.restoreFolderTreeView.TabIndex = 0;
			this.restoreFolderTreeView.Scrolled += new System.EventHandler(this.restoreFolderTreeView_Scrolled);
			this.restoreFolderTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.restoreFolderTreeView_AfterCheck);
			this.restoreFolderTreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.restoreFolderTreeView_BeforeCollapse);
			this.restoreFolderTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.restoreFolderTreeView_BeforeExpand);
			this.restoreFolderTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.restoreFolderTreeView_AfterSelect);
			this.fileLoaderPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.fileLoaderPictureBox.BackColor = System.Drawing.Color.White;
			this.fileLoaderPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.fileLoaderPictureBox.Image = global::RalraRex.Properties.Resources.loader32x32;
			this.fileLoaderPictureBox.Location = new System.Drawing.Point(267, 207);
			this.fileLoaderPictureBox.Name = "fileLoaderPictureBox";
			this.fileLoaderPictureBox.Size = new System.Drawing.Size(32, 32);
			this.fileLoaderPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.fileLoaderPictureBox.TabIndex = 2;
			this.fileLoaderPictureBox.TabStop = false;
			this.fileLoaderPictureBox.Visible = false;
			this.fileListView.BackColor = System.Drawing.Color.White;
			this.fileListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.fileListView.CheckBoxes = true;
			this.fileListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fileListView.FullRowSelect = true;
			this.fileListView.LabelWrap = false;
			this.fileListView.Location = new System.Drawing.Point(0, 0);
			this.fileListView.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.fileListView.MultiSelect = false;
			this.fileListView.Name = "fileListView";
			this.fileListView.ShowGroups = false;
			this.fileListView.Size = new System.Drawing.Size(544, 429);
			this.fileListView.statePersistance = null;
			this.fileListView.TabIndex = 0;
			this.fileListView.UseCompatibleStateImageBehavior = false;
			this.fileListView.View = System.Windows.Forms.View.Details;
			this.fileListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.fileListView_ItemChecked);
			this.restoreProgressPanelContainer1.AutoSize = true;
			this.restoreProgressPanelContainer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.restoreProgressPanelContainer1.BackColor = System.Drawing.Color.Transparent;
			this.restoreProgressPanelContainer1.ForeColor = System.Drawing.Color.FromArgb(55, 55, 55);
			this.restoreProgressPanelContainer1.Location = new System.Drawing.Point(0, 0);
			this.restoreProgressPanelContainer1.Margin = new System.Windows.Forms.Padding(0);
			this.restoreProgressPanelContainer1.MaximumSize = new System.Drawing.Size(590, 247);
			this.restoreProgressPanelContainer1.MinimumSize = new System.Drawing.Size(590, 247);
			this.restoreProgressPanelContainer1.Name = "restoreProgressPanelContainer1";
			this.restoreProgressPanelContainer1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
			this.restoreProgressPanelContainer1.Size = new System.Drawing.Size(590, 247);
			this.restoreProgressPanelContainer1.TabIndex = 28;
			this.restoreProgressPanelContainer1.Visible = false;
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSize = true;
			base.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			base.Controls.Add(this.genDeviceLabel);
			base.Controls.Add(this.deviceListLabel);
			base.Controls.Add(this.deviceLoaderPictureBox);
			base.Controls.Add(this.deviceList);
			base.Controls.Add(this.restoreButton);
			base.Controls.Add(this.centerPanel);
			base.Controls.Add(this.restoreProgressPanelContainer1);
			base.Margin = new System.Windows.Forms.Padding(0);
			this.MaximumSize = new System.Drawing.Size(800, 540);
			this.MinimumSize = new System.Drawing.Size(590, 247);
			base.Name = "RestorePanel";
			base.Size = new System.Drawing.Size(790, 530);
			((System.ComponentModel.ISupportInitialize)(this.deviceLoaderPictureBox)).EndInit();
			this.centerPanel.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			this.splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeLoaderPicturebox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fileLoaderPictureBox)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Gives the tree and the list one shared state persistence, so a check in either control
		/// is seen by the other and by the restore. It also hooks up the OK and Stop buttons of the
		/// progress container.
		/// </summary>
		public RestorePanel()
		{
			InitializeComponent();
			restoreButton.buttonStyle = Brand.appButtonStyle;
			client = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.Production, keepAlive: true);
			_statePersistence = new FileBrowserStatePersistence();
			restoreFolderTreeView.statePersistance = _statePersistence;
			fileListView.statePersistance = _statePersistence;
			downloadingDone = new ManualResetEvent(initialState: false);
			restoreProgressPanelContainer1.restoreCompletePanel1.okButton.Click += okButton_Click;
			restoreProgressPanelContainer1.stopButton.Click += stopButton_Click;
		}

		/// <summary>
		/// With appClosing set to true, the abort skips switching back to the selection view.
		/// </summary>
		public void cancelAsync(bool appClosing)
		{
			abortRestore(appClosing);
		}

		/// <summary>
		/// When called from a worker thread it re-enters itself on the UI thread through Invoke,
		/// and any failure there is ignored.
		/// </summary>
		private void setView(Views view)
		{
			if (base.InvokeRequired)
			{
				try
				{
					MethodInvoker method = delegate
					{
						setView(view);
					};
					Invoke(method);
				}
				catch (Exception)
				{
				}
				return;
			}
			switch (view)
			{
			case Views.SELECTION:
				SuspendLayout();
				centerPanel.Enabled = true;
				restoreProgressPanelContainer1.Visible = false;
				centerPanel.Visible = true;
				deviceList.Visible = true;
				deviceListLabel.Visible = true;
				restoreButton.Visible = true;
				// Returns the panel to its full 800x540 size for browsing.
				base.Size = MaximumSize;
				ResumeLayout();
				break;
			case Views.COMPLETE:
				restoreProgressPanelContainer1.setComplete(_progress);
				Invalidate(invalidateChildren: true);
				break;
			case Views.PROGRESS:
				SuspendLayout();
				restoreProgressPanelContainer1.setStarted();
				restoreProgressPanelContainer1.Visible = true;
				// Disabling the browser keeps checks from changing while the queue is built from
				// them.
				centerPanel.Enabled = centerPanel.Visible = false;
				deviceList.Visible = false;
				deviceListLabel.Visible = false;
				restoreButton.Visible = false;
				ResumeLayout();
				break;
			}
			Invalidate(invalidateChildren: true);
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			abortRestore(appClosing: false);
		}

		/// <summary>
		/// Sets the flag first, so both worker loops stop at their next check. It then asks the
		/// download client to cancel the transfer in progress.
		/// </summary>
		private void abortRestore(bool appClosing)
		{
			_abortRestore = true;
			try
			{
				lock (downloadClient)
				{
					downloadClient.tryCancelAsyncDownload();
				}
			}
			catch (Exception)
			{
			}
			if (!appClosing)
			{
				setView(Views.SELECTION);
			}
		}

		private void OnRestoreCompleteOKClicked()
		{
			if (RestoreCompleteOKClicked != null)
			{
				RestoreCompleteOKClicked(this, new EventArgs());
			}
		}

		/// <summary>
		/// Passes the restore folder to Website.LaunchWebsite and ignores any failure there, then
		/// goes back to selection.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			OnRestoreCompleteOKClicked();
			try
			{
				Website.LaunchWebsite(restoreToFolder);
			}
			catch (Exception)
			{
			}
			setView(Views.SELECTION);
		}

		public void updatePanelAsync()
		{
			try
			{
				// Refreshes the device list at most once every 300000 ms (five minutes), no matter
				// how often the panel is shown. The elapsed count is taken unsigned, so it holds also
				// once the tick count has turned negative after about 25 days of uptime.
				if ((uint)(Environment.TickCount - lastDeviceListUpdate) > 300000)
				{
					Thread thread = new Thread(generateDeviceList);
					thread.Start();
					lastDeviceListUpdate = Environment.TickCount;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Index 0 is always a "Select a device" entry with empty ids, so real devices start at
		/// index 1. If the fetch fails, only that entry remains. When exactly one real device
		/// exists (Count == 2), it is selected automatically, which fires SelectedIndexChanged and
		/// loads its tree.
		/// </summary>
		private void generateDeviceList()
		{
			devices = new List<Device>();
			devices.Add(new Device
			{
				device_name = "Select a device",
				resource_root = "",
				device_id = "",
				created = DateTime.MinValue
			});
			try
			{
				devices.AddRange(client.getUserDevices());
			}
			catch (Exception ex)
			{
				Logger.logException(ex, Logger.LogFile.suspicious);
			}
			try
			{
				MethodInvoker method = delegate
				{
					deviceList.DataSource = devices;
					deviceLoaderPictureBox.Visible = false;
					genDeviceLabel.Visible = false;
					if (deviceList.Items.Count == 2)
					{
						deviceList.SelectedIndex = 1;
					}
				};
				Invoke(method);
			}
			catch (Exception)
			{
			}
		}

		private void deviceList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 is the placeholder entry, so only a real device loads a tree.
			if (deviceList.SelectedIndex >= 1)
			{
				generateInitialTreeView();
			}
		}

		private void generateInitialTreeView()
		{
			// Only one initial build runs at a time. A selection made while one is running is
			// dropped.
			if (generateInitialViewThread == null || !generateInitialViewThread.IsAlive)
			{
				generateInitialViewThread = new Thread(generateInitialTreeViewThreaded);
				generateInitialViewThread.Start();
			}
		}

		/// <summary>
		/// Reads the chosen device on the UI thread. If its resource_root is empty, it fetches the
		/// device list again and copies the root from the entry with the same device_id. It then
		/// replaces the shared state persistence so checks from the previous device do not carry
		/// over, shows a fresh "Computer" root, and loads its top level.
		/// </summary>
		private void generateInitialTreeViewThreaded()
		{
			fileListCacheItems.Clear();
			Device deviceToRestore = null;
			try
			{
				MethodInvoker method = delegate
				{
					if (deviceList.SelectedIndex >= 0)
					{
						deviceToRestore = devices[deviceList.SelectedIndex];
					}
				};
				Invoke(method);
				if (deviceToRestore == null)
				{
					return;
				}
			}
			catch (Exception)
			{
				return;
			}
			if (string.IsNullOrEmpty(deviceToRestore.resource_root))
			{
				List<Device> userDevices = new List<Device>();
				try
				{
					userDevices = client.getUserDevices();
				}
				catch (Exception)
				{
				}
				foreach (Device device in userDevices)
				{
					if (device.device_id == deviceToRestore.device_id)
					{
						deviceToRestore.resource_root = device.resource_root;
					}
				}
			}
			lock (_statePersistence)
			{
				_statePersistence = new FileBrowserStatePersistence();
				restoreFolderTreeView.statePersistance = _statePersistence;
				fileListView.statePersistance = _statePersistence;
			}
			rootNode = new TreeNode("Computer");
			rootNode.Tag = deviceToRestore;
			rootNode.ImageKey = rootNode.SelectedImageKey = "computer";
			rootNode.ExpandAll();
			try
			{
				MethodInvoker showRootNode = delegate
				{
					restoreFolderTreeView.Nodes.Clear();
					restoreFolderTreeView.Nodes.Add(rootNode);
				};
				Invoke(showRootNode);
			}
			catch (Exception)
			{
			}
			populateNode(rootNode, updateUI: true);
		}

		/// <summary>
		/// A single child whose Tag is ";" marks a folder that has not been loaded yet. That child
		/// is removed and replaced by the real subfolders, each of which gets its own ";" child.
		/// Nodes that are already loaded return early, except the Device root. With updateUI set,
		/// every change goes through the tree's Invoke. Without it, nodes are added directly, which
		/// suits the detached copy the restore walks.
		/// </summary>
		private void populateNode(TreeNode t, bool updateUI)
		{
			showTreeLoader(t);
			if (t.Nodes.Count == 1 && t.Nodes[0].Tag.ToString() == ";")
			{
				try
				{
					if (updateUI)
					{
						restoreFolderTreeView.Invoke((MethodInvoker)delegate
						{
							t.Nodes.Clear();
						});
					}
					else
					{
						t.Nodes.Clear();
					}
				}
				catch (Exception)
				{
				}
			}
			else if (!(t.Tag is Device))
			{
				return;
			}
			string resourceId = "";
			if (t.Tag is Device)
			{
				// The root lists from the device's resource_root, and a folder lists from its own
				// resource_id.
				resourceId = (t.Tag as Device).resource_root;
			}
			else if (t.Tag is FolderDetail)
			{
				resourceId = (t.Tag as FolderDetail).resource_id;
			}
			else
			{
				hideTreeLoader();
				return;
			}
			List<FolderDetail> folders = new List<FolderDetail>();
			try
			{
				folders = client.getFolderList(resourceId, true);
			}
			catch (Exception)
			{
				// A failed listing is no empty folder: a restore stops rather than leave its
				// subfolders out, and the tree gets its placeholder back, to be opened again.
				if (!updateUI)
				{
					throw;
				}
				restoreFolderTreeView.Invoke((MethodInvoker)delegate
				{
					t.Nodes.Add(";").Tag = ";";
					t.Collapse();
				});
				hideTreeLoader();
				return;
			}
			// An empty listing leaves the node with no children, so it no longer shows an expand
			// mark.
			if (folders.Count == 0)
			{
				t.Nodes.Clear();
				hideTreeLoader();
				return;
			}
			// A character class of every character in Path.GetInvalidPathChars, escaped. A folder
			// name containing any of them is dropped.
			string pattern = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidPathChars())));
			Regex regex = new Regex(pattern, RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.Singleline);
			int folderCount = folders.Count;
			// Walks backwards so that RemoveAt does not shift an unchecked entry into the current
			// index.
			for (int i = folderCount - 1; i >= 0; i--)
			{
				try
				{
					if (regex.IsMatch(folders[i].folder_name))
					{
						folders.RemoveAt(i);
					}
				}
				catch (Exception)
				{
				}
			}
			foreach (FolderDetail folder in folders)
			{
				if (string.IsNullOrEmpty(folder.folder_name))
				{
					continue;
				}
				TreeNode treeNode = new TreeNode(folder.folder_name);
				treeNode.Tag = folder;
				// A name with a colon at index 1, such as "C:", is shown with the disk icon.
				if (!string.IsNullOrEmpty(folder.folder_name) && folder.folder_name.IndexOf(":") == 1)
				{
					treeNode.ImageKey = treeNode.SelectedImageKey = "disk_web";
				}
				treeNode.Nodes.Add(";").Tag = ";";
				try
				{
					if (updateUI)
					{
						restoreFolderTreeView.Invoke((MethodInvoker)delegate
						{
							t.Nodes.Add(treeNode);
						});
					}
					else
					{
						t.Nodes.Add((TreeNode)treeNode.Clone());
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				if (updateUI)
				{
					restoreFolderTreeView.BeginInvoke((MethodInvoker)delegate
					{
						restoreFolderTreeView.refreshAllNodes();
					});
				}
			}
			catch (Exception)
			{
			}
			hideTreeLoader();
		}

		/// <summary>
		/// Refuses to expand while another expand thread runs. For an unloaded node it starts
		/// loading in the background and lets the expansion go ahead, and cancels only if no thread
		/// could be started.
		/// </summary>
		private void restoreFolderTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (expandThread != null && expandThread.IsAlive)
			{
				e.Cancel = true;
			}
			else if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag.ToString() == ";" && !expandTreeNode(e.Node))
			{
				e.Cancel = true;
			}
		}

		private bool expandTreeNode(TreeNode t)
		{
			try
			{
				// Also returns false while the initial tree build is running, so the two never
				// populate at the same time.
				if ((expandThread != null && expandThread.IsAlive) || (generateInitialViewThread != null && generateInitialViewThread.IsAlive))
				{
					return false;
				}
				expandThread = new Thread(expandTreeNodeThreaded);
				// Runs populateNode with UI updates on its own thread, at below-normal priority.
				expandThread.Priority = ThreadPriority.BelowNormal;
				expandThread.Start(t);
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		private void expandTreeNodeThreaded(object startParams)
		{
			TreeNode n = null;
			try
			{
				n = (startParams as TreeNode);
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				populateNode(n, updateUI: true);
			}
			catch (Exception)
			{
			}
		}

		private void restoreFolderTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Only folder nodes have files. Selecting the Device root leaves the list as it is.
			if (e.Node.Tag != null && e.Node.Tag is FolderDetail)
			{
				generateFileList(e.Node);
			}
		}

		private void generateFileList(TreeNode tn)
		{
			// A listing still running for an earlier selection is aborted, so only the latest
			// selection fills the list.
			if (fileListThread != null && fileListThread.IsAlive)
			{
				try
				{
					fileListThread.Abort();
				}
				catch (Exception)
				{
				}
			}
			try
			{
				fileListThread = new Thread(generateFileListThreaded);
				fileListThread.Start(tn);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Shows the loader and clears the list. On the first visit to a folder it fetches the
		/// files, drops names containing invalid file-name characters, builds an item for each with
		/// its saved check state, and caches them. On later visits it replays the cached items.
		/// </summary>
		private void generateFileListThreaded(object startParams)
		{
			bool isFolderNode = true;
			try
			{
				BeginInvoke((MethodInvoker)delegate
				{
					fileLoaderPictureBox.Visible = true;
				});
				fileListView.BeginInvoke((MethodInvoker)delegate
				{
					fileListView.clearList();
				});
			}
			catch (Exception)
			{
			}
			if (!(startParams is TreeNode))
			{
				isFolderNode = false;
			}
			TreeNode treeNode = startParams as TreeNode;
			if (!(treeNode.Tag is FolderDetail))
			{
				isFolderNode = false;
			}
			FolderDetail folderDetail = treeNode.Tag as FolderDetail;
			if (isFolderNode)
			{
				try
				{
					string pattern = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
					Regex regex = new Regex(pattern, RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.Singleline);
					KeyValuePair<string, List<RestoreFileListViewItem>> cacheEntry = getCachedFiles(folderDetail.resource_id);
					if (string.IsNullOrEmpty(cacheEntry.Key))
					{
						cacheEntry = new KeyValuePair<string, List<RestoreFileListViewItem>>(folderDetail.resource_id, new List<RestoreFileListViewItem>());
						List<FileDetail> files = new List<FileDetail>();
						int fileCount = 0;
						// getFileList answers with the whole folder, so the list is fetched once;
						// an empty answer ends the loop at once.
						do
						{
							List<FileDetail> folderFiles = client.getFileList(folderDetail.resource_id, ResourceStatus.Processing | ResourceStatus.Completed);
							if (folderFiles.Count <= 0)
							{
								continue;
							}
							fileCount = folderFiles.Count;
							for (int i = folderFiles.Count - 1; i >= 0; i--)
							{
								try
								{
									if (regex.IsMatch(folderFiles[i].filename))
									{
										folderFiles.RemoveAt(i);
									}
								}
								catch (Exception)
								{
								}
							}
							files.AddRange(folderFiles);
							foreach (FileDetail file in folderFiles)
							{
								// Built the same way generateRestoreQueue builds its file keys, so
								// checks made here match at restore time. For example,
								// "Computer\C:\Docs" plus "a.txt" gives "C:\Docs\a.txt".
								string fileKey = treeNode.FullPath.Replace(rootNode.Text + "\\", "") + "\\" + file.filename;
								RestoreFileListViewItem nListItem = new RestoreFileListViewItem(file, fileKey, _statePersistence.getFileCheckState(fileKey));
								cacheEntry.Value.Add(nListItem);
								try
								{
									fileListView.Invoke((MethodInvoker)delegate
									{
										fileListView.Add(nListItem);
									});
								}
								catch (Exception)
								{
								}
							}
							try
							{
								fileListView.Invoke((MethodInvoker)delegate
								{
									fileListView.refreshList();
								});
							}
							catch
							{
							}
						}
						while (false); // getFileList returns the whole folder; asking again only repeats it
						lock (fileListCacheItems)
						{
							fileListCacheItems.Add(cacheEntry);
						}
					}
					else
					{
						foreach (RestoreFileListViewItem listItem in cacheEntry.Value)
						{
							try
							{
								fileListView.Invoke((MethodInvoker)delegate
								{
									fileListView.Add(listItem);
								});
							}
							catch (Exception)
							{
							}
						}
						try
						{
							fileListView.Invoke((MethodInvoker)delegate
							{
								fileListView.refreshList();
							});
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception ex)
				{
					Logger.logException(ex, Logger.LogFile.suspicious);
				}
			}
			try
			{
				BeginInvoke((MethodInvoker)delegate
				{
					fileLoaderPictureBox.Visible = false;
				});
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A linear search under the cache lock. A miss returns an entry with an empty key, which
		/// callers test with IsNullOrEmpty.
		/// </summary>
		private KeyValuePair<string, List<RestoreFileListViewItem>> getCachedFiles(string folderId)
		{
			int count = 0;
			lock (fileListCacheItems)
			{
				count = fileListCacheItems.Count;
				for (int i = 0; i < count; i++)
				{
					if (fileListCacheItems[i].Key == folderId)
					{
						return fileListCacheItems[i];
					}
				}
			}
			return new KeyValuePair<string, List<RestoreFileListViewItem>>("", new List<RestoreFileListViewItem>());
		}

		private void restoreFolderTreeView_Scrolled(object sender, EventArgs e)
		{
			// The loader's Tag holds the node being loaded, so the loader can be moved next to it
			// after a scroll.
			if (treeLoaderPicturebox.Visible && treeLoaderPicturebox.Tag is TreeNode)
			{
				TreeNode tn = treeLoaderPicturebox.Tag as TreeNode;
				positionLoaderWithNode(tn);
			}
		}

		private void restoreFolderTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// If the node being loaded sits inside the collapsing node, the loader moves up to the
			// collapsing node, because the child's row is about to be hidden.
			if (treeLoaderPicturebox.Visible && treeLoaderPicturebox.Tag is TreeNode)
			{
				TreeNode child = treeLoaderPicturebox.Tag as TreeNode;
				if (containsNode(e.Node, child))
				{
					showTreeLoader(e.Node);
				}
			}
		}

		private void positionLoaderWithNode(TreeNode tn)
		{
			// Places the loader 50 pixels left of the node's bounds and 2 pixels below their top.
			treeLoaderPicturebox.Left = tn.Bounds.Left - 50;
			treeLoaderPicturebox.Top = tn.Bounds.Top + 2;
		}

		private void hideTreeLoader()
		{
			try
			{
				BeginInvoke((MethodInvoker)delegate
				{
					treeLoaderPicturebox.Visible = false;
				});
			}
			catch (Exception)
			{
			}
		}

		private void showTreeLoader(TreeNode tn)
		{
			try
			{
				BeginInvoke((MethodInvoker)delegate
				{
					treeLoaderPicturebox.Tag = tn;
					positionLoaderWithNode(tn);
					treeLoaderPicturebox.Visible = true;
				});
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A depth-first search that also counts the parent itself as a match.
		/// </summary>
		private bool containsNode(TreeNode parent, TreeNode child)
		{
			if (parent == child)
			{
				return true;
			}
			foreach (TreeNode node in parent.Nodes)
			{
				if (node == child)
				{
					return true;
				}
				if (containsNode(node, child))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Both views read the shared state persistence, so a tree check repaints the list and a
		/// list check repaints the tree.
		/// </summary>
		private void restoreFolderTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			fileListView.refreshList();
		}

		private void fileListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			restoreFolderTreeView.refreshAllNodes();
		}

		private void restoreButton_Click(object sender, EventArgs e)
		{
			// Requires at least one included file or folder in the shared state. Otherwise it
			// shows a message and does nothing.
			if (_statePersistence.includeFiles.Count == 0 && _statePersistence.includeFolders.Count == 0)
			{
				MessageBox.Show("Please select one or more items before clicking the restore button", "No items selected", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (Settings.isNotTrialAndLicenseIsExpired)
			{
				Website.LaunchWebsite(Brand.partnerId, "/expired&reason=restore");
			}
			else
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				folderBrowserDialog.Description = "Choose a folder to restore files to:";
				folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
				DialogResult dialogResult = folderBrowserDialog.ShowDialog();
				if (dialogResult == DialogResult.OK)
				{
					// Resets progress, the abort flag and the queue flag before any thread starts,
					// because both threads read them at once.
					_progress = new RestoreProgress();
					_abortRestore = false;
					restoreQueueGenerated = false;
					restoreToFolder = "";
					if (Directory.Exists(folderBrowserDialog.SelectedPath))
					{
						// Each restore goes into a new timestamped subfolder under the chosen
						// folder, named to the second on the 24-hour clock.
						restoreToFolder = folderBrowserDialog.SelectedPath.TrimEnd('\\') + "\\" + Brand.appName + "_Restore_" + DateTime.Now.ToString("dd_MMM_yyyy@HH.mm.ss");
						if (!Directory.Exists(restoreToFolder))
						{
							try
							{
								Directory.CreateDirectory(restoreToFolder);
							}
							catch (Exception)
							{
								// If the restore folder cannot be created, the panel stays in the
								// selection view and no thread starts.
								return;
							}
						}
						setView(Views.PROGRESS);
						// The builder and the processor start together. The processor idles until
						// the builder has counted files.
						startRestoreThreaded();
						startRestoreQueueProcessing();
					}
				}
			}
		}

		private void startRestoreThreaded()
		{
			// Only one queue builder runs at a time.
			if (restoreThread == null || !restoreThread.IsAlive)
			{
				try
				{
					restoreThread = new Thread(startRestore);
					restoreThread.Name = "Restore Thread";
					restoreThread.Start();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The cloned root is put into a TreeView created here because TreeNode.FullPath needs the
		/// node to be inside a TreeView. Only the root's children are walked, since the root itself
		/// holds the Device. The queue is marked finished only if the walk was not aborted.
		/// </summary>
		private void startRestore()
		{
			setView(Views.PROGRESS);
			Invoke((MethodInvoker)delegate
			{
				_restoreNode = (TreeNode)rootNode.Clone();
			});
			TreeView _restoreTreeView = new TreeView();
			try
			{
				_restoreTreeView.Nodes.Add(_restoreNode);
				queueZipper = new GenericQueueZipper<RestoreQueueItem>("RESTORE", true, 200);
				foreach (TreeNode node in _restoreNode.Nodes)
				{
					generateRestoreQueue(node);
				}
			}
			catch (Exception)
			{
				// Also ends the queue processing, which would otherwise wait for the queue forever.
				_abortRestore = true;
				setView(Views.SELECTION);
			}
			finally
			{
				if (_restoreTreeView.InvokeRequired)
				{
					_restoreTreeView.Invoke((MethodInvoker)delegate
					{
						_restoreTreeView.Dispose();
					});
				}
				else
				{
					_restoreTreeView.Dispose();
				}
			}
			if (!_abortRestore)
			{
				queueZipper.finishWrite();
				restoreQueueGenerated = true;
				_progress.queueingComplete = true;
				updateProgressPanel(force: true);
			}
		}

		/// <summary>
		/// Works recursively. An unchecked folder is skipped together with its whole subtree.
		/// Checked files are queued with a destination that mirrors the folder path under
		/// restoreToFolder, and their counts and sizes are added to the progress totals.
		/// </summary>
		private void generateRestoreQueue(TreeNode tn)
		{
			if (_abortRestore)
			{
				throw new AbortException("Restore aborted by user");
			}
			string folderKey = tn.FullPath.Replace(rootNode.Text + "\\", "");
			if (_statePersistence.getDirCheckState(folderKey) == RalraRex.Models.CheckState.Unchecked)
			{
				return;
			}
			if (!(tn.Tag is FolderDetail))
			{
				return;
			}
			string relativePath = "";
			int colonIndex = folderKey.IndexOf(":");
			// When the key has a colon, the path starts one character before it and the colon is
			// removed. For example, "C:\Users\Docs" becomes "C\Users\Docs\". A key without a
			// colon, such as "Shared\Pics", is used as it stands.
			relativePath = ((colonIndex <= 0) ? folderKey : (folderKey.Substring(colonIndex - 1, folderKey.Length - colonIndex + 1).Replace(":", "") + "\\"));
			string targetFolder = restoreToFolder.TrimEnd('\\') + "\\" + relativePath;
			FolderDetail folderDetail = tn.Tag as FolderDetail;
			KeyValuePair<string, List<RestoreFileListViewItem>> cacheEntry = getCachedFiles(folderDetail.resource_id);
			// Folders never opened in the file list have no cached items, so their files are
			// fetched now, unless the folder is unchecked.
			if (string.IsNullOrEmpty(cacheEntry.Key))
			{
				if (_statePersistence.getDirCheckState(folderKey) != RalraRex.Models.CheckState.Unchecked)
				{
					List<FileDetail> files = new List<FileDetail>();
					try
					{
						files = client.getFileList(folderDetail.resource_id, ResourceStatus.Processing | ResourceStatus.Completed);
					}
					catch (Exception ex)
					{
						Logger.logException(ex, Logger.LogFile.suspicious);
					}
					string fileKey = string.Empty;
					foreach (FileDetail file in files)
					{
						fileKey = folderKey + "\\" + file.filename;
						if (_statePersistence.getFileCheckState(fileKey))
						{
							string destination;
							if (!tryGetRestorePath(targetFolder, file.filename, out destination))
							{
								continue;
							}
							queueZipper.AddQueueItem(new RestoreQueueItem(file, destination));
							_progress.totalFiles++;
							_progress.totalBytes += file.size;
						}
					}
				}
			}
			else
			{
				string fileKey = string.Empty;
				foreach (RestoreFileListViewItem listItem in cacheEntry.Value)
				{
					fileKey = folderKey + "\\" + listItem.rFile.filename;
					if (_statePersistence.getFileCheckState(fileKey))
					{
						string destination;
						if (!tryGetRestorePath(targetFolder, listItem.rFile.filename, out destination))
						{
							continue;
						}
						queueZipper.AddQueueItem(new RestoreQueueItem(listItem.rFile, destination));
						_progress.totalFiles++;
						_progress.totalBytes += listItem.rFile.size;
					}
				}
			}
			// Posts a throttled repaint, so the totals grow on screen while the queue is being
			// built.
			updateProgressPanel(force: false);
			// Checked and partly checked folders with unloaded children are expanded here; a ticked
			// folder with one item unticked is partly checked, yet its unloaded folders are ticked.
			if (_statePersistence.getDirCheckState(folderKey) != RalraRex.Models.CheckState.Unchecked && tn.Nodes.Count == 1 && tn.Nodes[0].Text == ";")
			{
				// A failed listing here throws. That reaches startRestore's catch and aborts the
				// restore.
				populateNode(tn, updateUI: false);
			}
			foreach (TreeNode node in tn.Nodes)
			{
				if (_abortRestore)
				{
					throw new AbortException("User aborted restore");
				}
				generateRestoreQueue(node);
			}
		}

		/// <summary>
		/// Resolves folder plus fileName to a full path and requires it to start with the resolved
		/// restore root plus a separator. A name such as "..\..\x" resolves above the root and
		/// returns false, so that file is skipped. On success it returns the combined path as
		/// built, not the resolved one.
		/// </summary>
		private bool tryGetRestorePath(string folder, string fileName, out string destination)
		{
			destination = null;
			try
			{
				string root = Path.GetFullPath(restoreToFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
				string combined = Path.Combine(folder, fileName);
				string full = Path.GetFullPath(combined);
				if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				destination = combined;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void startRestoreQueueProcessing()
		{
			if (restoreProcessThread == null || !restoreProcessThread.IsAlive)
			{
				try
				{
					restoreProcessThread = new Thread(processRestoreQueue);
					restoreProcessThread.Name = "Restore Processor";
					// A background thread, so it does not keep the process alive after the app
					// closes.
					restoreProcessThread.IsBackground = true;
					restoreProcessThread.Start();
				}
				catch (Exception)
				{
				}
			}
		}

		private void processRestoreQueue()
		{
			// Before any download, records the restore folder with a false dir check state in the
			// state persistence from StatePersistence, saves it and disposes it.
			FileBrowserStatePersistence statePersistence = StatePersistence.getStatePersistence();
			statePersistence.setDirCheckState(restoreToFolder, state: false);
			StatePersistence.setStatePersistence(statePersistence);
			statePersistence.Dispose();
			downloadClient = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.Production, keepAlive: true);
			downloadClient.downloadComplete += client_downloadComplete;
			downloadClient.progressChanged += client_progressChanged;
			int filesHandled = 0;
			RestoreQueueItem restoreQueueItem = null;
			// Runs until aborted, or until the queue is finished and every counted file has been
			// handled. For example, with totalFiles at 3 and the queue finished, the loop exits
			// after the third file.
			while (!_abortRestore && (!restoreQueueGenerated || filesHandled < _progress.totalFiles))
			{
				try
				{
					if (_progress.totalFiles == filesHandled)
					{
						Thread.Sleep(500);
						continue;
					}
					restoreQueueItem = queueZipper.Pop();
					if (restoreQueueItem == null)
					{
						Thread.Sleep(200);
						continue;
					}
					_progress.currentFileName = Path.GetFileName(restoreQueueItem.fullPath);
					_progress.currentFileBytesComplete = 0L;
					_progress.currentFileBytes = restoreQueueItem.rFile.size;
					updateProgressPanel(force: false);
					downloadingDone.Reset();
					// Waits only if a download actually started. A file whose download did not
					// start still counts as handled, but it never raises filesComplete.
					if (downloadClient.downloadResourceAsync(restoreQueueItem.rFile.resource_id, restoreQueueItem.fullPath, restoreQueueItem, decrypt: true))
					{
						downloadingDone.WaitOne();
					}
					filesHandled++;
					updateProgressPanel(force: false);
				}
				catch (Exception ex)
				{
					Logger.logException(ex, Logger.LogFile.suspicious);
					// A failed item still counts as handled, otherwise the loop could never reach
					// totalFiles.
					filesHandled++;
					updateProgressPanel(force: false);
					Thread.Sleep(500);
				}
			}
			try
			{
				downloadClient.Dispose();
			}
			catch (Exception)
			{
			}
			// Marks the progress complete even after an abort, then shows the completion view only
			// if the restore was not aborted.
			_progress.queueingComplete = true;
			_progress.restoreComplete = true;
			updateProgressPanel(force: true);
			try
			{
				if (!_abortRestore)
				{
					setView(Views.COMPLETE);
				}
				else
				{
					setView(Views.SELECTION);
				}
			}
			catch (Exception)
			{
			}
		}

		private void client_progressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			try
			{
				// BytesReceived applies to the current file only. It is reset when each file
				// starts and when it finishes.
				_progress.currentFileBytesComplete = e.BytesReceived;
				updateProgressPanel(force: false);
			}
			catch (Exception)
			{
			}
		}

		private void client_downloadComplete(object sender, AsyncCompletedEventArgs e)
		{
			try
			{
				// Adds the file's expected size, not the bytes received, so bytesComplete tracks
				// the planned total even if the transfer was short. A failed or cancelled download
				// is skipped, so only restored files are counted.
				if (e.Error == null && !e.Cancelled)
				{
					_progress.bytesComplete += _progress.currentFileBytes;
					_progress.filesComplete++;
				}
				_progress.currentFileBytes = 0L;
				_progress.currentFileBytesComplete = 0L;
				updateProgressPanel(force: true);
			}
			catch (Exception)
			{
			}
			// Signals outside the try block, so the processor always resumes, even if updating
			// progress failed.
			downloadingDone.Set();
		}

		private void updateProgressPanel(bool force)
		{
			// At most one repaint is posted per 20 ms unless forced. For example, with the last
			// post at tick 1000, a call at 1015 is skipped and a call at 1025 posts. BeginInvoke
			// lets the worker threads carry on without waiting for the paint.
			if (Environment.TickCount - lastUpdateTick > 20 || force)
			{
				try
				{
					restoreProgressPanelContainer1.BeginInvoke((MethodInvoker)delegate
					{
						restoreProgressPanelContainer1.updateProgress(_progress);
					});
				}
				catch (Exception)
				{
				}
				lastUpdateTick = Environment.TickCount;
			}
		}
	}
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.Components;
using RalraRex.DatabaseV2;
using RalraRex.Utilities;

namespace RalraRex
{
    /// <summary>
    /// The settings dialog: what to back up, when (tab 1), when backups pause, and the sync
    /// folder. OK stores them where the service reads them.
    /// </summary>
    public class FrmSettings : Form
    {
        private TabControl tabs = new TabControl();
        private ListBox selectionList = new ListBox();
        private ComboBox frequencyList = new ComboBox();
        private DateTimePicker startTimePicker = new DateTimePicker();
        private CheckBox batteryCheckBox = new CheckBox();
        private CheckBox activityCheckBox = new CheckBox();
        private TextBox syncFolderBox = new TextBox();
        private FileBrowserStatePersistence selection;

        public FrmSettings()
        {
            Text = Brand.appName + " Settings";
            Icon = Brand.appIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 320);
            tabs.SetBounds(8, 8, 444, 268);

            TabPage backup = new TabPage("Backup");
            backup.Controls.Add(new Label { Text = "Backed up (+) and left out (-):", Bounds = new Rectangle(8, 8, 420, 18) });
            selectionList.SetBounds(8, 28, 420, 170);
            backup.Controls.Add(selectionList);
            backup.Controls.Add(button("Add Folder...", 8, 206, addFolder_Click));
            backup.Controls.Add(button("Add Files...", 118, 206, addFiles_Click));
            backup.Controls.Add(button("Remove", 228, 206, remove_Click));

            TabPage schedule = new TabPage("Schedule");
            schedule.Controls.Add(new Label { Text = "Back up:", Bounds = new Rectangle(8, 14, 120, 18) });
            frequencyList.DropDownStyle = ComboBoxStyle.DropDownList;
            frequencyList.Items.AddRange(new object[] { "Daily", "Hourly", "Manual" });
            frequencyList.SetBounds(140, 10, 150, 21);
            schedule.Controls.Add(frequencyList);
            schedule.Controls.Add(new Label { Text = "Daily backup at:", Bounds = new Rectangle(8, 46, 120, 18) });
            startTimePicker.Format = DateTimePickerFormat.Time;
            startTimePicker.ShowUpDown = true;
            startTimePicker.SetBounds(140, 42, 150, 21);
            schedule.Controls.Add(startTimePicker);
            batteryCheckBox.Text = "Pause backups while on battery power";
            batteryCheckBox.SetBounds(8, 84, 420, 22);
            activityCheckBox.Text = "Pause backups while I am using the computer";
            activityCheckBox.SetBounds(8, 110, 420, 22);
            schedule.Controls.Add(batteryCheckBox);
            schedule.Controls.Add(activityCheckBox);

            TabPage sync = new TabPage("Sync Folder");
            sync.Controls.Add(new Label { Text = "Sync folder:", Bounds = new Rectangle(8, 14, 420, 18) });
            syncFolderBox.SetBounds(8, 34, 330, 21);
            sync.Controls.Add(syncFolderBox);
            sync.Controls.Add(button("Browse...", 344, 33, browseSync_Click));

            tabs.TabPages.AddRange(new TabPage[] { backup, schedule, sync });
            Button ok = button("OK", 266, 286, ok_Click);
            Button cancel = button("Cancel", 362, 286, delegate { Close(); });
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { tabs, ok, cancel });
            load();
        }

        public DialogResult ShowDialog(int tabIndex)
        {
            tabs.SelectedIndex = Math.Max(0, Math.Min(tabIndex, tabs.TabCount - 1));
            return ShowDialog();
        }

        private void load()
        {
            string frequency = Settings.GetSetting(Settings.SettingKey.backupFrequency).value.ToLower();
            if (frequency == "advanced")
            {
                // Advanced schedules are set up elsewhere; the dialog keeps one as it is.
                frequencyList.Items.Add("Advanced");
            }
            frequencyList.SelectedIndex = Math.Max(0, frequencyList.Items.Cast<string>().ToList().FindIndex(f => f.ToLower() == frequency));
            startTimePicker.Value = DateTime.Today + Scheduling.AdvancedBackupScheduling.getUserStartTime();
            batteryCheckBox.Checked = isTrue(Settings.SettingKey.batteryDelay);
            activityCheckBox.Checked = isTrue(Settings.SettingKey.backupsUntilUserActivity);
            syncFolderBox.Text = Settings.GetSetting(Settings.SettingKey.SyncFolderPath).value;
            try
            {
                selection = StatePersistence.getStatePersistence();
            }
            catch (Exception ex)
            {
                // Without the stored selection the tab stays empty and OK leaves it untouched.
                Logger.logException(ex, Logger.LogFile.APP);
                selectionList.Enabled = false;
            }
            showSelection();
        }

        private static bool isTrue(Settings.SettingKey key)
        {
            bool value;
            return bool.TryParse(Settings.GetSetting(key).value, out value) && value;
        }

        private void showSelection()
        {
            selectionList.Items.Clear();
            if (selection != null)
            {
                selectionList.Items.AddRange(selection.includeFolders.Concat(selection.includeFiles).OrderBy(p => p).Select(p => (object)("+ " + p)).ToArray());
                selectionList.Items.AddRange(selection.excludeFolders.Concat(selection.excludeFiles).OrderBy(p => p).Select(p => (object)("- " + p)).ToArray());
            }
        }

        private void addFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (selection != null && dialog.ShowDialog(this) == DialogResult.OK)
                {
                    selection.setDirCheckState(dialog.SelectedPath, true);
                    showSelection();
                }
            }
        }

        private void addFiles_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                if (selection != null && dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string file in dialog.FileNames)
                    {
                        selection.setFileCheckState(file, true);
                    }
                    showSelection();
                }
            }
        }

        /// <summary>
        /// Drops the chosen entry: what it backed up is left out, what it left out is backed up
        /// as its folder is.
        /// </summary>
        private void remove_Click(object sender, EventArgs e)
        {
            string entry = selectionList.SelectedItem as string;
            if (entry == null)
            {
                return;
            }
            string path = entry.Substring(2);
            bool included = entry[0] == '+';
            if (selection.includeFiles.Contains(path) || selection.excludeFiles.Contains(path))
            {
                selection.setFileCheckState(path, !included);
            }
            else
            {
                selection.setDirCheckState(path, !included);
            }
            showSelection();
        }

        private void browseSync_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = syncFolderBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    syncFolderBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            try
            {
                Settings.SetValue(Settings.SettingKey.backupFrequency, frequencyList.Text.ToLower());
                Settings.SetValue(Settings.SettingKey.BackupStartTime, startTimePicker.Value.TimeOfDay.ToString(@"hh\:mm\:ss"));
                Settings.SetValue(Settings.SettingKey.batteryDelay, batteryCheckBox.Checked.ToString());
                Settings.SetValue(Settings.SettingKey.backupsUntilUserActivity, activityCheckBox.Checked.ToString());
                Settings.SetValue(Settings.SettingKey.SyncFolderPath, syncFolderBox.Text.Trim());
                if (selection != null)
                {
                    StatePersistence.setStatePersistence(selection);
                }
                Logger.logMessage("APP: settings saved", Logger.LogFile.APP);
                Settings.TriggerSettingsChangedEvent();
                new InterApp.Remoting.ClientServer.SingleCommanderClient().runCommandAsync(InterApp.Remoting.ClientServer.SafeClientCommands.COMMAND.CLIENT_CHANGED_PERFORMANCE_SETTINGS);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
            Close();
        }

        private static Button button(string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Text = text, Bounds = new Rectangle(x, y, 90, 24) };
            button.Click += click;
            return button;
        }
    }
}

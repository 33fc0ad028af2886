using System.Windows.Forms;
using RalraRex.Components;
using EvveLio.Request.RequestObjects;

namespace RalraRex.Controls
{
    /// <summary>
    /// The files of the selected restore folder. A tick is written to statePersistance under the
    /// item's key (folder key + "\" + file name).
    /// </summary>
    public class RestoreFileListView : ListView
    {
        private bool refreshing;

        public FileBrowserStatePersistence statePersistance { get; set; }

        public RestoreFileListView()
        {
            Columns.Add("Name", 280);
            Columns.Add("Size", 90, HorizontalAlignment.Right);
            Columns.Add("Modified", 140);
        }

        public void Add(RestoreFileListViewItem item)
        {
            refreshing = true;
            Items.Add(item);
            refreshing = false;
        }

        /// <summary>
        /// Removes every item, so cached items can be added again later.
        /// </summary>
        public void clearList()
        {
            Items.Clear();
        }

        /// <summary>
        /// Re-reads each tick from statePersistance, for example after a folder was ticked.
        /// </summary>
        public void refreshList()
        {
            if (statePersistance == null)
            {
                return;
            }
            refreshing = true;
            BeginUpdate();
            foreach (ListViewItem item in Items)
            {
                item.Checked = statePersistance.getFileCheckState(item.Name);
            }
            EndUpdate();
            refreshing = false;
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            // Ticks set by Add and refreshList are not the user's, so they are neither stored nor
            // raised.
            if (refreshing)
            {
                return;
            }
            if (statePersistance != null)
            {
                statePersistance.setFileCheckState(e.Item.Name, e.Item.Checked);
            }
            base.OnItemChecked(e);
        }
    }

    /// <summary>
    /// One file row; Name holds the file's key in the selection state.
    /// </summary>
    public class RestoreFileListViewItem : ListViewItem
    {
        public FileDetail rFile;

        public RestoreFileListViewItem(FileDetail rFile, string path, bool isChecked)
            : base(new string[] { rFile.filename, (rFile.size + 1023) / 1024 + " KB", rFile.modified.ToString("g") })
        {
            this.rFile = rFile;
            Name = path;
            Checked = isChecked;
        }
    }
}

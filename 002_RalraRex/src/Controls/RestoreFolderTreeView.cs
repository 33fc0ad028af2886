using System;
using System.Drawing;
using System.Windows.Forms;
using RalraRex.Components;

namespace RalraRex.Controls
{
    /// <summary>
    /// The restore folder tree. Ticks are kept in statePersistance, keyed by the node's path
    /// without its root ("C:\Users\Docs"), and drawn from there as checked, unchecked or partly
    /// checked. Nodes are owner-drawn when DrawMode is OwnerDrawAll.
    /// </summary>
    public class RestoreFolderTreeView : TreeView
    {
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;
        private const int WM_MOUSEWHEEL = 0x20A;

        public FileBrowserStatePersistence statePersistance { get; set; }

        /// <summary>
        /// Raised after the tree scrolls, so overlays can follow their node.
        /// </summary>
        public event EventHandler Scrolled;

        public RestoreFolderTreeView()
        {
            // Blank placeholder art for the image keys the restore panel uses.
            ImageList = new ImageList();
            foreach (string key in new string[] { "folder", "computer", "disk_web" })
            {
                ImageList.Images.Add(key, new Bitmap(16, 16));
            }
        }

        /// <summary>
        /// Redraws every node from statePersistance.
        /// </summary>
        public void refreshAllNodes()
        {
            Invalidate();
        }

        string nodeKey(TreeNode node)
        {
            int i = node.FullPath.IndexOf(PathSeparator);
            return i < 0 ? node.FullPath : node.FullPath.Substring(i + PathSeparator.Length);
        }

        RalraRex.Models.CheckState nodeState(TreeNode node)
        {
            return statePersistance == null ? RalraRex.Models.CheckState.Unchecked : statePersistance.getDirCheckState(nodeKey(node));
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            // A tick toggles the stored state (a partly checked folder becomes checked); the
            // node's own Checked flag is not used.
            if (statePersistance != null)
            {
                statePersistance.setDirCheckState(nodeKey(e.Node), nodeState(e.Node) != RalraRex.Models.CheckState.Checked);
                refreshAllNodes();
            }
            base.OnAfterCheck(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            TreeNode node = e.Node;
            Rectangle textBounds = node.Bounds;
            if (textBounds.IsEmpty)
            {
                return;
            }
            Graphics g = e.Graphics;
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            using (SolidBrush back = new SolidBrush(BackColor))
            {
                g.FillRectangle(back, 0, textBounds.Top, Width, textBounds.Height);
            }
            // Left of the text: the image, the tick box, then the expand box one indent further.
            int imageLeft = textBounds.Left - 19;
            int boxLeft = imageLeft - 16;
            int middle = textBounds.Top + textBounds.Height / 2;
            string imageKey = string.IsNullOrEmpty(node.ImageKey) ? ImageKey : node.ImageKey;
            if (ImageList != null && ImageList.Images.ContainsKey(imageKey))
            {
                g.DrawImage(ImageList.Images[imageKey], imageLeft, middle - 8, 16, 16);
            }
            RalraRex.Models.CheckState state = nodeState(node);
            ControlPaint.DrawCheckBox(g, boxLeft, middle - 6, 13, 13, (state == RalraRex.Models.CheckState.Checked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
            if (state != RalraRex.Models.CheckState.Checked && state != RalraRex.Models.CheckState.Unchecked)
            {
                // Partly checked: a filled square inside the box.
                g.FillRectangle(SystemBrushes.ControlDarkDark, boxLeft + 3, middle - 3, 7, 7);
            }
            if (node.Nodes.Count > 0)
            {
                int plusLeft = boxLeft - Indent + (Indent - 9) / 2;
                g.DrawRectangle(SystemPens.GrayText, plusLeft, middle - 4, 8, 8);
                g.DrawLine(SystemPens.WindowText, plusLeft + 2, middle, plusLeft + 6, middle);
                if (!node.IsExpanded)
                {
                    g.DrawLine(SystemPens.WindowText, plusLeft + 4, middle - 2, plusLeft + 4, middle + 2);
                }
            }
            if (selected)
            {
                g.FillRectangle(SystemBrushes.Highlight, textBounds);
            }
            TextRenderer.DrawText(g, node.Text, Font, textBounds, selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if ((m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL) && Scrolled != null)
            {
                Scrolled(this, EventArgs.Empty);
            }
        }
    }
}

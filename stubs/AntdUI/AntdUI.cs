// Stand-in for the AntdUI package, which no registry here serves: the controls and members that
// ArchivePreviewControl uses, built on Windows Forms controls. Radius, Shadow, the active and
// hover colours, IconSvg, IconGap, IconRatio and WaveSize only keep their values.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace AntdUI
{
    public class Panel : System.Windows.Forms.Panel
    {
        public int Radius { get; set; }

        public int Shadow { get; set; }
    }

    /// <summary>
    /// Shows Icon, scaled to IconSize, ahead of its text.
    /// </summary>
    public class Button : System.Windows.Forms.Button
    {
        private Image? _icon;

        private Size _iconSize;

        public Button() => this.TextImageRelation = TextImageRelation.ImageBeforeText;

        public Image? Icon
        {
            get => this._icon;
            set
            {
                this._icon = value;
                this.UpdateImage();
            }
        }

        public Size IconSize
        {
            get => this._iconSize;
            set
            {
                this._iconSize = value;
                this.UpdateImage();
            }
        }

        public string? IconSvg { get; set; }

        public float IconGap { get; set; }

        public float IconRatio { get; set; }

        public Color ForeActive { get; set; }

        public Color ForeHover { get; set; }

        public int Radius { get; set; }

        public int WaveSize { get; set; }

        private void UpdateImage() =>
            this.Image = this._icon == null || this._iconSize.IsEmpty ? this._icon : new Bitmap(this._icon, this._iconSize);
    }

    /// <summary>
    /// A tree view that shows Items: each item a node with its icon, and its Sub items below it,
    /// also those added after the item was shown.
    /// </summary>
    public class Tree : TreeView
    {
        public Tree()
        {
            this.Items = new TreeItemCollection(this);
            this.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        }

        public TreeItemCollection Items { get; }

        public Color BackActive { get; set; }

        public Color ForeActive { get; set; }

        public bool BlockNode
        {
            get => this.FullRowSelect;
            set => this.FullRowSelect = value;
        }

        public int Radius { get; set; }
    }

    public class TreeItem
    {
        private bool _expand;

        public TreeItem()
        {
            this.Sub = new TreeItemCollection(this);
        }

        public TreeItem(string text, Image? icon) : this()
        {
            this.Text = text;
            this.Icon = icon;
        }

        public string? Text { get; set; }

        public Image? Icon { get; set; }

        public TreeItemCollection Sub { get; }

        public bool Expand
        {
            get => this._expand;
            set
            {
                this._expand = value;
                if (value) this.Node?.Expand();
                else this.Node?.Collapse();
            }
        }

        /// <summary>The tree that shows this item, and its node there; null until shown.</summary>
        internal Tree? Owner { get; private set; }

        internal TreeNode? Node { get; private set; }

        internal TreeNode CreateNode(Tree tree)
        {
            this.Owner = tree;
            this.Node = new TreeNode(this.Text) { Tag = this };
            if (this.Icon != null)
            {
                tree.ImageList.Images.Add(this.Icon);
                this.Node.ImageIndex = this.Node.SelectedImageIndex = tree.ImageList.Images.Count - 1;
            }

            foreach (var sub in this.Sub)
            {
                this.Node.Nodes.Add(sub.CreateNode(tree));
            }

            if (this._expand) this.Node.Expand();
            return this.Node;
        }
    }

    /// <summary>
    /// A tree's Items or an item's Sub; changes reach the tree's nodes once the owner is shown.
    /// </summary>
    public class TreeItemCollection : Collection<TreeItem>
    {
        private readonly Tree? _tree;

        private readonly TreeItem? _parent;

        internal TreeItemCollection(Tree tree) => this._tree = tree;

        internal TreeItemCollection(TreeItem parent) => this._parent = parent;

        private Tree? Owner => this._tree ?? this._parent!.Owner;

        private TreeNodeCollection? Nodes => this._tree?.Nodes ?? this._parent!.Node?.Nodes;

        protected override void InsertItem(int index, TreeItem item)
        {
            base.InsertItem(index, item);
            if (this.Owner is not { } tree) return;

            this.Nodes!.Insert(index, item.CreateNode(tree));
            if (this._parent?.Expand == true) this._parent.Node!.Expand();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.Nodes?.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.Nodes?.Clear();
            this._tree?.ImageList.Images.Clear();
        }
    }
}

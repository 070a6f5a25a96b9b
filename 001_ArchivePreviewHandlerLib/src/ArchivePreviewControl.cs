/*
 * A preview control that shows an archive's contents as a tree, with a button that posts the
 * archive path to a local HTTP endpoint. A path arrives through SetArchivePath and is kept in
 * _pendingPath. Loading starts at once if the window handle exists; otherwise OnHandleCreated
 * starts it. Loading fills an ArchiveFile through SevenZip.TryLoadArchiveItems, passing
 * ValidatePwd for password prompts, and then rebuilds the tree on the UI thread by recursing
 * through InitTree.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ArchivePreviewHandlerLib
{
    public sealed partial class ArchivePreviewControl : SharpShell.SharpPreviewHandler.PreviewHandlerControl
    {
        private const string UrlPrefix = "http://127.0.0.1:54321/";
        /// <summary>
        /// Set before any load, then reused by OnHandleCreated and as the body that ShowHomeProcess
        /// posts.
        /// </summary>
        private string? _pendingPath;   // 暂存尚未显示的路径
        private Panel? headerPanel;
        private AntdUI.Panel? cardPanel;
        private TableLayoutPanel? tableLayout;
        private AntdUI.Button? btnExtract;
        private AntdUI.Tree? tree;

        public ArchivePreviewControl()
        {
            InitializeComponent();
            this.BackColor = Color.Transparent;
            this.Dock = DockStyle.Fill;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Covers a SetArchivePath call that arrived before the handle existed.
            if (!string.IsNullOrEmpty(_pendingPath))
            {
                LoadArchiveInternalAsync(_pendingPath);
            }
        }

        /// <summary>
        /// Adds one item under node: a file becomes a leaf, while a folder becomes a node and
        /// recurses into its children, keeping SubArchiveItems order.
        /// </summary>
        private void InitTree(ArchiveItem archive, ref AntdUI.TreeItem node)
        {
            if (!archive.IsFolder)
                node.Sub.Add(new AntdUI.TreeItem
                {
                    Text = archive.Name,
                    Icon = GetIconByName(archive.Name, archive.IsFolder).ToBitmap(),
                });
            else
            {
                var current = new AntdUI.TreeItem
                {
                    Text = archive.Name,
                    Icon = GetIconByName(archive.Name, archive.IsFolder).ToBitmap(),
                };

                node.Sub.Add(current);

                if (archive.SubArchiveItems.Count > 0)
                {
                    foreach (var item in archive.SubArchiveItems)
                    {
                        InitTree(item, ref current);
                    }
                }
            }
        }

        public Icon GetIconByName(string name, bool isFolder)
        {
            // The icon is picked from the extension alone, with the folder flag selecting the
            // folder icon.
            return SystemIconHelper.GetIcon(Path.GetExtension(name), SystemIconHelper.IconSize.Small, isFolder);
        }

        private async Task LoadArchiveInternalAsync(string path)
        {
            try
            {
                var archive = new ArchiveFile
                {
                    FilePath = path
                };
                await SevenZip.TryLoadArchiveItems(archive, ValidatePwd, null);
                // BeginInvoke queues the rebuild on the thread that owns the tree's handle.
                tree.BeginInvoke(new MethodInvoker(() =>
                {
                    // Clearing first makes a reload replace the previous tree.
                    tree.Items.Clear();
                    // The top node is named after the archive file and expanded, with its icon
                    // taken from the archive's extension.
                    var rootNode = new AntdUI.TreeItem(Path.GetFileName(path), GetIconByName(archive.FilePath, false)?.ToBitmap()) { Expand = true };
                    tree.Items.Add(rootNode);
                    foreach (var arch in archive.ArchiveItems)
                    {
                        InitTree(arch, ref rootNode);
                    }
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        private string ValidatePwd()
        {
            using var form = new PasswordForm("身份验证", "请输入压缩包密码：");
            // Cancelling returns an empty string, not null.
            return form.ShowDialog() == DialogResult.OK ? form.Password : "";
        }

        /// <summary>
        /// 供 Handler 调用：设置文件路径并触发加载
        /// </summary>
        public async Task SetArchivePath(string path)
        {
            // Stored even when loading immediately, so the extract button can post it later.
            _pendingPath = path;
            // 仅当控件句柄已创建时才立即加载，否则等 OnHandleCreated
            if (IsHandleCreated)
                await LoadArchiveInternalAsync(path);
        }

        private async Task ShowHomeProcess()
        {
            // The proxy is turned off so the request goes straight to the loopback address.
            using var client = new HttpClient(new HttpClientHandler { Proxy = null, UseProxy = false });

            try
            {
                // The body is the raw path text, sent with a JSON content type.
                var content = new StringContent(_pendingPath, Encoding.UTF8, "application/json");
                client.Timeout = TimeSpan.FromSeconds(2);
                var response = await client.PostAsync(UrlPrefix, content);
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                // 正常情况
            }
            catch (Exception)
            {
            }
        }

        private void btnExtract_Click(object sender, EventArgs e)
        {
            // ShowHomeProcess catches its own errors, and the click returns without waiting for
            // the post.
            ShowHomeProcess();
        }
    }
}

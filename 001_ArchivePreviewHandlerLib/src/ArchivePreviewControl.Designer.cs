namespace ArchivePreviewHandlerLib {
    partial class ArchivePreviewControl {
        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchivePreviewControl));
            this.headerPanel = new System.Windows.Forms.Panel();
            this.cardPanel = new AntdUI.Panel();
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnExtract = new AntdUI.Button();
            this.tree = new AntdUI.Tree();
            this.headerPanel.SuspendLayout();
            this.cardPanel.SuspendLayout();
            this.tableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.Transparent;
            this.headerPanel.Controls.Add(this.cardPanel);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Padding = new System.Windows.Forms.Padding(16);
            this.headerPanel.Size = new System.Drawing.Size(400, 80);
            this.headerPanel.TabIndex = 1;
            // 
            // cardPanel
            // 
            this.cardPanel.BackColor = System.Drawing.Color.White;
            this.cardPanel.Controls.Add(this.tableLayout);
            this.cardPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cardPanel.Location = new System.Drawing.Point(16, 16);
            this.cardPanel.Name = "cardPanel";
            this.cardPanel.Radius = 8;
            this.cardPanel.Shadow = 1;
            this.cardPanel.Size = new System.Drawing.Size(368, 48);
            this.cardPanel.TabIndex = 0;
            // 
            // tableLayout
            // 
            this.tableLayout.ColumnCount = 1;
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayout.Controls.Add(this.btnExtract, 0, 0);
            this.tableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayout.Location = new System.Drawing.Point(1, 1);
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.RowCount = 1;
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayout.Size = new System.Drawing.Size(366, 46);
            this.tableLayout.TabIndex = 0;
            // 
            // btnExtract
            // 
            this.btnExtract.BackColor = System.Drawing.Color.White;
            this.btnExtract.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExtract.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnExtract.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnExtract.ForeActive = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnExtract.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnExtract.ForeHover = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnExtract.Icon = ((System.Drawing.Image)(resources.GetObject("btnExtract.Icon")));
            this.btnExtract.IconGap = 0.7F;
            this.btnExtract.IconRatio = 1F;
            this.btnExtract.IconSize = new System.Drawing.Size(20, 20);
            this.btnExtract.IconSvg = "M12 16l-4-4h2.5V6h3v6H16l-4 4zm-4-4h-2v10h12V12h-2v8H8V12z";
            this.btnExtract.Location = new System.Drawing.Point(0, 0);
            this.btnExtract.Margin = new System.Windows.Forms.Padding(0);
            this.btnExtract.Name = "btnExtract";
            this.btnExtract.Padding = new System.Windows.Forms.Padding(3);
            this.btnExtract.Radius = 0;
            this.btnExtract.Size = new System.Drawing.Size(366, 46);
            this.btnExtract.TabIndex = 0;
            this.btnExtract.Text = "解压此压缩包";
            this.btnExtract.WaveSize = 1;
            this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
            // 
            // tree
            // 
            this.tree.BackActive = System.Drawing.Color.FromArgb(204, 232, 255);
            this.tree.BackColor = System.Drawing.Color.FromArgb(245, 246, 247);
            this.tree.BlockNode = true;
            this.tree.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Font = new System.Drawing.Font("新宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.tree.ForeActive = System.Drawing.Color.FromArgb(51, 51, 51);
            this.tree.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.tree.Location = new System.Drawing.Point(0, 80);
            this.tree.Name = "tree";
            this.tree.Padding = new System.Windows.Forms.Padding(10);
            this.tree.Radius = 4;
            this.tree.Size = new System.Drawing.Size(400, 485);
            this.tree.TabIndex = 0;
            // 
            // ArchivePreviewControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(245, 246, 247);
            this.Controls.Add(this.tree);
            this.Controls.Add(this.headerPanel);
            this.Name = "ArchivePreviewControl";
            this.Size = new System.Drawing.Size(400, 565);
            this.headerPanel.ResumeLayout(false);
            this.cardPanel.ResumeLayout(false);
            this.tableLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

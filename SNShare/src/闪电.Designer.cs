namespace SNShare
{
    partial class 闪电
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("局域网在线用户");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("局域网外选择用户");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(闪电));
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.清空ClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label8 = new System.Windows.Forms.Label();
            this.menu = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ggToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.主题ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.添加局域ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.IPSearch = new System.Windows.Forms.Button();
            this.IPArea = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.province = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.connectButton = new System.Windows.Forms.Button();
            this.IPTextBox = new System.Windows.Forms.TextBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.usersView = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.filePanel = new System.Windows.Forms.Panel();
            this.fileStatePanel = new System.Windows.Forms.Panel();
            this.fileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.downloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.sendLabel = new System.Windows.Forms.Label();
            this.sendButton = new System.Windows.Forms.Button();
            this.sendText = new System.Windows.Forms.TextBox();
            this.infoBox = new System.Windows.Forms.ListBox();
            this.requestInfo = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.table = new System.Windows.Forms.Panel();
            this.fileInfo = new System.Windows.Forms.ListBox();
            this.listboxmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.清除消息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.notifyMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.icoTimer = new System.Windows.Forms.Timer(this.components);
            this.StartForm = new System.Windows.Forms.Timer(this.components);
            this.fileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.menu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.fileMenu.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.requestInfo.SuspendLayout();
            this.table.SuspendLayout();
            this.listboxmenu.SuspendLayout();
            this.notifyMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label10.ForeColor = System.Drawing.Color.Fuchsia;
            this.label10.Location = new System.Drawing.Point(319, 1);
            this.label10.Margin = new System.Windows.Forms.Padding(0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(114, 17);
            this.label10.TabIndex = 8;
            this.label10.Text = "使用时间";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label9.ForeColor = System.Drawing.Color.Fuchsia;
            this.label9.Location = new System.Drawing.Point(171, 1);
            this.label9.Margin = new System.Windows.Forms.Padding(0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(147, 17);
            this.label9.TabIndex = 7;
            this.label9.Text = "进度";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // 清空ClearToolStripMenuItem
            // 
            this.清空ClearToolStripMenuItem.Name = "清空ClearToolStripMenuItem";
            this.清空ClearToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.清空ClearToolStripMenuItem.Text = "清空&Clear";
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label8.ForeColor = System.Drawing.Color.Blue;
            this.label8.Location = new System.Drawing.Point(127, 1);
            this.label8.Margin = new System.Windows.Forms.Padding(0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(43, 17);
            this.label8.TabIndex = 6;
            this.label8.Text = "状态";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.ggToolStripMenuItem,
            this.帮助ToolStripMenuItem,
            this.添加局域ToolStripMenuItem});
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(942, 24);
            this.menu.TabIndex = 0;
            this.menu.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem1});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.fileToolStripMenuItem.Text = "文件";
            this.fileToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Size = new System.Drawing.Size(94, 22);
            this.exitToolStripMenuItem1.Text = "&Exit";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
            // 
            // ggToolStripMenuItem
            // 
            this.ggToolStripMenuItem.Name = "ggToolStripMenuItem";
            this.ggToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.ggToolStripMenuItem.Text = "配置";
            this.ggToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.主题ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // 主题ToolStripMenuItem
            // 
            this.主题ToolStripMenuItem.Name = "主题ToolStripMenuItem";
            this.主题ToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.主题ToolStripMenuItem.Text = "主题";
            this.主题ToolStripMenuItem.Click += new System.EventHandler(this.主题ToolStripMenuItem_Click);
            // 
            // 添加局域ToolStripMenuItem
            // 
            this.添加局域ToolStripMenuItem.Name = "添加局域ToolStripMenuItem";
            this.添加局域ToolStripMenuItem.Size = new System.Drawing.Size(65, 20);
            this.添加局域ToolStripMenuItem.Text = "添加局域";
            this.添加局域ToolStripMenuItem.Click += new System.EventHandler(this.添加局域ToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.IPSearch);
            this.panel1.Controls.Add(this.IPArea);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.province);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.connectButton);
            this.panel1.Controls.Add(this.IPTextBox);
            this.panel1.Controls.Add(this.searchButton);
            this.panel1.Controls.Add(this.comboBox3);
            this.panel1.Controls.Add(this.comboBox2);
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(942, 22);
            this.panel1.TabIndex = 1;
            // 
            // IPSearch
            // 
            this.IPSearch.Location = new System.Drawing.Point(289, -1);
            this.IPSearch.Margin = new System.Windows.Forms.Padding(0);
            this.IPSearch.Name = "IPSearch";
            this.IPSearch.Size = new System.Drawing.Size(66, 23);
            this.IPSearch.TabIndex = 28;
            this.IPSearch.Text = "IP搜索";
            this.toolTip1.SetToolTip(this.IPSearch, "找不到你想要的局域网，请单击添加局域，自己做主");
            this.IPSearch.UseVisualStyleBackColor = true;
            this.IPSearch.Click += new System.EventHandler(this.IPSearch_Click);
            // 
            // IPArea
            // 
            this.IPArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.IPArea.FormattingEnabled = true;
            this.IPArea.Location = new System.Drawing.Point(145, 2);
            this.IPArea.Margin = new System.Windows.Forms.Padding(0);
            this.IPArea.Name = "IPArea";
            this.IPArea.Size = new System.Drawing.Size(142, 20);
            this.IPArea.TabIndex = 27;
            this.toolTip1.SetToolTip(this.IPArea, "找不到你想要的局域网，请单击添加局域，自己做主");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 26;
            this.label2.Text = "选择IP区：";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // province
            // 
            this.province.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.province.FormattingEnabled = true;
            this.province.Items.AddRange(new object[] {
            "高校",
            "北京",
            "上海",
            "广东",
            "海南",
            "黑龙江",
            "辽宁",
            "吉林",
            "河北",
            "天津",
            "山东",
            "山西",
            "内蒙古",
            "河南",
            "江苏",
            "浙江",
            "安微",
            "湖北",
            "湖南",
            "宁夏",
            "江西",
            "陕西",
            "福建",
            "甘肃",
            "重庆",
            "香港",
            "台湾",
            "四川",
            "贵州",
            "澳门",
            "新疆",
            "西藏",
            "云南",
            "广西"});
            this.province.Location = new System.Drawing.Point(72, 2);
            this.province.Name = "province";
            this.province.Size = new System.Drawing.Size(72, 20);
            this.province.TabIndex = 25;
            this.province.SelectedIndexChanged += new System.EventHandler(this.province_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(352, -1);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 21);
            this.label1.TabIndex = 24;
            this.label1.Text = "输入IP连接:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // connectButton
            // 
            this.connectButton.FlatAppearance.BorderColor = System.Drawing.Color.Blue;
            this.connectButton.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.connectButton.ForeColor = System.Drawing.Color.Fuchsia;
            this.connectButton.Location = new System.Drawing.Point(561, 0);
            this.connectButton.Margin = new System.Windows.Forms.Padding(0);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(71, 22);
            this.connectButton.TabIndex = 23;
            this.connectButton.Text = "连接";
            this.toolTip1.SetToolTip(this.connectButton, "单击连接");
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // IPTextBox
            // 
            this.IPTextBox.Location = new System.Drawing.Point(433, 0);
            this.IPTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.IPTextBox.Name = "IPTextBox";
            this.IPTextBox.Size = new System.Drawing.Size(128, 21);
            this.IPTextBox.TabIndex = 22;
            this.toolTip1.SetToolTip(this.IPTextBox, "输入连接IP:");
            // 
            // searchButton
            // 
            this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.searchButton.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.searchButton.ForeColor = System.Drawing.Color.Blue;
            this.searchButton.Location = new System.Drawing.Point(883, 0);
            this.searchButton.Margin = new System.Windows.Forms.Padding(0);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(59, 23);
            this.searchButton.TabIndex = 21;
            this.searchButton.Text = "搜索";
            this.toolTip1.SetToolTip(this.searchButton, "单击搜索");
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // comboBox3
            // 
            this.comboBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            "欢迎使用闪电搜索...",
            "清空搜索列表......"});
            this.comboBox3.Location = new System.Drawing.Point(710, 0);
            this.comboBox3.Margin = new System.Windows.Forms.Padding(0);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(173, 20);
            this.comboBox3.TabIndex = 20;
            this.toolTip1.SetToolTip(this.comboBox3, "输入核心关键词");
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "全部",
            "影视",
            "音乐",
            "游戏",
            "书籍"});
            this.comboBox2.Location = new System.Drawing.Point(632, 0);
            this.comboBox2.Margin = new System.Windows.Forms.Padding(0);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(78, 20);
            this.comboBox2.TabIndex = 19;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 46);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.MaximumSize = new System.Drawing.Size(942, 330);
            this.splitContainer1.MinimumSize = new System.Drawing.Size(942, 330);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.usersView);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.filePanel);
            this.splitContainer1.Panel2.Controls.Add(this.fileStatePanel);
            this.splitContainer1.Panel2MinSize = 0;
            this.splitContainer1.Size = new System.Drawing.Size(942, 330);
            this.splitContainer1.SplitterDistance = 202;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 2;
            // 
            // usersView
            // 
            this.usersView.ImageIndex = 1;
            this.usersView.ImageList = this.imageList1;
            this.usersView.Location = new System.Drawing.Point(0, 0);
            this.usersView.Margin = new System.Windows.Forms.Padding(0);
            this.usersView.Name = "usersView";
            treeNode1.ImageIndex = 1;
            treeNode1.Name = "节点0";
            treeNode1.Text = "局域网在线用户";
            treeNode2.Name = "局域网外";
            treeNode2.Text = "局域网外选择用户";
            this.usersView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            this.usersView.SelectedImageIndex = 1;
            this.usersView.Size = new System.Drawing.Size(204, 326);
            this.usersView.TabIndex = 0;
            this.usersView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.usersView_MouseDoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "闪电.ico");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "17.ICO");
            this.imageList1.Images.SetKeyName(6, "My Downloads XP.ico");
            // 
            // filePanel
            // 
            this.filePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.filePanel.Location = new System.Drawing.Point(0, 22);
            this.filePanel.Margin = new System.Windows.Forms.Padding(0);
            this.filePanel.Name = "filePanel";
            this.filePanel.Size = new System.Drawing.Size(736, 304);
            this.filePanel.TabIndex = 1;
            // 
            // fileStatePanel
            // 
            this.fileStatePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fileStatePanel.Location = new System.Drawing.Point(1, 0);
            this.fileStatePanel.Margin = new System.Windows.Forms.Padding(0);
            this.fileStatePanel.Name = "fileStatePanel";
            this.fileStatePanel.Size = new System.Drawing.Size(736, 22);
            this.fileStatePanel.TabIndex = 0;
            // 
            // fileMenu
            // 
            this.fileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadToolStripMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(119, 26);
            // 
            // downloadToolStripMenuItem
            // 
            this.downloadToolStripMenuItem.Image = global::SNShare.Properties.Resources.file;
            this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            this.downloadToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.downloadToolStripMenuItem.Text = "Download";
            this.downloadToolStripMenuItem.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 375);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.sendLabel);
            this.splitContainer2.Panel1.Controls.Add(this.sendButton);
            this.splitContainer2.Panel1.Controls.Add(this.sendText);
            this.splitContainer2.Panel1.Controls.Add(this.infoBox);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.splitContainer2.Panel2.Controls.Add(this.table);
            this.splitContainer2.Size = new System.Drawing.Size(940, 140);
            this.splitContainer2.SplitterDistance = 347;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 3;
            // 
            // sendLabel
            // 
            this.sendLabel.AutoSize = true;
            this.sendLabel.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.sendLabel.Location = new System.Drawing.Point(0, 118);
            this.sendLabel.Margin = new System.Windows.Forms.Padding(0);
            this.sendLabel.Name = "sendLabel";
            this.sendLabel.Size = new System.Drawing.Size(70, 14);
            this.sendLabel.TabIndex = 4;
            this.sendLabel.Text = "请求资源:";
            this.sendLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sendButton
            // 
            this.sendButton.ForeColor = System.Drawing.Color.Red;
            this.sendButton.Location = new System.Drawing.Point(287, 115);
            this.sendButton.Margin = new System.Windows.Forms.Padding(0);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(57, 23);
            this.sendButton.TabIndex = 3;
            this.sendButton.Text = "发送";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // sendText
            // 
            this.sendText.Location = new System.Drawing.Point(74, 115);
            this.sendText.Margin = new System.Windows.Forms.Padding(0);
            this.sendText.Name = "sendText";
            this.sendText.Size = new System.Drawing.Size(213, 21);
            this.sendText.TabIndex = 2;
            this.toolTip1.SetToolTip(this.sendText, "输入请求资源名称");
            // 
            // infoBox
            // 
            this.infoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.infoBox.ContextMenuStrip = this.requestInfo;
            this.infoBox.FormattingEnabled = true;
            this.infoBox.HorizontalScrollbar = true;
            this.infoBox.ItemHeight = 12;
            this.infoBox.Location = new System.Drawing.Point(0, 0);
            this.infoBox.Margin = new System.Windows.Forms.Padding(0);
            this.infoBox.Name = "infoBox";
            this.infoBox.Size = new System.Drawing.Size(343, 112);
            this.infoBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.infoBox, "双击下载或共享信息");
            this.infoBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.infoBox_MouseDoubleClick);
            // 
            // requestInfo
            // 
            this.requestInfo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.requestInfo.Name = "listboxmenu";
            this.requestInfo.Size = new System.Drawing.Size(119, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(118, 22);
            this.toolStripMenuItem1.Text = "清除消息";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // table
            // 
            this.table.AutoScroll = true;
            this.table.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.table.Controls.Add(this.fileInfo);
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Location = new System.Drawing.Point(0, 0);
            this.table.Margin = new System.Windows.Forms.Padding(0);
            this.table.Name = "table";
            this.table.Size = new System.Drawing.Size(588, 136);
            this.table.TabIndex = 0;
            // 
            // fileInfo
            // 
            this.fileInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fileInfo.ContextMenuStrip = this.listboxmenu;
            this.fileInfo.FormattingEnabled = true;
            this.fileInfo.HorizontalScrollbar = true;
            this.fileInfo.ItemHeight = 12;
            this.fileInfo.Location = new System.Drawing.Point(0, -2);
            this.fileInfo.Margin = new System.Windows.Forms.Padding(0);
            this.fileInfo.Name = "fileInfo";
            this.fileInfo.Size = new System.Drawing.Size(586, 136);
            this.fileInfo.TabIndex = 2;
            this.toolTip1.SetToolTip(this.fileInfo, "双击下载或共享信息");
            // 
            // listboxmenu
            // 
            this.listboxmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.清除消息ToolStripMenuItem});
            this.listboxmenu.Name = "listboxmenu";
            this.listboxmenu.Size = new System.Drawing.Size(119, 26);
            // 
            // 清除消息ToolStripMenuItem
            // 
            this.清除消息ToolStripMenuItem.Name = "清除消息ToolStripMenuItem";
            this.清除消息ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.清除消息ToolStripMenuItem.Text = "清除消息";
            this.清除消息ToolStripMenuItem.Click += new System.EventHandler(this.清除消息ToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.notifyMenu;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "SNShare";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // notifyMenu
            // 
            this.notifyMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.notifyMenu.Name = "notifyMenu";
            this.notifyMenu.ShowImageMargin = false;
            this.notifyMenu.Size = new System.Drawing.Size(70, 26);
            this.notifyMenu.Opening += new System.ComponentModel.CancelEventHandler(this.notifyMenu_Opening);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(69, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.BackColor = System.Drawing.SystemColors.HighlightText;
            this.toolTip1.ForeColor = System.Drawing.Color.Red;
            // 
            // icoTimer
            // 
            this.icoTimer.Enabled = true;
            this.icoTimer.Interval = 500;
            this.icoTimer.Tick += new System.EventHandler(this.icoTimer_Tick);
            // 
            // StartForm
            // 
            this.StartForm.Enabled = true;
            this.StartForm.Interval = 6200;
            this.StartForm.Tick += new System.EventHandler(this.StartForm_Tick);
            // 
            // fileDialog
            // 
            this.fileDialog.Multiselect = true;
            this.fileDialog.Title = "感谢您共享资源";
            // 
            // folderDialog
            // 
            this.folderDialog.Description = "传递资源给好友";
            this.folderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // 闪电
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(942, 516);
            this.Controls.Add(this.splitContainer2);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menu);
            this.ForeColor = System.Drawing.Color.Black;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menu;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(950, 550);
            this.MinimumSize = new System.Drawing.Size(950, 550);
            this.Name = "闪电";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "闪电局域共享   1.0.3测试版(版权所有:Example-张三)";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SNShare_FormClosing);
            this.Load += new System.EventHandler(this.SNShare_Load);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.fileMenu.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.requestInfo.ResumeLayout(false);
            this.table.ResumeLayout(false);
            this.listboxmenu.ResumeLayout(false);
            this.notifyMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ToolStripMenuItem 清空ClearToolStripMenuItem;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel fileStatePanel;
        private System.Windows.Forms.TreeView usersView;
        private System.Windows.Forms.TextBox sendText;
        private System.Windows.Forms.ListBox infoBox;
        private System.Windows.Forms.Button sendButton;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.TextBox IPTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem ggToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip notifyMenu;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip fileMenu;
        private System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem;
        private System.Windows.Forms.Panel filePanel;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        private System.Windows.Forms.Panel table;
        private System.Windows.Forms.Timer icoTimer;
        private System.Windows.Forms.Timer StartForm;
        private System.Windows.Forms.Label sendLabel;
        private System.Windows.Forms.OpenFileDialog fileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderDialog;
        private System.Windows.Forms.ListBox fileInfo;
        private System.Windows.Forms.ContextMenuStrip listboxmenu;
        private System.Windows.Forms.ToolStripMenuItem 清除消息ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip requestInfo;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 主题ToolStripMenuItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox province;
        private System.Windows.Forms.Button IPSearch;
        private System.Windows.Forms.ComboBox IPArea;
        private System.Windows.Forms.ToolStripMenuItem 添加局域ToolStripMenuItem;
    }
}

/*
 * A fixed dialog for choosing the share root. The browse button fills the text box from a folder
 * picker, and OK accepts only a trimmed, non-empty path that exists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SNShare
{
    /// <summary>
    /// 设置共享根文件夹: 选定的文件夹以sender随MessageInitPath传出, 然后关闭本窗口。
    /// 消息以'/'分隔字段, 路径一律以'\'传递, 所以传出的完整路径中'/'换成'\'。
    /// </summary>
    public class SetRootFolder : Form
    {
        public delegate void MessageEventHander(object sender, EventArgs e);
        public event MessageEventHander MessageInitPath;
        private Label label;
        private TextBox pathText;
        private Button browseButton;
        private Button okButton;
        private FolderBrowserDialog folderDialog;

        public SetRootFolder()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.pathText = new TextBox();
            this.browseButton = new Button();
            this.okButton = new Button();
            this.folderDialog = new FolderBrowserDialog();
            this.label.Location = new Point(12, 12);
            this.label.Size = new Size(360, 16);
            this.label.Text = "请选择共享根文件夹:";
            this.pathText.Location = new Point(12, 34);
            this.pathText.Size = new Size(290, 21);
            this.browseButton.Location = new Point(308, 33);
            this.browseButton.Size = new Size(64, 23);
            this.browseButton.Text = "浏览...";
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            this.okButton.Location = new Point(308, 66);
            this.okButton.Size = new Size(64, 23);
            this.okButton.Text = "确定";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.folderDialog.Description = "选择共享根文件夹";
            this.AcceptButton = this.okButton;
            this.ClientSize = new Size(384, 100);
            this.Controls.Add(this.label);
            this.Controls.Add(this.pathText);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "设置共享文件夹";
            this.TopMost = true;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (folderDialog.ShowDialog() == DialogResult.OK)
                pathText.Text = folderDialog.SelectedPath;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string path = pathText.Text.Trim();
            // An empty or missing path does nothing and leaves the dialog open, so the user can
            // correct it.
            if (path != "" && Directory.Exists(path))
            {
                // The event is raised directly, so a handler must be attached before OK can be
                // clicked. The full path travels as sender.
                MessageInitPath(Path.GetFullPath(path).Replace('/', '\\'), e);
                Close();
            }
        }
    }
}

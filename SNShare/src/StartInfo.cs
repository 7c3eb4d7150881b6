/*
 * A borderless, centred splash with no taskbar entry. A 6000 ms timer closes it and disables
 * itself first, so it fires only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SNShare
{
    /// <summary>
    /// 启动画面: 程序启动时显示, 6秒后自行关闭(主窗口在6.2秒时出现)
    /// </summary>
    public class StartInfo : Form
    {
        private Label title;
        private Timer closeTimer;

        public StartInfo()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.title = new Label();
            this.closeTimer = new Timer();
            this.title.Dock = DockStyle.Fill;
            this.title.Font = new Font("宋体", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.title.ForeColor = Color.Blue;
            this.title.Text = "闪电局域共享\n正在启动...";
            this.title.TextAlign = ContentAlignment.MiddleCenter;
            this.closeTimer.Enabled = true;
            this.closeTimer.Interval = 6000;
            this.closeTimer.Tick += new EventHandler(this.closeTimer_Tick);
            this.BackColor = SystemColors.ButtonHighlight;
            this.ClientSize = new Size(360, 160);
            this.Controls.Add(this.title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "闪电";
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Enabled = false;
            Close();
        }
    }
}

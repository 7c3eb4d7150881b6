/*
 * Runs the main window of a LAN file-sharing client. On load it finds the host address and gets
 * the shared root folder, either from the profile file or by asking the user; only then does Init
 * build the RNSClient and Server and hook up their events. Each remote browse or keyword search
 * opens a tab: a UserTable holding a button in fileStatePanel and a ListView shown in filePanel,
 * kept in fileExploreList, with currentUser pointing at the tab on screen. Network work runs on
 * background threads started with rnsClient.BeginConnect or LanUserSearch methods, and their
 * events come back here and are marshalled to the UI thread through Invoke. Requests are
 * '/'-separated text such as "DownloadFile/<path>/", and the events hand back string arrays whose
 * fields are read by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SNSButton;
using FileShare;
using LanUserOnlineSearch;

namespace SNShare
{
    public partial class 闪电 : Form
    {
        #region 定义参数
        private const char Flag = '~';
        private const int port = 6197;   //程序监听端口
        private delegate void AppendButtonDelegate(SButton sbutton);  //子线程添加按钮
        private delegate void AppendListviewDelegate(ListView listview); //子线程加载资源管理器
        #endregion
        #region 本窗口内参数
        /// <summary>
        /// Created in Init, so it is null until a shared root folder is known; handlers that use it
        /// before then end in their catch blocks without doing anything.
        /// </summary>
        private RNSClient rnsClient;
        private Server server;
        /// <summary>
        /// Shared root folder. It stays empty until the profile file is read or the folder dialog
        /// reports a path, and Init is not called while it is empty.
        /// </summary>
        private string initPath = "";
        /// <summary>
        /// Last tab ID handed out. It is raised by one before each new tab, so the first tab gets
        /// 1, and IDs are not reused after a tab closes.
        /// </summary>
        private int serverID;
        /// <summary>
        /// Open tabs in the order their buttons were added. button_MouseDown and RemoveItem rely on
        /// index i here matching index i in fileStatePanel.Controls.
        /// </summary>
        private List<UserTable> fileExploreList = new List<UserTable>();    //存放请求的连接嵌在资源浏览选框架
        private AppendButtonDelegate appendButton;
        private AppendListviewDelegate appendListview;
        private IPAddress IP;
        private string hostIP;
        /// <summary>
        /// The tab whose ListView is on screen. Folder navigation and the Download item take the
        /// peer address and current path from its serverInfo.
        /// </summary>
        private UserTable currentUser = new UserTable();    //记住当前用户
        private SetRootFolder setRootFolder;
        /// <summary>
        /// Set by fileExplore_MouseDown on a right click and read by the Download menu item, so the
        /// item under the cursor is kept until the menu is used.
        /// </summary>
        private ListViewItem rightlvi = new ListViewItem();
        private ListView rightlv = new ListView();
        /// <summary>
        /// Frame counter for the tray animation; icoTimer_Tick keeps it between 0 and 3.
        /// </summary>
        private int ico;
        /// <summary>
        /// Maps each area name listed in IPArea to the range text that IPSearch_Click passes to
        /// LanIsOnline; it is refilled each time a province is chosen.
        /// </summary>
        private Hashtable wlanUserTable;
        #endregion
        #region 需要用到的函数定义
        public 闪电()
        {
            InitializeComponent();
        }

        private void SNShare_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when StartForm_Tick changes ShowInTaskbar; the start runs once.
            this.Load -= new EventHandler(this.SNShare_Load);
            StartInfo startInfo = new StartInfo();
            startInfo.Show();
            // The first address of the resolved host name stands for this machine in outgoing
            // messages such as CanIncept and RequestResoucesInfo.
            IPHostEntry ipEntry = Dns.Resolve(Dns.GetHostName());
            IP = ipEntry.AddressList[0];
            hostIP = IP.ToString();
            string initpath;
            // Without the saved root, SetFolder asks for one and Init runs later from
            // folder_FormClosed; otherwise Init runs right away.
            if (!File.Exists(Path.Combine("profile", "shandiansharefolderroot.dll")))  //没有设置共享文件夹
            {
                SetFolder();
            }
            else
            {
                StreamReader sr = new StreamReader("profile\\shandiansharefolderroot.dll");
                initpath=sr.ReadLine();
                sr.Close();
                // The saved line is prefix/root/suffix as written by folder_MessageInitPath, so
                // field 1 is the root; for a root of D:\Share the line holds "/D:\Share/" between
                // the prefix and suffix, and field 1 is D:\Share.
                initPath = initpath.Split('/')[1];
                Init();
            }
            // When the marker file's first line is AUTORUN, the auto-run step for FileServer.exe
            // is done and the marker is overwritten, so the step is not repeated on the next
            // start. A missing file is ignored.
            try
            {
                StreamReader sr1 = new StreamReader("shandianrundsadfsaf.dll");
                string marker="";
                try
                {
                    marker = sr1.ReadLine();
                }
                catch { }
                sr1.Close();
                if(marker=="AUTORUN")
                {
                    AutoStart.ProcessAutoRun("FileServer.exe");
                    StreamWriter sw=new StreamWriter("shandianrundsadfsaf.dll");
                    sw.WriteLine("Hellofdsafdsfds");
                    sw.Close();
                }
            }
            catch { }
        }

        //连接和服务器端建立
        public void Init()  //起始初始化
        {
            // Server is given the same LanUserSearch instance that the client exposes, so both
            // work with one search object.
            rnsClient = new RNSClient(usersView,initPath,fileInfo);     //连接的基础类
            server = new Server(initPath,rnsClient.GetLanUserSearch());  //自身作为服务器监听
            // These delegates let worker threads add buttons and views to the panels through
            // Invoke.
            appendButton = new AppendButtonDelegate(AppendButton);   //支线程添加按钮          
            appendListview = new AppendListviewDelegate(AppendListview);     //子线程加载资源管理器
            // Each event below is raised from network code and passes its data in the sender
            // argument.
            rnsClient.ReceiveFolderInfo += new RNSClient.ClientEventHander(rnsClient_ReceiveFolderInfo);
            rnsClient.GetLanUserSearch().ReceiveMatchFilesInfo += new LanUserSearch.FileInfoEventHander(闪电_ReceiveMatchFilesInfo);
            rnsClient.GetLanUserSearch().ReceiveRequestResourcesInfo += new LanUserSearch.FileInfoEventHander(闪电_ReceiveRequestResourcesInfo);
            rnsClient.GetLanUserSearch().ReceiveCanShareInfo += new LanUserSearch.FileInfoEventHander(闪电_ReceiveCanShareInfo);
            rnsClient.GetLanUserSearch().ReceiveCanInceptInfo += new LanUserSearch.FileInfoEventHander(闪电_ReceiveCanInceptInfo);
            // Shows the first placeholder entry, which searchButton_Click refuses as a search key.
            comboBox3.SelectedIndex = 0;
            // Until this runs, choosing a province fails inside its catch and loads no areas.
            wlanUserTable = new Hashtable();
        }
        public void SetFolder()  //设置共享根文件夹
        {
            // A new dialog is made each time, because folder_FormClosed calls back here when the
            // dialog closes without a path.
            setRootFolder = new SetRootFolder();
            setRootFolder.MessageInitPath+=new SetRootFolder.MessageEventHander(folder_MessageInitPath);
            setRootFolder.FormClosed += new System.Windows.Forms.FormClosedEventHandler(folder_FormClosed);
            setRootFolder.Show();
        }
        public void folder_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the dialog without a path reopens it, so Init is reached only once a root is
            // set.
            if (initPath == "")   //没设置
            {
                SetFolder();
                return;
            }
            Init();
        }
        public void folder_MessageInitPath(object sender, EventArgs e)   //接收根目录
        {
            // The dialog passes the chosen path as the sender.
            initPath = sender.ToString();
            try
            {
                if (!Directory.Exists("profile"))
                {
                    Directory.CreateDirectory("profile");
                }
                StreamWriter sw = new StreamWriter("profile\\shandiansharefolderroot.dll");
                // The root is wrapped between a fixed prefix and suffix with '/', so SNShare_Load
                // can take field 1. A write failure is ignored, and the root then holds only for
                // this run.
                string temp = "shandianlanresoucesshareofrootsharefolderis/" + initPath + "/don'tchangeit";
                sw.WriteLine(temp);
                sw.Close();
            }
            catch { }
        }
        //主框架用户双击事件
        private void usersView_MouseDoubleClick(object sender, MouseEventArgs e)  //用户列表nodes双击监听
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Only user nodes directly under the two top-level groups start a browse: the
                    // node text is used as the address and RequestRootFolderInfo asks for the
                    // share root.
                    if (usersView.SelectedNode.Parent == usersView.Nodes[0] || usersView.SelectedNode.Parent==usersView.Nodes[1])  //如果双击用户信息打开文件资源共享浏览
                    {
                        SubmitInfo sunInfo = new SubmitInfo();
                        sunInfo.ip = usersView.SelectedNode.Text;
                        // isNew tells rnsClient_ReceiveFolderInfo that the reply should open a new
                        // tab rather than refresh one.
                        sunInfo.isNew = true;
                        sunInfo.value = 0;
                        sunInfo.msg = "RequestRootFolderInfo/";
                        Thread connect = new Thread(rnsClient.BeginConnect);
                        connect.IsBackground = true;
                        connect.Start(sunInfo);
                    }
                    else if (usersView.SelectedNode.Text == "传递资源给我" )
                    {
                        // Yes sends a file, No a folder, and Cancel stops. The offer goes to the
                        // address in the parent node's text.
                        DialogResult send = MessageBox.Show("传递文件单击'Yes',传递文件夹单击'No'", "传递信息提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
                        if (send != DialogResult.Cancel)
                        {
                            // The offer has the form CanIncept/host/kind/path/, with kind 0 for a
                            // file and 1 for a folder; '/' in the path becomes '\' so the path
                            // stays one field, e.g. CanIncept/<host>/0/C:\a.txt/.
                            string sendMessage = "CanIncept/" + hostIP+'/';
                            if (send == DialogResult.Yes)   //传递文件
                            {
                                fileDialog.Filter = "所有文件(*.*)|*.*";
                                // Single file only here; infoBox_MouseDoubleClick sets Multiselect
                                // back to true for its own use.
                                fileDialog.Multiselect = false;
                                if (fileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    sendMessage += "0/";
                                    sendMessage = sendMessage + fileDialog.FileName.Replace('/', '\\')+'/';
                                    rnsClient.GetLanUserSearch().CanInceptProtocol(usersView.SelectedNode.Parent.Text, sendMessage);
                                }
                            }
                            else if (folderDialog.ShowDialog() == DialogResult.OK)   //传递文件夹
                            {
                                sendMessage += "1/";
                                sendMessage = sendMessage + folderDialog.SelectedPath.Replace('/', '\\')+'/';
                                rnsClient.GetLanUserSearch().CanInceptProtocol(usersView.SelectedNode.Parent.Text, sendMessage);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #region 事件
        public void 闪电_ReceiveCanInceptInfo(Object sender, EventArgs e) //处理对方传递资源请求
        {
            try
            {
                // The fields line up with the CanIncept layout: 1 is the sender address, 2 the
                // kind (0 file, anything else folder), 3 the path on the sender.
                string[] msgInfo = (string[])sender;
                DialogResult state=MessageBox.Show(msgInfo[1]+"向您发送资源: "+msgInfo[3]+";愿意接收请单击'是',否则单击'否'","信息传递提示",MessageBoxButtons.YesNo,MessageBoxIcon.Information);
                if (state == DialogResult.Yes)
                {
                    SubmitInfo sunInfo = new SubmitInfo();
                    sunInfo.ip=msgInfo[1];
                    // Unlike a browse, isNew is false, so this connection does not open a tab.
                    sunInfo.isNew = false;
                    sunInfo.value = 1;
                    // A kind field that is not a number throws here, and nothing is downloaded.
                    if (int.Parse(msgInfo[2]) == 0)
                    {
                        sunInfo.msg = "DownloadFile/" + msgInfo[3]+'/';
                        sunInfo.isFolder = false;
                    }
                    else
                    {
                        sunInfo.msg = "DownloadFolder/" + msgInfo[3]+'/';
                        sunInfo.isFolder = true;
                    }
                    Thread connect = new Thread(rnsClient.BeginConnect);
                    connect.IsBackground = true;
                    connect.Start(sunInfo);
                }
            }
            catch { }
        }
        private void FileExplore_MouseDoubleClick(object sender, MouseEventArgs e) //文件浏览框双击监听
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    ListView clickView = (ListView)sender;
                    ListViewItem listItem = clickView.GetItemAt(e.X, e.Y);
                    // The part of the item's text before any '?' is the item name.
                    string clickItem = listItem.Text;
                    string[] items = clickItem.Split('?');
                    TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                    // The requests below go through their own connections, so this socket is released.
                    client.Close();
                    // Tile views are browse tabs and List views are search tabs (see
                    // CreateFileExplore), and their items are read differently.
                    if (clickView.View == View.Tile)
                    {
                        // Names are joined to the tab's current path; e.g. current path D:\Share
                        // and item Music give D:\Share\Music.
                        items[0]=currentUser.serverInfo.CurrentPath+'\\'+items[0];
                        //判断是否是本级文件夹
                        if (listItem.ImageIndex == 0)   //文件夹
                        {
                            // Folder requests reuse the tab's existing connection through
                            // SendData, and the reply refreshes this tab by its ID.
                            currentUser.serverInfo.IsNew = false;
                            currentUser.serverInfo.Value = 0;
                            rnsClient.SendData(currentUser.serverInfo, "RequestFolderInfo/" + items[0]+'/');
                        }
                        else if (listItem.ImageIndex == 3)   //返回上级文件夹
                        {
                            currentUser.serverInfo.IsNew = false;
                            currentUser.serverInfo.Value = 0;
                            rnsClient.SendData(currentUser.serverInfo, "RequestFolderInfo/" + currentUser.serverInfo.ParentPath+'/');
                        }
                        else   //启动下载协议
                        {
                            // A file is fetched over a new connection from a background thread, so
                            // the window stays responsive while it transfers.
                            SubmitInfo sunInfo = new SubmitInfo();
                            sunInfo.ip = currentUser.serverInfo.UserIP.ToString();
                            sunInfo.msg = "DownloadFile/" + items[0]+'/';
                            sunInfo.isFolder = false;
                            sunInfo.value = 1;
                            Thread connect = new Thread(rnsClient.BeginConnect);
                            connect.IsBackground = true;
                            connect.Start(sunInfo);
                        }
                    }
                    else
                    {
                        try
                        {
                            // Search items hold the address and the path separated by five spaces.
                            // Splitting into at most two parts keeps any spaces inside the path,
                            // e.g. "<addr>     D:\My Music\a.mp3" gives the address and D:\My
                            // Music\a.mp3.
                            string[] separator=new String[1]{"     "};
                            string[] split=clickItem.Split(separator,2, StringSplitOptions.RemoveEmptyEntries);
                            SubmitInfo sunInfo = new SubmitInfo();
                            sunInfo.ip = split[0];
                            sunInfo.msg = "DownloadFile/" + split[1] + '/';
                            sunInfo.isFolder = false;
                            sunInfo.value = 1;
                            Thread connect = new Thread(rnsClient.BeginConnect);
                            connect.IsBackground = true;
                            connect.Start(sunInfo);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }
        #region 建立对象事件
        //建立浏览框对象
        private ListView CreateFileExplore(Boolean isSearch)  //资源管理框
        {
            // Every tab gets its own view but shares imageList1, so the ImageIndex values the
            // handlers test mean the same thing in every tab.
            ListView listView = new ListView();
            listView.Dock = System.Windows.Forms.DockStyle.Fill;
            listView.ContextMenuStrip = this.fileMenu;
            listView.Cursor = System.Windows.Forms.Cursors.Hand;
            listView.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            listView.ForeColor = System.Drawing.Color.Blue;
            listView.LargeImageList = this.imageList1;
            listView.Location = new System.Drawing.Point(1, 22);
            listView.Margin = new System.Windows.Forms.Padding(0);
            listView.Name = "fileExplore";
            listView.Size = new System.Drawing.Size(736, 304);
            listView.SmallImageList = this.imageList1;
            listView.TabIndex = 1;
            listView.UseCompatibleStateImageBehavior = false;

            // Tile for browse tabs and List for search tabs. FileExplore_MouseDoubleClick and the
            // Download item tell the two apart by this setting.
            if (!isSearch)
                listView.View = System.Windows.Forms.View.Tile;
            else
                listView.View = View.List;
            // A right mouse down records the clicked item before the shared fileMenu opens.
            listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FileExplore_MouseDoubleClick);
            listView.MouseDown += new MouseEventHandler(fileExplore_MouseDown);
            return listView;
        }
        #endregion
        #endregion
        #region 窗口创建
        public void rnsClient_ReceiveFolderInfo(Object sender, EventArgs e)
        {
            // The folder info arrives on the client's worker thread; the tabs, their list and their
            // views are handled on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new RNSClient.ClientEventHander(rnsClient_ReceiveFolderInfo), sender, e);
                return;
            }
            try
            {
                // Replies marked IsNew open a tab. Any other reply refills the tab whose ID
                // matches, found by a linear scan, and is dropped if that tab has already closed.
                ShowFolderInfo showInfo = (ShowFolderInfo)sender;
                //第一次连接请求
                if (showInfo.serverInfo.IsNew)
                    CreateUserTable(showInfo,false);
                else  //更新连接请求文件内容
                {
                    for (int i = 0; i < fileExploreList.Count; i++)
                    {
                        if (fileExploreList[i].ID == showInfo.serverInfo.ID)
                        {
                            fileExploreList[i].listView.Clear();
                            // The last argument tells AnalyseFolderContent whether the tab is at
                            // its share root.
                            if (fileExploreList[i].serverInfo.CurrentPath == fileExploreList[i].serverInfo.Root) //如果是初始路径
                                rnsClient.AnalyseFolderContent(fileExploreList[i].listView, showInfo.data, true);
                            else
                                rnsClient.AnalyseFolderContent(fileExploreList[i].listView, showInfo.data, false);
                            // The refreshed view is shown, and its tab becomes the current one.
                            filePanel.Invoke(appendListview, fileExploreList[i].listView);
                            currentUser = fileExploreList[i];
                            break;
                        }
                    }
                }
            }
            catch { }
        }
        private int CreateUserTable(ShowFolderInfo sfi,Boolean isSearch)
        {
            try
            {
                // Returns the new tab's ID, or -1 if any step fails.
                UserTable userTable = new UserTable();
                userTable.listView = CreateFileExplore(isSearch);   //建立资源管理器
                userTable.button = new SButton();  //建立按钮
                try
                {
                    // IDs grow by one per tab, so the third tab opened gets 3; the catch resets to
                    // 0 only if the increment throws.
                    serverID += 1;
                }
                catch
                {
                    serverID = 0;
                }
                userTable.ID = serverID;
                userTable.button.ID = userTable.ID;
                // Browse tabs take the reply's connection data and are labelled with the peer
                // address. Search tabs are labelled with the key and get no serverInfo from the
                // reply.
                if (!isSearch)
                {
                    userTable.serverInfo = sfi.serverInfo;   //共享根目录存储
                    userTable.serverInfo.ID = userTable.ID;
                    userTable.button.button.Text = userTable.serverInfo.UserIP.ToString();
                }
                else
                    userTable.button.button.Text = sfi.searchKey;
                this.toolTip1.SetToolTip(userTable.button.button, "单击右键关闭连接");
                // B or V plus the ID names the button and the view. button_Click and
                // button_MouseDown read the ID back by dropping the first character, e.g. B12
                // gives 12.
                userTable.button.button.Name = "B" + userTable.ID.ToString();
                userTable.listView.Name = "V" + userTable.ID.ToString();
                userTable.button.button.MouseDown+=new MouseEventHandler(button_MouseDown);
                userTable.button.button.Click += new EventHandler(button_Click);
                // The tab is added to the list before ShowFileExplore runs, because that method
                // lays out and shows the last entry in the list.
                fileExploreList.Add(userTable);
                currentUser = userTable;
                if (!isSearch)
                {
                    if (userTable.serverInfo.CurrentPath == userTable.serverInfo.Root) //如果是初始路径
                        rnsClient.AnalyseFolderContent(userTable.listView, sfi.data, true);
                    else
                        rnsClient.AnalyseFolderContent(userTable.listView, sfi.data, false);
                }
                ShowFileExplore();
                return userTable.ID;
            }
            catch { }
            return -1;
        }

        private void button_MouseDown(object sender, MouseEventArgs e)  //关闭一个连接
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    Button button = (Button)sender;
                    int clickid = int.Parse(button.Name.Substring(1, button.Name.Length - 1));
                    for (int i = 0; i < fileExploreList.Count; i++)
                    {
                        if (fileExploreList[i].ID == clickid)
                        {
                            // Later buttons shift left by the closed button's width to close the
                            // gap; with a width of 105, a button at x 315 moves to 210.
                            int size = fileExploreList[i].button.Size.Width;
                            // Removing by index assumes fileStatePanel.Controls holds the buttons
                            // in the same order as fileExploreList.
                            fileStatePanel.Controls.RemoveAt(i);
                            for (int k = i + 1; k < fileExploreList.Count; k++)
                            {
                                int x = fileExploreList[k].button.Location.X - size;
                                int y = fileExploreList[k].button.Location.Y;
                                fileExploreList[k].button.Location = new Point(x, y);
                            }
                            // The peer is told first, then the stream and socket are closed, each
                            // in its own try so one failure does not skip the other. A search tab
                            // has no connection.
                            rnsClient.SendData(fileExploreList[i].serverInfo, "ClientClose/");
                            try
                            {
                                fileExploreList[i].serverInfo.IsExit = true;
                                fileExploreList[i].serverInfo.NetStream.Close();
                            }
                            catch { }
                            try
                            {
                                fileExploreList[i].serverInfo.Client.Close();
                            }
                            catch { }
                            // Closing a tab that is not on screen leaves the shown view as it is.
                            if (clickid != currentUser.ID)
                            {
                                fileExploreList.RemoveAt(i);
                                break;
                            }
                            filePanel.Controls.Clear();
                            fileExploreList.RemoveAt(i);
                            // When the visible tab is closed, the newest remaining tab is shown in
                            // its place and becomes the current one.
                            filePanel.Controls.Add(fileExploreList[fileExploreList.Count - 1].listView);
                            currentUser = fileExploreList[fileExploreList.Count - 1];
                            break;
                        }
                    }
                    // The panel is cleared when no tab is left.
                    if (fileExploreList.Count == 0)
                        filePanel.Controls.Clear();
                }
            }
            catch { }
        }
        private void button_Click(object sender, EventArgs e)   //切换资源管理框
        {
            try
            {
                Button button = (Button)sender;
                int clickid = int.Parse(button.Name.Substring(1, button.Name.Length - 1));
                // The panel is emptied and then given the clicked tab's view; if no tab matches,
                // it stays empty.
                filePanel.Controls.Clear();
                for (int i = 0; i < fileExploreList.Count; i++)
                {
                    if (fileExploreList[i].ID == clickid)
                    {
                        filePanel.Controls.Add(fileExploreList[i].listView);
                        currentUser = fileExploreList[i];
                        break;
                    }
                }
            }
            catch { }
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Server, client and form are closed in turn, each in its own try, so one failure does
            // not stop the rest.
            try
            {
                server.Close();
            }
            catch { }
            try
            {
                rnsClient.Close();
            }
            catch { }
            try
            {
                Close();
            }
            catch { }
        }
        private void SNShare_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close passes through here, including the one started by the Exit items, so
            // server and client can be closed a second time; each call has its own try for that
            // reason.
            notifyIcon1.Visible = false;  //托盘图标先隐藏, 否则Mono的终结器会在退出后处理它
            try
            {
                server.Close();
            }
            catch { }
            try
            {
                rnsClient.Close();
            }
            catch { }
        }
        /// <summary>
        /// Runs on the UI thread, through Invoke from ShowFileExplore.
        /// </summary>
        private void AppendButton(SButton sbutton)
        {
            this.fileStatePanel.Controls.Add(sbutton);
        }

        private void AppendListview(ListView listview)
        {
            // Returns early when the view is already on the panel, so refreshing the shown tab
            // leaves the panel as it is.
            try
            {
                //判断是否包含这个listbox控件
                if (filePanel.Contains(listview))
                    return;
            }
            catch { }
            try
            {
                // Only one view is shown at a time, so the panel is emptied before the new view is
                // added.
                this.filePanel.Controls.Clear();
            }
            catch { }
            this.filePanel.Controls.Add(listview);  //为什么用invoke这样因为资源浏览框listbview加载是在子线程中实现的
        }

        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Same shutdown sequence as the tray Exit item.
            try
            {
                server.Close();
            }
            catch { }
            try
            {
                rnsClient.Close();
            }
            catch { }
            try
            {
                Close();
            }
            catch { }

        }
        private void fileExplore_MouseDown(object sender, MouseEventArgs e)
        {
            // Only right clicks are recorded. GetItemAt gives null over empty space, and the
            // Download item then fails inside its catch.
            if (e.Button == MouseButtons.Right)
            {
                rightlv = (ListView)sender;
                rightlvi = rightlv.GetItemAt(e.X, e.Y);
            }
        }
        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string item = rightlvi.Text;
                string[] items = item.Split('?');
                TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                // The requests below go through their own connections, so this socket is released.
                client.Close();
                // Same Tile and List split as FileExplore_MouseDoubleClick, but a folder can be
                // downloaded whole here, with value 2 and isFolder true. Other icons, such as the
                // parent entry, do nothing.
                if (rightlv.View == View.Tile)
                {
                    items[0] = currentUser.serverInfo.CurrentPath + '\\' +items[0];
                    if (rightlvi.ImageIndex == 2)   //文件
                    {
                        SubmitInfo sunInfo = new SubmitInfo();
                        sunInfo.ip = currentUser.serverInfo.UserIP.ToString();
                        sunInfo.value = 1;
                        sunInfo.msg = "DownloadFile/" + items[0]+'/';
                        sunInfo.isFolder = false;
                        Thread connect = new Thread(rnsClient.BeginConnect);
                        connect.IsBackground = true;
                        connect.Start(sunInfo);
                    }
                    else if (rightlvi.ImageIndex == 0)   //文件夹
                    {
                        SubmitInfo sunInfo = new SubmitInfo();
                        sunInfo.ip = currentUser.serverInfo.UserIP.ToString();
                        sunInfo.value = 2;
                        sunInfo.msg = "DownloadFolder/" + items[0]+'/';
                        sunInfo.isFolder = true;
                        Thread connect = new Thread(rnsClient.BeginConnect);
                        connect.IsBackground = true;
                        connect.Start(sunInfo);
                    }
                }
                else
                {
                    string[] separator = new String[1] { "     " };
                    string[] split = item.Split(separator, 2, StringSplitOptions.RemoveEmptyEntries);
                    SubmitInfo sunInfo = new SubmitInfo();
                    sunInfo.ip = split[0];
                    sunInfo.msg = "DownloadFile/" + split[1] + '/';
                    sunInfo.isFolder = false;
                    sunInfo.value = 1;
                    Thread connect = new Thread(rnsClient.BeginConnect);
                    connect.IsBackground = true;
                    connect.Start(sunInfo);
                }
            }
            catch { }
        }
        #endregion
        #region 主框架事件响应
        private void connectButton_Click(object sender, EventArgs e)    //输入IP连接按钮响应
        {
            try
            {
                // Same root request as double-clicking a user node; the typed text is trimmed and
                // used as the address.
                SubmitInfo sunInfo = new SubmitInfo();
                sunInfo.ip = IPTextBox.Text.Trim();
                sunInfo.isNew = true;
                sunInfo.value = 0;
                sunInfo.msg = "RequestRootFolderInfo/";
                Thread connect = new Thread(rnsClient.BeginConnect);
                connect.IsBackground = true;
                connect.Start(sunInfo);
            }
            catch { }
        }


        #region 托盘程序响应
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)  //屏蔽/恢复 窗体
        {
            try
            {
                // Double-click switches between minimized and normal; any state other than
                // minimized becomes minimized.
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                else
                {
                    this.WindowState = FormWindowState.Minimized;
                }
            }
            catch { }
        }
        private void notifyMenu_Opening(object sender, CancelEventArgs e)
        {

        }
        private void icoTimer_Tick(object sender, EventArgs e)  //托盘图标闪动
        {
            // Each 500 ms tick shows the next of four frames on both the tray icon and the window
            // icon, so one full cycle takes 2 seconds.
            switch (ico)
            {
                case 0:
                    this.notifyIcon1.Icon = global::SNShare.Properties.Resources.z0;
                    this.Icon = global::SNShare.Properties.Resources.z0;
                    break;
                case 1:
                    this.notifyIcon1.Icon = global::SNShare.Properties.Resources.z1;
                    this.Icon = global::SNShare.Properties.Resources.z1;
                    break;
                case 2:
                    this.notifyIcon1.Icon = global::SNShare.Properties.Resources.z2;
                    this.Icon = global::SNShare.Properties.Resources.z2;
                    break;
                case 3:
                    this.notifyIcon1.Icon = global::SNShare.Properties.Resources.z3;
                    this.Icon = global::SNShare.Properties.Resources.z3;
                    break;
            }
            ico += 1;
            if (ico == 4)
                ico = 0;
        }
        #endregion
        private void ShowFileExplore()   //确定显示连接资源浏览框及其数目
        {
            try
            {
                // With up to seven tabs, each new button sits 105 pixels right of the previous
                // one, so the third is at x 210. From eight tabs on, all buttons share the
                // 736-pixel strip.
                if (fileExploreList.Count < 8)
                {
                    fileExploreList[fileExploreList.Count - 1].button.Location = new Point(105 * (fileExploreList.Count - 1), 0);
                    fileStatePanel.Invoke(appendButton, fileExploreList[fileExploreList.Count - 1].button);
                }
                else
                {
                    // At eleven tabs the oldest is dropped first, so at most ten remain.
                    if (fileExploreList.Count > 10)
                        RemoveItem(0);
                    for (int k = 0; k < fileExploreList.Count; k++)
                    {
                        // Width is 736 divided by the tab count, so nine tabs get 81 pixels each
                        // and the last starts at x 648.
                        fileExploreList[k].button.Size = new Size(736 / fileExploreList.Count, 21);
                        fileExploreList[k].button.Location = new Point((736 / fileExploreList.Count) * k, 0);
                        fileStatePanel.Invoke(appendButton, fileExploreList[k].button);
                    }
                }
                // The newest tab's view is shown last.
                this.filePanel.Invoke(appendListview, fileExploreList[fileExploreList.Count - 1].listView);
            }
            catch { }
        }
        private void RemoveItem(int n)
        {
            try
            {
                // The dropped tab's peer is told, and its stream and socket are closed, as when
                // its button is right-clicked.
                rnsClient.SendData(fileExploreList[n].serverInfo, "ClientClose/");
                try
                {
                    fileExploreList[n].serverInfo.IsExit = true;
                    fileExploreList[n].serverInfo.NetStream.Close();
                    fileExploreList[n].serverInfo.Client.Close();
                }
                catch { }
                // The list entry and the button at the same index are removed together, keeping
                // the two in step.
                fileExploreList.RemoveAt(n);
                fileStatePanel.Controls.RemoveAt(n);
                for (int i = n + 1; i < fileExploreList.Count; i++)
                {
                    fileStatePanel.Controls.RemoveAt(i);
                    fileExploreList[i].button.Location = new Point((736 / fileExploreList.Count) * i, 0);
                    fileStatePanel.Invoke(appendButton, fileExploreList[i].button);
                }
            }
            catch { }
        }
        #region 应用程序开始加载
        /// <summary>
        /// Fires about 6.2 seconds after start. The window, created minimized and hidden from the
        /// taskbar, is shown, and the timer is turned off so this happens only once.
        /// </summary>
        private void StartForm_Tick(object sender, EventArgs e)
        {
            try
            {
                this.WindowState = FormWindowState.Normal;
                this.ShowInTaskbar = true;
                this.StartForm.Enabled = false;
            }
            catch { }
        }
        #endregion
        #region 连接查询函数
        public void 闪电_ReceiveMatchFilesInfo(Object sender, EventArgs e)
        {
            try
            {
                // Field 3 carries the ID of the search tab that SearchFile was given. Results for
                // a tab that has closed leave showSearch.listView unset.
                string[] searchInfo = (string[])sender;
                ShowSearch showSearch=new ShowSearch();
                int id = int.Parse(searchInfo[3]);
                for (int i = 0; i < fileExploreList.Count; i++)
                {
                    if (fileExploreList[i].ID == id)
                    {
                        showSearch.listView = fileExploreList[i].listView;
                        filePanel.Invoke(appendListview,fileExploreList[i].listView);
                        break;
                    }
                }
                showSearch.data = searchInfo;
                // The tab may be on screen, so the results are filled in on the UI thread too.
                filePanel.Invoke((MethodInvoker)delegate { rnsClient.SetSearchInfo(showSearch); });
            }
            catch { }
        }
        private void searchButton_Click(object sender, EventArgs e)//搜索按钮 
        {
            try
            {
                string s;
                s=comboBox3.Text;
                // Empty text and the two placeholder entries are not searched.
                if (s!="" && s!="欢迎使用闪电搜索..." && s!="清空搜索列表......")
                {
                    ShowFolderInfo showFolderInfo = new ShowFolderInfo();
                    showFolderInfo.searchKey=s;
                    // The tab is made first so its ID can go along with the lowercased key; if the
                    // tab fails, -1 is passed.
                    int id=CreateUserTable(showFolderInfo,true);
                    rnsClient.GetLanUserSearch().SearchFile(s.ToLower(),id);
                }
            }
            catch { }
        }

        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The message is RequestResoucesInfo/host/text/. On receipt,
                // 闪电_ReceiveRequestResourcesInfo reads field 1 as the sender and field 2 as the
                // wanted name.
                string RequestMessage = "RequestResoucesInfo/" + hostIP + '/' + sendText.Text + '/';
                Thread search = new Thread(rnsClient.GetLanUserSearch().RequestResoucesInfo);
                search.IsBackground = true;
                search.Start(RequestMessage);
            }
            catch { }
        }

        public void 闪电_ReceiveRequestResourcesInfo(Object sender, EventArgs e)
        {
            try
            {
                string[] infoMessage = (string[])sender;
                // Stored as address, tab, then the request, so infoBox_MouseDoubleClick can split
                // the address off again at the tab.
                infoBox.Invoke((MethodInvoker)delegate { infoBox.Items.Add(infoMessage[1] + '\t' + "请求资源:" + infoMessage[2]); });
            }
            catch { }
        }

        private void infoBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Request lines let the user pick local files to offer back to the requester's
                // address. Offer lines start a download from the offering address.
                if (infoBox.SelectedItem.ToString().Contains("请求资源:"))
                {   //在本局域网监听请求
                    try
                    {
                        // Starts in the shared root; c:\ is used only if setting the root throws.
                        fileDialog.InitialDirectory = initPath;
                    }
                    catch
                    {
                        fileDialog.InitialDirectory = "c:\\";
                    }
                    fileDialog.Filter = "所有文件(*.*)|*.*";
                    fileDialog.Multiselect = true;
                    fileDialog.RestoreDirectory = false;
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                        rnsClient.GetLanUserSearch().SendCanShareFiles(infoBox.SelectedItem.ToString().Split('\t')[0], fileDialog.FileNames);
                }
                else if (infoBox.SelectedItem.ToString().Contains("愿意共享:"))
                {
                    SubmitInfo sunInfo = new SubmitInfo();
                    sunInfo.ip = infoBox.SelectedItem.ToString().Split('\t')[0];
                    String name = infoBox.SelectedItem.ToString().Split('\t')[1];
                    // The second field is "愿意共享: " plus the path, six characters of prefix, so
                    // "愿意共享: D:\a.txt" gives D:\a.txt.
                    sunInfo.msg = "DownloadFile/" + name.Substring(6, name.Length - 6) + '/';
                    sunInfo.value = 1;
                    sunInfo.isFolder = false;
                    Thread connect = new Thread(rnsClient.BeginConnect);
                    connect.IsBackground = true;
                    connect.Start(sunInfo);
                }
            }
            catch { }
        }

        public void 闪电_ReceiveCanShareInfo(Object sender, EventArgs e) //处理请求文件监听信息
        {
            try
            {
                string[] msgInfo = (string[])sender;
                // Stored as address, tab, "愿意共享: " and the offered name, the layout that
                // infoBox_MouseDoubleClick takes apart.
                infoBox.Invoke((MethodInvoker)delegate { infoBox.Items.Add(msgInfo[1] + '\t' + "愿意共享: " + msgInfo[2]); });
            }
            catch { }
        }
        #endregion
        #region 清空响应事件
        private void 清除消息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Clears only the list in the lower right panel; infoBox is cleared by its own
                // menu item.
                fileInfo.Items.Clear();
            }
            catch { }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                infoBox.Items.Clear();
            }
            catch { }
        }//清空请求文件共享监听
        #endregion
        #region 帮助菜单响应
        private void 主题ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The help page is opened by a relative path, so it is found from the working
                // directory; a failure is ignored.
                Help.ShowHelp(this, "闪电局域网文件共享帮助文档.htm");
            }
            catch { }
        }
        #endregion
        #region 硬件配置
        private void province_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Each line is "a/b/key": the key is listed and "a/b" is kept as its value for
                // LanIsOnline. A line with fewer fields, or a key that is already there, is passed
                // over, and the rest of the file is still loaded.
                StreamReader sr = new StreamReader("IP分布\\" + province.SelectedItem.ToString() + ".txt");
                // The file is opened before the lists are cleared, so a province with no file
                // keeps the previous list.
                IPArea.Items.Clear();
                wlanUserTable.Clear();
                while (!sr.EndOfStream)
                {
                    string message = sr.ReadLine();
                    string[] start = message.Split('/');
                    try
                    {
                        // The table is filled first, so a duplicate key throws before the name
                        // could be listed twice.
                        wlanUserTable.Add(start[2],start[0]+'/'+start[1]);
                        IPArea.Items.Add(start[2]);
                    }
                    catch { }
                }
                sr.Close();
            }
            catch { }
        }

        private void IPSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // An item must be selected; with none, SelectedItem is null and the click ends in
                // the catch.
                if (IPArea.SelectedItem.ToString() != "" && wlanUserTable.ContainsKey(IPArea.SelectedItem.ToString()))
                {
                    Thread lanOnline = new Thread(rnsClient.GetLanUserSearch().LanIsOnline);
                    lanOnline.IsBackground = true;
                    // LanIsOnline runs on a background thread at lower priority, so the window
                    // keeps responding while it works.
                    lanOnline.Priority = ThreadPriority.BelowNormal;
                    lanOnline.Start(wlanUserTable[IPArea.SelectedItem.ToString()].ToString());
                }
            }
            catch { }
        }

        private void 添加局域ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                 ProcessStartInfo processStartInfo = new ProcessStartInfo();
                 // Started by relative name from the working directory; a failure to start is
                 // ignored.
                 processStartInfo.FileName = "IP收集器.exe";
                 Process process = new Process();
                 process.StartInfo = processStartInfo;
                 process.Start();
            }
            catch { }
        }
        #endregion
        #endregion
        #endregion
    }
}

/*
 * Drives one running 闪电 window end to end, with the program acting as its own peer on 127.0.0.1.
 * The fixture writes a share root with known files: small text files, 300 tunes, random binaries
 * of chosen sizes and a nested dir. It saves that root in the profile file, starts the window, and
 * waits until FileServer.exe has indexed the root and the start scan has finished. Tests reach
 * handlers and private fields by reflection on the UI thread and compare downloads byte for byte.
 * All tests share this one process, its ports and its open tabs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FileShare;
using LanUserOnlineSearch;
using Microsoft.Win32;
using NUnit.Framework;

namespace SNShare.Tests.Running
{
    // One start of the program with a saved root, used as its own peer on 127.0.0.1, as
    // HOST.md describes. Downloads land in the same share root, so a name there becomes name(0).ext.
    [TestFixture]
    public class ProgramTest
    {
        /// <summary>
        /// The per-user Run key. The fixture removes any FileServer value from it, so a later check
        /// can prove this start added none.
        /// </summary>
        private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        /// <summary>
        /// Contents written by the fixture, kept to compare each downloaded copy byte for byte.
        /// </summary>
        private byte[] big, mib, twice, x, y;

        [TestFixtureSetUp]
        public void StartTheProgram()
        {
            Driver.MakeRoot();
            string r = Driver.RootSlash;
            File.WriteAllText(Path.Combine(r, "a.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(r, "sub"));
            File.WriteAllText(Path.Combine(r, "sub/b.txt"), "inner");
            foreach (string name in new string[] { "song one.mp3", "song two.txt", "other.doc", "c.txt", "d.txt" })
                File.WriteAllText(Path.Combine(r, name), name);
            Directory.CreateDirectory(Path.Combine(r, "tunes"));
            for (int i = 1; i <= 300; i++)
                File.WriteAllText(Path.Combine(r, "tunes/tune " + i.ToString("000") + ".mp3"), "");
            // Sizes chosen for transfer edges: 3,000,000 bytes spans many reads, 1,048,576 is
            // exactly one MiB, and 70,000 is fetched twice. The Random seed is the length, so each
            // file's bytes are repeatable.
            big = Driver.Bytes("big.bin", 3000000);
            mib = Driver.Bytes("mib.bin", 1048576);
            twice = Driver.Bytes("twice.bin", 70000);
            Directory.CreateDirectory(Path.Combine(r, "dir/deep"));
            x = Driver.Bytes("dir/x.bin", 1500000);
            y = Driver.Bytes("dir/deep/y.bin", 10);
            Directory.CreateDirectory("profile");
            // The saved root in the form the program reads. Because it exists, this start must not
            // ask for the root.
            File.WriteAllText(Path.Combine("profile", "shandiansharefolderroot.dll"), "shandianlanresoucesshareofrootsharefolderis/" + Driver.Root + "/don'tchangeit\r\n");
            // A first line other than AUTORUN, so this start must leave auto-run alone.
            File.WriteAllText("shandianrundsadfsaf.dll", "Hellofdsafdsfds\r\n");
            Registry.CurrentUser.CreateSubKey(RunKey).DeleteValue("FileServer", false);
            Driver.Start();
            // FileServer.exe answers once it has indexed the root.
            LanUserSearch search = Client().GetLanUserSearch();
            string listing = "";
            LanUserSearch.FileInfoEventHander content = delegate(object sender, EventArgs e) { listing = (string)sender; };
            search.GetContentEvent += content;
            Driver.WaitFor(delegate { search.RequestFolderContent(Driver.Root, 900); Thread.Sleep(400); return listing.Contains("~dir/"); }, 30, "FileServer.exe");
            search.GetContentEvent -= content;
            // The start scan sends to every address of 127.0.0.0/16, all of them this machine
            // here: the tests begin once that flood is over, so that no datagram of theirs is lost.
            Driver.WaitFor(delegate { return Driver.Get(search, "updateThread") != null; }, 10, "the start scan");
            // updateThread is null until the scan starts, hence the WaitFor first. Join then
            // allows up to 90 s for the scan to end.
            Assert.IsTrue(((Thread)Driver.Get(search, "updateThread")).Join(90000), "the start scan ends");
        }

        /// <summary>
        /// The window's client object, read from its private field on the UI thread.
        /// </summary>
        private static RNSClient Client()
        {
            return Driver.Get<RNSClient>("rnsClient");
        }

        private static List<UserTable> Tabs()
        {
            // Copies the tab list on the UI thread, so the caller can go through it while the
            // window adds or removes tabs.
            return Driver.UI(delegate { return new List<UserTable>((List<UserTable>)Driver.Get(Driver.Form, "fileExploreList")); });
        }

        private static string[] Texts(ListView view)
        {
            return Driver.UI(delegate
            {
                // Item texts are read on the UI thread, as a ListView may only be touched there
                // with the cross-thread check on.
                string[] texts = new string[view.Items.Count];
                for (int i = 0; i < texts.Length; i++)
                    texts[i] = view.Items[i].Text;
                return texts;
            });
        }

        /// <summary>
        /// True only when every prefix starts some item text. File rows carry name? while folders
        /// do not, so a.txt? matches the file and sub the folder.
        /// </summary>
        private static bool Shows(ListView view, params string[] starts)
        {
            foreach (string start in starts)
                if (Array.Find(Texts(view), delegate(string t) { return t.StartsWith(start); }) == null)
                    return false;
            return true;
        }

        private static void Click(ListView view, string start, MouseButtons button, string handler)
        {
            // Waits until hit-testing 3 px inside the item's bounds returns the item itself,
            // meaning it has been laid out. Then the handler gets that point with a click count of
            // 2.
            Point p = Point.Empty;
            Driver.WaitFor(delegate
            {
                foreach (ListViewItem item in view.Items)
                    if (item.Text.StartsWith(start))
                    {
                        p = new Point(item.Bounds.X + 3, item.Bounds.Y + 3);
                        return view.GetItemAt(p.X, p.Y) == item;
                    }
                return false;
            }, 10, start + " in its place");
            Driver.Call(handler, view, new MouseEventArgs(button, 2, p.X, p.Y, 0));
        }

        // Paints the window again and again, as a mouse moving over it does.
        private static System.Windows.Forms.Timer KeepPainting()
        {
            return Driver.UI(delegate
            {
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                // A 1 ms interval makes the UI thread repaint as often as it can, so refills of a
                // list race with painting.
                t.Interval = 1;
                t.Tick += delegate { Driver.Form.Refresh(); };
                t.Start();
                return t;
            });
        }

        private static ListView Connect()
        {
            // The count taken before the click is the index of the new tab, which is returned once
            // it shows the root listing of 127.0.0.1.
            int before = Tabs().Count;
            Driver.UI(delegate { ((TextBox)Driver.Get(Driver.Form, "IPTextBox")).Text = "127.0.0.1"; return 0; });
            Driver.Call("connectButton_Click", null, EventArgs.Empty);
            Driver.WaitFor(delegate { return Tabs().Count == before + 1; }, 20, "a new tab");
            ListView view = Tabs()[before].listView;
            Driver.WaitFor(delegate { return Shows(view, "a.txt?", "sub"); }, 20, "the root listing");
            return view;
        }

        private static void WaitForOnline(int group)
        {
            // Group 0 takes users found by the start scan and group 1 those of a scanned area, as
            // the tests below use them.
            TreeView users = Driver.Get<TreeView>("usersView");
            Driver.WaitFor(delegate
            {
                foreach (TreeNode node in users.Nodes[group].Nodes)
                    if (node.Text == "127.0.0.1")
                        return true;
                return false;
            }, 30, "127.0.0.1 in group " + group);
        }

        private static void Download(string name)
        {
            SubmitInfo info = new SubmitInfo();
            info.ip = "127.0.0.1";
            // The request message is DownloadFile/, the backslash path of the file in the root,
            // and a closing '/'.
            info.msg = "DownloadFile/" + Driver.Root + '\\' + name + '/';
            info.value = 1;
            Client().BeginConnect(info);
        }

        // A connection that its peer has closed is not read again and again.
        private static void AssertNothingSpins()
        {
            // Waits 1 s for transfers to settle, then allows less than 1 s of CPU over the next 2
            // s.
            Thread.Sleep(1000);
            System.Diagnostics.Process self = System.Diagnostics.Process.GetCurrentProcess();
            TimeSpan before = self.TotalProcessorTime;
            Thread.Sleep(2000);
            self.Refresh();
            Assert.Less((self.TotalProcessorTime - before).TotalSeconds, 1.0);
        }

        /// <summary>
        /// A start with a saved root opens no SetRootFolder, uses the saved root, starts
        /// FileServer.exe with it and writes no Run value.
        /// </summary>
        [Test]
        public void ALaterStartReadsTheSavedRootWithoutAskingAndLeavesAutoRunAlone()
        {
            foreach (Form f in Application.OpenForms)
                Assert.IsNotInstanceOf(typeof(SetRootFolder), f);
            Assert.AreEqual(Driver.Root, Driver.Get<string>("initPath"));
            Driver.WaitFor(delegate { return Driver.CommandLines("FileServer.exe").Count == 1; }, 10, "FileServer.exe");
            // In CommandLines the NUL separators of /proc cmdline become spaces, so the root as
            // the last argument appears between spaces.
            StringAssert.EndsWith(" " + Driver.Root + " ", (string)Driver.CommandLines("FileServer.exe")[0]);
            Assert.IsNull(Registry.CurrentUser.OpenSubKey(RunKey).GetValue("FileServer"));
        }

        [Test]
        public void TheStartScanAddsThisMachineUnderTheOnlineUsers()
        {
            WaitForOnline(0);
            // The first online user has an action node and then this machine's host name as
            // children.
            TreeNode user = Driver.UI(delegate { return Driver.Get<TreeView>("usersView").Nodes[0].Nodes[0]; });
            Assert.AreEqual("传递资源给我", user.Nodes[0].Text);
            Assert.AreEqual(System.Net.Dns.GetHostName(), user.Nodes[1].Text);
        }

        [Test]
        public void AnAreaOfTheChosenProvinceIsScannedAndItsUsersListed()
        {
            // Each area line is start/end/name. Choosing province 0 (高校) fills the area box with
            // the names of that province's file, here one.
            Directory.CreateDirectory("IP分布");
            File.WriteAllText(Path.Combine("IP分布", "高校.txt"), "127.0.0.1/127.0.0.1/本机\r\n");
            ComboBox area = Driver.Get<ComboBox>("IPArea");
            Driver.UI(delegate { Driver.Get<ComboBox>("province").SelectedIndex = 0; return 0; });
            Assert.AreEqual("1 本机", Driver.UI(delegate { return area.Items.Count + " " + area.Items[0]; }));
            Driver.UI(delegate { area.SelectedIndex = 0; return 0; });
            Driver.Call("IPSearch_Click", null, EventArgs.Empty);
            WaitForOnline(1);
        }

        /// <summary>
        /// The menu only launches the separate collector program; exactly one process must be
        /// running it.
        /// </summary>
        [Test]
        public void AddAreaStartsTheCollector()
        {
            Driver.Call("添加局域ToolStripMenuItem_Click", null, EventArgs.Empty);
            Driver.WaitFor(delegate { return Driver.CommandLines("IP收集器.exe").Count == 1; }, 10, "IP收集器.exe");
        }

        [Test]
        public void BrowseOpensAFolderGoesUpSwitchesAndClosesTabs()
        {
            ListView view = Connect();
            // The shown tab is refilled at each step, while the window paints it.
            System.Windows.Forms.Timer paint = KeepPainting();
            // Ten round trips into tunes and back. Each refills the shown list while the timer
            // repaints it, so refills and painting must not collide. The go-up row appears only
            // below the root.
            for (int i = 0; i < 10; i++)
            {
                Click(view, "tunes", MouseButtons.Left, "FileExplore_MouseDoubleClick");
                Driver.WaitFor(delegate { return Shows(view, "转到上一级目录", "tune 001.mp3?", "tune 300.mp3?"); }, 20, "the subfolder");
                Click(view, "转到上一级目录", MouseButtons.Left, "FileExplore_MouseDoubleClick");
                Driver.WaitFor(delegate { return Shows(view, "a.txt?", "sub") && !Shows(view, "转到上一级目录"); }, 20, "the root again");
            }
            Driver.UI(delegate { paint.Dispose(); return 0; });

            // From the eighth tab on, the buttons share the strip evenly; the eighth is shown.
            while (Tabs().Count < 8)
                Connect();
            List<UserTable> tabs = Tabs();
            Panel panel = Driver.Get<Panel>("filePanel");
            Assert.AreSame(tabs[7].listView, Driver.UI(delegate { return panel.Controls[0]; }));
            // The eighth button's left edge is 92 × 7 = 644.
            Assert.AreEqual(new Rectangle(92 * 7, 0, 92, 21), Driver.UI(delegate { return tabs[7].button.Bounds; }));

            // Closing the shown tab shows the newest remaining one, and browsing goes on there.
            Driver.Call("button_MouseDown", tabs[7].button.button, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            // A right button-down on a tab's button closes that tab, so after closing tab 7, tab 6
            // fills the panel and browsing goes on there.
            Assert.AreSame(tabs[6].listView, Driver.UI(delegate { return panel.Controls[0]; }));
            Click(tabs[6].listView, "tunes", MouseButtons.Left, "FileExplore_MouseDoubleClick");
            Driver.WaitFor(delegate { return Shows(tabs[6].listView, "tune 001.mp3?"); }, 20, "the subfolder in the tab shown now");

            // A tab's button shows it again; closing the tabs behind it leaves it shown.
            int first = tabs.FindIndex(delegate(UserTable t) { return t.listView == view; });
            // Shows the first connected tab again, then closes from the last down to first+1, so
            // the indices of the tabs still to close do not shift.
            Driver.Call("button_Click", tabs[first].button.button, EventArgs.Empty);
            for (int i = 6; i > first; i--)
                Driver.Call("button_MouseDown", tabs[i].button.button, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            // Only tabs 0 to first remain, and the reshown tab is still the one in the panel.
            Assert.AreEqual(first + 1, Tabs().Count);
            Assert.AreSame(view, Driver.UI(delegate { return panel.Controls[0]; }));
        }

        [Test]
        public void DoubleClickingAFileDownloadsItWhole()
        {
            ListView view = Connect();
            // The copy lands beside its source in the same root, so big.bin arrives as big(0).bin.
            Click(view, "big.bin", MouseButtons.Left, "FileExplore_MouseDoubleClick");
            Driver.WaitForFile("big(0).bin", big);
            ListBox messages = Driver.Get<ListBox>("fileInfo");
            // Both the start and the end of the download are reported in the message list.
            Driver.WaitFor(delegate { return messages.Items.Contains("开始下载文件:big.bin") && messages.Items.Contains("big.bin下载完毕!"); }, 10, "the messages");
        }

        [Test]
        public void AFileOfExactlyOneMiBAndAFileDownloadedTwiceArriveWholeAndALockedFileIsGivenUp()
        {
            Download("mib.bin");
            Driver.WaitForFile("mib(0).bin", mib);
            // twice.bin is fetched two times: the second copy takes the next free number,
            // twice(1).bin.
            Download("twice.bin");
            Driver.WaitForFile("twice(0).bin", twice);
            Download("twice.bin");
            Driver.WaitForFile("twice(1).bin", twice);
            // None of those finished connections may keep a thread busy afterwards.
            AssertNothingSpins();

            // A file that the server cannot open is tried for a while, then its connection is closed.
            string locked = Path.Combine(Driver.RootSlash, "locked.txt");
            File.WriteAllText(locked, "locked");
            // The file is held open with FileShare.None, so the server cannot open it.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, System.IO.FileShare.None))
            using (TcpClient peer = new TcpClient("127.0.0.1", 6197))
            {
                NetworkStream stream = peer.GetStream();
                // The loop ends when the server closes the connection. If it does not within 20 s,
                // Read throws and the test fails.
                stream.ReadTimeout = 20000;
                byte[] request = Encoding.UTF8.GetBytes("DownloadFile/" + Driver.Root + "\\locked.txt/");
                stream.Write(request, 0, request.Length);
                string answers = "";
                byte[] b = new byte[4096];
                for (int n; (n = stream.Read(b, 0, b.Length)) > 0; )
                    answers += Encoding.UTF8.GetString(b, 0, n);
                // The server first announces the file with its size, 6 bytes for locked, before it
                // gives up.
                StringAssert.Contains("WillSendFile/" + Driver.Root + "\\locked.txt/6/", answers);
            }
        }

        [Test]
        public void DownloadOnAFolderRecreatesItsTree()
        {
            ListView view = Connect();
            // A right-click on dir selects it, and the download menu item fetches the whole tree.
            // Each file is renamed name(0).ext inside its own subfolder.
            Click(view, "dir", MouseButtons.Right, "fileExplore_MouseDown");
            Driver.Call("downloadToolStripMenuItem_Click", null, EventArgs.Empty);
            Driver.WaitForFile("dir/x(0).bin", x);
            Driver.WaitForFile("dir/deep/y(0).bin", y);
            Assert.Contains("y(0).bin下载完毕!", Driver.Get<ListBox>("fileInfo").Items);
            AssertNothingSpins();
        }

        [Test]
        public void ASearchListsTheMatchesOfOnlineUsersAndDownloadsOne()
        {
            WaitForOnline(0);
            int before = Tabs().Count;
            ComboBox word = Driver.Get<ComboBox>("comboBox3");
            // The placeholder text of the box counts as no search word, so no tab may open.
            Driver.UI(delegate { word.Text = "欢迎使用闪电搜索..."; return 0; });
            Driver.Call("searchButton_Click", null, EventArgs.Empty);
            Assert.AreEqual(before, Tabs().Count, "a placeholder is no search word");
            Driver.UI(delegate { word.Text = "song"; return 0; });
            Driver.Call("searchButton_Click", null, EventArgs.Empty);
            ListView view = Tabs()[before].listView;
            // A result row is the address, five spaces and the backslash path of the file.
            Driver.WaitFor(delegate { return Shows(view, "127.0.0.1     " + Driver.Root + "\\song one.mp3", "127.0.0.1     " + Driver.Root + "\\song two.txt"); }, 20, "the results");
            // Every row must contain \song, so other.doc and the tunes are not listed.
            foreach (string t in Texts(view))
                StringAssert.Contains("\\song ", t);
            Click(view, "127.0.0.1     " + Driver.Root + "\\song one.mp3", MouseButtons.Left, "FileExplore_MouseDoubleClick");
            Driver.WaitForFile("song one(0).mp3", System.Text.Encoding.UTF8.GetBytes("song one.mp3"));

            // 300 results fill the shown tab at once, while the window paints it.
            System.Windows.Forms.Timer paint = KeepPainting();
            Driver.UI(delegate { word.Text = "tune"; return 0; });
            Driver.Call("searchButton_Click", null, EventArgs.Empty);
            // The expected rows for tune 001 to 300, with three-digit numbers as the fixture wrote
            // them.
            string[] tunes = new string[300];
            for (int i = 0; i < tunes.Length; i++)
                tunes[i] = "127.0.0.1     " + Driver.Root + "\\tunes\\tune " + (i + 1).ToString("000") + ".mp3";
            ListView many = Tabs()[before + 1].listView;
            Driver.WaitFor(delegate { return Shows(many, tunes); }, 20, "the 300 results");
            // Painting continues a second after all rows arrive before the timer stops.
            Thread.Sleep(1000);
            Driver.UI(delegate { paint.Dispose(); return 0; });

            // Closing the shown search tab removes it and shows the newest remaining tab.
            Driver.Call("button_MouseDown", Tabs()[before + 1].button.button, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            // Closing the shown search tab leaves one tab fewer, and the earlier song results tab
            // is shown.
            Assert.AreEqual(before + 1, Tabs().Count);
            Assert.AreSame(view, Driver.UI(delegate { return Driver.Get<Panel>("filePanel").Controls[0]; }));
        }

        [Test]
        public void ARequestIsListedAndTheFileOfferedInAnswerDownloads()
        {
            WaitForOnline(0);
            ListBox info = Driver.Get<ListBox>("infoBox");
            // A typed request is listed in infoBox as address, tab and 请求资源:word.
            Driver.UI(delegate { Driver.Get<TextBox>("sendText").Text = "歌曲"; return 0; });
            Driver.Call("sendButton_Click", null, EventArgs.Empty);
            Driver.WaitFor(delegate { return info.Items.Contains("127.0.0.1\t请求资源:歌曲"); }, 10, "the request");
            // The offer is sent with the file's slash path. The listed offer must show it in
            // backslash form under the root.
            Client().GetLanUserSearch().SendCanShareFiles("127.0.0.1", new string[] { Path.Combine(Driver.RootSlash, "c.txt") });
            string offer = "127.0.0.1\t愿意共享: " + Driver.Root + "\\c.txt";
            Driver.WaitFor(delegate { return info.Items.Contains(offer); }, 10, "the offer");
            Driver.UI(delegate { info.SelectedItem = offer; return 0; });
            // Double-clicking the selected offer downloads it as c(0).txt.
            Driver.Call("infoBox_MouseDoubleClick", info, null);
            Driver.WaitForFile("c(0).txt", System.Text.Encoding.UTF8.GetBytes("c.txt"));
        }

        [Test]
        public void ASentFileIsConfirmedAndDownloaded()
        {
            // Mono's modal box, shown on the listener's thread, enables and disables the main
            // window from there; the cross-thread check is off while it is open.
            Control.CheckForIllegalCrossThreadCalls = false;
            try
            {
                // A peer's offer to send d.txt raises a confirmation box titled 信息传递提示. Accepting
                // it must start the download.
                Client().GetLanUserSearch().CanInceptProtocol("127.0.0.1", "CanIncept/127.0.0.1/0/" + Driver.Root + "\\d.txt/");
                Form box = null;
                Driver.WaitFor(delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Text == "信息传递提示")
                            box = f;
                    return box != null;
                }, 10, "the confirmation");
                // The button is clicked on the box's own thread. Its text is Yes or 是, depending
                // on the UI language.
                box.Invoke((MethodInvoker)delegate
                {
                    foreach (Control c in box.Controls)
                        if (c is Button && (c.Text == "Yes" || c.Text == "是"))
                            ((Button)c).PerformClick();
                });
                Driver.WaitForFile("d(0).txt", System.Text.Encoding.UTF8.GetBytes("d.txt"));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = true;
            }
        }

        [Test]
        public void HelpHandsTheHelpPageToTheViewer()
        {
            string viewer = Path.Combine(Path.GetDirectoryName(Driver.RootSlash), "viewer.sh");
            // A script that writes its arguments to viewer.sh.out. The variable set below points
            // the help menu at it.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Driver.Call("主题ToolStripMenuItem_Click", null, EventArgs.Empty);
            Driver.WaitFor(delegate { return File.Exists(viewer + ".out"); }, 10, "the viewer");
            StringAssert.Contains("闪电局域网文件共享帮助文档.htm", File.ReadAllText(viewer + ".out"));
            // The help page must also exist in the working folder.
            Assert.IsTrue(File.Exists("闪电局域网文件共享帮助文档.htm"));
        }

        [Test]
        public void TheTrayIconAnimatesAndTheMessageListsClear()
        {
            // ico is the tray animation frame; it must change within 5 s.
            int ico = Driver.Get<int>("ico");
            Driver.WaitFor(delegate { return Driver.Get<int>("ico") != ico; }, 5, "the next frame");
            ListBox messages = Driver.Get<ListBox>("fileInfo"), info = Driver.Get<ListBox>("infoBox");
            Driver.UI(delegate { messages.Items.Add("m"); info.Items.Add("i"); return 0; });
            // Each of the two menu items clears one list; together they leave both empty.
            Driver.Call("清除消息ToolStripMenuItem_Click", null, EventArgs.Empty);
            Driver.Call("toolStripMenuItem1_Click", null, EventArgs.Empty);
            Assert.AreEqual(0, messages.Items.Count + info.Items.Count);
        }

        [Test]
        public void FileServerListsFoldersAnswersSearchesAndChangesItsRoot()
        {
            LanUserSearch search = Client().GetLanUserSearch();
            List<string> answers = new List<string>();
            LanUserSearch.FileInfoEventHander content = delegate(object sender, EventArgs e) { lock (answers) answers.Add((string)sender); };
            LanUserSearch.FileInfoEventHander files = delegate(object sender, EventArgs e) { lock (answers) answers.Add(string.Join("/", (string[])sender)); };
            search.GetContentEvent += content;
            search.ReceiveMatchFilesInfo += files;
            // A second folder holding one file, used as the new root and converted to backslash
            // form below.
            string other = Path.Combine(Path.GetDirectoryName(Driver.RootSlash), "other");
            Directory.CreateDirectory(other);
            File.WriteAllText(Path.Combine(other, "o.txt"), "o");
            other = other.Replace('/', '\\');
            try
            {
                // A change of root sent from another address is dropped: the next listing still
                // comes from the share root.
                System.Diagnostics.Process.Start("ip", "addr add 192.0.2.1/32 dev lo").WaitForExit();
                using (UdpClient stranger = new UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse("192.0.2.1"), 0)))
                {
                    byte[] change = Encoding.UTF8.GetBytes("ChangInitPath/" + other + "/");
                    stranger.Send(change, change.Length, "127.0.0.1", 6207);
                }
                Thread.Sleep(500);
                search.RequestFolderContent(Driver.Root + "\\sub", 901);
                search.ResourseSearch(new string[] { "SearchFile", "127.0.0.1", "song", "9901" });
                // Two answers are awaited: the sub listing with request number 901, and the file
                // search answer with ID 9901.
                Driver.WaitFor(delegate { lock (answers) return answers.Count == 2; }, 10, "the answers");
                // A listing reads FolderContent/number/root/folder/ followed by the entries.
                CollectionAssert.Contains(answers, "FolderContent/901/" + Driver.Root + "/" + Driver.Root + "\\sub/b.txt?0.00MB/");
                string found = answers.Find(delegate(string a) { return a.StartsWith("IHaveFiles/127.0.0.1/song/9901/"); });
                StringAssert.Contains("/" + Driver.Root + "\\song one.mp3/", found);
                StringAssert.Contains("/" + Driver.Root + "\\song two.txt/", found);

                answers.Clear();
                // The same change sent through the client is accepted. The test waits until the
                // client's own initPath shows it, then lists the new root.
                search.ChangeInitPath(other);
                Driver.WaitFor(delegate { return (string)Driver.Get(search, "initPath") == other; }, 10, "HasChangeInitPath");
                Thread.Sleep(500);
                search.RequestFolderContent(other, 902);
                Driver.WaitFor(delegate { lock (answers) return answers.Count == 1; }, 10, "the new root's listing");
                Assert.AreEqual("FolderContent/902/" + other + "/" + other + "/o.txt?0.00MB/", answers[0]);
            }
            finally
            {
                search.GetContentEvent -= content;
                search.ReceiveMatchFilesInfo -= files;
                // Restores the share root for the other tests and gives the change a second to
                // take effect.
                search.ChangeInitPath(Driver.Root);
                Thread.Sleep(1000);
            }
        }

        [Test]
        public void Rules_DownloadNamesParentFoldersTheShareBoundariesAndAddresses()
        {
            string a = Driver.Root + "\\a.txt";
            // SetFileName puts (n) before the last extension, with the first free n. So a.txt
            // gives a(0).txt, then a(1).txt once a(0).txt exists, and v.1.txt gives v.1(0).txt.
            Assert.AreEqual(Driver.Root + "\\a(0).txt", Client().SetFileName(a));
            File.WriteAllText(Path.Combine(Driver.RootSlash, "a(0).txt"), "");
            Assert.AreEqual(Driver.Root + "\\a(1).txt", Client().SetFileName(a));
            File.WriteAllText(Path.Combine(Driver.RootSlash, "v.1.txt"), "");
            Assert.AreEqual(Driver.Root + "\\v.1(0).txt", Client().SetFileName(Driver.Root + "\\v.1.txt"));
            // CreateFileName joins a relative path to the root and creates the folders that are
            // missing.
            Assert.AreEqual(Driver.Root + "\\new\\deeper\\f.txt", Client().CreateFileName("new\\deeper\\f.txt", true));
            Assert.IsTrue(Directory.Exists(Path.Combine(Driver.RootSlash, "new/deeper")));

            ServerInfo peer = new ServerInfo();
            // The parent of \r\s\t is \r\s. For D:\s the parent keeps its trailing backslash, D:\.
            Client().Parse("FolderInfo/\\r/\\r\\s\\t/", peer);
            Assert.AreEqual("\\r\\s", peer.ParentPath);
            Client().Parse("FolderInfo/D:\\/D:\\s/", peer);
            Assert.AreEqual("D:\\", peer.ParentPath);
            // A folder file whose name leads out of the own share root is not written.
            string outside = "escape-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The .. in this name leads to a sibling of the root, and that folder must not be
            // created.
            Client().Parse("WillSendFolderFile/\\s/\\s\\..\\" + outside + "\\f.txt/1/", peer);
            Assert.IsFalse(Directory.Exists(Path.Combine(Path.GetDirectoryName(Driver.RootSlash), outside)));

            // Four octets up to 255 pass; 256 in any octet fails.
            Assert.IsTrue(Client().GetLanUserSearch().IsIP("204.209.250.219"));
            Assert.IsFalse(Client().GetLanUserSearch().IsIP("10.0.256.1"));

            Server server = Driver.Get<Server>("server");
            System.Reflection.MethodInfo inside = typeof(Server).GetMethod("IsInsideShare", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Only paths below the root pass. A .. escape, a sibling whose name merely starts with
            // the root's, and an absolute path elsewhere are all rejected.
            Assert.IsTrue((bool)inside.Invoke(server, new object[] { Driver.Root + "\\sub\\b.txt" }));
            Assert.IsFalse((bool)inside.Invoke(server, new object[] { Driver.Root + "\\..\\other" }));
            Assert.IsFalse((bool)inside.Invoke(server, new object[] { Driver.Root + "x\\a.txt" }));
            Assert.IsFalse((bool)inside.Invoke(server, new object[] { "\\etc\\hostname" }));
        }
    }
}

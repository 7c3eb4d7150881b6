using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace SNShare.Tests.FirstStart
{
    // The first start, the exit and the auto-run: a start with no saved root and with the
    // AUTORUN marker. Runs in a process of its own: the program binds its ports once.
    [TestFixture]
    public class FirstStartTest
    {
        private static SetRootFolder Dialog()
        {
            foreach (Form f in Application.OpenForms)
                if (f is SetRootFolder && f.Visible)
                    return (SetRootFolder)f;
            return null;
        }

        [Test]
        public void FirstStartAsksForTheRootSavesItStartsFileServerRegistersAutoRunAndExits()
        {
            Driver.MakeRoot();
            File.WriteAllText("shandianrundsadfsaf.dll", "AUTORUN\r\n");
            RegistryKey run = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            run.DeleteValue("FileServer", false);
            Driver.Start();

            Driver.WaitFor(delegate { return Dialog() != null; }, 20, "the root dialog");
            SetRootFolder first = Driver.UI(delegate { return Dialog(); });
            Driver.UI(delegate { first.Close(); return 0; });
            Driver.WaitFor(delegate { return Dialog() != null && Dialog() != first; }, 10, "the dialog asking again");
            Driver.UI(delegate
            {
                ((TextBox)Driver.Get(Dialog(), "pathText")).Text = Driver.RootSlash;
                ((Button)Driver.Get(Dialog(), "okButton")).PerformClick();
                return 0;
            });

            Assert.AreEqual("shandianlanresoucesshareofrootsharefolderis/" + Driver.Root + "/don'tchangeit",
                File.ReadAllLines(Path.Combine("profile", "shandiansharefolderroot.dll"))[0]);
            Driver.WaitFor(delegate { return Driver.CommandLines("FileServer.exe").Count == 1; }, 10, "FileServer.exe");
            StringAssert.EndsWith(" " + Driver.Root + " ", (string)Driver.CommandLines("FileServer.exe")[0]);
            Assert.AreEqual(Path.GetFullPath("FileServer.exe"), Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue("FileServer"));
            Assert.AreNotEqual("AUTORUN", File.ReadAllLines("shandianrundsadfsaf.dll")[0]);

            // The window shows after 6.2 s; the start does not run a second time then.
            Driver.WaitFor(delegate { return !Driver.Get<System.Windows.Forms.Timer>("StartForm").Enabled; }, 10, "the window");
            Thread.Sleep(1000);
            Assert.AreEqual(1, Driver.CommandLines("FileServer.exe").Count);

            Driver.Call("exitToolStripMenuItem1_Click", null, EventArgs.Empty);
            for (int i = 0; i < 50 && !Driver.Form.IsDisposed; i++)
                Thread.Sleep(100);
            Assert.IsTrue(Driver.Form.IsDisposed, "the window is closed");
            Assert.IsTrue(((FileShare.Server)Driver.Get(Driver.Form, "server")).IsExit, "the server is closed");
            // A tray icon still shown at the close is left to Mono's finalizer, which keeps the process alive.
            Assert.IsFalse(((NotifyIcon)Driver.Get(Driver.Form, "notifyIcon1")).Visible, "the tray icon is hidden");
        }
    }
}

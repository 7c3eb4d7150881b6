using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace SNShare.Tests
{
    // Runs the main window as SNShare.exe does: in bin/, on a UI thread of its own, with the
    // share root in the code's backslash form. The handlers are reached as the window calls them.
    public static class Driver
    {
        public static 闪电 Form;
        public static string Root;      // "\tmp\...\share"
        public static string RootSlash; // "/tmp/.../share", as dialogs give it

        public static void MakeRoot()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            RootSlash = Path.Combine(Path.GetTempPath(), "snshare-" + Guid.NewGuid().ToString("N").Substring(0, 8), "share");
            Directory.CreateDirectory(RootSlash);
            Root = RootSlash.Replace('/', '\\');
            if (Directory.Exists("profile"))
                Directory.Delete("profile", true);
        }

        public static void Start()
        {
            // As under a debugger on .NET, a control touched from a thread other than its own throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            Thread ui = new Thread(delegate() { Form = new 闪电(); Application.Run(Form); });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            for (int i = 0; i < 300 && (Form == null || !Form.IsHandleCreated); i++)
                Thread.Sleep(100);
            Assert.IsTrue(Form != null && Form.IsHandleCreated, "the main window starts");
        }

        public static void WaitFor(Func<bool> done, int seconds, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!UI(done))
            {
                if (DateTime.Now > end)
                    Assert.Fail("timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        public static T UI<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public static object Get(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static T Get<T>(string name)
        {
            return UI(delegate { return (T)Get(Form, name); });
        }

        // Calls a handler of the main window on its UI thread, as a click does.
        public static void Call(string name, params object[] args)
        {
            MethodInfo m = typeof(闪电).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            UI(delegate { return m.Invoke(Form, args); });
        }

        // The command lines of the processes of this pid namespace that run the given file.
        public static ArrayList CommandLines(string file)
        {
            ArrayList lines = new ArrayList();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                try
                {
                    string line = File.ReadAllText(dir + "/cmdline").Replace('\0', ' ');
                    if (line.Contains(file))
                        lines.Add(line);
                }
                catch { }
            }
            return lines;
        }

        public static byte[] Bytes(string name, int length)
        {
            byte[] b = new byte[length];
            new Random(length).NextBytes(b);
            File.WriteAllBytes(Path.Combine(RootSlash, name), b);
            return b;
        }

        public static void WaitForFile(string name, byte[] content)
        {
            string path = Path.Combine(RootSlash, name);
            WaitFor(delegate { return File.Exists(path) && new FileInfo(path).Length == content.Length; }, 30, name);
            Thread.Sleep(300);
            CollectionAssert.AreEqual(content, File.ReadAllBytes(path), name);
        }
    }
}

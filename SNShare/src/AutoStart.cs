/*
 * Registers a file to run when the current user logs in. It writes to the per-user Run key, with
 * the file name without its extension as the value name.
 */
using System.IO;
using Microsoft.Win32;

namespace SNShare
{
    public class AutoStart
    {
        /// <summary>
        /// 把程序登记为当前用户登录时自动运行
        /// </summary>
        public static void ProcessAutoRun(string file)
        {
            RegistryKey run = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            run.SetValue(Path.GetFileNameWithoutExtension(file), Path.GetFullPath(file));
            run.Close();
        }
    }
}

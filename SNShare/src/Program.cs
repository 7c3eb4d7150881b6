/*
 * Entry point: enables visual styles and runs the 闪电 main window on this STA thread.
 */
using System;
using System.Windows.Forms;

namespace SNShare
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new 闪电());
        }
    }
}

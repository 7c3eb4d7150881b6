/*
 * Runs the FileServer window, passing it the first command-line argument when one is given.
 */
using System;
using System.Windows.Forms;

namespace FileServer
{
	public class Program
	{
		/// <summary>
		/// 以共享根目录为参数启动; 没有参数时读取保存的根目录
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length>0)
				Application.Run(new FileServer(args[0]));
			else
				Application.Run(new FileServer());
		}
	}
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using RNSDataStruct;

namespace ResourceSearchExample
{
    /// <summary>
    /// 示例: 在本机127.0.0.1上对自己检索。用法: ResourceSearchExample.exe 文件夹 关键词
    /// </summary>
    class Example
    {
        static void Main(string[] args)
        {
            // args[0] is the folder and args[1] the keyword; neither is checked, so fewer than two
            // arguments throws.
            ResourceSearch.ResourceSearch search = new ResourceSearch.ResourceSearch(args[0], IPAddress.Loopback);
            Thread receive = new Thread(search.Receive);
            receive.IsBackground = true;
            receive.Start();
            // The sleeps are fixed waits: an index or an answer that takes longer is simply
            // missed.
            Thread.Sleep(1000);   // 等待文件列表建立
            search.StartSearch(args[1], new List<string>(new string[] { "127.0.0.1" }));
            Thread.Sleep(2000);   // 等待检索回应
            List<ReceiveFilesInfo> list = search.GetFilesInfo();
            search.Sort(list);
            foreach (ReceiveFilesInfo info in list)
                Console.WriteLine(info.msg);
            search.SearchExit();
            search.udpClose();
            search.fileExit();
        }
    }
}

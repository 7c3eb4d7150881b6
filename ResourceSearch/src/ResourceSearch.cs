/*
 * Implements peer-to-peer file search over UDP on a shared port. StartSearch sends a
 * "Search;ip;name;id;" datagram to every listed address. Receive runs on its own thread and starts
 * a Parse thread for each incoming datagram. Parse sends Search messages to EnforceSearch, which
 * searches locally and replies with HaveFiles. It sends HaveFiles messages to EnforceHaveFiles,
 * which keeps only replies carrying the current SearchID and scores each file into the shared
 * result list. Callers read, sort and clear that list with GetFilesInfo, Sort and
 * InitFilesInfoList.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using RNSDataStruct;
using Search;


namespace ResourceSearch
{
    /// <summary>
    /// 用UDP协议协助提供在泛坚持本性网络上的资源检索的类
    /// </summary>
    public class ResourceSearch : Search.Search
    {
        private UdpClient sendClient;  // UDP发送用套接字
        private UdpClient udpClient;   // UDP接收用套接字
        private IPEndPoint iept;       // 通信IP地址及端口
        private IPAddress hostIP;      // 存放本机IP地址
        /// <summary>
        /// Set by StartSearch and read by ExpectationCalculate as the denominator of the match
        /// ratio, so replies are scored against the most recent search.
        /// </summary>
        private int searchLength; // 保存最新的搜索字符串长度
        /// <summary>
        /// One instance is filled in and added for every scored reply, always inside the lock on
        /// filesInfoList.
        /// </summary>
        private ReceiveFilesInfo receiveFilesInfo;   // 收集一组已搜索到的文件信息
        private List<ReceiveFilesInfo> filesInfoList;  // 收集所有已搜索到的文件信息
        /// <summary>
        /// Starts at 0, so the first search is numbered 1.
        /// </summary>
        private int SearchID; // 标识搜索是第几次的整数，用于接收HaveFile回馈消息时用，以避免误接收以前其它搜索导致的HaveFile消息。
        /// <summary>
        /// Both listening and replying use this port: replies go to port 6199 of the address named
        /// in the message, not to the datagram's source port.
        /// </summary>
        private int port = 6199;  // UDP通信用端口
        private int fileInfoMaxLength = 20;   // 检索结果中传来的文件名最长长度

        // 构造函数，参数：path为搜索检索用的路径集，ip为本机IP地址。
        public ResourceSearch(string path, IPAddress ip)
            : base(path)    // 传递相关参数给父类的构造函数，以给父类初始化
        {
            // Unbound, so outgoing datagrams leave from a system-chosen port while replies still
            // arrive on the listening socket.
            sendClient = new UdpClient(); // 创建数据发送用套接字。

            // 创建数据接收用套接字
            udpClient = new UdpClient(port);

            hostIP = ip;
            receiveFilesInfo = new ReceiveFilesInfo();
            filesInfoList = new List<ReceiveFilesInfo>();

            SearchID = 0;
        }

        // 析构函数
        ~ResourceSearch()
        {
        }

        /// <summary>
        /// Each socket is closed in its own try so that a failure closing one does not prevent
        /// closing the other; closing udpClient also makes a blocked Receive throw and end its
        /// loop.
        /// </summary>
        public void udpClose()
        {
            try
            {
                udpClient.Close();
            }
            catch
            {
            }
            try
            {
                sendClient.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 启动检索，向各IP发送搜索请求
        /// </summary>
        /// <param name="fileName">要搜索的文件名</param>
        /// <param name="IPList">存放IP地址的链表，该链表将来自网络拓扑发现功能</param>
        public void StartSearch(string fileName, List<string> IPList)
        {
            ++SearchID;   // 此次搜索编号加1

            // 格式化要发送的信息
            string msg = "Search;" + hostIP.ToString() + ";"
                          + fileName + ";"
                          + SearchID.ToString() + ";";

            // Kept in a field because HaveFiles replies arrive later on other threads and need
            // this length to score matches.
            searchLength = fileName.Length; // 保存目前搜索的文件名长度，计算期望值时要用

            for (int i = 0; i < IPList.Count; i++)
            {
                try
                {
                    // An address that fails to parse throws and is skipped, so the remaining
                    // addresses are still contacted.
                    iept = new IPEndPoint(IPAddress.Parse(IPList[i]), port);
                    Send(iept, msg);
                    sw.WriteLine("发送:" + msg);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// UDP接收函数，启动一个实例线程调用该函数接收其它节点的检索回应。
        /// </summary>
        public void Receive()
        {
            IPEndPoint iep = null;   // 存放对方IP和端口

            try
            {
                // Runs until udpClient.Receive throws, for example after udpClose; the catch below
                // then ends the method silently.
                while (true)
                {
                    byte[] inBytes = udpClient.Receive(ref iep);  // 接收数据

                    string inMsg = Encoding.UTF8.GetString(inBytes, 0, inBytes.Length); // 取出UDP信息

                    // Each datagram is parsed on a new thread so a slow local search does not
                    // block further receiving.
                    Thread ParseThread = new Thread(new ParameterizedThreadStart(Parse)); // 创建线程解析接收信息

                    ParseThread.Start(inMsg);  // 启动线程
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 发送信息至指定IP
        /// </summary>
        /// <param name="iep">指定IP</param>
        /// <param name="msg">发送消息</param>
        public void Send(IPEndPoint iep, string msg)
        {
            try
            {
                byte[] bytesSend = Encoding.UTF8.GetBytes(msg); // 将信息转换为应答格式
                sendClient.Send(bytesSend, bytesSend.Length, iep); // 发送回应消息
            }
            catch
            {
            }
        }

        /// <summary>
        /// 对所接收搜索信息分类处理
        /// </summary>
        /// <param name="obj">原始数据Object格式</param>
        public void Parse(object obj)
        {
            string msg = (string)obj;  // objec类型转换为string
            string[] protocol = msg.Split(';');  // 以分割方式分离数据

            // Any other message type is ignored.
            switch (protocol[0])  // 第一数据表示消息类型
            {
                case "Search":
                    // 如果是Search消息
                    EnforceSearch(protocol);
                    break;
                case "HaveFiles":
                    // 如果是应答查询消息
                    EnforceHaveFiles(protocol);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 处理一个Search消息
        /// </summary>
        /// <param name="protocol">解析后的消息数组</param>
        public void EnforceSearch(string[] protocol)
        {
            // A Search message needs at least type, sender IP, file name and search number.
            if (protocol == null || protocol.Length < 4)
                return;

            List<MatchFileInfo> matchFileInfoList;
            try
            {
                matchFileInfoList = SearchFile(protocol[2]); // 调用SearchFile在本机搜索
            }
            catch
            {
                return;
            }

            // 格式化应答消息
            string msg = "HaveFiles;" + hostIP.ToString() + ";"
                              + protocol[3] + ";";

            // Nothing is sent when there are no matches, so the requester hears only from nodes
            // that have files.
            if (matchFileInfoList.Count != 0)
            {
                for (int i = 0; i < matchFileInfoList.Count; i++)
                {
                    // Each match becomes "name,matchLength,contrastPercent;", which
                    // ExpectationCalculate later splits on commas.
                    msg += matchFileInfoList[i].fileName + ",";
                    msg += matchFileInfoList[i].matchingResult.matchLength.ToString() + ",";
                    msg += matchFileInfoList[i].matchingResult.contrastPercent.ToString() + ";";
                }

                try
                {
                    IPEndPoint iep = new IPEndPoint(IPAddress.Parse(protocol[1]), port); // 相应消息发往发出Search的节点
                    Send(iep, msg);    // 调用Send发送信息
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// 处理一个HaveFiles消息
        /// </summary>
        /// <param name="protocol">解析后的消息数组</param>
        public void EnforceHaveFiles(string[] protocol)
        {
            if (protocol == null || protocol.Length < 3)
                return;

            int receivedID;
            // A reply whose number is not numeric or belongs to an earlier search is dropped.
            if (int.TryParse(protocol[2], out receivedID) && receivedID == SearchID)   // 判断是否为本次搜索的应答
            {
                // For "HaveFiles;ip;7;a,3,0.5;b,2,0.1;" the split gives six items with an empty
                // last one, so i runs over 3 and 4 only.
                for (int i = 3; i < protocol.Length - 1; i++)
                    // 循环是因为protocol[]可能装载着多个满足本次Search的文件信息
                    // 文件信息从protocol[3]开始，最后一项为空
                {
                    try
                    {
                        // Each entry is scored separately, so a malformed entry is skipped without
                        // losing the others.
                        ExpectationCalculate(protocol[i], IPAddress.Parse(protocol[1])); // 计算有关文件的期望值
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 格式化前台显示数据
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="ips">源IP地址</param>
        /// <param name="count">期望值</param>
        /// <returns>格式化后的前台显示数据</returns>
        public string MsgFormat(string fileName, string[] ips, float count)
        {
            // Returns an empty or partly built string if formatting throws.
            string str = "";
            try
            {
                // Longer names are cut to 20 characters with one tab, and shorter ones are padded
                // to 20 with two tabs, so the columns line up.
                if (fileName.Length > fileInfoMaxLength)
                {
                    string filestr = fileName.Substring(0, fileInfoMaxLength);
                    str = filestr;
                    str += "\t";
                }
                else
                {
                    str = fileName;
                    for (int i = 0; i < fileInfoMaxLength - fileName.Length; i++)
                        str = str + ' ';
                    str += "\t\t";
                }

                for (int i = 0; i < 3 - ips[0].Length; i++)
                    str = str + ' ';
                str += ips[0] + '.';

                for (int i = 0; i < 3 - ips[1].Length; i++)
                    str = str + ' ';
                str += ips[1] + ".*.*\t期望值 :" + count.ToString();
            }
            catch
            {
            }
            return str;
        }
        /// <summary>
        /// 计算指定文件的期望值
        /// </summary>
        /// <param name="msg">包含字符串长度，以及文件名的字符串</param>
        /// <param name="IP">文件来源</param>
        public void ExpectationCalculate(string msg, IPAddress IP)
        {
            try
            {
                string[] expectationData = msg.Split(',');  // 分割文件数据 
                int matchLength = int.Parse(expectationData[1]);
                // For example, matchLength 4 against a search of 8 characters gives (4/8)*10 = 5,
                // and a contrastPercent of 0.75 makes the total 5.75.
                int featureExpectation = searchLength == 0 ? 0 : (int)(((float)matchLength / searchLength) * 10); // 特征期望，空的搜索字符串为0

                float expectation = featureExpectation + float.Parse(expectationData[2]);  // 总期望

                // 各回应在各自的线程中解析，共用的结果对象及集合在锁内填写
                lock (filesInfoList)
                {
                    // 封装得到的文件数据
                    receiveFilesInfo.file = expectationData[0];
                    receiveFilesInfo.IP = IP;
                    receiveFilesInfo.expectation = expectation;
                    // Only the last path segment, split on either slash, is used for display,
                    // while the full path stays in file.
                    string[] names = expectationData[0].Split('\\', '/');
                    string[] ips = IP.ToString().Split('.');
                    msg = MsgFormat(names[names.Length - 1], ips, expectation);  // 用于前台显示的信息

                    receiveFilesInfo.msg = msg;
                    filesInfoList.Add(receiveFilesInfo);  // 封装好的文件数据添加至集合
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 取得在指定时间内已经收集到的检索结果
        /// </summary>
        /// <returns>检索结果</returns>
        public List<ReceiveFilesInfo> GetFilesInfo()
        {
            // Returns the shared list itself rather than a copy; reply threads may still be adding
            // to it under a lock on that same list.
            return filesInfoList;
        }

        /// <summary>
        /// 清空已收集的检索结果
        /// </summary>
        public void InitFilesInfoList()
        {
            lock (filesInfoList)
            {
                filesInfoList.Clear();
            }
        }

        /// <summary>
        /// 按期望值从高到低对检索结果排序
        /// </summary>
        /// <param name="list">储存接收文件的列表，包含文件名，文件位置，期望</param>
        public void Sort(List<ReceiveFilesInfo> list)
        {
            int len = list.Count;
            int i, j;

            // A descending bubble sort in which pass i moves the i-th smallest value to the end.
            // For expectations 2, 9, 5, the first pass gives 9, 5, 2 and the later passes change
            // nothing.
            for (i = 1; i <= len; i++)
                for (j = 0; j < len - i; j++)
                    if (list[j].expectation < list[j + 1].expectation)
                    {
                        ReceiveFilesInfo temp = list[j];
                        list[j] = list[j + 1];
                        list[j + 1] = temp;
                    }
        }

        /// <summary>
        /// 关闭检索
        /// </summary>
        public void SearchExit()
        {
            try
            {
                // Stops the inherited filesUpdateTime thread; if that throws, isExit is still set.
                filesUpdateTime.Abort();
            }
            catch
            {
            }
            isExit = true;
        }
    }
}

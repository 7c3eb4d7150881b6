/*
 * Keeps a periodically rebuilt list of the files under a share folder and searches it for names
 * that resemble a query. The constructor starts a background thread that runs UpdateFiles, which
 * clears and refills filesPathList through the recursive UpdateFilesList every updateTimes
 * milliseconds. SearchFile locks the same list, runs Compare against each file name and collects
 * the visible matches. Compare stores its score in the shared matchingResult field, which
 * SearchFile reads straight after each successful call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RNSDataStruct;


namespace Search
{
    public class Search
    {
        //共享文件路径
        string mySharePath;
        MatchingResult matchingResult;
        //匹配文件列表
        List<MatchFileInfo> matchFiles;
        //匹配文件
        MatchFileInfo matchFileInfo;
        //共享文件列表
        List<FileStruct> filesPathList;
        //退出标识符
        public bool isExit;
        //一个文件目录
        FileStruct fileStruct;
        //测试使用的
        public StreamWriter sw;
        //更新文件列表时间
        int updateTimes = 1800000;
        /// <summary>
        /// A new value takes effect only once the current sleep ends.
        /// </summary>
        public int UpdateTimes
        {
            get { return updateTimes; }
            set { updateTimes = value; }
        }
        //文件列表更新线程
        public Thread filesUpdateTime;
        /// <summary>
        /// 更新文件列表
        /// </summary>
        public void UpdateFiles()
        {
            try
            {
                // isExit is checked only after each sleep, so setting it can take up to one full
                // interval to stop the loop.
                while (!isExit)
                {
                    // The list is cleared and refilled under its lock, so SearchFile never sees it
                    // half built. A share that cannot be read is tried again at the next scan.
                    lock (filesPathList)
                    {
                        filesPathList.Clear();
                        try
                        {
                            // mySharePath is read on each pass, so a path set through
                            // ChangeSharePath is used from the next scan.
                            UpdateFilesList(mySharePath);//更新文件列表
                        }
                        catch
                        {
                        }
                    }
                    System.Threading.Thread.Sleep(updateTimes);
                }
            }
            catch
            {
            }
        }

        public Search(string path)
        {
            isExit = false;
            
            mySharePath = path;
            fileStruct = new FileStruct();

            matchingResult = new MatchingResult();

            matchFiles = new List<MatchFileInfo>();
            matchFileInfo = new MatchFileInfo();
            filesPathList = new List<FileStruct>();
            sw = new StreamWriter(Path.Combine(Path.GetTempPath(), "test.txt"));
            // It is a background thread so it does not keep the process alive, and the first scan
            // starts at once.
            filesUpdateTime = new Thread(UpdateFiles);//文件更新线程
            filesUpdateTime.IsBackground = true;
            filesUpdateTime.Start();
        }
        public void fileExit()
        {
            sw.Close();
        }

        //比对
        public bool Compare(string msg, string file)
        {
            float off;
            int offset;
            string tmp = "";
            string f1 = "";
            float percent;
            try
            {
                // The substring must be at least 60% of msg, rounded up. For a 6-character query,
                // 3.6 becomes 4; for 5 characters, 3.0 stays 3.
                off = msg.Length * 0.6f;
                offset = (int)off;//匹配到60%及以上字符的数目全为匹配中
                if (offset != off)
                {
                    offset++;
                }
                // The longest pieces of msg are tried first, so the first hit is the longest one
                // found. An empty msg matches every file with length 0.
                for (int tmpi = msg.Length; tmpi >= offset; tmpi--)
                {
                    for (int i = 0; i <= msg.Length - tmpi && file.Length >= tmpi; i++)//文件名中匹配到60%及以上字符的移动
                    {
                        tmp = msg.Substring(i, tmpi);
                        for (int j = 0; j <= file.Length - tmp.Length; j++)//文件名中匹配到60%及以上字符的文件
                        {
                            f1 = file.Substring(j, tmp.Length);

                            if (String.Compare(tmp, f1, true) == 0)
                            {
                                matchingResult.matchLength = tmp.Length;
                                string[] temp = file.Split('\\');
                                string[] tempa = temp[temp.Length - 1].Split('.');
                                // The score divides the match length by the name length before its
                                // first dot. Querying "report" against "MyReport.doc" matches
                                // "Report" at index 2, giving 6 / 8 = 0.75.
                                percent = (float)tmp.Length / (float)tempa[0].Length;
                                matchingResult.contrastPercent = percent;

                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            return false;

        }

        /// <summary>
        /// 检索匹配的文件
        /// </summary>
        /// <param name="msg"></param>
        public List<MatchFileInfo> SearchFile(string msg)
        {
            // Holding the lock keeps a rescan from clearing the list mid-search, and it makes the
            // search wait while a scan runs.
            lock (filesPathList)
            {
                // The same list instance is returned on every call, so the next call clears what a
                // caller still holds.
                matchFiles.Clear();
                for (int i = 0; i < filesPathList.Count; i++)
                {
                    if (Compare(msg, filesPathList[i].fileName))
                    {
                        FileInfo temp = new FileInfo(filesPathList[i].path);//获取属性
                        // Hidden, system and encrypted files are left out even when their names
                        // match.
                        if (((temp.Attributes & FileAttributes.System) != FileAttributes.System)
                            && ((temp.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                            && ((temp.Attributes & FileAttributes.Encrypted) != FileAttributes.Encrypted))
                        {
                            matchFileInfo.fileName = filesPathList[i].path;//通过路径获取文件名
                            matchFileInfo.matchingResult = matchingResult;
                            matchFiles.Add(matchFileInfo);
                        }
                    }
                }
                return matchFiles;
            }
        }

        /// <summary>
        /// 更改文件共享路径
        /// </summary>
        /// <param name="path">文件共享路径</param>
        public void ChangeSharePath(string path)
        {
            mySharePath = path;
        }
        /// <summary>
        /// 更新文件列表
        /// </summary>
        /// <param name="path"></param>
        public void UpdateFilesList(string path)
        {
            string[] temp;
            // If the top folder cannot be listed, the exception reaches UpdateFiles and that scan
            // ends early.
            foreach (string s in Directory.GetFiles(path))
            {
                try
                {
                    // Splitting on both separators takes the last path segment as the name.
                    temp = s.Split('\\', '/');
                    fileStruct.fileName = temp[temp.Length - 1];
                    fileStruct.path = s;
                    filesPathList.Add(fileStruct);
                }
                catch
                { }//写入文件列表
            }
            foreach (string s1 in Directory.GetDirectories(path))
            {
                try
                {
                    FileAttributes attributes = File.GetAttributes(s1);
                    // Hidden and system folders are not searched. A folder that throws is skipped
                    // without stopping its siblings.
                    if (((attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        && ((attributes & FileAttributes.System) != FileAttributes.System))
                    { UpdateFilesList(s1); }//目录文件夹路径进行递归
                }
                catch
                { }
            }//查找子目录
        }
    }//end Search
}

/*
 * Value types passed between the local file list, the match step and the received search results.
 * As structs they are copied on assignment.
 */
using System.Net;

namespace RNSDataStruct
{
    // 一个共享文件: 文件名及完整路径
    public struct FileStruct
    {
        public string fileName;
        public string path;
    }

    // 一次比对的结果: 匹配长度及匹配占文件名的比例
    public struct MatchingResult
    {
        public int matchLength;
        public float contrastPercent;
    }

    // 本机一个匹配的文件
    public struct MatchFileInfo
    {
        public string fileName;
        public MatchingResult matchingResult;
    }

    // 收到的一个检索结果: 文件, 来源IP, 期望值及前台显示信息
    public struct ReceiveFilesInfo
    {
        public string file;
        public IPAddress IP;
        public float expectation;
        public string msg;
    }
}

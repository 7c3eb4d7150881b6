/*
 * Exercises the share index, the local file search and the loopback ranked search directly,
 * without the main window. Each test builds a folder under the temp directory with a random name.
 * The index test passes the root in the program's backslash form. The search tests poll, because
 * the file list is built on a background thread. Each search test shuts down its threads and
 * sockets in finally, so a failed assertion leaves no listener or rescan thread behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanFiles;
using NUnit.Framework;
using RNSDataStruct;

namespace SNShare.Tests.Running
{
    // A ranked search over loopback, and the rules of the share index (LanFiles) and of the ranked
    // search (ResourceSearch, Search).
    [TestFixture]
    public class IndexAndSearchTest
    {
        /// <summary>
        /// Creates a uniquely named temp folder with an empty sub folder. Each given name is
        /// written as a file whose content is the name itself, so a name like sub/b.txt lands
        /// inside sub.
        /// </summary>
        private static string Folder(params string[] names)
        {
            string folder = Path.Combine(Path.GetTempPath(), "snshare-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            foreach (string name in names)
                File.WriteAllText(Path.Combine(folder, name), name);
            return folder;
        }

        [Test]
        public void Index_WordsPhrasesAndFragmentsFindTheirFilesAndFolderKeysUseBackslashes()
        {
            // The root is handed over with backslashes, so the expected keys below are built as
            // root plus a backslash and the lower-cased name.
            string root = Folder("My Song.v2.mp3", "歌曲集合一.mp3", "sub/b.txt").Replace('/', '\\');
            FileInfoHash index = new FileInfoHash(root);
            index.HashStart();
            // Results come back lower-cased and end with '/'. A whole phrase gives exactly one
            // entry; a single word may give more, so only the start is checked.
            string song = root + "\\my song.v2.mp3/";
            Assert.AreEqual(song, index.GetFileInfoByKey("my song"));
            StringAssert.StartsWith(song, index.GetFileInfoByKey("song"));
            Assert.AreEqual(root + "\\歌曲集合一.mp3/", index.GetFileInfoByKey("曲集合"));
            // The test expects a two-character fragment and the dotted part v2 to find nothing,
            // while the three-character fragment 曲集合 does.
            Assert.AreEqual("", index.GetFileInfoByKey("歌曲"));
            Assert.AreEqual("", index.GetFileInfoByKey("v2"));
            // A folder listing gives name?size/ for each file, with the size in MB to two places,
            // and ~name/ for each subfolder.
            Assert.AreEqual("b.txt?0.00MB/", index.GetFolderInfo(root + "\\sub"));
            StringAssert.EndsWith("~sub/", index.GetFolderInfo(root));
        }

        [Test]
        public void Search_ASixtyPercentShareOfTheWordMatchesCaseIgnoredHiddenLeftOutWhileRescanning()
        {
            // Mono marks a name that starts with '.' hidden.
            string folder = Folder("xxabcdeyy.txt", "xxabcdyy.txt", "My SONG.mp3", ".song.mp3");
            // The hidden folder and the dot-named file both contain song, yet only My SONG.mp3 is
            // expected, so hidden entries must be skipped.
            Directory.CreateDirectory(Path.Combine(folder, ".box"));
            File.WriteAllText(Path.Combine(folder, ".box/song.mp3"), "");
            // 200 extra files make the rescan below slow enough for the searches to overlap it.
            for (int i = 0; i < 200; i++)
                File.WriteAllText(Path.Combine(folder, "tune " + i + ".mp3"), "");
            Search.Search search = new Search.Search(folder);
            try
            {
                List<MatchFileInfo> found = null;
                // The list is filled in the background, so the search is retried every 100 ms, for
                // up to 5 s, until it finds something.
                for (int i = 0; i < 50 && (found == null || found.Count == 0); i++, Thread.Sleep(100))
                    found = search.SearchFile("abcdefg");
                Assert.AreEqual(1, found.Count);
                StringAssert.EndsWith("xxabcdeyy.txt", found[0].fileName);
                // Worked case: abcdefg against xxabcdeyy shares the run abcde, length 5, which is
                // 5/9 of the 9-character name. It is 5/7 ≈ 0.71 of the word, above the sixty
                // percent in the test name. xxabcdyy shares only abcd, 4/7 ≈ 0.57, and is left
                // out.
                Assert.AreEqual(5, found[0].matchingResult.matchLength);
                Assert.AreEqual(5f / 9, found[0].matchingResult.contrastPercent, 1e-6);
                found = search.SearchFile("song");
                Assert.AreEqual(1, found.Count);
                // song against My SONG: 4 of its 7 characters, with case ignored.
                Assert.AreEqual(4f / 7, found[0].matchingResult.contrastPercent, 1e-6);

                // A search never sees the list half built by a rescan.
                search.UpdateTimes = 0;
                Thread rescan = new Thread(search.UpdateFiles);
                rescan.IsBackground = true;
                rescan.Start();
                // Each of the 50 searches run while the rescan goes on must see all 200 tunes,
                // never a partly built list.
                for (int i = 0; i < 50; i++)
                    Assert.AreEqual(200, search.SearchFile("tune").Count);
            }
            finally
            {
                // Runs even when an assertion fails, so the rescan thread and the file list of
                // this search do not outlive the test.
                search.isExit = true;
                search.filesUpdateTime.Abort();
                search.fileExit();
            }

            // A share that cannot be read does not end the rescans.
            search = new Search.Search(folder + "-missing");
            try
            {
                Thread.Sleep(500);
                // Half a second after the start, the rescan thread for a folder that does not
                // exist must still be alive.
                Assert.IsTrue(search.filesUpdateTime.IsAlive);
            }
            finally
            {
                search.filesUpdateTime.Abort();
                search.fileExit();
            }
        }

        [Test]
        public void ASearchOverLoopbackReturnsTheMatchingFilesBestFirst()
        {
            // Three files, two of which contain song. The ranking below expects song.txt at 11
            // above song one.mp3 at 10.5; other.doc is not returned.
            ResourceSearch.ResourceSearch search = new ResourceSearch.ResourceSearch(Folder("song one.mp3", "song.txt", "other.doc"), IPAddress.Loopback);
            try
            {
                Thread receive = new Thread(search.Receive);
                receive.IsBackground = true;
                receive.Start();
                // Waits until the local index finds both song files before sending the search, so
                // the answer over loopback is complete.
                for (int i = 0; i < 50 && search.SearchFile("song").Count < 2; i++)
                    Thread.Sleep(100);
                search.StartSearch("song", new List<string>(new string[] { "127.0.0.1" }));
                // Polls for two results, then waits 200 ms more, so any extra result would show in
                // the count.
                for (int i = 0; i < 50 && search.GetFilesInfo().Count < 2; i++)
                    Thread.Sleep(100);
                Thread.Sleep(200);
                List<ReceiveFilesInfo> list = search.GetFilesInfo();
                search.Sort(list);
                Assert.AreEqual(2, list.Count);
                StringAssert.EndsWith("song.txt", list[0].file);
                Assert.AreEqual(11f, list[0].expectation);
                StringAssert.StartsWith("song.txt ", list[0].msg);
                // The message ends with the source address, its second octet padded to three
                // places and the last two masked, then the expectation.
                StringAssert.EndsWith("127.  0.*.*\t期望值 :11", list[0].msg);
                StringAssert.EndsWith("song one.mp3", list[1].file);
                Assert.AreEqual(10.5f, list[1].expectation);

                // An answer to an earlier search is not taken.
                search.StartSearch("so", new List<string>());
                // After a second StartSearch, an answer carrying search number 1 is dropped and
                // one carrying 2 is kept. Each entry is file,length,fraction.
                search.InitFilesInfoList();
                search.EnforceHaveFiles("HaveFiles;127.0.0.1;1;x\\so.txt,2,1;".Split(';'));
                Assert.AreEqual(0, search.GetFilesInfo().Count);
                search.EnforceHaveFiles("HaveFiles;127.0.0.1;2;x\\so.txt,1,0.25;".Split(';'));
                Assert.AreEqual(5.25f, search.GetFilesInfo()[0].expectation);

                // Answers that arrive together, each parsed on a thread of its own, are all kept whole.
                search.InitFilesInfoList();
                using (UdpClient peer = new UdpClient())
                    for (int i = 0; i < 20; i++)
                    {
                        // 20 datagrams of 200 entries each go at once to port 6199, where Receive
                        // listens, giving 20 × 200 = 4000 results that must all be kept.
                        string answer = "HaveFiles;127.0.0.1;2;";
                        for (int j = 0; j < 200; j++)
                            answer += "x\\f" + i + "-" + j + ".txt,1,0.5;";
                        byte[] b = Encoding.UTF8.GetBytes(answer);
                        peer.Send(b, b.Length, "127.0.0.1", 6199);
                    }
                for (int i = 0; i < 100 && search.GetFilesInfo().Count < 4000; i++)
                    Thread.Sleep(100);
                Thread.Sleep(200);
                Assert.AreEqual(4000, search.GetFilesInfo().Count);
                // Substring(2) drops the x\ prefix. Every message must start with its own file
                // name, so entries parsed in parallel must not be mixed.
                foreach (ReceiveFilesInfo info in search.GetFilesInfo())
                    StringAssert.StartsWith(info.file.Substring(2) + " ", info.msg);
            }
            finally
            {
                // The same shutdown order as the example program: stop the search, close the UDP
                // socket, then release the file list.
                search.SearchExit();
                search.udpClose();
                search.fileExit();
            }
        }
    }
}

/*
 * Builds an in-memory search index of a folder tree and answers lookups from it. HashStart clears
 * the four tables and walks the tree depth-first through CreateFilesInfo. That walk records each
 * folder's listing, gives each folder a numeric id, and hands each visible file name to
 * CreateMatchString, which files it under words, phrases or substrings. GetFileInfoByKey and the
 * index file written at the end both turn a key's file names into full paths, going from file name
 * to folder id and from folder id to folder path. Lookups made while a scan runs see partial
 * tables until Finished turns true.
 */
namespace LanFiles
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public class FileInfoHash : UserControl
    {
        /// <summary>
        /// Maps each folder path to its listing, in the order it was read: "name?size MB/" for each
        /// file and "~name/" for each subfolder.
        /// </summary>
        private System.Collections.Hashtable fileInfoHash;
        /// <summary>
        /// Maps each search key (a word, a phrase or a substring of a file name) to the file names
        /// filed under it, joined by '/'.
        /// </summary>
        private System.Collections.Hashtable resouseHash;
        /// <summary>
        /// Maps a lowercased file name to the id of the first folder it was found in; later files
        /// with the same name keep that id.
        /// </summary>
        private System.Collections.Hashtable filePathHash;
        /// <summary>
        /// Maps a folder id to its path, which supplies the folder half of each resolved result.
        /// </summary>
        private System.Collections.Hashtable pathHash;
        /// <summary>
        /// Next id to try; CreateFilesInfo moves it past any id already taken.
        /// </summary>
        private int pathID;
        private System.IO.FileInfo fi;
        private System.IO.FileAttributes fat;
        private bool finished = false;
        private System.Globalization.NumberFormatInfo numberFormatInfo;
        private double length;
        private string files = "";
        /// <summary>
        /// Root of the scan; the constructor replaces this default.
        /// </summary>
        private string initPath = "e:\\";
        /// <summary>
        /// Marks subfolder entries in a folder listing.
        /// </summary>
        private const char Flag = '~';
        /// <summary>
        /// Bytes per megabyte, used to turn file lengths into MB.
        /// </summary>
        private const double M = (1024.0 * 1024.0);
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Raised once a scan completes; the sender argument is the elapsed seconds from Times,
        /// boxed as a long.
        /// </summary>
        public event FileEventHander UpdateTimes;
        /// <summary>
        /// True only after the last scan's walk has returned; HashStart sets it back to false when
        /// it starts.
        /// </summary>
        public bool Finished
        {
            get
            {
                return this.finished;
            }
        }
        /// <summary>
        /// The setters swap in tables that the next HashStart clears and refills, so anything put
        /// in them before a scan is lost.
        /// </summary>
        public System.Collections.Hashtable FileInfo
        {
            get
            {
                return this.fileInfoHash;
            }
            set
            {
                this.fileInfoHash = value;
            }
        }
        public System.Collections.Hashtable ResourseHash
        {
            get
            {
                return this.resouseHash;
            }
            set
            {
                this.resouseHash = value;
            }
        }
        public System.Collections.Hashtable FilePathHash
        {
            get
            {
                return this.filePathHash;
            }
            set
            {
                this.filePathHash = value;
            }
        }
        public System.Collections.Hashtable PathHash
        {
            get
            {
                return this.pathHash;
            }
            set
            {
                this.pathHash = value;
            }
        }
        public FileInfoHash(string path)
        {
            this.InitializeComponent();
            this.initPath = path;
            this.fileInfoHash = new System.Collections.Hashtable();
            this.resouseHash = new System.Collections.Hashtable();
            this.filePathHash = new System.Collections.Hashtable();
            this.pathHash = new System.Collections.Hashtable();
            this.finished = false;
            // Built with user overrides off, so sizes are formatted the same way whatever the
            // machine's regional settings.
            this.numberFormatInfo = new System.Globalization.CultureInfo("zh-CN", false).NumberFormat;
        }
        public void HashStart()
        {
            try
            {
                System.DateTime dateTime = System.DateTime.Now;
                // Clearing the tables and resetting the id means a rescan starts from an empty
                // index, with folder ids counting from 0.
                this.fileInfoHash.Clear();
                this.resouseHash.Clear();
                this.filePathHash.Clear();
                this.pathHash.Clear();
                this.pathID = 0;
                this.finished = false;
                // Runs the whole walk on the calling thread; HashStart returns only after the
                // tree, the event and the index file are done.
                this.CreateFilesInfo(this.initPath);
                this.finished = true;
                this.Times(dateTime);
                // With no subscriber there is nobody to tell, and the index file is still written.
                if (this.UpdateTimes != null)
                    this.UpdateTimes(this.Times(dateTime), new System.EventArgs());
                // Writes one line per search key: the key, a tab, then its paths in the same
                // "folder\name/" form GetFileInfoByKey returns. A failure here is swallowed by the
                // outer catch after Finished is already true.
                System.IO.StreamWriter writer = new System.IO.StreamWriter("f:\\fileinfohash.txt");
                { 
                    string value; string paths = "";
                    string[] names;
                    int i;
                    foreach (System.Collections.DictionaryEntry entry in this.resouseHash)
                    {
                        value = entry.Value.ToString();
                        paths = "";
                        names = value.Split(new char[] { '/' });
                        i = 0;
                        while (i < names.Length)
                        {
                            // Names with no folder id, such as one whose CreateMatchString threw
                            // before recording it, are left out.
                            if (this.filePathHash.ContainsKey(names[i]))
                            {
                                try
                                {
                                    paths = paths + this.pathHash[this.filePathHash[names[i]]].ToString() + '\\' + names[i] + '/';
                                }
                                catch
                                {
                                }
                            }
                            i++;
                        }
                        writer.WriteLine(entry.Key.ToString() + '\t' + paths);
                    }
                }
                writer.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Indexes one folder, then recurses into its subfolders depth-first. The argument is cast
        /// to a string. Any exception, such as denied access or a path already indexed, ends the
        /// work on that folder, but the entries and keys made before it remain.
        /// </summary>
        public void CreateFilesInfo(object obj)
        {
            try
            {
                string path = (string)obj;
                // Add rather than an indexer set, so a path that is already indexed throws and the
                // folder is not listed twice.
                this.fileInfoHash.Add(path, "");
                // Skips ids already in use, so each folder gets a distinct id.
                while (this.pathHash.ContainsKey(this.pathID))
                {
                    this.pathID++;
                }
                int id = this.pathID;
                this.pathHash.Add(id, path);
                string[] parts;

                foreach (string file in System.IO.Directory.GetFiles(path))
                {
                    this.fi = new System.IO.FileInfo(file);
                    // System, hidden and encrypted files are neither listed nor searchable.
                    if (((this.fi.Attributes & System.IO.FileAttributes.System) != System.IO.FileAttributes.System) && ((this.fi.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden) && ((this.fi.Attributes & System.IO.FileAttributes.Encrypted) != System.IO.FileAttributes.Encrypted))
                    {
                        parts = file.Split(new char[] { '\\', '/' });
                        // For example, 1,572,864 bytes / 1,048,576 = 1.5, which format "N" writes
                        // as "1.50", giving the entry "song.mp3?1.50MB/".
                        this.length = this.fi.Length / M;
                        this.fileInfoHash[path] = this.fileInfoHash[path] + parts[parts.Length - 1].ToLower().Trim() + '?' + this.length.ToString("N", this.numberFormatInfo) + "MB" + '/';
                        this.CreateMatchString(parts[parts.Length - 1].ToLower().Trim(), id);
                    }
                }

                // Moves past this folder's id before recursing, so the subfolders get the ids that
                // follow.
                this.pathID++;
                System.GC.Collect();
                foreach (string dir in System.IO.Directory.GetDirectories(path))
                {
                    this.fat = System.IO.File.GetAttributes(dir);
                    // Hidden or system subfolders are skipped together with their whole subtree.
                    if (((this.fat & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden) && ((this.fat & System.IO.FileAttributes.System) != System.IO.FileAttributes.System))
                    {
                        string[] dirParts = dir.Split(new char[] { '\\', '/' });
                        // The subfolder is listed by its last segment, e.g. "~music/", before its
                        // own scan runs.
                        this.fileInfoHash[path] = this.fileInfoHash[path] + Flag.ToString() + dirParts[dirParts.Length - 1] + '/';
                        // Folder keys keep the '\' form in which clients ask for them.
                        this.CreateFilesInfo(dir.Replace('/', '\\'));
                        System.Threading.Thread.Sleep(30);
                    }
                }
            }
            catch
            {
            }
            System.GC.Collect();
        }
        /// <summary>
        /// Files a lowercased file name under search keys in resouseHash and records its folder id
        /// in filePathHash. Only the text before the first '.' is used, split on spaces.
        /// </summary>
        public void CreateMatchString(string fileName, int numID)
        {
            try
            {
                // For example, "big red dog.mp3" gives big, red and dog, while "a.b.txt" gives
                // only "a".
                string[] words = fileName.Split(new char[] { '.' })[0].Split(new char[] { ' ' });
                string phrase = "";
                if (words.Length > 1)
                {
                    int count = 0;
                    string[] nonEmpty = new string[words.Length];
                    int i;
                    for (i = 0; i < words.Length; i++)
                    {
                        if (words[i] != "")
                        {
                            if (!this.resouseHash.ContainsKey(words[i]))
                            {
                                this.resouseHash.Add(words[i], fileName);
                            }
                            else
                            {
                                this.resouseHash[words[i]] = this.resouseHash[words[i]] + "/" + fileName;
                            }
                            // Empty words from repeated spaces are dropped. Phrases are built from
                            // this compacted array, and only its first count slots are filled.
                            nonEmpty[count++] = words[i];
                        }
                    }

                    // The shortest phrase kept is 4/5 of the word count, rounded down, and at least
                    // one word. For example, 5 words give phrases of 5 and 4 words, and 2 words give
                    // lengths 2 and 1.
                    int minLength = System.Math.Max((count * 4) / 5, 1);
            
                    // length is the phrase length, counting down. start is each start position that
                    // still fits, from 0 to count - length.
                    int length;
                    // For "big red dog", count is 3 and minLength is 2, so the phrases are "big
                    // red dog", then "big red" and "red dog".
                    for (length = count; length >= minLength; length--)
                    {
                        int start;
                        for (start = 0; start <= (count - length); start++)
                        {
                            phrase = "";
                            int k;
                            for (k = start; k < ((start + length) - 1); k++)
                            {
                                phrase = phrase + nonEmpty[k] + ' ';
                            }

                            phrase = phrase + nonEmpty[start + (length - 1)];
                            if (!this.resouseHash.ContainsKey(phrase.Trim()))
                            {
                                this.resouseHash.Add(phrase.Trim(), fileName);
                            }
                            else
                            {
                                this.resouseHash[phrase.Trim()] = this.resouseHash[phrase.Trim()] + "/" + fileName;
                            }
                        }
                    }
                }
                else
                {
                    // A name with nothing before its first '.' makes this throw, so that file gets
                    // no keys and no folder id.
                    char[] first = words[0].ToCharArray(0, 1);
                    // A single word starting with a lowercase Latin letter is filed only as
                    // itself.
                    if ((first[0] >= 'a') && (first[0] <= 'z'))
                    {
                        if (!this.resouseHash.ContainsKey(words[0]))
                        {
                            this.resouseHash.Add(words[0], fileName);
                        }
                        else
                        {
                            this.resouseHash[words[0]] = this.resouseHash[words[0]] + "/" + fileName;
                        }
                    }
                    else
                    {
                        int length;
                        // Any other single word, such as one starting with a digit or a non-Latin
                        // letter, is filed under every substring at least 3/5 of its length,
                        // rounded down. A 5-character word gives lengths 5, 4 and 3, which is 1 +
                        // 2 + 3 = 6 keys.
                        for (length = words[0].Length; length >= ((words[0].Length * 3) / 5); length--)
                        {
                            int start;
                            for (start = 0; start <= (words[0].Length - length); start++)
                            {
                                if (!this.resouseHash.ContainsKey(words[0].Substring(start, length).Trim()))
                                {
                                    this.resouseHash.Add(words[0].Substring(start, length).Trim(), fileName);
                                }
                                else
                                {
                                    this.resouseHash[words[0].Substring(start, length).Trim()] = this.resouseHash[words[0].Substring(start, length).Trim()] + "/" + fileName;
                                }
                            }
                        }
                    }
                }

                try
                {
                    // Add throws for a name already recorded, and the catch keeps the first
                    // folder's id.
                    this.filePathHash.Add(fileName, numID);
                }
                catch
                {
                }
                System.Threading.Thread.Sleep(1);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resolves a key to one "folder\name/" entry per file name stored under it, going through
        /// filePathHash and pathHash. For example, key "dog" holding "big red dog.mp3" from folder
        /// "e:\music" gives "e:\music\big red dog.mp3/". An unknown key, or any failure, gives "".
        /// </summary>
        public string GetFileInfoByKey(string key)
        {
            string value;
            string[] names;
            string paths;
            try
            {
                paths = "";
                if (this.resouseHash.ContainsKey(key))
                {
                    value = this.resouseHash[key].ToString();
                    names = value.Split(new char[] { '/' });
                    int i = 0;
                    while (i < names.Length)
                    {
                        // Files that share a name all resolve to the one folder recorded first.
                        if (this.filePathHash.ContainsKey(names[i]))
                        {
                            try
                            {
                                paths = paths + this.pathHash[this.filePathHash[names[i]]].ToString() + '\\' + names[i] + '/';
                            }
                            catch
                            {
                            }
                        }
                        i++;
                    }
                    return paths;
                }
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// Returns a folder's listing. The path must match the key exactly as it was indexed, with
        /// '\' separators; an unknown path yields null, whose ToString throws and is caught, so the
        /// result is "".
        /// </summary>
        public string GetFolderInfo(string path)
        {
            try
            {
                return this.fileInfoHash[path].ToString();
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// Returns the elapsed whole seconds since dt by comparing the hh:mm:ss parts of the two
        /// times of day; any parse failure returns 3000.
        /// </summary>
        public long Times(System.DateTime dt)
        {
            string[] start, now;
            long seconds;
            try
            {
                // A TimeSpan's text is hh:mm:ss with an optional fraction after '.', which is
                // dropped here.
                start = dt.TimeOfDay.ToString().Split(new char[] { '.' })[0].Split(new char[] { ':' });
                now = System.DateTime.Now.TimeOfDay.ToString().Split(new char[] { '.' })[0].Split(new char[] { ':' });
                // Elapsed whole seconds. For example, 10:00:05 to 10:01:02 gives 57. Only the time
                // of day is compared, so a scan that crosses midnight adds a day.
                seconds = ((((Int64.Parse(now[0]) - Int64.Parse(start[0])) * 60L) * 60L) + ((Int64.Parse(now[1]) - Int64.Parse(start[1])) * 60L)) + (Int64.Parse(now[2]) - Int64.Parse(start[2]));
                if (seconds < 0L)
                    seconds += 86400L;
            }
            catch
            {
                return 3000L;
            }
            return seconds;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets up the component container and font-based scaling for the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        /// <summary>
        /// Handler type for UpdateTimes; its sender carries the elapsed seconds rather than the
        /// control.
        /// </summary>
        public delegate void FileEventHander(object sender, System.EventArgs e);
    }
}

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

    /// <summary>
    /// Indexes the tree under the start path. fileInfoHash maps a folder path to its listing,
    /// pathHash maps a folder id to its path, filePathHash maps a file name to its folder id, and
    /// resouseHash maps a word or fragment to a '/'-joined list of file names.
    /// </summary>
    public class FileInfoHash : UserControl
    {
        private System.Collections.Hashtable fileInfoHash;
        private System.Collections.Hashtable resouseHash;
        private System.Collections.Hashtable filePathHash;
        private System.Collections.Hashtable pathHash;
        private int pathID;
        private System.IO.FileInfo fi;
        private System.IO.FileAttributes fat;
        private bool finished = false;
        private System.Globalization.NumberFormatInfo numberFormatInfo;
        private double length;
        private string files = "";
        private string initPath = "e:\\";
        /// <summary>
        /// Marks a subfolder entry in a folder listing, so it can be told apart from a file entry.
        /// </summary>
        private const char Flag = '~';
        /// <summary>
        /// Bytes per MB. For example, 1572864 bytes / M = 1.5.
        /// </summary>
        private const double M = (1024.0 * 1024.0);
        private System.ComponentModel.IContainer components;
        public event FileEventHander UpdateTimes;
        public bool Finished
        {
            get
            {
                return this.finished;
            }
        }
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
            this.numberFormatInfo = new System.Globalization.CultureInfo("zh-CN", false).NumberFormat;
        }
        public void HashStart()
        {
            try
            {
                System.DateTime dateTime = System.DateTime.Now;
                // All four tables and the id counter are reset, so a rescan never mixes with a
                // previous index.
                this.fileInfoHash.Clear();
                this.resouseHash.Clear();
                this.filePathHash.Clear();
                this.pathHash.Clear();
                this.pathID = 0;
                this.finished = false;
                this.CreateFilesInfo(this.initPath);
                this.finished = true;
                this.Times(dateTime);
                // With no subscriber there is nobody to tell, and the index file is still written.
                if (this.UpdateTimes != null)
                    this.UpdateTimes(this.Times(dateTime), new System.EventArgs());
                System.IO.StreamWriter streamWriter2 = new System.IO.StreamWriter("f:\\fileinfohash.txt");
                { 
                    string text1; string text2 = "";
                    string[] textArray4;
                    int index8;
                    // Each output line is a key, a tab, and every resolvable file written as
                    // "folder\name/".
                    foreach (System.Collections.DictionaryEntry entry2 in this.resouseHash)
                    {
                        text1 = entry2.Value.ToString();
                        text2 = "";
                        textArray4 = text1.Split(new char[] { '/' });
                        index8 = 0;
                        while (index8 < textArray4.Length)
                        {
                            if (this.filePathHash.ContainsKey(textArray4[index8]))
                            {
                                try
                                {
                                    text2 = text2 + this.pathHash[this.filePathHash[textArray4[index8]]].ToString() + '\\' + textArray4[index8] + '/';
                                }
                                catch
                                {
                                }
                            }
                            index8++;
                        }
                        streamWriter2.WriteLine(entry2.Key.ToString() + '\t' + text2);
                    }
                }
                streamWriter2.Close();
            }
            catch
            {
            }
        }
        public void CreateFilesInfo(object obj)
        {
            try
            {
                string text1 = (string)obj;
                // Add throws if this path is already indexed. The outer catch then skips the whole
                // folder.
                this.fileInfoHash.Add(text1, "");
                // Skips ids already taken, so every folder gets a distinct id in pathHash.
                while (this.pathHash.ContainsKey(this.pathID))
                {
                    this.pathID++;
                }
                int num1 = this.pathID;
                this.pathHash.Add(num1, text1);
                string[] textArray1;

                foreach (string text2 in System.IO.Directory.GetFiles(text1))
                {
                    this.fi = new System.IO.FileInfo(text2);
                    if (((this.fi.Attributes & System.IO.FileAttributes.System) != System.IO.FileAttributes.System) && ((this.fi.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden) && ((this.fi.Attributes & System.IO.FileAttributes.Encrypted) != System.IO.FileAttributes.Encrypted))
                    {
                        textArray1 = text2.Split(new char[] { '\\', '/' });
                        this.length = ((double)this.fi.Length) / M;
                        // Appends "name?sizeMB/", for example "a.txt?1.50MB/". The name is
                        // lower-cased and trimmed, matching the keys used in CreateMatchString.
                        this.fileInfoHash[text1] = this.fileInfoHash[text1] + textArray1[textArray1.Length - 1].ToLower().Trim() + '?' + this.length.ToString("N", this.numberFormatInfo) + "MB" + '/';
                        this.CreateMatchString(textArray1[textArray1.Length - 1].ToLower().Trim(), num1);
                    }
                }

                // Moves the counter past this folder's id before subfolders claim theirs.
                this.pathID++;
                System.GC.Collect();
                foreach (string text3 in System.IO.Directory.GetDirectories(text1))
                {
                    this.fat = System.IO.File.GetAttributes(text3);
                    if (((this.fat & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden) && ((this.fat & System.IO.FileAttributes.System) != System.IO.FileAttributes.System))
                    {
                        string[] textArray2 = text3.Split(new char[] { '\\', '/' });
                        // Appends "~name/" for each subfolder, before recursing into it.
                        this.fileInfoHash[text1] = this.fileInfoHash[text1] + Flag.ToString() + textArray2[textArray2.Length - 1] + '/';
                        // Folder keys keep the '\' form in which clients ask for them.
                        this.CreateFilesInfo(text3.Replace('/', '\\'));
                        // Each subfolder adds a 30 ms pause, so scan time grows with the folder
                        // count.
                        System.Threading.Thread.Sleep(30);
                    }
                }
            }
            catch
            {
            }
            System.GC.Collect();
        }
        public void CreateMatchString(string fileName, int numID)
        {
            try
            {
                // Only the text before the first '.' is used, split into space-separated words.
                // For example, "my song.v2.mp3" gives "my" and "song".
                string[] textArray1 = fileName.Split(new char[] { '.' })[0].Split(new char[] { ' ' });
                string text1 = "";
                if (textArray1.Length > 1)
                {
                    int num3 = 0;
                    string[] textArray2 = new string[textArray1.Length];
                    int num1;
                    for (num1 = 0; num1 < textArray1.Length; num1++)
                    {
                        if (textArray1[num1] != "")
                        {
                            if (!this.resouseHash.ContainsKey(textArray1[num1]))
                            {
                                this.resouseHash.Add(textArray1[num1], fileName);
                            }
                            else
                            {
                                this.resouseHash[textArray1[num1]] = this.resouseHash[textArray1[num1]] + "/" + fileName;
                            }
                            // Empty words from repeated spaces are dropped. Phrases are built from
                            // this compacted array, and only its first num3 slots are filled.
                            textArray2[num3++] = textArray1[num1];
                        }
                    }

                    // The shortest phrase kept is 4/5 of the word count, rounded down, and at least
                    // one word. For example, 5 words give phrases of 5 and 4 words, and 2 words give
                    // lengths 2 and 1.
                    int num4 = System.Math.Max((num3 * 4) / 5, 1);
            
                    // num1 is the phrase length, counting down. num2 is each start position that
                    // still fits, from 0 to num3 - num1.
                    for (num1 = num3; num1 >= num4; num1--)
                    {
                        int num2;
                        for (num2 = 0; num2 <= (num3 - num1); num2++)
                        {
                            text1 = "";
                            int num5;
                            for (num5 = num2; num5 < ((num2 + num1) - 1); num5++)
                            {
                                text1 = text1 + textArray2[num5] + ' ';
                            }

                            // The last word is appended without a trailing space, so phrase keys
                            // have single internal spaces.
                            text1 = text1 + textArray2[num2 + (num1 - 1)];
                            if (!this.resouseHash.ContainsKey(text1.Trim()))
                            {
                                this.resouseHash.Add(text1.Trim(), fileName);
                            }
                            else
                            {
                                this.resouseHash[text1.Trim()] = this.resouseHash[text1.Trim()] + "/" + fileName;
                            }
                        }
                    }
                }
                else
                {
                    // An empty first part, as in ".profile", throws here. The outer catch then
                    // skips the filePathHash entry for that file.
                    char[] chArray1 = textArray1[0].ToCharArray(0, 1);
                    // A single word starting with a-z becomes one key. Any other single word is
                    // split into substrings instead.
                    if ((chArray1[0] >= 'a') && (chArray1[0] <= 'z'))
                    {
                        if (!this.resouseHash.ContainsKey(textArray1[0]))
                        {
                            this.resouseHash.Add(textArray1[0], fileName);
                        }
                        else
                        {
                            this.resouseHash[textArray1[0]] = this.resouseHash[textArray1[0]] + "/" + fileName;
                        }
                    }
                    else
                    {
                        int num1;
                        // Substring lengths run from the full length down to 3/5 of it, rounded
                        // down. For example, length 5 gives substrings of lengths 5, 4 and 3, at
                        // every start position.
                        for (num1 = textArray1[0].Length; num1 >= ((textArray1[0].Length * 3) / 5); num1--)
                        {
                            int num2;
                            for (num2 = 0; num2 <= (textArray1[0].Length - num1); num2++)
                            {
                                if (!this.resouseHash.ContainsKey(textArray1[0].Substring(num2, num1).Trim()))
                                {
                                    this.resouseHash.Add(textArray1[0].Substring(num2, num1).Trim(), fileName);
                                }
                                else
                                {
                                    this.resouseHash[textArray1[0].Substring(num2, num1).Trim()] = this.resouseHash[textArray1[0].Substring(num2, num1).Trim()] + "/" + fileName;
                                }
                            }
                        }
                    }
                }

                try
                {
                    // The key is the bare file name. A second file with the same name in another
                    // folder throws and is ignored, so lookups resolve to the first folder
                    // scanned.
                    this.filePathHash.Add(fileName, numID);
                }
                catch
                {
                }
                // Adds 1 ms per file, roughly 1 s per thousand files.
                System.Threading.Thread.Sleep(1);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns "folder\name/" for each file listed under the exact key, or "" when the key is
        /// absent or lookup fails. Names with no filePathHash entry are left out.
        /// </summary>
        public string GetFileInfoByKey(string key)
        {
            string text2;
            string[] textArray1;
            string text1;
            try
            {
                text1 = "";
                if (this.resouseHash.ContainsKey(key))
                {
                    text2 = this.resouseHash[key].ToString();
                    textArray1 = text2.Split(new char[] { '/' });
                    int num1 = 0;
                    while (num1 < textArray1.Length)
                    {
                        if (this.filePathHash.ContainsKey(textArray1[num1]))
                        {
                            try
                            {
                                text1 = text1 + this.pathHash[this.filePathHash[textArray1[num1]]].ToString() + '\\' + textArray1[num1] + '/';
                            }
                            catch
                            {
                            }
                        }
                        num1++;
                    }
                    return text1;
                }
            }
            catch
            {
            }
            return "";
        }
        public string GetFolderInfo(string path)
        {
            try
            {
                // An unknown path gives null, so ToString throws and "" is returned.
                return this.fileInfoHash[path].ToString();
            }
            catch
            {
            }
            return "";
        }
        public long Times(System.DateTime dt)
        {
            string[] textArray1, textArray3;
            long num1;
            try
            {
                // Fractional seconds are cut off, and hours, minutes and seconds are taken from
                // the time of day.
                textArray1 = dt.TimeOfDay.ToString().Split(new char[] { '.' })[0].Split(new char[] { ':' });
                string text1 = System.DateTime.Now.TimeOfDay.ToString();
                textArray3 = text1.Split(new char[] { '.' })[0].Split(new char[] { ':' });
                // Elapsed whole seconds. For example, 10:00:05 to 10:01:02 gives 57. Only the time
                // of day is compared, so a scan that crosses midnight adds a day.
                num1 = ((((Int64.Parse(textArray3[0]) - Int64.Parse(textArray1[0])) * 60L) * 60L) + ((Int64.Parse(textArray3[1]) - Int64.Parse(textArray1[1])) * 60L)) + (Int64.Parse(textArray3[2]) - Int64.Parse(textArray1[2]));
                if (num1 < 0L)
                    num1 += 86400L;
            }
            catch
            {
                // 3000 is returned when parsing fails.
                return 3000L;
            }
            return num1;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        public delegate void FileEventHander(object sender, System.EventArgs e);
    }
}

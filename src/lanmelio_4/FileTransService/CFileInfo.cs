/*
 * Wraps one local file path and, if the file exists, captures its name, extension, creation and
 * write times and size once at construction. A text form of the write time is built from those
 * values. The MD5 hash of the contents is computed only on the first read of HASH and then kept in
 * _hash, so later reads do not touch the file again. The upload service uses that hash and the
 * length to name the file on the server.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace FileTransService
{
    public class CFileInfo
    {
        private string _filename = "";
        private string _filepath = "";
        private string _extension = "";

        private DateTime _createtime;
        private DateTime _changetime;

        private string _stringChangeTime = "";
        private long _length = 0;
        /// <summary>
        /// An empty string doubles as "not computed yet", so a failed hash attempt is retried on
        /// the next access.
        /// </summary>
        private string _hash = "";

        private string _relativePath = "";

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string Filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }

        public string Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        public DateTime Createtime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

        public DateTime Changetime
        {
            get { return _changetime; }
            set { _changetime = value; }
        }

        public string StringChangeTime
        {
            get { return _stringChangeTime; }
            set { _stringChangeTime = value; }
        }

        public long Length
        {
            get { return _length; }
            set { _length = value; }
        }
        /// <summary>
        /// Read-only and routed through GetFileHASH, so the first access opens and hashes the whole
        /// file.
        /// </summary>
        public string HASH
        {
            get
            {
                return GetFileHASH();
            }
        }

        /// <summary>
        /// 相对路径：从根路径到该文件之间的相对路径
        /// </summary>
        public string RelativePath
        {
            get { return _relativePath; }
            set { _relativePath = value; }
        }

        public CFileInfo(string FilePath)
        {
            _filepath = FilePath;
            FileInfo fileInfo = new FileInfo(_filepath);
            if (fileInfo.Exists)
            {
                _extension = fileInfo.Extension;
                // Takes the text after the last backslash, so "C:\data\a.txt" gives "a.txt"; a
                // path with no backslash gives -1 + 1 = 0, and the whole path is used.
                _filename = _filepath.Substring(_filepath.LastIndexOf("\\") + 1);
                _createtime = fileInfo.CreationTime;
                _changetime = fileInfo.LastWriteTime;
                _length = fileInfo.Length;
            }
            _stringChangeTime = GetStringchangtime();
        }

        public string GetStringchangtime()
        {
            // The "u" format gives yyyy-MM-dd HH:mm:ssZ, and colons become '~' so the text has no
            // colons.
            string str = _changetime.ToString("u").Replace('/', '-').Replace(':', '~');
            // Drops the trailing 'Z', leaving yyyy-MM-dd HH~mm~ss.
            return str.Substring(0, str.Length - 1);
        }

        public string GetFileHASH()
        {
            // Returns the cached value once a non-empty hash exists.
            if (_hash != "") return _hash;
            try
            {
                using (FileStream fileStream = new FileStream(_filepath, FileMode.Open, FileAccess.Read))
                {
                    MD5 md5 = MD5.Create();
                    byte[] hash = md5.ComputeHash(fileStream);
                    md5.Clear();

                    StringBuilder sb = new StringBuilder();
                    // Writes each of the 16 MD5 bytes as two lowercase hex digits, which gives a
                    // 32-character string.
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sb.Append(hash[i].ToString("x2"));
                    }
                    _hash = sb.ToString();
                    fileStream.Close();
                }
            }
            catch
            {
                // Any failure, such as a missing or locked file, leaves the hash empty, and
                // callers receive "".
                _hash = "";
            }

            return _hash;
        }
    }
}

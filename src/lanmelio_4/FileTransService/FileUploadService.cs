/*
 * Uploads a local file into a content-addressed store on the server. The target is ServerPath +
 * "file\", then two directory levels taken from the first four hex characters of the MD5, then the
 * name hash-length+extension. It first asks the service whether a file already exists at that path
 * with at least the local length; if so, it reports completion without sending anything. Otherwise
 * it reads the file in MaxByte pieces, Base64-encodes each one and sends it with its index through
 * ReceiveString. Service exceptions lead to WaitServerLink, which waits for HelloWorld and then
 * reruns sendFiles from the existence check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FileTransService
{
    public class FileUploadService
    {
        /// <summary>
        /// One piece is 1 MiB, and FileDownloadService uses the same size.
        /// </summary>
        public const int MaxByte = 1048576;
        public FileUploadProgress AlreadyProgressUploaded;
        public FileUploadProgress FileProgressUploaded;
        public WaitServerLinkProgress watiServerLinkProgress;
        public bool IsStopUpload = false;

        public Dictionary<string, string> UploadFile(string localPath)
        {
            return UploadFile(localPath, "", true);
        }

        public Dictionary<string, string> UploadFile(string localPath, string ServerDir, bool IsHashUpload)
        {
            // A missing local file returns an empty dictionary, which is the same result as a
            // failed upload.
            if (!File.Exists(localPath))
            {
                return new Dictionary<string, string>();
            }

            return SendCfile(new CFileInfo(localPath));
        }

        /// <summary>
        /// Builds the same server path that SendCfile uploads to, so callers can find a stored file
        /// from its hash, length and extension. For example, hash "ab12…", length "10" and ".txt"
        /// give ServerPath + "file\ab\12\ab12…-10.txt".
        /// </summary>
        public static string GetFileHashPath(string hash, string length, string extension)
        {
            return PubData.ServerPath + "file\\" + GetHashSplitDir(hash) + hash + "-" + length +
                   extension;
        }

        #region private function
        private Dictionary<string, string> SendCfile(CFileInfo cf)
        {
            IsStopUpload = false;
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            string targetPath = PubData.ServerPath + "file\\";
            string name = cf.Filename;
            // Reading cf.HASH computes the MD5 here. If hashing failed, the hash is "", so no
            // split directory is added and the name starts with "-".
            string dir = GetHashSplitDir(cf.HASH);

            targetPath += dir;

            name = GetFileHashName(cf);
            bool bUploadYes;
            sendFiles(cf.Filepath, targetPath, name, cf.Length, out bUploadYes);

            // A stop request or an unconfirmed upload yields an empty dictionary.
            if (IsStopUpload || !bUploadYes)
            {
                return returnDictionary;
            }
            // On success, the local path maps to its full server path; targetPath already ends
            // with a backslash from GetHashSplitDir.
            returnDictionary.Add(cf.Filepath, Path.Combine(targetPath, name));
            return returnDictionary;
        }

        private void sendFiles(string filePath, string targetPath, string name, long fileLength, out bool bUpload)
        {
            bUpload = false;
            // This one path serves both as the existence check and as the destination passed to
            // ReceiveString.
            string oldfilepath = targetPath + name;
            // This matches the download's piece count: 2,500,000 bytes gives 2 + 1 = 3.
            int pieceCount = (int)(fileLength / MaxByte) + 1;
            try
            {
                if (PubData.Sp_Convert.isFile(oldfilepath))
                {
                    long oldfilelength = PubData.Sp_Convert.GetFileLength(oldfilepath);
                    // A server copy at least as long as the local file counts as already uploaded.
                    // Passing 0 rather than 1 to AlreadyProgressUploaded lets listeners tell a
                    // skip from a real transfer.
                    if (oldfilelength >= fileLength)
                    {
                        if (FileProgressUploaded != null)
                            FileProgressUploaded(filePath + "(" + pieceCount + "/" + pieceCount + ")", pieceCount, pieceCount);
                        if (AlreadyProgressUploaded != null)
                            AlreadyProgressUploaded(fileLength.ToString(), 0, 1);
                        bUpload = true;
                        return;
                    }
                }

            }
            catch
            {
                WaitServerLink(filePath, targetPath, name, fileLength, out bUpload);
                return;
            }
            int everySendLength = MaxByte;
            if (targetPath.Length > 3) targetPath = targetPath + "\\";

            FileStream stream;
            try
            {
                // If the local file cannot be opened, the method returns with bUpload false and
                // raises no callback.
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            catch
            {
                return;
            }

            long sentLength = 0;
            int sendIndex = 0;
            // An empty file still sends one empty Base64 string with index 0, so the server
            // receives a call for it.
            if (stream.Length == 0)
            {
                byte[] buffer = new byte[0];
                stream.Read(buffer, 0, 0);
                string data = Convert.ToBase64String(buffer);
                try
                {
                    PubData.Sp_Convert.ReceiveString(data, sendIndex, oldfilepath);
                }
                catch
                {
                    stream.Close();
                    WaitServerLink(filePath, targetPath, name, fileLength, out bUpload);
                    return;
                }
            }
            else
            {
                while ((stream.Length != stream.Position))
                {
                    if (IsStopUpload)
                    {
                        stream.Close();
                        return;
                    }
                    // Full pieces are sent while more than one piece remains, and the final piece
                    // is sized to the exact remainder. 2,500,000 bytes sends indices 0 and 1 at
                    // full size and index 2 with 402,848 bytes; a file of exactly 1,048,576 bytes
                    // takes this else branch as a single piece.
                    if ((stream.Length - sentLength) > everySendLength)
                    {
                        byte[] buffer = new byte[everySendLength];
                        int readLength = stream.Read(buffer, 0, everySendLength);
                        sentLength = sentLength + readLength;
                        string data = Convert.ToBase64String(buffer);
                        try
                        {
                            PubData.Sp_Convert.ReceiveString(data, sendIndex, oldfilepath);
                        }
                        catch
                        {
                            stream.Close();
                            WaitServerLink(filePath, targetPath, name, fileLength, out bUpload);
                            return;
                        }
                    }
                    else
                    {
                        byte[] buffer = new byte[stream.Length - sentLength];
                        stream.Read(buffer, 0, Convert.ToInt32(stream.Length - sentLength));
                        string data = Convert.ToBase64String(buffer);
                        try
                        {
                            PubData.Sp_Convert.ReceiveString(data, sendIndex, oldfilepath);
                        }
                        catch
                        {
                            stream.Close();
                            WaitServerLink(filePath, targetPath, name, fileLength, out bUpload);
                            return;
                        }
                    }
                    // The index is incremented after sending, so progress reads (1/3) through
                    // (3/3), and the next piece gets the next index.
                    sendIndex++;

                    if (FileProgressUploaded != null)
                        FileProgressUploaded(filePath + "(" + sendIndex + "/" + pieceCount + ")", 1, 1);
                }
            }
            stream.Close();
            bUpload = true;
            if (AlreadyProgressUploaded != null)
                AlreadyProgressUploaded(fileLength.ToString(), 1, 1);
        }

        /// <summary>
        /// Uses the first two and the next two characters as nested folders, so "ab12…" becomes
        /// "ab\12\"; a hash shorter than 2 characters gives "".
        /// </summary>
        private static string GetHashSplitDir(string hash)
        {
            if (hash.Length < 2) return "";
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(hash.Substring(0, 2) + "\\");
            stringBuilder.Append(hash.Substring(2, 2) + "\\");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Public, and it reads HASH, so calling it may compute the file's MD5.
        /// </summary>
        public string GetFileHashName(CFileInfo cf)
        {
            //本函数预留专门用返回文件补全名称；
            //补全目标为 hash-length+扩展名 
            //例:文件C:\1.exe 的含扩张名的补全名应该返回为  "hash1234-124561.exe"

            return cf.HASH + "-" + cf.Length + cf.Extension;
        }
        /// <summary>
        /// Polls HelloWorld with no delay until it returns a non-empty string, reporting each
        /// attempt. It then reruns sendFiles with the same arguments, so bUpload comes from that
        /// rerun, and sending starts again from the existence check at index 0.
        /// </summary>
        private bool WaitServerLink(string filePath, string targetPath, string name, long fileLength, out bool bUpload)
        {
            string result = "";
            DateTime nowTime = DateTime.Now;
            int hellotimes = 0;
            while (result == "")
            {
                try
                {
                    result = PubData.Sp_Convert.HelloWorld();
                }
                catch (System.Exception)
                {
                    result = "";
                }

                hellotimes++;

                if (watiServerLinkProgress != null)
                    watiServerLinkProgress(nowTime, hellotimes, 0);
            }
            if (watiServerLinkProgress != null)
                watiServerLinkProgress(nowTime, hellotimes, 1);


            sendFiles(filePath, targetPath, name, fileLength, out bUpload);
            return true;
        }
        #endregion



    }
}

/*
 * Downloads server files through the shared service in pieces of FileUploadService.MaxByte bytes,
 * each fetched as a Base64 string and decoded into a local file. The first piece creates the local
 * file and later pieces are appended to it. Callers assign the public delegate fields to receive
 * the current file name, progress, local write errors and reconnect status. When a service call
 * throws, WaitServerLink polls HelloWorld until it answers and then restarts that file from piece
 * zero. Setting IsStopUpload stops the work between pieces, and each public DownloadFile call
 * clears it first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FileTransService
{
    /// <summary>
    /// These delegates are shared with FileUploadService. In WaitServerLinkProgress, state 0 is
    /// sent on each failed poll and state 1 once the server answers.
    /// </summary>
    public delegate void FileUploadProgress(string info, int current, int all);
    public delegate void ShowCurrentDownloadFile(string str);
    public delegate void WaitServerLinkProgress(DateTime dt, int times, int state);
    public delegate void DownloadError();

    public class FileDownloadService
    {
        public FileUploadProgress AlreadyProgressUploaded;
        public DownloadError downloadError;
        public FileUploadProgress FileProgressUploaded;
        public WaitServerLinkProgress watiServerLinkProgress;

        public ShowCurrentDownloadFile showCurrentDownloadFile;
        public bool IsStopUpload = false;

        public void DownloadFile(string localSavePath, string localSaveName, string fileServerPath)
        {
            IsStopUpload = false;
            string Localpath = Path.Combine(localSavePath, localSaveName);
            DownOneFile(Localpath, fileServerPath);

        }

        /// <summary>
        /// The two lists are paired by index, and the loop runs over the server list's count, so
        /// the local list must be at least as long. The stop flag is checked before each file.
        /// </summary>
        public void DownloadFile(List<string> lstLocalSavePath, List<string> lstFileServerPath)
        {
            IsStopUpload = false;
            for (int i = 0; i < lstFileServerPath.Count; i++)
            {
                if (IsStopUpload)
                {
                    return;
                }
                string Localpath = lstLocalSavePath[i];
                string ServerPath = lstFileServerPath[i];
                DownOneFile(Localpath, ServerPath);
            }
        }

        private void DownOneFile(string Localpath, string ServerPath)
        {
            if (showCurrentDownloadFile != null)
            showCurrentDownloadFile(Path.GetFileName(Localpath));
            // Missing local directories are created before the first piece opens the file with
            // FileMode.Create.
            string path = Path.GetDirectoryName(Localpath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            long length = 0;
            try
            {
                // If the length query throws, the file is not started; the wait-and-retry path
                // handles it instead.
                length = PubData.Sp_Convert.GetFileLength(ServerPath);
            }
            catch
            {
                WaitServerLink(Localpath, ServerPath);
                return;
            }
            int everySendLength = FileUploadService.MaxByte;
            // Integer division gives the index of the last piece. For example, 2,500,000 bytes
            // gives lastIndex 2, which means three pieces: two of 1,048,576 bytes and a last one
            // of 2,500,000 − 2,097,152 = 402,848 bytes.
            int lastIndex = Convert.ToInt32(length / everySendLength);
            int pieceCount = lastIndex + 1;
            for (int i = 0; i <= lastIndex; i++)
            {
                if (IsStopUpload)
                {
                    return;
                }
                // FileMode.Create truncates any existing local file, so a restart after
                // reconnecting begins with an empty file.
                if (i == 0)
                {
                    string filedata = "";
                    try
                    {
                        filedata = PubData.Sp_Convert.downfile(ServerPath, everySendLength, 0, everySendLength);
                    }
                    catch
                    {
                        WaitServerLink(Localpath, ServerPath);
                        return;
                    }
                    // An empty reply writes nothing, and the loop moves on to the next piece.
                    if (filedata != "")
                    {
                        try
                        {
                            FileStream stream = new FileStream(Localpath, FileMode.Create);
                            byte[] buffer = Convert.FromBase64String(filedata);
                            // A file that fits in one piece writes exactly length bytes; otherwise
                            // a full piece is written.
                            stream.Write(buffer, 0, lastIndex == 0 ? Convert.ToInt32(length) : everySendLength);
                            stream.Close();
                        }
                        catch
                        {
                            // A local decode or write failure raises downloadError and abandons
                            // this file without retrying, unlike service failures.
                            if (downloadError != null)
                                downloadError();
                            return;
                        }
                    }
                }
                else
                {
                    string filedata = "";
                    try
                    {
                        // The last piece asks for only the remainder, length % everySendLength
                        // bytes (402,848 in the example above).
                        filedata = PubData.Sp_Convert.downfile(ServerPath, (i == lastIndex) ? Convert.ToInt32(length % everySendLength) : everySendLength, i, everySendLength);
                    }
                    catch
                    {
                        WaitServerLink(Localpath, ServerPath);
                        return;
                    }
                    if (filedata != "")
                    {
                        try
                        {
                            FileStream stream = new FileStream(Localpath, FileMode.Append);
                            byte[] buffer = Convert.FromBase64String(filedata);
                            stream.Write(buffer, 0, (i == lastIndex) ? Convert.ToInt32(length % everySendLength) : everySendLength);
                            stream.Close();
                        }
                        catch
                        {
                            if (downloadError != null)
                                downloadError();
                            return;
                        }
                    }
                }

                // i is zero-based here, so a three-piece file reports (0/3), (1/3) and (2/3).
                if (FileProgressUploaded != null)
                    FileProgressUploaded(Localpath + "(" + i + "/" + pieceCount + ")", 1, 1);

            }

            // Fires only after every piece has been handled, and passes the total byte length as
            // text.
            if (AlreadyProgressUploaded != null)
                AlreadyProgressUploaded(length.ToString(), 1, 1);
        }
        /// <summary>
        /// Loops with no delay and no limit until HelloWorld returns a non-empty string, reporting
        /// the attempt count each time. It then calls DownOneFile again, so the whole file is
        /// fetched anew. It always returns true, and the callers ignore the result.
        /// </summary>
        private bool WaitServerLink(string Localpath, string ServerPath)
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

            DownOneFile(Localpath, ServerPath);
            return true;
        }
    }
}

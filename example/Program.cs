// The library's caller: uploads a file to the convert web service at the client's default address,
// then downloads it back into a folder under the file's name.
using System;
using System.Collections.Generic;
using System.IO;
using FileTransService;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Uploads the file named by the first argument, then downloads it into the folder named by
        /// the second, under the same file name, using the server path that the upload returned.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: mono Example.exe <file> <folder>");
                return;
            }

            FileUploadService upload = new FileUploadService();
            upload.FileProgressUploaded = (info, current, all) => Console.WriteLine("uploaded " + info);
            // When the server already holds the file, info is the file's length in bytes;
            // TransferTests sees "100 0/1" for a 100-byte file.
            upload.AlreadyProgressUploaded = (info, current, all) => Console.WriteLine("upload done: " + info + " bytes (" + current + "/" + all + ")");
            upload.watiServerLinkProgress = (dt, times, state) => Console.WriteLine("waiting for the server: try " + times + ", state " + state);
            string serverPath = null;
            // UploadFile maps each local path to its server path; the loop keeps the last value,
            // which for one file is its only pair.
            foreach (KeyValuePair<string, string> pair in upload.UploadFile(args[0]))
            {
                Console.WriteLine(pair.Key + " -> " + pair.Value);
                serverPath = pair.Value;
            }
            // The dictionary comes back empty for a missing or locked file or a stopped upload, so
            // there is nothing to download.
            if (serverPath == null)
            {
                Console.WriteLine("nothing uploaded");
                return;
            }

            FileDownloadService download = new FileDownloadService();
            download.showCurrentDownloadFile = name => Console.WriteLine("downloading " + name);
            download.FileProgressUploaded = (info, current, all) => Console.WriteLine("downloaded " + info);
            download.AlreadyProgressUploaded = (info, current, all) => Console.WriteLine("download done: " + info + " bytes");
            download.watiServerLinkProgress = upload.watiServerLinkProgress;
            // DownloadFile writes to the folder combined with the given name, so this is the file
            // it creates.
            string localPath = Path.Combine(args[1], Path.GetFileName(args[0]));
            download.DownloadFile(args[1], Path.GetFileName(args[0]), serverPath);
            Console.WriteLine(localPath + ": " + new FileInfo(localPath).Length + " bytes");
        }
    }
}

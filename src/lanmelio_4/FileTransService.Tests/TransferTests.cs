using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace FileTransService.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// One piece of an upload or download is MaxByte bytes, as the counts below show.
        /// </summary>
        private const int Piece = FileUploadService.MaxByte;

        [Fact]
        public void UploadedFileDownloadsByteForByte()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();
                byte[] bytes = server.WriteLocalFile("a.bin", Piece * 5 / 2);
                List<string> pieces = new List<string>();
                FileUploadService upload = new FileUploadService();
                upload.FileProgressUploaded = (info, current, all) => pieces.Add(info);

                Dictionary<string, string> uploaded = upload.UploadFile(server.LocalPath("a.bin"));

                // 2.5 pieces round up to three, one FileProgressUploaded call each.
                Assert.Equal(3, pieces.Count);
                // The result is keyed by the local path, and its value is the path on the server.
                string serverPath = uploaded[server.LocalPath("a.bin")];
                new FileDownloadService().DownloadFile(server.LocalPath("down"), "a.bin", serverPath);
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(server.LocalPath("down"), "a.bin")));
            }
        }

        [Fact]
        public void FileTheServerHoldsIsNotSentAgain()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();
                server.WriteLocalFile("a.bin", 100);
                new FileUploadService().UploadFile(server.LocalPath("a.bin"));
                List<string> already = new List<string>();
                FileUploadService upload = new FileUploadService();
                upload.AlreadyProgressUploaded = (info, current, all) => already.Add(info + " " + current + "/" + all);

                // The first upload stored the same content, so this one sends nothing and reports
                // once with the length 100 as info, current 0 and all 1, yet still returns the one
                // pair.
                Dictionary<string, string> uploaded = upload.UploadFile(server.LocalPath("a.bin"));

                Assert.Equal(new[] { "100 0/1" }, already);
                Assert.Single(uploaded);
            }
        }

        [Fact]
        public void MissingOrUnreadableLocalFileUploadsNothing()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();

                Assert.Empty(new FileUploadService().UploadFile(server.LocalPath("missing.bin")));
                Assert.False(Directory.Exists(server.StorePath));
                server.WriteLocalFile("a.bin", 100);
                // FileShare.None keeps UploadFile from reading the file; it returns an empty
                // result rather than throwing.
                using (new FileStream(server.LocalPath("a.bin"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.Empty(new FileUploadService().UploadFile(server.LocalPath("a.bin")));
                }
            }
        }

        [Fact]
        public void DownloadThatCannotWriteReportsOnceAndStops()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();
                server.WriteLocalFile("a.bin", Piece * 5 / 2);
                string serverPath = new FileUploadService().UploadFile(server.LocalPath("a.bin")).Values.Single();
                int errors = 0;
                FileDownloadService download = new FileDownloadService();
                download.downloadError = () => errors++;

                // The download target is this same locked file, so writing fails: the handler is
                // called once, not once per piece, and the second download, which has no handler,
                // must not throw.
                using (new FileStream(server.LocalPath("a.bin"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    download.DownloadFile(server.LocalPath(""), "a.bin", serverPath);
                    new FileDownloadService().DownloadFile(server.LocalPath(""), "a.bin", serverPath);
                }

                Assert.Equal(1, errors);
            }
        }

        [Fact]
        public void ListOfFilesDownloadsEachPair()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();
                byte[] first = server.WriteLocalFile("a.bin", 10);
                byte[] second = server.WriteLocalFile("b.bin", Piece + 10);
                FileUploadService upload = new FileUploadService();
                List<string> serverPaths = new List<string>
                {
                    upload.UploadFile(server.LocalPath("a.bin")).Values.Single(),
                    upload.UploadFile(server.LocalPath("b.bin")).Values.Single()
                };

                // The list overload pairs local targets with server paths by position; the down
                // folder is not created beforehand.
                new FileDownloadService().DownloadFile(new List<string> { server.LocalPath("down/a.bin"), server.LocalPath("down/b.bin") }, serverPaths);

                Assert.Equal(first, File.ReadAllBytes(server.LocalPath("down/a.bin")));
                Assert.Equal(second, File.ReadAllBytes(server.LocalPath("down/b.bin")));
            }
        }

        [Fact]
        public void StopEndsUploadAndDownloadAfterThePiece()
        {
            using (TestServer server = new TestServer())
            {
                server.Server.Start();
                server.WriteLocalFile("a.bin", Piece * 3);
                FileUploadService upload = new FileUploadService();
                string serverPath = upload.UploadFile(server.LocalPath("a.bin")).Values.Single();
                upload.FileProgressUploaded = (info, current, all) => upload.IsStopUpload = true;
                // Appending changes the length and hash, so the next upload has to send the file
                // again rather than finding it on the server.
                File.AppendAllText(server.LocalPath("a.bin"), "changed");

                // Stopping in the first piece's callback ends the upload and returns an empty
                // result.
                Assert.Empty(upload.UploadFile(server.LocalPath("a.bin")));

                FileDownloadService download = new FileDownloadService();
                download.FileProgressUploaded = (info, current, all) => download.IsStopUpload = true;
                download.DownloadFile(server.LocalPath("down"), "a.bin", serverPath);
                // The download stopped after its first piece, leaving exactly one piece on disk.
                Assert.Equal(Piece, new FileInfo(server.LocalPath("down/a.bin")).Length);
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace FileTransService.Tests
{
    public class WaitServerLinkTests
    {
        [Fact]
        public void UploadWaitsForTheServerThenSendsTheFile()
        {
            using (TestServer server = new TestServer())
            {
                server.WriteLocalFile("a.bin", 100);
                List<int> states = new List<int>();
                FileUploadService upload = new FileUploadService();
                upload.watiServerLinkProgress = StartOnThirdTry(server, states);

                string serverPath = upload.UploadFile(server.LocalPath("a.bin")).Values.Single();

                Assert.Equal(new[] { 0, 0, 0, 0, 1 }, states);
                Assert.Equal(100, PubData.Sp_Convert.GetFileLength(serverPath));
            }
        }

        [Fact]
        public void DownloadWaitsForTheServerThenWritesTheFileOnce()
        {
            using (TestServer server = new TestServer())
            {
                // MaxByte plus 100 bytes spans two pieces, so the download makes more than one
                // read once the server is up.
                byte[] bytes = server.WriteLocalFile("a.bin", FileUploadService.MaxByte + 100);
                Directory.CreateDirectory(Path.Combine(server.StorePath, "CloudFiles", "file"));
                // The file is put straight into the store, bypassing upload, so only the download
                // path is tested.
                File.Copy(server.LocalPath("a.bin"), Path.Combine(server.StorePath, "CloudFiles", "file", "a.bin"));
                List<int> states = new List<int>();
                FileDownloadService download = new FileDownloadService();
                download.watiServerLinkProgress = StartOnThirdTry(server, states);

                download.DownloadFile(server.LocalPath("down"), "a.bin", PubData.ServerPath + @"file\a.bin");

                Assert.Equal(new[] { 0, 0, 0, 0, 1 }, states);
                // Equal bytes show that no piece was written twice after the failed tries.
                Assert.Equal(bytes, File.ReadAllBytes(server.LocalPath("down/a.bin")));
            }
        }

        private static WaitServerLinkProgress StartOnThirdTry(TestServer server, List<int> states)
        {
            return (dt, times, state) =>
            {
                states.Add(state);
                if (times == 3 && state == 0)
                {
                    server.Server.Start();
                }
            };
        }
    }
}

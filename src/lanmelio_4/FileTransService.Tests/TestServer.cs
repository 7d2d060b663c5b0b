using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ConvertServer;
using Xunit;

// The tests share the one convert client of JsmSoapService.PubData, each pointing it at its own server.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileTransService.Tests
{
    /// <summary>
    /// The stand-in convert web service on a free port of this machine, with the client pointed at it,
    /// and a folder of local files; Dispose stops it and deletes both folders.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public readonly string StorePath;
        public readonly ConvertWebService Server;

        public TestServer()
        {
            // Port 0 lets the system pick a free port. The listener is stopped again so the server
            // can bind that port.
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();

            // Only the local folder is made. The store folder must not exist until something is
            // uploaded, which a test checks.
            Directory.CreateDirectory(LocalPath(""));
            StorePath = Path.Combine(_root, "store");
            Server = new ConvertWebService(port, StorePath);
            // This sets the one shared client, which is why tests must not run in parallel.
            JsmSoapService.PubData.ConvertService.Url = Server.Url;
        }

        public string LocalPath(string name)
        {
            return Path.Combine(_root, "local", name);
        }

        public byte[] WriteLocalFile(string name, int length)
        {
            byte[] bytes = new byte[length];
            // Seeding with the length makes equal-length files identical across runs.
            new Random(length).NextBytes(bytes);
            File.WriteAllBytes(LocalPath(name), bytes);
            return bytes;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(_root, true);
        }
    }
}

// Stand-in for the remote convert web service, which cannot be had here: see ConvertWebService.
using System;
using System.IO;
using System.Threading;

namespace ConvertServer
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string storePath = args.Length > 1 ? args[1] : "store";
            ConvertWebService server = new ConvertWebService(port, storePath);
            server.Start();
            Console.WriteLine("convert web service at " + server.Url + ", files in " + Path.GetFullPath(storePath));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

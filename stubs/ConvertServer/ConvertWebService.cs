// Stand-in for the remote convert web service (the file server's SOAP service, which cannot be had here).
// It answers the SOAP 1.1 calls that the JsmSoapService client sends, with the files kept under a folder
// of this machine: a server path such as D:\CloudFiles\file\ab\cd\<md5>-12.txt is that folder's
// CloudFiles/file/ab/cd/<md5>-12.txt.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace ConvertServer
{
    public class ConvertWebService
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _storePath;

        public string Url { get; private set; }

        public ConvertWebService(int port, string storePath)
        {
            Url = "http://localhost:" + port + "/convert.asmx";
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _storePath = storePath;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = (XmlElement)request.SelectSingleNode("/*/*[local-name()='Body']/*");
                string name = call.LocalName;
                string result = Call(name, call);
                body = "<" + name + "Response xmlns=\"http://tempuri.org/\">"
                    + (result == null ? "" : "<" + name + "Result>" + SecurityElement.Escape(result) + "</" + name + "Result>")
                    + "</" + name + "Response>";
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Call(string name, XmlElement call)
        {
            switch (name)
            {
                case "HelloWorld":
                    return "Hello World";
                case "isFile":
                    return File.Exists(MapPath(call)) ? "true" : "false";
                case "GetFileLength":
                    FileInfo file = new FileInfo(MapPath(call));
                    return file.Exists ? file.Length.ToString() : "0";
                case "ReceiveString":
                    return ReceiveString(MapPath(call), Convert.FromBase64String(Argument(call, "data")), int.Parse(Argument(call, "index")));
                case "downfile":
                    return downfile(MapPath(call), int.Parse(Argument(call, "length")), int.Parse(Argument(call, "index")), int.Parse(Argument(call, "size")));
                default:
                    throw new NotSupportedException(name + " is not a call of the convert web service");
            }
        }

        private static string ReceiveString(string path, byte[] data, int index)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = new FileStream(path, index == 0 ? FileMode.Create : FileMode.Append))
            {
                stream.Write(data, 0, data.Length);
            }
            return null;
        }

        private static string downfile(string path, int length, int index, int size)
        {
            if (!File.Exists(path)) return "";
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                stream.Position = (long)index * size;
                byte[] buffer = new byte[Math.Max(0, Math.Min(length, stream.Length - stream.Position))];
                stream.Read(buffer, 0, buffer.Length);
                return Convert.ToBase64String(buffer);
            }
        }

        private string MapPath(XmlElement call)
        {
            string[] parts = Regex.Replace(Argument(call, "path"), "^[A-Za-z]:", "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return Path.Combine(_storePath, string.Join(Path.DirectorySeparatorChar.ToString(), parts));
        }

        private static string Argument(XmlElement call, string name)
        {
            return call.SelectSingleNode("*[local-name()='" + name + "']").InnerText;
        }
    }
}

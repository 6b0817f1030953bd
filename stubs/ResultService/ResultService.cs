// Stand-in for the online results service. It keeps uploaded results in memory and answers the
// two requests the library makes: the upload to /receiver/... and the lookup of
// .../benchmarkRun?resultUuid=<guid>. It listens on 127.0.0.1 only and is reached as an HTTP
// proxy, so it reads absolute-form request lines and takes any host name.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace ResultService
{
    public sealed class ResultServiceHost : IDisposable
    {
        private readonly TcpListener m_Listener;
        private readonly ConcurrentDictionary<string, string> m_Results = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Port 0 takes a free port; Port tells which.
        /// </summary>
        public ResultServiceHost(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// The result XML uploaded under this result id, or null.
        /// </summary>
        public string GetResult(string resultId)
        {
            string result;
            return m_Results.TryGetValue(resultId, out result) ? result : null;
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ResultService.exe PORT");
                return 2;
            }
            using (var host = new ResultServiceHost(port))
            {
                Console.WriteLine("Results service listening on 127.0.0.1:" + host.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string[] requestLine = ReadLine(stream).Split(' ');
                    string host = "";
                    int length = 0;
                    bool expectContinue = false;
                    for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                        string value = line.Substring(colon + 1).Trim();
                        if (name == "host")
                            host = value;
                        else if (name == "content-length")
                            length = int.Parse(value);
                        else if (name == "expect")
                            expectContinue = value.ToLowerInvariant() == "100-continue";
                    }
                    if (expectContinue)
                    {
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length; )
                    {
                        int count = stream.Read(body, read, length - read);
                        if (count == 0)
                            throw new IOException("Request body ended early");
                        read += count;
                    }

                    Uri target = new Uri(new Uri("http://" + host), requestLine[1]);
                    Respond(stream, requestLine[0], target, Encoding.UTF8.GetString(body));
                }
                catch (Exception e)
                {
                    Reply(stream, 400, "text/plain", e.Message);
                }
            }
        }

        private void Respond(Stream stream, string method, Uri target, string body)
        {
            string page = "http://" + target.Authority + "/result/";
            if (method == "GET" && target.AbsolutePath.EndsWith("/benchmarkRun"))
            {
                string id = QueryValue(target, "resultUuid");
                if (id == null || !m_Results.ContainsKey(id))
                {
                    Reply(stream, 404, "text/plain", "No such result");
                    return;
                }
                Reply(stream, 200, "application/json",
                    "{\"landingUri\": \"" + page + id + "\", \"resultUuid\": \"" + id + "\"}");
            }
            else if (method == "POST" && target.AbsolutePath.StartsWith("/receiver/"))
            {
                var document = new XmlDocument();
                try
                {
                    document.LoadXml(body);
                }
                catch (XmlException e)
                {
                    Reply(stream, 400, "text/plain", "Result is not XML: " + e.Message);
                    return;
                }
                XmlNode id = document.SelectSingleNode("//info[name=\"result_id\"]/value");
                if (id == null || id.InnerText.Trim().Length == 0)
                {
                    Reply(stream, 400, "text/plain", "Result has no result_id");
                    return;
                }
                m_Results[id.InnerText.Trim()] = body;
                Reply(stream, 200, "text/plain", page + id.InnerText.Trim());
            }
            else
            {
                Reply(stream, 404, "text/plain", "Not found");
            }
        }

        private static string QueryValue(Uri target, string name)
        {
            foreach (string pair in target.Query.TrimStart('?').Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && pair.Substring(0, equals) == name)
                {
                    return Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
            }
            return null;
        }

        private static void Reply(Stream stream, int status, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
            Write(stream, "HTTP/1.1 " + status + " " + reason + "\r\n" +
                "Content-Type: " + contentType + "; charset=utf-8\r\n" +
                "Content-Length: " + body.Length + "\r\n" +
                "Connection: close\r\n\r\n");
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads one CRLF-ended line of the request head, byte by byte so the body stays unread.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                    throw new IOException("Connection closed in the request head");
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }
    }
}

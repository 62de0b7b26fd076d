// Stand-in for the game's ad and watchdog servers (assets.adserver.example, cgi.watch-service.example): serves stubs/ServerFiles on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Stubs
{
    public static class LocalServer
    {
        static readonly string[] Hosts = { "assets.adserver.example", "cgi.watch-service.example" };
        static readonly object gate = new object();
        static string baseUrl;
        static TcpListener listener;

        public static string BaseUrl
        {
            get { lock (gate) { return baseUrl ?? Override(); } }
        }

        public static string Root { get; private set; }

        static string Override()
        {
            string s = Environment.GetEnvironmentVariable("PROGRAM_SERVER");
            return string.IsNullOrEmpty(s) ? null : s.TrimEnd('/');
        }

        public static string Start()
        {
            lock (gate)
            {
                if (baseUrl != null) return baseUrl;
                string over = Override();
                if (over != null) return baseUrl = over;
                Root = FindRoot();
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var t = new Thread(AcceptLoop) { IsBackground = true, Name = "LocalServer" };
                t.Start(listener);
                baseUrl = "http://127.0.0.1:" + port;
                return baseUrl;
            }
        }

        public static string Rewrite(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            foreach (string scheme in new[] { "http://", "https://" })
            {
                if (!url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase)) continue;
                string rest = url.Substring(scheme.Length);
                foreach (string host in Hosts)
                {
                    if (!rest.StartsWith(host, StringComparison.OrdinalIgnoreCase)) continue;
                    string tail = rest.Substring(host.Length);
                    if (tail.Length > 0 && tail[0] != '/' && tail[0] != '?' && tail[0] != ':') continue;
                    if (tail.StartsWith(":"))
                    {
                        int cut = tail.IndexOfAny(new[] { '/', '?' });
                        tail = cut < 0 ? "" : tail.Substring(cut);
                    }
                    return Start() + tail;
                }
            }
            return url;
        }

        static string FindRoot()
        {
            string env = Environment.GetEnvironmentVariable("PROGRAM_SERVER_FILES");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            try
            {
                string assets = Engine.AssetsPath;
                if (!string.IsNullOrEmpty(assets))
                {
                    string p = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(assets).TrimEnd('/', '\\')), "stubs", "ServerFiles");
                    if (Directory.Exists(p)) return p;
                }
            }
            catch (Exception) { }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "stubs", "ServerFiles");
                    if (Directory.Exists(p)) return p;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "stubs", "ServerFiles");
        }

        static void AcceptLoop(object state)
        {
            var l = (TcpListener)state;
            while (true)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(c));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream s = client.GetStream();
                    string head = ReadHead(s);
                    if (head == null) return;
                    string[] first = head.Split('\n')[0].Trim().Split(' ');
                    if (first.Length < 2) { Reply(s, 400, "Bad Request", "text/plain", Encoding.ASCII.GetBytes("bad request"), false); return; }
                    string method = first[0].ToUpperInvariant();
                    if (method != "GET" && method != "HEAD") { Reply(s, 405, "Method Not Allowed", "text/plain", Encoding.ASCII.GetBytes("method not allowed"), false); return; }
                    string file = MapPath(first[1]);
                    if (file == null || !File.Exists(file)) { Reply(s, 404, "Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"), method == "HEAD"); return; }
                    Reply(s, 200, "OK", ContentType(file), File.ReadAllBytes(file), method == "HEAD");
                }
                catch (Exception) { }
            }
        }

        static string ReadHead(NetworkStream s)
        {
            var sb = new StringBuilder();
            var buf = new byte[1];
            while (sb.Length < 16384)
            {
                int n = s.Read(buf, 0, 1);
                if (n <= 0) return sb.Length > 0 ? sb.ToString() : null;
                sb.Append((char)buf[0]);
                if (sb.Length >= 4 && sb[sb.Length - 1] == '\n' && (sb[sb.Length - 2] == '\n' || (sb[sb.Length - 2] == '\r' && sb[sb.Length - 3] == '\n')))
                    return sb.ToString();
            }
            return sb.ToString();
        }

        static string MapPath(string target)
        {
            int q = target.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) target = target.Substring(0, q);
            if (target.StartsWith("http://") || target.StartsWith("https://"))
            {
                int slash = target.IndexOf('/', target.IndexOf("//") + 2);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            string path = Uri.UnescapeDataString(target).TrimStart('/');
            string root = Path.GetFullPath(Root);
            string full = Path.GetFullPath(Path.Combine(root, path));
            if (!full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)) return null;
            return full;
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".php": case ".json": return "application/json";
                default: return "text/plain; charset=utf-8";
            }
        }

        static void Reply(NetworkStream s, int code, string reason, string type, byte[] body, bool headOnly)
        {
            string h = "HTTP/1.1 " + code + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] hb = Encoding.ASCII.GetBytes(h);
            s.Write(hb, 0, hb.Length);
            if (!headOnly) s.Write(body, 0, body.Length);
            s.Flush();
        }
    }
}

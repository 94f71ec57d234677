// Stand-in for the game's servers: HTTP (version, pay, form echo, files from a folder) and a TCP echo, on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public class GameServer : IDisposable
    {
        readonly string folder;
        readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        HttpListener http;
        TcpListener tcp;

        public GameServer(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        public string HttpUrl { get; private set; }
        public int TcpPort { get; private set; }

        public void Start()
        {
            for (int attempt = 0; http == null; attempt++)
            {
                int port = FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                    http = listener;
                    HttpUrl = "http://127.0.0.1:" + port + "/";
                }
                catch (HttpListenerException) when (attempt < 5)
                {
                    listener.Close();
                }
            }
            tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            Task.Run(HttpLoop);
            Task.Run(TcpLoop);
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop()
        {
            if (http != null)
            {
                http.Close();
                http = null;
            }
            if (tcp != null)
            {
                tcp.Stop();
                tcp = null;
            }
            foreach (TcpClient c in clients.Keys)
            {
                c.Close();
            }
            clients.Clear();
        }

        public void Dispose()
        {
            Stop();
        }

        async Task HttpLoop()
        {
            HttpListener listener = http;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            HttpListenerResponse res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                string name = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
                byte[] body;
                if (ctx.Request.HttpMethod == "POST")
                {
                    List<KeyValuePair<string, string>> form = ReadForm(ctx.Request);
                    if (name == "version.php")
                    {
                        body = ReadFile("version.json");
                    }
                    else if (name == "pay.php")
                    {
                        JsonObject answer = new JsonObject { ["status"] = "unpaid" };
                        foreach (KeyValuePair<string, string> f in form)
                        {
                            if (f.Key != "status")
                            {
                                answer[f.Key] = f.Value;
                            }
                        }
                        body = Encoding.UTF8.GetBytes(answer.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                    }
                    else
                    {
                        List<string> pairs = form.ConvertAll(f => f.Key + "=" + f.Value);
                        body = Encoding.UTF8.GetBytes(string.Join("&", pairs));
                    }
                }
                else
                {
                    body = ReadFile(path.TrimStart('/'));
                }
                if (body == null)
                {
                    res.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("Not Found");
                }
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                res.StatusCode = 500;
                byte[] msg = Encoding.UTF8.GetBytes(e.Message);
                res.OutputStream.Write(msg, 0, msg.Length);
            }
            finally
            {
                res.Close();
            }
        }

        // The bytes of a file under the folder; null when missing or outside it.
        byte[] ReadFile(string relative)
        {
            string full = Path.GetFullPath(Path.Combine(folder, relative));
            bool inside = full.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            return inside && File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        // Fields of a url-encoded or multipart form, in order.
        static List<KeyValuePair<string, string>> ReadForm(HttpListenerRequest req)
        {
            string text;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            string type = req.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                Regex part = new Regex("name=\"?([^\";\\r\\n]*)\"?[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*?)\\r\\n--", RegexOptions.Singleline);
                foreach (Match m in part.Matches(text))
                {
                    form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value));
                }
                return form;
            }
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
            }
            return form;
        }

        async Task TcpLoop()
        {
            TcpListener listener = tcp;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                clients[client] = true;
                _ = Task.Run(() => Echo(client));
            }
        }

        async Task Echo(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[8192];
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, n);
                }
            }
            catch (Exception)
            {
                // The client went away or the server stopped.
            }
            finally
            {
                bool removed;
                clients.TryRemove(client, out removed);
                client.Close();
            }
        }
    }
}

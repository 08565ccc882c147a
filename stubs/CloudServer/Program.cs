// Stand-in for the maker's web services, which can't be had here: one small loopback HTTP
// server (HttpListener on 127.0.0.1) answering the routes these parts call from the files in its
// data folder. Start: CloudServer.exe --port 8080 --data DIR
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace CloudServer
{
    public partial class Server
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Action<HttpListenerContext>> _routes = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Routes whose path goes on with parameters: "METHOD /path/" prefixes.</summary>
        readonly Dictionary<string, Action<HttpListenerContext>> _prefixRoutes = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase);

        public Server(int port, string dataFolder)
        {
            BaseUrl = $"http://127.0.0.1:{port}/";
            DataFolder = Path.GetFullPath(dataFolder);
            _listener.Prefixes.Add(BaseUrl);
            AddUpdateRoutes();
            AddSignInRoutes();
        }

        public string BaseUrl { get; }
        public string DataFolder { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop() => _listener.Close();

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            try
            {
                Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
                var key = request.HttpMethod + " " + request.Url.AbsolutePath;
                var prefixRoute = _prefixRoutes.FirstOrDefault(p => key.StartsWith(p.Key, StringComparison.OrdinalIgnoreCase)).Value;
                if (_routes.TryGetValue(key, out var route) || (route = prefixRoute) != null)
                {
                    route(context);
                }
                else if (request.HttpMethod == "GET" && request.Url.AbsolutePath.StartsWith("/files/"))
                {
                    SendFile(context.Response, Path.Combine(DataFolder, Uri.UnescapeDataString(request.Url.AbsolutePath.Substring(7))));
                }
                else
                {
                    Send(context.Response, 404, "text/plain", "No such route.");
                }
            }
            catch (Exception e)
            {
                Send(context.Response, 500, "text/plain", e.Message);
            }
        }

        internal static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        internal static void Send(HttpListenerResponse response, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        static void SendFile(HttpListenerResponse response, string path)
        {
            if (!File.Exists(path))
            {
                Send(response, 404, "text/plain", "No such file.");
                return;
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = new FileInfo(path).Length;
            using (var file = File.OpenRead(path))
            {
                file.CopyTo(response.OutputStream);
            }
            response.Close();
        }
    }

    internal static class Program
    {
        static int Main(string[] args)
        {
            var port = 8080;
            var data = ".";
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            var server = new Server(port, data);
            server.Start();
            Console.WriteLine($"CloudServer listening on {server.BaseUrl}, data in {server.DataFolder}");
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}

// Working replacement for the asset and media hosts that the code names: serves a folder over HTTP on 127.0.0.1 as a proxy, by host and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    public static class AssetServer
    {
        static readonly Dictionary<string, string> servers = new Dictionary<string, string>();

        // `GET http://assets.example/a/b.jpg` (or `GET /a/b.jpg` with `Host: assets.example`) answers
        // <folder>/assets.example/a/b.jpg. Points HttpClient.DefaultProxy here and returns the base URL.
        public static string Start(string folder)
        {
            folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            string baseUrl;
            lock (servers)
            {
                if (!servers.TryGetValue(folder, out baseUrl))
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    baseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                    servers[folder] = baseUrl;
                    string root = folder;
                    Task.Run(async () =>
                    {
                        while (true)
                        {
                            var connection = await listener.AcceptTcpClientAsync();
                            _ = Task.Run(() => Serve(connection, root));
                        }
                    });
                }
            }
            HttpClient.DefaultProxy = new WebProxy(baseUrl);
            return baseUrl;
        }

        static async Task Serve(TcpClient connection, string folder)
        {
            using (connection)
            {
                try
                {
                    var stream = connection.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = ((await reader.ReadLineAsync()) ?? "").Split(' ');
                    string host = null, line;
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    {
                        if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        {
                            host = line.Substring(5).Trim().Split(':')[0];
                        }
                    }
                    byte[] body = null;
                    string status = "404 Not Found";
                    if (request.Length != 3)
                    {
                        status = "400 Bad Request";
                    }
                    else if (request[0] != "GET")
                    {
                        status = "405 Method Not Allowed";
                    }
                    else
                    {
                        string target = request[1].Split('?')[0];
                        if (!target.StartsWith("/"))
                        {
                            Uri.TryCreate(target, UriKind.Absolute, out var uri);
                            host = uri?.Host;
                            target = uri?.AbsolutePath ?? "";
                        }
                        string file = Path.GetFullPath(Path.Combine(folder, (host ?? "").ToLowerInvariant(),
                            Uri.UnescapeDataString(target).TrimStart('/')));
                        if (file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file))
                        {
                            body = File.ReadAllBytes(file);
                            status = "200 OK";
                        }
                    }
                    body = body ?? Encoding.ASCII.GetBytes(status);
                    var head = "HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length +
                        "\r\nContent-Type: " + (status[0] == '2' ? TypeOf(request[1]) : "text/plain") +
                        "\r\nConnection: close\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                    await stream.WriteAsync(body);
                }
                catch (Exception e) when (e is IOException || e is SocketException)
                {
                }
            }
        }

        static string TypeOf(string path)
        {
            switch (Path.GetExtension(path.Split('?')[0]).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".m3u8": return "application/vnd.apple.mpegurl";
                case ".ogg": return "audio/ogg";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }
    }
}

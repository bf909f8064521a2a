// Stand-in for Giphy's web API (upload.giphy.com and api.giphy.com): a small HTTP server on
// 127.0.0.1, reached as an HTTP proxy (set http_proxy to ProxyUrl), that keeps uploaded GIFs and
// answers their ids and URLs in Giphy's JSON shape. It never contacts the real hosts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Giphy
{
    /// <summary>
    /// Answers POST http://upload.giphy.com/v1/gifs (multipart form with a "file" part) with
    /// {"data":{"id":...}} and GET http://api.giphy.com/v1/gifs/{id} with
    /// {"data":{"id":...,"url":...}}; anything else is 404. One request a connection.
    /// </summary>
    public class GiphyServer
    {
        private readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
        private int count;

        /// <summary>When true, every request is answered with 500 Internal Server Error.</summary>
        public bool Fail { get; set; }

        /// <summary>The port on 127.0.0.1 after Start.</summary>
        public int Port { get; private set; }

        /// <summary>The value for http_proxy that sends requests here, e.g. http://127.0.0.1:40000/.</summary>
        public string ProxyUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>The uploaded files' bytes by id.</summary>
        public IReadOnlyDictionary<string, byte[]> Files { get { return files; } }

        /// <summary>Starts listening on a free port of 127.0.0.1 and returns it.</summary>
        public int Start()
        {
            var running = new TcpListener(IPAddress.Loopback, 0);
            running.Start();
            Port = ((IPEndPoint)running.LocalEndpoint).Port;
            Task.Run(() => Accept(running));
            return Port;
        }

        /// <summary>The public URL the stand-in gives for an uploaded id.</summary>
        public string UrlOf(string id)
        {
            return "https://giphy.com/gifs/" + id;
        }

        private async Task Accept(TcpListener running)
        {
            while (true)
            {
                TcpClient client;
                try { client = await running.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                // Head: request line and headers, up to the blank line.
                var received = new MemoryStream();
                var buffer = new byte[8192];
                int headEnd;
                while ((headEnd = received.ToArray().AsSpan().IndexOf("\r\n\r\n"u8)) < 0)
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0) return;
                    received.Write(buffer, 0, n);
                }
                var all = received.ToArray();
                var lines = Encoding.ASCII.GetString(all, 0, headEnd).Split("\r\n");
                var requestLine = lines[0].Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 1; i < lines.Length; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    if (colon > 0) headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }

                // Body: Content-Length bytes after the blank line.
                string value;
                int length = headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0;
                var body = new MemoryStream();
                body.Write(all, headEnd + 4, all.Length - headEnd - 4);
                while (body.Length < length)
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0) break;
                    body.Write(buffer, 0, n);
                }

                // A proxied request names the whole URL; a direct one names the path and a Host.
                var target = requestLine[1];
                var uri = target.StartsWith("/") ? new Uri("http://" + (headers.TryGetValue("Host", out value) ? value : "localhost") + target) : new Uri(target);
                int status;
                var answer = Answer(requestLine[0], uri, headers, body.ToArray(), out status);
                var bytes = Encoding.UTF8.GetBytes(answer);
                var reason = status == 200 ? "OK" : status == 400 ? "Bad Request" : status == 404 ? "Not Found" : "Internal Server Error";
                var head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: application/json\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(bytes);
            }
        }

        private string Answer(string method, Uri uri, Dictionary<string, string> headers, byte[] body, out int status)
        {
            if (Fail)
            {
                status = 500;
                return Meta(500, "Internal Server Error");
            }

            var path = uri.AbsolutePath.TrimEnd('/');
            if (method == "POST" && uri.Host == "upload.giphy.com" && path == "/v1/gifs")
            {
                string type;
                byte[] file = null;
                if (headers.TryGetValue("Content-Type", out type)) file = FilePart(type, body);
                if (file == null)
                {
                    status = 400;
                    return Meta(400, "No file");
                }
                var id = "gif" + Interlocked.Increment(ref count);
                files[id] = file;
                status = 200;
                return "{\"data\":{\"id\":\"" + id + "\"}," + MetaField(200, "OK") + "}";
            }

            if (method == "GET" && uri.Host == "api.giphy.com" && path.StartsWith("/v1/gifs/"))
            {
                var id = Uri.UnescapeDataString(path.Substring("/v1/gifs/".Length));
                if (files.ContainsKey(id))
                {
                    status = 200;
                    return "{\"data\":{\"type\":\"gif\",\"id\":\"" + id + "\",\"url\":\"" + UrlOf(id) + "\"}," + MetaField(200, "OK") + "}";
                }
            }

            status = 404;
            return Meta(404, "Not Found");
        }

        private static string Meta(int status, string message)
        {
            return "{\"data\":[]," + MetaField(status, message) + "}";
        }

        private static string MetaField(int status, string message)
        {
            return "\"meta\":{\"status\":" + status + ",\"msg\":\"" + message + "\"}";
        }

        /// <summary>The bytes of the multipart form's part named "file", or null.</summary>
        private static byte[] FilePart(string contentType, byte[] body)
        {
            var found = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
            if (!contentType.StartsWith("multipart/form-data") || !found.Success) return null;
            var delimiter = Encoding.ASCII.GetBytes("--" + found.Groups[1].Value);
            var span = new ReadOnlySpan<byte>(body);
            int at = span.IndexOf(delimiter);
            while (at >= 0)
            {
                int start = at + delimiter.Length + 2;
                if (start > body.Length) return null;
                int next = span.Slice(start).IndexOf(delimiter);
                if (next < 0) return null;
                next += start;
                int headEnd = span.Slice(start, next - start).IndexOf("\r\n\r\n"u8);
                if (headEnd >= 0)
                {
                    var partHead = Encoding.ASCII.GetString(body, start, headEnd);
                    if (Regex.IsMatch(partHead, ";\\s*name=\"?file\"?(;|\\s|$)"))
                    {
                        int dataStart = start + headEnd + 4;
                        return span.Slice(dataStart, next - 2 - dataStart).ToArray();
                    }
                }
                at = next;
            }
            return null;
        }
    }
}

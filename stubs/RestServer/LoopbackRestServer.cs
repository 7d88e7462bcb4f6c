/*
 * Stand-in for the web server that 007's WebApi, WebApiTable and FilesWebApi talk to, which cannot be
 * had here. A small HTTP server on http://127.0.0.1:<free port>/ (System.Net.HttpListener), started
 * in-process; it keeps JSON items per table and the uploaded files in memory. Give the library its
 * address through WebApiTable's ApiUrl, e.g. server.Url + "Stations". Routes, as 007 calls them:
 *   POST   {table} or {table}/   JSON item -> 201 + stored item (an item without id, or id 0, gets the
 *                                next number); same id again -> 409; empty body -> 400
 *   PUT    {table}/              JSON item -> 200 + stored item, replaced by id; unknown id -> 404
 *   GET    {table}[?Field=value] -> 200 + JSON array of the items whose fields match
 *   GET    {table}/Count[?...]   -> 200 + the number of matching items
 *   GET    {table}/{id}          -> 200 + item; unknown id -> 404
 *   DELETE {table}/{id}          -> 200 + the deleted item; unknown id -> 404
 *   POST   {folder}              multipart/form-data -> 200 + JSON array of the stored file names
 *   GET    {folder}/{file name}  -> 200 + the file's bytes
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestServer
{
    public class LoopbackRestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, List<JObject>> _tables = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, Dictionary<string, byte[]>> _files = new Dictionary<string, Dictionary<string, byte[]>>();

        public LoopbackRestServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Listen);
        }

        public string Url { get; }

        public void Dispose() => _listener.Close();

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status;
            byte[] body;
            bool file = false;
            try
            {
                lock (_tables)
                    status = Handle(context.Request, out body, out file);
            }
            catch (Exception exc)
            {
                status = 500;
                body = Json(exc.Message);
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = file ? "application/octet-stream" : "application/json";
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static byte[] Json(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

        private int Handle(HttpListenerRequest request, out byte[] body, out bool file)
        {
            body = null;
            file = false;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
            var slash = path.LastIndexOf('/');
            var folder = slash < 0 ? "" : path.Substring(0, slash);
            var last = path.Substring(slash + 1);
            byte[] content;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                content = memory.ToArray();
            }

            switch (request.HttpMethod)
            {
                case "POST" when (request.ContentType ?? "").StartsWith("multipart/form-data"):
                    if (!_files.TryGetValue(path, out var stored))
                        _files[path] = stored = new Dictionary<string, byte[]>();
                    var names = new List<string>();
                    foreach (var upload in ReadFiles(request.ContentType, content))
                    {
                        stored[upload.Key] = upload.Value;
                        names.Add(upload.Key);
                    }
                    body = Json(names);
                    return 200;

                case "POST":
                {
                    if (content.Length == 0) return 400;
                    var item = JObject.Parse(Encoding.UTF8.GetString(content));
                    var table = Table(path);
                    var id = IdOf(item);
                    if (id == null || id == "0" || id == "")
                    {
                        var ids = table.Select(IdOf).Select(i => int.TryParse(i, out var n) ? n : 0);
                        item[item.Properties().FirstOrDefault(p => p.Name.Equals("id", StringComparison.OrdinalIgnoreCase))?.Name ?? "Id"] =
                            ids.DefaultIfEmpty(0).Max() + 1;
                    }
                    else if (table.Any(i => IdOf(i) == id)) return 409;
                    table.Add(item);
                    body = Json(item);
                    return 201;
                }

                case "PUT":
                {
                    var item = JObject.Parse(Encoding.UTF8.GetString(content));
                    var table = Table(path);
                    var index = table.FindIndex(i => IdOf(i) == IdOf(item));
                    if (index < 0) return 404;
                    table[index] = item;
                    body = Json(item);
                    return 200;
                }

                case "GET":
                    if (last == "Count" && !_tables.ContainsKey(path))
                    {
                        body = Json(Matching(folder, request).Count);
                        return 200;
                    }
                    if (_files.TryGetValue(folder, out var files) && files.TryGetValue(last, out body))
                    {
                        file = true;
                        return 200;
                    }
                    if (!_tables.ContainsKey(path) && _tables.ContainsKey(folder))
                    {
                        var item = _tables[folder].FirstOrDefault(i => IdOf(i) == last);
                        if (item == null) return 404;
                        body = Json(item);
                        return 200;
                    }
                    body = Json(Matching(path, request));
                    return 200;

                case "DELETE":
                {
                    var table = Table(folder);
                    var item = table.FirstOrDefault(i => IdOf(i) == last);
                    if (item == null) return 404;
                    table.Remove(item);
                    body = Json(item);
                    return 200;
                }
            }
            return 405;
        }

        private List<JObject> Table(string name)
        {
            if (!_tables.TryGetValue(name, out var table))
                _tables[name] = table = new List<JObject>();
            return table;
        }

        private static string IdOf(JObject item) => (string)item.GetValue("id", StringComparison.OrdinalIgnoreCase);

        private List<JObject> Matching(string table, HttpListenerRequest request)
        {
            return Table(table).Where(item => request.QueryString.AllKeys.Where(k => k != null)
                .All(k => (string)item.GetValue(k, StringComparison.OrdinalIgnoreCase) == request.QueryString[k])).ToList();
        }

        // The parts of a multipart/form-data body, by the file name of each part's Content-Disposition.
        private static Dictionary<string, byte[]> ReadFiles(string contentType, byte[] content)
        {
            var files = new Dictionary<string, byte[]>();
            var boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(contentType, "boundary=\"?([^\";]+)\"?").Groups[1].Value);
            var start = IndexOf(content, boundary, 0);
            while (start >= 0)
            {
                var partStart = start + boundary.Length + 2; // the line break after the boundary
                var next = IndexOf(content, boundary, partStart);
                if (next < 0) break;
                var headersEnd = IndexOf(content, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                var headers = Encoding.UTF8.GetString(content, partStart, headersEnd - partStart);
                var name = Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?").Groups[1].Value;
                var dataStart = headersEnd + 4;
                var data = new byte[next - 2 - dataStart]; // the line break before the boundary
                Array.Copy(content, dataStart, data, 0, data.Length);
                files[Path.GetFileName(name)] = data;
                start = next;
            }
            return files;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}

// Stand-in: a Buffalo NAS's WebAccess service (the /rpc/ API over a local folder whose top-level folders are the shares)
// and the BuffaloNAS.com name service (/<name>/rpc/... redirects to the NAS), on 127.0.0.1 only.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace WebAccess
{
    /// <summary>The stand-in NAS; usable in-process (tests) or through Program (command line).</summary>
    public sealed class WebAxsServer : IDisposable
    {
        /// <summary>An error answer: HTTP status and the exact text the app matches.</summary>
        sealed class Fail : Exception
        {
            public readonly int Status;
            public Fail(int status, string text) : base(text) { Status = status; }
        }

        /// <summary>
        /// Every request gets this one fixed version, as text from version and as a number in
        /// user_config, whereas a real NAS reports the version of its own firmware.
        /// </summary>
        const string Version = "3.3";
        static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".bmp", "image/bmp" }, { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" },
            { ".pdf", "application/pdf" }, { ".mp3", "audio/mpeg" }, { ".wma", "audio/x-ms-wma" },
            { ".mp4", "video/mp4" }, { ".wmv", "video/x-ms-wmv" }, { ".zip", "application/zip" },
        };
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] PostCommands = { "login", "logout", "share", "cp", "mv", "rm", "mkdir", "purge" };
        static readonly string[] SessionCommands = { "cp", "mv", "rm", "mkdir", "purge" };

        readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, (string Path, DateTime Expires)> _shares = new ConcurrentDictionary<string, (string, DateTime)>();
        HttpListener _listener;
        string _root;
        IDictionary<string, string> _users;
        string _name;

        /// <summary>The port listened on.</summary>
        public int Port { get; private set; }

        /// <summary>http://127.0.0.1:PORT/ : the NAS's own base, and also the BuffaloNAS.com service's base (buffaloNasUrl).</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Starts serving root (top-level folders = shares) for users (name → password), answering for the
        /// BuffaloNAS.com name; port 0 picks a free one. Returns BaseUrl.</summary>
        public string Start(string root, IDictionary<string, string> users, string name, int port = 0)
        {
            _root = Path.GetFullPath(root).TrimEnd('/');
            _users = users ?? new Dictionary<string, string>();
            _name = name;
            for (var attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                _listener = new HttpListener();
                _listener.Prefixes.Add(BaseUrl);
                try { _listener.Start(); break; }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { _listener.Close(); }
            }
            new Thread(Loop) { IsBackground = true, Name = "WebAxsServer" }.Start();
            return BaseUrl;
        }

        /// <summary>Stops serving.</summary>
        public void Stop()
        {
            if (_listener != null && _listener.IsListening)
                _listener.Close();
        }

        public void Dispose() { Stop(); }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Serve(context); } catch (Exception) { }   // stopped (Stop) or the client gone while answering
                });
            }
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                Handle(context.Request, response);
            }
            catch (Fail fail)
            {
                Text(response, fail.Message, fail.Status);
            }
            catch (UnauthorizedAccessException)
            {
                Text(response, "Permission denied", 403);
            }
            catch (Exception e)
            {
                try { Text(response, e.Message, 500); } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var raw = request.RawUrl ?? "/";
            var q = raw.IndexOf('?');
            var rawPath = q < 0 ? raw : raw.Substring(0, q);
            var query = q < 0 ? "" : raw.Substring(q + 1);
            var segs = rawPath.Split('/', StringSplitOptions.RemoveEmptyEntries);

            if (segs.Length >= 2 && segs[0] == "rpc")
            {
                Command(request, response, segs[1], "/" + string.Join("/", segs.Skip(2).Select(Uri.UnescapeDataString)), query);
            }
            else if (segs.Length >= 2 && segs[0] == "axs")
            {
                // share URL: redirects to where the bytes are served
                SharedFile(segs[1]);
                Redirect(response, BaseUrl + "dl/" + string.Join("/", segs)); // still .../axs/<key>/<name>, as the app expects
            }
            else if (segs.Length >= 3 && segs[0] == "dl")
            {
                var path = SharedFile(segs[2]);
                Bytes(response, File.ReadAllBytes(path), ContentType(path), request.HttpMethod == "HEAD");
            }
            else if (segs.Length >= 2 && segs[1] == "rpc")
            {
                // the BuffaloNAS.com name service
                if (_name == null || !string.Equals(Uri.UnescapeDataString(segs[0]), _name, StringComparison.OrdinalIgnoreCase))
                    throw new Fail(404, "Invalid BuffaloNAS.com name");
                Redirect(response, BaseUrl + string.Join("/", segs.Skip(1)) + (q < 0 ? "" : "?" + query));
            }
            else
            {
                throw new Fail(404, "Not found");
            }
        }

        void Command(HttpListenerRequest request, HttpListenerResponse response, string command, string path, string query)
        {
            var method = Array.IndexOf(PostCommands, command) >= 0 ? "POST" : "GET";
            if (request.HttpMethod != method)
                throw new Fail(405, "Method not allowed");
            var form = Form(query);
            if (method == "POST")
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form.AddRange(Form(reader.ReadToEnd()));
            }

            // session: an unknown key is a timed-out session; writes need one
            string user = null;
            var cookie = request.Cookies["webaxs_session"];
            if (cookie != null && command != "login" && !_sessions.TryGetValue(cookie.Value, out user))
                throw new Fail(401, "Session timed out");
            if (user == null && Array.IndexOf(SessionCommands, command) >= 0)
                throw new Fail(403, "Permission denied");

            switch (command)
            {
                case "user_config":
                    Json(response, UserConfig(user));
                    break;
                case "login":
                    {
                        var name = Param(form, "user") ?? "";
                        string password;
                        if (!_users.TryGetValue(name, out password) || password != (Param(form, "password") ?? ""))
                            throw new Fail(401, "Illegal login name or password");
                        var key = Guid.NewGuid().ToString("N");
                        // Sessions here last until logout and never expire by time, so "Session
                        // timed out" comes only for a key this server never issued or has dropped,
                        // while the real service times idle sessions out.
                        _sessions[key] = name;
                        response.AppendHeader("Set-Cookie", "webaxs_session=" + key + "; path=/");
                        Json(response, UserConfig(name));
                        break;
                    }
                case "logout":
                    if (cookie != null)
                        _sessions.TryRemove(cookie.Value, out _);
                    Text(response, "OK");
                    break;
                case "version":
                    Text(response, Version);
                    break;
                case "ls":
                    {
                        var full = Resolve(path, out var depth);
                        IEnumerable<string> entries;
                        if (depth == 0)
                            entries = Directory.GetDirectories(full).Select(d => "/" + Path.GetFileName(d));
                        else if (Directory.Exists(full))
                            entries = Directory.GetFileSystemEntries(full).Select(e => path + "/" + Path.GetFileName(e));
                        else if (File.Exists(full))
                            entries = new[] { path };
                        else
                            throw new Fail(404, "No such file or directory");
                        Json(response, entries.Select(p => Entry(p, user != null)).ToArray());
                        break;
                    }
                case "cat":
                    Bytes(response, File.ReadAllBytes(PlainFile(path)), ContentType(path), false);
                    break;
                case "thumbnail":
                    {
                        var full = PlainFile(path);
                        if (Param(form, "size") == "3L")   // dropped from the sizes at firmware 3.30 (Version)
                            throw new Fail(400, "Syntax error");
                        if (Array.IndexOf(PictureExtensions, Path.GetExtension(full).ToLowerInvariant()) < 0)
                            throw new Fail(415, "Unsupported file type");
                        Bytes(response, File.ReadAllBytes(full), ContentType(full), false); // renders nothing: the picture itself
                        break;
                    }
                case "share":
                    {
                        PlainFile(path);
                        if (!int.TryParse(Param(form, "ttl"), out var ttl))
                            throw new Fail(400, "Syntax error");
                        var key = Guid.NewGuid().ToString("N");
                        _shares[key] = (path, DateTime.UtcNow.AddSeconds(ttl));
                        Text(response, BaseUrl + "axs/" + key + "/" + Uri.EscapeDataString(path.Substring(path.LastIndexOf('/') + 1)));
                        break;
                    }
                case "cp":
                case "mv":
                    CopyOrMove(command == "mv", form.Where(p => p.Key == "src").Select(p => p.Value).ToList(), Param(form, "dst"));
                    Text(response, "OK");
                    break;
                case "rm":
                    {
                        var full = Writable(path);
                        if (Directory.Exists(full))
                            Directory.Delete(full, true);
                        else if (File.Exists(full))
                            File.Delete(full);
                        else
                            throw new Fail(404, "No such file or directory");
                        Text(response, "OK");
                        break;
                    }
                case "mkdir":
                    {
                        var full = Writable(path);
                        if (Directory.Exists(full) || File.Exists(full))
                            throw new Fail(409, "File exists");
                        if (!Directory.Exists(Path.GetDirectoryName(full)))
                            throw new Fail(404, "No such file or directory");
                        Directory.CreateDirectory(full);
                        Text(response, "OK");
                        break;
                    }
                case "purge":
                    if (!Directory.Exists(Resolve(path, out _)))
                        throw new Fail(404, "No such file or directory");
                    Text(response, "OK"); // no thumbnail cache in the stand-in
                    break;
                default:
                    throw new Fail(404, "Not found");
            }
        }

        static object UserConfig(string user)
        {
            return new { webaxs_version = decimal.Parse(Version, System.Globalization.CultureInfo.InvariantCulture), name = user ?? "guest", lang = "en" };
        }

        object Entry(string path, bool writable)
        {
            var full = Resolve(path, out _);
            FileSystemInfo info = Directory.Exists(full) ? new DirectoryInfo(full) : new FileInfo(full);
            var isDirectory = info is DirectoryInfo;
            return new
            {
                name = info.Name,
                path,
                directory = isDirectory,
                writable,
                size = isDirectory ? 0 : ((FileInfo)info).Length,
                atime = Unix(info.LastAccessTimeUtc),
                mtime = Unix(info.LastWriteTimeUtc),
                ctime = Unix(info.CreationTimeUtc),
            };
        }

        static long Unix(DateTime utc) { return new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeSeconds(); }

        /// <summary>Copies or moves each src into dst (a folder), or one src to dst (a new path in an existing folder);
        /// an item of the same name at the target is replaced.</summary>
        void CopyOrMove(bool move, List<string> srcs, string dst)
        {
            if (srcs.Count == 0)
                throw new Fail(400, "Missing file operand");
            if (dst == null)
                throw new Fail(400, "Missing destination file operand");
            string dstFull;
            int dstDepth;
            try { dstFull = Resolve(dst, out dstDepth); }
            catch (Fail) { throw new Fail(404, "Destination does not exist"); }
            if (dstDepth == 0)
                throw new Fail(403, "Permission denied");
            var into = Directory.Exists(dstFull);
            if (!into && File.Exists(dstFull))
                throw new Fail(400, "Destination is not a directory");
            if (!into && (srcs.Count != 1 || !Directory.Exists(Path.GetDirectoryName(dstFull))))
                throw new Fail(404, "Destination does not exist");
            foreach (var src in srcs)
            {
                var srcFull = Writable(src);
                var isDirectory = Directory.Exists(srcFull);
                if (!isDirectory && !File.Exists(srcFull))
                    throw new Fail(404, "No such file or directory");
                var target = into ? Path.Combine(dstFull, Path.GetFileName(srcFull)) : dstFull;
                if (isDirectory && (target == srcFull || target.StartsWith(srcFull + "/", StringComparison.Ordinal)))
                    throw new Fail(400, move ? "Cannot move a directory into itself" : "Cannot copy a directory into itself");
                if (target == srcFull)
                    throw new Fail(409, "File exists");
                if (Directory.Exists(target))
                    Directory.Delete(target, true);
                else if (File.Exists(target))
                    File.Delete(target);
                if (!move)
                    CopyTree(srcFull, target);
                else if (isDirectory)
                    Directory.Move(srcFull, target);
                else
                    File.Move(srcFull, target);
            }
        }

        static void CopyTree(string src, string dst)
        {
            if (File.Exists(src))
            {
                File.Copy(src, dst, true);
                return;
            }
            Directory.CreateDirectory(dst);
            foreach (var entry in Directory.GetFileSystemEntries(src))
                CopyTree(entry, Path.Combine(dst, Path.GetFileName(entry)));
        }

        /// <summary>Maps a NAS path (/share/...) to the local path; it never leaves the root, and the share must exist.</summary>
        string Resolve(string path, out int depth)
        {
            var parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            depth = parts.Length;
            if (parts.Any(p => p == "." || p == ".." || p.Contains('\0')))
                throw new Fail(404, "No such file or directory");
            if (depth > 0 && !Directory.Exists(Path.Combine(_root, parts[0])))
                throw new Fail(404, "No such file or directory");
            return depth == 0 ? _root : _root + "/" + string.Join("/", parts);
        }

        /// <summary>An item inside a share (the root and the shares themselves are not writable).</summary>
        string Writable(string path)
        {
            if ((path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Length < 2)
                throw new Fail(403, "Permission denied");
            return Resolve(path, out _);
        }

        string PlainFile(string path)
        {
            var full = Resolve(path, out _);
            if (Directory.Exists(full))
                throw new Fail(400, "Not a plain file");
            if (!File.Exists(full))
                throw new Fail(404, "No such file or directory");
            return full;
        }

        /// <summary>The local file a share key stands for, while the key is valid.</summary>
        string SharedFile(string key)
        {
            if (!_shares.TryGetValue(key, out var share) || share.Expires < DateTime.UtcNow)
                throw new Fail(404, "Not found");
            var full = Resolve(share.Path, out _);
            if (!File.Exists(full))
                throw new Fail(404, "Not found");
            return full;
        }

        static string ContentType(string path)
        {
            return ContentTypes.TryGetValue(Path.GetExtension(path), out var type) ? type : "application/octet-stream";
        }

        static List<KeyValuePair<string, string>> Form(string text)
        {
            return text.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair =>
            {
                var i = pair.IndexOf('=');
                return new KeyValuePair<string, string>(WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i)),
                    i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1)));
            }).ToList();
        }

        static string Param(List<KeyValuePair<string, string>> form, string key)
        {
            return form.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
        }

        static void Redirect(HttpListenerResponse response, string url)
        {
            response.StatusCode = 302;
            response.RedirectLocation = url;
            response.ContentLength64 = 0;
        }

        static void Text(HttpListenerResponse response, string text, int status = 200)
        {
            response.StatusCode = status;
            Bytes(response, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8", false);
        }

        static void Json(HttpListenerResponse response, object value)
        {
            Bytes(response, JsonSerializer.SerializeToUtf8Bytes(value, JsonOptions), "application/json", false);
        }

        static void Bytes(HttpListenerResponse response, byte[] bytes, string contentType, bool headOnly)
        {
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            if (!headOnly)
                response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>Command line: --port N (0/absent: a free one) --root DIR --user name:password (repeatable) --name NAME.
    /// Prints "listening http://127.0.0.1:PORT/" first, then serves until killed.</summary>
    static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string root = ".", name = null;
            var users = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--root": root = value; break;
                    case "--name": name = value; break;
                    case "--user":
                        var colon = value.IndexOf(':');
                        users[colon < 0 ? value : value.Substring(0, colon)] = colon < 0 ? "" : value.Substring(colon + 1);
                        break;
                    default:
                        Console.Error.WriteLine("usage: WebAccess [--port N] [--root DIR] [--user name:password]... [--name NAME]");
                        return 2;
                }
            }
            var server = new WebAxsServer();
            Console.WriteLine("listening " + server.Start(root, users, name, port));
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

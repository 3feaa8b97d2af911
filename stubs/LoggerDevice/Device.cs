// Stand-in for the data logger's web interface (the device itself is not rebuilt): a small HTTP server on
// 127.0.0.1 answering the requests of WebInterface.WebInterfaceClient and WebInterface.UnifiedAccessClient
// from its own state. Usage: LoggerDevice.exe <port> <user> <password> [state.json]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LoggerDevice
{
    internal sealed class Device
    {
        private const string SessionCookie = "session";

        // What the logger reports about itself; a state file given on the command line replaces these keys.
        private const string DefaultState = @"{
  ""general"": { ""name"": ""Data logger stand-in"", ""serial_number"": ""SN-000001"", ""firmware_version"": ""1.0.0"", ""extended_access_version"": ""1.2"" },
  ""hardware"": [ { ""type"": ""Base unit"", ""serial_number"": ""SN-000001"" } ],
  ""platform"": { ""name"": ""Stand-in platform"", ""version"": ""1.0"" },
  ""additional_hardware"": [],
  ""config_info"": [],
  ""licenses"": []
}";

        private readonly string _user;
        private readonly string _salt = RandomHex(16);
        private readonly string _passwordHash;
        private readonly JObject _state = JObject.Parse(DefaultState);

        private string _transportSalt;
        private readonly HashSet<string> _sessions = new HashSet<string>();

        private UploadedFile _config;
        private readonly Dictionary<string, UploadedFile> _includes = new Dictionary<string, UploadedFile>();
        private readonly Dictionary<string, UploadedFile> _localIncludes = new Dictionary<string, UploadedFile>();

        private Device(string user, string password, string stateJson)
        {
            _user = user;
            _passwordHash = Sha256Hex(password + _salt);
            if (stateJson != null)
            {
                foreach (var property in JObject.Parse(stateJson).Properties())
                {
                    _state[property.Name] = property.Value;
                }
            }
        }

        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 3 || args.Length > 4 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: LoggerDevice.exe <port> <user> <password> [state.json]");
                return 2;
            }

            var device = new Device(args[1], args[2], args.Length == 4 ? File.ReadAllText(args[3]) : null);
            var prefix = string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    device.Handle(context.Request, context.Response);
                    Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod,
                        context.Request.Url.AbsolutePath.StartsWith("/auth/login/") ? "/auth/login/..." : context.Request.Url.AbsolutePath,
                        context.Response.StatusCode);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.Abort();
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);

            if (path == "/auth/login_check")
            {
                Http.SendJson(response, 200, new JObject { ["success"] = true, ["data"] = IsLoggedIn(request) });
            }
            else if (path.StartsWith("/auth/salts/"))
            {
                HandleSalts(response, path.Substring("/auth/salts/".Length));
            }
            else if (path.StartsWith("/auth/login/"))
            {
                string userAndHash = path.Substring("/auth/login/".Length);
                int slash = userAndHash.LastIndexOf('/');
                HandleLogin(response, slash < 0 ? userAndHash : userAndHash.Substring(0, slash), slash < 0 ? "" : userAndHash.Substring(slash + 1));
            }
            else if (path == "/auth/logout")
            {
                var session = request.Cookies[SessionCookie];
                if (session != null) _sessions.Remove(session.Value);
                response.AppendHeader("Set-Cookie", SessionCookie + "=; Path=/; Max-Age=0");
                Http.SendJson(response, 200, new JObject { ["success"] = true });
            }
            else if (path.StartsWith("/unified_access/"))
            {
                HandleService(request, response, path.Substring("/unified_access/".Length));
            }
            else if (path.StartsWith("/extended_access/"))
            {
                // /extended_access/{version}/{service}: only the version the logger reports in general.
                string rest = path.Substring("/extended_access/".Length);
                int slash = rest.IndexOf('/');
                if (slash < 0 || rest.Substring(0, slash) != (string)_state["general"]["extended_access_version"])
                    Http.SendJson(response, 404, new JObject { ["success"] = false });
                else
                    HandleService(request, response, rest.Substring(slash + 1));
            }
            else
            {
                Http.SendJson(response, 404, new JObject { ["success"] = false });
            }
        }

        private void HandleSalts(HttpListenerResponse response, string user)
        {
            if (user != _user)
            {
                Http.SendJson(response, 200, new JObject { ["success"] = false, ["data"] = null });
                return;
            }

            _transportSalt = RandomHex(16);
            Http.SendJson(response, 200, new JObject
            {
                ["success"] = true,
                ["data"] = new JObject { ["salt"] = _salt, ["transport_salt"] = _transportSalt }
            });
        }

        // The hash is SHA-256(SHA-256(password + salt) + transport salt), lowercase hex; a transport salt serves one login.
        private void HandleLogin(HttpListenerResponse response, string user, string hash)
        {
            string transportSalt = _transportSalt;
            _transportSalt = null;

            if (user != _user || transportSalt == null || hash != Sha256Hex(_passwordHash + transportSalt))
            {
                Http.SendJson(response, 403, new JObject { ["success"] = false });
                return;
            }

            string session = RandomHex(16);
            _sessions.Add(session);
            response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; Path=/");
            Http.SendJson(response, 200, new JObject { ["success"] = true });
        }

        private void HandleService(HttpListenerRequest request, HttpListenerResponse response, string service)
        {
            bool put = request.HttpMethod == "PUT";

            if (service == "heartbeat")
            {
                string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                Http.Send(response, 200, "text/plain", Encoding.ASCII.GetBytes(now));
                return;
            }

            if (!IsLoggedIn(request))
            {
                Http.SendJson(response, 403, new JObject { ["success"] = false });
                return;
            }

            if (service == "config")
            {
                if (put)
                    Upload(request, response, "config_file", file => _config = file);
                else
                    Download(response, _config);
            }
            else if (service.StartsWith("include/") || service.StartsWith("local_include/"))
            {
                var store = service.StartsWith("include/") ? _includes : _localIncludes;
                string includePath = service.Substring(service.IndexOf('/') + 1);
                UploadedFile file;
                if (put)
                    Upload(request, response, "config_file", uploaded => store[includePath] = uploaded);
                else
                    Download(response, store.TryGetValue(includePath, out file) ? file : null);
            }
            else if (service == "firmware" && put)
            {
                Upload(request, response, "firmware_file", file => Console.WriteLine("firmware {0} ({1} bytes) received", file.Name, file.Content.Length));
            }
            else if (service == "logger_restart" && !put)
            {
                Console.WriteLine("restart requested");
                Http.SendJson(response, 200, new JObject { ["success"] = true });
            }
            else if (!put && (service == "general" || service == "hardware" || service == "platform" ||
                              service == "additional_hardware" || service == "config_info" || service == "licenses"))
            {
                Http.SendJson(response, 200, _state[service]);
            }
            else
            {
                Http.SendJson(response, 404, new JObject { ["success"] = false });
            }
        }

        private static void Upload(HttpListenerRequest request, HttpListenerResponse response, string fieldName, Action<UploadedFile> keep)
        {
            var file = Http.ReadMultipartFile(request, fieldName);
            if (file == null)
            {
                Http.SendJson(response, 400, new JObject { ["success"] = false });
                return;
            }

            keep(file);
            Http.SendJson(response, 200, new JObject { ["success"] = true });
        }

        private static void Download(HttpListenerResponse response, UploadedFile file)
        {
            if (file == null)
            {
                Http.SendJson(response, 404, new JObject { ["success"] = false });
                return;
            }

            response.AppendHeader("Content-Disposition", "attachment; filename=" + Http.QuoteIfNeeded(file.Name));
            Http.Send(response, 200, "application/octet-stream", file.Content);
        }

        private bool IsLoggedIn(HttpListenerRequest request)
        {
            var session = request.Cookies[SessionCookie];
            return session != null && _sessions.Contains(session.Value);
        }

        private static string Sha256Hex(string text)
        {
            using (var sha256 = SHA256.Create())
            {
                return Hex(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string RandomHex(int byteCount)
        {
            var bytes = new byte[byteCount];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return Hex(bytes);
        }

        private static string Hex(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}

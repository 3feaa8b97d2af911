/*
 * Talks to a logger over its HTTP interface: finds a reachable address, logs in with salted
 * credentials, and reads or writes configuration, hardware, license and general data. Detect has
 * to set LoggerIpAddress first, because every request builds its URL from it. Each request blocks
 * on the shared HttpClient, whose five-second timeout bounds every call. The request methods catch
 * their exceptions, return null or false, and pass the failure to ReportFailure, which writes
 * traces and status text on the configuration's MalNode. Changing Username or Password makes the
 * next Authenticate log out first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EldeLio;
using EldeLio.Configuration.Properties;
using EldeLio.Configuration.WebInterface;
using Newtonsoft.Json;

namespace WebInterface
{
    [ExcludeFromCodeCoverage]
    public class UnifiedAccessClient
    {
        private const string UserAgentMessage =
            "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36";

        private const string DefaultLoggerIpAddrNew = "203.0.113.1";
        private const string DefaultLoggerIpAddrOld = "192.168.1.88";

        /// <summary>
        /// Serves both as the timeout for each HttpClient request and as the first pause in
        /// WaitRestart.
        /// </summary>
        private const int TimeoutInSeconds = 5;

        private readonly HttpClient _httpClient;
        /// <summary>
        /// Addresses Detect tries, in this order; SetIpAddressList replaces the list.
        /// </summary>
        private List<string> _loggerIpAddrList = new List<string>(new[] { DefaultLoggerIpAddrNew, DefaultLoggerIpAddrOld });
        private readonly DatalogConfiguration _datalogConfiguration;
        private string _username = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// Set by Detect to the address whose heartbeat answered, or to an empty string when none
        /// did.
        /// </summary>
        public string LoggerIpAddress { get; private set; }

        public string Username
        {
            get { return _username; }
            set
            {
                // Assigning the current value again does not mark the credentials as changed.
                if (_username == value) return;

                _username = value;
                _credentialsChanged = true;
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;

                _password = value;
                _credentialsChanged = true;
            }
        }

        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Counts Forbidden responses since the last Detect; ReportFailure increments it.
        /// </summary>
        private int _failureCountForbidden;
        /// <summary>
        /// Set by the Username and Password setters and cleared by Authenticate after it logs out.
        /// </summary>
        private bool _credentialsChanged;

        public UnifiedAccessClient(DatalogConfiguration datalogConfiguration)
        {
            _datalogConfiguration = datalogConfiguration;
            IsLoggedIn = false;
            _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(TimeoutInSeconds) };
            _httpClient.DefaultRequestHeaders.Add("User-Agent", UserAgentMessage);
        }

        /// <summary>
        /// On finalization, a session still marked as logged in is ended with a logout request
        /// before the client is disposed.
        /// </summary>
        ~UnifiedAccessClient()
        {
            if (IsLoggedIn) GetLogout();
            _httpClient.Dispose();
        }

        /// <summary>
        /// Stores the caller's list itself. Detect works on a copy, so the stored list is not
        /// altered.
        /// </summary>
        public void SetIpAddressList(List<string> ipAddrList)
        {
            _loggerIpAddrList = ipAddrList;
        }

        /// <summary>
        /// Tries the current address first if it is still in the list, then the rest in list order,
        /// and stops at the first heartbeat that answers. Every failed heartbeat is reported. With
        /// the list [A, B] and current address B down, it tries B and then A.
        /// </summary>
        public bool Detect()
        {
            _failureCountForbidden = 0;
            // Working on a copy lets the current address be removed so it is not tried twice.
            var loggerIpAddrList = new List<string>(_loggerIpAddrList);

            if (!string.IsNullOrEmpty(LoggerIpAddress) && loggerIpAddrList.Contains(LoggerIpAddress))
            {
                if (GetHeartbeat() != null) return true;

                loggerIpAddrList.Remove(LoggerIpAddress);
            }

            foreach(var loggerIpAddr in loggerIpAddrList)
            {
                LoggerIpAddress = loggerIpAddr;
                if (GetHeartbeat() != null) return true;
            }

            LoggerIpAddress = string.Empty;
            return false;
        }

        /// <summary>
        /// Pauses TimeoutInSeconds first, then polls the heartbeat quietly until the deadline.
        /// There is no delay between tries, so each attempt is paced only by its own reply or the
        /// five-second request timeout, and the last attempt may end after the deadline.
        /// </summary>
        public bool WaitRestart(TimeSpan timespan)
        {
            var start = DateTime.Now;
            var timeout = start.Add(timespan);

            Task.Factory.StartNew(() => Task.Delay(TimeSpan.FromSeconds(TimeoutInSeconds)).Wait()).Wait();

            while (DateTime.Now < timeout)
            {
                if (GetHeartbeat(true) != null)
                {
                    _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name +
                        ": Logger operational: " + (DateTime.Now - start));

                    return true;
                }
            }

            _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Restart timeout: " +
                            timespan);

            return false;
        }

        /// <summary>
        /// Returns true only when login_check reports both Success and Data. If the first check
        /// fails and Username or Password is empty, it returns false before sending any login
        /// request.
        /// </summary>
        public bool Authenticate()
        {
            // Logging out when the credentials changed makes the check below reflect the new user
            // rather than the old session.
            if (_credentialsChanged && IsLoggedIn)
            {
                GetLogout();
                IsLoggedIn = false;
                _credentialsChanged = false;
            }

            var loginCheckValues = GetLoginCheck();

            if (loginCheckValues == null) return false;

            IsLoggedIn = loginCheckValues.Success && loginCheckValues.Data;
            if (IsLoggedIn) return true;

            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password)) return false;

            var salts = GetSalts();

            if (salts?.Data == null) return false;

            // Builds the hash from the password and both salts returned by the logger. GetLogin's
            // reply is not inspected; the second login_check decides the result.
            var passwordHash = Authentication.PasswordHash(Password, salts.Data.Salt, salts.Data.TransportSalt);

            GetLogin(passwordHash);

            loginCheckValues = GetLoginCheck();

            if (loginCheckValues == null) return false;

            IsLoggedIn = loginCheckValues.Success && loginCheckValues.Data;
            return IsLoggedIn;
        }

        public LoginCheckValues GetLoginCheck()
        {
            var url = string.Format("http://{0}/auth/login_check", LoggerIpAddress);

            try
            {
                var result = _httpClient.GetStringAsync(new Uri(url)).Result;
                return JsonConvert.DeserializeObject<LoginCheckValues>(result);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestForbidden, url, e);
            }

            return null;
        }

        public SaltsValues GetSalts()
        {
            var url = string.Format("http://{0}/auth/salts/{1}", LoggerIpAddress, Username);

            try
            {
                var result = _httpClient.GetStringAsync(new Uri(url)).Result;
                return JsonConvert.DeserializeObject<SaltsValues>(result);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestForbidden, url, e);
            }

            return null;
        }

        public LoginValues GetLogin(string passwordHash)
        {
            var url = string.Format("http://{0}/auth/login/{1}/{2}", LoggerIpAddress, Username, passwordHash);

            try
            {
                var result = _httpClient.GetStringAsync(new Uri(url)).Result;
                return JsonConvert.DeserializeObject<LoginValues>(result);
            }
            catch (Exception e)
            {
                // The reported URL shows *** in place of the hash, so the hash does not reach the
                // trace.
                ReportFailure(Resources.WebInterfaceRequestForbidden,
                    string.Format("http://{0}/auth/login/{1}/***", LoggerIpAddress, Username), e);
            }

            return null;
        }

        public LogoutValues GetLogout()
        {
            var url = string.Format("http://{0}/auth/logout", LoggerIpAddress);

            try
            {
                var result = _httpClient.GetStringAsync(new Uri(url)).Result;
                return JsonConvert.DeserializeObject<LogoutValues>(result);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestForbidden, url, e);
            }

            return null;
        }

        /// <summary>
        /// Parses the reply as a date with RoundtripKind, which keeps a time zone suffix. Any
        /// failure, including a reply that is not a date, gives null. The quiet flag suppresses
        /// reporting, and WaitRestart uses it while polling.
        /// </summary>
        public DateTime? GetHeartbeat(bool quiet = false)
        {
            var url = string.Format("http://{0}/unified_access/heartbeat", LoggerIpAddress);

            try
            {
                var result = _httpClient.GetStringAsync(new Uri(url)).Result;
                return DateTime.Parse(result, null, DateTimeStyles.RoundtripKind);
            }
            catch (Exception e)
            {
                if (!quiet)
                {
                    ReportFailure(Resources.WebInterfaceRequestForbidden, url, e);
                }
            }

            return null;
        }

        /// <summary>
        /// Downloads the configuration into a new temporary file and returns that path together
        /// with the file name from the Content-Disposition header. This method does not delete the
        /// temporary file. The work runs on a pool thread while the caller blocks until it ends.
        /// </summary>
        public ConfigValues GetConfig()
        {
            var url = string.Format("http://{0}/unified_access/config", LoggerIpAddress);

            var task = Task.Run(async () => 
            {
                var response = new HttpResponseMessage();
                try
                {
                    using (response = await _httpClient.GetAsync(url))
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        // A non-success status throws here, before any temporary file is created.
                        response.EnsureSuccessStatusCode();

                        var tempFileName = Path.GetTempFileName();
                        using (var fileStream = File.Open(tempFileName, FileMode.Create))
                        {
                            stream.CopyToAsync(fileStream).Wait();
                        }

                        var configValues = new ConfigValues
                        {
                            OrigFileName = response.Content.Headers.ContentDisposition.FileName,
                            TempFileName = tempFileName
                        };

                        response.Content = null;

                        return configValues;
                    }
                }
                catch (Exception e)
                {
                    if (_datalogConfiguration != null)
                    {
                        // Sets the UI culture of this pool thread from the node's culture, so the
                        // resource message looked up next is resolved in that culture.
                        Thread.CurrentThread.CurrentUICulture =
                            new CultureInfo(_datalogConfiguration.MalNode.MalDescription.Culture);
                    }

                    ReportFailure(Resources.WebInterfaceRequestConfigForbidden, url, e, response);
                }

                return null;
            });

            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Uploads the file as one multipart part named config_file, with a boundary built from the
        /// current time. It returns true only on a success status, because EnsureSuccessStatusCode
        /// throws on any other. A missing file or a failed request gives false.
        /// </summary>
        public bool PutConfig(string fileName)
        {
            var url = string.Format("http://{0}/unified_access/config", LoggerIpAddress);

            var boundarySuffix = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            var response = new HttpResponseMessage();

            try
            {
                using (var formDataContent = new MultipartFormDataContent("Upload----" + boundarySuffix))
                using (var content = new StreamContent(File.OpenRead(fileName)))
                {
                    content.Headers.Add("Content-Type", "application/octet-stream");
                    content.Headers.Add("Content-Disposition",
                        "form-data; name=\"config_file\"; filename=\"" + Path.GetFileName(fileName) + "\"");
                    formDataContent.Add(content, "config_file", Path.GetFileName(fileName));

                    response = _httpClient.PutAsync(url, formDataContent).Result;
                    response.EnsureSuccessStatusCode();

                    return response.EnsureSuccessStatusCode().IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestConfigForbidden, url, e, response);
            }

            return false;
        }

        /// <summary>
        /// Returns the response body as text on success, or null otherwise.
        /// </summary>
        public string GetLoggerRestart()
        {
            var url = string.Format("http://{0}/unified_access/logger_restart", LoggerIpAddress);
            var response = new HttpResponseMessage();

            try
            {
                response = _httpClient.GetAsync(new Uri(url)).Result;
                response.EnsureSuccessStatusCode();

                return response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestRestartForbidden, url, e, response);
            }

            return null;
        }

        public GeneralValues GetGeneral()
        {
            var url = string.Format("http://{0}/unified_access/general", LoggerIpAddress);
            var response = new HttpResponseMessage();

            try
            {
                response = _httpClient.GetAsync(new Uri(url)).Result;
                response.EnsureSuccessStatusCode();
                var result = response.Content.ReadAsStringAsync().Result;
                return JsonConvert.DeserializeObject<GeneralValues>(result);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestForbidden, url, e, response);
            }

            return null;
        }

        public Hardware GetHardware()
        {
            var url = string.Format("http://{0}/unified_access/hardware", LoggerIpAddress);
            var response = new HttpResponseMessage();

            try
            {
                response = _httpClient.GetAsync(new Uri(url)).Result;
                response.EnsureSuccessStatusCode();
                var result = response.Content.ReadAsStringAsync().Result;
                // The reply is a JSON array that is wrapped in a Hardware object; GetLicenses does
                // the same for Licences.
                var hardwareValues = JsonConvert.DeserializeObject<List<HardwareValues>>(result);

                return new Hardware(hardwareValues);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestHardwareForbidden, url, e, response);
            }

            return null;
        }

        public Licences GetLicenses()
        {
            var url = string.Format("http://{0}/unified_access/licenses", LoggerIpAddress);
            var response = new HttpResponseMessage();

            try
            {
                response = _httpClient.GetAsync(new Uri(url)).Result;
                response.EnsureSuccessStatusCode();
                var result = response.Content.ReadAsStringAsync().Result;
                var licenceValues = JsonConvert.DeserializeObject<List<LicenceValues>>(result);

                return new Licences(licenceValues);
            }
            catch (Exception e)
            {
                ReportFailure(Resources.WebInterfaceRequestLicensesForbidden, url, e, response);
            }

            return null;
        }

        /// <summary>
        /// Does nothing when there is no MalNode. A Forbidden response adds the given status text
        /// and counts the failure. After that, a timeout (an AggregateException around a
        /// TaskCanceledException from a blocked .Result) traces a short timeout line, and any other
        /// exception traces the URL and the full exception text.
        /// </summary>
        private void ReportFailure(string forbiddenMessage, string uri,
            Exception e = null, HttpResponseMessage response = null)
        {
            if (_datalogConfiguration.MalNode == null) return;

            if (response != null && response.StatusCode == HttpStatusCode.Forbidden)
            {
                _failureCountForbidden += 1;
                _datalogConfiguration.MalNode.AddStatusInformation(forbiddenMessage);
            }

            if (e == null) return;

            if (e is AggregateException && e.InnerException is TaskCanceledException)
            {
                _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Timeout: " + uri);
                return;
            }

            _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Exception: " + uri);
            _datalogConfiguration.MalNode.TraceInformation(e.ToString());
        }
    }
}

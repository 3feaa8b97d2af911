/*
 * Talks to a data logger over plain HTTP: it finds the logger on the local network, logs in, then
 * downloads or uploads configuration, include files and firmware, and reads hardware, platform and
 * licence data. Detect first pings candidate hosts and asks each for a heartbeat, storing the
 * winner in the static LoggerIpAddress that every URL builder reads. Authenticate then establishes
 * a session, and GetGeneral records ExtendedAccessVersion, which decides whether calls use
 * extended_access or unified_access. Every request blocks until it finishes, and failures go to
 * ReportFailure and come back to the caller as null or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EldeLio;
using EldeLio.Configuration.Properties;
using EldeLio.Configuration.WebInterface;
using Newtonsoft.Json;

namespace WebInterface
{
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
	public class WebInterfaceClient
	{
	    private const string UserAgentMessage = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36";

        /// <summary>
        /// Default candidate hosts for Detect, which tries them in list order with the new default
        /// first.
        /// </summary>
        private const string DefaultLoggerIpAddrNew = "203.0.113.1";
	    private const string DefaultLoggerIpAddrOld = "192.168.1.88";

        /// <summary>
        /// Applies to every request on the shared client; a timed-out request surfaces as a
        /// TaskCanceledException wrapped in an AggregateException, which ReportFailure traces as a
        /// timeout.
        /// </summary>
        private const int TimeoutInSeconds = 60;

        private readonly HttpClient _httpClient;
        private readonly DatalogConfiguration _datalogConfiguration;

	    /// <summary>
	    /// Set whenever either credential actually changes; Authenticate uses it to log out the old
	    /// session before logging in again, and clears it only in that logged-in case.
	    /// </summary>
	    private bool _credentialsChanged;
	    private string _username = string.Empty;
	    private string _password = string.Empty;

        /// <summary>
        /// Unified always builds a unified_access URL; Extended uses extended_access when the
        /// logger's version is high enough and otherwise falls back to unified_access; ExtendedOnly
        /// yields an empty URL when the version is too low, so the caller returns null.
        /// </summary>
        private enum AccessType
        {
            Unified,
            Extended,
            ExtendedOnly
        };

	    /// <summary>
	    /// Static, so it is shared by every instance; it may carry a ":8080" port suffix added by
	    /// Detect.
	    /// </summary>
	    public static string LoggerIpAddress { get; private set; }
	    /// <summary>
	    /// Replaced wholesale by SetIpAddressList; an entry is only tried if it answers a ping.
	    /// </summary>
	    private List<string> _loggerIpAddrList = new List<string> { DefaultLoggerIpAddrNew, DefaultLoggerIpAddrOld };

	    /// <summary>
	    /// Stays "0.0" until GetGeneral reads it from the logger, so before that every Extended
	    /// call falls back to unified_access and every ExtendedOnly call returns null.
	    /// </summary>
	    public string ExtendedAccessVersion { get; private set; }

	    public string Username
	    {
	        get { return _username; }
	        set
	        {
	            // Assigning the same value again does not mark the credentials changed, so an
	            // existing session survives.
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
	    /// Parses with en-US rules and only AllowDecimalPoint, so "1.2" gives 1.2, while "1,2",
	    /// "-1", null or text with spaces gives defaultValue; the result is rounded to three
	    /// decimals, e.g. "1.23456" gives 1.235.
	    /// </summary>
	    public static double GetDouble(string value, double defaultValue)
	    {
	        double result;

            if (!double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.GetCultureInfo("en-US"), out result))
                result = defaultValue;
            return Math.Round(result, 3);
	    }

        /// <summary>
        /// One HttpClient is created per instance and reused for every request, so the header and
        /// timeout are set only once.
        /// </summary>
        public WebInterfaceClient(DatalogConfiguration datalogConfiguration)
		{
            _datalogConfiguration = datalogConfiguration;

			IsLoggedIn = false;
		    ExtendedAccessVersion = "0.0";

            _httpClient = new HttpClient
		    {
                Timeout = TimeSpan.FromSeconds(TimeoutInSeconds)
            };
            _httpClient.DefaultRequestHeaders.Add("User-Agent", UserAgentMessage);
        }

        /// <summary>
        /// Runs on the finalizer thread: if a session is still open it sends a blocking logout
        /// request before disposing the client.
        /// </summary>
        ~WebInterfaceClient()
		{
			if(IsLoggedIn)
			{
                GetLogout();
			}
            _httpClient.Dispose();
        }

	    /// <summary>
	    /// Keeps the caller's list by reference, so later changes the caller makes to it are seen
	    /// by Detect.
	    /// </summary>
	    public void SetIpAddressList(List<string> ipAddrList)
	    {
	        _loggerIpAddrList = ipAddrList;
	    }

		/// <summary>
		/// Only clears local state; it sends nothing to the logger and leaves LoggerIpAddress and
		/// the credentials unchanged.
		/// </summary>
		public void Reset()
		{
			IsLoggedIn = false;
            ExtendedAccessVersion = "0.0";
        }

        public static bool IsNetworkAvailable()
	    {
	        // A minimum speed of zero accepts any interface that passes the other filters.
	        return IsNetworkAvailable(0L);
	    }

        /// <summary>
        /// Returns true as soon as one interface that is up passes every filter; loopback, tunnel
        /// and adapters named or described as virtual never count.
        /// </summary>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (!NetworkInterface.GetIsNetworkAvailable()) return false;
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Filter by operational status and adapter type
                if ((netInterface.OperationalStatus == OperationalStatus.Up) &&
                    (netInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
                    (netInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel) &&
                    (netInterface.Speed >= minimumSpeed) &&
                    (netInterface.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0) &&
                    (netInterface.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0) &&
                    // The Microsoft loopback adapter need to be excluded
                    !netInterface.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Tries the remembered address first, then each candidate in order, plainly and then with
        /// port 8080. For example, if candidate A answers a ping but not a heartbeat, "A:8080" is
        /// tried before moving on to the next candidate.
        /// </summary>
        public bool Detect()
		{
            if(!IsNetworkAvailable()) return false;

            List<string> ipAddrList = _loggerIpAddrList;
            if (!string.IsNullOrEmpty(LoggerIpAddress))
            {
                // StartsWith lets a remembered "A:8080" match its base candidate A, so an address
                // found with a port is reused.
                if (ipAddrList.Any(x => LoggerIpAddress.StartsWith(x)))
                {
                    if (PingLogger())
                    {
                        if (DetectLogger().HasValue) return true;
                    }
                }
            }

            foreach (var ipAddr in ipAddrList)
			{
                // Assigned before pinging because PingLogger and the URL builders read the static
                // property, not a parameter.
                LoggerIpAddress = ipAddr;
                if (PingLogger())
				{
				    if (DetectLogger().HasValue) return true;

                    // The port variant is only tried after a successful ping, since a ping tests
                    // the host alone.
                    LoggerIpAddress += ":8080";
				    if (DetectLogger().HasValue) return true;
                }
			}

            // Cleared so a later Detect does not start from an address that no longer answers.
            LoggerIpAddress = string.Empty;
		    return false;
		}

        /// <summary>
        /// Shows the attempt in the UI, then asks for a non-quiet heartbeat; a value means the host
        /// answered with a parseable timestamp.
        /// </summary>
        private DateTime? DetectLogger()
        {
            _datalogConfiguration.MalNode.SetCurrentOperation(string.Format(Resources.CurrentOperationWebInterfaceDetectLogger, LoggerIpAddress));
            return GetHeartbeat(false);
        }

        /// <summary>
        /// Pauses five seconds, then polls quiet heartbeats until one parses or the deadline
        /// passes. Each poll can take up to the 60-second client timeout, so the real wait may
        /// exceed timespan.
        /// </summary>
        public bool WaitRestart(TimeSpan timespan)
		{
            DateTime start = DateTime.Now;
			DateTime timeout = start.Add(timespan);
		    
            // Give the remote a chance to shut down before we check for it being back alive.
            Task.Factory.StartNew(() => Task.Delay(TimeSpan.FromSeconds(5)).Wait()).Wait();

            while (DateTime.Now < timeout)
			{
				if (GetHeartbeat(true) != null)
				{
				    // The elapsed time logged includes the initial five-second pause.
				    _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Logger operational: " + (DateTime.Now - start));
					return true;
				}
			}

		    _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Restart timeout: " + timespan);
            return false;
		}

		private static bool PingLogger() 
		{
		    // Drops any ":8080" suffix so the ping goes to the host part alone.
		    var loggerIpAddr = LoggerIpAddress.Split(':');
		    if (loggerIpAddr.Length == 0) return false;

		    Ping pingSender = new Ping();
		    PingOptions options = new PingOptions { DontFragment = true };

		    // Create a buffer of 32 bytes of data to be transmitted.
		    byte[] buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
		    // A host that does not reply within 120 ms is treated as absent.
		    PingReply pingReply = pingSender.Send(loggerIpAddr[0], 120, buffer, options);
		    return pingReply != null && pingReply.Status == IPStatus.Success;
		}

        /// <summary>
        /// First logs out a session opened under old credentials, then asks login_check. If the
        /// logger already reports a login, no credentials are needed; otherwise it needs a
        /// non-empty username and password, fetches the salts, sends the hash and checks again. The
        /// GetLogin result is not read: success is judged only by the second login_check.
        /// </summary>
        public bool Authenticate()
		{
			if(_credentialsChanged && IsLoggedIn)
			{
				GetLogout();
				IsLoggedIn = false;
				_credentialsChanged = false;
			}

			var loginCheck = GetLoginCheck();
			if(loginCheck == null) return false;

			IsLoggedIn = (loginCheck.Success && loginCheck.Data);
			if(IsLoggedIn) return true;

			if(String.IsNullOrEmpty (Username) || String.IsNullOrEmpty (Password))
				return false;

			var saltsValue = GetSalts();
			if(saltsValue == null || saltsValue.Data == null)
				return false;
            
            GetLogin(Authentication.PasswordHash(Password, saltsValue.Data.Salt, saltsValue.Data.TransportSalt));

            loginCheck = GetLoginCheck();
			if(loginCheck == null) return false;
            
            IsLoggedIn = (loginCheck.Success && loginCheck.Data);
			
            return IsLoggedIn;
		}

		/// <summary>
		/// Each auth request is a GET whose JSON body is deserialized; any failure, including a bad
		/// HTTP status or invalid JSON, is reported and returns null.
		/// </summary>
		public LoginCheckValues GetLoginCheck()
		{
			string requestUri = string.Format("http://{0}/auth/login_check", LoggerIpAddress);
			try
			{
                string result = _httpClient.GetStringAsync(new Uri(requestUri)).Result;
				return JsonConvert.DeserializeObject<LoginCheckValues>(result);
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestForbidden, requestUri, ex);
			}
			return null;
		}

		public SaltsValues GetSalts()
		{
			// The username is inserted into the path as given.
			string requestUri = string.Format("http://{0}/auth/salts/{1}", LoggerIpAddress, Username);
			try
			{
			    string result = _httpClient.GetStringAsync(new Uri(requestUri)).Result;
				return JsonConvert.DeserializeObject<SaltsValues>(result);
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestForbidden, requestUri, ex);
			}
			return null;
		}

		public LoginValues GetLogin(string passwordHash)
		{
			string requestUri = string.Format("http://{0}/auth/login/{1}/{2}", LoggerIpAddress, Username, passwordHash);
			try
			{
                string result = _httpClient.GetStringAsync(new Uri(requestUri)).Result;
				return JsonConvert.DeserializeObject<LoginValues>(result);
			}
			catch (Exception ex)
			{
                // The logged URI replaces the password hash with asterisks, so the hash never
                // reaches the trace.
                ReportFailure(Resources.WebInterfaceRequestForbidden, string.Format("http://{0}/auth/login/{1}/***", LoggerIpAddress, Username), ex);
			}
			return null;
		}

		public LogoutValues GetLogout()
		{
			string requestUri = string.Format("http://{0}/auth/logout", LoggerIpAddress);
			try
			{
			    string result = _httpClient.GetStringAsync(new Uri(requestUri)).Result;
				return JsonConvert.DeserializeObject<LogoutValues>(result);
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestForbidden, requestUri, ex);
			}
			return null;
		}

		/// <summary>
		/// Unified access ignores the version argument. The body must be a date in round-trip form;
		/// any other body throws inside the try and gives null. quiet suppresses reporting so
		/// WaitRestart's polling does not fill the log.
		/// </summary>
		public DateTime? GetHeartbeat(bool quiet = false)
		{
            string requestUri = GetAccessUrl("heartbeat", AccessType.Unified, 1.1);
            if(string.IsNullOrEmpty(requestUri)) return null;

            try
			{
                string result = _httpClient.GetStringAsync(new Uri(requestUri)).Result;
                return DateTime.Parse(result, null, DateTimeStyles.RoundtripKind);
			}
			catch (Exception ex)
			{
                if (!quiet)
                    ReportFailure(Resources.WebInterfaceRequestForbidden, requestUri, ex);
			}
			return null;
		}

		/// <summary>
		/// Downloads the configuration to a new temp file and returns that path with the file name
		/// from the Content-Disposition header; the caller owns the temp file. Any failure gives
		/// null.
		/// </summary>
		public ConfigValues GetConfig()
		{
		    string requestUri = GetAccessUrl("config", AccessType.Unified);
		    if (string.IsNullOrEmpty(requestUri)) return null;

			var result = Task.Run(async () =>
			{
                HttpResponseMessage response = new HttpResponseMessage();
                try
				{
				    using (response = await _httpClient.GetAsync(requestUri))
				    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        // A non-success status throws here, before any temp file is created.
                        response.EnsureSuccessStatusCode();
                        string tempFileName = Path.GetTempFileName();
						using (var fs = File.Open(tempFileName, FileMode.Create))
						{
						    stream.CopyToAsync(fs).Wait();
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
				catch (Exception ex)	
				{
				    // The thread-pool thread does not share the caller's UI culture, so it is set
				    // here to make the resource message below resolve in the logger's culture.
				    if (_datalogConfiguration != null) Thread.CurrentThread.CurrentUICulture = new CultureInfo(_datalogConfiguration.MalNode.MalDescription.Culture);
                    // If GetAsync itself threw, response is still the blank placeholder whose
                    // status is OK, so ReportFailure adds no status message and only traces the
                    // exception.
                    ReportFailure(Resources.WebInterfaceRequestConfigForbidden, requestUri, ex, response);
                }
                return null;
			});
			result.Wait ();
			return result.Result;
		}

		public bool PutConfig(string fileName)
		{
		    string requestUri = GetAccessUrl("config", AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return false;

            // Starts as a blank placeholder so ReportFailure never gets null; its default OK
            // status means only a real 403 or 500 response adds a status message.
            HttpResponseMessage response = new HttpResponseMessage();
            try
			{
                // The multipart boundary is built from the current time in invariant format.
                using (var formData = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
				{
				    // The file stream belongs to the content and is disposed together with
				    // formData.
				    HttpContent fileStreamContent = new StreamContent(File.OpenRead(fileName));
				    fileStreamContent.Headers.Add("Content-Type", "application/octet-stream");
				    fileStreamContent.Headers.Add("Content-Disposition", "form-data; name=\"config_file\"; filename=\"" + Path.GetFileName(fileName) + "\"");
					formData.Add(fileStreamContent, "config_file", Path.GetFileName(fileName));
					response = _httpClient.PutAsync(requestUri, formData).Result;
					response.EnsureSuccessStatusCode();
					// EnsureSuccessStatusCode returns the response itself, so this returns true; a
					// non-success status throws instead and the catch returns false.
					return response.EnsureSuccessStatusCode().IsSuccessStatusCode;
				}
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestConfigForbidden, requestUri, ex, response);
			}
			return false;
		}

        /// <summary>
        /// A local include asks for extended access 1.2 under local_include/ and falls back to
        /// unified_access/local_include/ below that. For example, with version "1.1" the URL
        /// becomes unified_access/local_include/{path}. Non-local includes always use unified
        /// include/.
        /// </summary>
        public ConfigValues GetInclude(string includePath, bool local = false)
        {
            string requestUri = local ? GetAccessUrl("local_include/" + includePath, AccessType.Extended, 1.2) : GetAccessUrl("include/" + includePath, AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return null;

            var result = Task.Run(async () =>
            {
                HttpResponseMessage response = new HttpResponseMessage();
                try
                {
                    using (response = await _httpClient.GetAsync(requestUri))
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        response.EnsureSuccessStatusCode();
                        string tempFileName = Path.GetTempFileName();
                        using (var fs = File.Open(tempFileName, FileMode.Create))
                        {
                            stream.CopyToAsync(fs).Wait();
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
                catch (Exception ex)
                {
                    if (_datalogConfiguration != null) Thread.CurrentThread.CurrentUICulture = new CultureInfo(_datalogConfiguration.MalNode.MalDescription.Culture);
                    ReportFailure(Resources.WebInterfaceRequestConfigForbidden, requestUri, ex, response);
                }
                return null;

            });
            result.Wait();
            return result.Result;
        }

        /// <summary>
        /// Chooses the URL the same way as GetInclude and uploads the file under the config_file
        /// form field.
        /// </summary>
        public bool PutInclude(string fileName, string includePath, bool local = false)
        {
            string requestUri = local ? GetAccessUrl("local_include/" + includePath, AccessType.Extended, 1.2) : GetAccessUrl("include/" + includePath, AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return false;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                using (var formData = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                {
                    HttpContent fileStreamContent = new StreamContent(File.OpenRead(fileName));
                    fileStreamContent.Headers.Add("Content-Type", "application/octet-stream");
                    fileStreamContent.Headers.Add("Content-Disposition", "form-data; name=\"config_file\"; filename=\"" + Path.GetFileName(fileName) + "\"");
                    formData.Add(fileStreamContent, "config_file", Path.GetFileName(fileName));
                    response = _httpClient.PutAsync(requestUri, formData).Result;
                    response.EnsureSuccessStatusCode();
                    return response.EnsureSuccessStatusCode().IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestConfigForbidden, requestUri, ex, response);
            }
            return false;
        }

        /// <summary>
        /// Uses the firmware_file form field, unlike the config_file field of the configuration
        /// uploads.
        /// </summary>
        public bool PutFirmware(string fileName)
		{
		    string requestUri = GetAccessUrl("firmware", AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return false;

            HttpResponseMessage response = new HttpResponseMessage();
            try
			{
                using (var formData = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
				{
				    HttpContent fileStreamContent = new StreamContent(File.OpenRead(fileName));
				    fileStreamContent.Headers.Add("Content-Type", "application/octet-stream");
				    fileStreamContent.Headers.Add("Content-Disposition", "form-data; name=\"firmware_file\"; filename=\"" + Path.GetFileName(fileName) + "\"");
					formData.Add(fileStreamContent, "firmware_file", Path.GetFileName(fileName));
					response = _httpClient.PutAsync(requestUri, formData).Result;
					response.EnsureSuccessStatusCode();
					return response.EnsureSuccessStatusCode().IsSuccessStatusCode;
				}
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestFirmwareForbidden, requestUri, ex, response);
			}
			return false;
		}

		/// <summary>
		/// Returns the raw response text; any failure gives null.
		/// </summary>
		public string GetLoggerRestart()
		{
		    string requestUri = GetAccessUrl("logger_restart", AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
			{
			    response = _httpClient.GetAsync(new Uri(requestUri)).Result;
			    response.EnsureSuccessStatusCode();
			    return response.Content.ReadAsStringAsync().Result;
			}
			catch (Exception ex)
			{
                ReportFailure(Resources.WebInterfaceRequestRestartForbidden, requestUri, ex, response);
			}
			return null;
		}

        /// <summary>
        /// Stores the logger's ExtendedAccessVersion, so call it before any Extended or
        /// ExtendedOnly request. If the field is missing the value becomes null, which GetDouble
        /// turns into 0, keeping extended access off.
        /// </summary>
        public GeneralValues GetGeneral()
        {
            string requestUri = GetAccessUrl("general", AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                var generalValues = JsonConvert.DeserializeObject<GeneralValues>(result);
                if (generalValues != null)
                {
                    ExtendedAccessVersion = generalValues.ExtendedAccessVersion;
                }
                return generalValues;
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestForbidden, requestUri, ex, response);
            }
            return null;
        }

        private string GetUnifiedAccessUrl(string serviceName)
        {
            return string.Format("http://{0}/unified_access/{1}", LoggerIpAddress, serviceName);
        }

        private string GetExtendedAccessUrl(string serviceName, double extendedAccessVersion)
        {
            return GetDouble(ExtendedAccessVersion, 0) >= extendedAccessVersion
                ? string.Format("http://{0}/extended_access/{1}/{2}", LoggerIpAddress, ExtendedAccessVersion, serviceName)
                : string.Empty;
        }
        private string GetAccessUrl(string service, AccessType access, double extendedAccessVersion = 0.0)
        {
            switch (access)
            {
                case AccessType.Unified:
                    return GetUnifiedAccessUrl(service);
                case AccessType.Extended:
                    var extendedAccessUrl = GetExtendedAccessUrl(service, extendedAccessVersion);
                    if (!string.IsNullOrEmpty(extendedAccessUrl))
                    {
                        return extendedAccessUrl;
                    }
                    return GetUnifiedAccessUrl(service);
                case AccessType.ExtendedOnly:
                    return GetExtendedAccessUrl(service, extendedAccessVersion);
            }

            return string.Empty;
        }

        /// <summary>
        /// Needs extended access 1.1 and falls back to unified_access below it; the JSON list is
        /// wrapped in a Hardware object.
        /// </summary>
        public Hardware GetHardware()
        {
            string requestUri = GetAccessUrl("hardware", AccessType.Extended, 1.1);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                return new Hardware(JsonConvert.DeserializeObject<List<HardwareValues>>(result));
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestHardwareForbidden, requestUri, ex, response);
            }
            return null;
        }

        /// <summary>
        /// ExtendedOnly: below version 1.1 the URL is empty and this returns null without sending a
        /// request.
        /// </summary>
        public Platform GetPlatform()
        {
            string requestUri = GetAccessUrl("platform", AccessType.ExtendedOnly, 1.1);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                return new Platform(JsonConvert.DeserializeObject<PlatformValues>(result));
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestHardwareForbidden, requestUri, ex, response);
            }
            return null;
        }

        /// <summary>
        /// Like GetPlatform, below version 1.1 this returns null without sending a request.
        /// </summary>
        public string[] GetAdditionalHardware()
        {
            string requestUri = GetAccessUrl("additional_hardware", AccessType.ExtendedOnly, 1.1);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                return JsonConvert.DeserializeObject<string[]>(result);
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestHardwareForbidden, requestUri, ex, response);
            }
            return null;
        }

        /// <summary>
        /// Any version of 1.0 or higher uses extended_access; the initial "0.0" falls back to
        /// unified_access.
        /// </summary>
        public ConfigInfoValues[] GetConfigInfo()
        {
            string requestUri = GetAccessUrl("config_info", AccessType.Extended, 1.0);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                return JsonConvert.DeserializeObject<ConfigInfoValues[]>(result);
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestHardwareForbidden, requestUri, ex, response);
            }
            return null;
        }

        /// <summary>
        /// Always uses unified_access; the JSON list is wrapped in a Licences object.
        /// </summary>
        public Licences GetLicenses()
        {
            string requestUri = GetAccessUrl("licenses", AccessType.Unified);
            if (string.IsNullOrEmpty(requestUri)) return null;

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                response = _httpClient.GetAsync(new Uri(requestUri)).Result;
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                return new Licences(JsonConvert.DeserializeObject<List<LicenceValues>>(result));
            }
            catch (Exception ex)
            {
                ReportFailure(Resources.WebInterfaceRequestLicensesForbidden, requestUri, ex, response);
            }
            return null;
        }

        /// <summary>
        /// Adds a visible status message only for 403 and 500 responses, then traces the exception.
        /// A wrapped timeout or wrapped HttpRequestException gets a one-line trace; anything else
        /// gets the full exception. Exceptions thrown by an await inside GetConfig or GetInclude
        /// arrive unwrapped, so they take the full-trace branch.
        /// </summary>
        private void ReportFailure(string failureMessage, string uri, Exception e = null, HttpResponseMessage response = null)
        {
            // Without a node, nothing is shown or traced at all.
            if(_datalogConfiguration.MalNode == null) return;

            if (response != null)
            {
                switch (response.StatusCode)
                {
                        case System.Net.HttpStatusCode.Forbidden:
                        case System.Net.HttpStatusCode.InternalServerError:
                        _datalogConfiguration.MalNode.AddStatusInformation(failureMessage);
                        break;
                }
            }

            if(e == null) return;
            
            if (e is AggregateException && e.InnerException is TaskCanceledException)
            {
                _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Timeout: " + uri);
                return;
            }

            if (e is AggregateException && e.InnerException is HttpRequestException)
            {
                _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Request: " + uri + " Result:" + e.InnerException.Message);
                return;
            }

            _datalogConfiguration.MalNode.TraceInformation(_datalogConfiguration.MalNode.Name + ": Exception: " + uri);
            _datalogConfiguration.MalNode.TraceInformation(e.ToString());
        }
	}
}

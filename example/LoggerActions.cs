using System;
using System.Collections.Generic;
using System.IO;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// logger &lt;address&gt; &lt;user&gt; &lt;password&gt; &lt;step&gt;...: talks to the logger at the address through the plug-in's
        /// web interface clients, which take the configuration node's extension (DatalogConfiguration). The host knows
        /// the plug-in only as the assembly it loaded, so the clients are created from there and called late-bound.
        /// The steps run with WebInterface.WebInterfaceClient; the step "unified" goes on with WebInterface.UnifiedAccessClient.
        /// </summary>
        private static int Logger(IMalNode configuration, string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.Write(Usage);
                return 2;
            }
            var plugIn = configuration.Extension.GetType().Assembly;
            var clients = new List<dynamic>();
            Func<string, dynamic> newClient = typeName =>
            {
                dynamic created = Activator.CreateInstance(plugIn.GetType(typeName, true), configuration.Extension);
                // The address list is a setting; Detect may take entries out of the list it is given.
                created.SetIpAddressList(new List<string> { args[0] });
                created.Username = args[1];
                created.Password = args[2];
                clients.Add(created);
                return created;
            };
            try
            {
                return RunSteps(newClient, args);
            }
            finally
            {
                // The clients log out in their finalizers; under Mono a finalizer run at exit can't finish the request
                // and holds the exit up (about 40 s), so the host logs out itself when it is done.
                foreach (var client in clients)
                {
                    if (client.IsLoggedIn) client.GetLogout();
                    GC.SuppressFinalize(client);
                }
            }
        }

        private static int RunSteps(Func<string, dynamic> newClient, string[] args)
        {
            dynamic client = newClient("WebInterface.WebInterfaceClient");

            for (var i = 3; i < args.Length; i++)
            {
                string step = args[i];
                object result;
                try
                {
                    switch (step)
                    {
                        case "unified": client = newClient("WebInterface.UnifiedAccessClient"); result = "unified access"; break;
                        case "detect": result = client.Detect() ? "detected" : null; break;
                        case "login": result = client.Authenticate() ? "logged in" : null; break;
                        case "logout": result = client.GetLogout() != null ? "logged out" : null; break;
                        case "heartbeat": DateTime? heartbeat = client.GetHeartbeat(); result = heartbeat?.ToString("o"); break;
                        case "general": result = client.GetGeneral(); break;
                        case "hardware": result = client.GetHardware(); break;
                        case "additionalhardware": result = client.GetAdditionalHardware(); break;
                        case "platform": result = client.GetPlatform(); break;
                        case "configinfo": result = client.GetConfigInfo(); break;
                        case "licenses": result = client.GetLicenses(); break;
                        case "putconfig": result = client.PutConfig(args[++i]) ? "uploaded " + args[i] : null; break;
                        case "getconfig": result = SaveDownload(client.GetConfig(), args[++i]); break;
                        case "putinclude": result = client.PutInclude(args[i + 2], args[i + 1]) ? "uploaded " + args[i + 2] + " to " + args[i + 1] : null; i += 2; break;
                        case "getinclude": result = SaveDownload(client.GetInclude(args[i + 1]), args[i + 2]); i += 2; break;
                        case "firmware": result = client.PutFirmware(args[++i]) ? "uploaded " + args[i] : null; break;
                        case "restart":
                            string restart = client.GetLoggerRestart();
                            result = restart != null && client.WaitRestart(TimeSpan.FromMinutes(2)) ? "restarted " + restart : null;
                            break;
                        default:
                            Console.Error.Write("unknown step " + step + "\n" + Usage);
                            return 2;
                    }
                }
                catch (RuntimeBinderException)
                {
                    Console.Error.WriteLine(step + ": not offered by " + client.GetType().Name);
                    return 2;
                }
                if (result == null)
                {
                    Console.Error.WriteLine(step + " failed");
                    return 1;
                }
                Console.WriteLine(result as string ?? step + ": " + JsonConvert.SerializeObject(result));
            }
            return 0;
        }

        /// <summary>Moves a downloaded file (ConfigValues) into the directory under its name on the logger.</summary>
        private static string SaveDownload(dynamic configValues, string directory)
        {
            if (configValues == null)
            {
                return null;
            }
            // Mono's ContentDisposition.FileName keeps the quotes of a quoted name.
            string path = Path.Combine(directory, ((string)configValues.OrigFileName).Trim('"'));
            File.Copy((string)configValues.TempFileName, path, true);
            File.Delete((string)configValues.TempFileName);
            return "downloaded " + path;
        }
    }
}

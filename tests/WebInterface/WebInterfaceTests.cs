/*
 * Starts a logger device program under mono on a loopback port, once for the whole fixture, and
 * runs the web clients and the host's logger command against it. StartLogger writes the device
 * state JSON into a temp folder, finds a free port and starts the process with the port, user
 * name, password and state path. It waits for an output line starting with "listening" before
 * loading the sample configuration. All tests share this one process and _configuration.
 * StopLogger kills the process and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;
using WebInterface;

namespace EldeLio.Tests.WebInterface
{
    /// <summary>The plug-in's web interface clients against the logger stand-in (stubs/LoggerDevice) on a free port of 127.0.0.1.</summary>
    public class WebInterfaceTests
    {
        /// <summary>
        /// Hardware and licence entries the device is started with; the last test expects them back
        /// in this order.
        /// </summary>
        private const string State = @"{
  ""hardware"": [ { ""type"": ""Base unit"", ""serial_number"": ""SN-4711"" }, { ""type"": ""CAN module"", ""serial_number"": ""SN-4712"" } ],
  ""licenses"": [ { ""name"": ""CAN FD"", ""key"": ""LIC-0001"" } ]
}";

        private string _directory;
        private Process _device;
        private string _address;
        /// <summary>
        /// Sample logger configuration loaded once; the tests build clients from its extension or
        /// pass it to Program.Run.
        /// </summary>
        private MalConfiguration _configuration;

        [OneTimeSetUp]
        public void StartLogger()
        {
            _directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string state = Path.Combine(_directory, "state.json");
            File.WriteAllText(state, State);

            // Port 0 makes the system pick a free port. The listener is stopped again at once so
            // that the device process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _address = "127.0.0.1:" + port;

            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "LoggerDevice.exe");
            _device = new Process
            {
                StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" {port} admin secret \"{state}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            var listening = new ManualResetEventSlim();
            // The handler runs on a reader thread and sets the event for the waiting fixture
            // thread. A null Data marks the end of output and is ignored.
            _device.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.StartsWith("listening")) listening.Set(); };
            _device.Start();
            // Output events only arrive after BeginOutputReadLine, which must follow Start.
            _device.BeginOutputReadLine();
            // Gives the device 20 seconds to report that it is listening before the whole fixture
            // fails.
            Assert.That(listening.Wait(TimeSpan.FromSeconds(20)), Is.True, "the logger stand-in did not start");

            _configuration = Program.Load(Path.Combine(TestContext.CurrentContext.TestDirectory, "sample", "logger.xml"));
        }

        [OneTimeTearDown]
        public void StopLogger()
        {
            // The process is stopped and waited for before the folder holding its state file is
            // deleted.
            _device.Kill();
            _device.WaitForExit();
            _device.Dispose();
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// The loaded configuration's extension, cast to the type both web clients are constructed
        /// from.
        /// </summary>
        private DatalogConfiguration Configuration => (DatalogConfiguration)_configuration.Extension;

        [Test]
        public void DetectAndLoginCheckThePassword()
        {
            var client = new WebInterfaceClient(Configuration) { Username = "admin", Password = "wrong" };
            client.SetIpAddressList(new List<string> { _address });
            var unified = new UnifiedAccessClient(Configuration) { Username = "admin", Password = "wrong" };
            unified.SetIpAddressList(new List<string> { _address });

            // Detect succeeds with a wrong password, while Authenticate fails until the password
            // matches the one the device was started with; both client types must behave alike.
            Assert.That(client.Detect(), Is.True);
            Assert.That(client.Authenticate(), Is.False);
            client.Password = "secret";
            Assert.That(client.Authenticate(), Is.True);

            Assert.That(unified.Detect(), Is.True);
            Assert.That(unified.Authenticate(), Is.False);
            unified.Password = "secret";
            Assert.That(unified.Authenticate(), Is.True);

            // The clients log out in their finalizers, which under Mono hold the exit up; they log out here instead.
            client.GetLogout();
            unified.GetLogout();
            // After the explicit logout the finalizers are suppressed, so no second logout runs at
            // process exit.
            GC.SuppressFinalize(client);
            GC.SuppressFinalize(unified);
        }

        [Test]
        public void ConfigurationGoesUpAndComesBackByteForByte()
        {
            string ccmc = Path.Combine(_directory, "datalog.ccmc");
            // The container command writes the configuration file whose bytes the round trip is
            // compared against.
            Assert.That(Program.Run(_configuration, new[] { "container", ccmc }), Is.EqualTo(0));
            var bytes = File.ReadAllBytes(ccmc);
            string back = Directory.CreateDirectory(Path.Combine(_directory, "config")).FullName;

            // After the address and credentials, the verbs run in order, each followed by its
            // operands: the upload needs login, and getconfig then fetches into back.
            Assert.That(Program.Run(_configuration, new[] { "logger", _address, "admin", "secret", "detect", "login", "putconfig", ccmc, "getconfig", back }),
                Is.EqualTo(0));

            // The download lands as datalog.ccmc in the target folder and must match the upload
            // byte for byte.
            Assert.That(File.ReadAllBytes(Path.Combine(back, "datalog.ccmc")), Is.EqualTo(bytes));
        }

        [Test]
        public void IncludeGoesUpAndComesBack()
        {
            string include = Path.Combine(_directory, "vehicle.dbc");
            File.WriteAllText(include, "VERSION \"\"\r\nBO_ 100 Engine: 8 Vector__XXX\r\n");
            string back = Directory.CreateDirectory(Path.Combine(_directory, "include")).FullName;

            // The include is stored under the logger-side path can/vehicle.dbc and fetched back
            // into a folder under its last path segment.
            Assert.That(Program.Run(_configuration, new[] { "logger", _address, "admin", "secret", "detect", "login",
                "putinclude", "can/vehicle.dbc", include, "getinclude", "can/vehicle.dbc", back }), Is.EqualTo(0));

            Assert.That(File.ReadAllBytes(Path.Combine(back, "vehicle.dbc")), Is.EqualTo(File.ReadAllBytes(include)));
        }

        [Test]
        public void HeartbeatHardwareAndLicencesComeBackAsTheLoggerHoldsThem()
        {
            var client = new WebInterfaceClient(Configuration) { Username = "admin", Password = "secret" };
            client.SetIpAddressList(new List<string> { _address });
            Assert.That(client.Detect() && client.Authenticate(), Is.True);

            // The heartbeat is a UTC time within one minute of the test's own clock.
            Assert.That(client.GetHeartbeat(), Is.EqualTo(DateTime.UtcNow).Within(TimeSpan.FromMinutes(1)));
            // The version string comes from the device itself, not from the State JSON.
            Assert.That(client.GetGeneral().ExtendedAccessVersion, Is.EqualTo("1.2"));
            // Entries must come back in the State JSON's order, type then serial number, or name
            // then key.
            Assert.That(client.GetHardware().Values.Select(x => x.Type + " " + x.SerialNumber),
                Is.EqualTo(new[] { "Base unit SN-4711", "CAN module SN-4712" }));
            Assert.That(client.GetLicenses().Values.Select(x => x.Name + " " + x.Key), Is.EqualTo(new[] { "CAN FD LIC-0001" }));

            client.GetLogout();
            // Logs out explicitly and suppresses the finalizer, as in the login test.
            GC.SuppressFinalize(client);
        }
    }
}

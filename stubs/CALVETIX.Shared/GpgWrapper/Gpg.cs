// Stand-in for the maker's CALVETIX.Shared.GpgWrapper.Gpg: the calls the plug-in makes, done by the gpg command line program.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CALVETIX.Shared.GpgWrapper
{
    public class Gpg
    {
        private readonly string _executable;

        /// <param name="toolsFolder">Folder that holds the gpg program; the one on the PATH is used when it has none.</param>
        public Gpg(string toolsFolder)
        {
            _executable = new[] { "gpg", "gpg.exe" }
                .Select(name => Path.Combine(toolsFolder ?? string.Empty, name))
                .FirstOrDefault(File.Exists) ?? "gpg";
        }

        /// <summary>Empty when gpg can be run, otherwise what went wrong.</summary>
        public string CheckInstallation()
        {
            try
            {
                Run("--version");
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Imports the key file into the user's key ring and returns the key's user ID (empty if it has none).</summary>
        public string ImportKey(string keyFile)
        {
            var output = Run("--batch", "--with-colons", "--import-options", "import-show", "--import", keyFile);
            var uid = output.Split('\n').Select(line => line.Split(':')).FirstOrDefault(fields => fields[0] == "uid" && fields.Length > 9);
            return uid == null ? string.Empty : uid[9];
        }

        /// <summary>Encrypts a file for the public key in keyFile (the key ring is not used).</summary>
        public void EncryptFile(string inputFile, string keyFile, string outputFile)
        {
            Run("--batch", "--yes", "--trust-model", "always", "--recipient-file", keyFile, "--output", outputFile, "--encrypt", inputFile);
        }

        // Runs gpg and returns its standard output; throws with gpg's messages when it fails.
        private string Run(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(_executable, string.Join(" ", arguments.Select(Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException($"gpg failed ({process.ExitCode}): {error.Result.Trim()}");
                }
                return output;
            }
        }

        private static string Quote(string argument)
        {
            return "\"" + argument.Replace("\"", "\\\"") + "\"";
        }
    }
}

using System;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// The host's "open" of a datalog container (.ccmc): the plug-in's CcmcReader extracts it, the tool configuration
        /// in it (toolconf/datalog.isf) is loaded as the project, and the container becomes the configuration's workspace
        /// file, from which the plug-in takes the files the container carries. The actions after it work on this project.
        /// </summary>
        private static MalConfiguration Open(string file, out IMalNode system)
        {
            var reader = new CcmcReader();
            try
            {
                reader.Import(file);
                var isf = reader.GetPathDatalogIsf();
                if (string.IsNullOrEmpty(isf))
                {
                    throw new InvalidDataException(file + " holds no tool configuration (toolconf/datalog.isf).");
                }
                var configuration = Load(isf);
                ((DatalogConfiguration)configuration.Extension).WorkspaceFileName = Path.GetFullPath(file);
                system = (IMalNode)configuration.ChildMalNodeList.OfType<IMalSystem>().First();
                Console.WriteLine("opened " + file);
                return configuration;
            }
            finally
            {
                reader.CleanUp();
            }
        }
    }
}

/*
 * Maps method and file type names to enum values and stores each as an integer parameter on the
 * linked node through two write-only properties.
 */
using System;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    public class ScriptMethod : LoggerObjectWithDeleteProtection
    {
        public enum MethodTypes
        {
            unknown = 0,
            trace = 1
        }

        public enum FileTypes
        {
            unknown = 0,
            vector_asc = 1,
            vector_asc_gz = 2,
            vector_blf = 3,
            pcap = 4
        }

        public string MethodType
        {
            set
            {
                var value1 = (int) MethodTypes.unknown;
                MethodTypes result;
                // Enum.TryParse here is case-sensitive, so trace gives 1 and Trace gives 0. It
                // also accepts numeric text, so 9 is stored even though no member has that value.
                if (Enum.TryParse(value, out result)) value1 = (int) result;
                MalNode.SetParameter("methodType", value1);
            }
        }

        public string FileType
        {
            set
            {
                var value1 = (int) FileTypes.unknown;
                FileTypes result;
                if (Enum.TryParse(value, out result)) value1 = (int) result;
                MalNode.SetParameter("fileType", value1);
            }
        }
    }
}

using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// ASAM MDF 4.0 data file: written by the dataset's methods (timelog, traces) in this format.
    /// </summary>
    public class DatasetFileFormatMdf40 : DatasetFileFormatBase
    {
        public override FileFormatClass Class => FileFormatClass.Asam;

        public override FileFormatType Type => FileFormatType.AsamMdf40;
    }

    /// <summary>
    /// ASAM MDF 4.1 data file, exported as a data file of its own.
    /// </summary>
    public class DatasetFileFormatMdf41 : DatasetFileFormatBase
    {
        public override FileFormatClass Class => FileFormatClass.Asam;

        public override FileFormatType Type => FileFormatType.AsamMdf41;

        /// <summary>
        /// Writes an mdf41 block only when CanExport allows it. The return value is always the
        /// empty string, so callers get no text back either way.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("mdf41");
            ExportMdf41Core(iw);
            iw.WriteCloseTag("mdf41");
            return string.Empty;
        }

        /// <summary>
        /// Protected so a derived format can write the same parameter set inside its own tag.
        /// </summary>
        protected void ExportMdf41Core(DatalogConfigurationWriter iw)
        {
            iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.Name), DatalogParameterType.String);
            iw.WriteParameter("datafilecreation", DatafileCreation.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datafilecreationonlimit", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("datafilesize", MalNode, DatalogParameterType.MegabyteToByte);
            // The stored byte is cast to Timelog.Headerprofiles and written by member name, and a
            // missing parameter falls back to standard. A stored byte outside 0..3 has no member
            // name, so ToString writes its number instead.
            var headerProfile = (Timelog.Headerprofiles)(byte)MalNode.ReadParameterValue("headerprofile", (byte)Timelog.Headerprofiles.standard);
            iw.WriteParameter("headerprofile", headerProfile.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("transpose_datablocks", MalNode.ReadParameterValue("transpose_datablocks", false), DatalogParameterType.Bool);
            // A node without a stored compressionlevel exports level 6.
            iw.WriteParameter("compressionlevel", MalNode.ReadParameterValue("compressionlevel", (byte)6), DatalogParameterType.Integer);
            iw.WriteParameter("discardifempty", MalNode.ReadParameterValue("discardifempty", false), DatalogParameterType.Bool);
        }

        /// <summary>
        /// MDF 4.1 files name the comment (project settings) group they carry: a renamed group is renamed there too.
        /// </summary>
        public static void CommentsReferenceChanged(IMalSystem system, string previousName, string newName)
        {
            // Walks every node in the system flat, not just one dataset, so every MDF 4.1 datafile
            // is updated, whichever group it names.
            foreach (var node in GetAllChildNodesFlat((IMalNode)system).Where(x => x.Extension is DatasetFileFormatMdf41))
            {
                ((LoggerObject)node.Extension).UpdateParameterMemberName("comments", previousName, newName);
            }
        }
    }

    /// <summary>
    /// ASAM ATFX data file: written by the dataset's timelog in this format.
    /// </summary>
    public class DatasetFileFormatAtfx : DatasetFileFormatBase
    {
        public override FileFormatClass Class => FileFormatClass.Asam;

        public override FileFormatType Type => FileFormatType.AsamAtfx;
    }
}

/*
 * Declares the raw file format and writes its "raw" block of file settings. These are the
 * placeholder-expanded name, creation mode, size limit, extension, discard flag and file trigger.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatRaw : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class => FileFormatClass.Raw;

        [ExcludeFromCodeCoverage]
        public override FileFormatType Type => FileFormatType.Raw;

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (CanExport() == false)
                return string.Empty;

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingFilewriter);

            iw.WriteOpenTag("raw");

            iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.Name), DatalogParameterType.String);

            // The stored creation mode is unboxed as a byte, cast to
            // Dataset.DatafileCreationTypes, and written by enum name.
            string datafilecreationtype = ((Dataset.DatafileCreationTypes)((byte)MalNode.GetParameter("datafilecreation"))).ToString();
            iw.WriteParameter("datafilecreation", datafilecreationtype, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datafilecreationonlimit", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("datafilesize", MalNode, DatalogParameterType.MegabyteToByte);

            // Only one leading dot is stripped, so ".bin" becomes "bin" and "..x" becomes ".x"; an
            // empty or missing extension is written empty.
            string extension = MalNode.ReadParameterValue("fileextension", string.Empty).ToString();
            if (extension.StartsWith("."))
            {
                extension = extension.Substring(1);
            }
            iw.WriteParameter("fileextension", extension, DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("discardifempty", MalNode, DatalogParameterType.Bool);

            DoExportFileTrigger(iw);

            iw.WriteCloseTag("raw");

            return string.Empty;
        }
    }
}

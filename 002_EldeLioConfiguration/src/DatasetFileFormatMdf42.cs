/*
 * Exports the MDF 4.2 dataset format by reusing the MDF 4.1 settings writer, ExportMdf41Core,
 * inside an mdf42 element. The element is skipped when CanExport refuses.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DatasetFileFormatMdf42 : DatasetFileFormatMdf41
    {
        public override FileFormatType Type { get { return FileFormatType.AsamMdf42; } }
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("mdf42");
            ExportMdf41Core(iw);
            iw.WriteCloseTag("mdf42");
            return string.Empty;
        }
    }
}

using CALVETIX;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.XmlSerialize;

namespace EldeLio
{
    /// <summary>
    /// Class for Timelogs
    /// </summary>
    public class Timelogs : LoggerObject
    {
    }
}

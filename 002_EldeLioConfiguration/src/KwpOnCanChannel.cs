using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using CALVETIX.Shared.XmlSerialize;

namespace EldeLio
{
    /// <summary>
    /// Class for Kwp On Can Channel
    /// </summary>
    public class KwpOnCanChannel : SignalKwpOnCan
    {
    }
}

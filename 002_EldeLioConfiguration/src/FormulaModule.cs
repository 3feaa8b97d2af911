/*
 * Logger element that implements ISupportSubConfig and adds no members beyond its base.
 */
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public class FormulaModule : LoggerObject, ISupportSubConfig
    {
    }
}

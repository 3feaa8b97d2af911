/*
 * Nested value type describing a trigger group by name, implicit definition and member-combination
 * mode; ScriptTriggerGroup stores that mode as an integer parameter.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using LantavioUtilities;
using ScriptEngine;
using CALVETIX.Visual.Dialogs;
using ScriptEngine.Handler;
using CALVETIX.Applications;
using LantavioLicensingWrapper;
using System.Windows.Forms;
using CALVETIX.Acquisition;
using CALVETIX.Import;
using DataImport.Utilities;
using ResourceManager = EldeLio.Configuration.Properties.Resources;

namespace EldeLio
{
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
    {
        public struct DefinedTriggerGroup
        {
            public enum TriggerGroupMode
            {
                /// <summary>
                /// Or is pinned to 0, so a group with no stored mode parameter reads back as Or.
                /// </summary>
                Or = 0,
                And,
                NotDefined
            };

            public string Name;
            public bool ImplicitDefined;
            public TriggerGroupMode Mode;
        }
    }
}

/*
 * Holds the display container's export logic. The settings writer finds the Displays node in the
 * given list, checks CanExport and writes the default language and trigger persistence as enum
 * names. The display exporter writes DisplayBase output inside a "displays" tag, but only when a
 * display, page or channel node is present. ValidateAddComponent restricts which components may be
 * added on the two SystemLoggerBarros system types.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary class="UE">
    /// UE
    /// </summary>
    public class Displays : LoggerObject
    {
        #region Methods

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Member order maps stored values to written names: 0 is written as de, 1 as fr, and so
        /// on; a value outside 0–4 would be written as its number by Enum.ToString.
        /// </summary>
        private enum DefaultLanguageTypes
        {
            de,
            fr,
            en,
            es,
            it
        };
        private enum DisplayTriggerPersistence
        {
            config,
            none,
            ever
        };

        /// <summary class="UE">
        /// UE
        /// </summary>
        public bool ValidateAddComponent(string typeName)
        {
            // && binds tighter than ||, so on either Barros system type only "Display openABK" is
            // accepted, while on any other system type every name is accepted.
            return MalNode.MalSystem.TypeName != "SystemLoggerBarros"
                   && MalNode.MalSystem.TypeName != "SystemLoggerBarros20"
                   || typeName == "Display openABK";
        }

        public override bool CanExport()
        {
            // Export needs exactly one child and that child must be active; no children, two
            // children, or one inactive child all block it.
            if (MalNode.ChildMalNodeList.Count != 1 || !MalNode.ChildMalNodeList[0].Active)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Static Methods

        public static void ExportSettingsParameters(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            var displaysNode = nodes.Find(x => x.Extension is Displays);

            if (displaysNode == null)
            {
                return;
            }

            var displaysLoggerObject = displaysNode.Extension as Displays;

            if (displaysLoggerObject == null)
            {
                return;
            }

            if (!displaysLoggerObject.CanExport())
            {
                return;
            }

            // The parameter is unboxed to byte before the enum cast, so GetParameter must return a
            // boxed byte; any other boxed type throws InvalidCastException.
            iw.WriteParameter("defaultlanguage", ((DefaultLanguageTypes)(byte)displaysNode.GetParameter("defaultlanguage")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("displaytriggerpersistence", ((DisplayTriggerPersistence)(byte)displaysNode.GetParameter("displaytriggerpersistence")).ToString(), DatalogParameterType.StringWithoutInvComma);
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static void DoExportDisplays(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Without any display, page or channel node, nothing is written, not even the
            // enclosing tags.
            if (!nodes.Any(x => x.Extension is DisplayBase || x.Extension is DisplayPageBase || x.Extension is DisplayChannelBase))
            {
                return;
            }

            iw.WriteOpenTag("displays");

            // The whole list is passed on, not only the matched nodes.
            DisplayBase.DoExport(iw, nodes);

            iw.WriteCloseTag("displays");
        }
        #endregion
    }
}

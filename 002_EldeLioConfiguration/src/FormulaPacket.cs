using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEformulaCtc.Wrapper;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;

namespace EldeLio
{
    /// <summary>
    /// Calculation channel.
    /// </summary>
    public class FormulaPacket : SignalNamespace, IMalFormulaOwnerExtension, ISupportSubConfig
    {
        /// <summary>
        /// Indicates if this extension supports the definition of timeout values while exporting the configuration.
        /// </summary>
        public override bool SupportsTimeout()
        {
            return false;
        }

        /// <summary>
        /// Full object path to this object during export.
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // The namespace carries its own quotes, which is why the export writes it with
                // StringWithoutInvComma. When the option is off, an empty value is written.
                if (Option_UseNamespace)
                    return "'CALC'";
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Register an event for channel name change after creation
        /// </summary>
        public override void InitAfterUserCreate()
        {
            (this.MalNode.MalSystem.Extension as Logger).PreSaveEvent += this.OnPreSaveEvent;

            // The name is made unique locally before the base initialisation runs.
            base.ModifyName(NodeSearchMode.Local);
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Set frame after load
        /// </summary>
        public override void InitAfterLoad()
        {
            (this.MalNode.MalSystem.Extension as Logger).PreSaveEvent += this.OnPreSaveEvent;

            base.InitAfterLoad();
            // The formula is validated on every load, and only after the base has finished
            // loading.
            base.FormulaHandler.ValidateFormula(false);
        }

        /// <summary>
        /// Unregister an event for channel name change before deletion
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            (this.MalNode.MalSystem.Extension as Logger).PreSaveEvent -= this.OnPreSaveEvent;

            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// X-Reference for formula channel
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="channelCrossReference"></param>
        public override void BuildCrossReference(IMalNode sourceNode, IMalChannelCrossReference channelCrossReference)
        {
            // A cross reference is added only when the source node is used by this formula. The
            // "term" parameter is cast to string, so it must hold a string.
            if (FormulaHandler.IsNodeIncluded(sourceNode))
                channelCrossReference.AddCrossReference(MalNode, Resources.Formula, Resources.Formula, (string)MalNode.GetParameter("term"));

            base.BuildCrossReference(sourceNode, channelCrossReference);
        }

        /// <summary>
        /// Check configuration of the object.
        /// This is called when opening the configuration with "Check configuration".
        /// </summary>
        /// <returns>Configuration state of the this object</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The states are OR-ed, so an error flag from either the base check or the formula
            // check is kept.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckFormula();
        }

        /// <summary>
        /// Implement the export to XML file in DataLog format
        /// </summary>
        /// <param name="iw">Data log writer</param>
        /// <returns>Empty string. If an error occurs, it is returned</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("calc");
            iw.WriteParameter("name", MalNode.Name);
            // Quotes are not added here because NamespacePath already includes them.
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment);
            iw.WriteParameter("unit", ((IMalChannel)MalNode).PhysicalUnit);
            iw.WriteParameter("special", GetSpecialTaskAsString(null));

            ExportFormulaWithParameters(iw);
            Signal.DoExportPersistence(MalNode, iw);

            // decimal_places is optional and is written only when required.
            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);

            Signal.DoExportCompuMethod(MalNode, iw);
            iw.WriteCloseTag("calc");

            return string.Empty;
        }
    }
}

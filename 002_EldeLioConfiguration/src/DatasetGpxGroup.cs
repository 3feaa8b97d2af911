namespace EldeLio
{
    using CALVETIX;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.IPEmotion.Acquisition.MalApiEx;
    using CALVETIX.Shared.Base;
    using System.Linq;

    /// <summary>
    /// Class for Dataset Gpx handling.
    /// </summary>
    public class DatasetGpxGroup : DatasetMethodBase, ILicensedFeature, ITriggerConfiguration, IMethod
    {
        /// <summary>
        /// LicenceIdentifier for the GPX file format.
        /// </summary>
        public string LicenceIdentifier
        {
            // This is the same licence identifier that Classification returns.
            get { return "EDITION_LE"; }
        }

        /// <summary>
        /// Shall be called if object is created by user in configuration tree.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            this.ModifyName(NodeSearchMode.Methods);
        }

        /// <summary>
        /// Gets the IMalNode of this method.
        /// </summary>
        public IMalNode MethodMalNode
        {
            // The exported name comes from this parent node, not from this node's own name.
            get { return MalNode.ParentMalNode; }
        }

        /// <summary>
        /// Gets or sets the content of the alias parameter.
        /// </summary>
        public string Alias
        {
            get { return MalNode.ReadParameterValue("alias", string.Empty).ToString(); }
            set { MalNode.SetParameter("alias", value); }
        }

        /// <summary>
        /// Gets the name exported to the datalog configuration file.
        /// The placeholders in dataset.name will be replaced.
        /// </summary>
        public string ExportName
        {
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MethodMalNode, this.MethodMalNode.Name); }
        }

        /// <summary>
        /// Gets the alias exported to the datalog configuration file.
        /// The placeholders in this method will be replaced.
        /// </summary>
        public string ExportAlias
        {
            get
            {
                // An alias equal to the parent's name exports as an empty alias, so an unchanged
                // alias is not written twice. The comparison is ordinal and case-sensitive.
                if (Alias == MethodMalNode.Name)
                {
                    return string.Empty;
                }

                return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);
            }
        }

        /// <summary>
        /// Record count notification function. It is called, when the name of the node has changed.
        /// </summary>
        /// <param name="newName">The new name.</param>
        public void NotificationPropertyName(string newName)
        {
            CustomLinkSingle.FindLinkUpdateValue(this.MalNode);
            // The link value is updated first. Then the notification and formula operands receive
            // the old and new reference and name together.
            var refChanged = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);

            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, refChanged);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, refChanged);
        }

        /// <summary>
        /// Checks if there are all needed special task channels.
        /// </summary>
        /// <returns>State describing the configuration validity status.</returns>
        public ConfigurationState CheckGpsSpecialTask()
        {
            int state = (int)ConfigurationState.Ok;

            // Every active channel's extension is cast to Signal. A channel with any other
            // extension throws InvalidCastException inside these queries.
            var activeChannels = ((IMalNode)MalNode.MalSystem).GetActiveChannelList();
            bool hasDateTime = activeChannels.Any(x => ((Signal)((IMalNode)x).Extension).SupportsSpecialTask && x.SpecialTask == CALVETIX.Shared.Types.SpecialTask.GpsDateTimeUtcCTR2000);
            bool hasLatitude = activeChannels.Any(x => ((Signal)((IMalNode)x).Extension).SupportsSpecialTask && x.SpecialTask == CALVETIX.Shared.Types.SpecialTask.GpsLatitudePhiCTR);
            bool hasLongitude = activeChannels.Any(x => ((Signal)((IMalNode)x).Extension).SupportsSpecialTask && x.SpecialTask == CALVETIX.Shared.Types.SpecialTask.GpsLongitudeLambdaCTR);
            // The warning is raised only when none of the three GPS channels exists. When at least
            // one exists, each missing one adds an information entry instead. For example, with
            // only latitude present there are two entries, for date/time and for longitude, and no
            // warning.
            var hasNoGpsSpecTask = !(hasLatitude || hasLongitude || hasDateTime);

            state |= (int)ManageWarningStatus(UniqueStatusId.WarningNoSpecialGpsChannel, Configuration.Properties.Resources.WarningNoSpecialGpsChannel, hasNoGpsSpecTask);

            if (!hasNoGpsSpecTask && !hasDateTime)
            {
                MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationDatasetGpxMissingSpecialTask, CALVETIX.Shared.Types.SpecialTaskExtension.GetTaskName(CALVETIX.Shared.Types.SpecialTask.GpsDateTimeUtcCTR2000)));
            }

            if (!hasNoGpsSpecTask && !hasLatitude)
            {
                MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationDatasetGpxMissingSpecialTask, CALVETIX.Shared.Types.SpecialTaskExtension.GetTaskName(CALVETIX.Shared.Types.SpecialTask.GpsLatitudePhiCTR)));
            }

            if (!hasNoGpsSpecTask && !hasLongitude)
            {
                MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationDatasetGpxMissingSpecialTask, CALVETIX.Shared.Types.SpecialTaskExtension.GetTaskName(CALVETIX.Shared.Types.SpecialTask.GpsLongitudeLambdaCTR)));
            }

            return (ConfigurationState)state;
        }

        /// <summary>
        /// Checks the configuration of this instance.
        /// </summary>
        /// <returns>State describing the configuration validity status.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The bitwise OR runs every check, so each one adds its own status entries, and the
            // flags are combined.
            return ConfigurationState.Ok | this.CheckMethodNameAndAlias() | this.CheckTriggerConfiguration() | this.CheckGpsSpecialTask();
        }

        /// <summary>
        /// Doings the export of Gpx configuration.
        /// </summary>
        /// <param name="iw">Configuration file writer.</param>
        /// <returns>Empty for no error.</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingGpx);
            iw.WriteOpenTag("gpx");

            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            // The sample rate is read from this node's own samplerate parameter. The trigger
            // settings follow it inside the gpx element.
            iw.WriteParameter("samplerate", MalNode, DatalogParameterType.Double);

            this.DoExportTriggerConfig(iw);

            iw.WriteCloseTag("gpx");

            return string.Empty;
        }
    }
}

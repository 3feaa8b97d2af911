namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using System.Linq;
    using System;
    using Properties = EldeLio.Configuration.Properties;

    /// <summary>
    /// DatasetAudio class
    /// </summary> 
    public class DatasetAudio : DatasetMethodBase, ILicensedFeature, ITriggerConfiguration, IMethod
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the DatasetAudio class.
        /// </summary>
        public DatasetAudio()
            : base("triggerMode", "start", "stop", null, null, TriggerSelectionOptions.Selectable)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets mal node
        /// </summary>
        public IMalNode MethodMalNode
        {
            get
            {
                // The audio extension takes its method identity (name and active state) from the
                // parent node, not from its own node.
                return this.MalNode.ParentMalNode;
            }
        }

        /// <summary>
        /// Gets or sets alias
        /// </summary>
        public string Alias
        {
            get
            {
                return this.MalNode.ReadParameterValue("alias", string.Empty).ToString();
            }

            set
            {
                this.MalNode.SetParameter("alias", value);
            }
        }

        /// <summary>
        /// Gets name for exporting
        /// </summary>
        public string ExportName
        {
            get
            {
                return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MethodMalNode, this.MethodMalNode.Name);
            }
        }

        /// <summary>
        /// Gets alias for exporting
        /// </summary>
        public string ExportAlias
        {
            get
            {
                // An alias equal to the method name is written as an empty alias. Placeholders in
                // the alias are resolved against this node, while the export name is resolved
                // against the parent.
                return this.Alias == this.MethodMalNode.Name ? string.Empty : DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, this.Alias);
            }
        }

        /// <summary>
        /// Gets license feature
        /// </summary>
        public string LicenceIdentifier
        {
            get
            {
                return "AUDIO";
            }
        }

        /// <summary>
        /// Gets audio signal
        /// </summary>
        private DatasetAudioStreamSignal AudioSignal
        {
            get
            {
                // Null when no child of that type exists or its extension is not a
                // DatasetAudioStreamSignal; callers must handle null.
                var t = this.MalNode.GetFirstChildOfType(typeof(DatasetAudioStreamSignal).Name, true);
                return t != null ? t.Extension as DatasetAudioStreamSignal : null;
            }
        }
        #endregion

        #region LifetimeMethods

        /// <summary>
        /// Initialization handler after method selected by user, but is not
        /// yet part of tree
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // The name is made unique among methods before the children are initialised.
            this.ModifyName(NodeSearchMode.Methods);

            this.InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Cleanup handler after method selected by user, and is not
        /// yet part of tree
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Refreshes configuration/property display after parameter change
        /// </summary>
        /// <param name="newName">New parameter value</param>
        public void NotificationPropertyName(string newName)
        {
            // The link value is updated first, then notifications and formula scripts receive the
            // old and new reference and name so they can rewrite their operands.
            CustomLinkSingle.FindLinkUpdateValue(this.MalNode);
            var refargs = new ReferenceChangedEventArgs(this.MalNode.Reference, this.PreviousReference, newName, this.PreviousName);
            NotificationBase.OperandReferenceChanged(this.MalNode.MalSystem, refargs);
            FormulaScriptExpression.OperandReferenceChanged(this.MalNode.MalSystem, refargs);
        }


        /// <summary>
        /// check for active channels
        /// </summary>
        /// <returns>ok or a warning if there are no linked channels</returns>
        public ConfigurationState CheckLinkedChannels()
        {
            ConfigurationState cfgState = ConfigurationState.Ok;

            var activeChannels = this.MalNode.MalSystem.GetActiveChannelList();
            // A signal counts if it is linked to a sub-configuration with no channel linked, or if
            // it is active and its linked channel is in the active channel list. When no signal
            // counts, the warning is raised.
            bool hasNoActiveAudioInSignal = this.MalNode.GetChildListOfType(typeof(DatasetAudioStreamSignal).Name, true)
                .Count(x => (((LoggerObject)x.Extension).IsLinkedToSubConfig && ((IMalChannelLink)x).LinkedChannel == null) || (x.Active && activeChannels.Contains(((IMalChannelLink)x).LinkedChannel))) == 0;

            // The flag both raises and clears the warning, so a stale warning disappears once a
            // channel is linked again.
            cfgState |= this.ManageWarningStatus(UniqueStatusId.WarningNoLinkedAudioChannel, global::EldeLio.Configuration.Properties.Resources.WarningNoLinkedAudioChannel, hasNoActiveAudioInSignal);

            return cfgState;
        }

        /// <summary>
        /// Checks configuration
        /// </summary>
        /// <returns>Ok or Warning</returns>
        public override ConfigurationState CheckConfiguration()
        {
            var myState = ConfigurationState.Ok;

            // Every check runs even when an earlier one reports a problem, so all status entries
            // are refreshed together.
            myState |= this.CheckMethodNameAndAlias();

            myState |= this.CheckLinkedChannels();

            myState |= this.CheckTriggerConfiguration();

            return myState;
        }

        /// <summary>
        /// Check whether object can be exported
        /// </summary>
        /// <returns>True, if export is possible without further adjustments by the user, else false</returns>
        public override bool CanExport()
        {
            // An inactive parent method stops the export regardless of the signal's state.
            if (!this.MalNode.ParentMalNode.Active)
            {
                return false;
            }

            var signalAudio = this.AudioSignal;
            if (signalAudio == null || !signalAudio.CanExport())
            {
                return false;
            }

            return base.CanExport();
        }

        /// <summary>
        /// Called after all children are successfully exported
        /// </summary>
        /// <param name="iw">Configuration writer</param>
        /// <returns>Empty string</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Returns before anything is written, so a method that cannot be exported leaves no
            // empty audio element.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            this.MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingAudio);

            iw.WriteOpenTag("audio");

            iw.WriteParameter("name", this.ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", this.ExportAlias, DatalogParameterType.String);

            var signalAudio = this.AudioSignal;
            if (signalAudio != null)
            {
                iw.WriteParameter("audiodevice", signalAudio.AudioDevice, DatalogParameterType.String);
            }

            // The trigger configuration must be written inside the audio element, before its
            // closing tag.
            this.DoExportTriggerConfig(iw);

            iw.WriteCloseTag("audio");

            return string.Empty;
        }

        #endregion
    }
}
